/*
 * Links a character body to the MasterBehaviour on its master and lets the owning client ask the
 * server to swap bodies. OnEnable and FixedUpdate both look up the master, and FixedUpdate adds a
 * MasterBehaviour when none exists. This way each new body registers itself as the master's
 * behaviour. canExecute gates skills in EscanorSkillDef and the timed transformation in
 * MasterBehaviour.
 */
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using Rewired.Utils;

namespace Escanor
{
    class EscanorBehaviour : NetworkBehaviour
    {
        public bool canExecute = true;
        public CameraTargetParams.AimRequest aimRequest;
        public Vector3 direction;
        private CharacterBody body;
        private CharacterMaster master;
        public MasterBehaviour behaviour;
        public GameObject effectInstance;

        public Vector3[] positions = new Vector3[0];

        private void OnEnable()
        {
            body = GetComponent<CharacterBody>();
            if (body && body.masterObject)
            {
                master = body.master;
                behaviour = body.masterObject.GetComponent<MasterBehaviour>();
                if (behaviour)
                {
                    behaviour.behaviour = this;
                }
            }
        }

        /// <summary>
        /// Runs on the server when called by the client with authority. Only the two listed body
        /// names are accepted, so no other body can be swapped in through this command.
        /// </summary>
        [Command]
        public void CmdTransformBody(string bodyName)
        {
            if (master && (bodyName == "TheOneBody" || bodyName == "EscanorBody"))
            {
                master.TransformBody(bodyName);
            }
        }

        private void FixedUpdate()
        {
            if (body && body.masterObject)
            {
                if (!master)
                {
                    master = body.masterObject.GetComponent<CharacterMaster>();
                }

                if (!behaviour)
                {
                    behaviour = body.masterObject.GetComponent<MasterBehaviour>();
                    if (!behaviour)
                    {
                        behaviour = body.masterObject.AddComponent<MasterBehaviour>();
                        if (behaviour)
                        {
                            behaviour.behaviour = this;
                        }
                    }
                }
                else if (!behaviour.behaviour)
                {
                    behaviour.behaviour = this;
                }
            }
        }
    }
}
