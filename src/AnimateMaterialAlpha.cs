/*
 * Fades a projector's material in and out over three seconds and then destroys its object. Start
 * builds a curve that rises from 0 to 1 at the midpoint and falls back to 0. Update feeds that
 * curve into the shader's _ExternalAlpha.
 */
using RoR2;
using UnityEngine;

namespace Escanor
{
    class AnimateMaterialAlpha : MonoBehaviour
    {
        private AnimationCurve curve;
        private Material mat;
        private float time;
        private float timeMax = 3;

        private void Start()
        {
            // Needs a Projector on the same object.
            mat = GetComponent<Projector>().material;

            curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            curve.preWrapMode = WrapMode.Once;
            curve.postWrapMode = WrapMode.Once;
        }

        private void Update()
        {
            // Time stops advancing while the game is paused. At 1.5 s, 1.5 / 3 = 0.5 evaluates to
            // the peak alpha of 1.
            if (!PauseManager.isPaused)
                time = Mathf.Min(timeMax, time + Time.deltaTime);

            var alpha = curve.Evaluate(time / timeMax);

            mat.SetFloat("_ExternalAlpha", alpha);

            if (time >= timeMax)
            {
                Destroy(gameObject);
            }
        }
    }
}
