/*
 * Closing state of the special. It zooms in, eases the root and model scale back toward one, and
 * returns to main after half a second. On exit it fires the animator trigger, unlocks skills and,
 * on the server, removes the Prefabs.armor buff.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine.Networking;
using R2API.Networking.Interfaces;

namespace Escanor
{
    class SpecialEnd : EscanorState
    {
        float duration = 1f;

        AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

        public override void OnEnter()
        {
            base.OnEnter();

            ZoomIn();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (baseTransform && modelTransform)
            {
                // Each tick lerps from the current scale by the eased value of fixedAge/1; at 0.5
                // seconds the curve gives 0.5.
                var mult = curve.Evaluate(fixedAge / duration);

                baseTransform.localScale = Vector3.Lerp(baseTransform.localScale, Vector3.one, mult);
                modelTransform.localScale = Vector3.Lerp(modelTransform.localScale, Vector3.one, mult);
            }

            // Leaves at duration minus 0.5, so only the first half of the curve is ever used.
            if (fixedAge >= duration - 0.5f && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            animator.SetTrigger("trigger");

            UnlockSkills();

            if (NetworkServer.active)
            {
                characterBody.RemoveBuff(Prefabs.armor);
            }

            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Vehicle;
        }
    }
}
