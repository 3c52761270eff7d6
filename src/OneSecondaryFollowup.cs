/*
 * Follow-up to the dash. It triggers the animator and shows the weapon trail. On the authority it
 * fires one projectile from the feet along the facing direction, for 7.5 times body damage with a
 * one-second stun that bypasses block. After 0.4 seconds it returns to the main state.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using EntityStates;
using EntityStates.BrotherMonster;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using RoR2.GrandParentSun;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;
using R2API.Networking.Interfaces;
#pragma warning disable Publicizer001 // Accessing a member that was not originally public

namespace Escanor
{
	class OneSecondaryFollowup : EscanorState
	{
		float duration = 0.4f;

		TrailRenderer trail;

		BullseyeSearch search = new BullseyeSearch();

		GameObject hitEffect = Prefabs.Load<GameObject>("RoR2/Base/LemurianBruiser/OmniExplosionVFXLemurianBruiserFireballImpact.prefab");

		public override void OnEnter()
		{
			base.OnEnter();


			animator.SetTrigger("trigger");


			trail = FindModelChild("trailEffect").GetComponent<TrailRenderer>();
			trail.emitting = true;
			trail.time = 0.4f;


			AkSoundEngine.PostEvent("Play_grandparent_attack3_sun_spawn", gameObject);


			if (isAuthority)
			{

				FireProjectileInfo projectileInfo = new FireProjectileInfo
				{
					crit = RollCrit(),
					damage = characterBody.damage * 7.5f,

					damageTypeOverride = DamageType.Stun1s | DamageType.BypassBlock,

					damageColorIndex = DamageColorIndex.Default,

					force = 500f,
					owner = gameObject,

					position = characterBody.footPosition,
					procChainMask = default(ProcChainMask),

					projectilePrefab = Prefabs.oneLineProjectile,

					rotation = Quaternion.LookRotation(characterDirection.forward),

					useFuseOverride = false,

					target = null
				};
				// The projectile is fired only on the authority.
				ProjectileManager.instance.FireProjectile(projectileInfo);

			}
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			if (fixedAge >= duration && isAuthority)
			{
				outer.SetNextStateToMain();
			}
		}

		/// <summary>
		/// OnExit runs on every way out, including interruption, so the trail, zoom and the skills
		/// locked by OneSecondary are restored even if this state is cut short.
		/// </summary>
		public override void OnExit()
		{
			trail.emitting = false;

			ZoomIn();

			UnlockSkills();

			base.OnExit();

		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Skill;
		}
	}
}
