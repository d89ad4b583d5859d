/*
 * Drives the main menu scene. It lays out the heroes bar (brain heroes and chests) and the boards
 * bar for a chosen hero or chest, opens hanging windows such as the fortune wheel, the locked
 * wheel, options and exit, and plays the reward and unlock animations. Stored progress, coins and
 * spins come from LevelManager, and bar layout and hanging-window motion are handed to BarManager.
 * Awake reads how the scene was entered and picks the starting bar; Start measures panel positions
 * and then shows that bar, runs the first-game layout or replays a board-completion effect. Most
 * visible flows are long coroutines chained with WaitForSeconds and DOTween tweens, with
 * preventClickPanel blocking input during the unlock sequences. Window openers point
 * UIManager.Instance.backFunc at their own close method and the close methods point it back at
 * openExitWindow, so the back action and the outside taps handled in Update close the window that
 * was opened last.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using HedgehogTeam.EasyTouch;
using DG.Tweening;
using TMPro;

/// <summary>
/// Scene-level component reached through the static Instance. Its public methods are the entry
/// points called from outside the class, and the private coroutines run the timed sequences behind
/// them.
/// </summary>
public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake. Any later instance destroys its own GameObject
    /// there, so this field keeps pointing at the first one.
    /// </summary>
    public static MenuManager Instance;

    /// <summary>
    /// Appended after shareGeneralText to form the text posted by the share methods. The trailing
    /// space in shareGeneralText keeps the two parts apart.
    /// </summary>
    private const string gameLink = "https://play.google.com/store/apps/details?id=com.example.dotbrain";
    private const string shareGeneralText = "Look! This game is awesome #dotbrain #examplestudio ";

    public bool runHelpFromMenu = true;

    /// <summary>
    /// Which bar is current, Heroes or Boards. Layout, window and label methods branch on it, and
    /// every change is passed to BarManager through setActBarType so both classes agree.
    /// </summary>
    private BarType actBarType;
    /// <summary>
    /// Tells afterShowAdCoroutine which reward flow a finished ad belongs to: ShopAd pays coins and
    /// DontWaitAd grants a spin. The double-coins flow does not use that branch and polls adResult
    /// instead.
    /// </summary>
    private AdType adType;
    /// <summary>
    /// How the scene was entered, read from LevelManager in Awake. Start writes Heroes back for
    /// every mode except StartGame, so the value is consumed once per scene load.
    /// </summary>
    private OpenMenuType openMenuType;

    [SerializeField]
    private GameObject mainCanvas;
    [SerializeField]
    private GameObject fadeInOutCanvas;
    [SerializeField]
    private Image fadeInOutImage;
    [SerializeField]
    private GameObject preventClickPanel;
    [SerializeField]
    private RectTransform chestHowToWindow;
    /// <summary>
    /// Mirrors whether chestHowToWindow is open, so openExitWindow can close the how-to window
    /// before showing the exit window.
    /// </summary>
    private bool showChestHowToWindow;

    [SerializeField]
    private GameObject fortuneCoinsCanvas;
    [SerializeField]
    private RectTransform fortuneCoinsAwardPanel;
    [SerializeField]
    private GameObject largeCoinImage;
    [SerializeField]
    private TextMeshProUGUI fortuneCoinsAwardText;
    [SerializeField]
    private GameObject fortuneDoubleCoinsButton;
    [SerializeField]
    private TextMeshProUGUI doubleAwardCounterText;
    [SerializeField]
    private GameObject fortuneBoostAwardWindow;
    [SerializeField]
    private GameObject fortuneSurpriseCanvas;
    [SerializeField]
    private GameObject coinsEffect;
    [SerializeField]
    private GameObject boostEffect;

    [SerializeField]
    private RectTransform themesAdPanel;

    [SerializeField]
    private GameObject heroesBar;
    [SerializeField]
    private GameObject heroesBrainsContainer;
    [SerializeField]
    private GameObject levelsBar;
    [SerializeField]
    private GameObject levelsBrainsContainer;
    [SerializeField]
    private GameObject logoObject;
    /// <summary>
    /// The logo's world Y at Start. closeFortuneWheelWindow moves the logo back to it after
    /// openFortuneWheelWindow raised it by 0.6.
    /// </summary>
    private float logoBasePos;
    /// <summary>
    /// Despite the Horiz in their names, these two fields hold world Y values captured in Start.
    /// Window openers and closers use them to return levelsBar to its row and to place
    /// hangWindowMask.
    /// </summary>
    private float heroesBarHorizPos;
    private float levelsBarHorizPos;

    [SerializeField]
    private Transform swingTipWindow;
    [SerializeField]
    private Transform afterSwingTipWindow;
    private Transform actTipWindow;

    [SerializeField]
    private GameObject avatarPanel;
    [SerializeField]
    private Image avatarImage;
    [SerializeField]
    private Image attributeImage;

    [SerializeField]
    public EnergyBar avatarCounterBar;
    [SerializeField]
    public EnergyBar avatarCounterEndBar;

    /// <summary>
    /// avatarPanelBasePos is the resting Y after the ratio offset from getAvatatPanelRatioPos is
    /// added in Start. Minimise and restore tweens measure from it.
    /// </summary>
    private RectTransform avatarPanelRectTrans;
    private float avatarPanelBasePos;

    [SerializeField]
    private GameObject chestPanel;
    [SerializeField]
    private Image chestImage;
    [SerializeField]
    private Image[] keysImages = new Image[5];
    /// <summary>
    /// Resting Y of the chest panel after the ratio offset from getChestPanelRatioPos, used like
    /// avatarPanelBasePos.
    /// </summary>
    private RectTransform chestPanelRectTrans;
    private float chestPanelBasePos;

    [SerializeField]
    private TextMeshProUGUI coinsQuantityLabel;
    [SerializeField]
    private TextMeshProUGUI spinsQuantityLabel;

    //Boost coins
    [SerializeField]
    private GameObject coinsBoostPanel;
    [SerializeField]
    private TextMeshProUGUI coinsBoostClockLabel;
    /// <summary>
    /// baseBoostPanelPosition is the boost panel's anchor position captured in Start, which is
    /// where it sits while hidden. refreshCoinsBoostLabels slides the panel to 1.001 to show it and
    /// back to this value to hide it.
    /// </summary>
    private RectTransform boostPanelRectTrans;
    private float baseBoostPanelPosition;

    [SerializeField]
    private GameObject mainOptionPanel;
    [SerializeField]
    private ClockManager reverseClock;

    [SerializeField]
    private Texture2D myShareImg;

    //Fortune wheel icon
    [SerializeField]
    private GameObject spinsCounter;
    [SerializeField]
    private RectTransform wheelRotateIcon;

    [SerializeField]
    private RectTransform themesButtonRectTrans;

    [SerializeField]
    private RectTransform coinsPanelRectTrans;
    private float coinsPanelOrygHorizPos;

    private Button getCoinsButton;

    [SerializeField]
    private RectTransform chooseBrainLabel;
    /// <summary>
    /// The label's Y on the heroes bar, captured in Start. refreshChooseBrainLabelPosition places
    /// the label 120 lower while the boards bar is current.
    /// </summary>
    private float chooseBrainLabelOrygHorizPos;

    [SerializeField]
    private SpriteMask hangWindowMask;

    [SerializeField]
    private GameObject exitWindow;
    [SerializeField]
    private GameObject optionsWindow;

    /// <summary>
    /// Created at runtime by initShopWindow and initBelvoRaWindow rather than serialized, because
    /// the prefab loaded from Resources depends on actRatioType.
    /// </summary>
    private GameObject shopWindow;
    private ShopWindowController shopController;

    private GameObject belvoRaWindow;
    private BelvoRaWindowController belvoRaController;

    [SerializeField]
    private GameObject lockedWheelWindow;
    [SerializeField]
    private GameObject tmpResetWindow;

    [SerializeField]
    private GameObject fortuneWheel;
    [SerializeField]
    private SpriteRenderer fortuneWheelBase;
    [SerializeField]
    private GameObject swipeToSpinInfo;

    /// <summary>
    /// The instance of the current theme's background prefab, placed and scaled by setSkinSize.
    /// </summary>
    private GameObject mySkin;

    [SerializeField]
    private SpriteRenderer musicButtonImage;
    [SerializeField]
    private SpriteRenderer effectsButtonImage;
    [SerializeField]
    private SpriteRenderer daltonButtonImage;
    [SerializeField]
    private GameObject playGamesButton;

    [SerializeField]
    private GameObject starsEffect;
    [SerializeField]
    private GameObject coinsFountainEffect;

    [SerializeField]
    private Transform wheelCenterBulb;

    [SerializeField]
    private Transform brainSelector;
    [SerializeField]
    private Transform subBrainSelector;
    [SerializeField]
    private Transform brainArrowSelector;
    [SerializeField]
    private Transform subBrainArrowSelector;

    [SerializeField]
    private GameObject backFromSubBrainsButton;

    [SerializeField]
    private BrainHero[] brainHeroes;

    [SerializeField]
    private SubBrain[] subBrains;

    [SerializeField]
    private Chest[] chests;

    [SerializeField]
    private TextMeshProUGUI passedText;

    [SerializeField]
    private FingerEffect myFinger;

    /// <summary>
    /// Set together by the share methods just before approveSocialAction is invoked. boundShareTime
    /// is the minimum real time the share must have taken, and shareType (1 to 6) selects which
    /// share flag setShareType records.
    /// </summary>
    private float startShareTime;
    private float boundShareTime;
    private int shareType;
    /// <summary>
    /// True while the wheel is in use, from setFortuneWheelActive until closeFortuneWheelWindow or
    /// closeOtherWindows. While it is set, the shop, options, exit, locked-wheel and scene-loading
    /// openers return at once.
    /// </summary>
    private bool fortuneWheelIsActive;

    /// <summary>
    /// Handles of running clock coroutines. They are kept so showReverseClock can be stopped when
    /// its window closes, and so showBoostReverseClock is never started twice.
    /// </summary>
    private Coroutine lastClockRoutine;
    private Coroutine boostClockRoutine;

    /// <summary>
    /// One-shot state for the board-completion effect. Awake sets showBoardUnlockEffect and
    /// newUnlockBoardNumber (1-based) when the scene is entered from a board.
    /// showBoardsForActBrainHero then stores the passed count minus one, and the unlock coroutines
    /// fill the brain and chest ids; -1 means unset.
    /// </summary>
    private bool showBoardUnlockEffect = false;
    private bool showBrainUnlockedEffect = false;

    private int newUnlockBoardNumber = -1;
    private int beforeUnlockPassedQuantity = -1;
    private int newUnlockBrainId = -1;
    private int newUnlockChestId = -1;

    private bool setEffectsPaths = false;

    /// <summary>
    /// Set by doubleCoinsAward when the double-coins button is tapped during the countdown in
    /// showCoinsAwardEffectCoroutine.
    /// </summary>
    private bool clickDoubleCoins = false;

    /// <summary>
    /// adResult is reset to None before a double-coins ad is requested. The coroutine polls it
    /// until afterShowAd, skippedAd or failedAd sets Success, Skip or Fail.
    /// </summary>
    private bool afterAdResponse;
    private AdResult adResult;


    //Scales pulse
    private const float BASE_HEROES_SCALE = 0.16f;
    /// <summary>
    /// Each BASE value is the scale a selected hero, first hero or sub-brain is reset to when it is
    /// drawn larger. The matching PULSE value is its enlarged counterpart.
    /// </summary>
    private const float PULSE_HEROES_SCALE = 0.18f;
    private const float BASE_FIRST_HERO_SCALE = 0.23f;
    private const float PULSE_FIRST_HERO_SCALE = 0.25f;
    private const float BASE_SUBBRAIN_SCALE = 0.25f;
    private const float PULSE_SUBBRAIN_SCALE = 0.28f;

    /// <summary>
    /// Logo scale in normal layout and while the fortune wheel is open.
    /// </summary>
    private const float BASE_LOGO_SCALE = 0.21f;
    private const float SMALL_LOGO_SCALE = 0.15f;

    /// <summary>
    /// The wheel opens from minimizeFortunePos at MINIMIZE_FORTUNE_SCALE and grows to the screen
    /// centre. BASE_FORTUNE_SCALE is its final scale on 16:9; other ratios use 1.485.
    /// </summary>
    private const float BASE_FORTUNE_SCALE = 1.35f;
    private const float MINIMIZE_FORTUNE_SCALE = 0.4f;

    private Vector3 minimizeFortunePos = new Vector3(1.55f, -3.9f, 0);

    /// <summary>
    /// Last value written by showReverseClock, sent with the analytics event when the player skips
    /// the wait through an ad.
    /// </summary>
    private string actClockValue = String.Empty;

    /// <summary>
    /// Set once an unlock sequence has played the panel animator. showBoardsForActBrainHero then
    /// re-enables that animator whenever it shows the panel again.
    /// </summary>
    private bool justHeroUnlockedEffect;
    private bool justChestUnlockedEffect;

    /// <summary>
    /// Counts frames up to 60 in Update. setBrainHero ignores taps during the first 30 frames after
    /// the scene starts.
    /// </summary>
    private int framesCounter;

    /// <summary>
    /// Holds showSurpriseEffectCoroutine in its wait loop until setNowDrawSkin or setLaterDrawSkin
    /// clears it.
    /// </summary>
    private bool waitForSkinDecision = true;

    /// <summary>
    /// Current visibility flag flipped by toggleShowBrains; openExitWindow sets it to false when it
    /// hides the brains.
    /// </summary>
    private bool tmpShowBrains = true;

    /// <summary>
    /// Screen ratio bucket from LevelManager. It selects window prefabs, panel offsets, tip-window
    /// scale and the scale cap in scaleUpFadeIn.
    /// </summary>
    private RatioType actRatioType = RatioType.Unknown;

    /// <summary>
    /// Result of ThemeManager.isAnyThemeToBuy in Start; a negative value means the themes ad loop
    /// is not started.
    /// </summary>
    private int mostCostlyThemeIdx = -1;

    private Vector3[] bulbEffectsPoints = new Vector3[3];

    /// <summary>
    /// Renderers faded out by fadeOutSubBrains, kept so revertSubBrains can restore their alpha to
    /// 1 once the unlock sequence moves back to the heroes bar.
    /// </summary>
    private List<SpriteRenderer> revertRenderers = new List<SpriteRenderer>();

    /// <summary>
    /// The four position properties wrap RectTransform helpers so DOTween.To can animate one axis
    /// through a getter and setter lambda, as in the panel minimise and restore tweens.
    /// </summary>
    public float coinsPanelVertPos
    {
        get { return coinsPanelRectTrans.GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y; }
        set { coinsPanelRectTrans.SetPositionY(value, CoordinateSystem.IgnoreAnchorsAndPivot); }
    }

    public float avatarPanelVertPos
    {
        get { return avatarPanelRectTrans.GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y; }
        set { avatarPanelRectTrans.SetPositionY(value, CoordinateSystem.IgnoreAnchorsAndPivot); }
    }

    public float chestPanelVertPos
    {
        get { return chestPanelRectTrans.GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y; }
        set { chestPanelRectTrans.SetPositionY(value, CoordinateSystem.IgnoreAnchorsAndPivot); }
    }

    public float boostPanelVertPos
    {
        get { return boostPanelRectTrans.GetAnchorsPosition(AnchorsCoordinateSystem.InsideCanvas).y; }
        set { boostPanelRectTrans.SetAnchorsPositionY(value, AnchorsCoordinateSystem.InsideCanvas); }
    }

    private void Awake()
    {
        // A second menu manager destroys itself before touching any state, so Instance and
        // backFunc keep belonging to the first.
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

		if (UIManager.Instance != null)
		{
			// Default back action for the menu; each window opener replaces it and each closer
			// restores it.
			UIManager.Instance.backFunc = openExitWindow;
		}

        // Must be read before initShopWindow and initBelvoRaWindow below, which pick their prefab
        // by this ratio.
        actRatioType = LevelManager.Instance.getRatioType();

        openMenuType = LevelManager.Instance.getOpenMenuType();
        // Maps the entry mode to a starting bar. Boards is the only mode that shows the boards
        // bar, and it is also the only one that arms the board-completion effect for Start.
        if (openMenuType == OpenMenuType.StartGame)
        {
            actBarType = BarType.Heroes;
            BarManager.Instance.setActBarType(actBarType);
        }
        else if (openMenuType == OpenMenuType.Boards)
        {
            showBoardUnlockEffect = true;
            // The board number is captured and then cleared in LevelManager, so the completion
            // effect plays only on this entry.
            newUnlockBoardNumber = LevelManager.Instance.getActualBoardNumber();
            LevelManager.Instance.disableActualBoardNumber();
            actBarType = BarType.Boards;
            BarManager.Instance.setActBarType(actBarType);
        }
        else if (openMenuType == OpenMenuType.Heroes)
        {
            actBarType = BarType.Heroes;
            BarManager.Instance.setActBarType(actBarType);
        }
        else if (openMenuType == OpenMenuType.FortuneWheel)
        {
            actBarType = BarType.Heroes;
            BarManager.Instance.setActBarType(actBarType);
        }

        // Setting buttons, theme background and the runtime windows are built here, before Start,
        // so Start can rely on shopWindow and belvoRaWindow existing.
        setSettingsButtonsView();
        setActualSkin();
        
        initShopWindow();
        if (shopWindow != null)
        {
            shopController = shopWindow.GetComponent<ShopWindowController>();
        }

        initBelvoRaWindow();
        if (belvoRaWindow != null)
        {
            belvoRaController = belvoRaWindow.GetComponent<BelvoRaWindowController>();
        }
    }

    // Use this for initialization
    void Start()
    {
        // Start captures resting positions first, because the layout calls further down read them.
        // It then fills the labels, picks the bar to show and starts the background loops.
        // MusicController starts the menu music before any layout.
        MusicController.Instance.initBgMusic();

        if (coinsPanelRectTrans != null)
        {
            coinsPanelOrygHorizPos = coinsPanelRectTrans.GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y;
            getCoinsButton = coinsPanelRectTrans.gameObject.GetComponent<Button>();
        }

        if (chooseBrainLabel != null)
        {
            chooseBrainLabelOrygHorizPos = chooseBrainLabel.GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).y;
        }

        if (avatarPanel != null)
        {
            avatarPanelRectTrans = avatarPanel.GetComponent<RectTransform>();
            // The ratio offset is added once here, and the result becomes the base that later
            // minimise and restore tweens return to. For example, on 4:3 a panel designed at Y 200
            // rests at 250.
            avatarPanelVertPos += getAvatatPanelRatioPos();
            avatarPanelBasePos = avatarPanelVertPos;
        }

        if (chestPanel != null)
        {
            chestPanelRectTrans = chestPanel.GetComponent<RectTransform>();
            chestPanelVertPos += getChestPanelRatioPos();
            chestPanelBasePos = chestPanelVertPos;
        }

        if (coinsBoostPanel != null)
        {
            boostPanelRectTrans = coinsBoostPanel.GetComponent<RectTransform>();
            // No ratio offset is applied; this is the hidden position refreshCoinsBoostLabels
            // slides back to.
            baseBoostPanelPosition = boostPanelVertPos;
        }

        if (logoObject != null)
        {
            logoBasePos = logoObject.transform.position.y;
        }

        heroesBarHorizPos = heroesBar.transform.position.y;
        levelsBarHorizPos = levelsBar.transform.position.y;

        // Runs after chooseBrainLabelOrygHorizPos is captured above, since it positions the label
        // from that value.
        refreshChooseBrainLabelPosition();

        // Stores the wheel's on-screen width in pixels in the static
        // LevelManager.wheelSizeInPixels.
        calculateFortuneWheelSize();

        refreshCoinsBoostLabels();
        refreshCoinsQuantityLabels();
        refreshSpinsQuantityLabels();

        // A first game gets the reduced start layout; every other mode shows the bar chosen in
        // Awake.
        if (openMenuType != OpenMenuType.StartGame)
        {
            showChoosenBar();
        }
        else
        {
            setStartGameBar();
        }

        bool runHelp = false;

        if (showBoardUnlockEffect)
        {
            // subHeroMode 1 means the finished board belongs to a hero's set and 2 to a chest's
            // set; each mode has its own completion animation.
            int subHeroMode = LevelManager.Instance.getSubHeroMode();
            if (subHeroMode == 1)
            {
                StartCoroutine(showBoardUnlockedEffect());
            }
            else if (subHeroMode == 2)
            {
                StartCoroutine(showBoardFromChestUnlockedEffect());
            }
        }
        else
        {
            runHelp = true;
        }

        //Set Enum value
        if (openMenuType != OpenMenuType.StartGame)
        {
            // Consumes the entry mode, so a later reload of the menu opens the heroes bar by
            // default.
            LevelManager.Instance.setOpenMenuType(OpenMenuType.Heroes);
        }

        // Three endless loops for the scene's lifetime: grant a spin when the timer expires, spin
        // the wheel icon now and then, and refresh the swinging state of heroes.
        StartCoroutine(checkSpinIsAvailable());
        StartCoroutine(wheelButtonRotate());
        StartCoroutine(checkSwingers());

        //Show ads window
        mostCostlyThemeIdx = ThemeManager.Instance.isAnyThemeToBuy();
        // The themes ad is only run when some theme can be bought and the menu was entered in
        // Heroes mode.
        if (mostCostlyThemeIdx >= 0 && openMenuType == OpenMenuType.Heroes)
        {
            StartCoroutine(controlThemesAdPanel());
        }
    }

    /// <summary>
    /// Flashes the fade image up to 0.9 alpha and back to 0, 0.35 s each way, then hides the fade
    /// canvas. The coroutine yields only once and does not wait for the flash to finish.
    /// </summary>
    private IEnumerator fadeInOutEffect()
    {
        if (fadeInOutImage != null)
        {
            fadeInOutCanvas.SetActive(true);

            Sequence fadeInSequence = DOTween.Sequence();
            fadeInSequence.Append(fadeInOutImage.DOFade(0.9f, 0.35f).SetEase(Ease.Linear));
            fadeInSequence.Append(fadeInOutImage.DOFade(0, 0.35f).SetEase(Ease.Linear));
            fadeInSequence.OnComplete(hideFadeInOutCanvas);
        }

        yield return null;
    }

    /// <summary>
    /// After a scene load, fades the overlay image from its current alpha to transparent over 1.4 s
    /// and then hides its canvas.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        if (fadeInOutImage != null)
        {
            fadeInOutCanvas.SetActive(true);  
            fadeInOutImage.DOFade(0, 1.4f).SetEase(Ease.Linear).OnComplete(hideFadeInOutCanvas);
        }
    }

    private void hideFadeInOutCanvas()
    {
        fadeInOutCanvas.SetActive(false);
    }

    /// <summary>
    /// Stops UIManager effects when the menu goes away, so they do not keep running into the next
    /// scene.
    /// </summary>
    private void OnDisable()
    {
        if (UIManager.Instance != null)
        {
            UIManager.Instance.stopUIEffects();
        }
    }

    /// <summary>
    /// Instantiates the current theme's background prefab and sizes it. Nothing happens when
    /// ThemeManager or the theme is missing.
    /// </summary>
    private void setActualSkin()
    {
        if (ThemeManager.Instance == null)
        {
            return;
        }

        Theme theme = ThemeManager.Instance.getActualTheme();
        if (theme != null)
        {
            GameObject skin = theme.getPrefabResource();
            mySkin = Instantiate(skin, skin.transform.position, Quaternion.Euler(0, 0, 0));

            setSkinSize();
        }
    }

    private void setSkinSize()
    {
        if (mySkin != null)
        {
            // Position and scale come from ThemeManager. X and Y use the same scale and Z stays 1,
            // keeping the sprite's proportions.
            mySkin.transform.position = new Vector3(0, ThemeManager.Instance.getBackgroundVertPos(), 0);
            mySkin.transform.localScale = new Vector3(ThemeManager.Instance.getBackgroundScale(), ThemeManager.Instance.getBackgroundScale(), 1);
        }
    }

    /// <summary>
    /// Linear search by getId. Returns the first match's transform, or null when no hero has the
    /// id; null entries are skipped.
    /// </summary>
    private Transform findBrainHeroById(int heroId)
    {
        for (int i = 0; i < brainHeroes.Length; i++)
        {
            BrainHero actBrainHero = brainHeroes[i];
            if (actBrainHero != null)
            {
                if (actBrainHero.getId() == heroId)
                {
                    return actBrainHero.transform;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Same search as findBrainHeroById over the chests array.
    /// </summary>
    private Transform findChestById(int chestId)
    {
        for (int i = 0; i < chests.Length; i++)
        {
            Chest actChest = chests[i];
            if (actChest != null)
            {
                if (actChest.getId() == chestId)
                {
                    return actChest.transform;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Pushes each chest's stored state onto its Chest component and gives unlocked chests a coins
    /// fountain.
    /// </summary>
    private void refreshChests()
    {
        for (int i = 0; i < chests.Length - 1; i++)
        {
            Chest actChest = chests[i];
            if (actChest != null)
            {
                HeroState myChestState = LevelManager.Instance.getStateForChestGroup(actChest.getId());
                actChest.setChestState(myChestState);

                if (myChestState == HeroState.Unlocked)
                {
                    ParticleSystem effect = actChest.GetComponentInChildren<ParticleSystem>();
                    // The fountain is added only when the chest has no ParticleSystem child yet,
                    // so repeated refreshes do not stack effects. It sits 1.15 units below the
                    // chest at unit local scale.
                    if (effect == null)
                    {
                        GameObject myEffect = Instantiate(coinsFountainEffect, Vector3.zero, Quaternion.identity);
                        myEffect.transform.parent = actChest.gameObject.transform;
                        myEffect.transform.localPosition = new Vector3(0, -1.15f, 0);
                        myEffect.transform.localScale = new Vector3(1, 1, 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pushes stored state onto every hero, moves the rotating selector and bouncing arrow onto an
    /// unlocked hero and asks BarManager to centre it. Because the loop keeps going, the last
    /// unlocked hero in array order wins.
    /// </summary>
    private void refreshBrainHeroes()
    {
        // Selector loops are infinite tweens tagged by id. Killing them before reparenting keeps
        // an old loop from running alongside the new one on the same transform.
        DOTween.Kill("subSelector");
        DOTween.Kill("rotSelector");
        DOTween.Kill("arrowSelector");
        DOTween.Kill("subArrowSelector");

        bool anyUnlocked = false;

        for (int i = 0; i < brainHeroes.Length; i++)
        {
            BrainHero actBrainHero = brainHeroes[i];
            if (actBrainHero != null)
            {
                HeroState myHeroState = LevelManager.Instance.getStateForHeroGroup(actBrainHero.getId());
                actBrainHero.setHeroState(myHeroState);

                if (myHeroState == HeroState.Unlocked)
                {
                    //Back to first brain hero if tutorial is running
                    if (i == 0 && openMenuType == OpenMenuType.StartGame)
                    {
                        continue;
                    }

                    anyUnlocked = true;

                    if (brainSelector != null)
                    {
                        brainSelector.SetParent(actBrainHero.transform);
                        brainSelector.localPosition = actBrainHero.getSelectorPos();
                        brainSelector.gameObject.SetActive(true);
                        // A full 360-degree turn every 5 s, added on the local Z axis and repeated
                        // forever.
                        brainSelector.DOLocalRotate(new Vector3(0, 0, 360), 5, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1).SetId("rotSelector");
                    }

                    if (brainArrowSelector != null)
                    {
                        brainArrowSelector.SetParent(actBrainHero.transform);
                        brainArrowSelector.localPosition = actBrainHero.getArrowPos();
                        brainArrowSelector.gameObject.SetActive(true);

                        float startArrowX = brainArrowSelector.localPosition.x;
                        float startArrowY = brainArrowSelector.localPosition.y;
                        // Jumps 0.1 above its start and back once per 0.7 s, forever, by looping a
                        // single-jump tween.
                        brainArrowSelector.DOLocalJump(new Vector3(startArrowX, startArrowY + 0.1f, 0), 1, 1, 0.7f, false).SetLoops(-1).SetId("arrowSelector");
                    }

                    // Resets the hero to the base scale if it is currently drawn larger, so the
                    // selected hero starts from a known size.
                    if (actBrainHero.getTransform().localScale.x > BASE_HEROES_SCALE)
                    {
                        actBrainHero.getTransform().localScale = new Vector3(BASE_HEROES_SCALE, BASE_HEROES_SCALE, 1);
                    }

                    //+1 because we must sum it with "dummy" element at begining
                    BarManager.Instance.centerHero(i + 1);
                }
            }
        }

        // With no unlocked hero counted, BarManager centres index 2; this includes the first-game
        // case, where hero 0 is skipped.
        if (anyUnlocked == false)
        {
            BarManager.Instance.centerHero(2);
        }
    }

    /// <summary>
    /// Stops all selector loops and detaches both hero selectors from the hero they were parented
    /// to, hiding them.
    /// </summary>
    private void hideBrainSelector()
    {
        DOTween.Kill("rotSelector");

        DOTween.Kill("subSelector");
        DOTween.Kill("arrowSelector");
        DOTween.Kill("subArrowSelector");

        brainSelector.gameObject.SetActive(false);
        brainSelector.SetParent(null);
        brainArrowSelector.gameObject.SetActive(false);
        brainArrowSelector.SetParent(null);
    }

    /// <summary>
    /// Background loop for the themes ad. After a 3 s delay it checks every 10 s and shows the
    /// panel only with zero spins, the wheel not in use, no hanging window open, and either no
    /// earlier showing or more than 600 s since it.
    /// </summary>
    private IEnumerator controlThemesAdPanel()
    {
        WaitForSeconds delay = new WaitForSeconds(10.0f);
        // Baseline for the exit test below: once the stored themes-open count rises above this
        // value, the loop ends for the rest of the scene.
        int prevSessionShowing = LevelManager.Instance.getThemesOpenQuantity();

        yield return new WaitForSeconds(3.0f);

        while (true)
        {
            if (LevelManager.Instance.getFortuneSpins() == 0 && !fortuneWheelIsActive && !BarManager.Instance.anyHangWindowIsOpen())
            {
                float actT = Time.realtimeSinceStartup;

                float lastT = LevelManager.Instance.getLastThemesAdShowTime();
                if (lastT == 0 || (actT - lastT > 600f))
                {
                    yield return StartCoroutine(showThemesAdPanel());
                }
            }

            //BREAK THE LOOP IF getThemesOpenQuantity() is bigger than sessing when run this coroutine
            if (LevelManager.Instance.getThemesOpenQuantity() > prevSessionShowing)
            {
                yield break;
            }

            yield return delay;
        }
    }

    /// <summary>
    /// Records the showing, then grows the panel from 0.2 to the ratio scale over 0.3 s. It keeps
    /// the panel up until 3.5 s have passed, a hanging window opens or the bar changes, checking
    /// every 0.1 s, then shrinks it and deactivates it.
    /// </summary>
    private IEnumerator showThemesAdPanel()
    {
        WaitForSeconds delay = new WaitForSeconds(0.1f);

        LevelManager.Instance.setThemesAdShow();

        themesAdPanel.localScale = new Vector3(0.2f, 0.2f, 1);
        themesAdPanel.gameObject.SetActive(true);

        float myScale = getThemesAdPanelScale();
        themesAdPanel.DOScale(new Vector3(myScale, myScale, 1), 0.3f).SetEase(Ease.Linear);

        BarType startBarType = actBarType;
        float adStart = Time.realtimeSinceStartup;
        bool mustBreak = false;
        while (!mustBreak)
        {
            yield return delay;
            if (Time.realtimeSinceStartup - adStart > 3.5f)
            {
                mustBreak = true;
            }

            if (BarManager.Instance.anyHangWindowIsOpen())
            {
                mustBreak = true;
            }

            if (actBarType != startBarType)
            {
                mustBreak = true;
            }
        }

        themesAdPanel.DOScale(new Vector3(0.2f, 0.2f, 1), 0.3f).SetEase(Ease.Linear);
        yield return new WaitForSeconds(0.3f);

        themesAdPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Completion effect for a board in a chest's set. It marks the board passed, fills one more
    /// key and either selects the next board or, when the last board is done, plays the chest
    /// opening and its award before returning to the heroes bar.
    /// </summary>
    private IEnumerator showBoardFromChestUnlockedEffect()
    {
        preventClickPanel.SetActive(true);

        // Builds the boards bar with the finished board still drawn unlocked and the next one
        // locked. It also sets beforeUnlockPassedQuantity, so the steps below can animate the
        // change.
        showBoardsForActBrainHero(false);
        showBoardUnlockEffect = false;

        // newUnlockBoardNumber is 1-based, so board 3 is subBrains[2].
        Transform effectPos = subBrains[newUnlockBoardNumber - 1].transform;

        yield return new WaitForSeconds(0.7f);
        if (effectPos != null)
        {
            MusicController.Instance.playUnlockBrainClip();
            Vector3 effectWorldPos = effectPos.TransformPoint(Vector3.zero);
            GameObject myEffect = Instantiate(starsEffect, effectWorldPos, Quaternion.identity);
        }

        int boardsQuantity = BarManager.Instance.getSubBrainsQuantity();
        // beforeUnlockPassedQuantity was stored one below the count of passed boards, so adding 1
        // gives the count including the board just finished.
        int passedQuantity = beforeUnlockPassedQuantity + 1;

        yield return new WaitForSeconds(0.3f);

        subBrains[newUnlockBoardNumber - 1].setSubLevelState(HeroState.Passed);

        yield return new WaitForSeconds(0.2f);

        int actChestId = LevelManager.Instance.getActualChestId();
        if (actChestId > 0)
        {
            // Redraws the keys with the new passed count; with 5 key slots and 3 passed, the first
            // 3 show keys and the rest show shadows.
            refreshChestPanel(actChestId, passedQuantity);
        }

        yield return new WaitForSeconds(0.5f);

        // Boards remain when the 1-based number of the finished board is below the total;
        // subBrains[newUnlockBoardNumber] is then the next board.
        if (newUnlockBoardNumber < boardsQuantity)
        {
            subBrains[newUnlockBoardNumber].setSubLevelState(HeroState.Unlocked);

            if (subBrainSelector != null)
            {
                subBrainSelector.SetParent(subBrains[newUnlockBoardNumber].transform);
                subBrainSelector.localPosition = subBrains[newUnlockBoardNumber].getSelectorPos();
                subBrainSelector.gameObject.SetActive(true);

                subBrainSelector.DOLocalRotate(new Vector3(0, 0, 360), 5, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1).SetId("subSelector");
            }

            if (subBrainArrowSelector != null)
            {
                subBrainArrowSelector.SetParent(subBrains[newUnlockBoardNumber].transform);
                // The sub-brain arrow uses fixed offsets and bounces between -5.7 and -5.6 local
                // units below the board.
                subBrainArrowSelector.localPosition = new Vector3(0, -5.7f, 0);
                subBrainArrowSelector.gameObject.SetActive(true);

                subBrainArrowSelector.DOLocalJump(new Vector3(0, -5.6f, 0), 1, 1, 0.7f, false).SetLoops(-1).SetId("subArrowSelector");
            }

            if (subBrains[newUnlockBoardNumber].transform.localScale.x > BASE_SUBBRAIN_SCALE)
            {
                subBrains[newUnlockBoardNumber].transform.localScale = new Vector3(BASE_SUBBRAIN_SCALE, BASE_SUBBRAIN_SCALE, 1);
            }

            yield return new WaitForSeconds(0.1f);

            backFromSubBrainsButton.gameObject.SetActive(true);
            preventClickPanel.SetActive(false);
        }
        else
        {
            // Last board of the chest: the faded renderers list is cleared for this sequence, and
            // the chest id is kept for showOpenChest and the steps below.
            revertRenderers.Clear();
            newUnlockChestId = LevelManager.Instance.getActualChestId();
            justChestUnlockedEffect = true;

            yield return new WaitForSeconds(0.8f);

            Animator myAnim = chestPanel.GetComponent<Animator>();
            myAnim.enabled = true;
            myAnim.SetBool("ChestPanelAnim", true);
            // Polls once per frame until the first animator layer's normalized time reaches 1,
            // then disables the animator so the panel stays on its final frame.
            while (myAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) { yield return null; }
            myAnim.enabled = false;

            yield return new WaitForSeconds(0.2f);

            scaleDownFadeOut(chestImage.gameObject, 0.5f, 0.05f);

            // Chest ids are 1-based, so chest 1 is chests[0].
            Chest actChest = chests[newUnlockChestId - 1];
            if (actChest != null)
            {
                actChest.setChestState(HeroState.Passed);
            }

            yield return new WaitForSeconds(0.5f);

            ChestGroup myChestGroup = LevelManager.Instance.getChestGroupById(newUnlockChestId);
            if (myChestGroup != null)
            {
                // The award coroutine credits the super award itself, doubled when a coin boost is
                // active, and is awaited before labels refresh.
                yield return StartCoroutine(showCoinsAwardSimpleEffect(myChestGroup.getSuperAward()));
            }

            refreshCoinsQuantityLabels();

            yield return new WaitForSeconds(0.2f);

            StartCoroutine(showChestUnlockedEffect());
        }
    }

    /// <summary>
    /// Fades every sprite under levelsBar and under the visible sub-brains to transparent over 0.5
    /// s, and hides their TextMeshPro children. Each faded renderer is recorded for
    /// revertSubBrains.
    /// </summary>
    public void fadeOutSubBrains()
    {
        float fadeouTime = 0.5f;

        SpriteRenderer[] allLineRends = levelsBar.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < allLineRends.Length; i++)
        {
            allLineRends[i].DOFade(0, fadeouTime).SetEase(Ease.Linear);
            revertRenderers.Add(allLineRends[i]);
        }

        BarManager.Instance.hideSubLines();

        setChooseBrainLabelActivity(false);

        for (int i = 0; i < subBrains.Length; i++)
        {
            // showProperSubBrainsQuantity activates the first N sub-brains, so active ones form a
            // prefix and the loop stops at the first inactive one.
            if (subBrains[i].gameObject.activeInHierarchy == true)
            {
                SpriteRenderer[] allSubbrainRends = subBrains[i].gameObject.GetComponentsInChildren<SpriteRenderer>();
                for (int k = 0; k < allSubbrainRends.Length; k++)
                {
                    allSubbrainRends[k].DOFade(0, fadeouTime).SetEase(Ease.Linear);
                    revertRenderers.Add(allSubbrainRends[k]);
                }

                TextMeshPro[] allTMeshRends = subBrains[i].gameObject.GetComponentsInChildren<TextMeshPro>();
                for (int k = 0; k < allTMeshRends.Length; k++)
                {
                    allTMeshRends[k].gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.Log("Wychodze dla k=" + i + " bo dalej tez powinny byc nieaktywne");
                break;
            }
        }
    }

    /// <summary>
    /// Sets alpha back to 1 on every Image under the avatar panel, including inactive ones, and on
    /// the passed counter text.
    /// </summary>
    private void revertAvatarPanel()
    {
        Image[] myImages = avatarPanel.GetComponentsInChildren<Image>(true);
        for (int i = 0; i < myImages.Length; i++)
        {
            Image myImg = myImages[i];
            if (myImg != null)
            {
                Color imgColor = myImg.color;
                imgColor.a = 1;
                myImg.color = imgColor;
            }
        }

        Color txtColor = passedText.color;
        txtColor.a = 1;
        passedText.color = txtColor;
    }

    /// <summary>
    /// Restores alpha 1 on every renderer fadeOutSubBrains recorded. Null entries from destroyed
    /// objects are skipped, and the list itself is left as is.
    /// </summary>
    private void revertSubBrains()
    {
        if (revertRenderers.Count == 0)
        {
            return;
        }

        for (int i = 0; i < revertRenderers.Count; i++)
        {
            SpriteRenderer actRend = revertRenderers[i];
            if (actRend != null)
            {
                Color actColor = actRend.color;
                actColor.a = 1;
                actRend.color = actColor;
            }
        }
    }

    /// <summary>
    /// Swaps the chest panel image to the opened chest of newUnlockChestId, when LevelManager has
    /// that sprite.
    /// </summary>
    public void showOpenChest()
    {
        Sprite openChest = LevelManager.Instance.getChestPassed(newUnlockChestId);
        if (openChest != null)
        {
            chestImage.sprite = openChest;
        }
    }

    /// <summary>
    /// Swaps the avatar image to the happy version of newUnlockBrainId, when LevelManager has that
    /// sprite.
    /// </summary>
    public void showHappyBrain()
    {
        Sprite happyBrain = LevelManager.Instance.getHeroHappyAvatar(newUnlockBrainId);
        if (happyBrain != null)
        {
            avatarImage.sprite = happyBrain;
        }
    }

    /// <summary>
    /// Plays the coins sound and spawns the stars effect at the world origin.
    /// </summary>
    public void showOpenEffect()
    {
        MusicController.Instance.playDrawCoinsClip();
        GameObject effect = Instantiate(starsEffect, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// Completion effect for a board in a hero's set. It flashes stars on the finished board, fills
    /// the counter bar, marks the board passed and updates the counter text. Then it either selects
    /// the next board and may ask for a rating, or, on the last board, plays the avatar animation
    /// and award and returns to the heroes bar.
    /// </summary>
    private IEnumerator showBoardUnlockedEffect()
    {
        preventClickPanel.SetActive(true);

        showBoardsForActBrainHero(false);
        showBoardUnlockEffect = false;

        // A board number outside 1..subBrains.Length is reported to analytics and the effect stops
        // here. preventClickPanel is left on in that case.
        if (newUnlockBoardNumber < 1 || newUnlockBoardNumber > subBrains.Length)
        {
            string msg = "showBoardUnlockedEffect(), newUnlockBoardNumber:" + newUnlockBoardNumber
                         + " subBrains:" + subBrains.Length;
            AnalyticsManager.sendErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Error, msg);
            yield break;
        }
        Transform effectPos = subBrains[newUnlockBoardNumber - 1].transform;

        yield return new WaitForSeconds(0.7f);
        if (effectPos != null)
        {
            MusicController.Instance.playUnlockBrainClip();
            Vector3 effectWorldPos = effectPos.TransformPoint(Vector3.zero);
            GameObject myEffect = Instantiate(starsEffect, effectWorldPos, Quaternion.identity);
        }

        int boardsQuantity = BarManager.Instance.getSubBrainsQuantity();
        int passedQuantity = beforeUnlockPassedQuantity + 1;

        yield return new WaitForSeconds(0.3f);

        int heroId = LevelManager.Instance.getActualHeroId();
        // The avatar switches to its swinging sprite while the counter bar moves.
        Sprite avatarSprite = LevelManager.Instance.getHeroSwingAvatar(heroId);
        if (avatarSprite != null)
        {
            avatarImage.sprite = avatarSprite;
        }

        yield return new WaitForSeconds(0.3f);

        // Both bars tween over 0.7 s; the end bar trails by 3 and stops at 0. With 10 boards and 4
        // passed, the counter goes to 40 and the end bar to 37.
        int destCounterValue = getAvatarCounterBarValue(passedQuantity, boardsQuantity);
        int destEndBarValue = destCounterValue - 3;
        if (destEndBarValue < 0) { destEndBarValue = 0; }

        DOTween.To(() => avatarCounterBar.valueCurrent, x => avatarCounterBar.valueCurrent = x, destCounterValue, 0.7f).SetEase(Ease.Linear);
        DOTween.To(() => avatarCounterEndBar.valueCurrent, x => avatarCounterEndBar.valueCurrent = x, destEndBarValue, 0.7f).SetEase(Ease.Linear);

        yield return new WaitForSeconds(0.4f);
        Transform attrTrans = subBrains[newUnlockBoardNumber - 1].getAttributeTransform();
        if (attrTrans != null)
        {
            // The board's attribute icon starts at 0.05 scale and pops to 1 with an OutBack ease
            // once the board shows as passed.
            attrTrans.localScale = new Vector3(0.05f, 0.05f, 1);
        }

        subBrains[newUnlockBoardNumber - 1].setSubLevelState(HeroState.Passed);

        if (attrTrans != null)
        {
            attrTrans.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.OutBack);
        }
        yield return new WaitForSeconds(0.2f);
        // Writes the counter as passed/total, with a TextMeshPro rich-text color tag wrapping the
        // slash; for example 4 and 10 give 4/10 with a colored slash.
        passedText.text = passedQuantity.ToString() + "<#FFAFC8FF>/</color>" + boardsQuantity;

        yield return new WaitForSeconds(0.7f);
        if (heroId > 0 && passedQuantity != boardsQuantity)
        {
            refreshAvatarPanel(heroId, passedQuantity == boardsQuantity);
        }

        if (newUnlockBoardNumber < boardsQuantity)
        {
            subBrains[newUnlockBoardNumber].setSubLevelState(HeroState.Unlocked);

            if (subBrainSelector != null)
            {
                subBrainSelector.SetParent(subBrains[newUnlockBoardNumber].transform);
                subBrainSelector.localPosition = subBrains[newUnlockBoardNumber].getSelectorPos();
                subBrainSelector.gameObject.SetActive(true);

                subBrainSelector.DOLocalRotate(new Vector3(0, 0, 360), 5, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1).SetId("subSelector");
            }

            if (subBrainArrowSelector != null)
            {
                subBrainArrowSelector.SetParent(subBrains[newUnlockBoardNumber].transform);
                subBrainArrowSelector.localPosition = new Vector3(0, -5.7f, 0);
                subBrainArrowSelector.gameObject.SetActive(true);

                subBrainArrowSelector.DOLocalJump(new Vector3(0, -5.6f, 0), 1, 1, 0.7f, false).SetLoops(-1).SetId("subArrowSelector");
            }

            if (subBrains[newUnlockBoardNumber].transform.localScale.x > BASE_SUBBRAIN_SCALE)
            {
                subBrains[newUnlockBoardNumber].transform.localScale = new Vector3(BASE_SUBBRAIN_SCALE, BASE_SUBBRAIN_SCALE, 1);
            }

            yield return new WaitForSeconds(0.1f);

            backFromSubBrainsButton.SetActive(true);

            //Check if we can show RateAndReview 
            if (LevelManager.Instance.showRateUsWindowNow())
            {
                // The flag is cleared before the dialog opens, so the rating prompt appears once
                // per time LevelManager raises it.
                LevelManager.Instance.disableRateUsWindowNow();
                openNativeRateUsWindow();
            }

            yield return new WaitForSeconds(0.3f);

            preventClickPanel.SetActive(false);
        }
        else
        {
            // All boards of the hero are done: revertRenderers is cleared and the hero is recorded
            // as just unlocked, so later panel shows re-enable the avatar animator.
            revertRenderers.Clear();
            justHeroUnlockedEffect = true;

            yield return new WaitForSeconds(0.7f);

            newUnlockBrainId = LevelManager.Instance.getActualHeroId();

            Animator myAnim = avatarPanel.GetComponent<Animator>();
            myAnim.enabled = true;
            myAnim.SetBool("AvatarPanelAnim", true);
            // Waits frame by frame for the avatar animation's first layer to complete one pass,
            // then freezes it by disabling the animator.
            while (myAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) { yield return null; }
            myAnim.enabled = false;

            yield return new WaitForSeconds(0.3f);

            scaleDownFadeOut(avatarImage.gameObject, 0.5f, 0.05f);

            HeroGroup heroGroup = LevelManager.Instance.getHeroGroupById(newUnlockBrainId);
            if (heroGroup != null)
            {
                yield return StartCoroutine(showCoinsAwardSimpleEffect(heroGroup.getSuperAward()));
            }

            refreshCoinsQuantityLabels();

            yield return new WaitForSeconds(0.2f);

            StartCoroutine(showHeroUnlockedEffect());
        }
    }

    /// <summary>
    /// Opens the rating dialog with a store link; OnRatePopUpClose handles the player's choice.
    /// </summary>
    private void openNativeRateUsWindow()
    {
        string _rateUsTitle = "Please rate Dot Brain";
        string url = "market://details?id=com.example.dotbrain";

        AndroidRateUsPopUp pickerPopup = AndroidRateUsPopUp.Create("Rate Us", _rateUsTitle, url);
        pickerPopup.ActionComplete += OnRatePopUpClose;
    }


    private void OnRatePopUpClose(AndroidDialogResult result)
    {
        // RATED and DECLINED both store the permanent flag so the dialog is not offered again,
        // while REMIND stores nothing and leaves it eligible.
        switch (result)
        {
            case AndroidDialogResult.RATED:
                //Mark we forver don't show rate us window
                LevelManager.Instance.setRatedUsOrDeclined();
                break;
            case AndroidDialogResult.REMIND:
                //Just hide the window and do nothing
                break;
            case AndroidDialogResult.DECLINED:
                //Mark we forver don't show rate us window
                LevelManager.Instance.setRatedUsOrDeclined();
                break;
        }
    }

    /// <summary>
    /// Sets both bars at once, with the end bar 3 below the counter. For 0 of 10 boards the counter
    /// is clamped to 3 and the end bar is 0.
    /// </summary>
    private void showAvatarCounterBarValue(int valueToShow, int maxValue)
    {
        int startValue = getAvatarCounterBarValue(valueToShow, maxValue);

        avatarCounterBar.valueCurrent = startValue;
        avatarCounterEndBar.valueCurrent = startValue - 3;
    }

    /// <summary>
    /// Converts a passed count into a bar value out of 100, clamped to 3..98. For example, 3 of 10
    /// gives 30, 10 of 10 gives 100 clamped to 98, and 0 gives 3.
    /// </summary>
    private int getAvatarCounterBarValue(int valueToShow, int maxValue)
    {
        float ratioOneUnit = 100.0f / maxValue;
        int startValue = Mathf.RoundToInt(valueToShow * ratioOneUnit);
        if (startValue > 98) { startValue = 98; }
        if (startValue < 3) { startValue = 3; }

        return startValue;
    }

    /// <summary>
    /// Finishes a chest unlock by switching back to the heroes bar centred on the chest and
    /// restoring faded renderers. It then re-runs refreshBrainHeroes so the selector lands on an
    /// unlocked hero.
    /// </summary>
    private IEnumerator showChestUnlockedEffect()
    {
        preventClickPanel.SetActive(true);

        backFromSubBrainsButton.gameObject.SetActive(false);
        levelsBar.gameObject.SetActive(false);
        levelsBrainsContainer.gameObject.SetActive(false);
        avatarPanel.gameObject.SetActive(false);
        chestPanel.gameObject.SetActive(false);
        logoObject.gameObject.SetActive(true);

        BarManager.Instance.hideBrains();

        revertSubBrains();

        actBarType = BarType.Heroes;
        BarManager.Instance.setActBarType(actBarType);
        BarManager.Instance.centerChest(newUnlockChestId);

        heroesBar.SetActive(true);
        heroesBrainsContainer.SetActive(true);

        DOTween.Kill("subSelector");
        DOTween.Kill("rotSelector");
        DOTween.Kill("arrowSelector");
        DOTween.Kill("subArrowSelector");

        BarManager.Instance.showBrains(true);
        setChooseBrainLabelActivity(true);

        refreshBrainHeroes();

        preventClickPanel.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Finishes a hero unlock: returns to the heroes bar centred on the hero, restores faded
    /// renderers, refreshes hero states and chests, and moves the selector.
    /// </summary>
    private IEnumerator showHeroUnlockedEffect()
    {
        preventClickPanel.SetActive(true);

        backFromSubBrainsButton.gameObject.SetActive(false);
        levelsBar.gameObject.SetActive(false);
        levelsBrainsContainer.gameObject.SetActive(false);
        avatarPanel.gameObject.SetActive(false);
        chestPanel.gameObject.SetActive(false);
        logoObject.gameObject.SetActive(true);

        BarManager.Instance.hideBrains();

        revertSubBrains();

        actBarType = BarType.Heroes;
        BarManager.Instance.setActBarType(actBarType);
        // newUnlockBrainId is passed as the centring index here, while refreshBrainHeroes passes
        // array index plus one.
        BarManager.Instance.centerHero(newUnlockBrainId);

        heroesBar.SetActive(true);
        heroesBrainsContainer.SetActive(true);

        DOTween.Kill("subSelector");
        DOTween.Kill("rotSelector");
        DOTween.Kill("arrowSelector");
        DOTween.Kill("subArrowSelector");

        for (int i = 0; i < brainHeroes.Length; i++)
        {
            BrainHero actBrainHero = brainHeroes[i];
            if (actBrainHero != null)
            {
                HeroState myHeroState = LevelManager.Instance.getStateForHeroGroup(actBrainHero.getId());
                actBrainHero.setHeroState(myHeroState);
            }
        }

        BarManager.Instance.showBrains(true);
        setChooseBrainLabelActivity(true);

        refreshCoinsQuantityLabels();

        if (newUnlockBrainId < brainHeroes.Length)
        {
            // The id is used directly as an array index. With 1-based ids this is the hero after
            // the one just completed, and the check above guards the array bound.
            BrainHero actBrainHero = brainHeroes[newUnlockBrainId];
            if (brainSelector != null)
            {
                brainSelector.SetParent(actBrainHero.transform);
                brainSelector.localPosition = actBrainHero.getSelectorPos();
                brainSelector.gameObject.SetActive(true);

                brainSelector.DOLocalRotate(new Vector3(0, 0, 360), 5, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1).SetId("rotSelector");
            }

            if (brainArrowSelector != null)
            {
                brainArrowSelector.SetParent(actBrainHero.transform);
                brainArrowSelector.localPosition = actBrainHero.getArrowPos();
                brainArrowSelector.gameObject.SetActive(true);

                float startArrowX = brainArrowSelector.localPosition.x;
                float startArrowY = brainArrowSelector.localPosition.y;

                brainArrowSelector.DOLocalJump(new Vector3(startArrowX, startArrowY + 0.1f, 0), 1, 1, 0.7f, false).SetLoops(-1).SetId("arrowSelector");
            }

            if (actBrainHero.getTransform().localScale.x > BASE_HEROES_SCALE)
            {
                actBrainHero.getTransform().localScale = new Vector3(BASE_HEROES_SCALE, BASE_HEROES_SCALE, 1);
            }
        }


        // Chests are refreshed last, after hero states, so a chest made available by this unlock
        // gets its fountain.
        refreshChests();

        preventClickPanel.SetActive(false);

        yield return null;
    }

    //UpdateCoinsBoost
    private IEnumerator showCoinsAwardSimpleEffect(int drawCoins)
    {
        // Coin reward popup used by the unlock sequences. The full amount, doubled when a boost
        // above 1 is active, is credited before any animation, so the stored balance is already
        // right if the coroutine stops early.
        int fullCoinsAward = drawCoins;

        bool showBoost = false;
        int boost = LevelManager.Instance.getActPointsBoost();
        if (boost > 1)
        {
            fullCoinsAward *= 2;
            showBoost = true;
        }

        LevelManager.Instance.changeCoinsQuantity(fullCoinsAward);

        yield return new WaitForSeconds(0.5f);

        largeCoinImage.transform.localScale = new Vector3(0.05f, 0.05f, 1);
        fortuneCoinsAwardPanel.transform.localScale = new Vector3(0.05f, 0.05f, 1);
        // The popup starts at 0.05 scale with empty text; scaleUpFadeIn below grows it.
        fortuneCoinsAwardText.text = String.Empty;

        CanvasGroup fortuneCoinsCanvasGroup = fortuneCoinsCanvas.GetComponent<CanvasGroup>();
        if (fortuneCoinsCanvasGroup != null)
        {
            fortuneCoinsCanvas.SetActive(true);
        }

        fortuneCoinsCanvasGroup.DOFade(1, 0.7f);

        yield return new WaitForSeconds(0.5f);

        scaleUpFadeIn(largeCoinImage, 0.9f);
        scaleUpFadeIn(fortuneCoinsAwardPanel.gameObject, 0.8f);

        yield return new WaitForSeconds(0.3f);

        MusicController.Instance.playDrawCoinsClip();

        Vector3 worldPos = Vector3.zero;
        GameObject effect = Instantiate(coinsEffect, worldPos, Quaternion.identity);

        //Count coins TWEEN
        int tmpCoinsAward = 0;
        // An int tween drives the shown number from 0 to the base award in 0.6 s. The loop
        // rewrites the text each frame until the tween lands exactly on the target.
        DOTween.To(() => tmpCoinsAward, x => tmpCoinsAward = x, drawCoins, 0.6f);
        bool valueSet = false;
        while (!valueSet)
        {
            yield return new WaitForEndOfFrame();

            fortuneCoinsAwardText.text = tmpCoinsAward.ToString();
            if (drawCoins == tmpCoinsAward)
            {
                valueSet = true;
            }
        }

        // With a boost, the popup swells, the boost effect spawns and the shown number doubles to
        // match what was credited; for example, 25 shows first and then 50.
        if (showBoost)
        {
            yield return new WaitForSeconds(0.4f);
            Tween myTween = fortuneCoinsAwardPanel.DOScale(new Vector3(1.3f, 1.3f, 1), 0.6f).SetLoops(1, LoopType.Yoyo).SetEase(Ease.OutBack);

            GameObject boostEffectObj = Instantiate(boostEffect, worldPos, Quaternion.identity);

            yield return new WaitForSeconds(0.3f);
            tmpCoinsAward *= 2;
            fortuneCoinsAwardText.text = tmpCoinsAward.ToString();

            yield return new WaitForSeconds(1.7f);
        }
        else
        {
            yield return new WaitForSeconds(1.3f);
        }

        yield return new WaitForSeconds(0.2f);
        scaleDownFadeOut(largeCoinImage, 0.5f, 0.05f);
        scaleDownFadeOut(fortuneCoinsAwardPanel.gameObject, 0.5f, 0.05f);

        yield return new WaitForSeconds(0.3f);
        fortuneCoinsCanvasGroup.DOFade(0, 0.7f);
        yield return new WaitForSeconds(0.8f);

        if (fortuneCoinsCanvasGroup != null)
        {
            fortuneCoinsCanvas.SetActive(false);
        }

        refreshCoinsQuantityLabels();
    }

    /// <summary>
    /// Coin popup without boost or double-coins handling. It credits nothing itself:
    /// afterShowAdCoroutine and afterShareCoroutine change the coin count before starting it.
    /// </summary>
    private IEnumerator showCoinsAwardEffectFromAd(int coinsQuantity)
    {
        int fullCoinsAward = coinsQuantity;

        yield return new WaitForSeconds(0.5f);

        largeCoinImage.transform.localScale = new Vector3(0.05f, 0.05f, 1);
        fortuneCoinsAwardPanel.transform.localScale = new Vector3(0.05f, 0.05f, 1);
        fortuneCoinsAwardText.text = String.Empty;

        CanvasGroup fortuneCoinsCanvasGroup = fortuneCoinsCanvas.GetComponent<CanvasGroup>();
        if (fortuneCoinsCanvasGroup != null)
        {
            fortuneCoinsCanvas.SetActive(true);
        }

        fortuneCoinsCanvasGroup.DOFade(1, 0.7f);

        yield return new WaitForSeconds(0.5f);

        scaleUpFadeIn(largeCoinImage, 0.9f);
        scaleUpFadeIn(fortuneCoinsAwardPanel.gameObject, 0.8f);

        yield return new WaitForSeconds(0.3f);

        MusicController.Instance.playDrawCoinsClip();

        Vector3 worldPos = Vector3.zero;
        GameObject effect = Instantiate(coinsEffect, worldPos, Quaternion.identity);

        //Count coins TWEEN
        int tmpCoinsAward = 0;
        // Counts the shown number up to the amount over 0.6 s, as in the other popups.
        DOTween.To(() => tmpCoinsAward, x => tmpCoinsAward = x, fullCoinsAward, 0.6f);
        bool valueSet = false;
        while (!valueSet)
        {
            yield return new WaitForEndOfFrame();

            fortuneCoinsAwardText.text = tmpCoinsAward.ToString();
            if (fullCoinsAward == tmpCoinsAward)
            {
                valueSet = true;
            }
        }

        yield return new WaitForSeconds(1.5f);
        // The label refreshes before the popup fades, so the new balance is visible while the
        // popup shrinks.
        refreshCoinsQuantityLabels();

        scaleDownFadeOut(largeCoinImage, 0.5f, 0.05f);
        scaleDownFadeOut(fortuneCoinsAwardPanel.gameObject, 0.5f, 0.05f);

        yield return new WaitForSeconds(0.3f);
        fortuneCoinsCanvasGroup.DOFade(0, 0.7f);
        yield return new WaitForSeconds(0.8f);

        if (fortuneCoinsCanvasGroup != null)
        {
            fortuneCoinsCanvas.SetActive(false);
        }
    }

    public void showCoinsAwardEffect(int drawCoins)
    {
        // Coin popup without the double-coins offer.
        StartCoroutine(showCoinsAwardEffectCoroutine(drawCoins));
    }

    public void showCoinsAwardFromFortuneWheel(int drawCoins)
    {
        // Coin popup that can offer doubling through a rewarded ad; it also closes the fortune
        // wheel when finished.
        StartCoroutine(showCoinsAwardEffectCoroutine(drawCoins, true));
    }

    //UpdateCoinsBoost
    private IEnumerator showCoinsAwardEffectCoroutine(int drawCoins, bool showDoubleAwardButton = false)
    {
        // Fortune wheel coin reward. It credits the award, doubled by an active boost, shrinks the
        // wheel, counts up the popup, optionally offers doubling by ad for three seconds, then
        // closes the wheel and sends an analytics event.
        int fullCoinsAward = drawCoins;

        bool showBoost = false;
        int boost = LevelManager.Instance.getActPointsBoost();
        if (boost > 1)
        {
            fullCoinsAward *= 2;
            showBoost = true;
        }

        LevelManager.Instance.changeCoinsQuantity(fullCoinsAward);

        yield return new WaitForSeconds(0.5f);

        // The wheel shrinks to 0.1 over 0.3 s before the hanging window is hidden, so it does not
        // vanish at full size.
        fortuneWheel.transform.DOScale(new Vector3(0.1f, 0.1f, 1), 0.3f);

        yield return new WaitForSeconds(0.25f);

        BarManager.Instance.hideHangingWindow(false);

        swipeToSpinInfo.SetActive(false);
        fortuneCoinsAwardText.text = String.Empty;

        largeCoinImage.transform.localScale = new Vector3(0.05f, 0.05f, 1);
        fortuneCoinsAwardPanel.transform.localScale = new Vector3(0.05f, 0.05f, 1);

        CanvasGroup fortuneCoinsCanvasGroup = fortuneCoinsCanvas.GetComponent<CanvasGroup>();
        if (fortuneCoinsCanvasGroup != null)
        {
            fortuneCoinsCanvas.SetActive(true);
        }

        fortuneCoinsCanvasGroup.DOFade(1, 0.7f);

        yield return new WaitForSeconds(0.5f);

        scaleUpFadeIn(largeCoinImage, 0.9f);
        scaleUpFadeIn(fortuneCoinsAwardPanel.gameObject, 0.8f);

        MusicController.Instance.playDrawCoinsClip();

        Vector3 worldPos = Vector3.zero;
        GameObject effect = Instantiate(coinsEffect, worldPos, Quaternion.identity);

        //Count coins TWEEN
        int tmpCoinsAward = 0;
        DOTween.To(() => tmpCoinsAward, x => tmpCoinsAward = x, drawCoins, 0.6f);
        bool valueSet = false;
        while (!valueSet)
        {
            yield return new WaitForEndOfFrame();

            fortuneCoinsAwardText.text = tmpCoinsAward.ToString();
            if (drawCoins == tmpCoinsAward)
            {
                valueSet = true;
            }
        }

        // With a boost, the shown number doubles after the swell, so tmpCoinsAward matches the
        // credited amount from here on.
        if (showBoost)
        {
            yield return new WaitForSeconds(0.4f);
            Tween myTween = fortuneCoinsAwardPanel.DOScale(new Vector3(1.3f, 1.3f, 1), 0.6f).SetLoops(1, LoopType.Yoyo).SetEase(Ease.OutBack);

            GameObject boostEffectObj = Instantiate(boostEffect, worldPos, Quaternion.identity);

            MusicController.Instance.playDrawCoinsClip();

            yield return new WaitForSeconds(0.3f);
            tmpCoinsAward *= 2;
            fortuneCoinsAwardText.text = tmpCoinsAward.ToString();

            yield return new WaitForSeconds(1.7f);
        }
        else
        {
            yield return new WaitForSeconds(1.3f);
        }

        // ShowDoubleAward
        if (tmpCoinsAward > 10 && LevelManager.Instance.getTeacherStates().GamePlayTutorialDone)
        {
            //Double for ads
            fortuneDoubleCoinsButton.transform.localScale = new Vector3(0.05f, 0.05f, 1);
            // The doubling offer appears only when the shown award exceeds 10 and the gameplay
            // tutorial is done. For example, 8 coins with a boost show 16 and qualify, while 8
            // without a boost do not.
            fortuneDoubleCoinsButton.SetActive(true);
            scaleUpFadeIn(fortuneDoubleCoinsButton, 0.4f);
            yield return new WaitForSeconds(0.4f);

            clickDoubleCoins = false;
            bool canHideDoubleCoins = false;

            doubleAwardCounterText.text = String.Empty;
            doubleAwardCounterText.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.5f);

            // Counts 3, 2, 1 with each digit shrinking from 1 to 0.6 over a second. A tap on the
            // button sets clickDoubleCoins and ends the countdown early.
            int counterSec = 3;
            while (counterSec > 0 && clickDoubleCoins == false)
            {
                doubleAwardCounterText.transform.localScale = Vector3.one;
                doubleAwardCounterText.text = counterSec.ToString();
                doubleAwardCounterText.transform.DOScale(new Vector3(0.6f, 0.6f, 1), 1);

                yield return new WaitForSeconds(1);

                counterSec--;
            }

            doubleAwardCounterText.gameObject.SetActive(false);

            if (clickDoubleCoins)
            {
                if (AdManager.Instance != null)
                {
                    adType = AdType.DoubleCoinsAd;
                    adResult = AdResult.None;
                    AdManager.Instance.mediateRewardAd();
                }

                // Polls every 0.1 s until afterShowAd, skippedAd or failedAd replaces None.
                while (adResult == AdResult.None)
                {
                    yield return new WaitForSeconds(0.1f);
                }

                if (adResult == AdResult.Success)
                {
                    yield return new WaitForSeconds(0.4f);
                    Tween myTween = fortuneCoinsAwardPanel.DOScale(new Vector3(1.5f, 1.5f, 1), 0.6f).SetLoops(1, LoopType.Yoyo).SetEase(Ease.OutBack);

                    GameObject boostEffectObj = Instantiate(boostEffect, worldPos, Quaternion.identity);

                    MusicController.Instance.playDrawCoinsClip();

                    yield return new WaitForSeconds(0.3f);
                    // The shown number doubles and the same amount is credited again, so the total
                    // received doubles. For example, a 20-coin spin with a boost credits 40 first
                    // and 40 more here, showing 80.
                    int doubleValue = tmpCoinsAward * 2;
                    fortuneCoinsAwardText.text = doubleValue.ToString();

                    LevelManager.Instance.changeCoinsQuantity(tmpCoinsAward);

                    yield return new WaitForSeconds(1.7f);
                }
            }

            scaleDownFadeOut(largeCoinImage, 0.5f, 0.05f);
            scaleDownFadeOut(fortuneCoinsAwardPanel.gameObject, 0.5f, 0.05f);

            yield return new WaitForSeconds(0.3f);
            fortuneCoinsCanvasGroup.DOFade(0, 0.7f);
            yield return new WaitForSeconds(0.5f);
            fortuneDoubleCoinsButton.SetActive(false);
        }
        else
        {
            scaleDownFadeOut(largeCoinImage, 0.5f, 0.05f);
            scaleDownFadeOut(fortuneCoinsAwardPanel.gameObject, 0.5f, 0.05f);

            yield return new WaitForSeconds(0.5f);
            fortuneCoinsCanvasGroup.DOFade(0, 0.7f);
            yield return new WaitForSeconds(0.8f);
        }

        if (fortuneCoinsCanvasGroup != null)
        {
            fortuneCoinsCanvas.SetActive(false);
        }

        refreshCoinsQuantityLabels();
        closeFortuneWheelWindow();
        setChooseBrainLabelActivity(true);

        // The event reads fortune:<base award>, then :x2 with a boost and :ads_double when the
        // button was tapped. For example, fortune:20:x2:ads_double; the last tag reflects the tap,
        // not the ad result.
        StringBuilder sb = new StringBuilder();
        sb.Append("fortune:").Append(drawCoins.ToString());
        if (showBoost)
        {
            sb.Append(":x2");
        }

        if (clickDoubleCoins)
        {
            sb.Append(":ads_double");
        }

        AnalyticsManager.sendDesignEvent(sb.ToString());
    }


    public void doubleCoinsAward()
    {
        // Called by the double-coins button; showCoinsAwardEffectCoroutine reads the flag during
        // its countdown.
        clickDoubleCoins = true;
    }

    public void showSurpriseEffect()
    {
        // Starts the surprise reward sequence from the fortune wheel.
        StartCoroutine(showSurpriseEffectCoroutine());
    }

    private IEnumerator showSurpriseEffectCoroutine()
    {
        // Shrinks the wheel, shows the surprise canvas with a random special brain and the drawn
        // theme's sprite, and plays the SkinSurprise animation. It then waits for the player to
        // choose between applying the skin now and later before closing the wheel.
        yield return new WaitForSeconds(0.2f);

        fortuneWheel.transform.DOScale(new Vector3(0.1f, 0.1f, 1), 0.3f);

        yield return new WaitForSeconds(0.25f);

        BarManager.Instance.hideHangingWindow(false);

        swipeToSpinInfo.SetActive(false);

        CanvasGroup fortuneSurpriseCanvasGroup = fortuneSurpriseCanvas.GetComponent<CanvasGroup>();
        if (fortuneSurpriseCanvasGroup != null)
        {
            fortuneSurpriseCanvas.SetActive(true);
        }

        heroesBar.SetActive(true);
        logoObject.SetActive(false);

        // These objects are looked up by name, and GameObject.Find only returns active objects, so
        // they must be active when the sequence starts.
        GameObject skinPack = GameObject.Find("SkinPack");
        Animator myAnim = skinPack.GetComponent<Animator>();
        myAnim.enabled = false;

        GameObject drawSkinImageObj = GameObject.Find("DrawSkinImage");
        GameObject skinUnlockPanel = GameObject.Find("SkinUnlockPanel");
        GameObject surprisePack = GameObject.Find("SurprisePack");

        GameObject heroImageObj = GameObject.Find("HeroImage");
        if (heroImageObj != null)
        {
            Image heroImage = heroImageObj.GetComponent<Image>();
            if (heroImage != null)
            {
                Sprite myBrain = LevelManager.Instance.getRandomSpecialBrain();
                if (myBrain != null)
                {
                    heroImage.sprite = myBrain;
                }
            }
        }

        if (drawSkinImageObj != null)
        {
            Image drawSkinImage = drawSkinImageObj.GetComponent<Image>();
            if (drawSkinImage != null)
            {
                Theme theme = ThemeManager.Instance.getDrawTheme();
                if (theme != null)
                {
                    GameObject tmpThemePref = theme.getPrefabResource();
                    if (tmpThemePref != null)
                    {
                        SpriteRenderer tmpSpriteRend = tmpThemePref.GetComponent<SpriteRenderer>();
                        if (tmpSpriteRend != null)
                        {
                            drawSkinImage.sprite = tmpSpriteRend.sprite;
                        }
                    }
                }
            }
        }

        if (surprisePack != null)
        {
            RectTransform surprisePackRectTrans = surprisePack.GetComponent<RectTransform>();
            surprisePackRectTrans.localScale = Vector3.one;
        }

        // The three panels are hidden so the SkinSurprise animation can reveal them; the end of
        // the coroutine activates them again, which keeps them findable by name for the next
        // surprise.
        drawSkinImageObj.SetActive(false);
        skinUnlockPanel.SetActive(false);
        surprisePack.SetActive(false);

        fortuneSurpriseCanvasGroup.DOFade(1, 0.7f);

        yield return new WaitForSeconds(1.0f);

        myAnim.enabled = true;
        myAnim.Play("SkinSurprise");

        yield return new WaitForSeconds(1.7f);

        GameObject effect = Instantiate(starsEffect, Vector3.zero, Quaternion.identity);

        MusicController.Instance.playDrawOthersClip();

        yield return new WaitForSeconds(0.5f);

        // The flag is set again here, so an earlier decision cannot end the wait below.
        waitForSkinDecision = true;

        yield return new WaitForSeconds(0.2f);

        yield return new WaitForSeconds(0.5f);

        myAnim.enabled = false;

        // Waits frame by frame until setNowDrawSkin or setLaterDrawSkin clears the flag.
        while (waitForSkinDecision)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);

        fortuneSurpriseCanvasGroup.DOFade(0, 0.7f);
        yield return new WaitForSeconds(0.8f);

        if (fortuneSurpriseCanvasGroup != null)
        {
            fortuneSurpriseCanvas.SetActive(false);
        }

        drawSkinImageObj.SetActive(true);
        skinUnlockPanel.SetActive(true);
        surprisePack.SetActive(true);

        closeFortuneWheelWindow();
        setChooseBrainLabelActivity(true);

    }

    public void setNowDrawSkin()
    {
        // Applies the drawn theme, stores its name as the chosen theme when LevelManager exists,
        // and instantiates its background. The decision wait ends even when no theme was drawn.
        Theme theme = ThemeManager.Instance.getDrawTheme();
        if (theme != null)
        {
            ThemeManager.Instance.setThemeByName(theme.getName());
            if (LevelManager.Instance != null)
            {
                LevelManager.Instance.setChooseThemeName(theme.getName());
            }

            setActualSkin();
        }

        waitForSkinDecision = false;
    }

    public void setLaterDrawSkin()
    {
        // Keeps the current theme and ends the decision wait in showSurpriseEffectCoroutine.
        waitForSkinDecision = false;
    }


    //UpdateCoinsBoost
    public void showCoinsBoostEffect()
    {
        // Starts the coin boost reward sequence from the fortune wheel.
        StartCoroutine(showCoinsBoostEffectCoroutine());
    }

    private IEnumerator showCoinsBoostEffectCoroutine()
    {
        // Shrinks the wheel, pops the boost window, then activates the boost after 2 s in total
        // and refreshes the boost panel, which starts its countdown clock before the wheel closes.
        yield return new WaitForSeconds(0.2f);

        fortuneWheel.transform.DOScale(new Vector3(0.1f, 0.1f, 1), 0.3f);

        yield return new WaitForSeconds(0.25f);

        BarManager.Instance.hideHangingWindow(false);

        swipeToSpinInfo.SetActive(false);

        yield return new WaitForSeconds(0.2f);

        fortuneBoostAwardWindow.transform.localScale = new Vector3(0.05f, 0.05f, 1);
        fortuneBoostAwardWindow.SetActive(true);

        scaleUpFadeIn(fortuneBoostAwardWindow, 0.9f);

        yield return new WaitForSeconds(0.3f);

        GameObject boostEffectObj = Instantiate(boostEffect, Vector3.zero, Quaternion.identity);
        MusicController.Instance.playDrawOthersClip();

        yield return new WaitForSeconds(1.5f);

        LevelManager.Instance.setCoinsBoost();
        refreshCoinsBoostLabels();

        yield return new WaitForSeconds(1);

        scaleDownFadeOut(fortuneBoostAwardWindow, 0.5f, 0.05f);

        yield return new WaitForSeconds(1.5f);

        closeFortuneWheelWindow();
        setChooseBrainLabelActivity(true);
    }

    void Update()
    {
        // Counts frames only up to 60, enough for the 30-frame tap guard in setBrainHero.
        if (framesCounter < 60)
        {
            framesCounter++;
        }

        //Check if we wants back from shop windows
        if (BarManager.Instance != null && BarManager.Instance.anyHangWindowIsOpen())
        {
            // Touches are read from EasyTouch's current gesture. Outside the HangWindow layer, or
            // on nothing, they count as taps outside the open hanging window and trigger backFunc.
            Gesture gesture = EasyTouch.current;
            if (gesture.type == EasyTouch.EvtType.On_TouchDown)
            {
                // While the wheel is open, touch-down is ignored, so a swipe that starts a spin
                // cannot close it. Only a simple tap outside the wheel, handled in the branch
                // below, closes it.
                if (fortuneWheel.activeSelf)
                {
                    return;
                }

                bool hangWindowIsClicked = false;
                if (gesture.pickedObject == null)
                {
                    hangWindowIsClicked = true;
                }
                else
                {
                    string layerName = LayerMask.LayerToName(gesture.pickedObject.layer);
                    if (!layerName.Equals("HangWindow"))
                    {
                        hangWindowIsClicked = true;
                    }
                }

                if (hangWindowIsClicked)
                {
                    if (UIManager.Instance.backFunc != null)
                    {
                        UIManager.Instance.backFunc();
                        return;
                    }
                }
            }
            else if (gesture.type == EasyTouch.EvtType.On_SimpleTap)
            {
                if (fortuneWheel.activeSelf)
                {
                    bool hangWindowIsClicked = false;

                    if (gesture.pickedObject == null)
                    {
                        hangWindowIsClicked = true;
                    }
                    else
                    {
                        string layerName = LayerMask.LayerToName(gesture.pickedObject.layer);
                        if (!layerName.Equals("HangWindow"))
                        {
                            hangWindowIsClicked = true;
                        }
                    }

                    if (hangWindowIsClicked)
                    {
                        if (UIManager.Instance.backFunc != null)
                        {
                            UIManager.Instance.backFunc();
                            return;
                        }
                    }
                }
            }
        }
    }

    public void setBoardNumber(int num)
    {
        // num is a 1-based board number. Locked boards are ignored, and the board scene loads only
        // if LevelManager accepts the board for the current hero or chest.
        SubBrain tmpSubBrain = subBrains[num - 1];
        if (tmpSubBrain == null)
        {
            return;
        }

        if (tmpSubBrain.getState() == HeroState.Locked)
        {
            return;
        }

        MusicController.Instance.switchMainToGameMusic();

        if (LevelManager.Instance.setBoardFromActHeroOrChestGroup(num))
        {
            SceneManager.LoadScene("Board_Physics");
        }
    }

    //FromMainMenu
    public void setChest(int chestId)
    {
        // Only an unlocked chest opens its boards. The how-to window appears the first time a
        // chest is opened and is marked as shown immediately.
        ChestGroup chestGroup = LevelManager.Instance.getChestGroupById(chestId);
        if (chestGroup != null)
        {
            if (chestGroup.getChestState() == HeroState.Unlocked)
            {
                LevelManager.Instance.setActualChest(chestGroup);
                showBoardsForActBrainHero(true);

                //If we didn't show chestInfo yet, then show it
                if (!LevelManager.Instance.getTeacherStates().ChestInfoDone)
                {
                    openChestHowToWindow();
                }
            }
            else
            {
                return;
            }
        }
    }

    //FromMainMenu
    public void setTutorial()
    {
        // Board 1 of the current hero is set before the tutorial scene loads; if LevelManager
        // refuses it, nothing loads.
        if (LevelManager.Instance.setBoardFromActHeroOrChestGroup(1))
        {
            SceneManager.LoadScene("Tutorial");
        }
    }

    //FromMainMenu
    public void setBrainHero(int heroId)
    {
        // Taps during the first 30 frames of the scene are ignored.
        if (framesCounter < 30)
        {
            return;
        }

        HeroGroup heroGroup = LevelManager.Instance.getHeroGroupById(heroId);
        if (heroGroup != null)
        {
            // Only unlocked or passed heroes become the current hero; a locked one ends the call.
            if (heroGroup.getHeroState() == HeroState.Unlocked || heroGroup.getHeroState() == HeroState.Passed)
            {
                LevelManager.Instance.setActualHero(heroGroup);
            }
            else
            {
                return;
            }
        }

        // Hero 1 leads to the tutorial scene instead of its boards bar.
        if (heroId == 1)
        {
            setTutorial();
            return;
        }

        showBoardsForActBrainHero(true);
    }


    //True - Show boards button BackMenu
    //false - Don't shwo boards button BackMenu (when unlock new board is showing event
    private void showBoardsForActBrainHero(bool hideHeroes)
    {
        // Fills and shows the boards bar from the board states of the current hero (mode 1) or
        // chest (mode 2). It sets the counter or keys and centres the board to play next. Any
        // other mode or an empty state list leaves everything unchanged.
        int subHeroMode = LevelManager.Instance.getSubHeroMode();

        List<HeroState> boardStates = new List<HeroState>();
        if (subHeroMode == 1)
        {
            boardStates = LevelManager.Instance.getStatesFromBoardsOfActHeroGroup();
        }
        else if (subHeroMode == 2)
        {
            boardStates = LevelManager.Instance.getStatesFromBoardsOfActChestGroup();
        }

        if (boardStates == null || boardStates.Count == 0)
        {
            return;
        }

        DOTween.Kill("rotSelector");
        DOTween.Kill("subSelector");
        DOTween.Kill("arrowSelector");
        DOTween.Kill("subArrowSelector");

        subBrainSelector.gameObject.SetActive(false);
        subBrainArrowSelector.gameObject.SetActive(false);

        int boardsQuantity = boardStates.Count;
        int passedQuantity = 0;

        // During the completion effect, the finished board (1-based newUnlockBoardNumber) is drawn
        // unlocked and the next one locked, recreating the look before the board was passed for
        // the coroutine to animate. Passed boards are still counted from the stored states.
        if (showBoardUnlockEffect)
        {
            for (int i = 0; i < boardsQuantity; i++)
            {
                HeroState actBoardState = boardStates[i];
                if (actBoardState == HeroState.Passed)
                {
                    passedQuantity++;
                }

                if (i == (newUnlockBoardNumber - 1))
                {
                    subBrains[i].setSubLevelState(HeroState.Unlocked);
                }
                else if (i == newUnlockBoardNumber)
                {
                    subBrains[i].setSubLevelState(HeroState.Locked);
                }
                else
                {
                    subBrains[i].setSubLevelState(actBoardState);
                }
            }
        }
        else
        {
            // Normal path: every board takes its stored state, and the unlocked board gets the
            // rotating selector and bouncing arrow.
            for (int i = 0; i < boardsQuantity; i++)
            {
                HeroState actBoardState = boardStates[i];

                subBrains[i].setSubLevelState(actBoardState);

                if (actBoardState == HeroState.Unlocked)
                {
                    if (subBrainSelector != null)
                    {
                        subBrainSelector.SetParent(subBrains[i].transform);
                        subBrainSelector.localPosition = subBrains[i].getSelectorPos();
                        subBrainSelector.gameObject.SetActive(true);

                        subBrainSelector.DOLocalRotate(new Vector3(0, 0, 360), 5, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1).SetId("subSelector");
                    }

                    if (subBrainArrowSelector != null)
                    {
                        subBrainArrowSelector.SetParent(subBrains[i].transform);
                        subBrainArrowSelector.localPosition = new Vector3(0, -5.7f, 0);
                        subBrainArrowSelector.gameObject.SetActive(true);

                        subBrainArrowSelector.DOLocalJump(new Vector3(0, -5.6f, 0), 1, 1, 0.7f, false).SetLoops(-1).SetId("subArrowSelector");
                    }

                    if (subBrains[i].transform.localScale.x > BASE_SUBBRAIN_SCALE)
                    {
                        subBrains[i].transform.localScale = new Vector3(BASE_SUBBRAIN_SCALE, BASE_SUBBRAIN_SCALE, 1);
                    }
                }
                else if (actBoardState == HeroState.Passed)
                {
                    passedQuantity++;
                }

            }
        }

        // hideHeroes is false during the completion effect, because the scene opened straight on
        // the boards bar.
        if (hideHeroes)
        {
            heroesBar.SetActive(false);
            BarManager.Instance.hideBrains();
            heroesBrainsContainer.SetActive(false);
        }

        levelsBar.SetActive(true);

        showProperSubBrainsQuantity(boardsQuantity);

        levelsBrainsContainer.SetActive(true);

        if (hideHeroes)
        {
            actBarType = BarType.Boards;
            BarManager.Instance.setActBarType(actBarType);
        }

        BarManager.Instance.setSubBrainsQuantity(boardsQuantity);

        // Centres the first board when none are passed, the last when all are, otherwise the one
        // after the passed ones. For example, 4 of 10 passed centres board 5.
        if (passedQuantity == 0)
        {
            BarManager.Instance.centerSubBrain(1);
        }
        else if (passedQuantity == boardsQuantity)
        {
            BarManager.Instance.centerSubBrain(boardsQuantity);
        }
        else
        {
            BarManager.Instance.centerSubBrain(passedQuantity + 1);
        }

        BarManager.Instance.showBrains(true);

        if (showBoardUnlockEffect)
        {
            if (subHeroMode == 1)
            {
                // Stored passed count minus one, so the counter first shows the value before the
                // finished board; for example, 5 stored as passed shows 4.
                beforeUnlockPassedQuantity = passedQuantity - 1;
                passedText.text = beforeUnlockPassedQuantity.ToString() + "<#FFAFC8FF>/</color>" + boardsQuantity;
                showAvatarCounterBarValue(beforeUnlockPassedQuantity, boardsQuantity);

                int actBrainId = LevelManager.Instance.getActualHeroId();
                if (actBrainId > 0)
                {
                    refreshAvatarPanel(actBrainId);
                }
            }
            else if (subHeroMode == 2)
            {
                beforeUnlockPassedQuantity = passedQuantity - 1;

                int actChestId = LevelManager.Instance.getActualChestId();
                if (actChestId > 0)
                {
                    refreshChestPanel(actChestId, beforeUnlockPassedQuantity);
                }
            }
        }
        else
        {
            if (subHeroMode == 1)
            {
                passedText.text = passedQuantity.ToString() + "<#FFAFC8FF>/</color>" + boardsQuantity;
                showAvatarCounterBarValue(passedQuantity, boardsQuantity);

                int actBrainId = LevelManager.Instance.getActualHeroId();
                if (actBrainId > 0)
                {
                    refreshAvatarPanel(actBrainId, passedQuantity == boardsQuantity);
                }
            }
            else if (subHeroMode == 2)
            {
                int actChestId = LevelManager.Instance.getActualChestId();

                refreshChestPanel(actChestId, passedQuantity);
            }
        }

        refreshChooseBrainLabelPosition();
        logoObject.SetActive(false);

        if (subHeroMode == 1)
        {
            avatarPanel.SetActive(true);
            // After an unlock animation has run once, the animator is re-enabled each time the
            // panel is shown again.
            if (justHeroUnlockedEffect)
            {
                Animator myAnim = avatarPanel.GetComponent<Animator>();
                myAnim.enabled = true;
            }
        }
        else if (subHeroMode == 2)
        {
            chestPanel.SetActive(true);
            if (justChestUnlockedEffect)
            {
                Animator myAnim = chestPanel.GetComponent<Animator>();
                myAnim.enabled = true;
            }
        }

        // During the completion effect the back button stays hidden until the coroutine enables
        // it.
        if (showBoardUnlockEffect == false)
        {
            backFromSubBrainsButton.SetActive(true);
        }
    }

    private void refreshChestPanel(int chestId, int passedQuantity)
    {
        // Shows the unlocked chest sprite and fills key slots: the first passedQuantity slots get
        // the key sprite and the rest get its shadow.
        Sprite chestSprite = LevelManager.Instance.getChestUnlocked(chestId);
        if (chestSprite != null)
        {
            chestImage.sprite = chestSprite;
        }

        for (int i = 0; i < keysImages.Length; i++)
        {
            Image tmpImage = keysImages[i];

            if (i < passedQuantity)
            {
                tmpImage.sprite = LevelManager.Instance.getChestKey(chestId);
            }
            else
            {
                tmpImage.sprite = LevelManager.Instance.getChestKeyShadow(chestId);
            }
        }
    }

    private void refreshAvatarPanel(int heroId, bool happy = false)
    {
        // The happy avatar is used when every board is passed, otherwise the sad one, and the
        // attribute sprite is refreshed in both cases.
        Sprite avatarSpr;
        if (happy)
        {
            avatarSpr = LevelManager.Instance.getHeroHappyAvatar(heroId);
        }
        else
        {
            avatarSpr = LevelManager.Instance.getHeroSadAvatar(heroId);
        }

        if (avatarSpr != null)
        {
            avatarImage.sprite = avatarSpr;
        }

        Sprite attrSpr = LevelManager.Instance.getHeroAttribute(heroId, false);
        if (attrSpr != null)
        {
            attributeImage.sprite = attrSpr;
        }
    }

    private void showProperSubBrainsQuantity(int boardsQuantity)
    {
        // Activates the first boardsQuantity sub-brains and deactivates the rest; fadeOutSubBrains
        // relies on this prefix.
        for (int i = 0; i < subBrains.Length; i++)
        {
            if (i < boardsQuantity)
            {
                subBrains[i].gameObject.SetActive(true);
            }
            else
            {
                subBrains[i].gameObject.SetActive(false);
            }
        }
    }

    private void showProperBrainsQuantity(int showingBrainsQuantity)
    {
        // Activates the first N heroes and hides the rest; the first-game layout uses N = 1.
        for (int i = 0; i < brainHeroes.Length; i++)
        {
            if (i < showingBrainsQuantity)
            {
                brainHeroes[i].gameObject.SetActive(true);
            }
            else
            {
                brainHeroes[i].gameObject.SetActive(false);
            }
        }
    }

    private void hideAllChests()
    {
        for (int i = 0; i < chests.Length; i++)
        {
            chests[i].gameObject.SetActive(false);
        }
    }

    private void showChoosenBar()
    {
        // In heroes mode it rebuilds the heroes bar and, when the scene came from the wheel or
        // exactly one spin is stored, opens the wheel after 0.8 s. In boards mode it only hides
        // the heroes bar, because the completion effect builds the boards bar.
        if (actBarType == BarType.Heroes)
        {
            backFromSubBrainsButton.gameObject.SetActive(false);

            levelsBar.gameObject.SetActive(false);
            levelsBrainsContainer.SetActive(false);
            avatarPanel.SetActive(false);
            chestPanel.SetActive(false);
            logoObject.gameObject.SetActive(true);

            heroesBar.SetActive(true);
            heroesBrainsContainer.SetActive(true);

            refreshBrainHeroes();
            refreshChests();

            BarManager.Instance.showBrains(true);

            if( (openMenuType == OpenMenuType.FortuneWheel)
                || (LevelManager.Instance.getFortuneSpins() == 1))
            {
                Invoke("openFortuneWheelWindow", 0.8f);
            }
        }
        else if (actBarType == BarType.Boards)
        {
            heroesBar.SetActive(false);
            heroesBrainsContainer.SetActive(false);
        }
    }

    //FormMenu
    public void switchToMainBar()
    {
        // Leaves the boards bar for the heroes bar: hides boards, avatar and chest panels,
        // restores the logo, and refreshes heroes and chests.
        backFromSubBrainsButton.gameObject.SetActive(false);

        levelsBar.gameObject.SetActive(false);
        levelsBrainsContainer.SetActive(false);
        avatarPanel.SetActive(false);
        chestPanel.SetActive(false);
        logoObject.gameObject.SetActive(true);

        BarManager.Instance.hideBrains();
        actBarType = BarType.Heroes;
        BarManager.Instance.setActBarType(actBarType);

        heroesBar.SetActive(true);
        heroesBrainsContainer.SetActive(true);

        refreshBrainHeroes();
        refreshChests();

        BarManager.Instance.showBrains(true);

        refreshChooseBrainLabelPosition();
    }

    //FromMenu
    public void setAdFromShopType()
    {
        // Marks the next reward ad as the shop's, so afterShowAdCoroutine pays shop coins.
        adType = AdType.ShopAd;
    }

    //FromMenu
    public void openShopWindow()
    {
        // Ignored while the wheel is in use or the shop is already open; other hanging windows are
        // closed first.
        if (fortuneWheelIsActive)
        {
            return;
        }
        if (shopWindow.activeSelf)
        {
            return;
        }

        if (hangWindowMask != null)
        {
            hangWindowMask.enabled = false;
        }

        closeOtherWindows();
        shopWindow.SetActive(true);

        shopController.showWindow();

        MusicController.Instance.playClickClip();

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = closeShopWindow;
        }
    }

    //FromShopMenu
    public void afterBuyCoffee()
    {
        // Closes the shop, waits 0.5 s for it to slide out, then shows the thanks window.
        StartCoroutine(afterBuyCoffeeCoroutine());
    }

    private IEnumerator afterBuyCoffeeCoroutine()
    {
        closeShopWindow();

        yield return new WaitForSeconds(0.5f);

        if (UIManager.Instance != null)
        {
            UIManager.Instance.showThanksForCoffeeWindow();
        }
    }

    //FromShopMenu
    public void afterBuySpins(int spinsQuantity)
    {
        // The spin label refreshes before the shop closes; the wheel opens 0.5 s later.
        refreshSpinsQuantityLabels();
        StartCoroutine(afterBuySpinsCoroutine(spinsQuantity));
    }

    private IEnumerator afterBuySpinsCoroutine(int spinsQuantity)
    {
        closeShopWindow();

        yield return new WaitForSeconds(0.5f);

        openFortuneWheelWindow();
    }

    //FromShopMenu
    public void afterBuyCoins(int coinsQuantity)
    {
        // Closes the shop and plays the coin popup for the bought amount; the popup itself credits
        // nothing.
        StartCoroutine(afterBuyCoinsCoroutine(coinsQuantity));
    }

    private IEnumerator afterBuyCoinsCoroutine(int coinsQuantity)
    {
        closeShopWindow();

        yield return StartCoroutine(showCoinsAwardEffectFromAd(coinsQuantity));
    }

    //IsRewardAdWindowActive
    public void afterShowAd()
    {
        // Reports a finished reward ad. Setting Success unblocks the double-coins wait, and the
        // adType branch pays the shop reward or grants a spin.
        StartCoroutine(afterShowAdCoroutine());
    }

    private IEnumerator afterShowAdCoroutine()
    {
        adResult = AdResult.Success;

        if (adType == AdType.ShopAd)
        {
            // Coins are credited before the popup, which only displays the amount.
            LevelManager.Instance.changeCoinsQuantity(LevelManager.COINS_FROM_AD);

            closeShopWindow();
            yield return StartCoroutine(showCoinsAwardEffectFromAd(LevelManager.COINS_FROM_AD));

            AnalyticsManager.sendDesignEvent("view_ads:mainmenu:50");
        }
        else if (adType == AdType.DontWaitAd)
        {
            spinNowAfterAd();
        }
    }

    //IsRewardAdWindowActive
    public void skippedAd()
    {
        // Unblocks the double-coins wait without doubling.
        adResult = AdResult.Skip;
    }

    //IsRewardAdWindowActive
    public void failedAd()
    {
        // Unblocks the double-coins wait without doubling.
        adResult = AdResult.Fail;
    }


    //FromShopMenu
    public void closeShopWindow()
    {
        // Slides the shop out and shows the brains again if they are hidden and no hanging window
        // is open. If a hanging window is open, it returns before restoring backFunc.
        MusicController.Instance.playClickClip();

        shopController.slideOutWindow();

        if (!BarManager.Instance.anyBrainsShowing())
        {
            if (!BarManager.Instance.anyHangWindowIsOpen())
            {
                BarManager.Instance.showBrains(true);
                if (actBarType == BarType.Boards)
                {
                    backFromSubBrainsButton.SetActive(true);
                }
            }
            else
            {
                return;
            }
        }

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = openExitWindow;
        }
    }

    //FromBelvoRaMenu
    public void openBelvoRaWindow()
    {
        // Same guards and steps as openShopWindow, for the window built by initBelvoRaWindow.
        if (fortuneWheelIsActive)
        {
            return;
        }
        if (belvoRaWindow.activeSelf)
        {
            return;
        }

        if (hangWindowMask != null)
        {
            hangWindowMask.enabled = false;
        }

        closeOtherWindows();
        belvoRaWindow.SetActive(true);
        belvoRaController.showWindow();
        MusicController.Instance.playClickClip();

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = closeBelvoRaWindow;
        }
    }

    //FromBelvoRaMenu
    public void closeBelvoRaWindow()
    {
        // Mirrors closeShopWindow for the window built by initBelvoRaWindow.
        MusicController.Instance.playClickClip();

        belvoRaController.slideOutWindow();

        if (!BarManager.Instance.anyBrainsShowing())
        {
            if (!BarManager.Instance.anyHangWindowIsOpen())
            {
                BarManager.Instance.showBrains(true);
                if (actBarType == BarType.Boards)
                {
                    backFromSubBrainsButton.SetActive(true);
                }
            }
            else
            {
                return;
            }
        }

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = openExitWindow;
        }
    }

    public void refreshCoinsQuantityLabels()
    {
        // Shows the stored coin balance; callers invoke it after each credit.
        int coins = LevelManager.Instance.getCoins();
        if (coinsQuantityLabel != null)
        {
            coinsQuantityLabel.text = coins.ToString();
        }
    }

    public void refreshSpinsQuantityLabels()
    {
        // The spin counter badge is visible only while at least one spin is stored.
        int spins = LevelManager.Instance.getFortuneSpins();
        if (spins == 0)
        {
            spinsCounter.SetActive(false);
        }
        else
        {
            spinsCounter.SetActive(true);
        }

        if (spinsQuantityLabel != null)
        {
            spinsQuantityLabel.text = spins.ToString();
        }
    }

    //UpdateCoinsBoost
    private void hideCoinsBoostPanel()
    {
        // Tween completion callback that deactivates the boost panel once it has slid back.
        coinsBoostPanel.SetActive(false);
    }

    //UpdateCoinsBoost
    public void refreshCoinsBoostLabels()
    {
        // A boost of 1 means no boost: the panel slides back to its base position over 0.5 s and
        // hides, if it is active and at its shown spot (1.01 or below). Any other boost shows the
        // panel, bouncing it to 1.001 if it sits above 1.02, and restarts the countdown coroutine.
        int boost = LevelManager.Instance.getActPointsBoost();
        if (boost == 1)
        {
            if (coinsBoostPanel.activeSelf && boostPanelVertPos < 1.01f)
            {
                Tween myTween = DOTween.To(() => boostPanelVertPos, x => boostPanelVertPos = x, baseBoostPanelPosition, 0.5f);
                myTween.SetEase(Ease.Linear).OnComplete(hideCoinsBoostPanel);
            }
        }
        else
        {
            if (coinsBoostPanel.activeSelf == false)
            {
                coinsBoostPanel.SetActive(true);
                if (boostPanelVertPos > 1.02f)
                {
                    Tween myTween = DOTween.To(() => boostPanelVertPos, x => boostPanelVertPos = x, 1.001f, 1);
                    myTween.SetEase(Ease.OutBounce);
                }
            }

            if (boostClockRoutine != null)
            {
                StopCoroutine(boostClockRoutine);
            }

            boostClockRoutine = StartCoroutine(showBoostReverseClock());
        }
    }

    public void loginPlayGames()
    {
        // Closes options and asks PlayStoreManager to reconnect; without that manager, only the
        // click sound plays.
        MusicController.Instance.playClickClip();

        if (PlayStoreManager.Instance != null)
        {
            closeOptionsWindow();
            PlayStoreManager.Instance.reconnectGooglePlay();
        }
    }

    public void toggleMusicButton()
    {
        MusicController.Instance.playClickClip();
        LevelManager.Instance.toggleMusicState();
        setSettingsButtonsView();
    }

    public void toggleEffectsButton()
    {
        MusicController.Instance.playClickClip();
        LevelManager.Instance.toggleSoundEffectsState();
        setSettingsButtonsView();
    }

    public void toggleDaltoButton()
    {
        MusicController.Instance.playClickClip();
        LevelManager.Instance.toggleDaltoState();
        setSettingsButtonsView();
    }

    /// <summary>
    /// Full alpha marks an option as on. Off drops alpha to 70 for music and effects and to 140 for
    /// the dalto button.
    /// </summary>
    private void setSettingsButtonsView()
    {
        if (LevelManager.Instance.musicOn())
        {
            musicButtonImage.color = new Color32(255, 255, 255, 255);
        }
        else
        {
            musicButtonImage.color = new Color32(255, 255, 255, 70);
        }

        if (LevelManager.Instance.soundEffectsOn())
        {
            effectsButtonImage.color = new Color32(255, 255, 255, 255);
        }
        else
        {
            effectsButtonImage.color = new Color32(255, 255, 255, 70);
        }

        if (LevelManager.Instance.daltoOn())
        {
            daltonButtonImage.color = new Color32(255, 255, 255, 255);
        }
        else
        {
            daltonButtonImage.color = new Color32(255, 255, 255, 140);
        }
    }

    private bool checkInternetConnection()
    {
        // Any reachability other than NotReachable counts as online; offline shows UIManager's
        // alert and returns false.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            return true;
        }
        else
        {
            UIManager.Instance.showOfflineAlert();
            return false;
        }
    }

    //FromMenu
    private void approveSocialAction()
    {
        // Runs after a delay from the share methods and pays 50 coins only if at least
        // boundShareTime seconds of real time passed since the share started. The Invoke delay is
        // 1 or 3 s of game time, so the check passes only when real time ran ahead of game time by
        // the rest of that bound.
        float now = Time.realtimeSinceStartup;
        if (now - startShareTime < boundShareTime)
        {
            return;
        }

        setShareType();
        LevelManager.Instance.saveSocialShares();

        MusicController.Instance.playUnlockBrainClip();

        StartCoroutine(afterShareCoroutine());
    }

    private IEnumerator afterShareCoroutine()
    {
        // Credits 50 coins first; the popup only displays them.
        LevelManager.Instance.changeCoinsQuantity(50);

        yield return StartCoroutine(showCoinsAwardEffectFromAd(50));
    }

    private void setShareType()
    {
        // Maps shareType to a persisted share flag: 1 Facebook like, 2 Facebook share, 3 Twitter,
        // 4 Google, 5 Instagram, 6 rate us. Other values record nothing.
        switch (shareType)
        {
            case 1: LevelManager.Instance.getSocialShares().FacebookLike = true; break;
            case 2: LevelManager.Instance.getSocialShares().FacebookShare = true; break;
            case 3: LevelManager.Instance.getSocialShares().TwitterShare = true; break;
            case 4: LevelManager.Instance.getSocialShares().GoogleShare = true; break;
            case 5: LevelManager.Instance.getSocialShares().InstagramShare = true; break;
            case 6: LevelManager.Instance.getSocialShares().RateUs = true; break;
        }
    }

    //FromMenu
    public void showDontWaitAd()
    {
        // Requests a rewarded ad; afterShowAdCoroutine grants a spin through spinNowAfterAd when
        // it succeeds.
        if (AdManager.Instance != null)
        {
            adType = AdType.DontWaitAd;
            AdManager.Instance.mediateRewardAd();
        }
    }

    public void spinNowAfterAd()
    {
        // Stops the countdown so it cannot grant a second spin. It then grants one, flags it as
        // coming from an ad, sends the clock value shown at that moment and opens the wheel.
        if (lastClockRoutine != null)
        {
            StopCoroutine(lastClockRoutine);
        }

        LevelManager.Instance.spinAfterAd = true;
        LevelManager.Instance.changeSpinsQuantity(1);
        refreshSpinsQuantityLabels();

        AnalyticsManager.sendDesignEvent("dontWait:" + actClockValue);
        openFortuneWheelWindow();
    }

    //FromMenu
    public void runFortuneWheel()
    {
        // With no spins the locked window with the countdown opens; otherwise the wheel does.
        int spins = LevelManager.Instance.getFortuneSpins();
        if (spins == 0)
        {
            openLockedWheelWindow();
        }
        else
        {
            openFortuneWheelWindow();
        }
    }

    public void openFortuneWheelWindow()
    {
        // Skips if the wheel is already BarManager's open hanging window or already active.
        if (BarManager.Instance.isActualOpen(fortuneWheel))
        {
            return;
        }
        if (fortuneWheel.activeSelf == true)
        {
            return;
        }

        MusicController.Instance.playClickClip();

        //Hide brains
        closeOtherWindows();

        if (hangWindowMask != null)
        {
            hangWindowMask.enabled = false;
        }

        //Minimalizes logo or subboards context menu
        BarManager.Instance.hideBrains();

        // On the boards bar, the avatar or chest panel slides to base plus the ratio minimise
        // offset minus 10 and shrinks to 0.7. For example, on 16:9 the avatar panel moves up 90.
        if (actBarType == BarType.Boards)
        {
            levelsBar.SetActive(false);

            backFromSubBrainsButton.SetActive(false);

            Sequence mySequence = DOTween.Sequence();

            int subHeroMode = LevelManager.Instance.getSubHeroMode();
            if (subHeroMode == 1)
            {
                float endAvatatPanelPos = avatarPanelBasePos + getAvatatPanelRatioMinimizePos() - 10;
                Tween avatarPanelVertMoveTween = DOTween.To(() => avatarPanelVertPos, x => avatarPanelVertPos = x, endAvatatPanelPos, 0.2f);
                avatarPanelVertMoveTween.SetEase(Ease.Linear);
                mySequence.Append(avatarPanelVertMoveTween);
                mySequence.Join(avatarPanelRectTrans.DOScale(0.7f, 0.2f).SetEase(Ease.Linear));
            }
            else if (subHeroMode == 2)
            {
                float endChestPanelPos = chestPanelBasePos + getChestPanelRatioMinimizePos() - 10;
                Tween chestPanelVertMoveTween = DOTween.To(() => chestPanelVertPos, x => chestPanelVertPos = x, endChestPanelPos, 0.2f);
                chestPanelVertMoveTween.SetEase(Ease.Linear);
                mySequence.Append(chestPanelVertMoveTween);
                mySequence.Join(chestPanelRectTrans.DOScale(0.7f, 0.2f).SetEase(Ease.Linear));
            }
        }
        else
        {
            heroesBar.SetActive(false);

            Sequence logoObjectMoveSequence = DOTween.Sequence();
            // On the heroes bar, the logo rises 0.6 units and shrinks to SMALL_LOGO_SCALE over 0.2
            // s.
            float logoEndPos = logoBasePos + 0.6f;
            Tween logoObjectMoveTween = logoObject.transform.DOMoveY(logoEndPos, 0.2f).SetEase(Ease.Linear);
            logoObjectMoveSequence.Append(logoObjectMoveTween);
            logoObjectMoveSequence.Join(logoObject.transform.DOScale(SMALL_LOGO_SCALE, 0.2f).SetEase(Ease.Linear));
        }

        // The wheel starts small at minimizeFortunePos and then moves to the origin while growing,
        // so it appears to fly in from the wheel icon area.
        fortuneWheel.transform.position = minimizeFortunePos;
        fortuneWheel.transform.localScale = new Vector3(MINIMIZE_FORTUNE_SCALE, MINIMIZE_FORTUNE_SCALE, 1);

        mainOptionPanel.SetActive(false);
        BarManager.Instance.showHangingWindow(fortuneWheel);
        coinsPanelRectTrans.gameObject.SetActive(false);


        Sequence wheelSequence = DOTween.Sequence();

        float mulScaleForRatio = 1.485f;
        if (LevelManager.Instance.getRatioType() == RatioType.Ratio_16_9)
        {
            mulScaleForRatio = BASE_FORTUNE_SCALE;
        }

        float timeShowWheel = 0.3f;

        Tween wheelMoveTween = fortuneWheel.transform.DOMove(new Vector3(0, 0, 0), timeShowWheel).SetEase(Ease.Linear);
        Tween wheelScaleTween = fortuneWheel.transform.DOScale(new Vector3(mulScaleForRatio, mulScaleForRatio, 1), timeShowWheel).SetEase(Ease.InExpo);
        // The tip appears only after the 0.3 s move and scale finish.
        wheelSequence.Append(wheelMoveTween).Join(wheelScaleTween).OnComplete(showFortuneWheelTip);

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = closeFortuneWheelWindow;
        }
    }

    private void showFortuneWheelTip()
    {
        // Skips the tip if the wheel was closed or replaced while it was flying in.
        if (!BarManager.Instance.isActualOpen(fortuneWheel))
        {
            return;
        }

        swipeToSpinInfo.SetActive(true);
        // The finger swipe hint shows until the first swipe sets FortuneSwipeDone.
        if (!LevelManager.Instance.getTeacherStates().FortuneSwipeDone)
        {
            myFinger.setFingerDir(FingerDir.Up);
            myFinger.setPosition(new Vector2(0.75f, 0.6f));
            myFinger.gameObject.SetActive(true);
            myFinger.setSwipeMove(FingerMove.Up_Down, 0.25f);
        }
    }

    private void setBulbsEffectPath()
    {
    }

    public void hideFingerEffect()
    {
        // Stops the finger swipe loop and hides the finger.
        myFinger.stopSwipeMove();
        myFinger.gameObject.SetActive(false);
    }

    public void setFortuneWheelActive()
    {
        // Marks the wheel as in use, ends the first-swipe hint for good, and sets backFunc to
        // openExitWindow. That method returns early while the flag is set, so back does nothing
        // until the wheel is closed.
        fortuneWheelIsActive = true;


        if (!LevelManager.Instance.getTeacherStates().FortuneSwipeDone)
        {
            myFinger.stopSwipeMove();
            myFinger.gameObject.SetActive(false);
            LevelManager.Instance.getTeacherStates().FortuneSwipeDone = true;
            LevelManager.Instance.saveTeacherStates();
        }

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = openExitWindow;
        }
    }

    public void closeFortuneWheelWindow()
    {
        // Hides the wheel, clears the in-use flag, restores the coins and option panels and
        // backFunc, and puts back the bar layout that openFortuneWheelWindow changed.
        BarManager.Instance.hideHangingWindow(true);

        fortuneWheelIsActive = false;

        swipeToSpinInfo.SetActive(false);

        if (!LevelManager.Instance.getTeacherStates().FortuneSwipeDone)
        {
            myFinger.stopSwipeMove();
            myFinger.gameObject.SetActive(false);
        }

        coinsPanelRectTrans.gameObject.SetActive(true);
        mainOptionPanel.SetActive(true);

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = openExitWindow;
        }

        if (actBarType == BarType.Boards)
        {
            int subHeroMode = LevelManager.Instance.getSubHeroMode();
            if (subHeroMode == 1)
            {
                avatarPanel.SetActive(true);
            }
            else if (subHeroMode == 2)
            {
                chestPanel.SetActive(true);
            }

            levelsBar.SetActive(true);

            backFromSubBrainsButton.SetActive(true);

            Vector3 pos = levelsBar.transform.position;
            pos.y = levelsBarHorizPos;
            levelsBar.transform.position = pos;

            if (subHeroMode == 1)
            {
                // The panel is restored only if it sits more than one unit above its base, which
                // is the case after it was minimised.
                if (avatarPanelVertPos - 1 > avatarPanelBasePos)
                {
                    Sequence mySequence = DOTween.Sequence();

                    //Panel move UP
                    float endAvatatPanelPos = avatarPanelBasePos;
                    Tween avatarPanelVertMoveTween = DOTween.To(() => avatarPanelVertPos, x => avatarPanelVertPos = x, endAvatatPanelPos, 0.2f);
                    avatarPanelVertMoveTween.SetEase(Ease.Linear);
                    mySequence.Append(avatarPanelVertMoveTween);
                    mySequence.Join(avatarPanelRectTrans.DOScale(1, 0.2f).SetEase(Ease.Linear));
                }
            }
            else if (subHeroMode == 2)
            {
                if (chestPanelVertPos - 1 > chestPanelBasePos)
                {
                    Sequence mySequence = DOTween.Sequence();

                    //Panel move UP
                    float endChestPanelPos = chestPanelBasePos;
                    Tween chestPanelVertMoveTween = DOTween.To(() => chestPanelVertPos, x => chestPanelVertPos = x, endChestPanelPos, 0.2f);
                    chestPanelVertMoveTween.SetEase(Ease.Linear);
                    mySequence.Append(chestPanelVertMoveTween);
                    mySequence.Join(chestPanelRectTrans.DOScale(1, 0.2f).SetEase(Ease.Linear));
                }
            }
        }
        else
        {
            heroesBar.SetActive(true);
            logoObject.SetActive(true);

            Sequence logoObjectMoveSequence = DOTween.Sequence();
            Tween logoObjectMoveTween = logoObject.transform.DOMoveY(logoBasePos, 0.2f).SetEase(Ease.Linear);
            logoObjectMoveSequence.Append(logoObjectMoveTween);
            logoObjectMoveSequence.Join(logoObject.transform.DOScale(BASE_LOGO_SCALE, 0.2f).SetEase(Ease.Linear));
        }

        BarManager.Instance.showBrains(true);
    }

    public void closeOtherWindows()
    {
        // Shared preparation for window openers: stops the spin countdown, hides the current
        // hanging window and clears the wheel's in-use flag.
        if (lastClockRoutine != null)
        {
            StopCoroutine(lastClockRoutine);
        }

        BarManager.Instance.hideHangingWindow(true);
        swipeToSpinInfo.SetActive(false);

        fortuneWheelIsActive = false;
    }

    private void openLockedWheelWindow()
    {
        // Opens the window that counts down to the next free spin, at Y 8, with the mask on the
        // heroes bar row; on the boards bar the levels bar is moved to that row as well.
        if (fortuneWheelIsActive)
        {
            return;
        }

        if (BarManager.Instance.isActualOpen(lockedWheelWindow))
        {
            return;
        }

        MusicController.Instance.playClickClip();

        //Hide brains
        closeOtherWindows();

        BarManager.Instance.hideBrains();

        if (hangWindowMask != null)
        {
            hangWindowMask.enabled = true;
        }

        float windowYPos = 8;
        float maskHorizPos = heroesBarHorizPos;
        Vector3 windowPos = lockedWheelWindow.transform.position;

        if (actBarType == BarType.Boards)
        {
            backFromSubBrainsButton.SetActive(false);

            Vector3 pos = levelsBar.transform.position;
            pos.y = heroesBarHorizPos;
            levelsBar.transform.position = pos;

            Sequence mySequence = DOTween.Sequence();

            int subHeroMode = LevelManager.Instance.getSubHeroMode();
            if (subHeroMode == 1)
            {
                // Here the panel moves by the full ratio minimise offset, without the -10 used
                // when the wheel opens.
                float endAvatatPanelPos = avatarPanelBasePos + getAvatatPanelRatioMinimizePos();
                Tween avatarPanelVertMoveTween = DOTween.To(() => avatarPanelVertPos, x => avatarPanelVertPos = x, endAvatatPanelPos, 0.2f);
                avatarPanelVertMoveTween.SetEase(Ease.Linear);
                mySequence.Append(avatarPanelVertMoveTween);
                mySequence.Join(avatarPanelRectTrans.DOScale(0.7f, 0.2f).SetEase(Ease.Linear));
            }
            else if (subHeroMode == 2)
            {
                float endChestPanelPos = chestPanelBasePos + getChestPanelRatioMinimizePos();
                Tween chestPanelVertMoveTween = DOTween.To(() => chestPanelVertPos, x => chestPanelVertPos = x, endChestPanelPos, 0.2f);
                chestPanelVertMoveTween.SetEase(Ease.Linear);
                mySequence.Append(chestPanelVertMoveTween);
                mySequence.Join(chestPanelRectTrans.DOScale(0.7f, 0.2f).SetEase(Ease.Linear));
            }
        }
        else
        {
            maskHorizPos = heroesBarHorizPos;
        }

        windowPos.y = windowYPos;
        if (hangWindowMask != null)
        {
            if (maskHorizPos != hangWindowMask.transform.position.y)
            {
                Vector3 pos = hangWindowMask.transform.position;
                pos.y = maskHorizPos;
                hangWindowMask.transform.position = pos;
            }
        }

        lockedWheelWindow.transform.position = windowPos;

        BarManager.Instance.showHangingWindow(lockedWheelWindow, windowYPos, maskHorizPos);

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = closeLockedWheelWindow;
        }

        // The countdown handle is kept so closing the window or opening another one can stop it.
        lastClockRoutine = StartCoroutine(showReverseClock());
    }

    //UpdateCoinsBoost
    private IEnumerator showBoostReverseClock()
    {
        // Counts down to the stored boost end using UnbiasedTime and refreshes the label every 0.4
        // s. Under an hour it shows mm:ss, for example 04:07; otherwise hh:mm:ss, such as
        // 01:05:03.
        WaitForSeconds delay = new WaitForSeconds(0.4f);
        String unbiasedFormatted = String.Empty;

        DateTime endBoostTime = LevelManager.Instance.getEndBoostTime();

        if (coinsBoostClockLabel != null)
        {
            TimeSpan unbiasedRemaining = endBoostTime - UnbiasedTime.Instance.Now();

            while (unbiasedRemaining.TotalSeconds > 0)
            {
                if (unbiasedRemaining.Hours == 0)
                {
                    unbiasedFormatted = String.Format("{0:D2}:{1:D2}", unbiasedRemaining.Minutes, unbiasedRemaining.Seconds);
                }
                else
                {
                    unbiasedFormatted = String.Format("{0:D2}:{1:D2}:{2:D2}", unbiasedRemaining.Hours, unbiasedRemaining.Minutes, unbiasedRemaining.Seconds);
                }

                coinsBoostClockLabel.text = unbiasedFormatted;
                yield return delay;

                unbiasedRemaining = endBoostTime - UnbiasedTime.Instance.Now();
            }
        }

        // When the time runs out, the boost is turned off and refreshCoinsBoostLabels, now seeing
        // a boost of 1, slides the panel away.
        LevelManager.Instance.turnOffBoostPoints();
        refreshCoinsBoostLabels();

        yield return null;
    }


    /// <summary>
    /// Counts down to the next free spin, splitting the time into six digits for reverseClock and
    /// pushing them only when hours, minutes or seconds change, checked every 0.1 s. For example,
    /// 0:12:07 gives 0,0,1,2,0,7. At zero it grants a spin and opens the wheel.
    /// </summary>
    private IEnumerator showReverseClock()
    {
        WaitForSeconds oneTenSecond = new WaitForSeconds(0.1f);

        String unbiasedFormatted = String.Empty;
        DateTime nextSpinTime = LevelManager.Instance.getNextSpinTime();

        int[] clockValues = new int[6];
        if (reverseClock != null)
        {
            TimeSpan unbiasedRemaining = nextSpinTime - UnbiasedTime.Instance.Now();

            int prevHours = -1;
            int prevMins = -1;
            int prevSecs = -1;

            while (unbiasedRemaining.TotalSeconds > 0)
            {
                bool anyChange = false;
                if (prevHours != unbiasedRemaining.Hours)
                {
                    anyChange = true;
                    prevHours = unbiasedRemaining.Hours;
                    if (unbiasedRemaining.Hours <= 9)
                    {
                        clockValues[0] = 0;
                        clockValues[1] = unbiasedRemaining.Hours;
                    }
                }

                if (prevMins != unbiasedRemaining.Minutes)
                {
                    anyChange = true;
                    prevMins = unbiasedRemaining.Minutes;
                    if (unbiasedRemaining.Minutes <= 9)
                    {
                        clockValues[2] = 0;
                        clockValues[3] = unbiasedRemaining.Minutes;
                    }
                    else
                    {
                        // Tens and ones digits; 47 minutes gives 4 and 7.
                        clockValues[2] = unbiasedRemaining.Minutes / 10;
                        clockValues[3] = unbiasedRemaining.Minutes - (clockValues[2] * 10);

                    }
                }

                if (prevSecs != unbiasedRemaining.Seconds)
                {
                    anyChange = true;
                    prevSecs = unbiasedRemaining.Seconds;
                    if (unbiasedRemaining.Seconds <= 9)
                    {
                        clockValues[4] = 0;
                        clockValues[5] = unbiasedRemaining.Seconds;
                    }
                    else
                    {
                        clockValues[4] = unbiasedRemaining.Seconds / 10;
                        clockValues[5] = unbiasedRemaining.Seconds - (clockValues[4] * 10);
                    }
                }

                if (anyChange)
                {
                    reverseClock.setClock(clockValues);
                    actClockValue = (clockValues[0] + clockValues[1]).ToString() + ":" + clockValues[2] + clockValues[3].ToString();
                }

                yield return oneTenSecond;

                unbiasedRemaining = nextSpinTime - UnbiasedTime.Instance.Now();
            }
        }

        // Reached when the countdown ends, or at once if the time had already passed.
        LevelManager.Instance.changeSpinsQuantity(1);
        refreshSpinsQuantityLabels();
        openFortuneWheelWindow();
        yield return null;
    }

    private IEnumerator wheelButtonRotate()
    {
        // Every 9.5 s, after a 1 s start delay, spins the wheel icon 850 to 1160 degrees clockwise
        // over 3.5 s with an OutCubic ease, but only while the wheel window is closed.
        WaitForSeconds delay = new WaitForSeconds(9.5f);
        yield return new WaitForSeconds(1.0f);
        while (true)
        {
            if (!fortuneWheel.activeSelf)
            {
                float randomRot = UnityEngine.Random.Range(850f, 1160f);
                wheelRotateIcon.DOLocalRotate(new Vector3(0, 0, -randomRot), 3.5f, RotateMode.LocalAxisAdd).SetEase(Ease.OutCubic);
            }

            yield return delay;
        }
    }

    private IEnumerator checkSpinIsAvailable()
    {
        // Every 3 s, if no spins are stored and the next spin time has passed, grants one spin and
        // updates the badge, whether or not the locked window is open.
        WaitForSeconds delay = new WaitForSeconds(3);

        while (true)
        {
            int spins = LevelManager.Instance.getFortuneSpins();
            if (spins == 0)
            {
                DateTime unbiasedNextSpinTime = LevelManager.Instance.getNextSpinTime();
                TimeSpan unbiasedRemaining = unbiasedNextSpinTime - UnbiasedTime.Instance.Now();
                if (unbiasedRemaining.TotalSeconds <= 0)
                {
                    LevelManager.Instance.changeSpinsQuantity(1);
                    refreshSpinsQuantityLabels();
                }
            }

            yield return delay;
        }
    }

    private void closeLockedWheelWindow()
    {
        // Stops the countdown, hides the window, restores the boards layout with the panels moved
        // back to their bases, resets backFunc and the mask, and shows the brains.
        if (lastClockRoutine != null)
        {
            StopCoroutine(lastClockRoutine);
        }

        BarManager.Instance.hideHangingWindow(true);

        if (actBarType == BarType.Boards)
        {
            int subHeroMode = LevelManager.Instance.getSubHeroMode();
            if (subHeroMode == 1)
            {
                avatarPanel.SetActive(true);
            }
            else if (subHeroMode == 2)
            {
                chestPanel.SetActive(true);
            }

            levelsBar.SetActive(true);
            backFromSubBrainsButton.SetActive(true);

            Vector3 pos = levelsBar.transform.position;
            pos.y = levelsBarHorizPos;
            levelsBar.transform.position = pos;

            if (subHeroMode == 1)
            {
                Sequence mySequence = DOTween.Sequence();

                //Panel move UP
                float endAvatatPanelPos = avatarPanelBasePos;
                Tween avatarPanelVertMoveTween = DOTween.To(() => avatarPanelVertPos, x => avatarPanelVertPos = x, endAvatatPanelPos, 0.2f);
                avatarPanelVertMoveTween.SetEase(Ease.Linear);
                mySequence.Append(avatarPanelVertMoveTween);
                mySequence.Join(avatarPanelRectTrans.DOScale(1, 0.2f).SetEase(Ease.Linear));
            }
            else if (subHeroMode == 2)
            {
                Sequence mySequence = DOTween.Sequence();

                //Panel move UP
                float endChestPanelPos = chestPanelBasePos;
                Tween chestPanelVertMoveTween = DOTween.To(() => chestPanelVertPos, x => chestPanelVertPos = x, endChestPanelPos, 0.2f);
                chestPanelVertMoveTween.SetEase(Ease.Linear);
                mySequence.Append(chestPanelVertMoveTween);
                mySequence.Join(chestPanelRectTrans.DOScale(1, 0.2f).SetEase(Ease.Linear));
            }
        }

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = openExitWindow;
        }

        if (hangWindowMask != null)
        {
            hangWindowMask.enabled = false;
        }

        BarManager.Instance.showBrains(true);
    }

    public void openOptionsWindow()
    {
        // Skips while the wheel is in use or options are already open; the play-games button shows
        // only when not connected.
        if (fortuneWheelIsActive)
        {
            return;
        }

        if (BarManager.Instance.isActualOpen(optionsWindow))
        {
            return;
        }

        MusicController.Instance.playClickClip();

        //Hide brains
        closeOtherWindows();

        BarManager.Instance.hideBrains();

        if (PlayStoreManager.Instance != null)
        {
            bool playGamesConnected = PlayStoreManager.Instance.isConnected();
            if (playGamesConnected)
            {
                // When connected, the play-games button is hidden and the dalto button moves to x
                // -1.86 to close the gap; otherwise it sits at -3.28.
                playGamesButton.SetActive(false);
                Vector3 playGamesButtonPos = daltonButtonImage.gameObject.transform.localPosition;
                playGamesButtonPos.x = -1.86f;
                daltonButtonImage.gameObject.transform.localPosition = playGamesButtonPos;
            }
            else
            {
                playGamesButton.SetActive(true);
                Vector3 playGamesButtonPos = daltonButtonImage.gameObject.transform.localPosition;
                playGamesButtonPos.x = -3.28f;
                daltonButtonImage.gameObject.transform.localPosition = playGamesButtonPos;
            }
        }

        if (hangWindowMask != null)
        {
            hangWindowMask.enabled = true;
        }

        // The window hangs at Y 6 with the mask at the current bar's row; on the boards bar a
        // minimised panel is moved back first.
        float windowYPos = 6;
        float maskHorizPos = 2.8f;

        Vector3 actWindowPos = optionsWindow.transform.position;

        if (actBarType == BarType.Boards)
        {
            backFromSubBrainsButton.SetActive(false);
            maskHorizPos = levelsBarHorizPos;

            Vector3 pos = levelsBar.transform.position;
            pos.y = levelsBarHorizPos;
            levelsBar.transform.position = pos;

            int subHeroMode = LevelManager.Instance.getSubHeroMode();
            if (subHeroMode == 1)
            {
                if (avatarPanelVertPos - 1 > avatarPanelBasePos)
                {
                    Sequence mySequence = DOTween.Sequence();

                    //Panel move UP
                    float endAvatatPanelPos = avatarPanelBasePos;
                    Tween avatarPanelVertMoveTween = DOTween.To(() => avatarPanelVertPos, x => avatarPanelVertPos = x, endAvatatPanelPos, 0.2f);
                    avatarPanelVertMoveTween.SetEase(Ease.Linear);
                    mySequence.Append(avatarPanelVertMoveTween);
                    mySequence.Join(avatarPanelRectTrans.DOScale(1, 0.2f).SetEase(Ease.Linear));
                }
            }
            else if (subHeroMode == 2)
            {
                if (chestPanelVertPos - 1 > chestPanelBasePos)
                {
                    Sequence mySequence = DOTween.Sequence();

                    //Panel move UP
                    float endChestPanelPos = chestPanelBasePos;
                    Tween chestPanelVertMoveTween = DOTween.To(() => chestPanelVertPos, x => chestPanelVertPos = x, endChestPanelPos, 0.2f);
                    chestPanelVertMoveTween.SetEase(Ease.Linear);
                    mySequence.Append(chestPanelVertMoveTween);
                    mySequence.Join(chestPanelRectTrans.DOScale(1, 0.2f).SetEase(Ease.Linear));
                }
            }
        }
        else
        {
            maskHorizPos = heroesBarHorizPos;
        }

        if (hangWindowMask != null)
        {
            if (maskHorizPos != hangWindowMask.transform.position.y)
            {
                Vector3 pos = hangWindowMask.transform.position;
                pos.y = maskHorizPos;
                hangWindowMask.transform.position = pos;
            }
        }

        actWindowPos.y = windowYPos;
        optionsWindow.transform.position = actWindowPos;

        BarManager.Instance.showHangingWindow(optionsWindow, windowYPos, maskHorizPos);

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = closeOptionsWindow;
        }
    }

    public void closeOptionsWindow()
    {
        // Hides options and restores backFunc, mask and brains, plus the boards back button when
        // that bar is current.
        BarManager.Instance.hideHangingWindow(true);

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = openExitWindow;
        }

        if (hangWindowMask != null)
        {
            hangWindowMask.enabled = false;
        }

        if (actBarType == BarType.Boards)
        {
            backFromSubBrainsButton.SetActive(true);
        }

        BarManager.Instance.showBrains(true);
    }

    public void openLeaderBoardWindow()
    {
        if (fortuneWheelIsActive)
        {
            return;
        }
    }

    public void openAchievementsWindow()
    {
        // Ignored while the wheel is in use; otherwise loads the achievements scene.
        if (fortuneWheelIsActive)
        {
            return;
        }

        MusicController.Instance.playClickClip();

        SceneManager.LoadScene("Achievs");

    }

    public void openThemesWindow()
    {
        // Ignored while the wheel is in use; otherwise loads the themes scene.
        if (fortuneWheelIsActive)
        {
            return;
        }

        MusicController.Instance.playClickClip();

        SceneManager.LoadScene("Themes");
    }

    public void openTutorialWindow()
    {
        // Makes hero 1 current and loads the tutorial through setTutorial.
        if (fortuneWheelIsActive)
        {
            return;
        }

        MusicController.Instance.playClickClip();

        LevelManager.Instance.setActualHero(LevelManager.Instance.getHeroGroupById(1));
        setTutorial();
    }

    public void restorePurchases()
    {
        // Shows the wait message and starts a restore only when IAPManager exists.
        MusicController.Instance.playClickClip();

        if (IAPManager.Instance != null)
        {
            UIManager.Instance.showWaitMsg();
            IAPManager.Instance.restorePurchases();
        }
    }

    //We must use this method because eventually buttons leak one click
    public void preventClicks()
    {
    }

    public void openOurAppStore()
    {
        // Opens the store page only when online.
        if (!checkInternetConnection())
        {
            return;
        }

        Application.OpenURL("https://play.google.com/store/apps/developer?id=ExampleStudio");
    }

    public void openBelvoRaSite()
    {
        if (!checkInternetConnection())
        {
            return;
        }

        Application.OpenURL("http://studio.example");
    }

    private void openBelvoRaFacebook()
    {
        // Uses the installed app's page link when its package is found, otherwise the web page.
        if (checkPackageAppIsPresent("com.facebook.katana"))
        {
            Application.OpenURL("fb://page/000000000000000");
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/examplestudio/");
        }
    }

    public void openTwitterPage()
    {
        if (!checkInternetConnection())
        {
            return;
        }

        // The app link is used only when the matching package is installed.
        if (checkPackageAppIsPresent("com.twitter.android"))
        {
            Application.OpenURL("twitter://user?screen_name=ExampleStudio");
        }
        else
        {
            Application.OpenURL("https://twitter.com/ExampleStudio");
        }
    }

    public void openInstagramPage()
    {
        if (!checkInternetConnection())
        {
            return;
        }

        Application.OpenURL("https://www.instagram.com/examplestudio/");
    }

    public void openYouTubeChannel()
    {
        if (!checkInternetConnection())
        {
            return;
        }

        Application.OpenURL("https://www.youtube.com/channel/YOUTUBE_CHANNEL_ID");
    }

    public void openFacebookPage()
    {
        if (!checkInternetConnection())
        {
            return;
        }

        openBelvoRaFacebook();
    }

    public void openFacebookForLikeUs()
    {
        if (!checkInternetConnection())
        {
            return;
        }

        // The share bound is 8 s for the like and 7 s for the shares; the reward check runs only
        // if this share has not been rewarded before.
        startShareTime = Time.realtimeSinceStartup;
        boundShareTime = 8f;
        shareType = 1;

        openBelvoRaFacebook();

        if (!LevelManager.Instance.getSocialShares().FacebookLike)
        {
            Invoke("approveSocialAction", 1);
        }
    }

    public void shareFacebook()
    {
        if (!checkInternetConnection())
        {
            return;
        }

        startShareTime = Time.realtimeSinceStartup;
        boundShareTime = 7f;
        shareType = 2;

        // Starts the platform share sheet aimed at a package containing the given name, with the
        // image and share text.
        AndroidSocialGate.StartShareIntent("Dot Brain Share", shareGeneralText + gameLink, myShareImg, "facebook.katana");

        if (!LevelManager.Instance.getSocialShares().FacebookShare)
        {
            Invoke("approveSocialAction", 3);
        }
    }

    public void shareInstagram()
    {
        if (!checkInternetConnection())
        {
            return;
        }

        // Without the app installed, a message is shown and nothing is shared.
        if (!checkPackageAppIsPresent("com.instagram.android"))
        {
            UIManager.Instance.showLackInstagramMsg();
            return;
        }

        // The handler unsubscribes itself on the first callback, so repeated shares do not pile up
        // handlers.
        AndroidInstagramManager.OnPostingCompleteAction += OnInstagramPostingCompleteAction;

        shareType = 5;
        SA.Common.Pattern.Singleton<AndroidInstagramManager>.Instance.Share(myShareImg, shareGeneralText + gameLink);
    }

    void OnInstagramPostingCompleteAction(InstagramPostResult result)
    {
        // Pays the share reward only for a completed post that has not been rewarded before.
        AndroidInstagramManager.OnPostingCompleteAction -= OnInstagramPostingCompleteAction;

        if (result == InstagramPostResult.PostingCompleted)
        {
            if (!LevelManager.Instance.getSocialShares().InstagramShare)
            {
                setShareType();
                LevelManager.Instance.saveSocialShares();

                MusicController.Instance.playUnlockBrainClip();

                StartCoroutine(afterShareCoroutine());
            }
        }
    }

    public void shareTweeter()
    {
        if (!checkInternetConnection())
        {
            return;
        }

        startShareTime = Time.realtimeSinceStartup;
        boundShareTime = 7f;
        shareType = 3;

        AndroidSocialGate.StartShareIntent("DotBrain Share", shareGeneralText + gameLink, myShareImg, "twi");

        if (!LevelManager.Instance.getSocialShares().TwitterShare)
        {
            Invoke("approveSocialAction", 3);
        }
    }

    /// <summary>
    /// Uses Android's PackageManager through JNI to walk all installed packages. The match is a
    /// substring test on the package name, so any package containing the text counts. Works only on
    /// Android.
    /// </summary>
    private bool checkPackageAppIsPresent(string package)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject installedPackages = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
        int packagesCount = installedPackages.Call<int>("size");
        for (int i = 0; i < packagesCount; i++)
        {
            AndroidJavaObject packageInfo = installedPackages.Call<AndroidJavaObject>("get", i);
            string packageName = packageInfo.Get<string>("packageName");
            // Each package info is disposed as soon as its name is read, freeing the Java
            // reference inside the loop.
            packageInfo.Dispose();

            if (packageName.Contains(package))
            {
                return true;
            }
        }

        return false;
    }


    public void openExitWindow()
    {
        // Skips while the wheel is in use or the exit window is already open; an open chest how-to
        // window is closed first.
        if (fortuneWheelIsActive)
        {
            return;
        }
        if (BarManager.Instance.isActualOpen(exitWindow))
        {
            return;
        }

        closeOtherWindows();

        if (showChestHowToWindow)
        {
            closeChestHowToWindow();
        }

        MusicController.Instance.playClickClip();

        tmpShowBrains = false;
        BarManager.Instance.hideBrains();

        if (hangWindowMask != null)
        {
            hangWindowMask.enabled = true;
        }

        // The window hangs at Y 6 with the mask at the current bar's row; the 2.8 default is
        // replaced in both branches.
        float windowYPos = 6;
        float maskYPos = 2.8f;

        Vector3 actWindowPos = exitWindow.transform.position;

        if (actBarType == BarType.Boards)
        {
            backFromSubBrainsButton.SetActive(false);
            maskYPos = levelsBarHorizPos;
        }
        else
        {
            maskYPos = heroesBarHorizPos;
        }

        actWindowPos.y = windowYPos;
        if (hangWindowMask != null)
        {
            if (maskYPos != hangWindowMask.transform.position.y)
            {
                Vector3 pos = hangWindowMask.transform.position;
                pos.y = maskYPos;
                hangWindowMask.transform.position = pos;
            }
        }

        exitWindow.transform.position = actWindowPos;
        BarManager.Instance.showHangingWindow(exitWindow, windowYPos, maskYPos);

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = closeExitWindow;
        }
    }

    public void closeExitWindow()
    {
        // Hides the exit window and restores backFunc, mask and brains, plus the boards back
        // button when that bar is current.
        BarManager.Instance.hideHangingWindow(true);

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = openExitWindow;
        }

        if (actBarType == BarType.Boards)
        {
            backFromSubBrainsButton.SetActive(true);
        }

        if (hangWindowMask != null)
        {
            hangWindowMask.enabled = false;
        }

        BarManager.Instance.showBrains(true);
    }

    public void backToGame()
    {
        // Same restore as closeExitWindow with a click sound, without touching the mask.
        MusicController.Instance.playClickClip();
        BarManager.Instance.hideHangingWindow(true);

        //After back try set back func
        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = openExitWindow;
        }

        if (actBarType == BarType.Boards)
        {
            backFromSubBrainsButton.SetActive(true);
        }

        BarManager.Instance.showBrains(true);
    }

    public void exitGame()
    {
        // Delegates quitting to UIManager when it exists.
        if (UIManager.Instance != null)
        {
            UIManager.Instance.exitGame();
        }
    }

    public void toggleShowBrains()
    {
        // Flips the brains between hidden and shown, tracked by tmpShowBrains.
        if (tmpShowBrains == true)
        {
            tmpShowBrains = false;
            BarManager.Instance.hideBrains();
        }
        else
        {
            tmpShowBrains = true;
            BarManager.Instance.showBrains(true);
        }
    }

    private void refreshChooseBrainLabelPosition()
    {
        // The label sits at its captured Y on the heroes bar and 120 lower on the boards bar.
        if (actBarType == BarType.Heroes)
        {
            chooseBrainLabel.SetPositionY(chooseBrainLabelOrygHorizPos, CoordinateSystem.IgnoreAnchorsAndPivot);
        }
        else if (actBarType == BarType.Boards)
        {
            chooseBrainLabel.SetPositionY(chooseBrainLabelOrygHorizPos - 120f, CoordinateSystem.IgnoreAnchorsAndPivot);
        }
    }

    public void setChooseBrainLabelActivity(bool value)
    {
        // Repositions the label before showing it; hiding leaves its position as is.
        if (value == true)
        {
            refreshChooseBrainLabelPosition();
        }

        chooseBrainLabel.gameObject.SetActive(value);
    }

    private void checkPivotyIsPresent()
    {
    }

    public void openTmpResetPanel()
    {
        // Opens the reset panel and labels its hero button with the static devHeroToUnlock number.
        tmpResetWindow.SetActive(true);

        GameObject singleHeroTextObj = GameObject.Find("SingleHeroText");
        if (singleHeroTextObj != null)
        {
            Text singleHeroText = singleHeroTextObj.GetComponent<Text>();
            singleHeroText.text = "Unlock Hero " + LevelManager.devHeroToUnlock;
        }
    }

    public void closeTmpResetPanel()
    {
        tmpResetWindow.SetActive(false);
    }

    public void clearGame()
    {
        // The menu scene is reloaded after each reset so all state is rebuilt from LevelManager.
        LevelManager.Instance.clearGame();
        SceneManager.LoadScene("MainMenuHero");
    }

    public void clearCoins()
    {
        LevelManager.Instance.clearCoins();
        SceneManager.LoadScene("MainMenuHero");
    }

    public void unlockAllThemes()
    {
        ThemeManager.Instance.devUnlockAllThemes();
    }

    public void clearDrawThemes()
    {
        ThemeManager.Instance.clearAllDrawThemes();
    }

    public void unlockHero()
    {
        // Unlocks the next hero's boards, advances the static counter shown on the reset panel,
        // and reloads the menu.
        LevelManager.Instance.unlockBoardsForHero();
        LevelManager.devHeroToUnlock++;
        SceneManager.LoadScene("MainMenuHero");
    }

    public void unlockToChest()
    {
        LevelManager.Instance.unlockToChest();
        SceneManager.LoadScene("MainMenuHero");
    }

    public void unlockAllBoards()
    {
        LevelManager.Instance.unlockAllLevels();
        SceneManager.LoadScene("MainMenuHero");
    }

    public void setNextWheelIdx(int value)
    {
        // Passes the value straight to LevelManager.
        LevelManager.Instance.setNextWheelIdx(value);
    }

    public void tipUsCoffee()
    {
    }

    private void calculateFortuneWheelSize()
    {
        // Converts the wheel sprite width from world units to pixels. Twice the orthographic size
        // is the visible world height, which scaled by width over height gives the visible world
        // width; Screen.width divided by that is pixels per unit. For example, size 5 on a
        // 1080x1920 screen gives 5.625 units wide, 192 px per unit, and a 4-unit wheel is 768 px.
        Vector3 spriteSize = fortuneWheelBase.bounds.size;

        float shortScreenSize = Camera.main.orthographicSize * 2f;
        float distFromMainScreenPixles = shortScreenSize / Screen.height * Screen.width;
        float biggerScreenRatio = Screen.width / distFromMainScreenPixles;

        LevelManager.wheelSizeInPixels = biggerScreenRatio * spriteSize.x;
    }


    private void setStartGameBar()
    {
        // First-game layout: hides options, coins and the choose label, shows only the first hero
        // with no chests, centres it and runs the start tip.
        mainOptionPanel.SetActive(false);

        coinsPanelRectTrans.gameObject.SetActive(false);
        chooseBrainLabel.gameObject.SetActive(false);

        heroesBar.SetActive(true);
        heroesBrainsContainer.SetActive(true);

        refreshBrainHeroes();

        BarManager.Instance.setShowingBrainsQuantity(1);
        showProperBrainsQuantity(1);

        hideAllChests();

        BarManager.Instance.centerFirstBrain();

        StartCoroutine(showStartTipsSequence());
    }

    private IEnumerator showStartTipsSequence()
    {
        // After 0.5 s the selector is put on hero 0 at 2.5 scale with its endless rotation, and
        // the hero is reset to BASE_FIRST_HERO_SCALE if larger, before the tip window slides in.
        yield return new WaitForSeconds(0.5f);
        BrainHero myBrainHero = brainHeroes[0];
        if (brainSelector != null)
        {
            brainSelector.SetParent(myBrainHero.transform);
            brainSelector.localPosition = myBrainHero.getSelectorPos();
            brainSelector.localScale = new Vector3(2.5f, 2.5f, 1);
            brainSelector.gameObject.SetActive(true);
            brainSelector.DOLocalRotate(new Vector3(0, 0, 360), 5, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1).SetId("rotSelector");
        }

        if (myBrainHero.getTransform().localScale.x > BASE_FIRST_HERO_SCALE)
        {
            myBrainHero.getTransform().localScale = new Vector3(BASE_FIRST_HERO_SCALE, BASE_FIRST_HERO_SCALE, 1);
        }

        yield return StartCoroutine(showTipWindow(afterSwingTipWindow));
    }

    private IEnumerator showTipWindow(Transform tipWindow)
    {
        // Replaces the current tip: a tip already showing slides out first with a 0.3 s wait,
        // otherwise the wait is 0.5 s. The new tip then slides to x 0 over 0.4 s, at 0.4 scale on
        // 16:9.
        if (actTipWindow != null)
        {
            hideActualTipWindow();
            yield return new WaitForSeconds(0.3f);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }

        tipWindow.gameObject.SetActive(true);

        actTipWindow = tipWindow;

        if (actRatioType == RatioType.Ratio_16_9)
        {
            actTipWindow.localScale = new Vector3(0.4f, 0.4f, 1);
        }

        actTipWindow.DOMoveX(0, 0.4f);
        yield return new WaitForSeconds(0.4f);
    }

    private void hideActualTipWindow()
    {
        // The window is copied to a local before the 0.4 s slide to x 7, so the completion
        // callback hides that window even if actTipWindow changes meanwhile.
        if (actTipWindow != null)
        {
            Transform hidenWindow = actTipWindow;
            actTipWindow.DOMoveX(7, 0.4f).OnComplete(() =>
            {
                hideTipWindow(hidenWindow);
            });
        }
    }

    private void hideTipWindow(Transform tipWindow)
    {
        tipWindow.gameObject.SetActive(false);
    }

    private IEnumerator checkSwingers()
    {
        // Every 0.2 s on the heroes bar, marks each not-passed hero as swinging if its BarManager
        // swing time is positive and under 3 s old. Passed heroes are skipped, and the scan start
        // advances to the highest passed index found, so that prefix is not rescanned; brainHeroes
        // must have at least as many entries as swingTimes.
        WaitForSeconds delay = new WaitForSeconds(0.2f);
        float[] swingTimes = BarManager.Instance.getSwingTimes();
        int firstLockedBrainIdx = 0;
        while (true)
        {
            yield return delay;
            if ((actBarType == BarType.Heroes))
            {
                float now = Time.time;
                int lastPassedBrain = firstLockedBrainIdx;

                for (int i = firstLockedBrainIdx; i < swingTimes.Length; i++)
                {
                    if (brainHeroes[i].getState() == HeroState.Passed)
                    {
                        if (i > lastPassedBrain)
                        {
                            lastPassedBrain = i;
                        }

                        continue;
                    }

                    float swingBoundTime = swingTimes[i];
                    if (swingBoundTime > 0)
                    {
                        if ((now - swingBoundTime) < 3f)
                        {
                            brainHeroes[i].setSwingerValue(true);
                        }
                        else
                        {
                            brainHeroes[i].setSwingerValue(false);
                        }
                    }
                }

                if (lastPassedBrain > firstLockedBrainIdx)
                {
                    firstLockedBrainIdx = lastPassedBrain;
                }
            }
        }
    }

    private void openChestHowToWindow()
    {
        // Shows the chest how-to window once, hides the back button, stores ChestInfoDone right
        // away and points backFunc at the closer.
        if (chestHowToWindow.gameObject.activeSelf)
        {
            return;
        }

        chestHowToWindow.gameObject.SetActive(true);
        backFromSubBrainsButton.SetActive(false);

        showChestHowToWindow = true;

        LevelManager.Instance.getTeacherStates().ChestInfoDone = true;
        LevelManager.Instance.saveTeacherStates();

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = closeChestHowToWindow;
        }
    }

    public void closeChestHowToWindow()
    {
        // Hides the how-to window if it is open, then restores the back button and backFunc in
        // either case.
        if (chestHowToWindow.gameObject.activeSelf)
        {
            chestHowToWindow.gameObject.SetActive(false);
            showChestHowToWindow = false;
        }

        backFromSubBrainsButton.SetActive(true);

        if (UIManager.Instance != null)
        {
            UIManager.Instance.backFunc = openExitWindow;
        }
    }

    public void preventClickAction()
    {
    }

    private void scaleDownFadeOut(GameObject obj, float tweenTime, float endScale)
    {
        // Shrinks the object to endScale with an InBack ease and, when it has an Image, fades that
        // image to transparent over the same time in parallel.
        Sequence mySequence = DOTween.Sequence();

        Tween scaleTween = obj.transform.DOScale(new Vector3(endScale, endScale, 1), tweenTime).SetEase(Ease.InBack);
        mySequence.Append(scaleTween);

        Image tmpImg = obj.GetComponent<Image>();
        if (tmpImg != null)
        {
            Tween alphaTween = tmpImg.DOFade(0, tweenTime).SetEase(Ease.Linear);
            mySequence.Join(alphaTween);
        }
    }

    private void scaleUpFadeIn(GameObject obj, float tweenTime, float endScale = 1, Ease easeMode = Ease.OutBack)
    {
        // On 5:4 the end scale is capped at 0.9 whatever the caller passes. The image alpha fades
        // to 1 over 0.2 s while the scale tween runs alongside it.
        if (actRatioType == RatioType.Ratio_5_4)
        {
            endScale = 0.9f;
        }

        Sequence mySequence = DOTween.Sequence();

        Image tmpImg = obj.GetComponent<Image>();
        if (tmpImg != null)
        {
            Tween alphaTween = tmpImg.DOFade(1, 0.2f).SetEase(Ease.Linear);
            mySequence.Append(alphaTween);
        }

        Tween scaleTween = obj.transform.DOScale(new Vector3(endScale, endScale, 1), tweenTime).SetEase(easeMode);
        mySequence.Join(scaleTween);
    }


    private void initBelvoRaWindow()
    {
        // 5:4, 4:3 and 3:2 share the compact prefab; every other ratio uses the standard one.
        if (actRatioType == RatioType.Ratio_5_4
            || actRatioType == RatioType.Ratio_4_3
            || actRatioType == RatioType.Ratio_3_2)
        {
            belvoRaWindow = Instantiate(Resources.Load("BelvoRaWindowRatio5_4")) as GameObject;
        }
        else
        {
            belvoRaWindow = Instantiate(Resources.Load("BelvoRaWindowStandard")) as GameObject;
        }

        if (belvoRaWindow == null)
        {
            return;
        }

        // Back and large-area buttons lose their prefab listeners and close this window instead.
        // The window is parented under MenuCanvas without keeping its world position and then
        // hidden; without MenuCanvas it is neither reparented nor hidden.
        Button[] buttons = belvoRaWindow.GetComponentsInChildren<Button>();
        for (int i = 0; i < buttons.Length; i++)
        {
            if ((buttons[i].name.Equals("BackButton")) || (buttons[i].name.Equals("LargeAreaButton")))
            {
                buttons[i].onClick.RemoveAllListeners();
                buttons[i].onClick.AddListener(closeBelvoRaWindow);
            }
        }

        GameObject canvasObj = GameObject.Find("MenuCanvas");
        if (canvasObj != null)
        {
            belvoRaWindow.transform.SetParent(canvasObj.transform, false);
            belvoRaWindow.SetActive(false);
        }
    }

    private void initShopWindow()
    {
        // The compact ratios share one shop prefab, 18.5:9 has its own and the rest use the
        // standard one; buttons and parenting follow the same steps as initBelvoRaWindow.
        if (actRatioType == RatioType.Ratio_5_4
            || actRatioType == RatioType.Ratio_4_3
            || actRatioType == RatioType.Ratio_3_2)
        {
            shopWindow = Instantiate(Resources.Load("ShopWindowRatio5_4")) as GameObject;
        }
        else if (actRatioType == RatioType.Ratio_18_5_9)
        {
            shopWindow = Instantiate(Resources.Load("ShopWindowRatio18_5_9")) as GameObject;
        }
        else
        {
            shopWindow = Instantiate(Resources.Load("ShopWindowStandard")) as GameObject;
        }

        if (shopWindow == null)
        {
            return;
        }

        Button[] buttons = shopWindow.GetComponentsInChildren<Button>();
        for (int i = 0; i < buttons.Length; i++)
        {
            if ((buttons[i].name.Equals("BackButton")) || (buttons[i].name.Equals("LargeAreaButton")))
            {
                buttons[i].onClick.RemoveAllListeners();
                buttons[i].onClick.AddListener(closeShopWindow);
            }
        }

        GameObject canvasObj = GameObject.Find("MenuCanvas");
        if (canvasObj != null)
        {
            shopWindow.transform.SetParent(canvasObj.transform, false);
            shopWindow.SetActive(false);
        }
    }

    private float getAvatatPanelRatioPos()
    {
        // Upward shift added to the avatar panel's resting Y per ratio, with 0 for 16:9 and for
        // unknown ratios; for example 60 on 5:4 and -10 on 18.5:9.
        float retVal = 0;
        switch (actRatioType)
        {
            case RatioType.Ratio_16_9:
                retVal = 0;
                break;
            case RatioType.Ratio_4_3:
                retVal = 50;
                break;
            case RatioType.Ratio_3_2:
                retVal = 50;
                break;
            case RatioType.Ratio_5_4:
                retVal = 60;
                break;
            case RatioType.Ratio_16_10:
                retVal = 20;
                break;
            case RatioType.Ratio_15_9:
                retVal = 20;
                break;
            case RatioType.Ratio_18_5_9:
                retVal = -10;
                break;
        }

        return retVal;
    }

    private float getAvatatPanelRatioMinimizePos()
    {
        // Extra shift applied while the avatar panel is minimised, per ratio; 0 for ratios not
        // listed. The wheel subtracts 10 from it, and the locked window uses it as is.
        float retVal = 0;
        switch (actRatioType)
        {
            case RatioType.Ratio_16_9:
                retVal = 100;
                break;
            case RatioType.Ratio_4_3:
                retVal = 65;
                break;
            case RatioType.Ratio_3_2:
                retVal = 60;
                break;
            case RatioType.Ratio_5_4:
                retVal = 60;
                break;
            case RatioType.Ratio_16_10:
                retVal = 80;
                break;
            case RatioType.Ratio_15_9:
                retVal = 80;
                break;
            case RatioType.Ratio_18_5_9:
                retVal = 100;
                break;
        }

        return retVal;
    }

    private float getChestPanelRatioPos()
    {
        // Resting Y shift of the chest panel per ratio, used once in Start; 0 for 16:9 and
        // unlisted ratios.
        float retVal = 0;
        switch (actRatioType)
        {
            case RatioType.Ratio_16_9:
                retVal = 0;
                break;
            case RatioType.Ratio_4_3:
                retVal = 25;
                break;
            case RatioType.Ratio_3_2:
                retVal = 15;
                break;
            case RatioType.Ratio_5_4:
                retVal = 30;
                break;
            case RatioType.Ratio_16_10:
                retVal = 10;
                break;
            case RatioType.Ratio_15_9:
                retVal = 5;
                break;
            case RatioType.Ratio_18_5_9:
                retVal = -25;
                break;
        }

        return retVal;
    }

    private float getChestPanelRatioMinimizePos()
    {
        // Extra shift applied while the chest panel is minimised, per ratio; 0 for ratios not
        // listed.
        float retVal = 0;
        switch (actRatioType)
        {
            case RatioType.Ratio_16_9:
                retVal = 60;
                break;
            case RatioType.Ratio_4_3:
                retVal = 62;
                break;
            case RatioType.Ratio_3_2:
                retVal = 60;
                break;
            case RatioType.Ratio_5_4:
                retVal = 60;
                break;
            case RatioType.Ratio_16_10:
                retVal = 67;
                break;
            case RatioType.Ratio_15_9:
                retVal = 67;
                break;
            case RatioType.Ratio_18_5_9:
                retVal = 70;
                break;
        }

        return retVal;
    }

    private float getThemesAdPanelScale()
    {
        // Final scale of the themes ad panel per ratio; larger on the squarer 4:3 and 5:4 screens,
        // and 1.4 for unlisted ratios.
        float retVal = 1.4f;
        switch (actRatioType)
        {
            case RatioType.Ratio_16_9:
                retVal = 1.4f;
                break;
            case RatioType.Ratio_4_3:
                retVal = 3.0f;
                break;
            case RatioType.Ratio_3_2:
                retVal = 2.0f;
                break;
            case RatioType.Ratio_5_4:
                retVal = 3.5f;
                break;
            case RatioType.Ratio_16_10:
                retVal = 1.5f;
                break;
            case RatioType.Ratio_15_9:
                retVal = 1.5f;
                break;
            case RatioType.Ratio_18_5_9:
                retVal = 1.3f;
                break;
        }

        return retVal;
    }
}
