using System;
using MoreMountains.NiceVibrations;
using UnityEngine;

namespace SytaVex {
    public static class Utils {
        public static bool VIDEO_MODE = false;
        /// <summary>
        /// How far LevelCounter moves down in video mode.
        /// </summary>
        public static float VIDEO_MARGE = 150f;

        public static string[] colors = {
            "#E53935", "#1E88E5", "#43A047", "#FDD835", "#8E24AA",
            "#FB8C00", "#00ACC1", "#D81B60", "#6D4C41", "#546E7A"
        };

        public static Color StringToColor(string hex) {
            int rgb = Convert.ToInt32(hex.TrimStart('#'), 16);
            return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
        }

        public static LevelJson[] GetMaps() {
            TextAsset maps = Resources.Load<TextAsset>("Maps");
            return JsonUtility.FromJson<ObjectJson<LevelJson>>(maps.text).data;
        }

        /// <summary>
        /// Yaw in degrees (-180..180) of the direction from `from` to `to` in the x/z plane: 0
        /// toward +z, 90 toward +x.
        /// </summary>
        public static float GetLocalAngleBetween(Vector3 from, Vector3 to) {
            return Mathf.Atan2(to.x - from.x, to.z - from.z) * Mathf.Rad2Deg;
        }

        public static void VibrationTrigger(HapticTypes type) {
            MMVibrationManager.Haptic(type);
        }
    }
}
