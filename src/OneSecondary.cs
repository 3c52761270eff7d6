/*
 * Dash attack. The character turns toward the flattened aim direction, waits one second, then
 * dashes along it while collecting nearby enemies. It hands off to OneSecondaryFollowup on the
 * first enemy found, or once 1.3 seconds have passed. Skills are locked and the camera zoomed out
 * here; OneSecondaryFollowup unlocks skills and zooms back in.
 */
using System.Linq;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using R2API.Networking.Interfaces;
using R2API;
#pragma warning disable Publicizer001 // Accessing a member that was not originally public

namespace Escanor
{
	class OneSecondary : EscanorState
	{
		float duration = 1.3f;

		List<HealthComponent> hitlist = new List<HealthComponent>();

		Vector3 direction;

		/// <summary>
		/// Seconds before the dash starts. With duration 1.3, the dash window is only the last 0.3
		/// seconds.
		/// </summary>
		float dashDelay = 1;

		float speedMult;

		AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		bool doOnce = true;

		public override void OnEnter()
		{
			base.OnEnter();

			PlayAnimation("Gesture, Override", "BufferEmpty");
			PlayAnimation("FullBody, Override", "BufferEmpty");
			PlayAnimation("FullBody, Override", "SuperSlash", "M2", 1f);

			LockSkills();

			if (characterDirection)
			{
				// The aim's height is dropped so the dash stays horizontal. An aim straight up or
				// down gives a zero vector, which leaves direction unset.
				Vector2 moveVector = Util.Vector3XZToVector2XY(GetAimRay().direction);

				if (moveVector != Vector2.zero)
				{
					moveVector.Normalize();
					Vector3 normalizedMoveVector = new Vector3(moveVector.x, 0, moveVector.y).normalized;

					characterDirection.moveVector = normalizedMoveVector;

					direction = characterDirection.moveVector;
					inputBank.moveVector = characterDirection.moveVector;
				}
			}


			// Move speed is clamped to 7..18, so a speed of 25 dashes as 18 and a speed of 5
			// dashes as 7.
			speedMult = Mathf.Clamp(moveSpeedStat, 7, 18);


			StartAimMode(5, true);
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();


			if (isAuthority)
			{
				if (fixedAge >= dashDelay)
				{
					// The voice line and zoom-out run on the first dash tick only.
					if (doOnce)
					{
						doOnce = false;

						AkSoundEngine.PostEvent(Sounds.Play_Escanor_VO_Secondaries, gameObject);

						ZoomOut();
					}


					var cols = Physics.OverlapSphere(transform.position, characterBody.radius + 3, LayerIndex.entityPrecise.mask);

					for (var i = 0; i < cols.Length; i++)
					{
						var hurtBox = cols[i].GetComponent<HurtBox>();


						// Keeps only living enemy-team health components other than the caster's
						// own, each added once even when several hurtboxes of one body overlap the
						// sphere.
						if (hurtBox && hurtBox.healthComponent != healthComponent && hurtBox.healthComponent.alive && hurtBox.healthComponent.body && hurtBox.healthComponent.body.teamComponent && TeamMask.GetEnemyTeams(teamComponent.teamIndex).HasTeam(hurtBox.healthComponent.body.teamComponent.teamIndex) && !hitlist.Contains(hurtBox.healthComponent))
						{
							hitlist.Add(hurtBox.healthComponent);
						}
					}


					if (characterMotor)
					{
						characterMotor.velocity = Vector3.zero;

						// The curve is sampled from about 0.77 (1/1.3) up to 1. At walkT 1 with
						// speedMult 10 and a 0.02 s tick, the body moves 30*10*0.02 = 6 units per
						// tick.
						var walkT = curve.Evaluate(fixedAge / duration);

						characterMotor.rootMotion += direction * 30 * speedMult * walkT * Time.fixedDeltaTime;
					}
				}



				// This is checked every tick, but the list only fills after dashDelay, so contact
				// can end the state no earlier than one second in.
				if (hitlist.Count > 0)
				{
					outer.SetNextState(new OneSecondaryFollowup());
				}

				else if (fixedAge >= duration)
				{
					outer.SetNextState(new OneSecondaryFollowup());
				}

			}
		}

		public override void OnExit()
		{
			base.OnExit();

		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Skill;
		}
	}
}
