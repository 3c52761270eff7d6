/*
 * Six-second special state driven by flags on eventBehaviour. Each tick it checks the flags and
 * runs the matching step, clearing axeThrow, charge and fire so each runs once per set. The weapon
 * is thrown as a spinning physics copy and drawn back to the hand, and the caster creeps forward
 * while walk is set. A global post-process volume appears on charge. On fire, every other team's
 * members start burning and the ground is scorched. The server grants hidden invincibility for the
 * full duration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;
using EntityStates;
using RoR2;
using RoR2.Navigation;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.Rendering.PostProcessing;
using R2API;
using R2API.Networking.Interfaces;
#pragma warning disable Publicizer001 // Accessing a member that was not originally public

namespace Escanor
{
    class OneSpecial : EscanorState
    {
        float duration = 6f;

        AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        TrailRenderer trail;
        GameObject axe;
        GameObject newAxe;
        Rigidbody rigid;
        Transform handTransform;


        public override void OnEnter()
        {
            base.OnEnter();
            oneBehaviour.specialUsed = true;
            LockSkills();

            PlayAnimation("FullBody, Override", "DivineSword", "Special", duration);

            FindModelChild("symbolEffect").GetComponent<ParticleSystem>().Play();


            axe = FindModelChild("weapon").gameObject;
            trail = FindModelChild("trailEffect").GetComponent<TrailRenderer>();

            handTransform = FindModelChild("trailEffect");

            if (NetworkServer.active)
            {
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, duration);
            }
        }

        public override void OnExit()
        {
            UnlockSkills();
            base.OnExit();

        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (eventBehaviour)
            {
                if (eventBehaviour.axeThrow)
                {
                    eventBehaviour.axeThrow = false;

                    // The clone is scaled by 100, so the collider's local size becomes roughly 0.8
                    // by 0.08 by 1.5; changing the scale changes the hit shape too.
                    newAxe = Object.Instantiate(axe, axe.transform.position, axe.transform.rotation);

                    newAxe.transform.localScale = Vector3.one * 100f;

                    var col = newAxe.AddComponent<BoxCollider>();
                    col.size = new Vector3(0.008f, 0.0008f, 0.015f);


                    Utils.AddRotationComponent(newAxe, oneBehaviour.rotSpeed, Rewired.ComponentControls.Effects.RotateAroundAxis.RotationAxis.Y);



                    rigid = newAxe.AddComponent<Rigidbody>();

                    // Throws the copy backward and upward, with the vertical part at
                    // forceSpeed/1.65: a forceSpeed of 3300 gives 2000 up.
                    rigid.AddForce(-characterDirection.forward * oneBehaviour.forceSpeed + Vector3.up * oneBehaviour.forceSpeed / 1.65f);


                    var axeReturn = newAxe.AddComponent<AxeReturnBehaviour>();
                    axeReturn.behaviour = eventBehaviour;
                    axeReturn.axe = axe;
                    axeReturn.targetTransform = handTransform;
                    axeReturn.body = characterBody;

                    // The original weapon stays hidden until the copy comes back within reach of
                    // the hand below.
                    axe.SetActive(false);


                    EffectManager.SimpleEffect(LegacyResourcesAPI.Load<GameObject>("prefabs/effects/muzzleflashes/muzzleflashengigrenade"), handTransform.position, Util.QuaternionSafeLookRotation(-newAxe.transform.forward), false);

                }

                // rigid stays null until a throw has happened, so setting axeReturn before any
                // throw does nothing here.
                if (handTransform && rigid && eventBehaviour.axeReturn)
                {
                    // Lerp closes a fixed fraction of the remaining gap each tick. With
                    // returnSpeed 10 and a 0.02 s tick, 20% of the gap is closed per tick, so the
                    // approach slows as it nears the hand.
                    newAxe.transform.position = Vector3.Lerp(newAxe.transform.position, handTransform.position, oneBehaviour.returnSpeed * Time.fixedDeltaTime);

                    var dist = Vector3.Distance(newAxe.transform.position, handTransform.position);

                    // Within 5 units the copy is destroyed and the original weapon shown again.
                    // Clearing axeReturn stops this block from running on later ticks.
                    if (dist <= 5f)
                    {
                        eventBehaviour.axeReturn = false;
                        Destroy(newAxe);
                        axe.SetActive(true);

                        EffectManager.SimpleEffect(LegacyResourcesAPI.Load<GameObject>("prefabs/effects/muzzleflashes/muzzleflashengigrenade"), handTransform.position, Util.QuaternionSafeLookRotation(-newAxe.transform.forward), false);
                    }
                }

                if (eventBehaviour.walk)
                {
                    // walk is not cleared here, so the forward creep repeats every tick while it
                    // stays set. It is eased over the full six seconds, up to 5 units per second.
                    var walkT = curve.Evaluate(fixedAge / duration);

                    characterMotor.rootMotion += characterDirection.forward * 5f * walkT * Time.fixedDeltaTime;
                }

                if (eventBehaviour.charge)
                {
                    eventBehaviour.charge = false;

                    trail.emitting = true;
                    trail.time = 0.4f;

                    AkSoundEngine.PostEvent("Play_mage_m1_shoot", gameObject);


                    // The volume is global on layer 20. Both the PPReduction duration and the
                    // Destroy delay are 12 seconds, so the volume outlives this six-second state.
                    var pp = new GameObject("PP") { layer = 20 };
                    PostProcessVolume volume = pp.AddComponent<PostProcessVolume>();
                    PostProcessProfile profile = Prefabs.Load<PostProcessProfile>("RoR2/DLC1/VoidRaidCrab/ppLocalVoidRaidBossJointBreak.asset");
                    volume.profile = profile;
                    volume.sharedProfile = profile;
                    volume.isGlobal = true;
                    pp.AddComponent<PPReduction>().duration = 12;
                    Object.Destroy(pp, 12);
                }




                if (eventBehaviour.fire)
                {
                    AkSoundEngine.PostEvent(Sounds.Play_Escanor_DivineSword_Hit, gameObject);

                    trail.emitting = false;
                    eventBehaviour.fire = false;


                    var totalCount = 0;
                    // A copy of the team list with the caster's own team's member list removed, so
                    // burns reach all other teams.
                    var list = TeamComponent.readonlyTeamsList.ToList();

                    list.Remove(TeamComponent.GetTeamMembers(teamComponent.teamIndex));


                    // totalCount sums the members of the remaining teams. The division below only
                    // runs inside the member loop, so it is never reached with a count of zero.
                    for (int i = 0; i < list.Count; i++)
                    {
                        totalCount += list[i].Count;
                    }


                    for (int i = 0; i < list.Count; i++)
                    {
                        for (int j = 0; j < list[i].Count; j++)
                        {
                            TeamComponent teamMember = list[i][j];


                            if (teamMember && NetworkServer.active)
                            {

                                var burnDuration = 10;

                                // The 500/totalCount/5 multiplier spreads a fixed pool across
                                // targets: 20 members get 5 each, and 3 members get about 33.3
                                // each. The burn lasts 10 and is applied on the server only.
                                DotController.InflictDot(teamMember.gameObject, gameObject, DotController.DotIndex.Burn, burnDuration, 500f / totalCount / 5, uint.MaxValue);
                            }
                        }
                    }

                    var nodeGraph = SceneInfo.instance.GetNodeGraph(MapNodeGroup.GraphType.Ground);

                    for (int i = 0; i < nodeGraph.nodes.Length; i++)
                    {

                        // Scorch effects go on every eighth ground node (indices 0, 8, 16 and so
                        // on).
                        if (i % 8 == 0)
                        {
                            EffectManager.SimpleEffect(Prefabs.scorchEffect, nodeGraph.nodes[i].position, Quaternion.Euler(-90, 0, 0), false);
                        }
                    }
                }
            }


            // The exit is purely time-based; flags still pending at six seconds are not handled.
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }
    }
}
