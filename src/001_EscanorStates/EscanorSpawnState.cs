using EntityStates;

namespace Escanor
{
    class EscanorSpawnState : EscanorState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            MasterBehaviour masterBehaviour = characterBody.master ? characterBody.master.GetComponent<MasterBehaviour>() : null;
            if (masterBehaviour && masterBehaviour.justDetransformed)
            {
                masterBehaviour.justDetransformed = false;
            }
            else
            {
                AkSoundEngine.PostEvent(Sounds.Play_Escanor_VO_EscanorLaugh, gameObject);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }

    class FastSpawnState : EscanorState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            AkSoundEngine.PostEvent(Sounds.Play_Escanor_VO_TheOneLaugh, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }
}
