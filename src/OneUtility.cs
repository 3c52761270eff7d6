/*
 * Targeted blink strike. The caster faces oneBehaviour.target and holds still for 1.2 seconds,
 * then the authority teleports it just in front of the target; at 1.4 seconds it returns to main.
 * The hit lands in OnExit: a cone effect, then a 40-degree, 40-unit search toward the target. On
 * the server, each hurtbox found takes 15 times damageStat with the modded fire type, followed by
 * on-hit events. Because the hit sits in OnExit, it also fires when the state is interrupted
 * early.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;
using R2API;
using EntityStates.Huntress;
#pragma warning disable Publicizer001 // Accessing a member that was not originally public

namespace Escanor
{
    class OneUtility : EscanorState
    {
        float duration = 1.4f;

        float animDuration = 1.2f;

        HurtBox target;

        BullseyeSearch search = new BullseyeSearch();

        GameObject hitEffect = Prefabs.Load<GameObject>("RoR2/Base/LemurianBruiser/OmniExplosionVFXLemurianBruiserFireballImpact.prefab");

        Vector3 pos;

        private bool teleported;

        public override void OnEnter()
        {
            base.OnEnter();

            LockSkills();

            PlayAnimation("Gesture, Override", "BufferEmpty");
            PlayAnimation("FullBody, Override", "BufferEmpty");
            PlayAnimation("FullBody, Override", "Supernova", "Utility", animDuration);

            // target is read once here and dereferenced just below, so it must already be set when
            // this state starts.
            target = oneBehaviour.target;

            if (characterDirection)
            {
                Vector2 moveVector = Util.Vector3XZToVector2XY((target.transform.position - characterBody.corePosition).normalized);


                if (moveVector != Vector2.zero)
                {
                    moveVector.Normalize();
                    Vector3 normalizedMoveVector = new Vector3(moveVector.x, 0, moveVector.y).normalized;

                    characterDirection.moveVector = normalizedMoveVector;

                }
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Velocity is zeroed every tick so the caster stays in place through the wind-up.
            characterMotor.velocity = Vector3.zero;

            if (target)
            {
                // pos keeps the last known target position, used as a fallback if the target is
                // gone by the teleport or the exit.
                pos = target.transform.position;
            }

            // teleported makes the trigger, teleport and voice line happen once, at 1.2 seconds.
            if (fixedAge >= animDuration && !teleported)
            {
                animator.SetTrigger("trigger");
                teleported = true;

                if (isAuthority)
                {
                    var direction = target ? (target.transform.position - characterBody.corePosition).normalized : (pos - characterBody.corePosition).normalized;

                    // Uses the health component's transform first, then the hurtbox's own
                    // transform, then the cached pos.
                    var targetPos = target ? target.healthComponent ? target.healthComponent.transform.position : target.transform.position : pos;

                    // Lands 0.6 units short of the target along the approach direction, on the
                    // caster's side.
                    TeleportHelper.TeleportBody(characterBody, targetPos + -direction * 0.6f);
                }

                AkSoundEngine.PostEvent(Sounds.Play_Escanor_VO_Secondaries, gameObject);
            }


            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {

            UnlockSkills();


            // Recomputed after the teleport, so the cone points from the new position toward the
            // target or its last known position.
            var dir = target ? (target.transform.position - characterBody.corePosition).normalized : (pos - characterBody.corePosition).normalized;

            var effectData = new EffectData
            {
                origin = characterBody.corePosition + dir * 2,
                rotation = Util.QuaternionSafeLookRotation(dir),
                scale = 2
            };

            EffectManager.SpawnEffect(Prefabs.coneEffect, effectData, false);


            AkSoundEngine.PostEvent(Sounds.Play_Escanor_Supernova_Hit, gameObject);


            search.minAngleFilter = 0f;
            // Keeps hits within 40 degrees of dir and 40 units, enemies of the caster's team only,
            // sorted by distance and angle.
            search.maxAngleFilter = 40;
            search.searchOrigin = characterBody.corePosition;
            search.searchDirection = dir;
            search.minDistanceFilter = 0f;
            search.maxDistanceFilter = 40;
            search.sortMode = BullseyeSearch.SortMode.DistanceAndAngle;
            search.teamMaskFilter = TeamMask.GetEnemyTeams(teamComponent.teamIndex);
            search.RefreshCandidates();


            foreach (HurtBox hurtBox in search.GetResults())
            {
                if (hurtBox && hurtBox.healthComponent && hurtBox.healthComponent.body)
                {
                    EffectManager.SimpleEffect(hitEffect, hurtBox.transform.position, Quaternion.identity, false);

                    // Hit effects spawn on every client, but damage and on-hit events run only on
                    // the server.
                    if (NetworkServer.active)
                    {
                        DamageInfo damageInfo = new DamageInfo();
                        damageInfo.damage = (this.damageStat * 15);
                        damageInfo.attacker = base.gameObject;
                        damageInfo.inflictor = base.gameObject;
                        damageInfo.force = Vector3.zero;
                        damageInfo.crit = base.RollCrit();
                        damageInfo.procChainMask = default(ProcChainMask);
                        damageInfo.procCoefficient = 1f;
                        damageInfo.position = hurtBox.transform.position;
                        damageInfo.damageColorIndex = DamageColorIndex.Default;
                        damageInfo.damageType = DamageType.Generic;
                        DamageAPI.AddModdedDamageType(damageInfo, Prefabs.fire);
                        hurtBox.healthComponent.TakeDamage(damageInfo);
                        // Damage is applied first, then OnHitEnemy and OnHitAll receive the same
                        // DamageInfo, with a proc coefficient of 1.
                        GlobalEventManager.instance.OnHitEnemy(damageInfo, hurtBox.healthComponent.gameObject);
                        GlobalEventManager.instance.OnHitAll(damageInfo, hurtBox.healthComponent.gameObject);
                    }
                }
            }


            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }
    }
}
