/*
 * Plays boards in Board_Physics by replaying moves from the stored solutions, then checks
 * remaining moves, available dots, coins, windows and saved values. Most tests use hero 2's first
 * board, which starts with 16 dots and 2 moves. The asserts also imply a start of 200 coins and an
 * award of 10 coins for that board.
 */
using System.Collections.Generic;
using System.Linq;
using UnityPlayer;
using Xunit;

public class BoardTests : BoardGameTest
{
    [Fact]
    public void AChainOfTwoOrMoreIsAMoveButOneDotOrADragBackIsNot()
    {
        openBoard(2, 1);
        Place first = solution()[0].moveDots[0];
        Place second = solution()[0].moveDots[1];
        // A one-dot drag and a drag that goes out and comes back to the same dot must both leave
        // the moves and all 16 dots untouched.
        drag(new[] { first });
        drag(new[] { first, second, first });
        Assert.Equal(2, remainMoves);
        Assert.Equal(16, live<Dot>().Count(d => d.IsAvail()));

        int chain = solution()[0].moveDots.Count;
        drag(solution()[0].moveDots);
        Assert.Equal(1, remainMoves);
        // A real move removes one dot for each place in its chain.
        Assert.Equal(16 - chain, live<Dot>().Count(d => d.IsAvail()));
    }

    [Fact]
    public void EveryHerosLastBoardIsClearedByItsSolutionInTheGame()
    {
        // Heroes 2 to 20 are covered, each on its last board, with every move of the first
        // solution replayed.
        for (int hero = 2; hero <= 20; hero++)
        {
            openBoard(hero, LevelManager.Instance.getHeroGroupById(hero).getBoardsQuantity());
            foreach (Move move in solution()) drag(move.moveDots);
            Assert.True(PlayManagerPhysics.Instance.levelComplete(), "hero " + hero);
        }
    }

    [Fact]
    public void ClearingABoardPassesItAndPaysItsAwardOnce()
    {
        openBoard(2, 1);
        string id = LevelManager.Instance.getActualLevel().Id;
        foreach (Move move in solution()) drag(move.moveDots);
        Assert.Equal("10", text("coinsAwardText"));
        Assert.NotEmpty(text("wowText"));
        Assert.Contains(id, saved("passLevels").Select(t => (string)t));
        // The award raises the saved coins from 200 to 210, and the board id is added to
        // passLevels.
        Assert.Equal(210, (int)saved("coins"));
        run("wait 8");
        Assert.Equal("MainMenuHero", Player.activeScene);

        openBoard(2, 1);
        foreach (Move move in solution()) drag(move.moveDots);
        run("wait 8");
        // Replaying a passed board leaves the coins at 210, so the award is paid only once.
        Assert.Equal(210, LevelManager.Instance.getCoins());
    }

    [Fact]
    public void UndoBringsTheLastMoveBackForFiveCoinsOrOpensTheShop()
    {
        openBoard(2, 1);
        drag(solution()[0].moveDots);
        run("press PlayManagerPhysics.useUndo true", "wait 3");
        // Undo costs 5 coins, so 200 becomes 195, and it restores both the move and the 16 dots.
        Assert.Equal(195, LevelManager.Instance.getCoins());
        Assert.Equal(2, remainMoves);
        Assert.Equal(16, live<Dot>().Count(d => d.IsAvail()));

        drag(solution()[0].moveDots);
        // With no coins left, undo must keep the move count at 1 and open the shop instead.
        LevelManager.Instance.clearCoins();
        run("press PlayManagerPhysics.useUndo true", "wait 1");
        Assert.Equal(1, remainMoves);
        Assert.NotNull(live<ShopWindowController>().FirstOrDefault());
    }

    [Fact]
    public void HintPlaysTheSolutionsNextMoveForFiftyCoinsOrOpensTheShop()
    {
        openBoard(3, 1);
        run("press PlayManagerPhysics.useHint", "wait 5");
        // A hint costs 50 coins, so 200 becomes 150, and it plays one move of the solution.
        Assert.Equal(150, LevelManager.Instance.getCoins());
        Assert.Equal(solution().Count - 1, remainMoves);

        // Taking away 150 coins leaves 0, which is too little for the next hint.
        LevelManager.Instance.changeCoinsQuantity(-150);
        run("press PlayManagerPhysics.useHint", "wait 2");
        Assert.Equal(solution().Count - 1, remainMoves);
        Assert.NotNull(live<ShopWindowController>().FirstOrDefault());
    }

    [Fact]
    public void HintDoesNothingOnAChestBoard()
    {
        start("wait 8");
        LevelManager.Instance.getTeacherStates().GamePlayTutorialDone = true;
        LevelManager.Instance.setActualChest(LevelManager.Instance.getChestGroupById(1));
        LevelManager.Instance.setBoardFromActHeroOrChestGroup(1);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Board_Physics");
        run("wait 1", "press PlayManagerPhysics.useHint", "wait 5");
        // On a chest board the hint takes no coins, so they stay at 200, and it uses no move.
        Assert.Equal(200, LevelManager.Instance.getCoins());
        Assert.Equal(solution().Count, remainMoves);
    }

    [Fact]
    public void RestartReloadsTheBoardWithAllItsMoves()
    {
        openBoard(2, 1);
        drag(solution()[0].moveDots);
        run("press PlayManagerPhysics.restartLevel", "wait 1");
        Assert.Equal(2, remainMoves);
        Assert.Equal(16, live<Dot>().Count(d => d.IsAvail()));
    }

    [Fact]
    public void OutOfMovesSaysSoAndOpensTheNoMoveWindowOnlyTheFirstTime()
    {
        openBoard(2, 1);
        List<Move> moves = solution();
        // The solution's first chain is split into two 2-dot moves, which spends both moves
        // without clearing the board.
        drag(moves[0].moveDots.Take(2));
        drag(moves[0].moveDots.Skip(2).Take(2));
        Assert.Equal(0, remainMoves);
        Assert.NotNull(active("NoMoveWindow"));
        // Showing the window also saves nomovewindow as 0, which is why the second run after the
        // restart shows no window.
        Assert.Equal(0, (int)saved("nomovewindow"));

        run("press PlayManagerPhysics.restartLevel", "wait 1");
        drag(moves[0].moveDots.Take(2));
        drag(moves[0].moveDots.Skip(2).Take(2));
        Assert.Null(active("NoMoveWindow"));
    }

    [Fact]
    public void NoTwoNeighboursOfOneColourLeftMakesTheButtonsJump()
    {
        openBoard(4, 1);
        // These fixed places on hero 4's first board leave no two neighbouring dots of one colour,
        // while one move is still left.
        drag(new[] { new Place(0, 1), new Place(1, 0), new Place(1, 1), new Place(2, 2), new Place(3, 1), new Place(3, 2) });
        drag(new[] { new Place(1, 3), new Place(2, 2), new Place(2, 1), new Place(2, 0), new Place(3, 1), new Place(3, 2), new Place(2, 3) });
        Assert.Equal(1, remainMoves);
        Assert.NotNull(active("NoMoveWindow"));
        // The buttons jump, so the undo button is no longer at its resting y of 0.
        Assert.NotEqual(0f, active("undoButton").GetComponent<UnityEngine.UI.Button>().rectTransform().anchoredPosition.y);
    }

    [Fact]
    public void ExitWindowOpensWithTheBackKeyClosesOnATapOutsideAndLeadsToTheMenu()
    {
        openBoard(2, 1);
        run("back", "wait 1");
        Assert.NotNull(active("ExitWindow"));
        // The tap at (540, 100) lands outside the window, which closes it.
        run("tap 540 100", "wait 1");
        Assert.Null(active("ExitWindow"));

        run("press PlayManagerPhysics.openExitWindow", "wait 1", "press PlayManagerPhysics.backToMenu", "wait 1");
        Assert.Equal("MainMenuHero", Player.activeScene);
    }

    [Fact]
    public void OptionsWindowTogglesAreSaved()
    {
        openBoard(2, 1);
        run("press PlayManagerPhysics.openOptionsWindow", "wait 1");
        Assert.NotNull(active("OptionsWindow"));
        run("press PlayManagerPhysics.toggleMusicButton", "press PlayManagerPhysics.toggleEffectsButton",
            "press PlayManagerPhysics.toggleDaltoButton", "press PlayManagerPhysics.toggleShowNoMoveWindowButton");
        Assert.False((bool)saved("music"));
        Assert.False((bool)saved("effects"));
        Assert.True((bool)saved("dalto"));
        Assert.Equal(0, (int)saved("nomovewindow"));
    }

    [Fact]
    public void HowToWindowShowsOnTheFirstBoardAndIsSavedAsSeen()
    {
        openBoard(2, 1, false);
        Assert.NotNull(active("HowToWindow"));
        // The tutorial flag is saved as soon as the window appears, before the player closes it.
        Assert.True((bool)saved("teacherStates")["GamePlayTutorialDone"]);
        run("press PlayManagerPhysics.closeHowToWindow");
        Assert.Null(active("HowToWindow"));
    }
}
