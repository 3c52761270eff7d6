/*
 * Release of the utility. It triggers the animator, hops upward and plays the release sounds. At
 * 0.35 seconds it removes the charge effect and, on the authority, fires one fireball along the
 * aim ray for twice body damage at speed 120, stunning and slowing. At 0.5 seconds it returns to
 * main, and on exit it unlocks the skills Utility locked.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.AddressableAssets;
using EntityStates;
using RoR2;
using RoR2.Projectile;

namespace Escanor
{
	class UtilityFire : EscanorState
	{
        float duration = 0.5f;
        bool hasFired;

        public override void OnEnter()
		{
			base.OnEnter();

			animator.SetTrigger("trigger");

			SmallHop(characterMotor, 20);


			AkSoundEngine.PostEvent(Sounds.Play_Escanor_ChargeAndFire_Release, gameObject);

			AkSoundEngine.PostEvent(Sounds.Play_Escanor_VO_Secondaries, gameObject);
		}



		public override void FixedUpdate()
        {
            base.FixedUpdate();


			// hasFired makes the release happen once, even though the time check stays true on
			// later ticks.
			if (fixedAge >= 0.35f && !hasFired)
			{
				hasFired = true;

				if (behaviour.effectInstance)
				{
					// This runs outside the authority check, so each instance removes the charge
					// effect UtilityAim created for it.
					Destroy(behaviour.effectInstance);
				}

				if (isAuthority)
				{

					Ray aimRay = GetAimRay();


					FireProjectileInfo projectileInfo = new FireProjectileInfo
					{
						crit = RollCrit(),
						damage = characterBody.damage * 2,

						damageTypeOverride = DamageType.Stun1s | DamageType.SlowOnHit,

						damageColorIndex = DamageColorIndex.Default,

						force = 500f,
						owner = gameObject,

						position = aimRay.origin,
						procChainMask = default(ProcChainMask),

						projectilePrefab = Prefabs.fireballProjectile,

						rotation = Quaternion.LookRotation(aimRay.direction),

						useFuseOverride = false,
						useSpeedOverride = true,
						speedOverride = 120,

						target = null
					};
					ProjectileManager.instance.FireProjectile(projectileInfo);

				}
			}

			if (fixedAge >= duration && isAuthority)
			{
				outer.SetNextStateToMain();
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			UnlockSkills();
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Vehicle;
		}
	}
}
