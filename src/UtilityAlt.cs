/*
 * Runs an alternate utility skill as an entity state. On entry it locks the other skills, plays
 * the CruelSun gesture and may play a voice line. On the authority it then fires the sun
 * projectile from the sunMuzzle child and asks the camera for the Aura aim type. While the state
 * runs, the body turns to face the aim on the ground plane, and the aim direction is copied to the
 * shared eventBehaviour every physics tick. After 1.55 seconds the state sets
 * eventBehaviour.fireSphere, and the authority returns to the main state; OnExit gives back the
 * camera request and unlocks the skills.
 */
using EntityStates;
using UnityEngine;
using RoR2;
using RoR2.Projectile;
using UnityEngine.Networking;

namespace Escanor
{
    
    internal class UtilityAlt : EscanorState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            // A fireSphere flag still set from an earlier use is cleared along with sphereScale,
            // so the new cast starts from an unfired sphere.
            if (eventBehaviour)
            {
                if (eventBehaviour.fireSphere)
                {
                    eventBehaviour.fireSphere = false;
                    eventBehaviour.sphereScale = false;
                }
            }

            // Both override layers are cleared to BufferEmpty first, so the CruelSun gesture does
            // not blend with an animation that is still running.
            base.PlayAnimation("Gesture, Override", "BufferEmpty");
            base.PlayAnimation("FullBody, Override", "BufferEmpty");
            base.PlayAnimation("Gesture, Override", "CruelSun");
            LockSkills();

            // The voice line plays only when Rng(40) returns true, so it is not heard on every
            // cast.
            if (Rng(40))
            {
                AkSoundEngine.PostEvent(Sounds.Play_Escanor_VO_CruelSun, gameObject);
            }

            // Only the authority spawns the projectile, so it is fired once and not once per
            // client.
            if (base.isAuthority)
            {
                var aim = base.GetAimRay();

                // The arguments after the owner are damage, force 240, crit roll, colour, no
                // target and a speed override of 180. With a body damage of 12 and the coefficient
                // of 6, the projectile deals 72.
                ProjectileManager.instance.FireProjectile(
                    Prefabs.sunProjectile,
                    FindModelChild("sunMuzzle").position,
                    Util.QuaternionSafeLookRotation(aim.direction),
                    gameObject,
                    characterBody.damage * this.damageCoefficient,
                    240f,
                    base.RollCrit(),
                    DamageColorIndex.Default,
                    null,
                    180f);

                if (base.cameraTargetParams)
                {
                    this.request = base.cameraTargetParams.RequestAimType(CameraTargetParams.AimType.Aura);
                }
            }
        }

        public override void Update()
        {
            base.Update();
            Ray aimRay = base.GetAimRay();
            if (base.characterDirection)
            {
                // The aim is flattened to the XZ plane. When the aim points straight up or down
                // the result is zero, and the facing is left unchanged so that no zero vector is
                // normalized.
                Vector2 vector2 = Util.Vector3XZToVector2XY(aimRay.direction);
                if (vector2 != Vector2.zero)
                {
                    vector2.Normalize();
                    Vector3 moveVector = new Vector3(vector2.x, 0f, vector2.y).normalized;
                    base.characterDirection.moveVector = moveVector;
                }
            }
        }

        bool hasFired;
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (eventBehaviour)
            {
                // The aim direction is sent every tick, so eventBehaviour follows the current aim
                // while the state runs.
                eventBehaviour.direction = GetAimRay().direction;
                if (eventBehaviour.fireSphere)
                {
                    // hasFired makes the release sound post only once per state instance, however
                    // many ticks fireSphere stays true.
                    if (!hasFired)
                    {
                        hasFired = true;
                        AkSoundEngine.PostEvent(Sounds.Play_Escanor_ChargeAndFire_Release, gameObject);
                    }
                }
            }
            

            // When the set duration runs out, fireSphere is forced true even if nothing set it
            // earlier, so the sphere still fires.
            if (base.fixedAge >= this.duration)
            {
                if (eventBehaviour)
                {
                    if (!eventBehaviour.fireSphere)
                        eventBehaviour.fireSphere = true;
                }

                if (base.isAuthority)
                {
                    this.outer.SetNextStateToMain();
                }
            }
        }

        public override void OnExit()
        {
            // These conditions match the ones under which the request was made in OnEnter, so only
            // a request that was created is disposed.
            if (base.isAuthority)
            {
                if (base.cameraTargetParams)
                {
                    this.request.Dispose();
                }
            }
            
            UnlockSkills();
            base.OnExit();
        }

        /// <summary>
        /// States whose priority is below Vehicle cannot interrupt this one, so the cast cannot be
        /// cut short by ordinary skill input.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }

        float duration = 1.55f;
        float damageCoefficient = 6f;
        CameraTargetParams.AimRequest request;

    }

}
