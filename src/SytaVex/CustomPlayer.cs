using System;
using UnityEngine;

namespace SytaVex {
    /// <summary>
    /// Items unlocked at the saved level: one more of each kind per level, up to the count of that
    /// kind, numbered from 0 (the item prefabs are GunA0, WingA0, ...).
    /// </summary>
    public static class CustomPlayer {
        public const int NB_GUNS = 5;
        public const int NB_WINGS = 5;
        public const int NB_SPOILERS = 5;
        public const int NB_ACCESSORIES = 5;

        private static int _unlockedGuns = 1;
        private static int _unlockedWings = 1;
        private static int _unlockedSpoilers = 1;
        private static int _unlockedAccessories = 1;

        public static void InitItemAtCurrentLevel() {
            int level = DataManager.GetLevel();
            _unlockedGuns = Math.Min(level, NB_GUNS);
            _unlockedWings = Math.Min(level, NB_WINGS);
            _unlockedSpoilers = Math.Min(level, NB_SPOILERS);
            _unlockedAccessories = Math.Min(level, NB_ACCESSORIES);
        }

        public static int GetRandomGun() {
            return UnityEngine.Random.Range(0, _unlockedGuns);
        }

        public static int GetRandomWings() {
            return UnityEngine.Random.Range(0, _unlockedWings);
        }

        public static int GetRandomSpoiler() {
            return UnityEngine.Random.Range(0, _unlockedSpoilers);
        }

        public static int GetRandomAccessory() {
            return UnityEngine.Random.Range(0, _unlockedAccessories);
        }
    }
}
