/*
 * Holds per-game settings set in the Unity inspector; on Awake it logs errors for an unset key or
 * dev mode, then stores the device identifier.
 */
using UnityEngine;

namespace SytaVex.GameUtils
{
    public class Config : MonoBehaviour
    {
        public bool hideOnClickOutside = false;
        public bool isDevMode = false;
        public string gameKey = "";
        public bool showCloseButton = true;
        public string deviceKey { get; set; }
        void Awake()
        {
            // Only logs; an empty key or this one listed value does not stop startup.
            if (gameKey == "" || gameKey == "8f3f33")
            {
                Debug.LogError("[GAMEUTILS] key not set");
            }
            if (isDevMode)
            {
                Debug.LogError("[GAMEUTILS] is mode DEV");
            }
            // deviceKey stays null until Awake runs, so anything reading it must run afterwards.
            deviceKey = SystemInfo.deviceUniqueIdentifier;
        }
    }
}
