/*
 * Holds flags that its public methods raise and other components poll. EventProjectileBehaviour
 * reads fireSphere, sphereScale and direction, and AxeReturnBehaviour reads axeReturn. The methods
 * only set flags, and Throw also posts a voice sound. StopWalk is the only method here that clears
 * a flag; EventProjectileBehaviour resets fireSphere and sphereScale when a projectile binds to
 * its owner.
 */
using RoR2;
using UnityEngine;
using R2API;
using On;

namespace Escanor
{
    class AnimationEventBehaviour : MonoBehaviour
    {
        public bool fireSphere = false;
        public bool sphereScale = false;
        public bool charge = false;
        public bool fire = false;
        public bool walk = false;
        public bool axeThrow = false;
        public bool axeReturn = false;
        /// <summary>
        /// EventProjectileBehaviour uses this aim direction to orient a sphere at launch. It is not
        /// written in this class.
        /// </summary>
        public Vector3 direction;

        public void Throw()
        {
            axeThrow = true;
            AkSoundEngine.PostEvent(Sounds.Play_Escanor_VO_DivineSword, gameObject);
        }

        public void Return()
        {
            axeReturn = true;
        }

        public void Walk()
        {
            walk = true;
        }

        public void StopWalk()
        {
            walk = false;
        }

        public void Charge()
        {
            charge = true;
        }

        public void Fire()
        {
            fire = true;
        }

        public void SphereScale()
        {
            sphereScale = true;
        }

        public void FireSphere()
        {
            fireSphere = true;
        }
    }
}
