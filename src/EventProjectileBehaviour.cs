/*
 * Holds a projectile at a muzzle on its owner's model until the owner's AnimationEventBehaviour
 * signals it, then launches it. Update finds its components lazily and disables ProjectileSimple
 * so the projectile stays put. It binds to the owner once the networked owner is set, keeps the
 * projectile on the parent transform, and starts the ghost's scale curve when sphereScale is
 * raised. FixedUpdate calls FireSphere, which on fireSphere aims along the event direction,
 * detaches, re-enables movement and sets the collider radius. Sounds are tracked by playing ID so
 * OnDisable can stop them.
 */
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using On;

namespace Escanor
{
    class EventProjectileBehaviour : MonoBehaviour
    {
        [SerializeField] public ProjectileSimple simple;
        [SerializeField] public Rigidbody rigidBody;
        [SerializeField] public SphereCollider collider;
        [SerializeField] public ObjectScaleCurve scale;
        [SerializeField] public GameObject ghost;
        [SerializeField] public ProjectileController controller;
        [SerializeField] public GameObject owner;
        [SerializeField] public CharacterBody body;
        [SerializeField] public ModelLocator modelLocator;
        [SerializeField] public Transform parent;
        [SerializeField] public float damage;

        /// <summary>
        /// When there is no SphereCollider, this lets FireSphere add one with the given radius.
        /// </summary>
        public bool addCollider = false;
        /// <summary>
        /// Child name looked up through the owner model's ChildLocator.
        /// </summary>
        public string parentName = "sunMuzzle";
        public float radius = 3.0f;
        public uint scaleSound = 0;
        public uint launchSound = 0;
        public string loopSound = "";

        public float xDirection = 0;
        public float yDirection = 0;
        public float zDirection = 0;
        public AnimationEventBehaviour eventBehaviour;

        private bool playScaleSound = false;
        private bool playLaunchSound = false;
        private uint loopID = 0;
        private uint launchID = 0;
        private float stopwatch = 0f;

        private void OnEnable()
        {
            // The loop and launch IDs are kept so OnDisable can stop both sounds.
            loopID = Util.PlaySound(loopSound, gameObject);
        }

        private void OnDisable()
        {
            AkSoundEngine.StopPlayingID(loopID);
            AkSoundEngine.StopPlayingID(launchID);
        }

        private void Update()
        {
            if (!collider)
            {
                collider = GetComponent<SphereCollider>();
            }
            if (!simple)
            {
                simple = GetComponent<ProjectileSimple>();
                // Stays disabled until FireSphere runs, which keeps the projectile from flying off
                // while it is held.
                simple.enabled = false;
            }
            if (!rigidBody)
            {
                rigidBody = GetComponent<Rigidbody>();
            }

            // Binding happens once. After that owner stays set, so this block is skipped on later
            // frames.
            if (!owner)
            {
                controller = GetComponent<ProjectileController>();
                if (controller && controller.Networkowner)
                {
                    if (controller.ghost)
                    {
                        ghost = controller.ghost.gameObject;
                        scale = ghost.GetComponent<ObjectScaleCurve>();
                    }

                    owner = controller.owner;
                    body = owner.GetComponent<CharacterBody>();
                    if (body)
                    {
                        damage = body.damage;
                        modelLocator = body.modelLocator;
                        if (modelLocator && modelLocator.modelTransform)
                        {
                            eventBehaviour = modelLocator.modelTransform.GetComponent<AnimationEventBehaviour>();
                            if (eventBehaviour)
                            {
                                // Clearing both flags stops values left over from a previous cast
                                // from scaling or launching this projectile at once.
                                eventBehaviour.fireSphere = false;
                                eventBehaviour.sphereScale = false;
                            }
                            ChildLocator childLocator = modelLocator.modelTransform.GetComponent<ChildLocator>();
                            if (childLocator)
                            {
                                parent = childLocator.FindChild(parentName);
                            }
                        }
                    }
                }
            }

            if (eventBehaviour)
            {
                SphereScale();
                // While the sphere is held unfired, its collider stays off so it cannot hit
                // anything. The launch sound is posted once, on the first frame this happens.
                if (collider && !eventBehaviour.fireSphere)
                {
                    collider.enabled = false;
                    if (!playLaunchSound)
                    {
                        playLaunchSound = true;
                        launchID = AkSoundEngine.PostEvent(launchSound, gameObject);
                    }
                }
            }

            if (parent)
            {
                // Follows the muzzle every frame. FireSphere clears parent, so following stops
                // after launch.
                transform.position = parent.position;
            }

            if (rigidBody && simple && simple.enabled)
            {
                // A nonzero yDirection forces that vertical speed after launch. For example, 5
                // keeps the projectile rising at 5 units per second regardless of what the
                // rigidbody would do.
                if (yDirection != 0 && rigidBody.velocity.y != yDirection)
                {
                    rigidBody.velocity = new Vector3(rigidBody.velocity.x, yDirection, rigidBody.velocity.z);
                }
            }
        }

        private void FixedUpdate()
        {
            stopwatch += Time.fixedDeltaTime;
            FireSphere();
        }

        protected virtual void SphereScale()
        {
            if (eventBehaviour.sphereScale && scale)
            {
                scale.enabled = true;
                if (!playScaleSound)
                {
                    playScaleSound = true;
                    AkSoundEngine.PostEvent(scaleSound, gameObject);
                }
            }
        }

        protected virtual void FireSphere()
        {
            // Runs on every fixed step while fireSphere stays true, so the rotation and collider
            // settings are reapplied each step.
            if (eventBehaviour && eventBehaviour.fireSphere && simple)
            {
                transform.rotation = Util.QuaternionSafeLookRotation(eventBehaviour.direction);
                parent = null;
                simple.enabled = true;
                
                if (collider)
                {
                    collider.enabled = true;
                    collider.radius = radius;
                }
                else if (addCollider)
                {
                    SphereCollider sphere = gameObject.AddComponent<SphereCollider>();
                    if (sphere)
                    {
                        sphere.radius = radius;
                    }
                }
            }
        }
    }
}
