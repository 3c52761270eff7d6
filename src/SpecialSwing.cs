/*
 * Heavy swing of the special. On the authority it builds two overlap attacks: 60 damage on the
 * Heavy hitbox group, and 20 damage on HeavySides carrying the modded go type. Both fire on every
 * tick inside a window scaled by attack speed. Enemies hit by the main attack get a short goHit
 * buff on the server. At 0.36 seconds the impact sound and effects play at the blade, and at 0.75
 * seconds the state moves to SpecialEnd.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EntityStates;
using RoR2;
using RoR2.Skills;
using RoR2.GrandParentSun;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;
using R2API;
#pragma warning disable Publicizer001 // Accessing a member that was not originally public

namespace Escanor
{
    class SpecialSwing : MeleeSkillState
    {
        float duration = 0.75f;

        float swingDelay = 0.2f;
        float VFXDelay = 0.36f;
        float maxSwingTime = 0.5f;

        bool playFX = false;

        bool playVFX = false;

        OverlapAttack attack2;

        TrailRenderer trail;


        public override void OnEnter()
        {
            base.OnEnter();

            animator.SetTrigger("trigger");


            // The first attack is created after damage 60 and the Heavy group are set, the second
            // after damage 20 and HeavySides. Each assignment must stay ahead of its own
            // NewOverlapAttack call.
            damage = 60;

            animParameter = "";

            hitPauseDuration = 0.1f / attackSpeedStat;

            hitEffectPrefab = null;


            if (isAuthority)
            {
                if (modelTransform)
                {
                    hitBoxGroup = Array.Find(GetModelTransform().GetComponents<HitBoxGroup>(), (HitBoxGroup element) => element.groupName == "Heavy");
                }

                attack = NewOverlapAttack();


                if (modelTransform)
                {
                    hitBoxGroup = Array.Find(GetModelTransform().GetComponents<HitBoxGroup>(), (HitBoxGroup element) => element.groupName == "HeavySides");
                }

                damage = 20;

                attack2 = NewOverlapAttack();
                DamageAPI.AddModdedDamageType(attack2, Prefabs.go);
            }


            AkSoundEngine.PostEvent(Sounds.Play_Escanor_VO_EscanorGrunt1, gameObject);

            AkSoundEngine.PostEvent(Sounds.Play_Escanor_Slash_Swing, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            characterBody.isSprinting = false;

            // Hit window in stopwatch seconds: attack speed 1 gives 0.2 to 0.5, and attack speed 2
            // gives 0.1 to 0.25.
            if (stopwatch >= swingDelay / attackSpeedStat && stopwatch <= maxSwingTime / attackSpeedStat)
            {
                if (!playFX)
                {
                    playFX = true;

                    trail = FindModelChild("bladeMuzzle").GetComponentInChildren<TrailRenderer>();
                    trail.time = 0.5f;
                    trail.emitting = true;
                }

                if (isAuthority)
                {
                    // A fresh list each tick collects the hurtboxes the main attack hit on that
                    // tick.
                    List<HurtBox> hitlist = new List<HurtBox>();

                    if (attack.Fire(hitlist))
                    {
                        foreach (HurtBox hurtBox in hitlist)
                        {
                            if (hurtBox && hurtBox.healthComponent && hurtBox.healthComponent.body && NetworkServer.active)
                            {
                                // goHit lasts 0.1 seconds and is added only where the server is
                                // active.
                                hurtBox.healthComponent.body.AddTimedBuff(Prefabs.goHit, 0.1f);
                            }
                        }
                    }


                    attack2.Fire();
                }
            }


            // VFXDelay is measured by fixedAge and not divided by attack speed. At attack speed 2,
            // the hit window closes at 0.25 seconds, before the 0.36-second impact effect.
            if (fixedAge >= VFXDelay && !playVFX)
            {
                playVFX = true;

                AkSoundEngine.PostEvent(Sounds.Play_Escanor_Superslash_Hit, gameObject);

                var spawnPos = FindModelChild("bladeMuzzle").transform.position;

                UnityEngine.Object.Instantiate(Prefabs.impactEffect, spawnPos, Quaternion.identity);

                var effectData = new EffectData
                {
                    origin = spawnPos,
                    scale = 12
                };

                EffectManager.SpawnEffect(Prefabs.Load<GameObject>("RoR2/Base/Parent/ParentSlamEffect.prefab"), effectData, false);
            }


            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextState(new SpecialEnd());
            }
        }

        public override void OnExit()
        {
            // trail is only looked up once the hit window opens, so it is still null if the state
            // ends before then.
            if (trail)
            {
                trail.emitting = false;
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }

    }

}
