using UnityEngine;

namespace SytaVex {
    /// <summary>
    /// Saved data in PlayerPrefs: the level (from 1), the pseudo and the chosen items.
    /// </summary>
    public static class DataManager {
        public enum CustomItem {
            Gun,
            Wing,
            Spoiler,
            Accessory,
            Color
        }

        public const string LEVEL_KEY = "level";
        public const string PSEUDO_KEY = "pseudo";

        public static int GetLevel() {
            return PlayerPrefs.HasKey(LEVEL_KEY) ? PlayerPrefs.GetInt(LEVEL_KEY) : 1;
        }

        public static void NextLevel() {
            PlayerPrefs.SetInt(LEVEL_KEY, GetLevel() + 1);
        }

        public static string GetPseudo(string fallback) {
            return PlayerPrefs.HasKey(PSEUDO_KEY) ? PlayerPrefs.GetString(PSEUDO_KEY) : fallback;
        }

        /// <summary>
        /// The key is the kind in lower case, e.g. "gun"; 0 when nothing is saved.
        /// </summary>
        public static int GetCustomPlayerItem(CustomItem item) {
            string key = GetItemKey(item);
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) : 0;
        }

        public static string GetItemKey(CustomItem item) {
            return item.ToString().ToLower();
        }
    }
}
