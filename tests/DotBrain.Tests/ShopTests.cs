/*
 * Tests for the shop window: its prices, the in-app purchases, rewarded videos, the wheel's video
 * options, the coin-paying banner and purchase restore. Purchases go through
 * `AndroidInAppPurchaseManager.Client`. A purchase only goes through when `payNextPurchase` was
 * called for that product id beforehand, so an unprimed press shows the refusal path. Coin checks
 * read the saved "coins" value and start from the 200 coins of a new game.
 */
using System.Linq;
using UnityPlayer;
using Xunit;

public class ShopTests : BoardGameTest
{
    /// <summary>
    /// Null when no shop window is alive, which the tests use to tell whether the shop is open.
    /// </summary>
    static ShopWindowController shop { get { return live<ShopWindowController>().FirstOrDefault(); } }

    [Fact]
    public void TheShopOpensFromTheMenuAndFromABoardShowsItsPricesAndClosesByItsButton()
    {
        startPastTutorial();
        run("press MenuManager.openShopWindow", "wait 1");
        Assert.NotNull(shop);
        Assert.Equal("0.99 $", text("slot600PriceTMP"));
        Assert.Equal("1.99 $", text("slotSpinsPriceTMP"));
        run("click BackButton", "wait 1");
        Assert.Null(shop);

        openBoard(2, 1);
        drag(solution()[0].moveDots);
        // This leaves 2 of the starting 200 coins, too few for an undo, so pressing undo on the
        // board opens the shop instead of undoing.
        LevelManager.Instance.changeCoinsQuantity(-198);
        run("press PlayManagerPhysics.useUndo true", "wait 1");
        Assert.NotNull(shop);
        Assert.Equal("49.99 $", text("slotMillionPriceTMP"));
    }

    [Fact]
    public void PurchasesAreRefusedUnpaidOrOfflineAndOnlyAPaidOneAddsCoinsOrSpins()
    {
        startPastTutorial();
        // No purchase was primed, so buying fails with an error message and the coins stay at 200.
        run("press MenuManager.openShopWindow", "wait 1", "press ShopWindowController.buyCoins 1000", "wait 1", "show");
        Assert.Contains("Something went wrong", printed());
        Assert.Equal(200, (int)saved("coins"));

        // When offline, the purchase is refused before any billing call is printed.
        run("offline", "press ShopWindowController.buyWheelRotates 10", "wait 1", "show");
        string shown = printed();
        Assert.Contains("No internet connection", shown);
        Assert.DoesNotContain("billing: purchase", shown);

        run("online");
        AndroidInAppPurchaseManager.Client.payNextPurchase("coinspack_1000");
        run("press ShopWindowController.buyCoins 1000", "wait 4");
        // The primed 1000-coin pack raises 200 to 1200.
        Assert.Equal(1200, (int)saved("coins"));
        AndroidInAppPurchaseManager.Client.payNextPurchase("spins_10");
        run("press MenuManager.openShopWindow", "wait 1", "press ShopWindowController.buyWheelRotates 10", "wait 2");
        Assert.Equal(10, (int)saved("spins"));
        AndroidInAppPurchaseManager.Client.payNextPurchase("coinspack_100");
        run("press MenuManager.closeFortuneWheelWindow", "press MenuManager.openShopWindow", "wait 1", "press ShopWindowController.buyCoins 100", "wait 4");
        Assert.Equal(1200, (int)saved("coins"));
    }

    [Fact]
    public void AVideoPaysFiftyCoinsInTheMenuOnABoardAndInTheThemesButNotOffline()
    {
        startPastTutorial();
        // Each video pays 50 coins wherever the shop is opened from: 200 to 250 from the menu, 300
        // from a board and 350 from the themes. A video attempted offline pays nothing.
        run("press MenuManager.openShopWindow", "wait 1", "press ShopWindowController.showAdForCoins", "wait 5");
        Assert.Equal(250, (int)saved("coins"));

        openBoard(2, 1);
        run("press PlayManagerPhysics.openShopWindow", "wait 1", "press ShopWindowController.showAdForCoins", "wait 5");
        Assert.Equal(300, (int)saved("coins"));

        run("press PlayManagerPhysics.backToMenu", "wait 1", "press MenuManager.openThemesWindow", "wait 1");
        run("press ThemesChooser.openShopWindow", "wait 1", "press ShopWindowController.showAdForCoins", "wait 5");
        Assert.Equal(350, (int)saved("coins"));

        run("offline", "press ShopWindowController.showAdForCoins", "wait 1", "show");
        Assert.Contains("Can't show a video offline", printed());
        Assert.Equal(350, (int)saved("coins"));
    }

    [Fact]
    public void OnTheWheelAVideoGivesASpinNowOrDoublesTheCoinPrize()
    {
        startPastTutorial();
        // Watching the "don't wait" video gives one fortune spin at once and keeps the wheel open.
        run("press MenuManager.runFortuneWheel", "wait 1", "press MenuManager.showDontWaitAd", "wait 5");
        Assert.Equal(1, LevelManager.Instance.getFortuneSpins());
        Assert.NotNull(active("FortuneWheel"));

        // The next wheel index is forced to 3 before the swipe spins the wheel. The loop then
        // polls every 0.1 s, for at most 200 tries (about 20 s), until the double-coins button
        // appears.
        run("press MenuManager.setNextWheelIdx 3", "swipe 540 1400 540 700 0.3");
        for (int i = 0; i < 200 && active("FortuneDoubleCoinsButton") == null; i++) run("wait 0.1");
        run("wait 1", "press MenuManager.doubleCoinsAward", "wait 10");
        Assert.Equal(1200, (int)saved("coins"));
    }

    [Fact]
    public void TheBoardBannerPaysACoinEverySevenSecondsUntilItIsTurnedOff()
    {
        startPastTutorial();
        save("useBanner", true);
        // With the banner saved as on, a restart goes straight onto board 1 of hero 2. After 15
        // seconds there, one coin at 7 s and one at 14 s give 200 + 2 = 202.
        start("wait 8", "press MenuManager.setBrainHero 2", "press MenuManager.closeFortuneWheelWindow", "press MenuManager.setBoardNumber 1", "wait 15");
        Assert.Equal("Board_Physics", Player.activeScene);
        Assert.Equal(202, LevelManager.Instance.getCoins());
        // Turning the banner off stops the payments (still 202 after another 15 s) and saves
        // "useBanner" as false.
        run("press PlayManagerPhysics.toggleShowAd", "wait 15");
        Assert.Equal(202, LevelManager.Instance.getCoins());
        Assert.False((bool)saved("useBanner"));
    }

    [Fact]
    public void RestoringPurchasesUnlocksAThemePaidOutsideTheGame()
    {
        startPastTutorial();
        // The purchase is made on the billing client directly, outside the game's buy flow, so the
        // theme stays locked until restore picks it up.
        AndroidInAppPurchaseManager.Client.payNextPurchase("skin_desert");
        AndroidInAppPurchaseManager.Client.Purchase("skin_desert");
        run("wait 1");
        Assert.False(ThemeManager.Instance.getThemeByName("desert").isThemeUnlocked());

        run("press MenuManager.restorePurchases", "show");
        Assert.Contains("Please wait", printed());
        run("wait 2");
        Assert.True(ThemeManager.Instance.getThemeByName("desert").isThemeUnlocked());
        Assert.Contains("desert", saved("unlockedSkins").Select(t => (string)t));
    }
}
