/*
 * Makes a wall's particle effects cycle on and off for random lengths of time, with each switch
 * scheduling the opposite one.
 */
using UnityEngine;

namespace SytaVex
{
    public class Wall : MonoBehaviour
    {
        private static float MIN_OFF_TIME = 10;
        private static float MAX_OFF_TIME = 30;

        private static float MIN_ON_TIME = 3;
        private static float MAX_ON_TIME = 5;

        private ParticleSystem[] particals;

        
        void Start()
        {
            particals = GetComponentsInChildren<ParticleSystem>();

            if (particals != null)
            {
                // Range(1, 5) below 4 happens with probability 3/4, so most walls start switched
                // off.
                if (Random.Range(1f,5f) < 4)
                {
                    SwitchOff();
                } else
                {
                    SwitchOn();
                }
            }
        }

        void SwitchOff()
        {
            foreach (ParticleSystem p in particals)
            {
                p.Stop();
            }

            // A wall stays off for 10 to 30 seconds and then stays on for 3 to 5 seconds.
            Invoke("SwitchOn", Random.Range(MIN_OFF_TIME, MAX_OFF_TIME));
        }

        void SwitchOn()
        {
            foreach (ParticleSystem p in particals)
            {
                p.Play();
            }
            Invoke("SwitchOff", Random.Range(MIN_ON_TIME, MAX_ON_TIME));
        }

    }

}
