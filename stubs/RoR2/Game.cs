// Stand-in for Risk of Rain 2's game services: catalogs, language, sound, random numbers, utilities, the run and
// stage, the HUD, teleport-out and boss events, achievements, unlockables and the local user's profile.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RoR2.Achievements;
using UnityEngine;
using UnityEngine.Networking;

public static class AkSoundEngine
{
    /// <summary>Every event posted, in order: its id (uint) or name (string), and the object it was posted on.</summary>
    public static readonly List<(object eventId, GameObject target)> posted = new List<(object, GameObject)>();
    private static uint playingId;
    /// <summary>
    /// Plays no sound: an event with a nonzero id or a non-empty name is only recorded in posted,
    /// and every call, recorded or not, returns a fresh counter value, unlike Wwise.
    /// </summary>
    public static uint PostEvent(uint eventId, GameObject gameObject) { if (eventId != 0) posted.Add((eventId, gameObject)); return ++playingId; }
    public static uint PostEvent(string eventName, GameObject gameObject) { if (!string.IsNullOrEmpty(eventName)) posted.Add((eventName, gameObject)); return ++playingId; }
    /// <summary>
    /// Does nothing in this stub; in Wwise it stops the sound with that playing id.
    /// </summary>
    public static void StopPlayingID(uint id) { }
}

namespace UnityEngine
{
    /// <summary>Named by the mod's sources, which draw their numbers from RoR2Application.rng.</summary>
    public static class Random { }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard error instead of Unity's console log.
        /// </summary>
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }
}

namespace RoR2
{
    public class Xoroshiro128Plus
    {
        private readonly System.Random random;
        /// <summary>
        /// Wraps System.Random seeded with the low 32 bits of seed, so a given seed yields a
        /// different sequence from the game's xoroshiro128+ generator.
        /// </summary>
        public Xoroshiro128Plus(ulong seed) { random = new System.Random((int)seed); }
        public int RangeInt(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
        public float nextNormalizedFloat => (float)random.NextDouble();
    }

    public static class RoR2Application { public static Xoroshiro128Plus rng = new Xoroshiro128Plus(0); }
    public static class PauseManager { public static bool isPaused; }

    public static class Util
    {
        public static Vector2 Vector3XZToVector2XY(Vector3 v) => new Vector2(v.x, v.z);
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => forward == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forward);
        public static uint PlaySound(string soundString, GameObject gameObject) => AkSoundEngine.PostEvent(soundString, gameObject);
        /// <summary>
        /// attackSpeedStat is ignored; the game's version also hands the attack speed to the sound
        /// engine for the playing sound.
        /// </summary>
        public static uint PlayAttackSpeedSound(string soundString, GameObject gameObject, float attackSpeedStat) => PlaySound(soundString, gameObject);
        public static float Remap(float value, float inMin, float inMax, float outMin, float outMax) => outMin + (value - inMin) / (inMax - inMin) * (outMax - outMin);
        /// <summary>
        /// True for any existing object, with no check of network authority, unlike the game's
        /// version.
        /// </summary>
        public static bool HasEffectiveAuthority(GameObject gameObject) => gameObject;
        /// <summary>
        /// master is ignored, so luck never rerolls the chance as it does in the game.
        /// </summary>
        public static bool CheckRoll(float percentChance, CharacterMaster master = null) => percentChance > 0 && RoR2Application.rng.nextNormalizedFloat * 100f < percentChance;
    }

    public static class LegacyResourcesAPI
    {
        public static T Load<T>(string path) where T : UnityEngine.Object => GameAssets.Get<T>(path);
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string> { ["UNLOCKED_FORMAT"] = "Unlocked: {0}\n{1}", ["KEYWORD_IGNITE"] = "Ignite" };
        public static string GetString(string token) => token != null && strings.TryGetValue(token, out var s) ? s : token;
        public static string GetStringFormatted(string token, params object[] args) => string.Format(GetString(token), args);
    }

    public class UnlockableDef : ScriptableObject
    {
        public string cachedName;
        public Func<string> getHowToUnlockString, getUnlockedString;
        public Sprite achievementIcon;
        public int sortScore;
        public bool hidden;
    }

    public static class UnlockableCatalog
    {
        internal static readonly List<UnlockableDef> unlockables = new List<UnlockableDef>();
        public static UnlockableDef GetUnlockableDef(string name) => unlockables.FirstOrDefault(u => u.cachedName == name);
    }

    public class SurvivorDef : ScriptableObject
    {
        public string cachedName, descriptionToken, outroFlavorToken, mainEndingEscapeFailureFlavorToken;
        public UnlockableDef unlockableDef;
        public Color primaryColor;
        public GameObject bodyPrefab, displayPrefab;
        public float desiredSortPosition;
        public bool hidden;
    }

    public static class SurvivorCatalog
    {
        internal static readonly List<SurvivorDef> survivors = new List<SurvivorDef>();
        public static IEnumerable<SurvivorDef> allSurvivorDefs => survivors;
    }

    public static class BodyCatalog
    {
        internal static readonly List<GameObject> bodies = new List<GameObject>();
        public static IEnumerable<GameObject> allBodyPrefabs { get { GameAssets.Init(); return bodies; } }
        public static BodyIndex FindBodyIndex(string bodyName) => (BodyIndex)allBodyPrefabs.ToList().FindIndex(b => b.name == bodyName);
        public static BodyIndex FindBodyIndex(GameObject body) => FindBodyIndex(body.name.Replace("(Clone)", ""));
        public static GameObject FindBodyPrefab(string bodyName) => GetBodyPrefab(FindBodyIndex(bodyName));
        public static GameObject GetBodyPrefab(BodyIndex index) => index >= 0 && (int)index < allBodyPrefabs.Count() ? bodies[(int)index] : null;
        public static SkinDef[] GetBodySkins(BodyIndex index) => GetBodyPrefab(index)?.GetComponent<ModelLocator>()?.modelTransform?.GetComponent<ModelSkinController>()?.skins ?? new SkinDef[0];
    }

    public enum DifficultyIndex { Invalid = -1, Easy, Normal, Hard }
    public class GameEndingDef : ScriptableObject { public bool isWin; }
    public class RunReport { public GameEndingDef gameEnding; }

    public class Run : MonoBehaviour
    {
        public static Run instance;
        public static event Action<Run, RunReport> onClientGameOverGlobal;
        public DifficultyIndex selectedDifficulty = DifficultyIndex.Hard;
        private void OnEnable() => instance = this;
        public void BeginGameOver(GameEndingDef gameEndingDef) => onClientGameOverGlobal?.Invoke(this, new RunReport { gameEnding = gameEndingDef });
    }

    public class Stage : MonoBehaviour
    {
        public static Stage instance;
        public static event Action<Stage> onStageStartGlobal;
        private void Start() { instance = this; onStageStartGlobal?.Invoke(this); }
    }

    public class CameraRigController : MonoBehaviour
    {
        public static Ray ModifyAimRayIfApplicable(Ray originalAimRay, GameObject target, out float extraRaycastDistance)
        {
            // The ray comes back unchanged with no extra distance, while the game's version can
            // move the aim ray to match the camera.
            extraRaycastDistance = 0f;
            return originalAimRay;
        }
    }

    public class TeleportOutController : NetworkBehaviour
    {
        public ParticleSystem bodyGlowParticles;
        public GameObject target;
        public GameObject Networktarget { get => target; set => target = value; }
        public override void OnStartClient() => On.RoR2.TeleportOutController.InvokeOnStartClient(this, self =>
        {
            if (self.bodyGlowParticles) self.bodyGlowParticles.Play();
        });
    }

    public class BossGroup : MonoBehaviour
    {
        public static event Action<BossGroup> onBossGroupDefeatedServer;
        public void OnDefeatedServer() => onBossGroupDefeatedServer?.Invoke(this);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAchievementAttribute : Attribute
    {
        public readonly string identifier, unlockableRewardIdentifier, prerequisiteAchievementIdentifier;
        public readonly Type serverTrackerType;
        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, Type serverTrackerType = null)
        {
            this.identifier = identifier;
            this.unlockableRewardIdentifier = unlockableRewardIdentifier;
            this.prerequisiteAchievementIdentifier = prerequisiteAchievementIdentifier;
            this.serverTrackerType = serverTrackerType;
        }
    }

    public class UserProfile
    {
        private readonly HashSet<UnlockableDef> unlocks = new HashSet<UnlockableDef>();
        public bool HasUnlockable(UnlockableDef def) => def && unlocks.Contains(def);
        public void AddUnlockToProfile(UnlockableDef def) { if (def) unlocks.Add(def); }
    }

    public class LocalUser
    {
        public UserProfile userProfile = new UserProfile();
        public CharacterMaster cachedMaster;
        public CharacterBody cachedBody;
        public readonly List<BaseAchievement> achievements = new List<BaseAchievement>();
        public event Action onBodyChanged;

        /// <summary>Follows the master's bodies, telling the achievements whenever the body changes.</summary>
        public void SetMaster(CharacterMaster master)
        {
            cachedMaster = master;
            master.onBodyStart += body => { cachedBody = body; onBodyChanged?.Invoke(); };
        }

        /// <summary>Installs every achievement class marked with RegisterAchievement in the loaded assemblies.</summary>
        internal void InstallAchievements()
        {
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } }))
            {
                var attribute = type.GetCustomAttribute<RegisterAchievementAttribute>();
                if (attribute == null || !typeof(BaseAchievement).IsAssignableFrom(type)) continue;
                var achievement = (BaseAchievement)Activator.CreateInstance(type);
                achievement.localUser = this;
                achievement.definition = attribute;
                achievements.Add(achievement);
                achievement.OnInstall();
            }
        }
    }

    public static class LocalUserManager
    {
        private static LocalUser first;
        public static LocalUser GetFirstLocalUser()
        {
            if (first == null) { first = new LocalUser(); first.InstallAchievements(); }
            return first;
        }
    }
}

namespace RoR2.Achievements
{
    public class BaseAchievement
    {
        public LocalUser localUser;
        public RegisterAchievementAttribute definition;
        public UserProfile userProfile => localUser.userProfile;
        public virtual void OnInstall() { }
        public virtual void OnUninstall() { }
        public virtual BodyIndex LookUpRequiredBodyIndex() => BodyIndex.None;
        public void Grant() => userProfile.AddUnlockToProfile(UnlockableCatalog.GetUnlockableDef(definition.unlockableRewardIdentifier));
    }

    /// <summary>Granted when a run is won on Monsoon while the local user's body meets the requirement.</summary>
    public class BasePerSurvivorClearGameMonsoonAchievement : BaseAchievement
    {
        protected BodyIndex requiredBodyIndex;
        public bool _meetsBodyRequirement;
        protected bool meetsBodyRequirement { get => _meetsBodyRequirement; set => _meetsBodyRequirement = value; }

        public override void OnInstall()
        {
            base.OnInstall();
            requiredBodyIndex = LookUpRequiredBodyIndex();
            localUser.onBodyChanged += OnBodyChanged;
            Run.onClientGameOverGlobal += OnClientGameOverGlobal;
        }
        public override void OnUninstall()
        {
            localUser.onBodyChanged -= OnBodyChanged;
            Run.onClientGameOverGlobal -= OnClientGameOverGlobal;
            base.OnUninstall();
        }
        private void OnBodyChanged() => meetsBodyRequirement = localUser.cachedBody && localUser.cachedBody.bodyIndex == requiredBodyIndex;
        private void OnClientGameOverGlobal(Run run, RunReport report)
        {
            if (report.gameEnding && report.gameEnding.isWin && run.selectedDifficulty >= DifficultyIndex.Hard && meetsBodyRequirement) Grant();
        }
    }
}

namespace RoR2.UI
{
    public class HealthBar : MonoBehaviour { }
    public class TooltipProvider : MonoBehaviour { public string overrideTitleText, overrideBodyText; }

    public class HUD : MonoBehaviour
    {
        public GameObject mainUIPanel;
        public CharacterMaster targetMaster;
        public GameObject targetBodyObject => targetMaster ? targetMaster.GetBodyObject() : null;
        private void Update() => On.RoR2.UI.HUD.InvokeUpdate(this, self => { });
    }
}

namespace RoR2.Orbs { public class Orb { } }
namespace RoR2.ConVar { public class BaseConVar { } }
namespace RoR2.HudOverlay { public class HudOverlayManager { } }
namespace RoR2.Networking { public class NetworkManagerSystem { } }
namespace RoR2.GrandParentSun { public class GrandParentSunController { } }
namespace HG { public static class ArrayUtils { } }
