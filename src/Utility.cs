/*
 * Launch of the utility. It locks skills, plays the charge animation and sounds, and for 0.4
 * seconds drives the body straight up with eased root motion. It then moves to UtilityAim; skills
 * stay locked until UtilityFire unlocks them.
 */
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;
using EntityStates.Huntress;
using RoR2;

namespace Escanor
{
	class Utility : EscanorState
    {

        float duration = 0.4f;

        AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);


        public override void OnEnter()
        {
            base.OnEnter();


            LockSkills();

            PlayAnimation("Gesture, Override", "BufferEmpty");
            PlayAnimation("FullBody, Override", "BufferEmpty");
            PlayAnimation("FullBody, Override", "Charge", "Utility", duration);


            StartAimMode(5, true);



            // Rng(50) chooses which of the two voice lines plays.
            AkSoundEngine.PostEvent(Rng(50) ? Sounds.Play_Escanor_VO_ChargeAndFire : Sounds.Play_Escanor_VO_Secondaries, gameObject);

            AkSoundEngine.PostEvent(EntityStates.BrotherMonster.EnterSkyLeap.soundString, gameObject);
        }


        public override void FixedUpdate()
        {
            base.FixedUpdate();


			if (characterMotor)
			{
				var walkT = curve.Evaluate(fixedAge / duration) * Time.fixedDeltaTime;

				// rootMotion is assigned rather than added, replacing other root motion this tick.
				// The rise peaks at 60 units per second as the curve nears 1.
				characterMotor.rootMotion = (Vector3.up * 60f * walkT);
			}


			if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextState(new UtilityAim());
			}
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }
    }
}
