// Stand-in for the GameAnalytics SDK: each event is printed instead of being sent.
using System;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }
    public enum GAErrorSeverity { Undefined, Debug, Info, Warning, Error, Critical }

    public static class GameAnalytics
    {
        public static void NewDesignEvent(string eventName) { Console.WriteLine("analytics: design " + eventName); }
        public static void NewDesignEvent(string eventName, float eventValue) { Console.WriteLine("analytics: design " + eventName + " " + eventValue); }
        public static void NewErrorEvent(GAErrorSeverity severity, string message) { Console.WriteLine("analytics: error " + severity + " " + message); }
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01) { Console.WriteLine("analytics: progression " + status + ":" + progression01); }
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, int score) { Console.WriteLine("analytics: progression " + status + ":" + progression01 + " " + score); }
        public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02) { Console.WriteLine("analytics: progression " + status + ":" + progression01 + ":" + progression02); }
    }
}
