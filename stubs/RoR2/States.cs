// Stand-in for Risk of Rain 2's entity states and skills: EntityStateMachine, EntityState, BaseState's helpers,
// GenericCharacterMain turning input into skills, SkillDef, SkillFamily, GenericSkill and SkillLocator.
using System;
using System.Linq;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

    [Serializable]
    public struct SerializableEntityStateType
    {
        public Type stateType;
        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }
    }

    public static class EntityStateCatalog
    {
        public static EntityState InstantiateState(SerializableEntityStateType type) => type.stateType == null ? null : (EntityState)Activator.CreateInstance(type.stateType);
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge, age;
        public GameObject gameObject => outer.gameObject;
        public Transform transform => outer.transform;
        /// <summary>
        /// Authority is always true in this stub, unlike RoR2, where only the object's network
        /// authority (the owning client, or the server for objects no player owns) gets true.
        /// </summary>
        public bool isAuthority => true;
        protected CharacterBody characterBody => GetComponent<CharacterBody>();
        protected CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        protected CharacterDirection characterDirection => GetComponent<CharacterDirection>();
        protected InputBankTest inputBank => GetComponent<InputBankTest>();
        protected HealthComponent healthComponent => GetComponent<HealthComponent>();
        protected SkillLocator skillLocator => GetComponent<SkillLocator>();
        protected TeamComponent teamComponent => GetComponent<TeamComponent>();
        protected CameraTargetParams cameraTargetParams => GetComponent<CameraTargetParams>();
        protected ModelLocator modelLocator => GetComponent<ModelLocator>();
        protected Rigidbody rigidbody => GetComponent<Rigidbody>();

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
        public virtual void Update() => age += Time.deltaTime;
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
        public virtual void OnSerialize(NetworkWriter writer) { }
        public virtual void OnDeserialize(NetworkReader reader) { }

        protected static void Destroy(Object obj) => Object.Destroy(obj);
        protected T GetComponent<T>() => outer.GetComponent<T>();
        protected Transform GetModelTransform() => modelLocator ? modelLocator.modelTransform : null;
        protected Animator GetModelAnimator() => GetModelTransform()?.GetComponent<Animator>();
        protected Transform FindModelChild(string childName) => GetModelTransform()?.GetComponent<ChildLocator>()?.FindChild(childName);
        protected void PlayAnimation(string layerName, string animationStateName)
        {
            var a = GetModelAnimator();
            if (a) a.Play(animationStateName, a.GetLayerIndex(layerName));
        }
        /// <summary>
        /// The duration is ignored in this stub and the rate parameter is always set to 1, unlike
        /// RoR2, which sets it so the clip's length fits the given duration.
        /// </summary>
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
            var a = GetModelAnimator();
            if (!a) return;
            a.SetFloat(playbackRateParam, 1f);
            a.Play(animationStateName, a.GetLayerIndex(layerName));
        }
        /// <summary>
        /// This stub ignores the crossfade time and plays the state at once, unlike RoR2, which
        /// blends into it over crossfadeDuration.
        /// </summary>
        protected void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration) => PlayAnimation(layerName, animationStateName, playbackRateParam, duration);
    }

    public class Uninitialized : EntityState { }
    public class Idle : EntityState { }

    public class BaseState : EntityState
    {
        public struct HitStopCachedState { public Vector3 characterVelocity; public string playbackName; public float playbackRate; }
        protected float attackSpeedStat = 1f, damageStat, critStat, moveSpeedStat;
        protected bool isGrounded => characterMotor && characterMotor.isGrounded;

        public override void OnEnter()
        {
            base.OnEnter();
            if (characterBody)
            {
                attackSpeedStat = characterBody.attackSpeed;
                damageStat = characterBody.damage;
                critStat = characterBody.crit;
                moveSpeedStat = characterBody.moveSpeed;
            }
        }

        protected Ray GetAimRay() => inputBank ? inputBank.GetAimRay() : new Ray(transform.position, transform.forward);
        protected void StartAimMode(float duration = 2f, bool snap = false) => StartAimMode(GetAimRay(), duration, snap);
        protected void StartAimMode(Ray aimRay, float duration = 2f, bool snap = false)
        {
            if (characterDirection && snap) characterDirection.forward = aimRay.direction;
            if (characterBody) characterBody.SetAimTimer(duration);
        }
        protected bool RollCrit() => characterBody && characterBody.RollCrit();
        protected void SmallHop(CharacterMotor motor, float verticalVelocity)
        {
            if (!motor) return;
            motor.Motor.ForceUnground();
            motor.velocity = new Vector3(motor.velocity.x, Mathf.Max(motor.velocity.y, verticalVelocity), motor.velocity.z);
        }

        protected OverlapAttack InitMeleeOverlap(float damageCoefficient, GameObject hitEffectPrefab, Transform modelTransform, string hitboxGroupName) => new OverlapAttack
        {
            attacker = gameObject,
            inflictor = gameObject,
            teamIndex = teamComponent.teamIndex,
            damage = damageCoefficient * damageStat,
            hitEffectPrefab = hitEffectPrefab,
            hitBoxGroup = modelTransform ? Array.Find(modelTransform.GetComponents<HitBoxGroup>(), g => g.groupName == hitboxGroupName) : null,
            isCrit = RollCrit()
        };

        protected bool FireMeleeOverlap(OverlapAttack attack, Animator animator, string mecanimHitboxActiveParameter, float forceMagnitude, bool calculateForceVector = true)
        {
            if (!animator || animator.GetFloat(mecanimHitboxActiveParameter) <= 0.1f) return false;
            if (calculateForceVector && attack.hitBoxGroup) attack.forceVector = attack.hitBoxGroup.transform.forward * forceMagnitude;
            return attack.Fire();
        }

        protected HitStopCachedState CreateHitStopCachedState(CharacterMotor motor, Animator animator, string playbackRateAnimationParameter) => new HitStopCachedState
        {
            characterVelocity = new Vector3(motor.velocity.x, Mathf.Max(0, motor.velocity.y), motor.velocity.z),
            playbackName = playbackRateAnimationParameter,
            playbackRate = animator.GetFloat(playbackRateAnimationParameter)
        };
        protected void ConsumeHitStopCachedState(HitStopCachedState state, CharacterMotor motor, Animator animator)
        {
            motor.velocity = state.characterVelocity;
            animator.SetFloat(state.playbackName, state.playbackRate);
        }
    }

    public class BaseCharacterMain : BaseState { }

    /// <summary>The body's main state: movement, facing, and the skills that the held buttons ask for.</summary>
    public class GenericCharacterMain : BaseCharacterMain
    {
        /// <summary>
        /// Only movement, facing and the four skill buttons are handled in this stub, unlike RoR2,
        /// whose main state also turns the jump and sprint buttons into jumping and sprinting.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority || !inputBank) return;
            if (characterMotor) characterMotor.moveDirection = inputBank.moveVector;
            if (characterDirection)
            {
                var aim = inputBank.aimDirection;
                var flat = characterBody && characterBody.shouldAim ? new Vector3(aim.x, 0, aim.z) : inputBank.moveVector;
                if (flat != Vector3.zero) characterDirection.moveVector = flat.normalized;
            }
            if (skillLocator)
            {
                HandleSkill(skillLocator.primary, inputBank.skill1);
                HandleSkill(skillLocator.secondary, inputBank.skill2);
                HandleSkill(skillLocator.utility, inputBank.skill3);
                HandleSkill(skillLocator.special, inputBank.skill4);
            }
        }

        private static void HandleSkill(GenericSkill skill, InputBankTest.ButtonState button)
        {
            if (skill && skill.skillDef && button.down && (!skill.skillDef.mustKeyPress || button.justPressed)) skill.ExecuteIfReady();
        }
    }

    public class GenericCharacterDeath : BaseState
    {
        /// <summary>
        /// This stub only raises the interrupt priority and does nothing on entering, unlike RoR2,
        /// where the death state plays the death animation and tears down the body's model.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    namespace Huntress
    {
        public class ArrowRain : BaseState { public static GameObject areaIndicatorPrefab => GameAssets.Get<GameObject>("RoR2/Base/Huntress/HuntressArrowRainIndicator.prefab"); }
    }

    namespace BrotherMonster
    {
        public class EnterSkyLeap : BaseState { public static string soundString = "Play_moonBrother_phaseJump_land_preWhoosh"; }
    }
}

// The game's Merc states, whose constants the mod's melee states borrow.
namespace EntityStates.Merc
{
    public class GroundLight : EntityStates.BaseState { public static float forceMagnitude = 16f, hitPauseDuration = 0.1f, selfForceMagnitude = 600f; }
    public class Assaulter : EntityStates.BaseState { public static float smallHopVelocity = 5.5f; }
}

namespace RoR2
{
    using EntityStates;

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType, mainStateType;
        public EntityState state { get; private set; }
        private EntityState nextState;

        private void Awake() { state = new Uninitialized { outer = this }; nextState = null; }
        private void Start()
        {
            var initial = EntityStateCatalog.InstantiateState(initialStateType) ?? EntityStateCatalog.InstantiateState(mainStateType);
            if (initial != null) SetState(initial);
        }
        private void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            state.FixedUpdate();
        }
        private void Update() => state.Update();
        private void OnDestroy() => state?.OnExit();

        public void SetNextState(EntityState newNextState) { newNextState.outer = this; nextState = newNextState; }
        public void SetNextStateToMain() => SetNextState(EntityStateCatalog.InstantiateState(mainStateType));
        public bool CanInterruptState(InterruptPriority priority) => (nextState ?? state).GetMinimumInterruptPriority() <= priority;
        public bool SetInterruptState(EntityState newNextState, InterruptPriority priority)
        {
            if (!CanInterruptState(priority)) return false;
            SetNextState(newNextState);
            return true;
        }
        public bool HasPendingState() => nextState != null;
        public void SetState(EntityState newState)
        {
            nextState = null;
            newState.outer = this;
            state?.OnExit();
            state = newState;
            state.OnEnter();
        }
    }

    public class ViewablesCatalog
    {
        public class Node
        {
            public string name;
            /// <summary>
            /// The folder flag and parent are ignored in this stub, unlike RoR2, where a node adds
            /// itself to its parent's children.
            /// </summary>
            public Node(string name, bool isFolder, Node parent = null) { this.name = name; }
        }
    }
}

namespace RoR2.Skills
{
    using EntityStates;

    public class SkillDef : ScriptableObject
    {
        public class BaseSkillInstanceData { }
        public SerializableEntityStateType activationState;
        public string activationStateMachineName, skillName, skillNameToken, skillDescriptionToken;
        public string[] keywordTokens = new string[0];
        public Sprite icon;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        public float baseRechargeInterval = 1f;
        public bool beginSkillCooldownOnSkillEnd, canceledFromSprinting, fullRestockOnAssign = true, isCombatSkill = true, mustKeyPress, cancelSprintingOnActivation = true, dontAllowPastMaxStocks, resetCooldownTimerOnUse;
        public InterruptPriority interruptPriority = InterruptPriority.Any;

        public virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) => null;
        public virtual void OnUnassigned(GenericSkill skillSlot) { }
        public virtual bool IsReady(GenericSkill skillSlot) => skillSlot.stock >= requiredStock;
        public virtual bool CanExecute(GenericSkill skillSlot) =>
            IsReady(skillSlot) && skillSlot.stateMachine && !skillSlot.stateMachine.HasPendingState() && skillSlot.stateMachine.CanInterruptState(interruptPriority);
        public virtual EntityState InstantiateNextState(GenericSkill skillSlot) => EntityStateCatalog.InstantiateState(activationState);
        public virtual void OnExecute(GenericSkill skillSlot)
        {
            skillSlot.stateMachine.SetInterruptState(InstantiateNextState(skillSlot), interruptPriority);
            if (cancelSprintingOnActivation && skillSlot.characterBody) skillSlot.characterBody.isSprinting = false;
            skillSlot.stock -= stockToConsume;
            if (resetCooldownTimerOnUse) skillSlot.rechargeStopwatch = 0;
        }
        public virtual void OnFixedUpdate(GenericSkill skillSlot) => skillSlot.RunRecharge(Time.fixedDeltaTime);
    }

    public class SkillFamily : ScriptableObject
    {
        [Serializable]
        public struct Variant
        {
            public SkillDef skillDef;
            public UnlockableDef unlockableDef;
            public ViewablesCatalog.Node viewableNode;
        }
        public Variant[] variants = new Variant[0];
        public uint defaultVariantIndex;
        public SkillDef defaultSkillDef => variants.Length > defaultVariantIndex ? variants[defaultVariantIndex].skillDef : null;
    }
}

namespace RoR2
{
    using RoR2.Skills;

    public class GenericSkill : MonoBehaviour
    {
        public SkillFamily _skillFamily;
        public string skillName;
        public SkillFamily skillFamily => _skillFamily;
        public SkillDef baseSkill { get; private set; }
        public SkillDef skillDef { get; private set; }
        public SkillDef.BaseSkillInstanceData skillInstanceData;
        public int stock, maxStock;
        public float rechargeStopwatch;
        public CharacterBody characterBody => GetComponent<CharacterBody>();
        public EntityStateMachine stateMachine { get; private set; }
        public string skillNameToken => skillDef ? skillDef.skillNameToken : "";
        /// <summary>
        /// Always equal to baseRechargeInterval in this stub, unlike RoR2, which applies the body's
        /// cooldown reductions and floors the result at 0.5 seconds.
        /// </summary>
        public float finalRechargeInterval => skillDef ? Mathf.Min(skillDef.baseRechargeInterval, Mathf.Max(0.5f, skillDef.baseRechargeInterval)) : 0;
        public float cooldownRemaining => stock >= maxStock ? 0 : finalRechargeInterval - rechargeStopwatch;

        private void Awake()
        {
            if (skillFamily && skillFamily.defaultSkillDef) SetBaseSkill(skillFamily.defaultSkillDef);
        }

        public void SetBaseSkill(SkillDef def)
        {
            skillDef?.OnUnassigned(this);
            baseSkill = skillDef = def;
            stateMachine = GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == def.activationStateMachineName);
            // This stub ignores bonus stock, unlike RoR2, which adds the body's extra charges to
            // the base maximum.
            maxStock = def.baseMaxStock;
            stock = maxStock;
            rechargeStopwatch = 0;
            skillInstanceData = def.OnAssigned(this);
        }

        private void FixedUpdate() { if (skillDef) skillDef.OnFixedUpdate(this); }

        public void RunRecharge(float dt)
        {
            if (stock >= maxStock) return;
            if (!skillDef.beginSkillCooldownOnSkillEnd || stateMachine == null || stateMachine.state.GetType() != skillDef.activationState.stateType) rechargeStopwatch += dt;
            if (rechargeStopwatch >= finalRechargeInterval && skillDef.rechargeStock > 0)
            {
                stock = Mathf.Min(maxStock, stock + skillDef.rechargeStock);
                rechargeStopwatch -= finalRechargeInterval;
            }
        }

        public bool CanExecute() => skillDef && skillDef.CanExecute(this);
        public bool IsReady() => skillDef && skillDef.IsReady(this);
        public bool ExecuteIfReady()
        {
            if (!CanExecute()) return false;
            skillDef.OnExecute(this);
            return true;
        }
        /// <summary>Refills the stock and restarts the cooldown.</summary>
        public void Reset()
        {
            rechargeStopwatch = 0;
            stock = maxStock;
        }
    }

    public class SkillLocator : MonoBehaviour
    {
        [Serializable]
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken, skillDescriptionToken, keywordToken;
            public Sprite icon;
        }
        public GenericSkill primary, secondary, utility, special;
        public PassiveSkill passiveSkill;
        public GenericSkill[] allSkills => GetComponents<GenericSkill>();
    }
}
