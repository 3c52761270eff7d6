using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Escanor
{
    /// <summary>
    /// Holds the shared buffs, damage types, effects, projectiles and materials. CreatePrefabs must
    /// run before any state reads these fields, such as MeleeSkillState reading axeHitEffect.
    /// </summary>
    internal static class Prefabs
    {
        internal static BuffDef speed;
        internal static BuffDef armor;
        internal static BuffDef power;
        internal static BuffDef weak;
        internal static BuffDef overheat;
        internal static BuffDef goHit;

        internal static DamageAPI.ModdedDamageType go;
        internal static DamageAPI.ModdedDamageType overheatDMG;
        internal static DamageAPI.ModdedDamageType fire;

        internal static GameObject axeHitEffect;
        internal static GameObject punchHitEffect;
        internal static GameObject slamEffect;
        internal static GameObject scorchEffect;
        internal static GameObject impactEffect;
        internal static GameObject coneEffect;
        internal static GameObject chargeFireEffect;

        internal static GameObject fireballProjectile;
        internal static GameObject sunProjectile;
        internal static GameObject oneLineProjectile;

        internal static GameObject lineIndicator;
        internal static GameObject oneIndicator;

        internal static Material baseArcMat;
        internal static Material redArcMat;
        internal static Material baseIndicatorMat;
        internal static Material redIndicatorMat;

        /// <summary>
        /// 0.79608 = 203/255 and 0.09412 = 24/255; the power-up bar in MasterBehaviour uses the
        /// same colour.
        /// </summary>
        private static readonly Color escanorColor = new Color(1f, 0.79608f, 0.09412f);

        internal static T Load<T>(string path) where T : Object
        {
            // WaitForCompletion blocks until the asset loads. States that call this in field
            // initializers, such as OneUtility's hitEffect, load each time they are constructed.
            return Addressables.LoadAssetAsync<T>(path).WaitForCompletion();
        }

        internal static void CreatePrefabs()
        {
            speed = Utils.NewBuffDef("EscanorSpeed", false, false, Assets.MainAssetBundle.LoadAsset<Sprite>("BlazingSun"), escanorColor);
            armor = Utils.NewBuffDef("EscanorArmor", false, false, Assets.MainAssetBundle.LoadAsset<Sprite>("GameOver"), escanorColor);
            power = Utils.NewBuffDef("EscanorPower", false, false, Assets.MainAssetBundle.LoadAsset<Sprite>("ElegantBlow"), escanorColor);
            weak = Utils.NewBuffDef("EscanorWeak", false, false, Assets.MainAssetBundle.LoadAsset<Sprite>("CruelSun"), Color.red);
            overheat = Utils.NewBuffDef("EscanorOverheat", false, false, Assets.MainAssetBundle.LoadAsset<Sprite>("ChargeAndFire"), Color.red);
            goHit = Utils.NewBuffDef("EscanorGameOverHit", false, true, null, Color.white);

            // Each call reserves a separate modded damage type. The projectile holder and
            // DamageAPI.AddModdedDamageType attach these to hits.
            go = DamageAPI.ReserveDamageType();
            overheatDMG = DamageAPI.ReserveDamageType();
            fire = DamageAPI.ReserveDamageType();

            // Hit effects are registered with a lifetime and an impact sound. An empty sound name
            // is passed when no sound is needed.
            axeHitEffect = NewEffect("RoR2/Base/Merc/OmniImpactVFXSlashMerc.prefab", "EscanorAxeHitEffect", 1f, "Play_Escanor_Slash_Hit");
            punchHitEffect = NewEffect("RoR2/Base/Loader/OmniImpactVFXLoader.prefab", "EscanorPunchHitEffect", 1f, "Play_Escanor_Punch_Hit");
            slamEffect = NewEffect("RoR2/Base/Beetle/BeetleGuardGroundSlam.prefab", "EscanorSlamEffect", 2f, "");
            coneEffect = NewEffect("RoR2/Base/Mage/MuzzleflashMageFireLarge.prefab", "EscanorConeEffect", 1f, "");
            scorchEffect = PrefabAPI.InstantiateClone(Load<GameObject>("RoR2/Base/Common/VFX/ScorchMarkProjector.prefab"), "EscanorScorchEffect", false);
            scorchEffect.AddComponent<AnimateMaterialAlpha>();
            Utils.RegisterEffect(scorchEffect, 4f);
            impactEffect = PrefabAPI.InstantiateClone(Load<GameObject>("RoR2/Base/Common/VFX/FireworkExplosion.prefab"), "EscanorImpactEffect", false);
            chargeFireEffect = PrefabAPI.InstantiateClone(Load<GameObject>("RoR2/Base/Grandparent/GrandParentSunSpawn.prefab"), "EscanorChargeFireEffect", false);

            // Projectiles are cloned with network registration (true) and added through
            // ContentAddition so they can spawn across clients. Visual-only clones pass false.
            fireballProjectile = PrefabAPI.InstantiateClone(Load<GameObject>("RoR2/Base/LemurianBruiser/LemurianBigFireball.prefab"), "EscanorFireball", true);
            // Fireball hits carry overheatDMG.
            fireballProjectile.AddComponent<DamageAPI.ModdedDamageTypeHolderComponent>().Add(overheatDMG);
            ContentAddition.AddProjectile(fireballProjectile);

            sunProjectile = PrefabAPI.InstantiateClone(Load<GameObject>("RoR2/Base/Grandparent/GrandparentMiniBoulder.prefab"), "EscanorSun", true);
            GameObject sunGhost = PrefabAPI.InstantiateClone(Load<GameObject>("RoR2/Base/Grandparent/GrandparentMiniBoulderGhost.prefab"), "EscanorSunGhost", false);
            // The scale component is added disabled.
            Utils.AddScaleComponent(sunGhost, 1.55f).enabled = false;
            // The sun projectile shows the cloned ghost instead of the boulder's own.
            sunProjectile.GetComponent<ProjectileController>().ghostPrefab = sunGhost;
            sunProjectile.AddComponent<EventProjectileBehaviour>().launchSound = Sounds.Play_Escanor_ChargeAndFire_Release;
            ProjectileInflictTimedBuff inflictWeak = sunProjectile.AddComponent<ProjectileInflictTimedBuff>();
            inflictWeak.buffDef = weak;
            // Every sun hit applies the weak buff for 8 s.
            inflictWeak.duration = 8f;
            ContentAddition.AddProjectile(sunProjectile);

            oneLineProjectile = PrefabAPI.InstantiateClone(Load<GameObject>("RoR2/Base/Brother/BrotherSunderWave.prefab"), "EscanorLine", true);
            oneLineProjectile.AddComponent<DelayedSound>();
            ContentAddition.AddProjectile(oneLineProjectile);

            GameObject line = new GameObject("EscanorLineIndicator");
            line.AddComponent<LineRenderer>();
            // The "End" child becomes child 0, which the next line hands to the scaler as
            // endTransform.
            new GameObject("End").transform.SetParent(line.transform);
            line.AddComponent<BezierCurveLineScaler>().endTransform = line.transform.GetChild(0);
            lineIndicator = PrefabAPI.InstantiateClone(line, "EscanorLineIndicator", false);
            // The hand-built template is destroyed once the clone exists, so only the prefab copy
            // remains.
            Object.Destroy(line);

            oneIndicator = PrefabAPI.InstantiateClone(Load<GameObject>("RoR2/Base/Huntress/HuntressTrackingIndicator.prefab"), "TheOneTrackingIndicator", false);

            baseArcMat = Utils.InstantiateMaterial(escanorColor, null, escanorColor, 1f, null, 1f, null);
            redArcMat = Utils.InstantiateMaterial(Color.red, null, Color.red, 1f, null, 1f, null);
            // The indicator materials differ from the arc materials only in the fourth argument,
            // 0.5 instead of 1.
            baseIndicatorMat = Utils.InstantiateMaterial(escanorColor, null, escanorColor, 0.5f, null, 1f, null);
            redIndicatorMat = Utils.InstantiateMaterial(Color.red, null, Color.red, 0.5f, null, 1f, null);
        }

        private static GameObject NewEffect(string path, string name, float duration, string soundName)
        {
            GameObject effect = PrefabAPI.InstantiateClone(Load<GameObject>(path), name, false);
            Utils.RegisterEffect(effect, duration, soundName);
            return effect;
        }
    }
}
