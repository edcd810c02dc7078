// Stand-in for NiceVibrations (MoreMountains.NiceVibrations), the device's haptics: each haptic goes to the log.
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact, RigidImpact, SoftImpact, None }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type) {
            Debug.Log("[Haptic] " + type);
        }
    }
}
