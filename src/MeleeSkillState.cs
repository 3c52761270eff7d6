using EntityStates;
using RoR2;
using UnityEngine;

namespace Escanor
{
    /// <summary>
    /// Base state for melee swings, handling hop-on-hit, hit pause and the stopwatch that
    /// subclasses time against.
    /// </summary>
    class MeleeSkillState : EscanorState
    {
        protected float damage = 1f;
        protected float hopVelocity;
        protected HitBoxGroup hitBoxGroup;
        protected OverlapAttack attack;
        protected string animParameter = "M1";
        protected float hitPauseDuration;
        protected GameObject hitEffectPrefab;
        protected bool hitCallback;
        protected float stopwatch;

        private BaseState.HitStopCachedState hitStopCachedState;
        private float hitPauseTimer;
        private bool isInHitPause;
        private bool hop = true;

        public override void OnEnter()
        {
            base.OnEnter();
            // The hop and pause defaults are taken from the Merc states; subclasses can override
            // them after base.OnEnter.
            hopVelocity = EntityStates.Merc.Assaulter.smallHopVelocity;
            hitPauseDuration = EntityStates.Merc.GroundLight.hitPauseDuration;
            hitEffectPrefab = Prefabs.axeHitEffect;
        }

        protected OverlapAttack NewOverlapAttack()
        {
            return new OverlapAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = teamComponent.teamIndex,
                damage = damage * damageStat,
                procCoefficient = 1f,
                hitEffectPrefab = hitEffectPrefab,
                hitBoxGroup = hitBoxGroup,
                isCrit = RollCrit()
            };
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            hitPauseTimer -= Time.fixedDeltaTime;
            if (hitCallback)
            {
                if (hop && hopVelocity > 0f && !isGrounded)
                {
                    // The hop happens at most once per state and only in the air. It is divided by
                    // attack speed, so at attack speed 2 it is half as high.
                    SmallHop(characterMotor, hopVelocity / attackSpeedStat);
                    hop = false;
                }
                if (!isInHitPause && hitPauseDuration > 0f && animator)
                {
                    // The cached motor and animator state is restored when the pause ends.
                    hitStopCachedState = CreateHitStopCachedState(characterMotor, animator, animParameter);
                    hitPauseTimer = hitPauseDuration;
                    isInHitPause = true;
                }
            }
            if (hitPauseTimer <= 0f && isInHitPause)
            {
                ConsumeHitStopCachedState(hitStopCachedState, characterMotor, animator);
                isInHitPause = false;
            }
            // During the pause the stopwatch stops, so stopwatch-based timings are pushed back by
            // hitPauseDuration.
            if (!isInHitPause)
            {
                stopwatch += Time.fixedDeltaTime;
            }
            else
            {
                // Velocity and the animation parameter are held at zero each tick to freeze the
                // character.
                characterMotor.velocity = Vector3.zero;
                animator.SetFloat(animParameter, 0f);
            }
        }
    }
}
