/*
 * Keeps one LevelManager alive across scene loads and makes it the central store for player
 * progress: passed board ids, coins, fortune spins, the points boost, unlocked skins, the chosen
 * theme, option toggles and tutorial flags, all read from and written to SaveManager. On Awake the
 * first instance builds the hero and chest board lists, then either loads each saved value or
 * seeds and saves defaults, and finally recomputes hero and chest states from the passed set.
 * Start parses the level pack and the rock-fall table from Resources. To play, a caller selects a
 * hero or chest group, then picks a 1-based board number, which sets the active Level.
 * setPassedForLevel then records the win, awards coins, unlocks the next hero or marks a chest
 * passed, and chooses the next menu. The screen height and aspect ratio are also sorted into
 * coarse buckets here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Which menu opens next: resetOpenMenuType picks StartGame or Heroes from the main tutorial flag,
/// and setPassedForLevel switches to Boards or FortuneWheel after a new board is passed.
/// </summary>
public enum OpenMenuType {StartGame, Heroes, Boards, FortuneWheel}
/// <summary>
/// Aspect buckets chosen by setNearestRatioType as the closest height/width value; Unknown is kept
/// only when no comparison succeeds, for example when width is 0 and the ratio becomes infinite or
/// NaN.
/// </summary>
public enum RatioType {Unknown, Ratio_16_9, Ratio_15_9, Ratio_16_10, Ratio_4_3, Ratio_18_5_9, Ratio_3_2, Ratio_5_4}
/// <summary>
/// Set by setDeviceType from screen height alone: up to 900 is SMALL_RES, below 1600 MEDIUM_RES, up
/// to 1920 HI_RES, anything taller EXTREME_RES.
/// </summary>
public enum DeviceType {SMALL_RES, MEDIUM_RES, HI_RES, EXTREME_RES}

/// <summary>
/// Only the first instance stores itself in Instance; any later copy destroys its own GameObject
/// during Awake, so callers should always go through Instance.
/// </summary>
public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Assigned by the first Awake and kept across scene loads by DontDestroyOnLoad.
    /// </summary>
    public static LevelManager Instance;

    /// <summary>
    /// 1-based hero id read by unlockBoardsForHero, which indexes heroGroups[devHeroToUnlock - 1],
    /// so 1 means the first group.
    /// </summary>
    public static int devHeroToUnlock = 1;
    public static float wheelSizeInPixels = 500;
    /// <summary>
    /// Number of hero groups; setPassedForLevel unlocks heroGroups[groupId] only while groupId is
    /// below this, which keeps the index inside the 20 groups filled by initHeroGroups.
    /// </summary>
    public static int BRAIN_HEROES = 20;
    public static int BRAIN_HEROES_1 = 1;
    public static int BRAIN_HEROES_3 = 3;
    public static int MAX_BOARDS_PER_HERO_2 = 2;
    public static int MAX_BOARDS_PER_HERO_3 = 3;
    public static int MAX_BOARDS_PER_HERO_5 = 5;
    public static int MAX_BOARDS_PER_HERO_7 = 7;
    public static int MAX_BOARDS_PER_HERO = 20;
    public static int CHESTS_QUANTITY = 5;

    private DeviceType deviceType;
    private RatioType ratioType = RatioType.Ratio_16_9;

    /// <summary>
    /// Defaults are replaced by the real screen size in setDeviceType, which runs first in Awake.
    /// </summary>
    private int deviceHeight = 1920;
    private int deviceWidth = 1080;
    /// <summary>
    /// Height divided by width, so a 1080x1920 portrait screen gives about 1.777.
    /// </summary>
    private float deviceRatio = 1.77f;
    [SerializeField]
    private List<HeroGroup> heroGroups = new List<HeroGroup>();
    [SerializeField]
    private List<ChestGroup> chestGroups = new List<ChestGroup>();

    [SerializeField]
    private Sprite padlockSprite;
    [SerializeField]
    private Sprite[] specialBrains;

    private bool skipLogin;

    public static bool devChestLikeNormal;
    public static bool devTestInApps;
    public static bool devTestAds;

    /// <summary>
    /// Tutorial flags; replaced by the saved copy when a save file exists, and read by
    /// resetOpenMenuType to choose the first menu.
    /// </summary>
    private Teacher teacherStates = new Teacher();

    /// <summary>
    /// At most one of these two is set: setActualHero clears the chest and setActualChest clears
    /// the hero, and getSubHeroMode reports which one is active.
    /// </summary>
    private HeroGroup actHeroGroup;
    private ChestGroup actChestGroup;
    /// <summary>
    /// Empty until the Start coroutine parses pack_all_levels, so board lookups made before then
    /// find nothing and return false.
    /// </summary>
    private List<Level> levels = new List<Level>();

    private Level actLevel;
    /// <summary>
    /// Board ids the player has completed; hero and chest states, board lock states and unlock
    /// checks are all recomputed from this set.
    /// </summary>
    private HashSet<string> passedLevels = new HashSet<string>();
    private HashSet<string> unlockedSkins = new HashSet<string>();

    /// <summary>
    /// Also the fallback used when the save holds no theme.
    /// </summary>
    private string chooseTheme = "sunshine";

    /// <summary>
    /// Maps a board situation string to the situations that can follow a rock fall; loaded from the
    /// rockFalls resource in Start.
    /// </summary>
    private Dictionary<string, List<string>> rockFallDef = new Dictionary<string, List<string>>();

    /// <summary>
    /// 1-based position of the current board inside the active hero or chest group, or -1 when
    /// none; it becomes the number after the dash in ids such as "B3-2".
    /// </summary>
    private int actBoardNumber = -1;

    /// <summary>
    /// ObscuredInt values are kept encrypted in memory and convert implicitly to int; 200 is the
    /// starting balance for a new save and is restored by clearGame.
    /// </summary>
    private ObscuredInt coins = 200;
    /// <summary>
    /// Running total of positive coin changes only; changeCoinsQuantity never lowers it.
    /// </summary>
    private ObscuredInt gainCoins = 0;
    /// <summary>
    /// A new save starts with one spin; changeSpinsQuantity clamps the count at zero.
    /// </summary>
    private ObscuredInt fortuneSpins = 1;

    private ObscuredInt completedBoards = 0;
    /// <summary>
    /// When the next spin becomes available: set to now while spins remain, or WAIT_HOURS ahead
    /// once they run out.
    /// </summary>
    private DateTime nextSpinTime;
    private float nextWheelRotateTime;
    private DateTime endBoostTime;
    /// <summary>
    /// Inside this class the flag is set from endBoostTime only at load, set by setCoinsBoost and
    /// cleared by turnOffBoostPoints; elapsed time alone does not clear it.
    /// </summary>
    private bool boostIsActive;

    private bool pivotyIsPresent;

    /// <summary>
    /// Hours until a spin is available once spins reach zero, and the initial wait for a new save.
    /// </summary>
    private const int WAIT_HOURS = 2;
    private const int PIVOTY_WAIT_HOURS = 1;

    private bool music = true;
    private bool soundEffects = true;
    private bool daltoColors;
    /// <summary>
    /// Toggled between 0 and 200 by toggleShowNoMoveWindowState; 100 holds only until the value is
    /// loaded or toggled.
    /// </summary>
    private int showNoMoveWindow = 100;

    private OpenMenuType openMenuType;
    private float lastThemesAdShowTime;
    /// <summary>
    /// Counts setThemesAdShow calls in this session; it is never saved.
    /// </summary>
    private int themesOpenQuantity;

    private SocialShare mySocialShares = new SocialShare();
    private bool ratedUs;
    private bool useBanner = true;

    /// <summary>
    /// -1 means no choice; setPassedForLevel picks one of 0, 5, 10 or 13 after a first-hero board
    /// is passed.
    /// </summary>
    private int nextWheelIdx = -1;

    /// <summary>
    /// Comma-separated board ids; passing one of them for the first time raises showRateUsWindow
    /// unless the player has already rated.
    /// </summary>
    private string rateUsLevels = "e86050d6,5037ac15,7e68bd00,6e644676,aa4b40ab";

    private bool showRateUsWindow;

    public const int COINS_FROM_AD = 50;
    /// <summary>
    /// Per-board counters, reset each time a board is selected and reported in the level-complete
    /// analytics event.
    /// </summary>
    public static int sessHints;
    public static int sessUndos;
    public static int sessRestarts;

    public bool spinAfterAd;

    /// <summary>
    /// DOTween setup, device classification and crypto-key randomization run before the duplicate
    /// check, so even a copy that is about to destroy itself performs them.
    /// </summary>
    private void Awake()
    {
        // Arguments are recycleAllByDefault false, useSafeMode true and the default log behaviour.
        DG.Tweening.DOTween.Init(false, true, null);

        setDeviceType();

        // Gives coins and fortuneSpins a fresh encryption key before saved values are loaded into
        // them.
        randomizeVars();

        //Determines if there already is a LevelManager. If so, destroy.
        if (Instance)
        {
            GameObject.Destroy(this.gameObject);
            // Returning here skips loading and the state refresh, so only the surviving instance
            // touches save data.
            return;
        }
        else
        {
            DontDestroyOnLoad(this.gameObject);
            Instance = this;

            // Board lists must exist before the refresh calls below, which count passed boards per
            // group.
            initHeroGroups();
            initChestGroups();

            // An existing save restores every stored value; otherwise defaults are written so that
            // later loads find each key.
            if (SaveManager.Instance.existsSaveFile())
            {
                loadPassedLevelsFromSave();
                loadCoinsFromSave();
                loadGainCoinsFromSave();
                loadSpinsFromSave();
                loadNextSpinTimeFromSave();
                loadEndBoostTimeFromSave();
                loadUnlockedSkinsFromSave();
                loadChooseThemeFromSave();
                loadOptionsSettingsFromSave();
                loadRatedUsFromSave();
                loadUseBannerFromSave();
                loadSkipLoginFromSave();
                loadSocialShares();
                loadTeacherStatesFromSave();
            }
            else
            {
                savePassedLevels();
                saveCoins();
                saveShowNoMoveWindowState();
                saveFortuneSpins();
                // A new player starts with one spin but a next-spin time two hours ahead.
                nextSpinTime = UnbiasedTime.Instance.Now().AddHours(WAIT_HOURS);
                saveNextSpinTime();
                // Placing the boost end in the past keeps the boost inactive for a new player.
                endBoostTime = UnbiasedTime.Instance.Now().AddHours(-2);
                saveEndBoostTime();
                saveChooseTheme();
                saveSocialShares();
            }
        }

        // Reads teacherStates, so it must run after loadTeacherStatesFromSave.
        resetOpenMenuType();
        refreshHeroGroups();
        // Chest states depend on the state of the hero each chest follows, so chests are refreshed
        // after heroes.
        refreshChestGroups();
    }

    private void Start()
    {
        // Each coroutine does all its loading and parsing before its single yield, so both tables
        // are filled during this StartCoroutine call.
        StartCoroutine(initLevelsFromJSON());
        StartCoroutine(loadRockFallDefsFromJSON());
    }

    public bool isBoostActive()
    {
        return boostIsActive;
    }

    public bool showRateUsWindowNow()
    {
        return showRateUsWindow;
    }

    public void disableRateUsWindowNow()
    {
        showRateUsWindow = false;
    }

    /// <summary>
    /// Multiplier applied to board coin awards: an award of 10 becomes 20 while the boost is
    /// active.
    /// </summary>
    public int getActPointsBoost()
    {
        int result = 1;
        if (boostIsActive)
        {
            return 2;
        }

        return result;
    }

    public void turnOffBoostPoints()
    {
        boostIsActive = false;
    }

    /// <summary>
    /// Adds 30 minutes of boost and stacks with time still left: if 10 minutes remain, the boost
    /// ends 40 minutes from now; if it has expired, the 30 minutes count from now.
    /// </summary>
    public void setCoinsBoost()
    {
        boostIsActive = true;

        if (UnbiasedTime.Instance.Now() >= endBoostTime)
        {
            endBoostTime = UnbiasedTime.Instance.Now().AddHours(0.5);
        }
        else
        {
            endBoostTime = endBoostTime.AddHours(0.5);
        }

        saveEndBoostTime();
    }

    /// <summary>
    /// The boost counts as active only if its saved end time is still in the future.
    /// </summary>
    private void loadEndBoostTimeFromSave()
    {
        endBoostTime = SaveManager.Instance.loadEndBoostTime();

        if (UnbiasedTime.Instance.Now() >= endBoostTime)
        {
            boostIsActive = false;
        }
        else
        {
            boostIsActive = true;
        }
    }

    private void saveEndBoostTime()
    {
        SaveManager.Instance.saveEndBoostTime(endBoostTime);
    }

    public DateTime getEndBoostTime()
    {
        return endBoostTime;
    }

    public int countPassedLevels()
    {
        return passedLevels.Count;
    }


    public void setChooseThemeName(string themeToSet)
    {
        chooseTheme = themeToSet;
        saveChooseTheme();
    }

    public string getChooseThemeName()
    {
        return chooseTheme;
    }

    public HashSet<string> getUnlockedSkins()
    {
        return unlockedSkins;
    }

    #region Levels
    /// <summary>
    /// Linear search that skips null entries and takes the first Level with a matching Id; on a
    /// miss it returns false and leaves actLevel unchanged.
    /// </summary>
    private bool setLevelByBoardId(string boardId)
    {
        int qty = levels.Count;
        for (int i = 0; i < qty; i++)
        {
            Level lev = levels[i];
            if (lev == null)
            {
                continue;
            }

            if (lev.Id.Equals(boardId))
            {
                actLevel = lev;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the stored list itself rather than a copy, or null when the situation has no entry.
    /// </summary>
    public List<string> getAfterRockFallSituation(string befSituation)
    {
        if (rockFallDef.ContainsKey(befSituation))
        {
            return rockFallDef[befSituation];
        }
        return null;
    }

    /// <summary>
    /// Reads the whole text asset and deserializes it in one step, then logs the load and parse
    /// times separately.
    /// </summary>
    private IEnumerator loadRockFallDefsFromJSON()
    {
        float startT = Time.realtimeSinceStartup;
        TextAsset targetFile = Resources.Load<TextAsset>("rockFalls");
        string json = targetFile.text;

        float endT1 = Time.realtimeSinceStartup;

        rockFallDef = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(json);
        float endT = Time.realtimeSinceStartup;
        Debug.Log("rockFallDefs Ready size = " + rockFallDef.Count + " textAsset: " + (endT1 - startT) + " json: " + (endT - endT1));

        yield return null;
    }

    /// <summary>
    /// Replaces levels with the parsed pack; null entries in the result are tolerated because
    /// setLevelByBoardId skips them.
    /// </summary>
    private IEnumerator initLevelsFromJSON()
    {
        float startT = Time.realtimeSinceStartup;
        TextAsset targetFile = Resources.Load<TextAsset>("pack_all_levels");
        string json = targetFile.text;

        float endT1 = Time.realtimeSinceStartup;

        levels = JsonConvert.DeserializeObject<List<Level>>(json);
        float endT = Time.realtimeSinceStartup;
        Debug.Log("Ready size = " + levels.Count + " textAsset: " + (endT1 - startT) + " json: " + (endT - endT1));
        yield return null;
    }

    /// <summary>
    /// Debug helper that logs every parsed level and flags null entries by index.
    /// </summary>
    private void showAllLevels()
    {
        Debug.Log("showAllLevels - mam " + levels.Count + " plansz");
        for (int i = 0; i < levels.Count; i++)
        {
            Level lev = levels[i];
            if (lev == null)
            {
                Debug.Log("Level " + i + " is NULL!");
                continue;
            }
            Debug.Log("Level " + i + " - def: " + lev.ToString());
        }
    }

    public Level getActualLevel()
    {
        return actLevel;
    }
    #endregion
    /// <summary>
    /// Sets a new global key in the range 100000 to 999998 and re-encrypts coins and spins with it.
    /// </summary>
    private void randomizeVars()
    {
        ObscuredInt.SetNewCryptoKey(Random.Range(100000, 999999));
        coins.ApplyNewCryptoKey();
        fortuneSpins.ApplyNewCryptoKey();
    }

    /// <summary>
    /// Unity calls this both when the app pauses and when it resumes, and coins, spins and passed
    /// levels are saved in both cases.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        saveAllOnMinimize();
    }

    public bool isLevelAvailable(string boardId)
    {
        return true;
    }

    #region Options
    private void loadOptionsSettingsFromSave()
    {
        music = SaveManager.Instance.loadMusicSetting();
        soundEffects = SaveManager.Instance.loadEffectsSetting();
        showNoMoveWindow = SaveManager.Instance.loadShowNoMoveWindowSetting();
        daltoColors = SaveManager.Instance.loadDaltoSetting();
    }
    #endregion

    #region Coins
    public int getCoins()
    {
        return coins;
    }

    public int getGainCoins()
    {
        return gainCoins;
    }

    /// <summary>
    /// Assigning a new value is followed by a fresh key so the stored encryption differs on every
    /// run.
    /// </summary>
    private void loadCoinsFromSave()
    {
        coins = SaveManager.Instance.loadCoinsQuantity();
        coins.RandomizeCryptoKey();
    }

    private void saveCoins()
    {
        SaveManager.Instance.saveCoinsQuantity(coins);
    }

    private void loadGainCoinsFromSave()
    {
        gainCoins = SaveManager.Instance.loadGainCoinsQuantity();
        gainCoins.RandomizeCryptoKey();
    }

    private void saveGainCoins()
    {
        SaveManager.Instance.saveGainCoinsQuantity(gainCoins);
    }
    #endregion

    #region Spins
    private void loadSpinsFromSave()
    {
        fortuneSpins = SaveManager.Instance.loadSpinsQuantity();
        fortuneSpins.RandomizeCryptoKey();
    }

    private void saveFortuneSpins()
    {
        SaveManager.Instance.saveSpinsQuantity(fortuneSpins);
    }

    private void loadNextSpinTimeFromSave()
    {
        nextSpinTime = SaveManager.Instance.loadNextSpinTime();
    }

    private void saveNextSpinTime()
    {
        SaveManager.Instance.saveNextSpinTime(nextSpinTime);
    }

    public DateTime getNextSpinTime()
    {
        return nextSpinTime;
    }

    #endregion

    #region Skins
    private void saveChooseTheme()
    {
        SaveManager.Instance.saveChooseTheme(chooseTheme);
    }

    public int getUnlockedSkinsQuantity()
    {
        return unlockedSkins.Count;
    }

    /// <summary>
    /// Merges saved skins into the current set; a null result from the save leaves the set as it
    /// is.
    /// </summary>
    private void loadUnlockedSkinsFromSave()
    {
        HashSet<string> tempHash = SaveManager.Instance.loadUnlockedSkins();
        if (tempHash == null)
        {
            return;
        }

        foreach (string skinName in tempHash)
        {
            if (!unlockedSkins.Contains(skinName))
            {
                unlockedSkins.Add(skinName);
            }
        }
    }

    private void saveUnlockedSkins()
    {
        SaveManager.Instance.saveUnlockedSkins(unlockedSkins);
    }

    /// <summary>
    /// HashSet ignores a duplicate name, but the set is saved in either case.
    /// </summary>
    public void addSkinToUnlockedList(string skinName)
    {
        unlockedSkins.Add(skinName);
        saveUnlockedSkins();
    }

    public void removeSkinFromUnlockedList(string skinName)
    {
        unlockedSkins.Remove(skinName);
        saveUnlockedSkins();
    }

    /// <summary>
    /// A missing theme falls back to "sunshine" and that choice is written back at once.
    /// </summary>
    private void loadChooseThemeFromSave()
    {
        chooseTheme = SaveManager.Instance.loadChooseTheme();
        if (chooseTheme == null)
        {
            chooseTheme = "sunshine";
            saveChooseTheme();
        }
    }
    #endregion

    #region Social
    /// <summary>
    /// Returns false when no share object is held; otherwise the object decides.
    /// </summary>
    public bool showShareExclamation()
    {
        if (mySocialShares == null)
        {
            return false;
        }

        return mySocialShares.showExclamation();
    }

    public SocialShare getSocialShares()
    {
        return mySocialShares;
    }

    private void loadSocialShares()
    {
        mySocialShares = SaveManager.Instance.loadSocialShares();
    }

    /// <summary>
    /// Nothing is written while no share object is held.
    /// </summary>
    public void saveSocialShares()
    {
        if (mySocialShares != null)
        {
            SaveManager.Instance.saveSocialShares(mySocialShares);
        }
    }
    #endregion

    #region Teacher
    private void loadTeacherStatesFromSave()
    {
        teacherStates = SaveManager.Instance.loadTeacherStates();
    }

    public void saveTeacherStates()
    {
        if (teacherStates != null)
        {
            SaveManager.Instance.saveTeacherStates(teacherStates);
        }
    }

    public Teacher getTeacherStates()
    {
        return teacherStates;
    }
    #endregion

    #region SkipLogin
    private void loadSkipLoginFromSave()
    {
        skipLogin = SaveManager.Instance.loadSkipLogin();
    }

    public void setSkipLogin(bool value)
    {
        skipLogin = value;
        saveSkipLoginState();
    }

    private void saveSkipLoginState()
    {
        SaveManager.Instance.saveSkipLoginSetting(skipLogin);
    }

    public bool getSkipLoginState()
    {
        return skipLogin;
    }
    #endregion

    #region UseBanner
    public void setGamePlayBanner(bool show)
    {
        useBanner = show;
        saveUseBannerState();
    }

    private void loadUseBannerFromSave()
    {
        useBanner = SaveManager.Instance.loadUseBanner();
    }

    private void saveUseBannerState()
    {
        SaveManager.Instance.saveUseBannerSetting(useBanner);
    }

    public bool getUseBannerState()
    {
        return useBanner;
    }
    #endregion

    #region RateUs
    private void loadRatedUsFromSave()
    {
        ratedUs = SaveManager.Instance.loadRateUs();
    }

    public void setRatedUsOrDeclined()
    {
        ratedUs = true;
        saveRatedUsState();
    }

    private void saveRatedUsState()
    {
        SaveManager.Instance.saveRateUsSetting(ratedUs);
    }

    public bool getRatedUsState()
    {
        return ratedUs;
    }
    #endregion

    /// <summary>
    /// Stores only coins and spins; other values are saved by their own setters when they change.
    /// </summary>
    public void saveGameInfo()
    {
        SaveManager.Instance.saveCoinsQuantity(coins);
        SaveManager.Instance.saveSpinsQuantity(fortuneSpins);
    }

    //Save state changes when player exits game by pressing home
    private void saveAllOnMinimize()
    {
        saveGameInfo();
        savePassedLevels();
    }

    #region ToggleOptions
    public bool musicOn()
    {
        return music;
    }

    /// <summary>
    /// Starts or stops playback through MusicController and sends an on/off analytics event before
    /// saving the new state.
    /// </summary>
    public void toggleMusicState()
    {
        music = !music;

        if (!music)
        {
            MusicController.Instance.stopMusic();
            AnalyticsManager.sendDesignEvent("gui:options:music:off");
        }
        else
        {
            MusicController.Instance.playMusic();
            AnalyticsManager.sendDesignEvent("gui:options:music:on");
        }

        saveMusicState();
    }

    public bool soundEffectsOn()
    {
        return soundEffects;
    }

    public void toggleSoundEffectsState()
    {
        soundEffects = !soundEffects;
        saveEffectsState();

        if (soundEffects)
        {
            AnalyticsManager.sendDesignEvent("gui:options:effects:on");
        }
        else
        {
            AnalyticsManager.sendDesignEvent("gui:options:effects:off");
        }
    }

    public int showNoMoveWindowOn()
    {
        return showNoMoveWindow;
    }

    /// <summary>
    /// Any non-zero value, including the default 100, switches to 0; 0 switches to 200.
    /// </summary>
    public void toggleShowNoMoveWindowState()
    {
        if (showNoMoveWindow == 0)
        {
            showNoMoveWindow = 200;
        }
        else
        {
            showNoMoveWindow = 0;
        }
        saveShowNoMoveWindowState();
    }

    public bool daltoOn()
    {
        return daltoColors;
    }

    public void toggleDaltoState()
    {
        daltoColors = !daltoColors;
        saveDaltoState();
    }
    #endregion

    #region Resources
    /// <summary>
    /// Clamps the balance at zero: 30 coins with a change of -50 leave 0. Every call re-encrypts
    /// coins under a new key, and only positive changes add to gainCoins and update achievement
    /// group 4.
    /// </summary>
    public void changeCoinsQuantity(int coinsChangeQuantity)
    {
        int temp = coins + coinsChangeQuantity;
        if (temp < 0)
        {
            temp = 0;
        }
        coins = temp;

        ObscuredInt.SetNewCryptoKey(Random.Range(100000, 999999));
        coins.ApplyNewCryptoKey();

        if (coinsChangeQuantity > 0)
        {
            gainCoins = gainCoins + coinsChangeQuantity;
            saveGainCoins();
            AchievManager.Instance.actualizeAchievmentsByGroupId(4);
        }
        saveCoins();
    }

    /// <summary>
    /// Clamps spins at zero and resets the spin timer: with at least one spin left the next spin is
    /// available now, and at zero it becomes available WAIT_HOURS from now. For example, 1 spin
    /// with a change of -1 gives 0 spins and a two-hour wait.
    /// </summary>
    public void changeSpinsQuantity(int spinsChangeQuantity)
    {
        int temp = fortuneSpins + spinsChangeQuantity;
        if (temp < 0)
        {
            temp = 0;
        }
        fortuneSpins = temp;

        if (fortuneSpins >= 1)
        {
            nextSpinTime = UnbiasedTime.Instance.Now();
        }
        else
        {
            nextSpinTime = UnbiasedTime.Instance.Now().AddHours(WAIT_HOURS);
        }

        ObscuredInt.SetNewCryptoKey(Random.Range(100000, 999999));
        fortuneSpins.ApplyNewCryptoKey();

        saveFortuneSpins();
        saveNextSpinTime();
    }
    #endregion

    #region SaveMethods
    private void saveMusicState()
    {
        SaveManager.Instance.saveMusicSetting(music);
    }

    private void saveEffectsState()
    {
        SaveManager.Instance.saveEffectsSetting(soundEffects);
    }

    private void saveShowNoMoveWindowState()
    {
        SaveManager.Instance.saveShowNoMoveWindowSetting(showNoMoveWindow);
    }

    private void saveDaltoState()
    {
        SaveManager.Instance.saveDaltoSetting(daltoColors);
    }

    /// <summary>
    /// Merges saved ids into the current set; a null result leaves it unchanged.
    /// </summary>
    private void loadPassedLevelsFromSave()
    {
        HashSet<string> tempHash = SaveManager.Instance.loadPassedLevels();
        if (tempHash == null)
        {
            return;
        }

        foreach (string levelName in tempHash)
        {
            if (!passedLevels.Contains(levelName))
            {
                passedLevels.Add(levelName);
            }
        }
    }

    private void savePassedLevels()
    {
        SaveManager.Instance.savePassedLevels(passedLevels);
    }

    public int getFortuneSpins()
    {
        return fortuneSpins;
    }

    public int sumPassedLevels()
    {
        int result = 0;

        return result;
    }

    public bool isRepeatedLevel(string boardId)
    {
        return passedLevels.Contains(boardId);
    }

    /// <summary>
    /// Records a first-time win. Repeats return at once, so coins, analytics and unlock checks
    /// happen only once per board. Coins come from getAwardCoins, which pays only for hero boards.
    /// The first hero group also finishes the main tutorial and sends the player to the fortune
    /// wheel. Completing every board of an Unlocked hero marks it Passed and unlocks the next hero,
    /// and completing a chest marks that chest Passed. Coins, spins and the passed set are saved at
    /// the end.
    /// </summary>
    public void setPassedForLevel(string boardId)
    {
        if (passedLevels.Contains(boardId))
        {
            return;
        }

        // A plain substring search of the comma-separated list, so "e86050d6" matches because it
        // appears inside the string.
        if (rateUsLevels.Contains(boardId) && !ratedUs)
        {
            showRateUsWindow = true;
        }
        else
        {
            showRateUsWindow = false;
        }

        passedLevels.Add(boardId);
        // Sent before the coin award and before the active group changes, so the event still
        // carries this board's id and counters.
        sendLevelCompleteToAnalytics();
        AchievManager.Instance.actualizeAchievmentsByGroupId(2);

        int addCoins = getAwardCoins();
        changeCoinsQuantity(addCoins);

        if (actHeroGroup != null)
        {
            if (actHeroGroup.getGroupId() > 1)
            {
                openMenuType = OpenMenuType.Boards;
            }
            else
            {
                teacherStates.MainTutorialDone = true;
                saveTeacherStates();

                setOpenMenuType(OpenMenuType.FortuneWheel);

                int[] wheelIds = { 0, 5, 10, 13 };
                // Random.Range with ints excludes the upper bound, so the index is 0 to 3 and
                // every entry of wheelIds can be picked.
                nextWheelIdx = wheelIds[Random.Range(0, 4)];
            }
        }
        else if (actChestGroup != null)
        {
            openMenuType = OpenMenuType.Boards;
        }

        if (actHeroGroup != null)
        {
            if (checkAllBoardsPassed() && actHeroGroup.getHeroState() == HeroState.Unlocked)
            {
                actHeroGroup.setHeroState(HeroState.Passed);
                // List slot groupId holds the hero after the current one: finishing hero 3 (slot
                // 2) unlocks slot 3, which is hero 4. Hero 20 has no successor.
                if (actHeroGroup.getGroupId() < BRAIN_HEROES)
                {
                    heroGroups[actHeroGroup.getGroupId()].setHeroState(HeroState.Unlocked);
                }
                refreshChestGroups();
                AchievManager.Instance.actualizeAchievmentsByGroupId(1);
            }

        }
        else if (actChestGroup != null)
        {
            if (checkAllBoardsFromChestPassed() && actChestGroup.getChestState() == HeroState.Unlocked)
            {
                actChestGroup.setChestState(HeroState.Passed);
                AchievManager.Instance.actualizeAchievmentsByGroupId(5);
            }
        }

        saveGameInfo();
        savePassedLevels();
    }

    /// <summary>
    /// Counts passed boards among the first getBoardsQuantity entries; a group with zero boards
    /// counts as all passed.
    /// </summary>
    private bool checkAllBoardsPassed()
    {
        List<string> boardsInHero = actHeroGroup.getBoards();
        int qty = actHeroGroup.getBoardsQuantity();
        int passedQty = 0;
        for (int i = 0; i < qty; i++)
        {
            string lev = boardsInHero[i];
            if (passedLevels.Contains(lev))
            {
                passedQty++;
            }
        }

        if (passedQty == qty)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same count for the active chest, returning false when no chest is selected.
    /// </summary>
    private bool checkAllBoardsFromChestPassed()
    {
        if (actChestGroup == null)
        {
            return false;
        }

        List<string> boardsInChest = actChestGroup.getBoards();
        int qty = actChestGroup.getBoardsQuantity();
        int passedQty = 0;
        for (int i = 0; i < qty; i++)
        {
            string lev = boardsInChest[i];
            if (passedLevels.Contains(lev))
            {
                passedQty++;
            }
        }

        if (passedQty == qty)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reads from actHeroGroup, so a hero must be active.
    /// </summary>
    public int getActualBoardCoinsSingleAward()
    {
        return actHeroGroup.getSingleBoardAward();
    }

    /// <summary>
    /// Hero boards pay the group's single-board award times the boost, for example 15 coins or 30
    /// while boosted; chest boards and no selection pay 0.
    /// </summary>
    private int getAwardCoins()
    {
        if (getSubHeroMode() == 1)
        {
            int coinsAwardForAct = actHeroGroup.getSingleBoardAward();
            return coinsAwardForAct * getActPointsBoost();
        }
        else
        {
            return 0;
        }
    }



    public void setActualHero(HeroGroup myHeroGroup)
    {
        actHeroGroup = myHeroGroup;
        actChestGroup = null;
    }

    public int getActualHeroId()
    {
        if (actHeroGroup == null)
        {
            return -1;
        }
        return actHeroGroup.getGroupId();
    }

    /// <summary>
    /// Expects a 1-based id; an id outside the list throws, and a slot holding a different group id
    /// returns null.
    /// </summary>
    public HeroGroup getHeroGroupById(int heroId)
    {
        HeroGroup tempHeroGroup = heroGroups[heroId - 1];
        if (tempHeroGroup.getGroupId() == heroId)
        {
            return tempHeroGroup;
        }

        return null;
    }

    public void setActualChest(ChestGroup myChestGroup)
    {
        actChestGroup = myChestGroup;
        actHeroGroup = null;
    }

    public ChestGroup getChestGroupById(int chestId)
    {
        ChestGroup tempChestGroup = chestGroups[chestId - 1];
        if (tempChestGroup.getGroupId() == chestId)
        {
            return tempChestGroup;
        }

        return null;
    }

    public int getActualChestId()
    {
        if (actChestGroup == null)
        {
            return -1;
        }
        return actChestGroup.getGroupId();
    }

    /// <summary>
    /// Counts hero groups whose state is Passed, skipping null slots.
    /// </summary>
    public int getPassedHeroesQuantity()
    {
        int counter = 0;
        int qty = heroGroups.Count;
        for (int i = 0; i < qty; i++)
        {
            HeroGroup hero = heroGroups[i];
            if (hero == null)
            {
                continue;
            }
            if (hero.getHeroState() == HeroState.Passed)
            {
                counter++;
            }
        }
        return counter;
    }

    /// <summary>
    /// Counts chest groups in the Passed state, skipping null slots.
    /// </summary>
    public int getUnlockedChestsQuantity()
    {
        int counter = 0;
        int qty = chestGroups.Count;
        for (int i = 0; i < qty; i++)
        {
            ChestGroup chest = chestGroups[i];
            if (chest == null)
            {
                continue;
            }
            if (chest.getChestState() == HeroState.Passed)
            {
                counter++;
            }
        }
        return counter;
    }

    /// <summary>
    /// Linear search by group id; an unknown id reports Locked.
    /// </summary>
    public HeroState getStateForChestGroup(int chestId)
    {
        int qty = chestGroups.Count;
        for (int i = 0; i < qty; i++)
        {
            ChestGroup chest = chestGroups[i];
            if (chest == null)
            {
                continue;
            }
            if (chest.getGroupId() == chestId)
            {
                return chest.getChestState();
            }
        }

        return HeroState.Locked;
    }

    public HeroState getStateForHeroGroup(int heroId)
    {
        int qty = heroGroups.Count;
        for (int i = 0; i < qty; i++)
        {
            HeroGroup hero = heroGroups[i];
            if (hero == null)
            {
                continue;
            }
            if (hero.getGroupId() == heroId)
            {
                return hero.getHeroState();
            }
        }

        return HeroState.Locked;
    }

    /// <summary>
    /// Builds one state per board of the active hero. Passed boards stay Passed, and an unpassed
    /// board is Unlocked when it is first or directly follows a passed board; all other boards are
    /// Locked. For example, [passed, -, -] gives Passed, Unlocked, Locked, and [-, passed, -] gives
    /// Unlocked, Passed, Unlocked. Returns null when no hero is active.
    /// </summary>
    public List<HeroState> getStatesFromBoardsOfActHeroGroup()
    {
        List<HeroState> resultList = new List<HeroState>();
        if (actHeroGroup == null)
        {
            return null;
        }

        List<string> boardsInHero = actHeroGroup.getBoards();
        int qty = boardsInHero.Count;

        bool prevPassed = false;
        for (int i = 0; i < qty; i++)
        {
            string lev = boardsInHero[i];
            if (passedLevels.Contains(lev))
            {
                resultList.Add(HeroState.Passed);
                prevPassed = true;
            }
            else
            {
                if (prevPassed || i == 0)
                {
                    resultList.Add(HeroState.Unlocked);
                }
                else
                {
                    resultList.Add(HeroState.Locked);
                }

                prevPassed = false;
            }
        }

        return resultList;
    }

    /// <summary>
    /// 1 means a hero group is active, 2 a chest group, and 0 neither.
    /// </summary>
    public int getSubHeroMode()
    {
        if (actHeroGroup != null && actChestGroup == null)
        {
            return 1;
        }
        else if (actHeroGroup == null && actChestGroup != null)
        {
            return 2;
        }

        return 0;
    }

    /// <summary>
    /// boardNum is 1-based, so a value of 0 or above the list length throws. The call fails when
    /// the id is missing from the parsed levels, for example before Start has loaded them. On
    /// success it sets the board number, clears the session counters and sends a start event with
    /// an id such as "C2-4".
    /// </summary>
    public bool setBoardFromActHeroOrChestGroup(int boardNum)
    {
        if (actHeroGroup == null && actChestGroup == null)
        {
            return false;
        }

        List<string> boardsToPlay = new List<string>();
        if (actHeroGroup != null && actChestGroup == null)
        {
            boardsToPlay = actHeroGroup.getBoards();
        }
        else if (actHeroGroup == null && actChestGroup != null)
        {
            boardsToPlay = actChestGroup.getBoards();
        }
        else
        {
            return false;
        }

        string boardId = boardsToPlay[boardNum - 1];
        if (boardId == null)
        {
            return false;
        }

        bool result = setLevelByBoardId(boardId);

        if (!result)
        {
            return false;
        }
        actBoardNumber = boardNum;

        resetSessionMetrics();

        AnalyticsManager.sendStartLevel(getLevelIdentification());
        return true;
    }

    private void resetSessionMetrics()
    {
        sessHints = 0;
        sessUndos = 0;
        sessRestarts = 0;
    }

    /// <summary>
    /// Selects the first unpassed board of the active hero and derives its 1-based number from the
    /// list position. Unlike setBoardFromActHeroOrChestGroup it sends no start event, and it
    /// ignores whether the level lookup succeeded.
    /// </summary>
    public void setUnsolvedBoardFromActHeroGroup()
    {
        if (actHeroGroup == null)
        {
            return;
        }

        string levelId = findFirstUnsolvedBoardForActHeroGroup();
        if (levelId == null)
        {
            return;
        }

        setLevelByBoardId(levelId);
        actBoardNumber = actHeroGroup.getBoards().IndexOf(levelId) + 1;
        resetSessionMetrics();
    }

    /// <summary>
    /// Same Passed, Unlocked and Locked rule as for hero boards, applied to the active chest's
    /// boards.
    /// </summary>
    public List<HeroState> getStatesFromBoardsOfActChestGroup()
    {
        List<HeroState> resultList = new List<HeroState>();
        if (actChestGroup == null)
        {
            return null;
        }

        List<string> boardsInHero = actChestGroup.getBoards();
        int qty = boardsInHero.Count;

        bool prevPassed = false;
        for (int i = 0; i < qty; i++)
        {
            string lev = boardsInHero[i];
            if (passedLevels.Contains(lev))
            {
                resultList.Add(HeroState.Passed);
                prevPassed = true;
            }
            else
            {
                if (prevPassed || i == 0)
                {
                    resultList.Add(HeroState.Unlocked);
                }
                else
                {
                    resultList.Add(HeroState.Locked);
                }

                prevPassed = false;
            }
        }

        return resultList;
    }

    /// <summary>
    /// Returns the first board id not in the passed set, or null when every board is passed or no
    /// hero is active.
    /// </summary>
    private string findFirstUnsolvedBoardForActHeroGroup()
    {
        if (actHeroGroup == null)
        {
            return null;
        }

        List<string> boardsInHero = actHeroGroup.getBoards();
        for (int i = 0; i < boardsInHero.Count; i++)
        {
            string lev = boardsInHero[i];
            if (passedLevels.Contains(lev))
            {
                continue;
            }
            return lev;
        }
        return null;
    }

    public void setOpenMenuType(OpenMenuType value)
    {
        openMenuType = value;
    }

    /// <summary>
    /// Players who finished the main tutorial land on the Heroes menu; others land on the StartGame
    /// screen.
    /// </summary>
    public void resetOpenMenuType()
    {
        if (teacherStates.MainTutorialDone)
        {
            openMenuType = OpenMenuType.Heroes;
        }
        else
        {
            openMenuType = OpenMenuType.StartGame;
        }
    }

    public OpenMenuType getOpenMenuType()
    {
        return openMenuType;
    }

    /// <summary>
    /// getAfterHeroId is a 1-based hero id. A chest stays Locked until that hero is Passed; after
    /// that it is Passed when all its boards are passed and Unlocked otherwise. For example, a
    /// chest with 4 of 5 boards passed is Unlocked.
    /// </summary>
    private void refreshChestGroups()
    {
        int qty = chestGroups.Count;
        for (int i = 0; i < qty; i++)
        {
            ChestGroup chest = chestGroups[i];
            if (chest == null)
            {
                continue;
            }

            int afterHeroId = chest.getAfterHeroId();
            if (heroGroups[afterHeroId - 1].getHeroState() != HeroState.Passed)
            {
                chest.setChestState(HeroState.Locked);
            }
            else
            {
                bool chestPassed = false;
                List<string> boardsInChest = chest.getBoards();
                int chestBoardsQty = chest.getBoardsQuantity();
                int countPassed = 0;
                for (int j = 0; j < chestBoardsQty; j++)
                {
                    string lev = boardsInChest[j];
                    if (passedLevels.Contains(lev))
                    {
                        countPassed++;
                    }
                }
                if (countPassed == chestBoardsQty)
                {
                    chestPassed = true;
                }

                if (chestPassed)
                {
                    chest.setChestState(HeroState.Passed);
                }
                else
                {
                    chest.setChestState(HeroState.Unlocked);
                }
            }
        }
    }

    /// <summary>
    /// The first group's state is left as set elsewhere. Each later group is Unlocked exactly when
    /// the last non-null group before it reports all boards passed once its solved count is
    /// updated, and Locked otherwise.
    /// </summary>
    private void refreshHeroGroups()
    {
        bool prevHeroGroupAllBoardsPassed = false;
        int qty = heroGroups.Count;
        for (int i = 0; i < qty; i++)
        {
            HeroGroup myGroup = heroGroups[i];
            if (myGroup == null)
            {
                continue;
            }

            if (i > 0)
            {
                if (prevHeroGroupAllBoardsPassed)
                {
                    myGroup.setHeroState(HeroState.Unlocked);
                }
                else
                {
                    myGroup.setHeroState(HeroState.Locked);
                }
            }

            List<string> boardsInHero = myGroup.getBoards();
            int heroBoardsQty = myGroup.getBoardsQuantity();
            int countPassed = 0;
            string firstNotPassedId = null;
            for (int j = 0; j < heroBoardsQty; j++)
            {
                string lev = boardsInHero[j];
                if (passedLevels.Contains(lev))
                {
                    countPassed++;
                    continue;
                }
                else
                {
                    if (firstNotPassedId == null)
                    {
                        firstNotPassedId = lev;
                    }
                }
            }

            // The solved count is stored on the group before isAllBoardsPassed is asked, so the
            // unlock decision for the next group uses fresh numbers.
            myGroup.setSolvedQuantity(countPassed);
            prevHeroGroupAllBoardsPassed = myGroup.isAllBoardsPassed();
        }
    }

    /// <summary>
    /// For hero 1 this marks only its first board passed and finishes the first two tutorial steps.
    /// For any other hero it marks every board except the last, so one board is left to play. Hero
    /// and chest states are not recomputed here.
    /// </summary>
    public void unlockBoardsForHero()
    {
        HeroGroup hero = heroGroups[devHeroToUnlock - 1];

        if (hero == null)
        {
            return;
        }

        if (hero.getGroupId() == 1)
        {
            getTeacherStates().MainTutorialDone = true;
            getTeacherStates().FirstHeroSwingDone = true;
            saveTeacherStates();
        }

        List<string> boardsInHero = hero.getBoards();
        if (hero.getGroupId() == 1)
        {
            string lev = boardsInHero[0];
            if (!passedLevels.Contains(lev))
            {
                passedLevels.Add(lev);
            }
        }
        else
        {
            for (int i = 0; i < boardsInHero.Count - 1; i++)
            {
                string lev = boardsInHero[i];
                if (!passedLevels.Contains(lev))
                {
                    passedLevels.Add(lev);
                }
            }
        }

        savePassedLevels();
        resetOpenMenuType();
    }

    /// <summary>
    /// Replaces the passed set with every board of the first three heroes plus all but the last
    /// board of the first chest. It then recomputes states, saves, and marks all five tutorial
    /// flags done.
    /// </summary>
    public void unlockToChest()
    {
        passedLevels.Clear();

        for (int i = 0; i <= 2; i++)
        {
            HeroGroup myGroup = heroGroups[i];
            if (myGroup == null)
            {
                continue;
            }

            List<string> boardsInHero = myGroup.getBoards();
            for (int j = 0; j < boardsInHero.Count; j++)
            {
                string lev = boardsInHero[j];
                passedLevels.Add(lev);
            }
        }

        ChestGroup myCGr = chestGroups[0];
        if (myCGr != null)
        {
            List<string> boardsInHero = myCGr.getBoards();
            for (int i = 0; i < boardsInHero.Count - 1; i++)
            {
                string lev = boardsInHero[i];
                passedLevels.Add(lev);
            }
        }

        refreshHeroGroups();
        refreshChestGroups();
        savePassedLevels();

        teacherStates.MainTutorialDone = true;
        teacherStates.GamePlayTutorialDone = true;
        teacherStates.FirstHeroSwingDone = true;
        teacherStates.FortuneSwipeDone = true;
        teacherStates.HeroesBarSwipeDone = true;
        saveTeacherStates();
    }

    /// <summary>
    /// Replaces the passed set with every hero board; chest boards are left out, and hero and chest
    /// states are not recomputed here.
    /// </summary>
    public void unlockAllLevels()
    {
        passedLevels.Clear();
        int qty = heroGroups.Count;

        for (int i = 0; i < qty; i++)
        {
            HeroGroup myGroup = heroGroups[i];
            if (myGroup == null)
            {
                continue;
            }

            List<string> boardsInHero = myGroup.getBoards();
            for (int j = 0; j < boardsInHero.Count; j++)
            {
                string lev = boardsInHero[j];
                passedLevels.Add(lev);
            }
        }
        savePassedLevels();
    }

    public void decreaseNextWheelRotateTime()
    {
    }

    public void setNextWheelRotateTime()
    {
    }

    public void setPivotyIsPresent()
    {
        pivotyIsPresent = true;
    }

    public bool isPivotyPresent()
    {
        return pivotyIsPresent;
    }

    public void disableActualBoardNumber()
    {
        actBoardNumber = -1;
    }

    public int getActualBoardNumber()
    {
        return actBoardNumber;
    }

    /// <summary>
    /// Restores a new-game state for passed boards, skins, hero states, coins, spins and tutorial
    /// flags. Unlike a fresh save, the next spin time is set two hours in the past, so a spin is
    /// available at once. gainCoins, the theme and option toggles are kept.
    /// </summary>
    public void clearGame()
    {
        passedLevels.Clear();
        unlockedSkins.Clear();

        savePassedLevels();
        saveUnlockedSkins();

        heroGroups[0].setHeroState(HeroState.Unlocked);
        for (int i = 1; i < heroGroups.Count; i++)
        {
            HeroGroup heroGroup = heroGroups[i];

            if (heroGroup != null)
            {
                heroGroup.setHeroState(HeroState.Locked);
            }

        }

        coins = 200;
        saveCoins();

        fortuneSpins = 1;
        saveFortuneSpins();

        nextSpinTime = UnbiasedTime.Instance.Now().AddHours(-WAIT_HOURS);
        saveNextSpinTime();

        teacherStates.MainTutorialDone = false;
        teacherStates.GamePlayTutorialDone = false;
        teacherStates.FirstHeroSwingDone = false;
        teacherStates.FortuneSwipeDone = false;
        teacherStates.HeroesBarSwipeDone = false;
        saveTeacherStates();

        resetOpenMenuType();
        refreshHeroGroups();
        refreshChestGroups();
    }

    public void clearCoins()
    {
        coins = 0;
        saveCoins();
    }

    public void setNextWheelIdx(int value)
    {
        nextWheelIdx = value;
    }

    public int getNextWheelIdx()
    {
        return nextWheelIdx;
    }

    #endregion
    #region LevelInit
    /// <summary>
    /// Board ids are passed as comma-separated strings. The 20 groups hold 1, 3, 5, 5, 5, 7, 7, 7,
    /// 10, 10, 10, 15, 15, 15, 15, 20, 20, 20, 20 and 20 boards.
    /// </summary>
    private void initHeroGroups()
    {
        // Slot 0 is the only hero whose state refreshHeroGroups never sets, so it is unlocked
        // here.
        heroGroups[0].setHeroState(HeroState.Unlocked);
        heroGroups[0].addBoards("af9e823f");
        heroGroups[1].addBoards("6231f9f1,ea0ce379,1f03a1d8");
        heroGroups[2].addBoards("4ad33172,5f3082cf,e86050d6,9db9e10c,0b78121e");
        heroGroups[3].addBoards("49c63efb,008a3a7d,52a37fcd,14bac889,100821b2");
        heroGroups[4].addBoards("49a3fb80,993991be,5037ac15,9c7e66e0,6e104258");
        heroGroups[5].addBoards("1e3416d6,d1272226,ea3083f3,156ce4fd,11de8ec4,b911105e,e7b96448");
        heroGroups[6].addBoards("a8d519d3,0a4a27c6,b2b5b390,b3998bd6,7e68bd00,d2b003e8,76b1c8b5");
        heroGroups[7].addBoards("f6c193e3,514edbe7,696c0e61,ba2edfd4,4c80648e,ad28d94d,ce77c5ef");
        heroGroups[8].addBoards("6a914e6a,3ae72ee9,932455ae,2b944382,d4638e2d,37daecca,4bbeb1a8,6e644676,e822eba9,c4ec9ac8");
        heroGroups[9].addBoards("f5807d7d,00e27a4b,26a9098a,6bb695fb,ddc10ec2,726874e8,314ddb1f,0cbeb913,2c26202d,9e480bc4");
        heroGroups[10].addBoards("64f458b8,1bb2115a,c938b4ba,7fbc07bd,afe1fa79,dee7920c,5150e3fe,4849809a,d8919866,390e406b");
        heroGroups[11].addBoards("b8787c00,bd988a6b,a66dfabc,fe49d6c0,3d3a0f25,e3f61f59,c36e386d,f77af5d1,8b1e4306,27085391,708540e1,d83b411d,a2e824d0,1cf3133b,09960999");
        heroGroups[12].addBoards("447b34d3,ab9d0051,e8482598,12f59bb1,eba67ddd,aa4b40ab,5b063293,c4302433,cbae9510,1080a781,507b08ad,b737dbda,a8c06e5d,a3013d8d,4bc96a89");
        heroGroups[13].addBoards("404311ab,acf6ab73,9580f077,f1d3d19c,5465ecfb,574f6fc2,539233b6,a9290de4,00d21e43,1a0041ca,0aa45458,31a58b90,cee20ff8,98c1b008,413d7cf8");
        heroGroups[14].addBoards("654b5a6d,7831da8b,ce20d08d,8741f372,44dec745,7832389f,f38df001,50016ac7,b999366d,476cfb75,2fc9f244,4f24e5f9,7429b788,8f84f309,3d211218");
        heroGroups[15].addBoards("e184234f,779dc820,b7fc1c7c,0692af95,c9e883af,d4c7250b,a1c17495,40a61ba7,7bda3885,90794771,89ab909b,cc27ab02,43fe2d2f,0428b5bf,3c0777fc,4e113b2e,de353196,846664d6,d6fdfdff,6b3a4869");
        heroGroups[16].addBoards("bc0cf1af,f14eb652,aa3d97a8,41d52f28,fbb1155e,6caebbb6,1773bb82,2c642067,29e17514,e60ec3f3,71362cde,a2ba8de7,83adbd4a,b7543172,a243195c,3cdd4b62,55b01a2d,c21b91ef,410c6322,101a0b56");
        heroGroups[17].addBoards("d61c34e4,3a7cf767,afb0642b,7f5878d8,4922a7ff,aba649c6,1f8208ef,0c609d9d,0c2be667,e39d5256,d4df2623,63123d02,0bf88a01,bdfaadba,2e0a7f37,991ecbba,ffd684e8,67160928,7a2399a0,44551c6d");
        heroGroups[18].addBoards("106d4278,6ed8ffe7,fb03a9a9,a3bc367f,38e17196,ed606256,37adca8c,eedfc48e,0c058d9f,b9fbc2be,e295ee41,20eabd53,e7d83890,598d65e2,ae2e1ec8,cca03242,ff46c787,d0753581,498ce130,d5a18802");
        heroGroups[19].addBoards("d9ecf17c,5ec7d8bd,71f43871,beefc490,97094151,2140405a,46354b98,dfda2ab4,b62f8265,dc29bc6b,04d8e50b,86b83de9,c84d75e3,d0bbb3c0,2ecff342,768cbee4,fe29f897,bcd2fa48,33ca1986,1d1ab6cb");

        HashSet<string> myBrd = new HashSet<string>();
        for (int i = 0; i < heroGroups.Count; i++)
        {
            HeroGroup hGr = heroGroups[i];
            List<string> brds = hGr.getBoards();
            for (int j = 0; j < brds.Count; j++)
            {
                string brd = brds[j];
                if (myBrd.Contains(brd))
                {
                    continue;
                }
                else
                {
                    myBrd.Add(brd);
                }
            }
        }
    }

    /// <summary>
    /// Four chests with five boards each; the hero each chest follows comes from the chest's own
    /// getAfterHeroId.
    /// </summary>
    void initChestGroups()
    {
        chestGroups[0].addBoards("f3a2e9a9,639cca17,64a0fc3d,bb54e307,2d025c25");
        chestGroups[1].addBoards("d959284e,9feab501,9029c0d1,775e162e,b834e294");
        chestGroups[2].addBoards("93ce0a02,5ed3e93d,aa0b7e2d,246f2ac1,4a8a8a76");
        chestGroups[3].addBoards("d3cf6a57,489fe021,c77d046c,f3bb3d13,428c705f");
    }
    #endregion

    public void devUnlockAllHeroes()
    {
    }

    /// <summary>
    /// Returns null when no chest is active.
    /// </summary>
    public Sprite getActualChestKey()
    {
        if (actChestGroup == null)
        {
            return null;
        }

        return actChestGroup.getKeySprite();
    }

    public Sprite getActualHeroAttribute(bool smallSize)
    {
        if (actHeroGroup == null)
        {
            return null;
        }

        if (smallSize)
        {
            return actHeroGroup.getAttributeSmall();
        }
        return actHeroGroup.getAttributeLarge();
    }

    /// <summary>
    /// heroId is 1-based; an id outside the list throws before the null check is reached.
    /// </summary>
    public Sprite getHeroAttribute(int heroId, bool smallSize)
    {
        HeroGroup hero = heroGroups[heroId - 1];
        if (hero == null)
        {
            return null;
        }

        if (smallSize)
        {
            return hero.getAttributeSmall();
        }
        return hero.getAttributeLarge();
    }

    public Sprite getActualHeroHappyAvatar()
    {
        if (actHeroGroup == null)
        {
            return null;
        }

        return actHeroGroup.getAvatarHappy();
    }

    public Sprite getActualHeroSadAvatar()
    {
        if (actHeroGroup == null)
        {
            return null;
        }

        return actHeroGroup.getAvatarSad();
    }

    public Sprite getHeroHappyAvatar(int heroId)
    {
        HeroGroup hero = heroGroups[heroId - 1];
        if (hero == null)
        {
            return null;
        }

        return hero.getAvatarHappy();
    }

    public Sprite getHeroSadAvatar(int heroId)
    {
        HeroGroup hero = heroGroups[heroId - 1];
        if (hero == null)
        {
            return null;
        }

        return hero.getAvatarSad();
    }

    public Sprite getHeroSwingAvatar(int heroId)
    {
        HeroGroup hero = heroGroups[heroId - 1];
        if (hero == null)
        {
            return null;
        }

        return hero.getAvatarSwing();
    }

    /// <summary>
    /// chestId is 1-based, like the other chest sprite lookups below.
    /// </summary>
    public Sprite getChestPassed(int chestId)
    {
        ChestGroup chest = chestGroups[chestId - 1];
        if (chest == null)
        {
            return null;
        }
        return chest.getChestPassedSprite();
    }

    public Sprite getChestLocked(int chestId)
    {
        ChestGroup chest = chestGroups[chestId - 1];
        if (chest == null)
        {
            return null;
        }
        return chest.getChestLockedSprite();
    }

    public Sprite getChestUnlocked(int chestId)
    {
        ChestGroup chest = chestGroups[chestId - 1];
        if (chest == null)
        {
            return null;
        }
        return chest.getChestUnlockedSprite();
    }

    public Sprite getChestKey(int chestId)
    {
        ChestGroup chest = chestGroups[chestId - 1];
        if (chest == null)
        {
            return null;
        }
        return chest.getKeySprite();
    }

    public Sprite getChestKeyShadow(int chestId)
    {
        ChestGroup chest = chestGroups[chestId - 1];
        if (chest == null)
        {
            return null;
        }
        return chest.getKeyShadowSprite();
    }

    public Sprite getPadlockSprite()
    {
        return padlockSprite;
    }

    /// <summary>
    /// Stores the real time since startup and counts calls, so callers can space out theme ads
    /// within one session.
    /// </summary>
    public void setThemesAdShow()
    {
        lastThemesAdShowTime = Time.realtimeSinceStartup;
        themesOpenQuantity++;
    }

    public float getLastThemesAdShowTime()
    {
        return lastThemesAdShowTime;
    }

    public int getThemesOpenQuantity()
    {
        return themesOpenQuantity;
    }

    public Sprite getRandomSpecialBrain()
    {
        int idx = Random.Range(0, specialBrains.Length);
        return specialBrains[idx];
    }


    /// <summary>
    /// Builds an event such as "complete:B3-2:h1:u0:r2", with ":x2" appended while the boost is
    /// active.
    /// </summary>
    private void sendLevelCompleteToAnalytics()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("complete:");
        sb.Append(getLevelIdentification());
        sb.Append(":");
        sb.Append("h").Append(sessHints.ToString()).Append(":");
        sb.Append("u").Append(sessUndos.ToString()).Append(":");
        sb.Append("r").Append(sessRestarts.ToString());
        if (getActPointsBoost() > 1)
        {
            sb.Append(":x2");
        }

        AnalyticsManager.sendDesignEvent(sb.ToString());
    }

    /// <summary>
    /// "B" plus hero id or "C" plus chest id, a dash, then the board number: hero 4 board 2 gives
    /// "B4-2". The result is empty when no group is active.
    /// </summary>
    private string getLevelIdentification()
    {
        if (getSubHeroMode() == 1)
        {
            return "B" + actHeroGroup.getGroupId() + "-" + actBoardNumber;
        }
        else if (getSubHeroMode() == 2)
        {
            return "C" + actChestGroup.getGroupId() + "-" + actBoardNumber;
        }
        return string.Empty;
    }

    /// <summary>
    /// Examples: 1080x1920 gives a ratio of about 1.777 and HI_RES, 720x1280 gives MEDIUM_RES, and
    /// a height of 2160 gives EXTREME_RES.
    /// </summary>
    private void setDeviceType()
    {
        deviceWidth = Screen.width;
        deviceHeight = Screen.height;

        // Multiplying by 1.0f forces float division; integer division would turn 1920/1080 into 1.
        deviceRatio = deviceHeight / (deviceWidth * 1.0f);

        if (deviceHeight <= 900)
        {
            deviceType = DeviceType.SMALL_RES;
        }
        else if (deviceHeight < 1600)
        {
            deviceType = DeviceType.MEDIUM_RES;
        }
        else if (deviceHeight <= 1920)
        {
            deviceType = DeviceType.HI_RES;
        }
        else
        {
            deviceType = DeviceType.EXTREME_RES;
        }

        setNearestRatioType();
    }

    /// <summary>
    /// Picks the reference ratio with the smallest absolute difference, and on a tie the strict
    /// comparison keeps the earlier one. For example, 2160/1080 = 2.0 is 0.055 from 2.055 and lands
    /// on Ratio_18_5_9, while 1.777 is 0.007 from 1.770 and lands on Ratio_16_9.
    /// </summary>
    private void setNearestRatioType()
    {
        float minDiff = float.MaxValue;
        RatioType currRatioType = RatioType.Unknown;
        float act = Mathf.Abs(1.770f - deviceRatio);
        if (act < minDiff)
        {
            minDiff = act;
            currRatioType = RatioType.Ratio_16_9;
        }

        act = Mathf.Abs(1.666f - deviceRatio);
        if (act < minDiff)
        {
            minDiff = act;
            currRatioType = RatioType.Ratio_15_9;
        }

        act = Mathf.Abs(1.600f - deviceRatio);
        if (act < minDiff)
        {
            minDiff = act;
            currRatioType = RatioType.Ratio_16_10;
        }

        act = Mathf.Abs(1.333f - deviceRatio);
        if (act < minDiff)
        {
            minDiff = act;
            currRatioType = RatioType.Ratio_4_3;
        }

        act = Mathf.Abs(2.055f - deviceRatio);
        if (act < minDiff)
        {
            minDiff = act;
            currRatioType = RatioType.Ratio_18_5_9;
        }

        act = Mathf.Abs(1.500f - deviceRatio);
        if (act < minDiff)
        {
            minDiff = act;
            currRatioType = RatioType.Ratio_3_2;
        }


        act = Mathf.Abs(1.250f - deviceRatio);
        if (act < minDiff)
        {
            minDiff = act;
            currRatioType = RatioType.Ratio_5_4;
        }

        ratioType = currRatioType;
    }

    public DeviceType getDeviceType()
    {
        return deviceType;
    }

    public RatioType getRatioType()
    {
        return ratioType;
    }

    public float getRatio()
    {
        return deviceRatio;
    }
}
