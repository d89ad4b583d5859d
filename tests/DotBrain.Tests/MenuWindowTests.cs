/*
 * Tests for the main menu's option toggles, exit window, rate-us pop-up, social rewards, studio
 * window and scene buttons. Each test drives the running game through scripted `run`/`start`
 * commands and then checks on-screen objects, printed output and saved values. `start` begins a
 * new run of the game from the saved state, so a check made after it shows what was kept across
 * restarts. The shared helper `rateUsShownAfter` plays a whole board and reports whether the
 * rate-us pop-up followed.
 */
using System.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

public class MenuWindowTests : BoardGameTest
{
    /// <summary>
    /// Picks the first `AudioSource` under the music controller whose clip is named "bgMusicClip";
    /// `First` throws if there is none, which fails the test.
    /// </summary>
    static AudioSource bgMusic
    {
        get { return MusicController.Instance.GetComponentsInChildren<AudioSource>().First(a => a.clip != null && a.clip.name == "bgMusicClip"); }
    }

    [Fact]
    public void OptionsTogglesStopTheMusicAreSavedAndComeBackOnTheNextStart()
    {
        startPastTutorial();
        Assert.True(bgMusic.isPlaying);
        run("press MenuManager.openOptionsWindow", "wait 1");
        Assert.NotNull(active("OptionsWindow"));
        // Music is toggled twice, so it ends on; effects and the colour-blind toggle are pressed
        // once each, which is why after the restart effects read off, dalto on and music on.
        run("press MenuManager.toggleMusicButton");
        Assert.False(bgMusic.isPlaying);
        run("press MenuManager.toggleMusicButton");
        Assert.True(bgMusic.isPlaying);
        run("press MenuManager.toggleEffectsButton", "press MenuManager.toggleDaltoButton");
        // The result is thrown away; the call comes just before the sign-in step, whose message is
        // then checked.
        printed();
        run("press MenuManager.loginPlayGames", "wait 1");
        Assert.Contains("Google Play: sign-in asked", printed());

        // A restart reloads the settings from the save, proving the toggles were written and not
        // only held in memory.
        start("wait 8");
        Assert.False(LevelManager.Instance.soundEffectsOn());
        Assert.True(LevelManager.Instance.daltoOn());
        Assert.True(LevelManager.Instance.musicOn());
    }

    [Fact]
    public void TheBackKeyOpensAndClosesTheExitWindowAndExitGameEndsTheProgram()
    {
        startPastTutorial();
        // The first back press opens the exit window and the second closes it. The third opens it
        // again so the window's own close button can be checked.
        run("back", "wait 1");
        Assert.NotNull(active("ExitWindow"));
        run("back", "wait 1");
        Assert.Null(active("ExitWindow"));
        run("back", "wait 1", "press MenuManager.closeExitWindow");
        Assert.Null(active("ExitWindow"));

        run("press MenuManager.exitGame");
        Assert.True(Player.quitRequested);
    }

    // plays a board of the rate-us list and answers whether the rate-us pop-up showed after it
    bool rateUsShownAfter(int hero, int board)
    {
        openBoard(hero, board);
        // The `Contains` overload on a string checks that the opened board's id is a substring of
        // this comma-joined list of rate-us boards.
        Assert.Contains(LevelManager.Instance.getActualLevel().Id, "e86050d6,5037ac15,7e68bd00");
        printed();
        // Each move of the board's solution is dragged in order, which clears the board. The
        // 14-second wait then leaves time for the pop-up before the output is read.
        foreach (Move move in solution()) drag(move.moveDots);
        run("wait 14");
        return printed().Contains("Rate-us pop-up");
    }

    [Fact]
    public void TheRateUsPopUpComesBackAfterRemindAlsoAfterARestartAndNeverAfterDecline()
    {
        Assert.True(rateUsShownAfter(3, 3));
        // Remind leaves the rated state false, so the pop-up is shown again after the next board
        // even across a restart. Decline saves "rate" as true, and after that no board shows it.
        run("click RemindButton");
        Assert.False(LevelManager.Instance.getRatedUsState());

        start("wait 8");
        Assert.True(rateUsShownAfter(5, 3));
        run("click DeclineButton");
        Assert.True((bool)saved("rate"));

        start("wait 8");
        Assert.False(rateUsShownAfter(7, 5));
    }

    [Fact]
    public void SocialActionsPayFiftyCoinsOnceAfterTheTimeAwayTheyAskFor()
    {
        startPastTutorial();
        // The 10-second wait stands in for time spent away on the page. The first like pays 50
        // coins (200 to 250) and marks "FacebookLike" in the saved shares, and the repeated like
        // leaves the coins at 250.
        run("press MenuManager.openFacebookForLikeUs", "wait 10", "press MenuManager.refreshCoinsQuantityLabels", "wait 5");
        Assert.Contains("OpenURL: https://www.facebook.com/", printed());
        Assert.Equal(250, (int)saved("coins"));
        Assert.True((bool)saved("socialShares")["FacebookLike"]);

        run("press MenuManager.openFacebookForLikeUs", "wait 10", "press MenuManager.refreshCoinsQuantityLabels", "wait 5");
        Assert.Equal(250, (int)saved("coins"));

        // A tweet after only 2 seconds away pays nothing (still 250). One after 10 seconds pays 50
        // (300).
        run("press MenuManager.shareTweeter", "wait 2", "press MenuManager.refreshCoinsQuantityLabels", "wait 5");
        Assert.Equal(250, (int)saved("coins"));
        run("press MenuManager.shareTweeter", "wait 10", "press MenuManager.refreshCoinsQuantityLabels", "wait 5");
        Assert.Equal(300, (int)saved("coins"));

        run("press MenuManager.openTwitterPage");
        Assert.Contains("OpenURL: https://twitter.com/ExampleStudio", printed());
        run("press MenuManager.openOurAppStore");
        Assert.Contains("OpenURL: https://play.google.com/store/apps/developer?id=ExampleStudio", printed());
        // When offline, the store button opens no URL at all.
        run("offline", "press MenuManager.openOurAppStore");
        Assert.DoesNotContain("OpenURL", printed());
    }

    [Fact]
    public void TheStudioWindowOpensAndItsButtonsCloseIt()
    {
        startPastTutorial();
        run("press MenuManager.openBelvoRaWindow", "wait 1");
        Assert.NotNull(live<BelvoRaWindowController>().FirstOrDefault());
        run("click BackButton", "wait 1");
        Assert.Null(live<BelvoRaWindowController>().FirstOrDefault());
        run("press MenuManager.openBelvoRaWindow", "wait 1", "click LargeAreaButton", "wait 1");
        Assert.Null(live<BelvoRaWindowController>().FirstOrDefault());
    }

    [Fact]
    public void TheMenuOpensTheAchievementsTheThemesAndTheTutorial()
    {
        startPastTutorial();
        run("press MenuManager.openAchievementsWindow", "wait 1");
        Assert.Equal("Achievs", Player.activeScene);
        run("press AchievsMan.backToMenu", "wait 1", "press MenuManager.openThemesWindow", "wait 1");
        Assert.Equal("Themes", Player.activeScene);
        run("press ThemesChooser.backToMenu", "wait 1", "press MenuManager.openTutorialWindow", "wait 1");
        Assert.Equal("Tutorial", Player.activeScene);
        Assert.Equal("af9e823f", LevelManager.Instance.getActualLevel().Id);
    }
}
