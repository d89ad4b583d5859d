/*
 * Tests the main menu's heroes, their boards (SubBrain) and the chests, using saves seeded by
 * startWithPassed. state<T> finds the active component with a given id and returns its state as
 * text, or "hidden" when no active one matches. Coin asserts start from 200 and check both the
 * board awards and the larger award for finishing a group.
 */
using System.Collections.Generic;
using System.Linq;
using UnityPlayer;
using Xunit;

public class MenuTests : BoardGameTest
{
    // the boards of these heroes (by id), read from a first start of the game
    List<string> boardsOf(params int[] heroes)
    {
        // The game boots only once, to read the board ids, and the startWithPassed calls that
        // follow boot it again from the seeded save.
        if (LevelManager.Instance == null) start("wait 1");
        return heroes.SelectMany(h => LevelManager.Instance.getHeroGroupById(h).getBoards()).ToList();
    }

    static string state<T>(int id) where T : UnityEngine.Component
    {
        foreach (T c in live<T>())
        {
            // T is generic, so each cast goes through object; only the first active component with
            // a matching id counts.
            if (c is BrainHero && ((BrainHero)(object)c).getId() == id) return ((BrainHero)(object)c).getState().ToString();
            if (c is SubBrain && ((SubBrain)(object)c).getNum() == id) return ((SubBrain)(object)c).getState().ToString();
            if (c is Chest && ((Chest)(object)c).getId() == id) return ((Chest)(object)c).getState().ToString();
        }
        return "hidden";
    }

    [Fact]
    public void NewGameShowsOnlyHeroOneAndItLeadsToTheTutorial()
    {
        start("wait 8");
        Assert.Equal(new[] { 1 }, live<BrainHero>().Select(h => h.getId()));
        Assert.Equal("Unlocked", state<BrainHero>(1));
        run("press MenuManager.setBrainHero 1", "wait 1");
        Assert.Equal("Tutorial", Player.activeScene);
        // Hero 1 leads to the tutorial scene and its fixed level.
        Assert.Equal("af9e823f", LevelManager.Instance.getActualLevel().Id);
    }

    [Fact]
    public void WithHeroOnePassedHeroTwoShowsItsBoardsAndStartsTheFirst()
    {
        startWithPassed(boardsOf(1));
        Assert.Equal("Unlocked", state<BrainHero>(2));
        Assert.Equal("Locked", state<BrainHero>(3));

        run("press MenuManager.setBrainHero 3");
        // Pressing locked hero 3 shows no boards at all.
        Assert.Equal("hidden", state<SubBrain>(1));
        run("press MenuManager.setBrainHero 2");
        // Hero 2 has three boards, so a fourth is hidden, and only the first of them is unlocked.
        Assert.Equal(new[] { "Unlocked", "Locked", "Locked", "hidden" }, new[] { 1, 2, 3, 4 }.Select(state<SubBrain>));

        // Board 2 is still locked, so pressing it leaves the menu scene in place.
        run("press MenuManager.setBoardNumber 2", "wait 1");
        Assert.Equal("MainMenuHero", Player.activeScene);
        run("press MenuManager.switchToMainBar");
        Assert.Equal("Unlocked", state<BrainHero>(2));

        run("press MenuManager.setBrainHero 2", "press MenuManager.setBoardNumber 1", "wait 1");
        Assert.Equal("Board_Physics", Player.activeScene);
        Assert.Equal(boardsOf(2)[0], LevelManager.Instance.getActualLevel().Id);
    }

    [Fact]
    public void PassingAHerosLastBoardPaysItsSuperAwardAndUnlocksTheNextHero()
    {
        List<string> hero2 = boardsOf(2);
        startWithPassed(boardsOf(1).Concat(hero2.Take(1)));
        run("press MenuManager.setBrainHero 2", "press MenuManager.setBoardNumber 2", "wait 1");
        foreach (Move move in solution()) drag(move.moveDots);
        run("wait 12");
        Assert.Equal(new[] { "Passed", "Passed", "Unlocked" }, new[] { 1, 2, 3 }.Select(state<SubBrain>));
        Assert.Equal(210, (int)saved("coins"));

        run("press MenuManager.setBoardNumber 3", "wait 1");
        foreach (Move move in solution()) drag(move.moveDots);
        run("wait 25");
        // Finishing hero 2's last board adds 110 coins (210 to 320), which is more than a single
        // board's 10, and it unlocks hero 3.
        Assert.Equal(320, (int)saved("coins"));
        Assert.Equal("Unlocked", state<BrainHero>(3));
        Assert.Equal("Passed", state<BrainHero>(2));
    }

    [Fact]
    public void AChestOpensAfterItsHeroPlaysForNoCoinsAndPaysItsAwardAtTheEnd()
    {
        startWithPassed(boardsOf(1, 2));
        Assert.Equal("Locked", state<Chest>(1));
        run("press MenuManager.setChest 1");
        // With only heroes 1 and 2 passed, chest 1 stays locked and opening it shows no boards.
        Assert.Equal("hidden", state<SubBrain>(1));

        List<string> chest1 = LevelManager.Instance.getChestGroupById(1).getBoards();
        startWithPassed(boardsOf(1, 2, 3));
        Assert.Equal("Unlocked", state<Chest>(1));
        Assert.Equal("Locked", state<Chest>(2));
        run("press MenuManager.setChest 1");
        Assert.Equal("Unlocked", state<SubBrain>(1));
        Assert.NotNull(active("ChestHowToWindow"));
        Assert.True((bool)saved("teacherStates")["ChestInfoDone"]);

        run("press MenuManager.closeChestHowToWindow", "press MenuManager.setBoardNumber 1", "wait 1");
        foreach (Move move in solution()) drag(move.moveDots);
        run("wait 12");
        // A chest board on its own pays nothing, so the coins stay at 200.
        Assert.Equal(200, (int)saved("coins"));

        startWithPassed(boardsOf(1, 2, 3).Concat(chest1.Take(4)));
        run("press MenuManager.setChest 1", "press MenuManager.setBoardNumber 5", "wait 1");
        foreach (Move move in solution()) drag(move.moveDots);
        run("wait 25");
        // Board 5 is the chest's last board, and passing it pays 100 coins (200 to 300) and marks
        // the chest Passed.
        Assert.Equal(300, (int)saved("coins"));
        Assert.Equal("Passed", state<Chest>(1));
    }

    [Fact]
    public void UnlockingRulesOfHeroesChestsAndBoardsAtTheirEdges()
    {
        List<string> three = boardsOf(1, 2, 3);
        List<string> hero3 = boardsOf(3);
        // All but the last board of heroes 1 to 3 are passed, which leaves hero 3 Unlocked, while
        // hero 4 and chest 1 stay Locked.
        startWithPassed(three.Take(three.Count - 1));
        LevelManager levels = LevelManager.Instance;
        Assert.Equal(HeroState.Unlocked, levels.getStateForHeroGroup(3));
        Assert.Equal(HeroState.Locked, levels.getStateForHeroGroup(4));
        Assert.Equal(HeroState.Locked, levels.getStateForChestGroup(1));
        levels.setActualHero(levels.getHeroGroupById(3));
        Assert.Equal(new[] { HeroState.Passed, HeroState.Passed, HeroState.Passed, HeroState.Passed, HeroState.Unlocked }, levels.getStatesFromBoardsOfActHeroGroup());

        // Only hero 3's second board is missing, so that board alone is Unlocked and hero 4 stays
        // Locked.
        startWithPassed(three.Where(b => b != hero3[1]));
        levels = LevelManager.Instance;
        levels.setActualHero(levels.getHeroGroupById(3));
        Assert.Equal(new[] { HeroState.Passed, HeroState.Unlocked, HeroState.Passed, HeroState.Passed, HeroState.Passed }, levels.getStatesFromBoardsOfActHeroGroup());
        Assert.Equal(HeroState.Locked, levels.getStateForHeroGroup(4));

        startWithPassed(three);
        // Passing every board of heroes 1 to 3 unlocks hero 4 and chest 1, but not chest 2.
        Assert.Equal(HeroState.Unlocked, LevelManager.Instance.getStateForHeroGroup(4));
        Assert.Equal(HeroState.Unlocked, LevelManager.Instance.getStateForChestGroup(1));
        Assert.Equal(HeroState.Locked, LevelManager.Instance.getStateForChestGroup(2));
    }
}
