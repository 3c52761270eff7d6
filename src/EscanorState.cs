using EntityStates;
using RoR2;
using UnityEngine;

namespace Escanor
{
    /// <summary>
    /// Base for this mod's states. It caches whichever of EscanorBehaviour, TheOneBehaviour and the
    /// model's AnimationEventBehaviour exist; any of them may be null.
    /// </summary>
    class EscanorState : BaseState
    {
        protected EscanorBehaviour behaviour;
        protected TheOneBehaviour oneBehaviour;
        protected AnimationEventBehaviour eventBehaviour;
        protected Animator animator;
        protected Transform modelTransform;
        protected Transform baseTransform;

        public override void OnEnter()
        {
            base.OnEnter();
            behaviour = GetComponent<EscanorBehaviour>();
            oneBehaviour = GetComponent<TheOneBehaviour>();
            modelTransform = GetModelTransform();
            animator = GetModelAnimator();
            baseTransform = modelLocator ? modelLocator.modelBaseTransform : null;
            if (modelTransform)
            {
                eventBehaviour = modelTransform.GetComponent<AnimationEventBehaviour>();
            }
        }

        /// <summary>
        /// chance is a percentage: RangeInt(0, 100) yields 0–99, so Rng(25) passes for 25 of 100
        /// values, Rng(0) never passes and Rng(100) always does.
        /// </summary>
        protected bool Rng(float chance)
        {
            return RoR2Application.rng.RangeInt(0, 100) < chance;
        }

        protected void LockSkills()
        {
            SetCanExecute(false);
        }

        protected void UnlockSkills()
        {
            SetCanExecute(true);
        }

        /// <summary>
        /// Writes to whichever behaviour exists, so the same state code works on either body.
        /// </summary>
        private void SetCanExecute(bool value)
        {
            if (behaviour)
            {
                behaviour.canExecute = value;
            }
            if (oneBehaviour)
            {
                oneBehaviour.canExecute = value;
            }
        }

        /// <summary>
        /// Requests the aura aim only if none is held, so repeated calls never stack requests.
        /// ZoomIn disposes the request and clears it so a later ZoomOut can request again.
        /// </summary>
        protected void ZoomOut()
        {
            if (behaviour && cameraTargetParams && behaviour.aimRequest == null)
            {
                behaviour.aimRequest = cameraTargetParams.RequestAimType(CameraTargetParams.AimType.Aura);
            }
        }

        protected void ZoomIn()
        {
            if (behaviour && behaviour.aimRequest != null)
            {
                behaviour.aimRequest.Dispose();
                behaviour.aimRequest = null;
            }
        }
    }
}
