/*
 * Posts a sound once a set number of seconds has passed in fixed steps, then removes itself.
 */
using RoR2;
using UnityEngine;

namespace Escanor
{
    class DelayedSound : MonoBehaviour
    {
        public float delay = 1;
        public uint sound = Sounds.Play_Escanor_Superslash_Hit;

        private float stopwatch;

        private void FixedUpdate()
        {
            stopwatch += Time.fixedDeltaTime;
            if (stopwatch >= delay)
            {
                AkSoundEngine.PostEvent(sound, gameObject);
                // Destroys only this component; the object and the sound it posted remain.
                Destroy(this);
            }
        }
    }
}
