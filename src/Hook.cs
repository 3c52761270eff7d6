/*
 * Adds game hooks that change combat damage, stat bonuses from buffs, particle visuals and a voice
 * line for this character. Hooks() subscribes every handler. The damage handler edits damageInfo
 * before calling the original method, so its changes reach the normal damage logic. The visual and
 * skin handlers call the original first, then adjust what it set up. The boss-defeat handler
 * starts a delayed coroutine that plays the voice line on matching bodies.
 */
using RoR2;
using System;
using R2API.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using RoR2.Orbs;
using On;
using R2API.Networking.Interfaces;
using R2API;
using R2API.Networking;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Object = UnityEngine.Object;
using System.Collections;
using R2API.ScriptableObjects;
using TMPro;
using HG;
using static RoR2.DotController;
using static UnityEngine.ParticleSystem;

namespace Escanor
{
    class Hook
    {

        /// <summary>
        /// Subscribing is not guarded, so calling this twice would add each handler twice and run
        /// it twice.
        /// </summary>
        internal static void Hooks()
        {
            On.RoR2.HealthComponent.TakeDamage += HealthComponent_TakeDamage;
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;
            On.RoR2.TeleportOutController.OnStartClient += TeleportOutController_OnStartClient;
            On.RoR2.BurnEffectController.Start += BurnEffectController_Start;
            BossGroup.onBossGroupDefeatedServer += BossGroup_onBossGroupDefeatedServer;
            On.RoR2.CharacterBody.UpdateMasterLink += CharacterBody_UpdateMasterLink;
        }

        private static void CharacterBody_UpdateMasterLink(On.RoR2.CharacterBody.orig_UpdateMasterLink orig, CharacterBody self)
        {
            // The original runs first so the master link exists before its loadout is read.
            orig(self);
            if (self.baseNameToken == "THEONE_NAME")
            {
                // The skin is read from the "EscanorBody" entry of the master's loadout, so this
                // body uses the skin chosen for that body.
                self.skinIndex = self.master.loadout.bodyLoadoutManager.GetSkinIndex(BodyCatalog.FindBodyIndex("EscanorBody"));
            }
        }

        private static void BossGroup_onBossGroupDefeatedServer(BossGroup bossGroup)
        {
            if (bossGroup.name == "BrotherEncounter, Phase 4")
            {
                // The coroutine runs on the boss group's component, so Unity stops it if that
                // object is destroyed before the delay ends.
                bossGroup.StartCoroutine(PlayVO(2f));
            }
        }

        private static IEnumerator PlayVO(float delay)
        {
            yield return new WaitForSeconds(delay);
            ReadOnlyCollection<CharacterBody> allBodies = CharacterBody.readOnlyInstancesList;
            for (int i = 0; i < allBodies.Count; i++)
            {
                // The null and player-control checks apply only to "ESCANOR_NAME" bodies. A
                // "THEONE_NAME" body matches whether or not a player controls it.
                if ((allBodies[i] && allBodies[i].isPlayerControlled && allBodies[i].baseNameToken == "ESCANOR_NAME") || allBodies[i].baseNameToken == "THEONE_NAME")
                {
                    AkSoundEngine.PostEvent(Sounds.Play_Escanor_VO_MithrixInsult, allBodies[i].gameObject);
                }
            }
        }

        private static void BurnEffectController_Start(On.RoR2.BurnEffectController.orig_Start orig, BurnEffectController self)
        {
            orig(self);
            // Only burn effects on targets that carry an AnimationEventBehaviour are changed.
            if (self.target && self.target.GetComponent<AnimationEventBehaviour>())
            {
                foreach (GameObject burnEffectInstance in self.burnEffectInstances)
                {
                    foreach (ParticleSystem particleSystem in burnEffectInstance.GetComponentsInChildren<ParticleSystem>())
                    {
                        // ShapeModule is a handle to the live system, so disabling it on this copy
                        // changes the particle system itself.
                        ShapeModule shape = particleSystem.shape;
                        shape.enabled = false;
                    }
                }
            }
        }

        private static void TeleportOutController_OnStartClient(On.RoR2.TeleportOutController.orig_OnStartClient orig, TeleportOutController self)
        {
            orig(self);
            if (self.bodyGlowParticles && self.Networktarget && self.Networktarget.GetComponent<EscanorBehaviour>())
            {
                ParticleSystem particleSystem = self.bodyGlowParticles.GetComponent<ParticleSystem>();
                ShapeModule shape = particleSystem.shape;
                shape.enabled = false;
            }
        }

        private static void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            // The buffs add up. A body with both power and weak gets 0.5 - 0.4 = +0.1 damage
            // multiplier.
            if (sender.HasBuff(Prefabs.speed))
            {
                args.moveSpeedMultAdd += 0.6f;
            }
            if (sender.HasBuff(Prefabs.armor))
            {
                args.armorAdd += 100f;
            }
            if (sender.HasBuff(Prefabs.power))
            {
                args.damageMultAdd += 0.5f;
            }
            if (sender.HasBuff(Prefabs.weak))
            {
                args.armorAdd -= 20f;
                args.moveSpeedReductionMultAdd += 0.4f;
                args.damageMultAdd -= 0.4f;
            }
        }

        private static void HealthComponent_TakeDamage(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo damageInfo)
        {
            if (self && self.body)
            {
                // The test is exact equality, so a damage type with any extra flag does not apply
                // the burn.
                if (damageInfo.damageType == (DamageType.Stun1s | DamageType.BypassBlock) && damageInfo.attacker)
                {
                    // Burns the victim for 10 seconds at 3x damage, with no practical stack limit
                    // from this attacker.
                    DotController.InflictDot(self.gameObject, damageInfo.attacker, DotIndex.Burn, 10, 3, uint.MaxValue);
                }
                if (DamageAPI.HasModdedDamageType(damageInfo, Prefabs.go) && self.body.HasBuff(Prefabs.goHit))
                {
                    // Zeroing the proc coefficient as well stops on-hit item effects from a
                    // rejected hit.
                    damageInfo.damage = 0f;
                    damageInfo.procCoefficient = 0f;
                    damageInfo.rejected = true;
                }
                if ((self.body.HasBuff(Prefabs.overheat) && damageInfo.dotIndex == DotController.DotIndex.Burn) || DamageAPI.HasModdedDamageType(damageInfo, Prefabs.overheatDMG) || DamageAPI.HasModdedDamageType(damageInfo, Prefabs.fire))
                {
                    // A 20-damage hit becomes 40. A hit rejected above stays at 0.
                    damageInfo.damage *= 2f;
                }
                if (DamageAPI.HasModdedDamageType(damageInfo, Prefabs.overheatDMG))
                {
                    // The buff is added after the doubling, so later burn ticks on this body are
                    // doubled for 8 seconds.
                    self.body.AddTimedBuff(Prefabs.overheat, 8f);
                }
            }
            // The original always runs, even for rejected hits, and gets the edited damageInfo.
            orig(self, damageInfo);
        }

    }
}
