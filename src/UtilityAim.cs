/*
 * Mid-air aiming phase. It spawns a charge effect on the blade and stores it in
 * behaviour.effectInstance for UtilityFire to remove. On the authority it shows a ground indicator
 * and requests the aura aim mode. Each frame the indicator follows the aim point and the body
 * turns to the flattened aim direction. Velocity is zeroed every tick, and after one second, or a
 * primary or utility press, the state moves to UtilityFire.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using EntityStates;
using RoR2;
using RoR2.Skills;
using RoR2.Projectile;
using UnityEngine.Networking;
using EntityStates.Huntress;
using R2API.Networking.Interfaces;

namespace Escanor
{
	class UtilityAim : EscanorState
	{

		float duration = 1;

		GameObject areaIndicator;
		private CameraTargetParams.AimRequest request;



		public override void OnEnter()
		{
			base.OnEnter();

			var muzzle = FindModelChild("bladeMuzzle");

			behaviour.effectInstance = Object.Instantiate(Prefabs.chargeFireEffect, muzzle.position, Quaternion.identity, muzzle);

			behaviour.effectInstance.transform.localRotation = Quaternion.identity;


			if (isAuthority)
			{
				areaIndicator = UnityEngine.Object.Instantiate(EntityStates.Huntress.ArrowRain.areaIndicatorPrefab);

				areaIndicator.transform.localScale = Vector3.one * 6;

				if (cameraTargetParams)
				{
					request = cameraTargetParams.RequestAimType(CameraTargetParams.AimType.Aura);
				}
			}
		}

		public override void Update()
		{
			base.Update();

			Ray aimRay = GetAimRay();



			if (areaIndicator)
			{
				// Raycasts up to 1000 units plus the aim radius against world and entity layers.
				// With no hit, the indicator is placed 1000 units along the aim from the body.
				float maxDistance = 1000f;
				float rayRadius = 0f;
				if (Physics.Raycast(CameraRigController.ModifyAimRayIfApplicable(aimRay, base.gameObject, out rayRadius), out RaycastHit raycastHit, maxDistance + rayRadius, LayerIndex.world.mask | LayerIndex.entityPrecise.mask))
				{
					areaIndicator.transform.position = raycastHit.point;
				}
				else
				{
					areaIndicator.transform.position = transform.position + aimRay.direction * maxDistance;
				}
			}

			if (base.characterDirection)
			{
				Vector2 moveVector = Util.Vector3XZToVector2XY(aimRay.direction);

				if (moveVector != Vector2.zero)
				{
					moveVector.Normalize();

					Vector3 normalizedMoveVector = new Vector3(moveVector.x, 0f, moveVector.y).normalized;

					base.characterDirection.moveVector = normalizedMoveVector;
				}
			}
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();

			if (base.characterMotor)
			{
				base.characterMotor.velocity = Vector3.zero;
			}

			if (base.isAuthority)
			{

				// A skill1 or skill3 press fires before the one-second limit.
				if (fixedAge >= duration || inputBank.skill3.down || inputBank.skill1.down)
				{
					outer.SetNextState(new UtilityFire());
				}
			}
		}

		public override void OnExit()
		{
			// request only exists on the authority with cameraTargetParams present, matching where
			// it was created.
			if (isAuthority && cameraTargetParams)
			{
				request.Dispose();
			}

			if (areaIndicator)
			{
				EntityState.Destroy(areaIndicator);
			}


			base.OnExit();

		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Vehicle;
		}
	}
}
