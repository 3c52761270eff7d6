/*
 * Winds up the special, then grows the character before handing off to its swing state. OnEnter
 * adds armor on the server, locks skills, zooms out and faces the aim direction. FixedUpdate
 * scales the body and model toward three times their size after the startup delay. It switches to
 * SpecialSwing 0.7 s before its own duration ends.
 */
using EntityStates;
using RoR2;
using RoR2.UI;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Escanor
{
	class Special : EscanorState
    {
        private float duration = 3.1f;
        private float startup = 1.6f;
        private AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        private float targetScale = 3f;
        public override void OnEnter()
        {
            base.OnEnter();
            if (NetworkServer.active)
            {
                characterBody.AddBuff(Escanor.Prefabs.armor);
            }
            LockSkills();
            PlayAnimation("Gesture, Override", "BufferEmpty");
            PlayAnimation("FullBody, Override", "BufferEmpty");
            PlayAnimation("FullBody, Override", "GameOver", "Special", startup);
            ZoomOut();
            // Movement input is cleared first; it is only given a direction when the flattened aim
            // vector is non-zero.
            inputBank.moveVector = Vector3.zero;
            if (characterDirection)
            {
                Vector2 v = Util.Vector3XZToVector2XY(GetAimRay().direction);
                if (v != Vector2.zero)
                {
                    v.Normalize();
                    Vector3 joystick = new Vector3(v.x, 0, v.y).normalized;
                    characterDirection.moveVector = joystick;
                    inputBank.moveVector = characterDirection.forward;
                }
            }
            StartAimMode(5f, true);
            AkSoundEngine.PostEvent(Sounds.Play_Escanor_VO_GameOver, base.gameObject);

        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= startup && baseTransform && modelTransform)
            {
                // The scale factor runs over the 1.5 s from 1.6 s to 3.1 s, but the state leaves
                // at 2.4 s, so it reaches about (2.4 - 1.6) / 1.5 ≈ 0.53. Each Lerp starts from
                // the current scale, so the growth compounds from tick to tick.
                float curveValue = curve.Evaluate((fixedAge - startup) / (duration - startup));
                baseTransform.localScale = Vector3.Lerp(baseTransform.localScale, Vector3.one * targetScale, curveValue);
                modelTransform.localScale = Vector3.Lerp(modelTransform.localScale, Vector3.one * targetScale, curveValue);

            }
            // Example: 3.1 - 0.7 gives a hand-off at 2.4 s.
            if (fixedAge >= duration - 0.7f && isAuthority)
            {
                outer.SetNextState(new SpecialSwing());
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
