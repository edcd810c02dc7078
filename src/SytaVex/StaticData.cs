/*
 * Keeps its game object alive across scene loads and exposes a static unlock flag.
 */
using UnityEngine;
namespace SytaVex
{
    public class StaticData : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public static bool UnlockNewItem = false;
    }  
}  
