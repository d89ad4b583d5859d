/*
 * boot registers the show extras and six scenes by name with the methods that build them, then
 * loads "Intro". intro builds the managers and the shop and studio prefabs, fills LevelManager
 * with hero and chest groups, and sets up an IntroManager that moves on to "MainMenuHero". The
 * theme list is built once in intro and used twice: to fill the store price table and to give
 * ThemeManager its themes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityPlayer;

// The scenes of the game, as the Unity editor would have saved them: the objects, the game's
// components on them and the values they hold. Registered in build order; "Intro" is the first.
public static partial class Scenes
{
    // the heroes after which the chests hang on the bar
    static readonly int[] CHESTS_AFTER_HEROES = { 3, 7, 11, 15 };

    public static void boot()
    {
        Player.reset();
        showExtras();
        Player.addScene("Intro", intro);
        Player.addScene("MainMenuHero", mainMenuHero);
        Player.addScene("Board_Physics", boardPhysics);
        Player.addScene("Tutorial", tutorial);
        Player.addScene("Achievs", achievs);
        Player.addScene("Themes", themesScene);
        // Every scene is registered before the first load, so a later load by name, such as
        // Intro's move to "MainMenuHero", has a builder to find.
        Player.loadScene("Intro");
    }

    // the products of the game as the Google Play console lists them
    static void storeListing(List<Theme> themes)
    {
        Dictionary<string, float> prices = AndroidInAppPurchaseManager.storeListing;
        // The shared table is cleared before it is filled, so building intro again does not keep
        // old keys.
        prices.Clear();
        prices["coinspack_1000"] = 0.99f;
        prices["coinspack_5000"] = 2.99f;
        prices["coinspack_15000"] = 6.99f;
        prices["coinspack_million"] = 49.99f;
        prices["spins_10"] = 1.99f;
        prices["coffee"] = 2.99f;
        foreach (Theme t in themes)
        {
            // Only themes whose getPrice is above 0.5 get a "skin_" entry under their name, so
            // themes priced at 0 are left out.
            if (t.getPrice() > 0.5f) prices["skin_" + t.getName()] = t.getPrice();
        }
    }

    // the first scene: the studio and game logos, and the managers kept across scenes
    static void intro()
    {
        Build.camera();
        shopPrefabs();
        belvoRaPrefabs();
        Build.comp<SaveManager>("SaveManager");

        LevelManager level = Build.comp<LevelManager>("LevelManager");
        List<HeroGroup> heroes = new List<HeroGroup>();
        for (int id = 1; id <= LevelManager.BRAIN_HEROES; id++)
        {
            // Hero ids run from 1 to BRAIN_HEROES, giving "Hero 1" and "Attribute 1" and so on;
            // the nested Build.set calls fill three fields of one new HeroGroup.
            heroes.Add(Build.set(Build.set(Build.set(new HeroGroup(), "groupId", id), "heroName", "Hero " + id), "attributeName", "Attribute " + id));
        }
        Build.set(level, "heroGroups", heroes);
        List<ChestGroup> chests = new List<ChestGroup>();
        for (int id = 1; id <= CHESTS_AFTER_HEROES.Length; id++)
        {
            // Chest group ids start at 1, so id 1 reads CHESTS_AFTER_HEROES[0] = 3, the same table
            // the menu bar uses to place its chests.
            chests.Add(Build.set(Build.set(new ChestGroup(), "groupId", id), "afterHeroId", CHESTS_AFTER_HEROES[id - 1]));
        }
        Build.set(level, "chestGroups", chests);
        Build.set(level, "specialBrains", Build.assets<Sprite>("specialBrain", 3));

        // The same list goes to storeListing and to ThemeManager, so both work with the same Theme
        // objects.
        List<Theme> themeList = themes();
        storeListing(themeList);
        Build.set(Build.comp<ThemeManager>("ThemeManager"), "themes", themeList);
        Build.comp<AchievManager>("AchievManager");
        Build.set(Build.comp<MusicController>("MusicController"), "dotsClips", Build.assets<AudioClip>("dot", 16));
        Build.comp<IAPManager>("IAPManager");
        Build.comp<AdManager>("AdManager");
        Build.comp<PlayStoreManager>("PlayStoreManager");

        UIManager ui = Build.comp<UIManager>("UIManager");
        // FastMsg is a child of the UIManager object and starts inactive until a message is shown.
        FastMsg msg = Build.comp<FastMsg>("FastMsg", ui.transform);
        msg.gameObject.SetActive(false);
        Build.set(ui, "fastMsg", msg);

        IntroManager intro = Build.comp<IntroManager>("IntroManager");
        Build.set(intro, "nextScene", "MainMenuHero");
        Build.set(intro, "belvoRaAnimator", Build.animator("BelvoRaLogo", intro.transform, "BelvoRaLogo", 2f));
        Animator logo = Build.animator("DotBrainLogo", intro.transform, "DotBrainLogo", 2f);
        // The game logo's animator starts disabled, while the studio logo's animator is left as
        // built.
        logo.enabled = false;
        Build.set(intro, "myAnimator", logo);
    }

    // the themes (backgrounds): name, order, coins, money price, bet-only, pivoty app required
    static List<Theme> themes()
    {
        List<Theme> list = new List<Theme>();
        // Every row must keep this order and these types (string, int, int, float, bool, bool),
        // because the loop below reads each field by index and casts d[0] and d[4].
        object[][] defs =
        {
            new object[] { "sunshine", 0, 0, 0f, false, false },
            new object[] { "crystals", 1, 1000, 1.99f, false, false },
            new object[] { "desert", 2, 1500, 1.99f, false, false },
            new object[] { "japan", 3, 2000, 2.99f, false, false },
            new object[] { "mount_grey", 4, 2500, 2.99f, false, false },
            new object[] { "mount_violet", 5, 3000, 2.99f, false, false },
            new object[] { "night", 6, 3500, 3.99f, false, false },
            new object[] { "ruins", 7, 4000, 3.99f, false, false },
            new object[] { "meadow", 8, 300, 0f, false, false },
            new object[] { "ocean", 9, 600, 0f, false, false },
            new object[] { "candy", 10, 0, 0f, true, false },
            new object[] { "gold", 11, 0, 0f, true, false },
            new object[] { "pivoty", 12, 0, 0f, false, true },
        };
        foreach (object[] d in defs)
        {
            Theme t = new Theme();
            string name = (string)d[0];
            Build.set(t, "name", name);
            Build.set(t, "orderId", d[1]);
            Build.set(t, "coinsToUnlock", d[2]);
            Build.set(t, "priceToUnlock", d[3]);
            Build.set(t, "betOnly", d[4]);
            Build.set(t, "pivotyRequired", d[5]);
            // The wallpaper file name comes from the theme name, for example "wallpaper_desert".
            Build.set(t, "wallpaperFile", "wallpaper_" + name);
            GameObject prefab = Build.obj("Theme_" + name);
            prefab.AddComponent<SpriteRenderer>();
            // Bet-only themes, here candy and gold, get an extra "Surprise" child renderer.
            if ((bool)d[4]) Build.comp<SpriteRenderer>("Surprise", prefab.transform);
            Build.set(t, "prefabResource", Player.makeAsset(prefab));
            list.Add(t);
        }
        return list;
    }
}
