using EntityStates;

namespace Escanor
{
    /// <summary>
    /// Initial body state. It plays a spawn voice line and hands over to the main state on the
    /// first authority fixed update.
    /// </summary>
    class EscanorSpawnState : EscanorState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            AkSoundEngine.PostEvent(SpawnSound(), gameObject);
        }

        /// <summary>
        /// After a detransform, the flag is cleared and 0 is posted in place of the laugh, so the
        /// next ordinary spawn laughs again.
        /// </summary>
        protected virtual uint SpawnSound()
        {
            MasterBehaviour masterBehaviour = characterBody.master ? characterBody.master.GetComponent<MasterBehaviour>() : null;
            if (masterBehaviour && masterBehaviour.justDetransformed)
            {
                masterBehaviour.justDetransformed = false;
                return 0;
            }
            return Sounds.Play_Escanor_VO_EscanorLaugh;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        /// <summary>
        /// Death priority means nothing short of death interrupts the spawn.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }

    /// <summary>
    /// Spawn state for The One; it always uses the other laugh and never reads justDetransformed.
    /// </summary>
    class FastSpawnState : EscanorSpawnState
    {
        protected override uint SpawnSound()
        {
            return Sounds.Play_Escanor_VO_TheOneLaugh;
        }
    }
}
