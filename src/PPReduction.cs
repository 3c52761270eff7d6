/*
 * Fades a post-process volume in and then out over duration seconds. The fade-out begins once 80%
 * of the duration has passed.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

namespace Escanor
{
    class PPReduction : MonoBehaviour
    {
        private AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

        public float duration;

        public PostProcessVolume pp;

        private float stopwatch;

        private float age;

        private void OnEnable()
        {
            pp = GetComponent<PostProcessVolume>();
            // duration must be set to a positive value. The volume starts with zero weight.
            pp.weight = 0;
        }

        private void FixedUpdate()
        {
            age += Time.fixedDeltaTime;

            if (age >= duration * 0.8f)
            {
                stopwatch += Time.fixedDeltaTime;
                // The curve is linear, so each step subtracts the seconds since the 80% mark
                // divided by duration, times 0.2. With a duration of 10, one second in removes
                // 0.02 per step.
                float time = stopwatch / duration * 0.2f;

                float amount = curve.Evaluate(time);
                pp.weight -= amount;
            }
            else
            {
                if (pp.weight < 1)
                {
                    // Each step adds age divided by duration, times 0.1, until weight reaches 1.
                    // With a duration of 10 at age 2, that is 0.02.
                    float time = age / duration * 0.1f;

                    float amount = curve.Evaluate(time);
                    pp.weight += amount;
                }
            }
        }
    }
}
