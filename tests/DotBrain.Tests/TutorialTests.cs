/*
 * Tests for the first-run tutorial board. They cover the tip windows and the pointing finger, a
 * move that does not count, finishing the tutorial, and the coin costs of undo and hint. They also
 * cover the pause window and replaying from the menu. `playAll` drags each solution move at its
 * screen position with pauses around it, and `fingerOver` checks that the finger points at a move.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

public class TutorialTests : BoardGameTest
{
    void openTutorial()
    {
        // Choosing hero 1 on a new game leads into the Tutorial scene after the wait.
        start("wait 8", "press MenuManager.setBrainHero 1", "wait 7");
        Assert.Equal("Tutorial", Player.activeScene);
    }

    void playAll(IEnumerable<Move> moves)
    {
        // Each move is turned into one drag through the screen positions of its dots. The
        // 1.5-second waits on both sides let the board settle before the next drag.
        foreach (Move move in moves) run("wait 1.5", "drag " + string.Join(" ", move.moveDots.Select(p => screen(dot(p.Row, p.Col)))), "wait 1.5");
    }

    static bool fingerOver(Move move)
    {
        Vector3 f = active("Finger").transform.position;
        IEnumerable<Vector3> dots = move.moveDots.Select(p => dot(p.Row, p.Col).transform.position);
        // True when the finger lies in the box around the move's dots widened by 0.6 world units
        // on each side. For dots spanning x 1 to 3, the finger's x may be anywhere from 0.4 to
        // 3.6.
        return f.x >= dots.Min(d => d.x) - 0.6f && f.x <= dots.Max(d => d.x) + 0.6f && f.y >= dots.Min(d => d.y) - 0.6f && f.y <= dots.Max(d => d.y) + 0.6f;
    }

    [Fact]
    public void TipsAndTheFingerShowEachMoveAndOnlyItsDotsAreTaken()
    {
        openTutorial();
        List<Move> moves = solution();
        Assert.NotNull(active("TipWindow2"));
        Assert.True(fingerOver(moves[0]));

        // The 16 indices map to a 4x4 grid by row i / 4 and column i % 4, so i = 5 is row 1,
        // column 1. `outside` is the first cell not in the first move.
        Place outside = Enumerable.Range(0, 16).Select(i => new Place(i / 4, i % 4)).First(p => !moves[0].placeBelongToMove(p));
        // The neighbour is another cell outside the move that touches `outside`, diagonals
        // included, so the two form a draggable pair that is not the tip's move.
        Place neighbour = Enumerable.Range(0, 16).Select(i => new Place(i / 4, i % 4))
            .First(p => !moves[0].placeBelongToMove(p) && !p.isTheSame(outside) && System.Math.Abs(p.Row - outside.Row) <= 1 && System.Math.Abs(p.Col - outside.Col) <= 1);
        drag(new[] { outside, neighbour });
        // The wrong drag uses no move; 5 still remain.
        Assert.Equal(5, remainMoves);

        drag(moves[0].moveDots);
        Assert.Equal(4, remainMoves);
        Assert.NotNull(active("TipWindow3"));
        Assert.True(fingerOver(moves[1]));
    }

    [Fact]
    public void ClearingTheTutorialPassesItAndOpensTheMenuOnTheWheel()
    {
        openTutorial();
        playAll(solution());
        run("wait 8");
        Assert.Equal("MainMenuHero", Player.activeScene);
        // Finishing pays 10 coins (200 to 210), records the tutorial as passed and done, and
        // unlocks hero group 2. The menu then opens on the fortune wheel.
        Assert.Equal(210, (int)saved("coins"));
        Assert.Contains("af9e823f", saved("passLevels").Select(t => (string)t));
        Assert.True((bool)saved("teacherStates")["MainTutorialDone"]);
        Assert.Equal(HeroState.Unlocked, LevelManager.Instance.getStateForHeroGroup(2));
        Assert.NotNull(active("FortuneWheel"));
    }

    [Fact]
    public void UndoAndHintCostCoinsAndThePauseWindowRestartsOrLeaves()
    {
        // The first hint is pressed with no coins spent: coins stay at 200 and 5 moves remain.
        start("wait 8", "press MenuManager.setBrainHero 1", "wait 2", "press TutorialManager.useHint", "wait 5");
        Assert.Equal(200, LevelManager.Instance.getCoins());
        Assert.Equal(5, remainMoves);

        drag(solution()[0].moveDots);
        run("press TutorialManager.useUndo true", "wait 5");
        // Undo costs 5 coins (200 to 195) and gives back the move just made.
        Assert.Equal(195, LevelManager.Instance.getCoins());
        Assert.Equal(5, remainMoves);

        run("press TutorialManager.useHint", "wait 4");
        // This hint costs 50 coins (195 to 145) and also plays a move, leaving 4.
        Assert.Equal(145, LevelManager.Instance.getCoins());
        Assert.Equal(4, remainMoves);

        run("press TutorialManager.openPauseWindow", "wait 1");
        Assert.NotNull(active("PauseWindow"));
        run("press TutorialManager.restartLevel", "wait 1");
        Assert.Equal(5, remainMoves);
        run("press TutorialManager.openPauseWindow", "wait 1", "press TutorialManager.backToMenu", "wait 1");
        Assert.Equal("MainMenuHero", Player.activeScene);
    }

    [Fact]
    public void PlayingTheTutorialAgainFromTheOptionsPaysNothing()
    {
        openTutorial();
        playAll(solution());
        run("wait 8", "press MenuManager.closeFortuneWheelWindow", "press MenuManager.openTutorialWindow", "wait 7");
        Assert.Equal("Tutorial", Player.activeScene);
        playAll(solution());
        run("wait 8");
        Assert.Equal("MainMenuHero", Player.activeScene);
        // The coins stay at 210 after the second clear, so the replay paid nothing.
        Assert.Equal(210, (int)saved("coins"));
    }
}
