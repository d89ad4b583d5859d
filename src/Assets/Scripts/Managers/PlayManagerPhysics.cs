/*
 * Runs one level of a dot-linking puzzle on a square grid. The player links same-coloured
 * neighbouring dots, and releasing removes them; the remaining dots then fall straight down and
 * slide along steps looked up from LevelManager. The int grid in board is the model and the Dot
 * objects are its view; while a move settles, Update reads dot world positions back into grid
 * cells and rebuilds board. Each committed move pushes a board copy, a Move, an end time and every
 * dot's position, and undo pops all of these together. Hints replay the next move of the first
 * stored solution that still matches the moves made. The class also drives coins, the boost clock,
 * the completion screens, the hanging windows, the shop and a banner timer that pays a coin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// States checked before input is accepted. None and WaitingForHintEnd let a new chain start, and
/// Selecting lets it grow. The Waiting states block taps while animations run. The two LackOf
/// states mark a board with no moves left or with no same-coloured neighbours, where tapping a dot
/// may open the no-move window.
/// </summary>
public enum GameState {None, Selecting, WaitingForMoveToEnd, WaitingForUndo, WaitingForHintEnd, WaitingForTip, LevelComplete, LackOfMove, LackOfProperMove}
/// <summary>
/// Which long action currently owns the board. While it is not None, manual dot taps and the exit
/// and options windows are refused, and useUndo does not overwrite a running Hint with Undo.
/// </summary>
public enum BigActionType {None, Move, Undo, Hint}

public class PlayManagerPhysics : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance; a second instance destroys its own GameObject, so other
    /// scripts reach this one through the static.
    /// </summary>
    public static PlayManagerPhysics Instance;

    private BigActionType bigActionType = BigActionType.None;

    [SerializeField] private GameObject gamePlayCanvas;

    [SerializeField] private GameObject completeBoardCanvas;

    /* Podczas wpisowego meczu ad coins canvas aktywny w trakcie gry aby przedstawiac mecz "reklamowy". Po kazdym meczu zamknietym przed zdobyciem nagrody - aktywny cala gre */
    [SerializeField] private GameObject adCoinsCanvas;

    /* 0,7s na fade in FadeInOutCanvas - zabezpiecza przez widocznoscia "zobowiazania" ustawionego w ostatnim losowaniu nagrody wygranej na kupon
     * ktore uruchamia sie w Update a ktore "robi sie" przez 0.7s (wybiera nagrode w ostatnim ulamku sekundy na przewidywany czas wygranej po sekundzie)
     */
    [SerializeField] private GameObject fadeInOutCanvas;

    [SerializeField] private Image fadeInOutImage; // czarny prostokat zakrywajacy okno gry przy fade in/out

    [SerializeField] private GameObject adPanel;

    [SerializeField] private Image adCoinImage;

    [SerializeField] private GameObject adPlayButton;

    [SerializeField] private GameObject adPauseButton;

    [SerializeField] private TextMeshProUGUI adTestState;

    [SerializeField] private GameObject adInfoText;

    [SerializeField] private GameObject plusOneCoin;

    [SerializeField] private GameObject lowerPanel;

    [SerializeField] private GameObject lowerPanelChest;

    [SerializeField] private Image undoImageChest;

    [SerializeField] private Button undoButtonChest;

    [SerializeField] private GameObject noMoveWindow;

    [SerializeField] private RectTransform howToWindow;

    private bool showHowToWindow;

    [SerializeField] private RectTransform coinsPanel;

    [SerializeField] private Image belkaImage;

    [SerializeField] private Sprite belkaSprite;

    [SerializeField] private Sprite belkaBoostSprite;

    [SerializeField] private TextMeshProUGUI coinsQuantityLabel;

    [SerializeField] private GameObject adLargeCoinObject;

    [SerializeField] private RectTransform adCoinsAwardPanel;

    [SerializeField] private TextMeshProUGUI adCoinsAwardText;

    [SerializeField] private RectTransform coinsAwardPanel;

    [SerializeField] private TextMeshProUGUI coinsAwardText;

    [SerializeField] private TextMeshProUGUI wowText;

    [SerializeField] private Image heroCompleteImage;

    [SerializeField] private GameObject coinsEffect;

    [SerializeField] private GameObject boostEffect;

    [SerializeField] private GameObject attributeEffect;

    [SerializeField] private GameObject largeCoinObject;

    [SerializeField] private Image attributeImage;

    [SerializeField] private TextMeshProUGUI pointBoostClockLabel;

    private bool showCompleteLevel; // wyswietlenie Level Complete dopoki sie nie rozpocznie zbieranie punktow

    [SerializeField] private Transform effectsContainer;

    [SerializeField] private RectTransform belkaRectTrans;

    [SerializeField] private GameObject dotPrefab;
    [SerializeField] private GameObject dotHolePrefab;
    [SerializeField] private GameObject linkPrefab;
    [SerializeField] private GameObject crackEffect;

    [SerializeField] private GameObject undoEffect;

    [SerializeField] private SpriteMask hangWindowMask;

    private GameObject shopWindow;

    private ShopWindowController shopController;

    [SerializeField] private GameObject exitWindow;

    [SerializeField] private GameObject optionsWindow;

    private GameObject mySkin;

    [SerializeField] private Transform boardContainer;

    [SerializeField] private TextMeshProUGUI remainMovesText;

    [SerializeField] private Button undoButton;

    [SerializeField] private Button hintButton;

    [SerializeField] private Image undoImage;

    [SerializeField] private Image hintImage;

    [SerializeField] private SpriteRenderer musicButtonImage;

    [SerializeField] private SpriteRenderer effectsButtonImage;

    [SerializeField] private SpriteRenderer daltonButtonImage;

    /// <summary>
    /// Symbol sprites shown on dots in colour-blind mode, indexed by colour number minus one, like
    /// colorsPallete.
    /// </summary>
    [SerializeField] private Sprite[] daltoSprites = new Sprite[8];

    [SerializeField] private SpriteRenderer showNoMoveWindowImage;

    [SerializeField] private Sprite tickNoMoveWindowSprite;

    [SerializeField] private Sprite unTickNoMoveWindowSprite;

    /// <summary>
    /// Particle systems reused once they have stopped; each pool grows by one whenever every entry
    /// is still playing.
    /// </summary>
    private List<ParticleSystem> crackEffectPool = new List<ParticleSystem>();

    private List<ParticleSystem> undoEffectPool = new List<ParticleSystem>();

    /// <summary>
    /// Every Dot created for the level, including dots hidden by earlier moves; loops check IsAvail
    /// where only visible dots should count.
    /// </summary>
    private List<Dot> dotsList = new List<Dot>();

    private int[,]
        board; // 0 - brak, wartosci dodatnie to numer koloru - musi byc 0 gdy Dot keep - not available (z Link.cs)

    /// <summary>
    /// World position per cell, recorded once by initDotsPosArray from the dots present at start.
    /// </summary>
    private Vector2[,] boardPos;

    private Color32[] colorsPallete = new Color32[10];

    /// <summary>
    /// One deep copy of board per committed move, taken before the chain's cells are cleared; its
    /// length decides whether the undo button is enabled.
    /// </summary>
    private List<int[,]> undoList = new List<int[,]>();

    /// <summary>
    /// Moves made so far, each with its places sorted, compared against the stored solutions to
    /// find the hint; it grows and shrinks together with undoList.
    /// </summary>
    private List<Move> actMoves = new List<Move>();

    private string boardId; // identyfikator planszy, jawny element bazy danych

    private int boardSize;

    private string boardDef;

    /// <summary>
    /// Moves left: decremented per committed move, restored by undo, and at zero the board enters
    /// LackOfMove.
    /// </summary>
    private int remainMoves;

    private int allowMoves;

    /// <summary>
    /// Current GameState; Update, addDotToMove, undo, hint and the window methods all check it
    /// before acting.
    /// </summary>
    private GameState state;

    /// <summary>
    /// Dots of the chain being built, in the order they were touched; linkList holds one entry
    /// fewer, where link k joins dot k to dot k+1.
    /// </summary>
    private List<Dot> chosenDots = new List<Dot>();

    private List<Link> linkList = new List<Link>();

    /// <summary>
    /// Colour number of the chain's first dot; every later dot must match it.
    /// </summary>
    private int actChosenColor;

    /// <summary>
    /// Board-local column and row centres used to place links; initGameBoardCoords fills them only
    /// for a 4x4 board.
    /// </summary>
    private float[] xCoords;

    private float[] yCoords;

    /// <summary>
    /// Set by the fall coroutines and polled by prepareBoardAfterMove, so the straight fall and the
    /// step-driven slide run one after the other.
    /// </summary>
    private bool dotsFallEnded;

    private bool rockFallEnded;

    private List<RockFallElem> rockFallDots = new List<RockFallElem>();

    /// <summary>
    /// Dots sliding in the current slide; polled until none of them reports its tween running.
    /// </summary>
    private List<Dot> dotsInMove = new List<Dot>();

    /// <summary>
    /// Delay before falling starts, and the polling interval of every wait loop in the fall code,
    /// in seconds.
    /// </summary>
    private float fallDelayTime = 0.1f;

    /// <summary>
    /// Spacing between cell centres. With the 1.4 and -1.65 origins it gives the row and column
    /// centres that getRowForPosition and getColForPosition recognise.
    /// </summary>
    private float dotsDistance = 1.1f;

    /// <summary>
    /// Number of occupied cells, recounted before each tap and combined with the chain length to
    /// pick the tap sound.
    /// </summary>
    private int activeDots = 16;

    private const float
        checkPositionBound =
            0.1f; // jak blisko powinna byc kropka od docelowej pozycji zeby zostala uznana za tam juz znajdujaca sie

    private List<Solution> allSolutions;

    /// <summary>
    /// Count of committed moves minus undos.
    /// </summary>
    private int actMoveNumber;

    private int lastProperMoveNumber;

    /// <summary>
    /// Next move of the first matching solution, or null when no solution fits the moves made or
    /// its moves are used up; makeHintMove keeps undoing until this is not null.
    /// </summary>
    private Move nextProperMove;

    private List<float>
        endTimesList = new List<float>(); // czasy zakonczenia poszczegolnych ruchow - do odtwarzania animacji Undo

    /// <summary>
    /// False for the chest board; decides which lower panel and which undo button are used.
    /// </summary>
    private bool standardBoard = true;

    private Coroutine completeShowRoutine; // poniewaz ten sam element jest uruchamiany w roznych sposobach i nie mozna tego kontrolowac bez zmiennych lokalnych ze statusu, musi byc tutaj aby byl praktyczny dostep

    private int actCoinsForCompleteShow;

    private Coroutine lackOfMoveRoutine;

    private Coroutine boostClockRoutine; // aby nic sie nie wywalilo przy powrocie z tlo

    /// <summary>
    /// Coin costs; a paid action with fewer coins than its price opens the shop instead.
    /// </summary>
    private const int HINT_PRICE = 50;

    private const int UNDO_PRICE = 5;

    /// <summary>
    /// True when LevelManager already counts this board as played; the completion screen then skips
    /// the coin award.
    /// </summary>
    private bool repeatedLevel;

    private bool completeWithBoost; // czy wygrano z wlaczonym pakietem naukowca

    private RectTransform lowerPanelRectTrans;

    /// <summary>
    /// These properties expose a RectTransform's vertical position, so that DOTween.To can tween it
    /// through getter and setter lambdas.
    /// </summary>
    public float adPanelVertPos {
        get => adPanelRectTrans.GetPosition().y;
        set => adPanelRectTrans.SetPositionY(value);
    }

    public float lowerPanelVertPos {
        get => lowerPanelRectTrans.GetPosition().y;
        set => lowerPanelRectTrans.SetPositionY(value);
    }

    public float lowerPanelChestVertPos {
        get => lowerPanelChestRectTrans.GetPosition().y;
        set => lowerPanelChestRectTrans.SetPositionY(value);
    }

    /// <summary>
    /// Vertical rest positions read in Start; the banner tweens offset from them and return to
    /// them.
    /// </summary>
    private float lowerPanelBasePos;

    private RectTransform lowerPanelChestRectTrans;

    private float lowerPanelChestBasePos;

    private RectTransform adPanelRectTrans;

    private float adPanelBasePos;

    private Coroutine adTimerCoroutine;

    /// <summary>
    /// Seconds accumulated toward the next banner coin, clamped to 7. It is not reset when the
    /// banner is hidden, so showing the banner again resumes the fill.
    /// </summary>
    private float remainAdTime;

    #region Awake/Start

    /// <summary>
    /// Prepares the model and the dots before any Start runs. The palette must exist before dots
    /// are coloured, and board must be parsed before initializeAllDots creates dots from it.
    /// initDotsPosArray can read cell positions only after those dots exist. Without level data, no
    /// board or dots are built.
    /// </summary>
    private void Awake() {
        if (Instance) {
            Destroy(gameObject);
        } else {
            Instance = this;

            initColorsPallete();
            setActualSkin();

            var level = LevelManager.Instance.getActualLevel();
            var subHeroMode = LevelManager.Instance.getSubHeroMode();
            // Sub-hero mode 2 uses the chest layout: a separate lower panel and undo button, no
            // hints, and a key instead of coins on completion. The dev flag forces the standard
            // layout instead.
            if (subHeroMode == 2 && !LevelManager.devChestLikeNormal) standardBoard = false;

            if (level != null) {
                boardId = level.Id;
                boardSize = level.BoardSize;
                boardDef = level.BoardDef;
                board = new int[boardSize, boardSize];
                boardPos = new Vector2[boardSize, boardSize];

                repeatedLevel = LevelManager.Instance.isRepeatedLevel(boardId);

                initBoardFromDefinition(boardDef);
                allowMoves = level.AllowedMoves;
                remainMoves = allowMoves;
                initializeAllDots();

                initDotsPosArray();
                initGameBoardCoords();

                activeDots = dotsOnBoard();
            }

            initShopWindow();
            if (shopWindow != null) shopController = shopWindow.GetComponent<ShopWindowController>();
            // The back action opens the exit window until some window replaces the handler; each
            // close method puts it back.
            if (UIManager.Instance != null) UIManager.Instance.backFunc = openExitWindow;
        }
    }

    /// <summary>
    /// Runs after Awake, when standardBoard is already known. Only the matching lower panel is
    /// activated, and its rest position is recorded before any banner tween moves it.
    /// </summary>
    private void Start() {
        var useBanner = LevelManager.Instance.getUseBannerState();

        if (adPanel != null) {
            adPanelRectTrans = adPanel.GetComponent<RectTransform>();
            adPanelBasePos = adPanelVertPos;
        }

        if (standardBoard) {
            lowerPanel.SetActive(true);
            lowerPanelRectTrans = lowerPanel.GetComponent<RectTransform>();
            lowerPanelVertPos = lowerPanelVertPos;
            lowerPanelBasePos = lowerPanelVertPos;
        } else {
            lowerPanelChest.SetActive(true);
            lowerPanelChestRectTrans = lowerPanelChest.GetComponent<RectTransform>();
            lowerPanelChestVertPos = lowerPanelChestVertPos;
            lowerPanelChestBasePos = lowerPanelChestVertPos;
        }

        // With the banner preference on, the banner starts only if the device reports a network;
        // otherwise the info text by the ad button is hidden after seven seconds.
        if (useBanner) {
            if (checkInternetConnection(false)) showGamePlayAd();
            else Invoke("hideAdInfoText", 7f);
        } else {
            Invoke("hideAdInfoText", 7f);
        }

        refreshCoinsBoostLabels();
        refreshRemainMoves();
        refreshUndoButtonState();
        refreshCoinsQuantityLabels();

        state = GameState.None;
        // The coroutine loads and sorts the solutions before its first yield, so allSolutions is
        // ready when Start returns.
        StartCoroutine(loadSolvesList());

        setCentralHandlePosition();

        setSettingsButtonsView();

        // The tutorial window opens only until GamePlayTutorialDone is set, which openHowToWindow
        // does immediately.
        if (!LevelManager.Instance.getTeacherStates().GamePlayTutorialDone) openHowToWindow();
    }

    /// <summary>
    /// Unity message after a scene load: shows the black overlay, fades it to transparent, then
    /// disables its canvas so it no longer covers input.
    /// </summary>
    private void OnLevelWasLoaded(int level) {
        if (fadeInOutImage != null) {
            fadeInOutCanvas.SetActive(true);
            fadeInOutImage.DOFade(0, 0.7f).SetEase(Ease.Linear).OnComplete(hideFadeInOutCanvas);
        } else {
        }
    }

    private void OnLevelFinishedLoading() {
        if (fadeInOutImage != null) {
            fadeInOutImage.DOFade(0, 0.9f).OnComplete(hideFadeInOutCanvas);
        } else {
        }
    }

    private void hideFadeInOutCanvas() {
        fadeInOutCanvas.SetActive(false);
    }

    /// <summary>
    /// Treats the bar's position as a screen point, converts it to world space, and passes the
    /// height to WindowsManager, which places hanging windows relative to it.
    /// </summary>
    private void setCentralHandlePosition() {
        var worldTo2d = Camera.main.ScreenToWorldPoint(belkaRectTrans.transform.position);
        if (WindowsManager.Instance != null) WindowsManager.Instance.setWindowsVerticalPosition(worldTo2d.y);
    }

    /// <summary>
    /// Stops this component's coroutines and hides only the banner itself; passing false skips the
    /// panel tweens and button changes.
    /// </summary>
    private void OnDisable() {
        StopAllCoroutines();
        if (UIManager.Instance != null) UIManager.Instance.stopUIEffects();
        hideGamePlayAd(false);
    }

    #endregion

    /// <summary>
    /// Reads the TextAsset named after boardId from the Solves resource folder and parses it as a
    /// JSON list of solutions. It then sorts each move's places so they compare with actMoves
    /// whatever order they were touched in, and picks the first hint target.
    /// </summary>
    private IEnumerator loadSolvesList() {
        allSolutions = new List<Solution>();

        var targetFile = (TextAsset) Resources.Load("Solves/" + boardId);
        var json = targetFile.text;
        allSolutions = JsonConvert.DeserializeObject<List<Solution>>(json);


        sortAllSolutions();

        findNextProperMove();

        yield return null;
    }


    #region Board

    //**************************** OBSLUGA PLANSZY **********************************

    public void initBoardFromDefinition(string boardDef) {
        // Fills board row by row from a comma-separated list of boardSize squared integers: 0 for
        // an empty cell, otherwise a colour number starting at 1. On a 4x4 board the fifth value
        // lands at row 1, column 0. A non-numeric entry makes int.Parse throw.
        var splitchar = new[] {','};
        var dots = boardDef.Split(splitchar);
        var index = 0;

        for (var i = 0; i < boardSize; i++)
        for (var j = 0; j < boardSize; j++) {
            board[i, j] = int.Parse(dots[index]);
            index++;
        }
    }

    #endregion

    #region ActMoves

    //****************************** Zarzadzanie Aktualnynmi Ruchami *******************************

    public void addToActMoves() {
        // Builds a Move from the chain's cells. setOrygString runs on the unsorted places, before
        // moveDots is sorted with PlaceComparer; sortAllSolutions gives stored solution moves the
        // same treatment, and hint replay later reads getOrygMoveDots.
        var move = new Move();

        for (var i = 0; i < chosenDots.Count; i++) {
            var dot = chosenDots[i];
            if (dot != null) move.addPlace(new Place(dot.getRow(), dot.getCol()));
        }

        move.setOrygString();
        move.moveDots.Sort(new PlaceComparer());
        actMoves.Add(move);
    }

    public void removeLastFromActMoves() {
        // An empty list is a no-op, so undo can call this without checking first.
        if (actMoves.Count == 0) return;
        actMoves.RemoveAt(actMoves.Count - 1);
    }

    #endregion

    #region Undo

    //********************************** UNDO *****************************************

    private void saveUndoState() {
        // Copies cell by cell because storing board itself would share the array, and later moves
        // would then change the saved state.
        var newState = new int[boardSize, boardSize];
        for (var i = 0; i < boardSize; i++)
        for (var j = 0; j < boardSize; j++)
            newState[i, j] = board[i, j];

        undoList.Add(newState);
    }


    public void useUndo(bool isPayable) {
        // An open hanging window blocks undo. Leaving a no-move state first hides the window and
        // kills the looping jump tweens by their ids; their OnKill callbacks tween the elements
        // back.
        if (WindowsManager.Instance != null && WindowsManager.Instance.anyHangWindowIsOpen()) return;

        if (state == GameState.LackOfMove) {
            hideNoMoveWindow();
            DOTween.Kill("lackOfMove");
        }

        if (state == GameState.LackOfProperMove) {
            hideNoMoveWindow();
            DOTween.Kill("undoButtonJump");
            DOTween.Kill("hintButtonJump");
        }

        // While an undo animation runs, further calls do nothing; makeHintMove relies on this
        // while it calls useUndo every 0.4 s.
        if (state == GameState.WaitingForUndo) return;
        if (undoList.Count == 0) return;

        // A paid undo with fewer than UNDO_PRICE coins opens the shop, and nothing is undone.
        // Hint-driven undos pass false and cost nothing.
        if (isPayable) {
            var tmpCoins = LevelManager.Instance.getCoins();
            if (tmpCoins < UNDO_PRICE) {
                openShopWindow();
                return;
            }

            LevelManager.Instance.changeCoinsQuantity(-UNDO_PRICE);
            refreshCoinsQuantityLabels();
        }

        MusicController.Instance.playUseUndoClip();

        disableHintButton();
        disableUndoButton();
        LevelManager.sessUndos += 1;

        state = GameState.WaitingForUndo;
        // An undo started by a hint keeps bigActionType as Hint, so animateUndo does not clear it
        // and manual taps stay blocked until the hint move ends.
        if (bigActionType == BigActionType.None) bigActionType = BigActionType.Undo;

        // The board model is restored at once, and the Dot objects catch up in animateUndo.
        // Between the two methods every per-move stack shrinks by one: actMoves and undoList here,
        // then endTimesList and each dot's position history after the animation.
        removeLastFromActMoves();

        var actState = undoList[undoList.Count - 1];
        for (var i = 0; i < boardSize; i++)
        for (var j = 0; j < boardSize; j++)
            board[i, j] = actState[i, j];

        undoList.RemoveAt(undoList.Count - 1);
        actMoveNumber -= 1;

        StartCoroutine(animateUndo());
    }

    private void showBlurAllDots() {
        for (var i = 0; i < dotsList.Count; i++) {
            var dot = dotsList[i];
            if (dot != null) dot.showBlurEffect();
        }
    }

    private void hideBlurAllDots() {
        for (var i = 0; i < dotsList.Count; i++) {
            var dot = dotsList[i];
            if (dot != null) dot.hideBlurEffect();
        }
    }

    private IEnumerator animateUndo() {
        // Passes the undone move's finishing time to each dot's makeUndo, then polls every 0.1 s
        // until every non-null dot reports UndoAnimated.
        var lastEndTime = endTimesList[endTimesList.Count - 1]; // czas zakonczenia ostatniego ruchu

        for (var i = 0; i < dotsList.Count; i++) {
            var dot = dotsList[i];
            if (dot != null) dot.makeUndo(lastEndTime);
        }

        var undoAnimate = false;
        while (undoAnimate == false) {
            yield return new WaitForSeconds(0.1f);
            undoAnimate = checkAllDotsUndoAnimated();
        }

        yield return new WaitForSeconds(0.2f);


        // Shows again the dots hidden by the undone move; each dot whose showDotFromLastMove
        // returns true gets an undo particle burst at its position.
        showHiddenDotsFromLastMove();
        remainMoves += 1;
        refreshRemainMoves();
        endTimesList.RemoveAt(endTimesList.Count - 1);
        removeLastPositionsFromPrevList();

        if (bigActionType == BigActionType.Undo) bigActionType = BigActionType.None;

        // The state is checked again because it may have changed during the waits. Only an undo
        // that is still pending is released to None, after another 0.8 s, with the buttons
        // re-enabled.
        if (state == GameState.WaitingForUndo) {
            yield return new WaitForSeconds(0.8f);
            state = GameState.None;

            refreshUndoButtonState();
            enableHintButton();
        }

        // Recomputes the hint target for the shorter actMoves; the hint loop polls this value.
        findNextProperMove();

        yield return null;
    }

    private void showBoardFromDotsList() {
        var actBoard = new int[boardSize, boardSize];

        for (int elem = 0, dotsCount = dotsList.Count; elem < dotsCount; elem++) {
            var dot = dotsList[elem];
            if (dot != null && dot.IsAvail())
                actBoard[dot.getRow(), dot.getCol()] = dot.getColor();
        }

        for (var row = 0; row < boardSize; row++) {
            var line = " ";
            for (var col = 0; col < boardSize; col++) line = line + actBoard[row, col] + " ";
        }
    }

    private void showHiddenDotsFromLastMove() {
        for (int elem = 0, dotsCount = dotsList.Count; elem < dotsCount; elem++) {
            var dot = dotsList[elem];
            if (dot != null) {
                var runEffect = dot.showDotFromLastMove();
                if (runEffect) runUndoEffect(dot);
            }
        }
    }

    /// <summary>
    /// True once every non-null dot reports its undo animation finished; an empty list passes at
    /// once.
    /// </summary>
    private bool checkAllDotsUndoAnimated() {
        for (int elem = 0, dotsCount = dotsList.Count; elem < dotsCount; elem++) {
            var dot = dotsList[elem];
            if (dot != null && dot.UndoAnimated == false) return false;
        }

        return true;
    }

    #endregion

    #region UndoHintButtons

    //*************************** Undo / Hint Buttons *****************************

    private void refreshUndoButtonState() {
        // Enables the active layout's undo button exactly when undoList has an entry, and
        // otherwise draws it half transparent.
        if (standardBoard) {
            undoButton.interactable = undoList.Count > 0;
            var undoColor = undoImage.color;
            if (undoList.Count == 0) undoColor.a = 0.5f;
            else undoColor.a = 1f;
            undoImage.color = undoColor;
        } else {
            undoButtonChest.interactable = undoList.Count > 0;
            var undoColor = undoImageChest.color;
            if (undoList.Count == 0) undoColor.a = 0.5f;
            else undoColor.a = 1f;
            undoImageChest.color = undoColor;
        }
    }


    private void disableUndoButton() {
        if (standardBoard) {
            undoButton.interactable = false;
            var undoColor = undoImage.color;
            undoColor.a = 0.5f;
            undoImage.color = undoColor;
        } else {
            undoButtonChest.interactable = false;
            var undoColor = undoImageChest.color;
            undoColor.a = 0.5f;
            undoImageChest.color = undoColor;
        }
    }

    /// <summary>
    /// The hint button exists only in the standard layout, so no chest variant is needed here.
    /// </summary>
    private void disableHintButton() {
        hintButton.interactable = false;
        var hintColor = hintImage.color;
        hintColor.a = 0.5f;
        hintImage.color = hintColor;
    }

    private void enableHintButton() {
        hintButton.interactable = true;
        var hintColor = hintImage.color;
        hintColor.a = 1f;
        hintImage.color = hintColor;
    }

    #endregion

    #region CoinsBoost

    //********************************* Coins Boost ************************************

    private void refreshRemainMoves() {
        remainMovesText.text = remainMoves.ToString();
    }

    public void refreshCoinsQuantityLabels() {
        var coins = LevelManager.Instance.getCoins();
        if (coinsQuantityLabel != null) coinsQuantityLabel.text = coins.ToString();
    }

    /// <summary>
    /// Shows the plain bar and hides the clock label but does not stop the boost clock; the close
    /// methods call refreshCoinsBoostLabels to restore the display.
    /// </summary>
    private void showSimpleBelka() {
        belkaImage.sprite = belkaSprite;
        pointBoostClockLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// A points boost of 1 means no boost and shows the plain bar. Any other value swaps in the
    /// boost bar and restarts the countdown, stopping the previous coroutine first so only one
    /// clock writes the label.
    /// </summary>
    public void refreshCoinsBoostLabels() {
        var pointQuant = LevelManager.Instance.getActPointsBoost();
        if (pointQuant == 1) {
            belkaImage.sprite = belkaSprite;
            pointBoostClockLabel.gameObject.SetActive(false);
        } else {
            belkaImage.sprite = belkaBoostSprite;
            pointBoostClockLabel.gameObject.SetActive(true);

            if (boostClockRoutine != null) StopCoroutine(boostClockRoutine);
            boostClockRoutine = StartCoroutine(showBoostReverseClock());
        }
    }

    /// <summary>
    /// Recomputes the remaining time from UnbiasedTime every second instead of decrementing a
    /// counter, so late ticks do not drift the clock. Under one hour it shows minutes and seconds
    /// (125 s as 02:05); otherwise it also shows hours (3725 s as 01:02:05). When the time runs
    /// out, or the label is missing, the boost is switched off and the labels are refreshed.
    /// </summary>
    private IEnumerator showBoostReverseClock() {
        var oneSecond = new WaitForSeconds(1f);
        var unbiasedFormatted = string.Empty;
        var endBoostTime = LevelManager.Instance.getEndBoostTime();

        if (pointBoostClockLabel != null) {
            var unbiasedRemaining = endBoostTime - UnbiasedTime.Instance.Now();
            while (unbiasedRemaining.TotalSeconds > 0) {
                if (unbiasedRemaining.Hours == 0)
                    unbiasedFormatted =
                        string.Format("{0:D2}:{1:D2}", unbiasedRemaining.Minutes, unbiasedRemaining.Seconds);
                else
                    unbiasedFormatted = string.Format("{0:D2}:{1:D2}:{2:D2}", unbiasedRemaining.Hours,
                        unbiasedRemaining.Minutes, unbiasedRemaining.Seconds);

                pointBoostClockLabel.text = unbiasedFormatted;

                yield return oneSecond;
                unbiasedRemaining = endBoostTime - UnbiasedTime.Instance.Now();
            }
        }

        LevelManager.Instance.turnOffBoostPoints();
        refreshCoinsBoostLabels();
        yield return null;
    }

    #endregion

    private void Update() {
        // While a hanging window is open, a touch-down outside the GUI closes it through the
        // current back handler. This happens when the touch hits nothing, or hits an object that
        // is not on the HangWindow layer. Returning skips the selection checks for that frame.
        if (WindowsManager.Instance != null && WindowsManager.Instance.anyHangWindowIsOpen()) {
            var gesture = EasyTouch.current;

            if (gesture.type == EasyTouch.EvtType.On_TouchDown && !gesture.isOverGui) {
                var isOverSpriteMask = false;

                if (gesture.pickedObject == null) {
                    isOverSpriteMask = true;
                } else {
                    var layerName = LayerMask.LayerToName(gesture.pickedObject.layer);
                    if (layerName.Equals("HangWindow") == false) isOverSpriteMask = true;
                }

                if (isOverSpriteMask && UIManager.Instance.backFunc != null) {
                    UIManager.Instance.backFunc();
                    return;
                }
            }
        }

        // Releasing the first finger ends the chain; makeMove commits it if it holds at least two
        // dots and cancels it otherwise.
        if (state == GameState.Selecting) {
            var gesture = EasyTouch.current;

            if (gesture.type == EasyTouch.EvtType.On_TouchUp && gesture.fingerIndex == 0) {
                // EasyTouch 3 - wcisniecie any mouse button
                bigActionType = BigActionType.Move;
                makeMove();
            }
        }

        // While a move settles, dots that reached a new grid cell take its coordinates, and board
        // is rebuilt from the visible dots. This keeps the model in step with the animation.
        if (state == GameState.WaitingForMoveToEnd)
            if (actualizeDotsAccordingPositions() > 0) // jesli zmienily sie jakies dane to aktualizuj plansze
                actualizeBoardFromDotsSituation();
    }

    #region Moves

    /// <summary>
    /// Called for each dot touched, and by makeHintMove with manualMode false. Taps count only in
    /// None, Selecting or WaitingForHintEnd. In the no-move states a tap may open the no-move
    /// window, and in any other state it is dropped.
    /// </summary>
    public void addDotToMove(Dot dotToAdd, bool manualMode = true) {
        if (WindowsManager.Instance.anyHangWindowIsOpen()) return;

        if (state == GameState.Selecting || state == GameState.None || state == GameState.WaitingForHintEnd) {
        } else {
            if (state == GameState.LackOfMove || state == GameState.LackOfProperMove)
                if (LevelManager.Instance.showNoMoveWindowOn() >= 100)
                    openNoMoveWindow();

            return;
        }

        // Manual taps are refused while a move, undo or hint is running; hint replay gets past
        // this because it passes manualMode false.
        if (manualMode && bigActionType != BigActionType.None) {
            return;
        }

        var chosenDotsCount = chosenDots.Count;

        activeDots = dotsOnBoard();
        // The sound index grows with cleared cells plus chain length. For example, a 4x4 board
        // with 10 dots left and 2 already chosen gives 16 - 10 + 2 = 8.
        var actualActiveDots = boardSize * boardSize - activeDots + chosenDotsCount;

        // The first dot fixes the chain colour. Starting from None switches to Selecting and locks
        // the buttons. During a hint the state stays WaitingForHintEnd, so Update's touch-up
        // handler does not commit the chain; makeHintMove calls makeMove itself.
        if (chosenDotsCount == 0) {
            if (state == GameState.None) {
                state = GameState.Selecting;
                hintButton.interactable = false;
                undoButton.interactable = false;
                undoButtonChest.interactable = false;
            }

            actChosenColor = dotToAdd.getColor();
            chosenDots.Add(dotToAdd);
            dotToAdd.setLargerScale();
            MusicController.Instance.playDotsClip(actualActiveDots);
        } else {
            // A dot of another colour leaves the chain unchanged.
            if (dotToAdd.getColor() != actChosenColor) return;
            var lastChosen = chosenDots[chosenDots.Count - 1];

            // Touching a dot already in the chain cuts the chain back to that dot, which lets the
            // player backtrack; the sound index then uses the shortened length minus one.
            var dotPos = findDotAtChosenList(dotToAdd);
            if (dotPos != -1) // dot just is in list
            {
                // remove all dots after this position
                removeAllDotsAfterIndex(dotPos);
                var actualActiveDotsAfter = boardSize * boardSize - activeDots + chosenDots.Count - 1;
                MusicController.Instance.playDotsClip(actualActiveDotsAfter);
                return;
            }

            // The chain grows only with one of the eight cells around the last dot; a farther dot
            // of the right colour is ignored.
            if (areNeighbours(lastChosen.getRow(), lastChosen.getCol(), dotToAdd.getRow(), dotToAdd.getCol())) {
                chosenDots.Add(dotToAdd);
                dotToAdd.setLargerScale();

                var link = initializeLinkFromPrefab(dotToAdd.getRow(), dotToAdd.getCol(), lastChosen.getRow(),
                    lastChosen.getCol(), actChosenColor);
                if (link != null) linkList.Add(link);
                MusicController.Instance.playDotsClip(actualActiveDots);
            }
        }
    }

    /// <summary>
    /// Walks from the end of the chain back to removeAfterIdx + 1. Link i - 1 joins dot i to the
    /// dot before it. For a 4-dot chain and index 1, this removes dots 3 and 2 with links 2 and 1,
    /// leaving dots 0 and 1 and link 0.
    /// </summary>
    private void removeAllDotsAfterIndex(int removeAfterIdx) {
        for (var i = chosenDots.Count - 1; i > removeAfterIdx; i--) {
            var dotToRemove = chosenDots[i];
            var linkToRemove = linkList[i - 1];

            if (dotToRemove != null) {
                dotToRemove.setNormalScale();
                chosenDots.Remove(dotToRemove);
            }

            if (linkToRemove != null) {
                linkList.Remove(linkToRemove);
                Destroy(linkToRemove.gameObject);
            }
        }
    }

    /// <summary>
    /// Commits a chain of two or more dots; a shorter chain is cancelled by restoring scales and
    /// releasing the buttons.
    /// </summary>
    public void makeMove()
    {
        var doRockAvalanche = false;

        if (chosenDots.Count >= 2) {
            // Undo data is captured before the chain's cells are zeroed and the dots hidden; taken
            // afterwards, it would hold the board after the move.
            saveUndoState();
            saveAllDotsCoords();
            addToActMoves();

            state = GameState.WaitingForMoveToEnd;
            actMoveNumber++;

            removeAllLinks();
            hideAllMoveDots();
            runCrackEffect();

            remainMoves -= 1;
            refreshRemainMoves();

            // Checked after hideAllMoveDots has zeroed the chain's cells, so the chain that
            // empties the board ends the level at once, with no falling. Sub-hero mode 1 shows the
            // coin screen and mode 2 the chest screen.
            if (levelComplete()) {
                MusicController.Instance.playPlumClip();
                state = GameState.LevelComplete;

                actCoinsForCompleteShow = LevelManager.Instance.getCoins();

                // Recorded now, because the boost may expire before the coin animation decides
                // whether to show the doubling.
                if (LevelManager.Instance.getActPointsBoost() > 1)
                    completeWithBoost = true;

                LevelManager.Instance.setPassedForLevel(boardId);
                var subHeroMode = LevelManager.Instance.getSubHeroMode();
                if (subHeroMode == 1)
                    completeShowRoutine =
                        StartCoroutine(showCompleteCanvas());
                else if (subHeroMode == 2)
                    completeShowRoutine =
                        StartCoroutine(showCompleteChestBoard());
                return;
            }

            doRockAvalanche = true;
        } else {
            removeAllLinks();
            for (var i = 0; i < chosenDots.Count; i++)
                if (chosenDots[i] != null)
                    chosenDots[i].setNormalScale();

            bigActionType = BigActionType.None;
            state = GameState.None;

            refreshUndoButtonState();
            enableHintButton();
        }

        linkList.Clear();
        chosenDots.Clear();

        // Only a committed chain that leaves dots on the board starts the settling coroutine.
        if (doRockAvalanche) {
            MusicController.Instance.playPlumClip();
            rockFallDots.Clear();
            StartCoroutine(prepareBoardAfterMove());
        }
    }

    /// <summary>
    /// Runs the settling phases in order: a short delay, the straight fall until dotsFallEnded,
    /// then the step-driven slide until rockFallEnded. Only then does the state return to None and
    /// the move's end time get recorded, so endTimesList gains one entry per completed move for
    /// animateUndo to read.
    /// </summary>
    private IEnumerator prepareBoardAfterMove() {
        dotsFallEnded = false;
        rockFallEnded = false;

        yield return new WaitForSeconds(fallDelayTime);

        StartCoroutine(makeDotsFallDownTweens());
        while (dotsFallEnded == false) yield return new WaitForSeconds(fallDelayTime);

        StartCoroutine(makeRockFallTweensFromDef());
        while (rockFallEnded == false) yield return new WaitForSeconds(fallDelayTime);

        state = GameState.None;

        endTimesList.Add(
            Time.time); // zapisanie czasu zakonczenia ruchu, rpzydatny do odtwarzania w odpowiednich proporcjach przy Undo

        if (bigActionType == BigActionType.Move || bigActionType == BigActionType.Hint)
            bigActionType = BigActionType.None;

        refreshUndoButtonState();
        enableHintButton();

        findNextProperMove();

        activeDots = dotsOnBoard();
        // Running out of moves is checked first: with zero moves left the counter jumps.
        // Otherwise, when no dot has a same-coloured neighbour, the undo and hint buttons jump.
        if (remainMoves == 0) {
            state = GameState.LackOfMove;
            lackOfMoveRoutine = StartCoroutine(showLackOfMoveEffect());
        } else if (anyMoveAvailable() == false) {
            state = GameState.LackOfProperMove;
            StartCoroutine(showLackOfMoveEffect(false));
        }
    }

    /// <summary>
    /// Starts endless jump tweens tagged with ids, which useUndo and useHint kill by id; the OnKill
    /// callbacks tween each element back to anchored y 0. After 0.5 s the no-move window opens if
    /// its setting is 100 or more.
    /// </summary>
    private IEnumerator showLackOfMoveEffect(bool withRemainText = true) {
        if (withRemainText)
            remainMovesText.rectTransform.DOJumpAnchorPos(new Vector2(0, 0), 30.0f, 10, 6.0f).SetLoops(-1)
                .SetId("lackOfMove")
                .OnKill(rewindRemainTextPos);
        else if (standardBoard) {
            undoButton.rectTransform().DOJumpAnchorPos(new Vector2(0, 0), 10.0f, 5, 3.0f).SetLoops(-1)
                .SetId("undoButtonJump")
                .OnKill(rewindUndoButtonPos);
            hintButton.rectTransform().DOJumpAnchorPos(new Vector2(0, 0), 7.0f, 4, 3.0f).SetLoops(-1)
                .SetId("hintButtonJump")
                .OnKill(rewindHintButtonPos);
        } else
            undoButtonChest.rectTransform().DOJumpAnchorPos(new Vector2(0, 0), 10.0f, 5, 3.0f).SetLoops(-1)
                .SetId("undoButtonJump")
                .OnKill(rewindUndoButtonPos);
        yield return new WaitForSeconds(0.5f);
        if (LevelManager.Instance.showNoMoveWindowOn() >= 100) openNoMoveWindow();
        yield return null;
    }

    private void rewindRemainTextPos() {
        if (remainMovesText != null) {
            remainMovesText.rectTransform.DOAnchorPosY(0, 0.5f);
        } else {
        }
    }

    private void rewindUndoButtonPos() {
        if (standardBoard) {
            if (undoButton != null)
                undoButton.rectTransform().DOAnchorPosY(0, 0.5f);
        } else {
            if (undoButtonChest != null)
                undoButtonChest.rectTransform().DOAnchorPosY(0, 0.5f);
        }
    }

    private void rewindHintButtonPos() {
        if (hintButton != null) {
            hintButton.rectTransform().DOAnchorPosY(0, 0.5f);
        } else {
        }
    }


    /// <summary>
    /// Each dot records its current position. removeLastPositionsFromPrevList pops that entry after
    /// an undo, so each dot's history length follows the number of moves.
    /// </summary>
    private void saveAllDotsCoords() {
        for (int elem = 0, dotsCount = dotsList.Count; elem < dotsCount; elem++) {
            var dot = dotsList[elem];
            if (dot != null) dot.addActualPositionToPrevList();
        }
    }

    private void removeLastPositionsFromPrevList() {
        for (int elem = 0, dotsCount = dotsList.Count; elem < dotsCount; elem++) {
            var dot = dotsList[elem];
            if (dot != null) dot.removeLastPrevPositionFromList();
        }
    }

    private void showAllHidenDots() {
        for (int elem = 0, dotsCount = dotsList.Count; elem < dotsCount; elem++) {
            var dot = dotsList[elem];
            if (dot != null && dot.IsAvail() == false) {
            }
        }
    }

    private void showAllDotsMoveHistory() {
        for (int elem = 0, dotsCount = dotsList.Count; elem < dotsCount; elem++) {
            var dot = dotsList[elem];
            if (dot != null) dot.showPrevPositions();
        }
    }

    /// <summary>
    /// Clears each chain cell in board before hiding its dot, so levelComplete and the fall code
    /// see the cells as empty.
    /// </summary>
    private void hideAllMoveDots() {
        for (var i = 0; i < chosenDots.Count; i++) {
            var dot = chosenDots[i];
            board[dot.getRow(), dot.getCol()] = 0;

            if (dot != null) dot.hideDot();
        }
    }

    /// <summary>
    /// Reuses a stopped system from undoEffectPool, moving it to the dot and calling Play. When
    /// none has stopped, it instantiates a new one at the dot and adds it to the pool, and no Play
    /// call is made here. Either way the start colour is the dot's colour.
    /// </summary>
    private void runUndoEffect(Dot myDot) {
        var effTransform = myDot.getMyTransform();
        var globalEffPos = effTransform.TransformPoint(Vector3.zero);
        var isPlayReady = false;

        var crackParticleSystem = getFreeUndoParticleSystem();
        if (crackParticleSystem == null) {
            var effect = Instantiate(undoEffect, globalEffPos, Quaternion.identity);
            crackParticleSystem = effect.GetComponent<ParticleSystem>();
            undoEffectPool.Add(crackParticleSystem);
            effect.transform.SetParent(effectsContainer);
        } else {
            isPlayReady = true;
        }

        if (crackParticleSystem != null) {
            crackParticleSystem.startColor = myDot.getDotColor();
            if (isPlayReady) {
                crackParticleSystem.gameObject.transform.position = globalEffPos;
                crackParticleSystem.Play();
            }
        }
    }

    /// <summary>
    /// Same pooling as runUndoEffect, with one burst per chain dot taken from crackEffectPool.
    /// </summary>
    private void runCrackEffect() {
        for (var i = 0; i < chosenDots.Count; i++) {
            var myDot = chosenDots[i];
            if (myDot != null) {
                var effTransform = myDot.getMyTransform();
                var globalEffPos = effTransform.TransformPoint(Vector3.zero);
                var isPlayReady = false;

                var crackParticleSystem = getFreeParticleSystem();
                if (crackParticleSystem == null) {
                    var effect = Instantiate(crackEffect, globalEffPos, Quaternion.identity);
                    crackParticleSystem = effect.GetComponent<ParticleSystem>();
                    crackEffectPool.Add(crackParticleSystem);
                    effect.transform.SetParent(effectsContainer);
                } else {
                    isPlayReady = true;
                }

                if (crackParticleSystem != null) {
                    crackParticleSystem.startColor = myDot.getDotColor();
                    if (isPlayReady) {
                        crackParticleSystem.gameObject.transform.position = globalEffPos;
                        crackParticleSystem.Play();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first system in the pool that has stopped playing, or null when every one is
    /// still busy.
    /// </summary>
    private ParticleSystem getFreeParticleSystem() {
        for (int i = 0, sysCount = crackEffectPool.Count; i < sysCount; i++) {
            var partSystem = crackEffectPool[i];
            if (partSystem.isStopped) return partSystem;
        }

        return null;
    }

    private ParticleSystem getFreeUndoParticleSystem() {
        for (int i = 0, undosCount = undoEffectPool.Count; i < undosCount; i++) {
            var partSystem = undoEffectPool[i];
            if (partSystem.isStopped) return partSystem;
        }

        return null;
    }

    /// <summary>
    /// Destroys the link objects but leaves the linkList entries; callers clear the list
    /// afterwards.
    /// </summary>
    private void removeAllLinks() {
        for (var i = 0; i < linkList.Count; i++) {
            var linkToRemove = linkList[i];
            if (linkToRemove != null) Destroy(linkToRemove.gameObject);
        }
    }

    #endregion

    #region CheckMoves

    //******************************* Sprawdzanie mozliwosci ruchow *******************************

    private int findDotAtChosenList(Dot dotToCheck) {
        for (var i = 0; i < chosenDots.Count; i++) {
            var dot = chosenDots[i];
            if (dot.getRow() == dotToCheck.getRow() && dot.getCol() == dotToCheck.getCol()) return i;
        }

        return -1;
    }

    // wyswietla aktualne w ruchu kropki
    private void showChosenDots() {
        for (var i = 0; i < chosenDots.Count; i++) {
            var dot = chosenDots[i];
        }
    }

    #endregion

    #region ManageDots

    //******************************** Tworzenie kulek, polaczen, odleglosci ******************************

    private void initializeAllDots() {
        // Creates one dot per cell holding a colour number of 1 or more; empty cells get neither a
        // dot nor a hole.
        for (var i = 0; i < boardSize; i++)
        for (var j = 0; j < boardSize; j++)
            if (board[i, j] >= 1)
                initializeDotFromPrefab(i, j, board[i, j]);
    }

    /// <summary>
    /// Places a dot, with a hole beneath it, at the cell's local position, 1.1 units apart. Row 2,
    /// column 3 gives y = 1.4 - 2 x 1.1 = -0.8 and x = -1.65 + 3 x 1.1 = 1.65, the same values that
    /// getRowForPosition and getColForPosition map back.
    /// </summary>
    private void initializeDotFromPrefab(int row, int col, int colorNum) {
        var goDot = Instantiate(dotPrefab, dotPrefab.transform.position, Quaternion.Euler(0, 0, 0));
        var goDotHole = Instantiate(dotHolePrefab, dotHolePrefab.transform.position, Quaternion.Euler(0, 0, 0));

        var yPos = 0f;
        var xPos = 0f;

        yPos = 1.4f - row * dotsDistance;
        xPos = -1.65f + col * dotsDistance;

        var dotPos = new Vector3(xPos, yPos, 0);

        goDot.transform.parent = boardContainer;
        goDot.transform.localRotation = Quaternion.Euler(0, 0, 0);
        goDot.transform.localPosition = dotPos;

        goDotHole.transform.parent = boardContainer;
        goDotHole.transform.localPosition = dotPos;

        var dot = goDot.GetComponent<Dot>();
        if (dot != null) {
            // Colour numbers start at 1, so colour 3 takes colorsPallete[2].
            dot.setDot(row, col, colorNum, colorsPallete[colorNum - 1]);

            if (LevelManager.Instance.daltoOn())
                dot.setDaltoSprite(daltoSprites[colorNum - 1]);

            dotsList.Add(dot);
            dot.showDotTweens();
        }
    }

    /// <summary>
    /// Puts the link at the midpoint of the two cell centres and turns it by the row and column
    /// differences. The same row stays at 0 degrees and the same column turns 90. The down-right
    /// and up-left diagonals turn 315, and the other diagonals 45. Diagonals get 0.3 instead of
    /// 0.14 as the x scale, to span the longer gap.
    /// </summary>
    private Link initializeLinkFromPrefab(int rowFrom, int colFrom, int rowTo, int colTo, int colorNum) {
        var goLink = Instantiate(linkPrefab, linkPrefab.transform.position, Quaternion.Euler(0, 0, 0));

        var linkXpos = (xCoords[colFrom] + xCoords[colTo]) / 2;
        var linkYpos = (yCoords[rowFrom] + yCoords[rowTo]) / 2;
        var linkPos = new Vector3(linkXpos, linkYpos, 0);
        float angle = 0;
        var scaleY = 0.14f;

        if (Mathf.Abs(rowTo - rowFrom) == 1) {
            if (colFrom == colTo) angle = 90;
            else if (rowTo > rowFrom && colTo > colFrom || rowTo < rowFrom && colTo < colFrom) {
                angle = 315;
                scaleY = 0.3f;
            } else if (rowTo > rowFrom && colTo < colFrom || rowTo < rowFrom && colTo > colFrom) {
                angle = 45;
                scaleY = 0.3f;
            }
        }

        goLink.transform.parent = boardContainer;
        goLink.transform.localRotation = Quaternion.Euler(0, 0, angle);
        goLink.transform.localPosition = linkPos;
        goLink.transform.localScale = new Vector3(scaleY, goLink.transform.localScale.y, 1);

        var link = goLink.GetComponent<Link>();
        if (link != null) link.setLink(rowFrom, colFrom, rowTo, colTo, colorsPallete[colorNum - 1]);

        return link;
    }

    /// <summary>
    /// A squared grid distance of at most 2 covers the eight surrounding cells. (1,1) and (2,2)
    /// give 1 + 1 = 2 and pass; (1,1) and (1,3) give 4 and fail.
    /// </summary>
    private bool areNeighbours(int dot1_X, int dot1_Y, int dot2_X, int dot2_Y) {
        var distance = Mathf.Pow(Mathf.Abs(dot2_X - dot1_X), 2) + Mathf.Pow(Mathf.Abs(dot2_Y - dot1_Y), 2);
        return distance <= 2;
    }

    private int dotsOnBoard() {
        var count = 0;

        for (var i = 0; i < boardSize; i++)
        for (var j = 0; j < boardSize; j++)
            if (board[i, j] != 0)
                count++;

        return count;
    }

    public bool levelComplete() {
        for (var i = 0; i < boardSize; i++)
        for (var j = 0; j < boardSize; j++)
            if (board[i, j] != 0)
                return false;

        return true; // wszystkie pola sa puste, koniec gry - poziom ukonczony
    }

    /// <summary>
    /// True only while cells remain and no moves are left.
    /// </summary>
    public bool isLackOfMove() {
        if (!levelComplete() && remainMoves == 0) return true;
        return false;
    }

    /// <summary>
    /// Looks for any occupied cell that has a same-coloured cell among its eight neighbours; empty
    /// cells are skipped, so zeros never pair.
    /// </summary>
    public bool anyMoveAvailable() {
        for (var i = 0; i < boardSize; i++)
        for (var j = 0; j < boardSize; j++)
            if (board[i, j] != 0)
            {
                var boardElem = board[i, j];
                if (theSameDotAtNeighbours(boardElem, i, j))
                    return true;
            }

        return false;
    }

    /// <summary>
    /// Scans the whole board, skipping the checked cell itself, and accepts cells at most one row
    /// and one column away.
    /// </summary>
    public bool theSameDotAtNeighbours(int color, int checkRow, int checkCol) {
        for (var i = 0; i < boardSize; i++)
        for (var j = 0; j < boardSize; j++) {
            if (i == checkRow && j == checkCol) continue;

            if (board[i, j] == color)
                if (Mathf.Abs(i - checkRow) <= 1 && Mathf.Abs(j - checkCol) <= 1)
                    return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the position recorded at start; it is not updated as dots fall.
    /// </summary>
    public Vector2 getDotsPosFromBoard(int row, int col) {
        return boardPos[row, col];
    }

    /// <summary>
    /// Finds dots by the Dot tag, so it must run after initializeAllDots; it records each dot's
    /// world position under its cell.
    /// </summary>
    private void initDotsPosArray() {
        var dotsTab = GameObject.FindGameObjectsWithTag("Dot");

        for (var i = 0; i < dotsTab.Length; i++) {
            var dotScr = dotsTab[i].GetComponent<Dot>();
            if (dotScr != null) {
                var row = dotScr.getRow();
                var col = dotScr.getCol();
                boardPos[row, col] = new Vector2(dotScr.gameObject.transform.position.x,
                    dotScr.gameObject.transform.position.y);
            }
        }
    }

    /// <summary>
    /// Column centres step by 1.1 from -1.65 and row centres by -1.1 from 1.4, matching
    /// initializeDotFromPrefab.
    /// </summary>
    private void initGameBoardCoords() {
        if (boardSize == 4) {
            xCoords = new float[4];
            yCoords = new float[4];

            xCoords[0] = -1.65f;
            xCoords[1] = -0.55f;
            xCoords[2] = 0.55f;
            xCoords[3] = 1.65f;

            yCoords[0] = 1.4f;
            yCoords[1] = 0.3f;
            yCoords[2] = -0.8f;
            yCoords[3] = -1.9f;
        }
    }

    /// <summary>
    /// Colour number n maps to index n - 1; ten colours are defined.
    /// </summary>
    private void initColorsPallete() {
        colorsPallete[0] = new Color32(255, 82, 82, 255); // czerwony
        colorsPallete[1] = new Color32(119, 237, 141, 255); // zielony
        colorsPallete[2] = new Color32(72, 229, 255, 255); // jasnoniebieski
        colorsPallete[3] = new Color32(255, 226, 82, 255); // zolty
        colorsPallete[4] = new Color32(255, 131, 62, 255); // pomaranczowy
        colorsPallete[5] = new Color32(163, 105, 90, 255); // brazowy
        colorsPallete[6] = new Color32(143, 88, 214, 255); // filetowy
        colorsPallete[7] = new Color32(255, 156, 222, 255); // rozowy
        colorsPallete[8] = new Color32(62, 146, 237, 255); // ciemnoniebieski
        colorsPallete[9] = new Color32(40, 163, 140, 255); // morski / khaki
    }

    #endregion

    #region FallAndRockFall

    //*********************************************** Spadanie kropek ************************************************************

    private bool anyDotsFallDown() {
        // Moves every column down by at most one cell per call: scanning upward from the bottom,
        // each empty cell takes the value above it and that cell is emptied. It returns true when
        // a coloured value moved, so repeated calls stop once every column is packed.
        var anyToFallCount = 0;
        for (var col = 0; col < boardSize; col++)
        for (var row = boardSize - 1; row >= 1; row--)
            if (board[row, col] == 0) {
                if (board[row - 1, col] > 0) anyToFallCount++;
                board[row, col] = board[row - 1, col];
                board[row - 1, col] = 0;
            }

        return anyToFallCount > 0;
    }

    /// <summary>
    /// First tells each dot how many rows to fall, by counting empty cells below it from the bottom
    /// up. A column holding 3, 0, 2, 0 from top to bottom makes the 2 fall one row and the 3 fall
    /// two. It then compacts board one step per fallDelayTime until anyDotsFallDown reports no
    /// movement, and sets dotsFallEnded.
    /// </summary>
    public IEnumerator makeDotsFallDownTweens() {
        var somethingFallDown = true;

        for (var col = 0; col < boardSize; col++) {
            var count = 0;
            for (var row = boardSize - 1; row >= 0; row--)
                if (board[row, col] == 0 && row >= 1)
                    count++;
                else if (count > 0) {
                    // upadanie elementu na wskazana pozycje
                    var foundDot = findDotByCoords(row, col);
                    if (foundDot != null) foundDot.fallDown(count);
                }
        }

        while (somethingFallDown) {
            yield return new WaitForSeconds(fallDelayTime);
            somethingFallDown = anyDotsFallDown();
        }

        dotsFallEnded = true;
    }

    /// <summary>
    /// Asks LevelManager for the board definition of each slide step, given the current occupancy.
    /// </summary>
    private IEnumerator makeRockFallTweensFromDef() {
        dotsInMove.Clear();
        var actBoardDef = getActBoardDefinition();

        var afterRockFallSteps = LevelManager.Instance.getAfterRockFallSituation(actBoardDef);
        // With no steps returned, nothing slides and the phase ends at once.
        if (afterRockFallSteps == null || afterRockFallSteps.Count == 0) {
            rockFallEnded = true;
            yield break;
        }

        var lastBoardDef = afterRockFallSteps[afterRockFallSteps.Count - 1]; // definicja po rockFall (powinna byc szczesliwa)

        var splitchar = new[] {','};
        var tmpDotsList = lastBoardDef.Split(splitchar);
        var idx = 1; // numeracja kropek 1...n*n

        // In the final definition, position idx holds the original index of the dot that ends
        // there, so a value that differs from its position marks a sliding dot. On 4x4, a 7 at
        // position 11 means the dot from row 1, column 2 ends at row 2, column 2. Its cell in
        // every step definition becomes its tween path.
        for (var i = 0; i < tmpDotsList.Length; i++) {
            var dotVal = int.Parse(tmpDotsList[i]);
            if (dotVal > 0) // kropka sa tylko w tablicy definicji generowanej, zobowiazania
                if (dotVal != idx) // jesli pozycja kropki nie jest tam gdzie powinna spasc
                {
                    // to musi to byc jedna z kropek spadajacych "lawina" z tych co nie maja prowadzenia pionowego
                    var myDot = findRockFallDotByIndex(dotVal);
                    if (myDot != null) {
                        dotsInMove.Add(myDot);
                        var movePlaces = new List<Place>();

                        // dla kazdego etapu zbierz pozycje na ktore musi spasc
                        for (var step = 1; step <= afterRockFallSteps.Count; step++) {
                            var actDef =
                                afterRockFallSteps[step - 1]; // definicja planszy albo po spadnieciu kulki albo po lawinie
                            var dotPlace =
                                getPositionInList(actDef,
                                    dotVal); // pozycja na ktorej znalazla sie w definicji spadajaca kulka/bryla
                            if (dotPlace != null) movePlaces.Add(dotPlace);
                        }

                        // A dot that appears in no step gets no tween.
                        if (movePlaces.Count > 0) myDot.runRockFallTween(movePlaces);
                    }
                }

            idx++;
        }

        var allRockFallEnds = false;
        while (allRockFallEnds == false) {
            yield return new WaitForSeconds(fallDelayTime);
            allRockFallEnds = checkAllRockFallEnds();
        }

        rockFallEnded = true;
    }

    /// <summary>
    /// True once no sliding dot reports a running tween; an empty list passes at once.
    /// </summary>
    private bool checkAllRockFallEnds() {
        for (var i = 0; i < dotsInMove.Count; i++) {
            var dot = dotsInMove[i];
            if (dot != null)
                if (dot.getRockFallRunning())
                    return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the cell where value appears in a step definition, converting its 1-based position
    /// to a row and column; returns null if the value is absent.
    /// </summary>
    private Place getPositionInList(string stepBoardDef, int value) {
        var splitchar = new[] {','};
        var tmpDotsList = stepBoardDef.Split(splitchar);
        var idx = 1;
        for (var i = 0; i < tmpDotsList.Length; i++) {
            if (int.Parse(tmpDotsList[i]) == value) {
                var dotPlace = getDotPlaceByIndex(idx);
                return dotPlace;
            }

            idx++;
        }

        return null;
    }

    private IEnumerator makeRockFallTweens() {
        Debug.Log("Board przed RockFall");
        showBoard();
        rockFallDots.Clear();

        var continueRockFall = true;
        while (continueRockFall) {
            vanishRockFallDots();

            var rocks = findRocksToFall();
            Debug.Log("Lawina - potencjalne kropki count=" + rocks.Count);
            showDotsList(rocks);

            if (rocks.Count >= 1) {
                rocks = chooseRocksToFall(rocks);
                Debug.Log("Lawina - wybrane kropki count=" + rocks.Count + " juz spada: " + rockFallDots.Count);
                showDotsList(rocks);

                for (var i = 0; i < rocks.Count; i++) rockFallDots.Add(rocks[i]);
            }

            if (rockFallDots.Count > 0) {
                runRockFallTweens();

                var allDotsChangeColumns = false;
                while (allDotsChangeColumns == false) {
                    yield return new WaitForSeconds(fallDelayTime);
                    allDotsChangeColumns = checkAllDotsChangeColumns();
                }

                continueRockFall = true;
            } else {
                continueRockFall = false;
            }
        }

        rockFallEnded = true;
    }

    private void clearBoard() {
        // czyszczenie tablicy przed analiza - musi byc tutaj aby nie wyrzucac przed koniecznoscia zaakutalizowania wartosci, jesl tego nie ma to wywala petle bo animacja wchodzi na te same
        for (var row = 0; row < boardSize; row++)
        for (var col = 0; col < boardSize; col++)
            board[col, row] = 0;
    }


    /// <summary>
    /// Rebuilds board only from the visible dots' current coordinates, so hidden dots leave zeros.
    /// </summary>
    private void actualizeBoardFromDotsSituation() {
        clearBoard();

        for (int elem = 0, dotsCount = dotsList.Count; elem < dotsCount; elem++) {
            var dot = dotsList[elem];
            if (dot != null && dot.IsAvail()) board[dot.getRow(), dot.getCol()] = dot.getColor();
        }
    }

    // jako wartosc zwraca liczbe zmodyfikowanych danych
    private int actualizeDotsAccordingPositions() {
        // Counts dots whose world position now lies within checkPositionBound of a different cell
        // centre, and moves their coordinates there. A dot between cells matches no centre and
        // keeps its old cell until it arrives.
        var noMoveInProgress =
            true; // czy kulki nie wykonuja ruchow (jesli tak to trzeba je cofnac do prgu i zablokowac dzialanie)
        var foundDotsCount = 0;

        for (int i = 0, dotsCount = dotsList.Count; i < dotsCount; i++) {
            var dot = dotsList[i];
            if (dot != null && dot.IsAvail()) {
                var newRow = getRowForPosition(dot.gameObject.transform.position.y);
                var newCol = getColForPosition(dot.gameObject.transform.position.x);

                if (newRow >= 0 && newCol >= 0) {
                    if (dot.getRow() != newRow || dot.getCol() != newCol) {
                        // pozycja na planszy przesunela sie, kulka wpadla w odpowiedni rejon
                        dot.setCoords(newRow, newCol);
                        foundDotsCount++;
                    }
                }
                else {
                    noMoveInProgress = false;
                }
            }
        }

        return foundDotsCount;
    }


    /// <summary>
    /// Maps a y value to rows 0 to 3 only within 0.1 of 1.4, 0.3, -0.8 or -1.9; for example, 0.35
    /// gives row 1 and 0.5 gives -1.
    /// </summary>
    private int getRowForPosition(float pos) {
        if (Mathf.Abs(pos - 1.4f) <= checkPositionBound)
            return 0;

        if (Mathf.Abs(pos - 0.3f) <= checkPositionBound)
            return 1;

        if (Mathf.Abs(pos - (-0.8f)) <= checkPositionBound)
            return 2;

        if (Mathf.Abs(pos - (-1.9f)) <= checkPositionBound)
            return 3;

        return -1;
    }

    /// <summary>
    /// Same scheme for columns, with centres -1.65, -0.55, 0.55 and 1.65; -0.6 gives column 1 and 0
    /// gives -1.
    /// </summary>
    private int getColForPosition(float pos) {
        if (Mathf.Abs(pos - (-1.65f)) <= checkPositionBound)
            return 0;

        if (Mathf.Abs(pos - (-0.55f)) <= checkPositionBound)
            return 1;

        if (Mathf.Abs(pos - 0.55f) <= checkPositionBound)
            return 2;

        if (Mathf.Abs(pos - 1.65f) <= checkPositionBound)
            return 3;

        return -1;
    }

    private void vanishRockFallDots() {
        for (var i = rockFallDots.Count - 1; i >= 0; i--) {
            var rock = rockFallDots[i];
            if (rock.isFallEnded() == false) checkMyRockFallEnded(rock);

            if (rock.isFallEnded())
                rockFallDots.Remove(rock);
        }
    }

    private void checkMyRockFallEnded(RockFallElem myRock) {
        var rockDot = myRock.moveDot;
        if (myRock.posY() != rockDot.getCol()) {
            myRock.setActPosY(rockDot.getCol());
            var row = rockDot.getRow();

            var moveNowhere = false;

            for (var rowidx = row + 1; rowidx < boardSize; rowidx++)
                if (board[rowidx, rockDot.getCol()] == 0) {
                    moveNowhere = true;
                    break;
                }

            if (moveNowhere == false) myRock.setFallEnded();
        }
    }

    private bool checkRockFallAtColumn(int col) {
        for (var i = rockFallDots.Count - 1; i >= 0; i--) {
            var rock = rockFallDots[i];
            if (rock.isFallEnded() == false)
                if (rock.moveDot.getCol() == col)
                    return true;
        }

        return false;
    }

    private bool checkAllDotsChangeColumns() {
        for (var i = 0; i < rockFallDots.Count; i++) {
            var rock = rockFallDots[i];
            if (rock.isFallEnded()) continue;

            if (rock.moveDot != null)
                if (rock.moveDot.getCol() == rock.posY())
                    return false;
        }

        return true;
    }

    private void runRockFallTweens() {
        for (var i = 0; i < rockFallDots.Count; i++) {
            var rockDown = rockFallDots[i];
            if (rockDown.isFallEnded() || rockDown.moveForced) continue;

            var columnFreedom = rockDown.destCol; // kolumna na ktora rockDot chce spasc
            var countDotsOver = 0; // ilosc kropek nad chciana kolumna
            var countDotsForced = 0; // ilosc wymuszonych zmian kolumny

            for (var j = 0; j < rockFallDots.Count; j++) {
                if (i == j) continue;
                var tmpDot = rockFallDots[j];
                if (tmpDot.isFallEnded()) continue;


                if (tmpDot.moveForced)
                    if (tmpDot.moveDot.getCol() == tmpDot.destCol)
                        continue; // tego nie trzeba bo dzialo sie za wczesniej, pomijamy

                if (columnFreedom != tmpDot.destCol) {
                    // tmpDot nie spada na kolumne nasza, ale moze zmienic kolumne w kierunku naszej 
                    if (tmpDot.moveDot.getCol() == columnFreedom)
                        countDotsForced++;
                }
                else {
                    // spada na nasza kolumne, a wiec nie bedzie blokady jesli rockDot.moveDot.getRow() < tmpDot.moveDot.getRow() - idzie jako pierwszy
                    if (tmpDot.moveDot.getRow() > rockDown.moveDot.getRow())
                        countDotsOver++;
                }
            }

            var dotsBalance = countDotsOver - countDotsForced;
            for (var row = boardSize - 1; row >= 0; row--)
                if (board[row, columnFreedom] > 0)
                    dotsBalance++;

            rockDown.endRow = 3 - dotsBalance;
        }

        for (var idx = 0; idx < rockFallDots.Count; idx++) {
            var rockDown = rockFallDots[idx];
            if (rockDown.isFallEnded()) continue;

            if (rockDown.moveForced) continue;

            var myDot = rockDown.moveDot;
            if (myDot != null) {
                rockDown.moveForced = true;
                myDot.runRockFallTween(rockDown.getFallDir(), rockDown.endRow);
            }
        }
    }

    /// <summary>
    /// Turns a 1-based row-major index into a cell and returns the visible dot there, or null.
    /// </summary>
    private Dot findRockFallDotByIndex(int idx) {
        var myPlace = getDotPlaceByIndex(idx);
        if (myPlace != null) {
            var myDot = findDotByCoords(myPlace.Row, myPlace.Col);
            return myDot;
        }

        return null;
    }

    /// <summary>
    /// Index 1 is row 0, column 0, and counting runs along each row; on 4x4, index 6 is row 1,
    /// column 1. Returns null beyond boardSize squared.
    /// </summary>
    private Place getDotPlaceByIndex(int destIdx) {
        var idx = 1;
        for (var i = 0; i < boardSize; i++)
        for (var j = 0; j < boardSize; j++) {
            if (idx == destIdx) {
                var place = new Place(i, j);
                return place;
            }

            idx++;
        }

        return null;
    }

    /// <summary>
    /// Only visible dots match, so a hidden dot that kept its coordinates is never returned.
    /// </summary>
    private Dot findDotByCoords(int row, int col) {
        for (int dotIdx = 0, dotsCount = dotsList.Count; dotIdx < dotsCount; dotIdx++) {
            var dot = dotsList[dotIdx];
            if (dot != null && dot.IsAvail())
                if (dot.getRow() == row && dot.getCol() == col)
                    return dot;
        }

        return null;
    }

    private List<RockFallElem> findRocksToFall() {
        var retList = new List<RockFallElem>();

        for (var col = 0; col < boardSize; col++) // kolejna kolumna pod uwage
        {
            if (checkRockFallAtColumn(col)) continue; // jesli jest wykrojenie na te kolumne to nie mozna toczyc

            var breakCol = false;
            for (var row = 0; row < boardSize - 1; row++) // od gory do dolu sprawdzaj czy sa jakies kolizje
            {
                if (board[row, col] > 0) {
                    breakCol = true;
                    if (board[row + 1, col] > 0) {
                        Place leftPlace = null;
                        Place rightPlace = null;

                        if (col >= 1) // jesli mozna spasc po lewej to sprawdz czy wolne
                        {
                            var leftCol = col - 1;
                            if (board[row, leftCol] == 0 && board[row + 1, leftCol] == 0)
                                leftPlace = new Place(row + 1, leftCol);
                        }

                        if (col < boardSize - 1) // jesli mozna spasc po prawej to sprawdz czy wolne
                        {
                            var rightCol = col + 1;
                            if (board[row, rightCol] == 0 && board[row + 1, rightCol] == 0)
                                rightPlace = new Place(row + 1, rightCol);
                        }

                        if (leftPlace != null || rightPlace != null) {
                            var myDot = findDotByCoords(row, col); // znajdz kolko z danego obszaru
                            retList.Add(new RockFallElem(row, col, leftPlace, rightPlace, myDot));
                        }
                    }
                }

                if (breakCol) break; // jesli wykryto lawine to juz wiecej nie bedzie toczyc cos za ta kulka co sie torczy
            }
        }

        return retList;
    }

    private List<RockFallElem> chooseRocksToFall(List<RockFallElem> tmp) {
        var retList = new List<RockFallElem>();

        var destList = new List<Place>(); // docelowa lista pozycji kropek ktore beda znajdowac na koncu ruchu
        // najpierw dopuszczam ruchy w lewo i porownuje by nie bylo dublujacej sie pozycji.
        // jesli wystapi dublujaca sie pozycja to odrzuca element ktory mial spasc w prawo
        // potem dopuszczam ruchy w prawo i odrzuca te w prawo jesli obie dublowalyby pozycje

        for (var i = tmp.Count - 1; i >= 0; i--) {
            var rock = tmp[i];
            var leftPos = rock.getLeftPlace();
            if (leftPos != null) {
                destList.Add(leftPos);
                rock.setFallDirection(FallDirection.Left);
                rock.destCol = leftPos.Col;
                retList.Add(rock);
            }
        }

        for (var i = 0; i < tmp.Count; i++) {
            var rock = tmp[i];
            if (retList.Contains(rock))
                continue;

            var rightPos = rock.getRightPlace();
            if (rightPos != null) {
                var repeatPos = false;

                for (var j = 0; j < destList.Count; j++) {
                    var prevDestPos = destList[j];
                    if (rightPos.Row == prevDestPos.Row && rightPos.Col == prevDestPos.Col) repeatPos = true;
                }

                if (!repeatPos) {
                    destList.Add(rightPos);
                    rock.setFallDirection(FallDirection.Right);
                    rock.destCol = rightPos.Col;
                    retList.Add(rock);
                }
            }
        }

        return retList;
    }

    #endregion

    #region ShowBoardDotsDebug

    //************************************* Debug Show Methods *********************************

    private void showBoard() {
        for (var i = 0; i < boardSize; i++) {
            var line = " ";
            for (var j = 0; j < boardSize; j++) line = line + board[i, j] + " ";
        }
    }

    private void showDotsList(List<RockFallElem> rocks) {
        for (var i = 0; i < rocks.Count; i++) {
            var rDot = rocks[i];
        }
    }

    #endregion

    // **************************** MENU ****************************


    private IEnumerator backToMenuWithFadeOutEffect() {
        if (fadeInOutImage != null) {
            fadeInOutCanvas.SetActive(true);
            fadeInOutImage.DOFade(1, 0.6f).SetEase(Ease.Linear);
        }

        var AO = SceneManager.LoadSceneAsync("MainMenuHero", LoadSceneMode.Single);
        AO.allowSceneActivation = false;

        yield return new WaitForSeconds(0.6f);

        AO.allowSceneActivation = true;
    }

    /// <summary>
    /// Returns to the menu scene with menu music and no click sound; the completion sequences end
    /// here.
    /// </summary>
    public void backToBoardMenu() {
        MusicController.Instance.switchGameToMainMusic();
        SceneManager.LoadScene("MainMenuHero");
    }

    public void backToMenu() {
        MusicController.Instance.playClickClip();
        MusicController.Instance.switchGameToMainMusic();
        SceneManager.LoadScene("MainMenuHero");
    }

    /// <summary>
    /// Kills every tween, including the endless jumps, before reloading the active scene, so that
    /// no tween is left targeting a destroyed object.
    /// </summary>
    public void restartLevel() {
        DOTween.KillAll();
        LevelManager.sessRestarts += 1;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    #region SolvingPuzzle

    /// <summary>
    /// Takes the first solution whose onGoodWay accepts the moves made, and uses its move at index
    /// actMoves.Count. After 2 moves, a 5-move solution yields its third move. When no solution
    /// matches, nextProperMove is left null, and makeHintMove answers that with undos.
    /// </summary>
    private void findNextProperMove() {
        Solution goodSolution = null;

        for (int i = 0, solsCount = allSolutions.Count; i < solsCount; i++) {
            var sol = allSolutions[i];
            if (sol.onGoodWay(actMoves)) {
                goodSolution = sol;
                break;
            }
        }

        if (goodSolution == null) {
            nextProperMove = null;
        } else {
            // A solution already played to its end has no next move.
            if (goodSolution.solutionMoves.Count <= actMoves.Count) {
                nextProperMove = null;
                return;
            }

            var nextMove = goodSolution.solutionMoves[actMoves.Count];
                
            if (nextMove != null) {
                lastProperMoveNumber = actMoveNumber;
                nextProperMove = nextMove;
            } else {
                nextProperMove = null;
            }
        }
    }

    private void showAllSolutions() {
        for (var i = 0; i < allSolutions.Count; i++) allSolutions[i].showSolution();
    }

    private void sortAllSolutions() {
        // sortowanie kropek na kolejnych miejscach na moves - do uzyskania wiekszej szybkosci znajdowania wlasciwej drogi

        for (var i = 0; i < allSolutions.Count; i++) {
            var sol = allSolutions[i];
            var moves = sol.solutionMoves;

            // setOrygString runs before each sort, in the same order addToActMoves uses, so stored
            // moves and played moves compare alike.
            for (var j = 0; j < moves.Count; j++) {
                moves[j].setOrygString();
                moves[j].moveDots.Sort(new PlaceComparer());
            }
        }
    }

    #endregion

    #region Hints

    //******************************* HINT ************************************

    public void useHint() {
        // Hints are not offered on the chest board. Coins are checked before the no-move cleanup,
        // so a short balance only opens the shop.
        if (WindowsManager.Instance != null && WindowsManager.Instance.anyHangWindowIsOpen()) return;
        if (standardBoard == false) return; // w tym poziomie nie dziala

        var tmpCoins = LevelManager.Instance.getCoins();
        if (tmpCoins < HINT_PRICE) {
            openShopWindow();
            return;
        }

        if (state == GameState.LackOfMove) {
            hideNoMoveWindow();
            DOTween.Kill("lackOfMove");
        }

        if (state == GameState.LackOfProperMove) {
            hideNoMoveWindow();
            DOTween.Kill("undoButtonJump");
            DOTween.Kill("hintButtonJump");
        }

        // Set before the coroutine starts, so useUndo leaves it as Hint and manual taps stay
        // blocked for the whole replay.
        bigActionType = BigActionType.Hint;

        LevelManager.Instance.changeCoinsQuantity(-HINT_PRICE);
        LevelManager.sessHints += 1;

        MusicController.Instance.playUseHintClip();
        refreshCoinsQuantityLabels();

        state = GameState.WaitingForHintEnd;
        disableHintButton();
        disableUndoButton();
        StartCoroutine(makeHintMove());
    }

    /// <summary>
    /// Undoes moves free of charge until a matching solution yields a next move, re-checking every
    /// 0.4 s while the undo animations finish. It then touches the move's cells in their stored
    /// order, 0.2 s apart, through addDotToMove, which links each dot only to a neighbour of the
    /// previous one. Finally it commits with makeMove.
    /// </summary>
    private IEnumerator makeHintMove() {
        yield return new WaitForSeconds(0.3f);

        while (nextProperMove == null) {
            useUndo(false);
            yield return new WaitForSeconds(0.4f);
        }

        yield return new WaitForSeconds(0.3f);

        if (nextProperMove != null) {
            var orygMoveDots = nextProperMove.getOrygMoveDots();

            for (var i = 0; i < orygMoveDots.Count; i++) {
                var myPlace = orygMoveDots[i];
                var myDot = findDotByCoords(myPlace.Row, myPlace.Col);
                if (myDot != null) addDotToMove(myDot, false);

                yield return new WaitForSeconds(0.2f);
            }


            yield return new WaitForSeconds(0.6f);
            makeMove();
        } else {
            state = GameState.None;
            bigActionType = BigActionType.None;
            refreshUndoButtonState();
            enableHintButton();
        }

        yield return null;
    }

    #endregion

    #region SetThemeListeners

    //**************************** Hard Coded methods ******************************

    private void setActualSkin() {
        // Instantiates the current theme's background prefab; with no ThemeManager the scene keeps
        // its default look.
        if (ThemeManager.Instance == null) return;

        var mySkinRes = ThemeManager.Instance.getActualTheme();

        if (mySkinRes != null) {
            var skinPrefab = mySkinRes.getPrefabResource();
            mySkin = Instantiate(skinPrefab, skinPrefab.transform.position, Quaternion.Euler(0, 0, 0));

            // For a theme marked bet-only, every child sprite named Surprise is hidden.
            if (mySkinRes.isBetOnly())
            {
                var sprites = mySkin.GetComponentsInChildren<SpriteRenderer>();
                foreach (var sprite in sprites)
                    if (sprite.gameObject.name.Equals("Surprise"))
                        sprite.gameObject.SetActive(false);
            }

            setSkinSize();
        }
    }

    /// <summary>
    /// Position and scale come from ThemeManager, with the same factor on x and y.
    /// </summary>
    private void setSkinSize() {
        if (mySkin != null) {
            mySkin.transform.position = new Vector3(0, ThemeManager.Instance.getBackgroundVertPos(), 0);
            mySkin.transform.localScale = new Vector3(ThemeManager.Instance.getBackgroundScale(),
                ThemeManager.Instance.getBackgroundScale(), 1);
        } else {
        }
    }

    #endregion

    #region CompleteCanvas

    //********************************* CompleteBoard *****************************

    private void showGamePlayCanvas() {
        if (boardContainer != null) boardContainer.gameObject.SetActive(true);

        if (gamePlayCanvas != null) gamePlayCanvas.SetActive(true);
    }

    private void hideGamePlayCanvas() {
        if (gamePlayCanvas != null) gamePlayCanvas.SetActive(false);
    }

    private void hideCompleteCanvas() {
        if (completeBoardCanvas != null) completeBoardCanvas.SetActive(false);
    }

    #endregion

    #region ShopImplementation

    //*************************** Shop Window Cameo methods *******************************

    public void afterBuyCoffee() {
        StartCoroutine(afterBuyCoffeeCoroutine());
    }

    /// <summary>
    /// Closes the shop, then shows the thanks window half a second later.
    /// </summary>
    private IEnumerator afterBuyCoffeeCoroutine() {
        closeShopWindow();
        yield return new WaitForSeconds(0.5f);
        if (UIManager.Instance != null) UIManager.Instance.showThanksForCoffeeWindow();
    }

    public void afterBuySpins(int spinsQuantity) {
        StartCoroutine(afterBuySpinsCoroutine(spinsQuantity));
    }

    private IEnumerator afterBuySpinsCoroutine(int spinsQuantity) {
        closeShopWindow();

        yield return null;
    }

    public void afterBuyCoins(int coinsQuantity) {
        StartCoroutine(afterBuyCoinsCoroutine(coinsQuantity));
    }

    /// <summary>
    /// Closes the shop and plays the award animation. The balance itself is not changed here; only
    /// its label is refreshed from LevelManager during the animation.
    /// </summary>
    private IEnumerator afterBuyCoinsCoroutine(int coinsQuantity) {
        closeShopWindow();
        yield return StartCoroutine(showCoinsAwardEffectFromAd(coinsQuantity));
    }

    public void afterShowAd() {
        StartCoroutine(afterShowAdCoroutine());
    }

    /// <summary>
    /// Credits the fixed ad reward before closing the shop and playing the same award animation.
    /// </summary>
    private IEnumerator afterShowAdCoroutine() {
        LevelManager.Instance.changeCoinsQuantity(LevelManager.COINS_FROM_AD);

        closeShopWindow();
        yield return StartCoroutine(showCoinsAwardEffectFromAd(LevelManager.COINS_FROM_AD));
    }


    /// <summary>
    /// Shrinks the coin and the panel to 5 percent, fades the ad coins canvas in, then pops both to
    /// full size. A local integer is counted from 0 to the award over 0.6 s with DOTween and copied
    /// to the text each frame until it equals the award, for example 0 up to 50. After 1.5 s the
    /// label is refreshed and everything shrinks and fades out.
    /// </summary>
    private IEnumerator showCoinsAwardEffectFromAd(int coinsQuantity) {
        var fullCoinsAward = coinsQuantity;

        yield return new WaitForSeconds(0.5f);

        adLargeCoinObject.transform.localScale = new Vector3(0.05f, 0.05f, 1f);
        adCoinsAwardPanel.transform.localScale = new Vector3(0.05f, 0.05f, 1f);
        adCoinsAwardText.text = string.Empty;

        var adCoinsCanvasGroup = adCoinsCanvas.GetComponent<CanvasGroup>();
        if (adCoinsCanvasGroup != null) adCoinsCanvas.SetActive(true);
        adCoinsCanvasGroup.DOFade(1f, 0.7f);

        yield return new WaitForSeconds(0.5f);

        scaleUpFadeIn(adLargeCoinObject, 0.9f, 1f, Ease.OutBack);
        scaleUpFadeIn(adCoinsAwardPanel.gameObject, 0.8f, 1f, Ease.OutBack);

        yield return new WaitForSeconds(0.3f);

        MusicController.Instance.playDrawCoinsClip();
        var worldPos = Vector3.zero;
        var effect = Instantiate(coinsEffect, worldPos, Quaternion.identity);

        var tmpCoinsAward = 0;
        DOTween.To(() => tmpCoinsAward, x => tmpCoinsAward = x, fullCoinsAward, 0.6f);

        var valueSet = false;
        while (valueSet == false) {
            yield return new WaitForEndOfFrame();
            adCoinsAwardText.text = tmpCoinsAward.ToString();
            if (fullCoinsAward == tmpCoinsAward) valueSet = true;
        }

        yield return new WaitForSeconds(1.5f);

        refreshCoinsQuantityLabels();

        scaleDownFadeOut(adLargeCoinObject, 0.5f, 0.05f);
        scaleDownFadeOut(adCoinsAwardPanel.gameObject, 0.5f, 0.05f);

        yield return new WaitForSeconds(0.3f);

        adCoinsCanvasGroup.DOFade(0f, 0.7f);

        yield return new WaitForSeconds(0.8f);

        if (adCoinsCanvasGroup != null) adCoinsCanvas.SetActive(false);
    }

    /// <summary>
    /// Completion on the chest board: a random special avatar or the happy hero, a success text and
    /// no coins. It cross-fades gameplay to the completion canvas while the board shrinks to
    /// nothing, shows the chest key with a particle effect textured by it, then returns to the
    /// board menu.
    /// </summary>
    private IEnumerator showCompleteChestBoard() {
        yield return new WaitForSeconds(0.3f);

        var mySpecialBrain = LevelManager.Instance.getRandomSpecialBrain();
        if (mySpecialBrain != null)
            heroCompleteImage.sprite = mySpecialBrain;
        else
            heroCompleteImage.sprite = LevelManager.Instance.getActualHeroHappyAvatar();

        wowText.text = getRandomSuccessText();

        coinsAwardPanel.gameObject.SetActive(false);
        largeCoinObject.SetActive(false);

        var gamePlayCanvasGroup = gamePlayCanvas.GetComponent<CanvasGroup>();
        var completeCanvasGroup = completeBoardCanvas.GetComponent<CanvasGroup>();

        if (completeBoardCanvas != null) completeBoardCanvas.SetActive(true);

        var mySequence = DOTween.Sequence();
        mySequence.Append(gamePlayCanvasGroup.DOFade(0f, 0.7f)).Join(
            completeCanvasGroup.DOFade(1f, 0.7f));
        if (boardContainer != null) {
            boardContainer.DOScale(Vector3.zero, 0.3f);
            yield return new WaitForSeconds(0.3f);
            boardContainer.gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(0.5f);

        attributeImage.transform.localScale = new Vector3(0.05f, 0.05f, 1f);
        attributeImage.sprite = LevelManager.Instance.getActualChestKey();
        attributeImage.gameObject.SetActive(true);
        scaleUpFadeIn(attributeImage.gameObject, 0.9f, 1f, Ease.OutBack);

        MusicController.Instance.playDrawCoinsClip();

        yield return new WaitForSeconds(0.2f);

        var attrEffect = Instantiate(attributeEffect, Vector3.zero, Quaternion.identity);
        var partSystem = attrEffect.GetComponent<ParticleSystem>();
        var partSystemRender = attrEffect.GetComponent<ParticleSystemRenderer>();

        if (partSystemRender != null) {
            var attrImage = LevelManager.Instance.getActualChestKey();
            partSystemRender.material.mainTexture = attrImage.texture;
        }

        if (partSystem != null) partSystem.gameObject.transform.position = Vector3.zero;
        yield return new WaitForSeconds(1.6f);

        scaleDownFadeOut(attributeImage.gameObject, 0.5f, 0.05f);

        yield return new WaitForSeconds(0.5f);
        backToBoardMenu();
    }

    /// <summary>
    /// Completion on the standard board. The sequence is the same as the chest version, but it
    /// shows a coin award first and the hero attribute instead of a key.
    /// </summary>
    private IEnumerator showCompleteCanvas() {
        yield return new WaitForSeconds(0.3f);

        var mySpecialBrain = LevelManager.Instance.getRandomSpecialBrain();

        if (mySpecialBrain != null)
            heroCompleteImage.sprite = mySpecialBrain;
        else
            heroCompleteImage.sprite = LevelManager.Instance.getActualHeroHappyAvatar();

        wowText.text = getRandomSuccessText();

        // A repeated level hides the coin award; a new level starts it small, showing 0.
        if (repeatedLevel == false) {
            if (largeCoinObject != null) largeCoinObject.transform.localScale = new Vector3(0.05f, 0.05f, 1f);
            coinsAwardPanel.transform.localScale = new Vector3(0.05f, 0.05f, 1f);
            coinsAwardPanel.gameObject.SetActive(true);
            coinsAwardText.text = "0";
        } else {
            largeCoinObject.SetActive(false);
            coinsAwardPanel.gameObject.SetActive(false);
        }

        var gamePlayCanvasGroup = gamePlayCanvas.GetComponent<CanvasGroup>();
        var completeCanvasGroup = completeBoardCanvas.GetComponent<CanvasGroup>();

        if (completeBoardCanvas != null) completeBoardCanvas.SetActive(true);

        var mySequence = DOTween.Sequence();
        mySequence.Append(gamePlayCanvasGroup.DOFade(0f, 0.7f)).Join(
            completeCanvasGroup.DOFade(1f, 0.7f));
        if (boardContainer != null) {
            boardContainer.DOScale(Vector3.zero, 0.3f);
            yield return new WaitForSeconds(0.3f);
            boardContainer.gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(0.5f);

        if (repeatedLevel == false) {
            scaleUpFadeIn(largeCoinObject, 0.9f, 1f, Ease.OutBack);
            scaleUpFadeIn(coinsAwardPanel.gameObject, 0.8f, 1f, Ease.OutBack);

            MusicController.Instance.playDrawCoinsClip();
            yield return new WaitForSeconds(0.3f);

            var worldPos = Vector3.zero;
            var effect = Instantiate(coinsEffect, worldPos, Quaternion.identity);

            var coinsSingleAward = LevelManager.Instance.getActualBoardCoinsSingleAward();

            var tmpCoinsAward = 0;
            // Counts a local integer up to the single award over 0.6 s; the loop below copies it
            // to the text each frame until the full value is reached.
            DOTween.To(() => tmpCoinsAward, x => tmpCoinsAward = x, coinsSingleAward, 0.6f);

            var valueSet = false;
            while (valueSet == false) {
                yield return new WaitForEndOfFrame();
                coinsAwardText.text = tmpCoinsAward.ToString();
                if (coinsSingleAward == tmpCoinsAward) valueSet = true;
            }

            // If the boost was active at completion, the panel pulses and the shown amount
            // doubles, for example 20 to 40; this changes only the text.
            if (completeWithBoost) {
                yield return new WaitForSeconds(0.6f);
                var myTween = coinsAwardPanel.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.6f).SetLoops(1, LoopType.Yoyo)
                    .SetEase(Ease.OutBack);

                var boostEffectObj = Instantiate(boostEffect, worldPos, Quaternion.identity);
                MusicController.Instance.playDrawCoinsClip();

                yield return new WaitForSeconds(0.3f);
                tmpCoinsAward *= 2; // bost 2x
                coinsAwardText.text = tmpCoinsAward.ToString();
                yield return new WaitForSeconds(1.7f);
            } else {
                yield return new WaitForSeconds(1f);
            }

            scaleDownFadeOut(largeCoinObject, 0.5f, 0.05f);
            scaleDownFadeOut(coinsAwardPanel.gameObject, 0.5f, 0.05f);
        }

        yield return new WaitForSeconds(0.5f);

        yield return new WaitForSeconds(0.1f);
        attributeImage.transform.localScale = new Vector3(0.05f, 0.05f, 1f);
        // The attribute is fetched with false for the displayed sprite and with true for the
        // particle texture.
        attributeImage.sprite = LevelManager.Instance.getActualHeroAttribute(false);
        attributeImage.gameObject.SetActive(true);
        scaleUpFadeIn(attributeImage.gameObject, 0.9f, 1f, Ease.OutBack);

        MusicController.Instance.playDrawCoinsClip();

        yield return new WaitForSeconds(0.2f);

        var attrEffect = Instantiate(attributeEffect, Vector3.zero, Quaternion.identity);
        var partSystem = attrEffect.GetComponent<ParticleSystem>();
        var partSystemRender = attrEffect.GetComponent<ParticleSystemRenderer>();

        if (partSystemRender != null) {
            var attrImage = LevelManager.Instance.getActualHeroAttribute(true);
            partSystemRender.material.mainTexture = attrImage.texture;
        }

        if (partSystem != null) partSystem.gameObject.transform.position = Vector3.zero;
        yield return new WaitForSeconds(1.6f);

        scaleDownFadeOut(attributeImage.gameObject, 0.5f, 0.05f);

        yield return new WaitForSeconds(0.5f);
        backToBoardMenu();
    }

    /// <summary>
    /// Shrinks with InBack easing and, when the object has an Image, fades it to transparent over
    /// the same time in parallel.
    /// </summary>
    private void scaleDownFadeOut(GameObject obj, float tweenTime, float endScale) {
        var mySequence = DOTween.Sequence();
        var scaleTween = obj.transform.DOScale(new Vector3(endScale, endScale, 1f), tweenTime)
            .SetEase(Ease.InBack);
        mySequence.Append(scaleTween);

        var image = obj.GetComponent<Image>();
        if (image != null) {
            var imgTween = image.DOFade(0f, tweenTime).SetEase(Ease.Linear);
            mySequence.Join(imgTween);
        }
    }

    /// <summary>
    /// With an Image, a 0.2 s fade-in is appended and the scale is joined to it, so both start
    /// together; without one, only the scale runs.
    /// </summary>
    private void scaleUpFadeIn(GameObject obj, float tweenTime, float endScale, Ease easeMode = Ease.OutBack) {
        var mySequence = DOTween.Sequence();
        var image = obj.GetComponent<Image>();

        if (image != null) {
            var imgTween = image.DOFade(1f, 0.2f).SetEase(Ease.Linear);
            mySequence.Append(imgTween);
        }

        var scaleTween = obj.transform.DOScale(new Vector3(endScale, endScale, 1f), tweenTime)
            .SetEase(easeMode);

        mySequence.Join(scaleTween);
    }

    /// <summary>
    /// Encodes occupancy, not colours: each occupied cell writes its 1-based row-major index and
    /// each empty cell writes 0, comma-separated. On 4x4 with only cells 1, 2 and 16 occupied, the
    /// string is 1,2,0,...,0,16. The result is passed to getAfterRockFallSituation.
    /// </summary>
    private string getActBoardDefinition() {
        var coordVal = 1;
        var definitionBuilder = new StringBuilder();

        for (var row = 0; row < boardSize; row++)
        for (var col = 0; col < boardSize; col++) {
            var addVal = coordVal;
            if (board[row, col] == 0) addVal = 0;

            if (definitionBuilder.Length == 0) definitionBuilder.Append(addVal);
            else definitionBuilder.Append(",").Append(addVal);

            coordVal++;
        }

        return definitionBuilder.ToString();
    }

    #endregion

    #region Windows

    //**************************************** Exit / Options Windows ************************************************

    public void openExitWindow() {
        // Refused while an action runs, or while selecting or waiting; allowed from None and the
        // two no-move states. It closes the other hanging windows, the no-move window and the
        // how-to window, shows the plain bar, and blurs the dots only if no hanging window was
        // open beforehand.
        if (bigActionType != BigActionType.None) return;
        if (state != GameState.None && state != GameState.LackOfMove && state != GameState.LackOfProperMove) return;

        if (WindowsManager.Instance.isActualOpen(exitWindow)) return;
        var anyHangingWindow = WindowsManager.Instance.anyHangWindowIsOpen();
        closeOtherWindows();

        hideNoMoveWindow();
        if (showHowToWindow) closeHowToWindow();
        showSimpleBelka();

        if (anyHangingWindow == false) showBlurAllDots();

        if (hangWindowMask != null) hangWindowMask.enabled = true;

        MusicController.Instance.playClickClip();
        // Places the window at y 5.4 before WindowsManager moves it over 2.62 s using the same
        // distance.
        const float moveDistance = 5.4f;
        const float moveTime = 2.62f;
        var newPos = exitWindow.transform.position;
        newPos.y = moveDistance;
        exitWindow.transform.position = newPos;

        WindowsManager.Instance.showHangingWindow(exitWindow, moveDistance, moveTime);
        disableHintButton();
        disableUndoButton();

        // The back action now closes this window instead of opening it again.
        if (UIManager.Instance != null) UIManager.Instance.backFunc = closeExitWindow;
    }

    /// <summary>
    /// Reverses openExitWindow: hides the window and mask, restores the boost display, unblurs the
    /// dots, re-enables the buttons and points back at the exit window again.
    /// </summary>
    public void closeExitWindow() {
        MusicController.Instance.playClickClip();

        WindowsManager.Instance.hideHangingWindow();
        if (hangWindowMask != null) hangWindowMask.enabled = false;

        refreshCoinsBoostLabels();

        hideBlurAllDots();
        enableHintButton();
        refreshUndoButtonState();

        if (UIManager.Instance != null) UIManager.Instance.backFunc = openExitWindow;
    }

    /// <summary>
    /// Same guards and steps as openExitWindow, for the options window.
    /// </summary>
    public void openOptionsWindow() {
        if (bigActionType != BigActionType.None) return;
        if (state != GameState.None && state != GameState.LackOfMove && state != GameState.LackOfProperMove) return;

        if (WindowsManager.Instance.isActualOpen(optionsWindow)) return;
        var anyHangingWindow = WindowsManager.Instance.anyHangWindowIsOpen();
        MusicController.Instance.playClickClip();

        closeOtherWindows();
        hideNoMoveWindow();
        if (showHowToWindow) closeHowToWindow();
        showSimpleBelka();

        if (anyHangingWindow == false) showBlurAllDots();

        if (hangWindowMask != null) hangWindowMask.enabled = true;

        const float moveDistance = 5.4f;
        const float moveTime = 2.62f;
        var newPos = optionsWindow.transform.position;
        newPos.y = moveDistance;
        optionsWindow.transform.position = newPos;

        WindowsManager.Instance.showHangingWindow(optionsWindow, moveDistance, moveTime);
        disableHintButton();
        disableUndoButton();

        if (UIManager.Instance != null) UIManager.Instance.backFunc = closeOptionsWindow;
    }

    public void closeOptionsWindow() {
        WindowsManager.Instance.hideHangingWindow();
        if (hangWindowMask != null) hangWindowMask.enabled = false;

        refreshCoinsBoostLabels();

        hideBlurAllDots();
        enableHintButton();
        refreshUndoButtonState();

        if (UIManager.Instance != null) UIManager.Instance.backFunc = openExitWindow;
    }

    /// <summary>
    /// Opens only in a no-move state, and only when not already shown. When the setting reads
    /// exactly 100, it is toggled right after this showing and the settings icons are redrawn;
    /// other values stay as they are.
    /// </summary>
    private void openNoMoveWindow() {
        if (state != GameState.LackOfMove && state != GameState.LackOfProperMove) return;
        if (noMoveWindow.activeSelf) return;

        noMoveWindow.SetActive(true);
        if (LevelManager.Instance.showNoMoveWindowOn() == 100) {
            LevelManager.Instance.toggleShowNoMoveWindowState();
            setSettingsButtonsView();
        }
    }

    private void hideNoMoveWindow() {
        if (noMoveWindow.activeSelf) noMoveWindow.SetActive(false);
    }

    #endregion

    #region HowToWindow

    //**************************** How To Window ************************************

    private void openHowToWindow() {
        // Marks the tutorial done and saves it as soon as the window opens, so the window appears
        // only once even if it is never closed.
        if (howToWindow.gameObject.activeSelf) return;
        howToWindow.gameObject.SetActive(true);
        showHowToWindow = true;

        LevelManager.Instance.getTeacherStates().GamePlayTutorialDone = true;
        LevelManager.Instance.saveTeacherStates();

        if (UIManager.Instance != null) UIManager.Instance.backFunc = closeHowToWindow;
    }

    public void closeHowToWindow() {
        if (howToWindow.gameObject.activeSelf) {
            howToWindow.gameObject.SetActive(false);
            showHowToWindow = false;
        }

        if (UIManager.Instance != null) UIManager.Instance.backFunc = openExitWindow;
    }

    #endregion

    #region ShopWindow

    /// <summary>
    /// Allowed in None and the no-move states, and only when the shop is not already open; the
    /// shop's own buttons were wired to closeShopWindow in initShopWindow.
    /// </summary>
    public void openShopWindow() {
        if (state != GameState.None && state != GameState.LackOfMove && state != GameState.LackOfProperMove) return;
        if (shopWindow.activeSelf) return;

        hideNoMoveWindow();
        if (showHowToWindow) closeHowToWindow();

        closeOtherWindows();
        MusicController.Instance.playClickClip();
        shopWindow.SetActive(true);
        shopController.showWindow();

        if (UIManager.Instance != null) UIManager.Instance.backFunc = closeShopWindow;
    }

    public void closeShopWindow() {
        MusicController.Instance.playClickClip();

        shopController.slideOutWindow();
        refreshCoinsBoostLabels();

        enableHintButton();
        refreshUndoButtonState();
        hideBlurAllDots();
        if (UIManager.Instance != null) UIManager.Instance.backFunc = openExitWindow;
    }

    private void closeOtherWindows() {
        WindowsManager.Instance.hideHangingWindow();
    }

    #endregion

    #region ToggleMusicEffects

    //*************************** Toggle Music, Sounds Effects ***************************

    public void toggleMusicButton() {
        MusicController.Instance.playClickClip();

        LevelManager.Instance.toggleMusicState();
        setSettingsButtonsView();
    }

    public void toggleEffectsButton() {
        MusicController.Instance.playClickClip();

        LevelManager.Instance.toggleSoundEffectsState();
        setSettingsButtonsView();
    }

    public void toggleShowNoMoveWindowButton() {
        MusicController.Instance.playClickClip();

        LevelManager.Instance.toggleShowNoMoveWindowState();
        setSettingsButtonsView();
    }

    /// <summary>
    /// Applies the new colour-blind mode to the existing dots at once.
    /// </summary>
    public void toggleDaltoButton() {
        MusicController.Instance.playClickClip();

        LevelManager.Instance.toggleDaltoState();
        setSettingsButtonsView();
        actualizeDaltoState();
    }

    /// <summary>
    /// Full opacity marks an option as on. When off, music and effects dim to alpha 70 and the
    /// colour-blind button to 120; the no-move tick shows for settings of 100 or more.
    /// </summary>
    private void setSettingsButtonsView() {
        if (LevelManager.Instance.musicOn())
            musicButtonImage.color = new Color32(255, 255, 255, 255);
        else
            musicButtonImage.color = new Color32(255, 255, 255, 70);

        if (LevelManager.Instance.soundEffectsOn())
            effectsButtonImage.color = new Color32(255, 255, 255, 255);
        else
            effectsButtonImage.color = new Color32(255, 255, 255, 70);

        if (LevelManager.Instance.daltoOn())
            daltonButtonImage.color = new Color32(255, 255, 255, 255);
        else
            daltonButtonImage.color = new Color32(255, 255, 255, 120);

        if (LevelManager.Instance.showNoMoveWindowOn() >= 100)
            showNoMoveWindowImage.sprite = tickNoMoveWindowSprite;
        else
            showNoMoveWindowImage.sprite = unTickNoMoveWindowSprite;
    }

    private void actualizeDaltoState() {
        var daltoState = LevelManager.Instance.daltoOn();

        for (int i = 0, dotsCount = dotsList.Count; i < dotsCount; i++) {
            var dot = dotsList[i];
            if (dot != null)
                if (daltoState)
                    dot.setDaltoSprite(daltoSprites[dot.getColor() - 1]);
                else
                    dot.disableDaltoSprite();
        }
    }

    #endregion

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so each of the six texts can be
    /// chosen.
    /// </summary>
    private string getRandomSuccessText() {
        string[] okTexts = {"Wow!", "Super!", "Awesome!", "Amazing!", "Perfect!", "Great!"};
        var randSucIdx = UnityEngine.Random.Range(0, okTexts.Length);
        return okTexts[randSucIdx];
    }

    /// <summary>
    /// Loads the shop prefab for the screen ratio: Ratio_5_4, Ratio_4_3 and Ratio_3_2 share one
    /// prefab, Ratio_18_5_9 has its own, and every other ratio uses the standard one. It rewires
    /// BackButton and LargeAreaButton to closeShopWindow, replacing their listeners, then parents
    /// the shop, inactive, under MenuCanvas or else Canvas, keeping its local layout.
    /// </summary>
    private void initShopWindow() {
        var ratioType = LevelManager.Instance.getRatioType();

        if (ratioType == RatioType.Ratio_5_4 || ratioType == RatioType.Ratio_4_3 || ratioType == RatioType.Ratio_3_2)
            shopWindow = Instantiate(Resources.Load("ShopWindowRatio5_4")) as GameObject;
        else if (ratioType == RatioType.Ratio_18_5_9)
            shopWindow = Instantiate(Resources.Load("ShopWindowRatio18_5_9")) as GameObject;
        else shopWindow = Instantiate(Resources.Load("ShopWindowStandard")) as GameObject;

        if (shopWindow == null) return;

        var buttonComps = shopWindow.GetComponentsInChildren<Button>();
        foreach (var b in buttonComps)
            if (b.name.Equals("BackButton") || b.name.Equals("LargeAreaButton")) {
                b.onClick.RemoveAllListeners();
                b.onClick.AddListener(closeShopWindow); // wlasciwe okienko sklepu - zeby sie wylaczalo
            }

        // hierarchia powstanie przy zaladowaniu nowej sceny, mozliwe ze bedzie trzeba dodac dynamicznie
        var canvasObj = GameObject.Find("MenuCanvas");
        if (canvasObj == null) canvasObj = GameObject.Find("Canvas");

        if (canvasObj != null) {
            shopWindow.transform.SetParent(canvasObj.transform, false);
            shopWindow.SetActive(false); // powinno byc wylaczone na kanwie w game play'u
        }
    }

    #region AdMob

    //***************************** AdMob *************************************

    public void toggleShowAd() {
        // Turning the banner on requires a network, and an offline alert is shown otherwise;
        // turning it off always works. The new preference is stored through LevelManager.
        var useBanner = LevelManager.Instance.getUseBannerState();
        if (useBanner == false) // jesli ma byc wlaczony to najpierw sprawdz dostep do Internetu
        {
            var internetAccess = checkInternetConnection();
            if (internetAccess == false) return; // jesli nie ma to sie nie udaje wlaczyc i wychodzi z funkcji
        }

        useBanner = !useBanner;
        LevelManager.Instance.setGamePlayBanner(useBanner);
        if (useBanner) showGamePlayAd();
        else hideGamePlayAd();
    }

    /// <summary>
    /// Shows the banner, shrinks and lifts the lower panel, moves the ad panel up, swaps the play
    /// button for pause and starts the coin timer.
    /// </summary>
    private void showGamePlayAd() {
        AdManager.Instance.showAdmobBanner();
        setLowerPanelSize();
        setAdPanelLocation();

        adPlayButton.SetActive(false);
        adPauseButton.SetActive(true);
        plusOneCoin.SetActive(false);
        adInfoText.SetActive(false);

        adTimerCoroutine = StartCoroutine(manageAdTimer());
    }

    /// <summary>
    /// Adds frame time every frame, clamped to 7 so that the equality test is reached exactly;
    /// adCoinImage fills in step, so 3.5 s fills half. At 7 s with a network, one coin is granted
    /// and the count restarts from 0. Without a network, hideGamePlayAd stops this coroutine.
    /// </summary>
    private IEnumerator manageAdTimer() {
        yield return new WaitForSeconds(.5f);

        while (true) {
            if (remainAdTime == 7f) {
                if (checkInternetConnection(false)) {
                    remainAdTime = 0;
                    StartCoroutine(showPlusOneCoin());
                    LevelManager.Instance.changeCoinsQuantity(1);
                    refreshCoinsQuantityLabels();
                } else {
                    hideGamePlayAd();
                }
            }

            remainAdTime += Time.deltaTime;
            if (remainAdTime > 7f) remainAdTime = 7f;

            adCoinImage.fillAmount = remainAdTime / 7f;

            yield return null;
        }
    }

    private IEnumerator showPlusOneCoin() {
        plusOneCoin.SetActive(true);
        yield return new WaitForSeconds(1f);
        plusOneCoin.SetActive(false);
    }

    /// <summary>
    /// With inGamePlay false, as called from OnDisable, only the banner is hidden. Otherwise the
    /// timer stops, the panels tween back, the play button returns and the info text shows for
    /// seven seconds.
    /// </summary>
    private void hideGamePlayAd(bool inGamePlay = true) {
        AdManager.Instance.hideAdmobBanner();

        if (inGamePlay) {
            if (adTimerCoroutine != null) StopCoroutine(adTimerCoroutine);
            revertLowerPanelSize();
            revertAdPanelLocation();

            adPlayButton.SetActive(true);
            adPauseButton.SetActive(false);
            plusOneCoin.SetActive(false);
            adInfoText.SetActive(true);
            Invoke("hideAdInfoText", 7f);
        }
    }

    private void hideAdInfoText() {
        if (adInfoText.activeSelf) adInfoText.SetActive(false);
    }

    /// <summary>
    /// Offsets 100 units from the stored base position rather than from the current one, so
    /// repeated calls do not accumulate.
    /// </summary>
    private void setAdPanelLocation() {
        var newPanelBasePos = adPanelBasePos + 100;
        DOTween.To(() => adPanelVertPos, x => adPanelVertPos = x, newPanelBasePos, 0.2f)
            .SetEase(Ease.Linear);
    }

    private void revertAdPanelLocation() {
        var oldPanelPos = adPanelBasePos;

        DOTween.To(() => adPanelVertPos, x => adPanelVertPos = x, oldPanelPos, 0.2f).SetEase(Ease.Linear);
    }

    private void revertLowerPanelSize() {
        var mySequence = DOTween.Sequence();

        if (standardBoard) {
            var oldPanelPos = lowerPanelBasePos;
            var tweenPos = DOTween.To(() => lowerPanelVertPos, x => lowerPanelVertPos = x, oldPanelPos, 0.2f)
                .SetEase(Ease.Linear);
            mySequence.Append(tweenPos).Join(lowerPanelRectTrans.DOScale(1f, 0.2f).SetEase(Ease.Linear));
        } else {
            var oldPanelPos = lowerPanelChestBasePos;
            var tweenPos = DOTween.To(() => lowerPanelChestVertPos, x => lowerPanelChestVertPos = x, oldPanelPos, 0.2f)
                .SetEase(Ease.Linear);
            mySequence.Append(tweenPos).Join(
                lowerPanelChestRectTrans.DOScale(1f, 0.2f).SetEase(Ease.Linear));
        }
    }

    /// <summary>
    /// Raises the active lower panel 60 units above its base and scales it to 0.75 over 0.2 s;
    /// revertLowerPanelSize restores both.
    /// </summary>
    private void setLowerPanelSize() {
        var mySequence = DOTween.Sequence();

        if (standardBoard) {
            var newPanelBasePos = lowerPanelBasePos + getLowerPanelRatioMinimizePos();
            var tweenPos = DOTween.To(() => lowerPanelVertPos, x => lowerPanelVertPos = x, newPanelBasePos,
                0.2f).SetEase(Ease.Linear);

            mySequence.Append(tweenPos).Join(lowerPanelRectTrans.DOScale(0.75f, 0.2f).SetEase(Ease.Linear));
        } else {
            var newPanelBasePos = lowerPanelChestBasePos + getLowerPanelRatioMinimizePos();
            var tweenPos = DOTween.To(() => lowerPanelChestVertPos, x => lowerPanelChestVertPos = x, newPanelBasePos,
                0.2f).SetEase(Ease.Linear);
            mySequence.Append(tweenPos).Join(
                lowerPanelChestRectTrans.DOScale(0.75f, 0.2f).SetEase(Ease.Linear));
        }
    }

    private float getLowerPanelRatioMinimizePos() {
        return 60f;
    }

    /// <summary>
    /// Relies on Application.internetReachability, which reports only whether a network route
    /// exists, not that a server answers; when offline it shows an alert unless told not to.
    /// </summary>
    private bool checkInternetConnection(bool offlineAlert = true) {
        if (Application.internetReachability != NetworkReachability.NotReachable) return true;

        if (offlineAlert) UIManager.Instance.showOfflineAlert();
        return false;
    }

    private void showAdTestState() {
        adTestState.text = AdManager.Instance.getAdmobState();
    }

    #endregion
}
