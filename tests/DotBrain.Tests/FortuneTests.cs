/*
 * Drives the fortune wheel with swipe commands and checks the prizes, the saved spins and coins,
 * the locked-wheel countdown and the coin boost. spin() polls the wheel's rotation until it stops,
 * then maps the final angle to a field index. The field list is read from the private myFields
 * array through reflection. The draw rules are tested by calling the private chooseRandomValue
 * directly.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityPlayer;
using Xunit;

public class FortuneTests : BoardGameTest
{
    /// <summary>
    /// This is a 700-pixel downward swipe lasting 0.3 seconds, the kind that spins the wheel.
    /// </summary>
    const string SwipeDown = "swipe 540 1400 540 700 0.3";

    /// <summary>
    /// The first FortuneManager found among all objects is used, whether it is active or not.
    /// </summary>
    static FortuneManager wheel { get { return Player.allObjects().Select(g => g.GetComponent<FortuneManager>()).First(f => f != null); } }

    static WheelField[] fields { get { return (WheelField[])typeof(FortuneManager).GetField("myFields", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wheel); } }

    // swipes the wheel and answers the field it stops on (read before the window closes)
    int spin()
    {
        run(SwipeDown);
        float last = float.NaN;
        // The loop polls at most 200 times at 0.1 seconds each, which gives the wheel 20 seconds
        // to stop.
        for (int i = 0; i < 200; i++)
        {
            run("wait 0.1");
            float angle = wheel.wheelTransform.localRotation.eulerAngles.z;
            // The first 10 polls are skipped so that a wheel which has not started turning yet is
            // not taken as stopped. FindIndex returns -1 when no field contains the angle.
            if (angle == last && i > 10) return Array.FindIndex(fields, f => f.pointBetween(angle));
            last = angle;
        }
        throw new InvalidOperationException("the wheel never stopped");
    }

    [Fact]
    public void FirstSpinOfANewGameLandsOnAForcedFieldAndPaysIt()
    {
        start("wait 8", "press MenuManager.runFortuneWheel", "wait 1");
        int field = spin();
        run("wait 10");
        // A new game's first spin must land on one of these forced fields.
        Assert.Contains(field, new[] { 1, 5, 8, 10, 13 });
        // The saved coins are the starting 200 plus the prize of the field that was hit, and the
        // single spin is used up.
        Assert.Equal(200 + fields[field].getCoins(), (int)saved("coins"));
        Assert.Equal(0, (int)saved("spins"));
        Assert.True((bool)saved("teacherStates")["FortuneSwipeDone"]);
    }

    [Fact]
    public void EachFieldPaysItsOwnPrize()
    {
        startPastTutorial(3);
        // setNextWheelIdx forces the field that the next spin stops on.
        run("press MenuManager.runFortuneWheel", "wait 1", "press MenuManager.setNextWheelIdx 3");
        Assert.Equal(3, spin());
        run("wait 12");
        // Field 3 pays 500 coins, so the save goes from 200 to 700.
        Assert.Equal(700, (int)saved("coins"));

        run("press MenuManager.runFortuneWheel", "wait 1", "press MenuManager.setNextWheelIdx 12");
        Assert.Equal(12, spin());
        run("wait 6");
        Assert.True(LevelManager.Instance.isBoostActive());
        Assert.NotNull(active("CoinsBoostPanel"));

        run("press MenuManager.runFortuneWheel", "wait 1", "press MenuManager.setNextWheelIdx 7");
        Assert.Equal(7, spin());
        run("wait 5");
        Theme surprise = ThemeManager.Instance.getDrawTheme();
        // Field 7 draws a bet-only theme, unlocks it and saves it under unlockedSkins.
        Assert.True(surprise.isBetOnly() && surprise.isThemeUnlocked());
        Assert.Contains(surprise.getName(), saved("unlockedSkins").Select(t => (string)t));
        Assert.Equal(0, (int)saved("spins"));
    }

    [Fact]
    public void ShortOrUpwardSwipesDoNotSpin()
    {
        startPastTutorial(1);
        float angle = wheel.wheelTransform.localRotation.eulerAngles.z;
        // One swipe goes upward and one goes downward over only 200 pixels, and neither may move
        // the wheel or use the spin.
        run("swipe 540 700 540 1400 0.3", "swipe 540 1000 540 800 0.3", "wait 3");
        Assert.Equal(angle, wheel.wheelTransform.localRotation.eulerAngles.z);
        Assert.Equal(1, LevelManager.Instance.getFortuneSpins());
    }

    // the seconds that the locked wheel's clock shows (hh:mm:ss, one animator state a digit)
    int clockShown()
    {
        run("show");
        // The "show" command prints each digit's animator state, and Idle followed by a digit
        // gives the value displayed.
        int[] d = Regex.Matches(printed(), @"Digit\d in state Idle(\d)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        Assert.Equal(6, d.Length);
        // Digits 0,0,0,2,5,9 give 0·3600 + 2·60 + 59 = 179 seconds.
        return (d[0] * 10 + d[1]) * 3600 + (d[2] * 10 + d[3]) * 60 + d[4] * 10 + d[5];
    }

    [Fact]
    public void WithoutSpinsTheLockedWheelCountsDownToTheNextSpin()
    {
        startPastTutorial(0, new JObject { ["nextSpinTime"] = DateTime.Now.AddMinutes(3) });
        run("press MenuManager.runFortuneWheel", "wait 1");
        Assert.NotNull(active("LockedWheelWindow"));
        int first = clockShown();
        // A next spin 3 minutes ahead must show between 120 and 180 seconds.
        Assert.InRange(first, 120, 180);

        run("wait 60");
        int later = clockShown();
        // After waiting 60 seconds, the clock must have dropped by 59 to 61.
        Assert.InRange(first - later, 59, 61);

        // This stops about one second short of zero, so the spin must not be granted yet; the 2
        // seconds after that pass the deadline.
        run("wait " + (later - 1));
        Assert.Equal(0, LevelManager.Instance.getFortuneSpins());
        run("wait 2");
        Assert.Equal(1, LevelManager.Instance.getFortuneSpins());
        Assert.NotNull(active("FortuneWheel"));
    }

    [Fact]
    public void APassedSpinTimeGivesASpinOnTheNextStart()
    {
        // A spin time already one minute in the past grants a spin during startup.
        startPastTutorial(0, new JObject { ["nextSpinTime"] = DateTime.Now.AddMinutes(-1) });
        run("wait 4");
        Assert.Equal(1, (int)saved("spins"));
    }

    [Fact]
    public void WhileTheBoostLastsBoardAwardsAreDoubledAndTheLabelCountsDown()
    {
        startPastTutorial(0, new JObject { ["endBoostTime"] = DateTime.Now.AddSeconds(40) });
        run("wait 1");
        Assert.NotNull(active("CoinsBoostPanel"));
        // A 40-second boost label reads 00:3x, meaning 30 to 39 seconds left, once startup has
        // run.
        Assert.StartsWith("00:3", text("coinsBoostClockLabel"));

        run("press MenuManager.setBrainHero 2", "press MenuManager.setBoardNumber 1", "wait 1");
        foreach (Move move in solution()) drag(move.moveDots);
        run("wait 6");
        // The 10-coin award is doubled to 20, so 200 becomes 220.
        Assert.Equal(220, (int)saved("coins"));

        run("wait 30");
        Assert.False(LevelManager.Instance.isBoostActive());
        // Once the boost ends, the points multiplier falls back to 1.
        Assert.Equal(1, LevelManager.Instance.getActPointsBoost());
    }

    [Fact]
    public void DrawRulesSkipABoostWhileOneIsActiveAndTheSmallPrizesAfterAnAd()
    {
        startPastTutorial(1);
        MethodInfo draw = typeof(FortuneManager).GetMethod("chooseRandomValue", BindingFlags.NonPublic | BindingFlags.Instance);
        LevelManager.Instance.setCoinsBoost();
        // With a boost active, none of 400 draws may pick a COINS_BOOST field.
        Assert.DoesNotContain(Enumerable.Range(0, 400).Select(_ => (int)draw.Invoke(wheel, null)), i => fields[i].getFieldType() == WheelFieldType.COINS_BOOST);

        LevelManager.Instance.turnOffBoostPoints();
        LevelManager.Instance.spinAfterAd = true;
        // After an ad, none of 400 draws may pick a COINS field worth 50 coins or less.
        Assert.DoesNotContain(Enumerable.Range(0, 400).Select(_ => (int)draw.Invoke(wheel, null)), i => fields[i].getFieldType() == WheelFieldType.COINS && fields[i].getCoins() <= 50);
    }
}
