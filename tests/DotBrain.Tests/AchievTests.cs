/*
 * Checks the achievement list and its window by booting the game through typed commands and
 * seeding the save file with the helpers from GameTest and BoardGameTest. The tests check counters
 * read from AchievManager, the percent labels shown on the cards, and the "Google Play: unlock"
 * lines printed to the console. percents() reads the card labels and achievement() looks up one
 * entry by its category name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

public class AchievTests : BoardGameTest
{
    /// <summary>
    /// Only active labels named percentTMP are read, in the order Player.allObjects yields them, so
    /// index 0 and index 1 are the first two cards of the window.
    /// </summary>
    static List<string> percents() { return live<TMPro.TMP_Text>().Where(t => t.name == "percentTMP").Select(t => t.text).ToList(); }

    static Achievment achievement(string name)
    {
        return AchievManager.Instance.getAchievmentsList().First(a => a.CategoryName == name);
    }

    [Fact]
    public void ANewGameShowsAllCardsAtZero()
    {
        start("wait 8", "press MenuManager.openAchievementsWindow", "wait 1");
        Assert.Equal("Achievs", Player.activeScene);
        // A fresh game shows 26 cards, and every one of them must read 0%.
        Assert.Equal(26, percents().Count);
        Assert.All(percents(), p => Assert.Equal("0%", p));
    }

    [Fact]
    public void ProgressShowsOnTheCardsAndACompletedOneIsReportedOnce()
    {
        start("wait 1");
        List<string> boards = new[] { 1, 2, 3 }.SelectMany(h => LevelManager.Instance.getHeroGroupById(h).getBoards()).ToList();
        boards.AddRange(LevelManager.Instance.getChestGroupById(1).getBoards());
        save("gainCoins", 2000);
        save("unlockedSkins", new Newtonsoft.Json.Linq.JArray("ocean", "candy"));
        startWithPassed(boards);
        // This call empties the output buffer, so the next count sees only what the coin change
        // below prints.
        printed();
        LevelManager.Instance.changeCoinsQuantity(500);
        // The pattern is a regular expression, so the match count is how many times the unlock
        // line was printed.
        Assert.Equal(1, Regex(printed(), "Google Play: unlock achievement_brainvatar"));
        LevelManager.Instance.changeCoinsQuantity(10);
        // A further coin gain after the unlock prints nothing about brainvatar, which shows that
        // the unlock is reported only once.
        Assert.Equal(0, Regex(printed(), "achievement_brainvatar"));

        run("press MenuManager.openAchievementsWindow", "wait 1");
        Assert.Equal(100, achievement("SUSHI").Counter);
        Assert.Equal(60, achievement("DUCKY").Counter);
        Assert.Equal(100, achievement("NOVICE").Counter);
        Assert.Equal(56, achievement("BEGINNER").Counter);
        Assert.Equal(66, achievement("DIAMOND").Counter);
        Assert.Equal(100, achievement("LINK").Counter);
        Assert.Equal(25, achievement("ISAAC").Counter);
        // The asserted values fit a range of 5000: the saved 2000 plus 500 plus 10 gives 2510,
        // which is 50.2% and floors to 50.
        Assert.Equal(50, achievement("BRAINNATOR").Counter);
        Assert.Equal(achievement("SUSHI").Counter + "%", percents()[0]);
        Assert.Equal("60%", percents()[1]);
        // Each completed achievement must appear as exactly one AchievCompleteCard clone.
        Assert.Equal(AchievManager.Instance.countAllCompleted(), live<AchievElem>().Count(e => e.name == "AchievCompleteCard(Clone)"));
    }

    [Fact]
    public void APercentIsFlooredBelowItsRangeAndFullAtOrAboveIt()
    {
        start("wait 8");
        LevelManager.Instance.changeCoinsQuantity(999);
        // 999 out of a range of 1000 is 99.9%, which floors to 99 and leaves the achievement
        // incomplete.
        Assert.Equal(99, achievement("BRAIN").Counter);
        Assert.False(achievement("BRAIN").Completed);
        LevelManager.Instance.changeCoinsQuantity(1);
        Assert.True(achievement("BRAIN").Completed);
        Assert.Equal(100, achievement("BRAIN").Counter);
        LevelManager.Instance.changeCoinsQuantity(2000);
        Assert.True(achievement("BRAIN").Completed);
        Assert.True(achievement("BRAINVATAR").Completed);
        // 999 + 1 + 2000 gives 3000, which is 60% of the same 5000 range that BRAINNATOR showed in
        // the other test.
        Assert.Equal(60, achievement("BRAINNATOR").Counter);
    }

    [Fact]
    public void ADragScrollsTheCardsWithinTheirBoundsAndBackReturnsToTheMenu()
    {
        start("wait 8", "press MenuManager.openAchievementsWindow", "wait 1");
        Transform cards = active("SlotsContainer").transform;
        run("drag 540 600 540 700", "wait 2");
        // A short 100-pixel drag must leave the container strictly between its two bounds.
        Assert.InRange(cards.position.y, 0.1f, 29.5f);
        run("drag 540 200 540 1700", "wait 2");
        // A long downward swipe clamps at the upper bound of 29.5, and the opposite swipe clamps
        // at 0.
        Assert.Equal(29.5f, cards.position.y);
        run("drag 540 1700 540 200", "wait 2");
        Assert.Equal(0f, cards.position.y);

        run("back", "wait 1");
        Assert.Equal("MainMenuHero", Player.activeScene);
    }

    static int Regex(string text, string what) { return System.Text.RegularExpressions.Regex.Matches(text, what).Count; }
}
