// Stand-in for the GameAnalytics service (GameAnalyticsSDK): each call goes to the log.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        public static void Initialize() {
            Debug.Log("[GameAnalytics] Initialize");
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01) {
            Debug.Log("[GameAnalytics] Progression " + progressionStatus + " " + progression01);
        }
    }
}
