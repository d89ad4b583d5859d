/*
 * Builds the tutorial scene on the shared board setup, using TutorialManager and DotTut in place
 * of the play manager and Dot. It then adds the remaining-moves animation, five tip windows, the
 * finger with its trail, and the pause and get-coins hanging windows.
 */
using UnityEngine;
using UnityPlayer;

public static partial class Scenes
{
    // "Tutorial": hero 1's board, played move by move with tips and a finger showing the way
    static void tutorial()
    {
        GameObject canvas;
        TutorialManager tut = boardScene<TutorialManager, DotTut>("DotTut", out canvas);
        Animator remainMoves = Build.animator("RemainMovesAnimator", canvas.transform, "Idle", 1f);
        remainMoves.defineState("RemainMoves", 1.5f);
        Build.set(tut, "remainMovesAnimator", remainMoves);
        Transform[] tips = new Transform[5];
        string[] tipTexts = { "Join dots of one colour", "Drag along the finger", "The dots above fall down", "Your moves are limited", "Clear the board!" };
        // tips and tipTexts must stay the same length: TipWindow1 gets the first text, and every
        // tip window starts hidden.
        for (int i = 0; i < tips.Length; i++)
        {
            tips[i] = inactive(Build.obj("TipWindow" + (i + 1), canvas.transform, 7)).transform;
            Build.comp<TMPro.TextMeshPro>("Tip" + (i + 1), tips[i]).text = tipTexts[i];
        }
        Build.set(tut, "tipsWindows", tips);
        // This finger object starts inactive and has no components of its own.
        Build.set(tut, "finger", inactive(Build.obj("Finger")).transform);
        Build.set(tut, "trailObj", Build.comp<TrailRenderer>("FingerTrail").gameObject);
        Build.set(tut, "pauseWindow", hangWindow("PauseWindow"));
        Build.set(tut, "getCoinsWindow", hangWindow("GetCoinsWindow"));
    }
}
