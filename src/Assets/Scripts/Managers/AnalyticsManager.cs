/*
 * Wraps GameAnalytics in static methods that report tutorial start and completion, swing results,
 * level starts, design events and error events. Each method makes one SDK call and passes its
 * arguments through unchanged, and no state is kept between calls.
 */
using UnityEngine;
using GameAnalyticsSDK;

public static class AnalyticsManager {
    public static void sendStartTutorial() {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Tutorial");
    }


    public static void sendCompleteTutorial() {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Tutorial");
    }

    /// <summary>
    /// Sends the value as the score of a Complete progression named SwingBrain.
    /// </summary>
    public static void sendSwingFirstBrain(int value) {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "SwingBrain", value);
    }

    public static void sendStartLevel(string brainNum) {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, brainNum);
    }

    /// <summary>
    /// The two strings form a two-level progression, brain first and then level.
    /// </summary>
    public static void sendStartLevel(string brainNum, string levelNum) {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, brainNum, levelNum);
    }

    public static void sendDesignEvent(string designEvent) {
        GameAnalytics.NewDesignEvent(designEvent);
    }

    public static void sendDesignEvent(string designEvent, float value) {
        GameAnalytics.NewDesignEvent(designEvent, value);
    }

    public static void sendErrorEvent(GAErrorSeverity errorType, string errorMsg) {
        GameAnalytics.NewErrorEvent(errorType, errorMsg);
    }
}
