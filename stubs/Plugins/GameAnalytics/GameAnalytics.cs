// Stand-in for the GameAnalytics SDK: each call is printed with Debug.Log, nothing is sent.
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics
    {
        static void Record(string aEvent) => Debug.Log("GameAnalytics: " + aEvent);

        public static void Initialize() => Record("initialize");
        public static void SetCustomDimension01(string customDimension) => Record("dimension01 " + customDimension);
        public static void NewDesignEvent(string eventName, float eventValue) => Record("design " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02) =>
            Record("progression " + progressionStatus + " " + progression01 + " " + progression02);
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score) =>
            Record("progression " + progressionStatus + " " + progression01 + " " + progression02 + " " + score);
    }
}
