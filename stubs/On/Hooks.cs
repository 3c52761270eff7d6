// Stand-in for MonoMod's On hooks (MMHOOK_RoR2): each event wraps the game's method; the hook added last runs
// outermost, and calls orig to reach the ones before it and finally the game's own code.
namespace On.RoR2
{
    public static class HealthComponent
    {
        public delegate void orig_TakeDamage(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public delegate void hook_TakeDamage(orig_TakeDamage orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public static event hook_TakeDamage TakeDamage;
        internal static void InvokeTakeDamage(global::RoR2.HealthComponent self, global::RoR2.DamageInfo info, orig_TakeDamage orig)
        {
            if (TakeDamage != null) foreach (hook_TakeDamage h in TakeDamage.GetInvocationList()) { var inner = orig; orig = (s, d) => h(inner, s, d); }
            orig(self, info);
        }
    }

    public static class CharacterBody
    {
        public delegate void orig_UpdateMasterLink(global::RoR2.CharacterBody self);
        public delegate void hook_UpdateMasterLink(orig_UpdateMasterLink orig, global::RoR2.CharacterBody self);
        public static event hook_UpdateMasterLink UpdateMasterLink;
        internal static void InvokeUpdateMasterLink(global::RoR2.CharacterBody self, orig_UpdateMasterLink orig)
        {
            if (UpdateMasterLink != null) foreach (hook_UpdateMasterLink h in UpdateMasterLink.GetInvocationList()) { var inner = orig; orig = s => h(inner, s); }
            orig(self);
        }
    }

    public static class TeleportOutController
    {
        public delegate void orig_OnStartClient(global::RoR2.TeleportOutController self);
        public delegate void hook_OnStartClient(orig_OnStartClient orig, global::RoR2.TeleportOutController self);
        public static event hook_OnStartClient OnStartClient;
        internal static void InvokeOnStartClient(global::RoR2.TeleportOutController self, orig_OnStartClient orig)
        {
            if (OnStartClient != null) foreach (hook_OnStartClient h in OnStartClient.GetInvocationList()) { var inner = orig; orig = s => h(inner, s); }
            orig(self);
        }
    }

    public static class BurnEffectController
    {
        public delegate void orig_Start(global::RoR2.BurnEffectController self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.BurnEffectController self);
        public static event hook_Start Start;
        internal static void InvokeStart(global::RoR2.BurnEffectController self, orig_Start orig)
        {
            if (Start != null) foreach (hook_Start h in Start.GetInvocationList()) { var inner = orig; orig = s => h(inner, s); }
            orig(self);
        }
    }
}

namespace On.RoR2.UI
{
    public static class HUD
    {
        public delegate void orig_Update(global::RoR2.UI.HUD self);
        public delegate void hook_Update(orig_Update orig, global::RoR2.UI.HUD self);
        public static event hook_Update Update;
        internal static void InvokeUpdate(global::RoR2.UI.HUD self, orig_Update orig)
        {
            if (Update != null) foreach (hook_Update h in Update.GetInvocationList()) { var inner = orig; orig = s => h(inner, s); }
            orig(self);
        }
    }
}
