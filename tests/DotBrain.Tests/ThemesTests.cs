/*
 * Tests for the themes scene: browsing the carousel, buying themes with coins or real money,
 * choosing the menu background, sharing and saving the wallpaper, and the surprise theme won from
 * the fortune wheel. `openThemes` starts past the tutorial with a given coin balance written into
 * the save, so each test controls what is affordable. `shown` collects only the screen text
 * printed after a short wait. Carousel moves use the `NextTheme` drag.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityPlayer;
using Xunit;

public class ThemesTests : BoardGameTest
{
    /// <summary>
    /// A short leftward drag from the screen centre, which moves the carousel on by one theme.
    /// </summary>
    const string NextTheme = "drag 540 960 523 960";

    void openThemes(int coins)
    {
        // The `JObject` seeds the save with the given coin count before the game starts.
        startPastTutorial(0, new JObject { ["coins"] = coins });
        run("press MenuManager.openThemesWindow", "wait 1");
        Assert.Equal("Themes", Player.activeScene);
    }

    string shown()
    {
        // The first call's text is discarded, so the returned text covers only what is shown after
        // the 2-second wait.
        printed();
        run("wait 2", "show");
        return printed();
    }

    [Fact]
    public void BrowsingShowsEachThemesStateAndPrice()
    {
        openThemes(200);
        string s = shown();
        Assert.Contains("centred theme sunshine unlocked, chosen", s);
        Assert.Contains("panel SetThemePanel", s);
        run(NextTheme);
        s = shown();
        Assert.Contains("centred theme crystals locked", s);
        Assert.Contains("coinsLimitText: 1000", s);
        Assert.Contains("priceText: 1.99 $", s);

        // With 650 coins the carousel opens centred on ocean, which needs 600 coins and no money
        // price. Candy after it shows no panel, and two more steps reach pivoty with its own
        // panel.
        openThemes(650);
        s = shown();
        Assert.Contains("centred theme ocean locked", s);
        Assert.Contains("coinsOnlyLimitText: 600", s);
        run(NextTheme);
        s = shown();
        Assert.Contains("centred theme candy locked", s);
        Assert.DoesNotContain("panel", s);
        run(NextTheme, "wait 2", NextTheme);
        s = shown();
        Assert.Contains("centred theme pivoty locked", s);
        Assert.Contains("panel PivotyPanel", s);
    }

    [Fact]
    public void BuyingWithCoinsUnlocksAndSavesTheThemeOrOpensTheShop()
    {
        openThemes(650);
        run("press ThemesChooser.buySkinByCoins", "wait 1");
        // Ocean costs 600, so 650 leaves 50, and the theme is added to the saved unlocked skins.
        Assert.Equal(50, (int)saved("coins"));
        Assert.Contains("ocean", saved("unlockedSkins").Select(t => (string)t));
        Assert.Contains("Google Play: unlock achievement_ice_cream", printed());

        openThemes(200);
        // Crystals needs 1000 coins, so with 200 the coin purchase opens the shop and takes
        // nothing.
        run(NextTheme, "wait 2", "press ThemesChooser.buySkinByCoins", "wait 1");
        Assert.NotNull(live<ShopWindowController>().FirstOrDefault());
        Assert.Equal(200, (int)saved("coins"));
    }

    [Fact]
    public void BuyingWithMoneyIsRefusedUnpaidAndAPaidPurchaseUnlocksTheTheme()
    {
        openThemes(200);
        // No purchase is primed, so paying for crystals fails and the theme stays locked.
        run(NextTheme, "wait 2", "press ThemesChooser.buySkinByMoney", "wait 1", "show");
        Assert.Contains("Something went wrong", printed());
        Assert.False(ThemeManager.Instance.getThemeByName("crystals").isThemeUnlocked());

        AndroidInAppPurchaseManager.Client.payNextPurchase("skin_crystals");
        run("press ThemesChooser.buySkinByMoney", "wait 2");
        Assert.True(ThemeManager.Instance.getThemeByName("crystals").isThemeUnlocked());
        Assert.Contains("crystals", saved("unlockedSkins").Select(t => (string)t));
    }

    [Fact]
    public void ChoosingAnUnlockedThemeMakesItTheMenusBackgroundNowAndOnTheNextStart()
    {
        openThemes(650);
        // Choosing the bought theme goes back to the menu with its `Theme_ocean(Clone)` instance
        // shown. It saves "ocean", so the restart below loads it as the current theme.
        run("press ThemesChooser.buySkinByCoins", "wait 1", "press ThemesChooser.setActShowTheme", "wait 1");
        Assert.Equal("MainMenuHero", Player.activeScene);
        Assert.Equal("ocean", (string)saved("myTheme"));
        Assert.NotNull(active("Theme_ocean(Clone)"));

        start("wait 8");
        Assert.Equal("ocean", ThemeManager.Instance.getActualTheme().getName());
        Assert.NotNull(active("Theme_ocean(Clone)"));
    }

    [Fact]
    public void SharingOrSavingTheWallpaperNeedsTheInternet()
    {
        openThemes(200);
        run("offline", "press ThemesChooser.shareThemeBySocialMedia", "show");
        Assert.Contains("You are offline", printed());
        run("online", "press ThemesChooser.shareThemeBySocialMedia", "wait 1");
        Assert.Contains("Share: Dot Brain - Look! This game is awesome", printed());
        run("wait 5", "press ThemesChooser.saveThemeToGallery", "wait 1", "show");
        string s = printed();
        Assert.Contains("Gallery: saved image sunshine", s);
        Assert.Contains("Wallpaper saved to the gallery", s);
        // Here the connection drops after the save press, and the wallpaper still fails with a
        // download error and no gallery save.
        run("wait 5", "press ThemesChooser.saveThemeToGallery", "offline", "wait 1", "show");
        s = printed();
        Assert.DoesNotContain("Gallery: saved image", s);
        Assert.Contains("Wallpaper could not be downloaded", s);
    }

    [Fact]
    public void TheWheelsSurpriseThemeShowsUnlockedInTheCarousel()
    {
        startPastTutorial(1);
        // Wheel index 7 is forced before the swipe; after the spin, `setLaterDrawSkin` keeps the
        // won theme.
        run("press MenuManager.setNextWheelIdx 7", "swipe 540 1400 540 700 0.3", "wait 14", "press MenuManager.setLaterDrawSkin", "wait 3");
        Theme surprise = ThemeManager.Instance.getDrawTheme();
        run("press MenuManager.openThemesWindow", "wait 1");
        int index = ThemeManager.Instance.getThemeIndexByName(surprise.getName());
        // The carousel container itself is filtered out by taking only transforms whose parent is
        // named "CarouselContainer". The slot at the theme's index is then its direct child.
        Transform slot = active("CarouselContainer").GetComponentsInChildren<Transform>().Where(t => t.parent != null && t.parent.name == "CarouselContainer").ElementAt(index);
        Assert.Equal("ThemeSlot(Clone)", slot.name);
        // A hidden padlock is how the carousel marks the theme as unlocked.
        Assert.False(slot.GetComponentsInChildren<SpriteRenderer>().First(r => r.name == "Padlock").enabled);
    }

    [Fact]
    public void TheSurpriseIsChosenAmongLockedBetOnlyThemesUntilNoneIsLeft()
    {
        start("wait 8");
        ThemeManager themes = ThemeManager.Instance;
        // Two draws give two different bet-only themes, after which none is left to draw. Once
        // `setEmptyDrawTheme` is called, a further draw returns null.
        themes.selectDrawTheme();
        Theme first = themes.getDrawTheme();
        themes.selectDrawTheme();
        Theme second = themes.getDrawTheme();
        Assert.True(first.isBetOnly() && second.isBetOnly() && first != second);
        Assert.False(themes.isAnyThemeToDraw());
        themes.setEmptyDrawTheme();
        themes.selectDrawTheme();
        Assert.Null(themes.getDrawTheme());
    }
}
