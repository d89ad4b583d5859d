/*
 * Tests for a cold start. They check that a new game passes the Intro scene into the main menu and
 * writes its first save: 200 coins, one spin, the sunshine theme, no passed levels and a next free
 * spin about two hours ahead. They also check that a second start resumes edited saved data, and
 * that the back key and timed on-screen messages work.
 */
using System;
using Xunit;
using UnityPlayer;

public class StartTests : GameTest
{
    [Fact]
    public void NewGameBootsThroughIntroIntoTheMenuAndWritesTheFirstRunSave()
    {
        start("wait 2");
        Assert.Equal("Intro", Player.activeScene);

        run("wait 6");
        Assert.Equal("MainMenuHero", Player.activeScene);
        Assert.Equal(200, (int)saved("coins"));
        Assert.Equal(1, (int)saved("spins"));
        Assert.Equal("sunshine", (string)saved("myTheme"));
        Assert.Empty(saved("passLevels"));
        TimeSpan untilSpin = DateTime.Parse((string)saved("nextSpinTime")) - DateTime.Now;
        // The next spin is about 120 minutes after the first save. The 115 to 121 window allows
        // for the seconds the test has already run.
        Assert.InRange(untilSpin.TotalMinutes, 115, 121);
    }

    [Fact]
    public void SecondStartContinuesTheSavedGame()
    {
        start("wait 8");
        // The first run is ended before the saved coins are overwritten, so the second start reads
        // 777 from the save.
        Player.applicationEnds();
        save("coins", 777);

        start("wait 8");
        Assert.Equal(777, LevelManager.Instance.getCoins());
        Assert.Equal("MainMenuHero", Player.activeScene);
    }

    [Fact]
    public void BackKeyCallsTheSceneBackFunctionAndMessagesShowOnScreen()
    {
        start("wait 8");
        int calls = 0;
        UIManager.Instance.backFunc = () => calls++;
        run("back");
        Assert.Equal(1, calls);

        UIManager.Instance.showNoVideoMsg();
        run("show");
        Assert.Contains("No video available", printed());
        // The no-video message is gone again 4 seconds after it was shown.
        run("wait 4", "show");
        Assert.DoesNotContain("No video available", printed());
    }
}
