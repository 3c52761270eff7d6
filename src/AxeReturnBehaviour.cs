/*
 * Drives a thrown axe. On its first collision it stops and pins the rigidbody, spawns an impact
 * effect, plays a sound, and on the server deals a stunning hit to whatever it struck. FixedUpdate
 * waits for the owner's AnimationEventBehaviour to raise axeReturn and then restarts the spin.
 * body and behaviour are public and are filled in by whatever spawns the axe.
 */
using RoR2;
using UnityEngine;
using R2API;
using UnityEngine.Networking;

namespace Escanor
{
    class AxeReturnBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Factor applied to the rotator's speed once the axe returns.
        /// </summary>
        public float rotSpeed = -1;

        public AnimationEventBehaviour behaviour;
        public GameObject axe;
        public Transform targetTransform;
        private Rigidbody rigid;
        private Rewired.ComponentControls.Effects.RotateAroundAxis rotate;
        public CharacterBody body;

        private void Start()
        {
            rigid = GetComponent<Rigidbody>();
            rotate = GetComponent<Rewired.ComponentControls.Effects.RotateAroundAxis>();
        }

        private void OnCollisionEnter(Collision collision)
	    {
            rigid.velocity = Vector3.zero;
            rigid.freezeRotation = true;
            // Turning off collision detection and making the body kinematic means only the first
            // contact deals damage.
            rigid.detectCollisions = false;
            rigid.isKinematic = true;
            rotate.enabled = false;

            GameObject.Instantiate(Prefabs.impactEffect, collision.GetContact(0).point, Quaternion.identity).transform.localScale = Vector3.one;

            Util.PlaySound("Play_gravekeeper_attack2_impact", gameObject);

            if (collision.collider)
            {
                HealthComponent healthComponent = null;
                Vector3 position = collision.GetContact(0).point;

                // A HurtBox is resolved first. A CharacterBody on the same collider overrides it,
                // and in both cases the hit position moves to the body's core.
                HurtBox hurtBox = collision.collider.GetComponent<HurtBox>();
                if (hurtBox && hurtBox.healthComponent && hurtBox.healthComponent.body)
                {
                    healthComponent = hurtBox.healthComponent;
                    position = hurtBox.healthComponent.body.corePosition;
                }

                CharacterBody hitBody = collision.collider.GetComponent<CharacterBody>();
                if (hitBody && hitBody.healthComponent)
                {
                    healthComponent = hitBody.healthComponent;
                    position = hitBody.corePosition;
                }
            
                // Damage is dealt only on the server; clients just see the stop and the effect.
                // body must be set before any collision, or reading body.damage fails here.
                if (healthComponent && NetworkServer.active)
                {
                    DamageInfo info = new DamageInfo();
                    // Four times the owner's damage stat, so 12 damage gives a 48 hit before crit,
                    // with a one-second stun.
                    info.damage = body.damage * 4;
                    info.attacker = body.gameObject;
                    info.inflictor = body.gameObject;
                    info.force = Vector3.zero;
                    info.crit = body.RollCrit();
                    info.procChainMask = default(ProcChainMask);
                    info.procCoefficient = 1;
                    info.position = position;
                    info.damageColorIndex = DamageColorIndex.Default;
                    info.damageType = DamageType.Stun1s;

                    healthComponent.TakeDamage(info);
                    // Firing the global hit events lets on-hit item effects proc from this
                    // hand-built hit.
                    GlobalEventManager.instance.OnHitEnemy(info, healthComponent.gameObject);
                    GlobalEventManager.instance.OnHitAll(info, healthComponent.gameObject);
                }
            }
        }

        private void FixedUpdate()
        {
            if (behaviour && behaviour.axeReturn)
            {
                rigid.freezeRotation = false;
                rotate.enabled = true;
                // The speed is multiplied again on every fixed step while axeReturn stays true.
                // With the default -1, its sign alternates each step.
                rotate.fastRotationSpeed *= rotSpeed;
            }
        }
    }
}
