/*
 * A HuntressTracker for the transformed body with its own indicator prefab and a tracking range of
 * 40 units. It registers with the master's MasterBehaviour so its canExecute can hold off the end
 * of the transformation.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using R2API;
using On;
using Rewired.Utils;

namespace Escanor
{
    class TheOneBehaviour : HuntressTracker
    {
        public HurtBox target
        {
            get
            {
                // Unity's null check turns a destroyed target into a plain null.
                return trackingTarget ? trackingTarget : null;
            }
        }

        public bool canExecute = true;
        public float forceSpeed = 1045f;
        public float returnSpeed = 5f;
        public float rotSpeed = -900f;
        public bool specialUsed = false;
        public CharacterMaster master;
        public MasterBehaviour masterBehaviour;

        private void Awake()
        {
            indicator = new Indicator(base.gameObject, Prefabs.oneIndicator);
        }

        private void OnEnable()
        {
            // Unity calls these messages on this class instead of the tracker's, so the base
            // versions must be called explicitly.
            base.OnEnable();
            maxTrackingDistance = 40f;
        }

        private void Start()
        {
            base.Start();
            master = characterBody.master;
            if (master)
            {
                masterBehaviour = master.GetComponent<MasterBehaviour>();
                if (masterBehaviour)
                {
                    masterBehaviour.oneBehaviour = this;
                }
            }
        }

        private void FixedUpdate()
        {
            base.FixedUpdate();
        }
    }
}
