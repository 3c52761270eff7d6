// Stand-in for Risk of Rain 2's characters: bodies and their stats and buffs, masters, health and damage,
// teams, motors, directions, inputs, models and skins, hurtboxes and hitboxes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using KinematicCharacterController;
using R2API;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    /// <summary>
    /// Imitates Risk of Rain 2's character types in a simplified form. It covers team lists, bodies
    /// whose stats are rebuilt from base and level values plus R2API stat hooks, timed buffs,
    /// health that takes armor-scaled damage, masters that spawn bodies from a loadout, skins
    /// applied by the object's path, a motor on flat ground and a teleport helper. Each part reads
    /// the others through GetComponent.
    /// </summary>
    public enum BodyIndex { None = -1 }
    public enum HullClassification { Human, Golem, BeetleQueen }
    public enum TeamIndex : sbyte { None = -1, Neutral = 0, Player, Monster, Lunar, Void, Count }
    public enum DamageColorIndex { Default, Bleed, Heal, Item }
    public enum BuffIndex { None = -1 }

    [Flags]
    public enum DamageType : uint
    {
        Generic = 0, NonLethal = 1, BypassArmor = 2, ResetCooldownsOnKill = 4, SlowOnHit = 8, WeakOnHit = 16, Stun1s = 32,
        IgniteOnHit = 128, Freeze2s = 256, ClayGoo = 512, BleedOnHit = 1024, BypassOneShotProtection = 4096, BypassBlock = 32768,
        AOE = 1u << 24, DoT = 1u << 25
    }

    public struct ProcChainMask { }

    public struct TeamMask
    {
        public int mask;
        public bool HasTeam(TeamIndex t) => t >= 0 && (mask & (1 << (int)t)) != 0;
        public void AddTeam(TeamIndex t) => mask |= 1 << (int)t;
        public void RemoveTeam(TeamIndex t) => mask &= ~(1 << (int)t);
        public static TeamMask all => new TeamMask { mask = (1 << (int)TeamIndex.Count) - 1 };
        public static TeamMask GetEnemyTeams(TeamIndex t) { var m = all; m.RemoveTeam(t); m.RemoveTeam(TeamIndex.Neutral); return m; }
    }

    public struct LayerIndex
    {
        public int intVal;
        public LayerMask mask => new LayerMask { value = 1 << intVal };
        public static readonly LayerIndex world = new LayerIndex { intVal = 11 };
        public static readonly LayerIndex entityPrecise = new LayerIndex { intVal = 12 };
        public static readonly LayerIndex projectile = new LayerIndex { intVal = 13 };
        public static readonly LayerIndex debris = new LayerIndex { intVal = 14 };
        public static readonly LayerIndex defaultLayer = new LayerIndex { intVal = 0 };
    }

    public class BuffDef : ScriptableObject
    {
        public bool canStack, isHidden, isDebuff;
        public Sprite iconSprite;
        public Color buffColor;
        public BuffIndex buffIndex = BuffIndex.None;
    }

    public static class RoR2Content
    {
        public static class Buffs
        {
            public static readonly BuffDef HiddenInvincibility = new BuffDef { name = "bdHiddenInvincibility", isHidden = true };
            public static readonly BuffDef OnFire = new BuffDef { name = "bdOnFire", isDebuff = true };
        }
    }

    public class TeamComponent : MonoBehaviour
    {
        private static readonly List<TeamComponent>[] teams = Enumerable.Range(0, (int)TeamIndex.Count).Select(_ => new List<TeamComponent>()).ToArray();
        public static readonly ReadOnlyCollection<TeamComponent>[] readonlyTeamsList = teams.Select(t => t.AsReadOnly()).ToArray();
        public static ReadOnlyCollection<TeamComponent> GetTeamMembers(TeamIndex t) => readonlyTeamsList[(int)t];
        private TeamIndex _teamIndex = TeamIndex.None;
        private bool listed;
        public CharacterBody body => GetComponent<CharacterBody>();
        public TeamIndex teamIndex
        {
            get => _teamIndex;
            set { Unlist(); _teamIndex = value; if (onEnabled) List(); }
        }
        private void List() { if (_teamIndex >= 0 && _teamIndex < TeamIndex.Count && !listed) { teams[(int)_teamIndex].Add(this); listed = true; } }
        private void Unlist() { if (listed) teams[(int)_teamIndex].Remove(this); listed = false; }
        private void OnEnable() => List();
        private void OnDisable() => Unlist();
    }

    public class CharacterBody : NetworkBehaviour
    {
        [Flags] public enum BodyFlags { None = 0, IgnoreFallDamage = 1, Mechanical = 2, Masterless = 4, ImmuneToGoo = 8, ImmuneToExecutes = 16 }

        private static readonly List<CharacterBody> instances = new List<CharacterBody>();
        public static readonly ReadOnlyCollection<CharacterBody> readOnlyInstancesList = instances.AsReadOnly();

        public string baseNameToken, subtitleNameToken;
        public BodyFlags bodyFlags;
        public bool rootMotionInMainState, wasLucky, hideCrosshair, isChampion, isSprinting;
        public float mainRootSpeed, baseMaxHealth, levelMaxHealth, baseRegen, levelRegen, baseMaxShield, levelMaxShield, baseMoveSpeed, levelMoveSpeed,
            baseAcceleration, baseJumpPower, levelJumpPower, baseDamage, levelDamage, baseAttackSpeed, levelAttackSpeed, baseCrit, levelCrit, baseArmor, levelArmor,
            sprintingSpeedMultiplier = 1.45f, radius = 0.5f;
        public int baseJumpCount;
        public Transform aimOriginTransform;
        public HullClassification hullClassification;
        public Texture portraitIcon;
        public GameObject currentVehicle;
        public uint skinIndex;
        public Color bodyColor;
        public GameObject _defaultCrosshairPrefab;
        public BodyIndex bodyIndex = BodyIndex.None;

        public float level = 1f, maxHealth, regen, moveSpeed, acceleration, damage, attackSpeed, crit, armor;
        private float aimTimer;
        public bool shouldAim => aimTimer > 0;
        private GameObject _masterObject;
        private Dictionary<BuffDef, int> buffs = new Dictionary<BuffDef, int>();
        private List<(BuffDef def, float timer)> timedBuffs = new List<(BuffDef, float)>();

        public GameObject masterObject { get => _masterObject; set { _masterObject = value; UpdateMasterLink(); } }
        public CharacterMaster master => _masterObject ? _masterObject.GetComponent<CharacterMaster>() : null;
        public bool isPlayerControlled => master && master.GetComponent<PlayerCharacterMasterController>();
        /// <summary>
        /// Always true in this stub, unlike the game, where it depends on which client has
        /// authority over the body.
        /// </summary>
        public bool hasEffectiveAuthority => true;
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public ModelLocator modelLocator => GetComponent<ModelLocator>();
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();
        public Vector3 corePosition => transform.position;
        public Vector3 footPosition
        {
            get
            {
                var capsule = GetComponent<KinematicCharacterMotor>()?.Capsule;
                return capsule ? capsule.ClosestPoint(transform.position + Vector3.down * 1000f) : transform.position;
            }
        }
        public Vector3 aimOrigin => aimOriginTransform ? aimOriginTransform.position : transform.position;
        public IEnumerable<BuffDef> activeBuffs => buffs.Where(b => b.Value > 0).Select(b => b.Key);

        private void Awake()
        {
            buffs = new Dictionary<BuffDef, int>();
            timedBuffs = new List<(BuffDef, float)>();
            RecalculateStats();
        }
        private void OnEnable() => instances.Add(this);
        private void OnDisable() => instances.Remove(this);
        private void Start()
        {
            RecalculateStats();
            if (healthComponent) healthComponent.health = maxHealth;
        }

        private void FixedUpdate()
        {
            aimTimer -= Time.fixedDeltaTime;
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                var (def, timer) = timedBuffs[i];
                timer -= Time.fixedDeltaTime;
                if (timer <= 0) { timedBuffs.RemoveAt(i); RemoveBuff(def); }
                else timedBuffs[i] = (def, timer);
            }
        }

        public void UpdateMasterLink() => On.RoR2.CharacterBody.InvokeUpdateMasterLink(this, self =>
        {
            var m = self.master;
            if (m && m.loadout != null) self.skinIndex = m.loadout.bodyLoadoutManager.GetSkinIndex(self.bodyIndex);
        });

        public bool HasBuff(BuffDef def) => GetBuffCount(def) > 0;
        public int GetBuffCount(BuffDef def) => def != null && buffs.TryGetValue(def, out var n) ? n : 0;
        public void AddBuff(BuffDef def)
        {
            if (def == null) return;
            if (!def.canStack && HasBuff(def)) return;
            buffs[def] = GetBuffCount(def) + 1;
            RecalculateStats();
        }
        public void RemoveBuff(BuffDef def)
        {
            if (!HasBuff(def)) return;
            buffs[def]--;
            RecalculateStats();
        }
        public void AddTimedBuff(BuffDef def, float duration)
        {
            if (def == null) return;
            if (!def.canStack)
            {
                int i = timedBuffs.FindIndex(t => t.def == def);
                if (i >= 0) { timedBuffs[i] = (def, Mathf.Max(timedBuffs[i].timer, duration)); return; }
                if (HasBuff(def)) return;
            }
            timedBuffs.Add((def, duration));
            AddBuff(def);
        }
        public float GetTimedBuffRemaining(BuffDef def) => timedBuffs.Where(t => t.def == def).Select(t => t.timer).DefaultIfEmpty(0).Max();

        public void SetAimTimer(float duration) => aimTimer = duration;
        public bool RollCrit() => Util.CheckRoll(crit, master);

        /// <summary>Stats from base and level, with R2API's GetStatCoefficients hooks' additions.</summary>
        public void RecalculateStats()
        {
            var args = new RecalculateStatsAPI.StatHookEventArgs();
            RecalculateStatsAPI.Invoke(this, args);
            float lv = level - 1;
            float oldMax = maxHealth;
            maxHealth = (baseMaxHealth + levelMaxHealth * lv + args.baseHealthAdd) * (1 + args.healthMultAdd);
            regen = (baseRegen + levelRegen * lv) * (1 + args.regenMultAdd);
            moveSpeed = (baseMoveSpeed + levelMoveSpeed * lv) * (1 + args.moveSpeedMultAdd) / (1 + args.moveSpeedReductionMultAdd);
            if (isSprinting) moveSpeed *= sprintingSpeedMultiplier;
            acceleration = baseAcceleration;
            damage = (baseDamage + levelDamage * lv + args.baseDamageAdd) * (1 + args.damageMultAdd);
            attackSpeed = (baseAttackSpeed + levelAttackSpeed * lv) * (1 + args.attackSpeedMultAdd);
            crit = baseCrit + levelCrit * lv + args.critAdd;
            armor = baseArmor + levelArmor * lv + args.armorAdd;
            var hc = GetComponent<HealthComponent>();
            if (hc && oldMax > 0 && maxHealth > oldMax && hc.alive) hc.health += maxHealth - oldMax;
            if (hc) hc.health = Mathf.Min(hc.health, maxHealth);
        }
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health, shield, barrier, magnetiCharge, globalDeathEventChanceCoefficient = 1f;
        public CharacterBody body;
        public bool dontShowHealthbar;
        public bool alive => health > 0;
        public float fullHealth => body ? body.maxHealth : health;
        public float combinedHealth => health + shield + barrier;

        private void Awake() { body = GetComponent<CharacterBody>(); }
        private void FixedUpdate()
        {
            if (alive && body && health < body.maxHealth) health = Mathf.Min(body.maxHealth, health + body.regen * Time.fixedDeltaTime);
        }

        public void TakeDamage(DamageInfo damageInfo) => On.RoR2.HealthComponent.InvokeTakeDamage(this, damageInfo, (self, info) => self.ApplyDamage(info));

        /// <summary>
        /// Damage comes off health alone in this stub, and shield and barrier are left unchanged,
        /// unlike the game, which drains barrier and shield before health.
        /// </summary>
        private void ApplyDamage(DamageInfo info)
        {
            if (!alive || info.rejected) return;
            if (body && body.HasBuff(RoR2Content.Buffs.HiddenInvincibility)) { info.rejected = true; return; }
            float armor = body ? body.armor : 0;
            float dmg = info.damage;
            if ((info.damageType & DamageType.BypassArmor) == 0)
                dmg *= armor >= 0 ? 100f / (100f + armor) : 2f - 100f / (100f - armor);
            if (info.crit) dmg *= 2f;
            health = Mathf.Max(0, health - dmg);
            lastHit = info;
            if (!alive) Engine.SendMessage(gameObject, "OnDeathStart");
        }
        public DamageInfo lastHit;

        public void TakeDamageForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            var motor = GetComponent<CharacterMotor>();
            if (motor) motor.ApplyForce(force, alwaysApply, disableAirControlUntilCollision);
        }
        public void TakeDamageForce(DamageInfo damageInfo, bool alwaysApply = false, bool disableAirControlUntilCollision = false) => TakeDamageForce(damageInfo.force, alwaysApply, disableAirControlUntilCollision);
    }

    public class DamageInfo
    {
        public float damage, procCoefficient = 1f;
        public GameObject attacker, inflictor;
        public Vector3 force, position;
        public bool crit, rejected;
        public ProcChainMask procChainMask;
        public DamageColorIndex damageColorIndex;
        public DamageType damageType;
        public DotController.DotIndex dotIndex = DotController.DotIndex.None;
    }

    public class CharacterMaster : NetworkBehaviour
    {
        public GameObject bodyPrefab;
        public TeamIndex teamIndex = TeamIndex.Monster;
        public Loadout loadout = new Loadout();
        public float level = 1f;
        private CharacterBody body;
        public event Action<CharacterBody> onBodyStart;

        private void Awake() => loadout = new Loadout();
        public CharacterBody GetBody() => body;
        public GameObject GetBodyObject() => body ? body.gameObject : null;

        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            var go = Instantiate(bodyPrefab, position, rotation);
            body = go.GetComponent<CharacterBody>();
            body.bodyIndex = BodyCatalog.FindBodyIndex(go);
            body.level = level;
            body.GetComponent<TeamComponent>().teamIndex = teamIndex;
            foreach (var skill in go.GetComponents<GenericSkill>().Select((s, i) => (s, i)))
            {
                var v = loadout.bodyLoadoutManager.GetSkillVariant(body.bodyIndex, skill.i);
                if (v > 0 && v < skill.s.skillFamily.variants.Length) skill.s.SetBaseSkill(skill.s.skillFamily.variants[v].skillDef);
            }
            body.masterObject = gameObject;
            body.RecalculateStats();
            body.healthComponent.health = body.maxHealth;
            onBodyStart?.Invoke(body);
            return body;
        }

        /// <summary>Swaps the body for another of the catalog's, in place.</summary>
        public void TransformBody(string bodyName)
        {
            var index = BodyCatalog.FindBodyIndex(bodyName);
            if (index == BodyIndex.None) return;
            bodyPrefab = BodyCatalog.GetBodyPrefab(index);
            var old = body;
            var pos = old ? old.footPosition : Vector3.zero;
            var rot = old ? old.transform.rotation : Quaternion.identity;
            if (old) DestroyImmediate(old.gameObject);
            var b = SpawnBody(pos, rot);
            TeleportHelper.TeleportBody(b, pos);
        }
    }

    /// <summary>
    /// An empty component in this stub; in the game this controller drives the player's body from
    /// player input.
    /// </summary>
    public class PlayerCharacterMasterController : MonoBehaviour { }

    public class Loadout
    {
        public BodyLoadoutManager bodyLoadoutManager = new BodyLoadoutManager();

        /// <summary>Resets every choice whose unlockable the profile lacks to the default.</summary>
        public void EnforceUnlockables(UserProfile profile)
        {
            foreach (var key in bodyLoadoutManager.skins.Keys.ToList())
            {
                var skins = BodyCatalog.GetBodySkins(key);
                var skin = bodyLoadoutManager.skins[key];
                if (skin < skins.Length && skins[skin].unlockableDef && !profile.HasUnlockable(skins[skin].unlockableDef)) bodyLoadoutManager.skins[key] = 0;
            }
        }

        public class BodyLoadoutManager
        {
            internal readonly Dictionary<BodyIndex, uint> skins = new Dictionary<BodyIndex, uint>();
            private readonly Dictionary<(BodyIndex, int), uint> variants = new Dictionary<(BodyIndex, int), uint>();
            public uint GetSkinIndex(BodyIndex body) => skins.TryGetValue(body, out var s) ? s : 0;
            public void SetSkinIndex(BodyIndex body, uint skin) => skins[body] = skin;
            public uint GetSkillVariant(BodyIndex body, int slot) => variants.TryGetValue((body, slot), out var v) ? v : 0;
            public void SetSkillVariant(BodyIndex body, int slot, uint variant) => variants[(body, slot)] = variant;
        }
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            public bool down, wasDown;
            public bool justPressed => down && !wasDown;
            public bool justReleased => !down && wasDown;
            public void PushState(bool value) { wasDown = down; down = value; }
        }
        public ButtonState skill1, skill2, skill3, skill4, jump, sprint;
        public Vector3 moveVector;
        private Vector3 _aimDirection = Vector3.forward;
        public Vector3 aimDirection { get => _aimDirection; set => _aimDirection = value.normalized; }
        public Vector3 aimOrigin => GetComponent<CharacterBody>().aimOrigin;
        public Ray GetAimRay() => new Ray(aimOrigin, aimDirection);
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 moveVector;
        public Transform targetTransform, overrideAnimatorForwardTransform;
        public RootMotionAccumulator rootMotionAccumulator;
        public Animator modelAnimator;
        public bool driveFromRootRotation;
        public float turnSpeed = 360f;
        public float yaw;
        public Vector3 forward
        {
            get => Quaternion.Euler(0, yaw, 0) * Vector3.forward;
            set { if (value.x != 0 || value.z != 0) { yaw = Mathf.Atan2(value.x, value.z) * Mathf.Rad2Deg; Apply(); } }
        }
        private void Start() => yaw = transform.eulerAngles.y;
        private void FixedUpdate()
        {
            if (moveVector.x != 0 || moveVector.z != 0)
            {
                float target = Mathf.Atan2(moveVector.x, moveVector.z) * Mathf.Rad2Deg;
                float delta = ((target - yaw) % 360 + 540) % 360 - 180;
                float step = turnSpeed * Time.fixedDeltaTime;
                yaw += Mathf.Clamp(delta, -step, step);
            }
            Apply();
        }
        private void Apply() { if (targetTransform) targetTransform.rotation = Quaternion.Euler(0, yaw, 0); }
    }

    public class RootMotionAccumulator : MonoBehaviour { }

    public class CharacterMotor : MonoBehaviour, ICharacterController
    {
        public float walkSpeedPenaltyCoefficient = 1f, mass = 100f, airControl = 0.25f, gravityScale = 1f;
        public CharacterDirection characterDirection;
        public bool muteWalkMotion, disableAirControlUntilCollision, generateParametersOnAwake, isGrounded = true;
        public Vector3 velocity, rootMotion, moveDirection;
        private float ungroundTimer;
        public KinematicCharacterMotor Motor => GetComponent<KinematicCharacterMotor>();
        public static float gravity = -30f;

        public void ApplyForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            if (isGrounded && force.y < mass * 15f && !alwaysApply) force.y = 0;
            velocity += force / mass;
        }

        private void FixedUpdate()
        {
            var body = GetComponent<CharacterBody>();
            float dt = Time.fixedDeltaTime;
            var walk = moveDirection * (body ? body.moveSpeed : 0) * walkSpeedPenaltyCoefficient;
            if (isGrounded) { velocity.x = walk.x; velocity.z = walk.z; }
            else velocity.y += gravity * gravityScale * dt;
            transform.position += rootMotion + velocity * dt;
            rootMotion = Vector3.zero;
            ungroundTimer -= dt;
            float feet = body ? body.footPosition.y : transform.position.y;
            // This stub treats the plane y = 0 as the only ground, unlike the game's motor, which
            // collides with the level's geometry.
            if (feet <= 0.001f && velocity.y <= 0 && ungroundTimer <= 0)
            {
                transform.position += Vector3.up * -feet;
                if (velocity.y < 0) velocity.y = 0;
                isGrounded = true;
            }
            else if (feet > 0.05f) isGrounded = false;
        }

        internal void Unground() { isGrounded = false; ungroundTimer = 0.1f; }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform, modelBaseTransform;
        public bool dontReleaseModelOnDeath, autoUpdateModelTransform, dontDetatchFromParent, noCorpse, normalizeToFloor, preserveModel;
        private void Start()
        {
            if (!modelTransform || dontDetatchFromParent) return;
            var scale = modelTransform.lossyScale;
            modelTransform.ignoreParentScale = true;
            modelTransform.localScale = scale;
        }
    }

    public class ChildLocator : MonoBehaviour, UnityEngine.RoR2ChildLocatorHook
    {
        [Serializable] public struct NameTransformPair { public string name; public Transform transform; }
        public NameTransformPair[] transformPairs = new NameTransformPair[0];
        public Transform FindChild(string childName) => transformPairs.FirstOrDefault(p => p.name == childName).transform;
        public void Locate(string[] names) => transformPairs = names.Select(n => new NameTransformPair { name = n, transform = transform.FindDeep(n) }).ToArray();
    }

    public class TemporaryOverlay : MonoBehaviour { }

    public class CharacterModel : MonoBehaviour
    {
        [Serializable]
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays, hideOnDeath;
        }
        public CharacterBody body;
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
        public bool autoPopulateLightInfos;
        public int invisibilityCount;
        public List<TemporaryOverlay> temporaryOverlays = new List<TemporaryOverlay>();
        public SkinnedMeshRenderer mainSkinnedMeshRenderer;
    }

    public class SkinDef : ScriptableObject
    {
        public struct GameObjectActivation { public GameObject gameObject; public bool shouldActivate; }
        public struct MinionSkinReplacement { public GameObject minionBodyPrefab; public SkinDef minionSkin; }
        public struct ProjectileGhostReplacement { public GameObject projectilePrefab, projectileGhostReplacementPrefab; }
        public SkinDef[] baseSkins = new SkinDef[0];
        public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
        public GameObjectActivation[] gameObjectActivations = new GameObjectActivation[0];
        public MinionSkinReplacement[] minionSkinReplacements = new MinionSkinReplacement[0];
        public ProjectileGhostReplacement[] projectileGhostReplacements = new ProjectileGhostReplacement[0];
        public Sprite icon;
        public string nameToken;
        public GameObject rootObject;
        public UnlockableDef unlockableDef;

        /// <summary>Applies the skin to a model made from rootObject: its objects are found by their path under the root.</summary>
        public void Apply(GameObject model)
        {
            foreach (var a in gameObjectActivations)
            {
                var path = new List<string>();
                for (var t = a.gameObject.transform; t && t != rootObject.transform; t = t.parent) path.Insert(0, t.name);
                var target = path.Count == 0 ? model.transform : model.transform.Find(string.Join("/", path));
                if (target) target.gameObject.SetActive(a.shouldActivate);
            }
        }
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = new SkinDef[0];
        public int currentSkinIndex = -1;
        private void Start()
        {
            var body = GetComponent<CharacterModel>()?.body;
            if (body) ApplySkin((int)body.skinIndex);
        }
        public void ApplySkin(int index)
        {
            if (index < 0 || index >= skins.Length) return;
            currentSkinIndex = index;
            skins[index].Apply(gameObject);
        }
    }

    public class HurtBox : MonoBehaviour
    {
        public enum DamageModifier { Normal, SniperTarget, Weak, Barrier }
        public HealthComponent healthComponent;
        public bool isBullseye, isSniperTarget;
        public DamageModifier damageModifier;
        public HurtBoxGroup hurtBoxGroup;
        public short indexInGroup;
        public Collider collider => GetComponent<Collider>();
        public TeamIndex teamIndex => healthComponent && healthComponent.body && healthComponent.body.teamComponent ? healthComponent.body.teamComponent.teamIndex : TeamIndex.None;
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes = new HurtBox[0];
        public HurtBox mainHurtBox;
        public int bullseyeCount;
    }

    public class HitBox : MonoBehaviour { }

    public class HitBoxGroup : MonoBehaviour
    {
        public HitBox[] hitBoxes = new HitBox[0];
        public string groupName;
    }

    public class SetStateOnHurt : MonoBehaviour { public bool canBeFrozen = true, canBeStunned = true, canBeHitStunned = true; }
    public class SfxLocator : MonoBehaviour { public string deathSound, barkSound, openSound, landingSound, fallDamageSound, aliveLoopStart, aliveLoopStop; }
    public class Interactor : MonoBehaviour { public float maxInteractionDistance; }
    public class InteractionDriver : MonoBehaviour { public bool highlightInteractor; }
    public class CharacterCameraParams : ScriptableObject { }
    public class AimAnimator : MonoBehaviour
    {
        public InputBankTest inputBank;
        public CharacterDirection directionComponent;
        public float pitchRangeMax, pitchRangeMin, yawRangeMin, yawRangeMax, pitchGiveupRange, yawGiveupRange, giveupDuration;
    }
    public class FootstepHandler : MonoBehaviour
    {
        public string baseFootstepString, sprintFootstepOverrideString;
        public bool enableFootstepDust;
        public GameObject footstepDustPrefab;
    }

    public class CharacterDeathBehavior : MonoBehaviour
    {
        public EntityStateMachine deathStateMachine;
        public EntityStates.SerializableEntityStateType deathState;
        private void OnDeathStart()
        {
            if (deathStateMachine) deathStateMachine.SetNextState(EntityStates.EntityStateCatalog.InstantiateState(deathState));
        }
    }

    public class CameraTargetParams : MonoBehaviour
    {
        public enum AimType { Standard, FirstPerson, Aura, Sprinting, OverTheShoulder }
        public class AimRequest : IDisposable
        {
            private CameraTargetParams owner;
            public AimType aimType;
            internal AimRequest(CameraTargetParams owner, AimType type) { this.owner = owner; aimType = type; }
            public void Dispose() { owner?.requests.Remove(this); owner = null; }
        }
        internal readonly List<AimRequest> requests = new List<AimRequest>();
        public CharacterCameraParams cameraParams;
        public Transform cameraPivotTransform;
        public Vector2 recoil;
        public bool dontRaycastToPivot;
        public AimType currentAimType => requests.Count > 0 ? requests[requests.Count - 1].aimType : AimType.Standard;
        public AimRequest RequestAimType(AimType type) { var r = new AimRequest(this, type); requests.Add(r); return r; }
    }

    public static class TeleportHelper
    {
        /// <summary>Moves the body at once so that its feet stand at the given point.</summary>
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition)
        {
            var offset = body.transform.position - body.footPosition;
            var motor = body.GetComponent<KinematicCharacterMotor>();
            if (motor) motor.SetPosition(targetFootPosition + offset, true);
            else body.transform.position = targetFootPosition + offset;
            if (body.characterMotor) body.characterMotor.velocity = Vector3.zero;
        }
    }
}

namespace KinematicCharacterController
{
    public interface ICharacterController { }
    public enum RigidbodyInteractionType { None, Kinematic, SimulatedDynamic }
    public enum StepHandlingMethod { None, Standard, Extra }

    public class KinematicCharacterMotor : MonoBehaviour
    {
        public ICharacterController CharacterController;
        public CapsuleCollider Capsule;
        public Rigidbody Rigidbody;
        public bool DetectDiscreteCollisions, PreventSnappingOnLedges, PreserveAttachedRigidbodyMomentum, HasPlanarConstraint, LedgeHandling, InteractiveRigidbodyHandling, SafeMovement;
        public float GroundDetectionExtraDistance, MaxStepHeight, MinRequiredStepDepth, MaxStableSlopeAngle, MaxStableDistanceFromLedge, MaxStableDenivelationAngle;
        public RigidbodyInteractionType RigidbodyInteractionType;
        public Vector3 PlanarConstraintAxis;
        public StepHandlingMethod StepHandling;

        /// <summary>
        /// The stub moves the transform at once and ignores bypassInterpolation, unlike the
        /// KinematicCharacterController motor, which uses that flag to decide whether interpolation
        /// is skipped.
        /// </summary>
        public void SetPosition(Vector3 position, bool bypassInterpolation = true) => transform.position = position;
        /// <summary>
        /// The time argument is ignored in this stub, and the body is always kept off the ground
        /// for 0.1 s, unlike the KinematicCharacterController motor, which uses the given time.
        /// </summary>
        public void ForceUnground(float time = 0.1f) => GetComponent<RoR2.CharacterMotor>()?.Unground();
    }
}
