/*
 * Builds and drives a vertically scrolling list of achievement slots. Awake registers the back
 * handler and picks bounds and spacing by screen ratio. It then instantiates the theme skin,
 * measures how many world units one screen pixel spans, calls AchievManager to update
 * achievements, builds the bar color gradient, and creates one slot per achievement under a shared
 * container. Update reads EasyTouch gestures each frame: drags move the container directly, a
 * swipe end starts a tween toward a clamped position, and a new touch cancels that tween. Whenever
 * the container moves, slots entering the visible band grow and those leaving it shrink, tracked
 * by a parallel list of flags.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using HedgehogTeam.EasyTouch;

using DG.Tweening;


public class AchievsMan : MonoBehaviour
{
    private GameObject mySkin;

    #region Const
    // Public Achievs variables
    [SerializeField]
    private GameObject achievElemPrefab;
    [SerializeField]
    private GameObject achievCompleteElemPrefab;

    [SerializeField]
    private Transform slotsContainer;

    

    [SerializeField]
    private GameObject fadeInOutCanvas;

    [SerializeField]
    private Image fadeInOutImage;
    #endregion


    /// <summary>
    /// Maps an achievement counter divided by 100 to a bar color; Fixed mode gives constant bands
    /// instead of blended colors.
    /// </summary>
    Gradient pasekGradient; // prevent from colors out of range

    #region Const

    // Const scale values
    private const float BASE_SLOT_SCALE = 0.4f; 
    private const float SMALL_SLOT_SCALE = 0.2f;

    private const float BASE_SLOT_SCALE_18_5_9 = 0.34f;

    #endregion

    // Private states variables - swipe effect
    private bool runningSwipe = false;
    private float startTouchPosY;
    private float swipeStartPos;
    private float lastTouchDownPos;
    private float lastTouchDownTime;

    // Elementy achievów
    List<Transform> achievElemsList = new List<Transform>();
    /// <summary>
    /// Parallel to achievElemsList by index, so slot i's flag is slotsInCamera[i]; it lets scale
    /// tweens start only when a slot crosses the visible band's edge, not on every frame.
    /// </summary>
    List<bool> slotsInCamera = new List<bool>();



    // Boards Bounds
    private float upperBound = 29.5f;
    /// <summary>
    /// Lower clamp for the container's Y, applied together with upperBound in every move path.
    /// </summary>
    private float bottomBound;


    // scrren unit - for scrolling direct see the boards
    private float screenUnit;

    // Cuyent ratio type
    RatioType actRatioType = RatioType.Unknown;
    // Use this for initialization
    void Awake()
    {
        // listener
        if (UIManager.Instance != null) {
            // Only registered when a UIManager exists, so this scene still loads without it.
            UIManager.Instance.backFunc = backToMenu;
        }


        // On 18.5:9 screens the list is shorter on top, so the upper clamp drops from 29.5 to
        // 24.5.
        actRatioType = LevelManager.Instance.getRatioType();

        if (actRatioType == RatioType.Ratio_18_5_9) {
            upperBound = 24.5f;
        }

        setActualSkin();

        // Must run before any gesture is handled, because every move converts pixel deltas with
        // screenUnit.
        setScreenUnit();

        AchievManager.Instance.actualizeAchievments(false);

        // Has to precede initAchievElems, which evaluates pasekGradient for each slot and would
        // fail on a null gradient.
        initColorGradient();

        initAchievElems();
    }

    private void OnLevelWasLoaded(int level)
    {
        // Fades the overlay to transparent over 0.7 seconds, then deactivates its canvas.
        if (fadeInOutImage != null)
        {
            fadeInOutCanvas.SetActive(true);
            fadeInOutImage.DOFade(0f, 0.7f).SetEase(Ease.InCubic).OnComplete(hideFadeInOutCanvas);

        }
        else
        {

        }


    }

    private void hideFadeInOutCanvas() {
        fadeInOutCanvas.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // EasyTouch.current holds the gesture for this frame; each branch below keys on its type
        // and finger index.
        Gesture gesture = EasyTouch.current;

        // Avoid double touches
        if (gesture.touchCount > 1) {
            return;
        }

        if (gesture.type == EasyTouch.EvtType.On_SwipeEnd && gesture.fingerIndex == 0)
        {
            // Total vertical finger travel in pixels since the last touch down, not just this
            // frame's delta.
            float sumDeltaPos = gesture.position.y - lastTouchDownPos;

            if (!runningSwipe)
            {
                runningSwipe = true;



                // Example: 40 pixels upward with screenUnit 0.01 gives 0.4 world units, times 25
                // adds 10 to the container's Y before clamping.
                float finalMove = sumDeltaPos * screenUnit;

                float moveScaleValue = 25;

                float val = finalMove * moveScaleValue;


                // Set to the value of bounds if to much
                float finalPos = slotsContainer.position.y + val;

                if (finalPos < bottomBound)
                {
                    finalPos = bottomBound;
                }
                else if (finalPos > upperBound)
                {
                    finalPos = upperBound;
                }




                // The id lets a later touch start kill this tween by name, and OnComplete clears
                // runningSwipe so the next swipe end is accepted.
                slotsContainer.DOMoveY(finalPos, 1.5f).SetId("tweeningSwipe").OnComplete(endTwinningSwipe);
            }
        }
        else if (gesture.fingerIndex == 0 && (gesture.type == EasyTouch.EvtType.On_Swipe || gesture.type == EasyTouch.EvtType.On_TouchDown))
        {
            if (gesture.type == EasyTouch.EvtType.On_TouchDown && gesture.fingerIndex == 0)
            {
                // This position is the origin that the swipe-end branch measures total travel
                // from.
                lastTouchDownPos = gesture.position.y;
                lastTouchDownTime = Time.realtimeSinceStartup;
            }

            float aimMove = gesture.deltaPosition.y;

            // Drags follow the finger one to one: the frame's pixel delta becomes world units in
            // moveAchievs.
            if (aimMove != 0f)
            {
                moveAchievs(aimMove);

            }
        }
        else if (gesture.type == EasyTouch.EvtType.On_TouchStart && gesture.fingerIndex == 0)
        {
            // Touching during a glide stops the container where it is; clearing the flag is
            // needed, or the guard on runningSwipe would ignore every later swipe end.
            if (runningSwipe)
            {
                DOTween.Kill("tweeningSwipe");
                runningSwipe = false;
            }
        }

        // While the tween moves the container, no move method runs, so slot scales are rechecked
        // here each frame.
        if (runningSwipe) {
            checkSlotsEffect();
        }
    }

    void endTwinningSwipe()
    {
        runningSwipe = false;
    }


    // Check size changes of elements - depend on position
    private void checkSlotsEffect() {


        // Viewport Y from 0 to 0.92 counts as visible, so the top 8 percent of the screen already
        // counts as outside. Each slot starts a one-second scale tween only when its flag flips.
        for (int i = 0; i < achievElemsList.Count; i++) {

            Transform item = achievElemsList[i];

            Vector3 viewportPos = Camera.main.WorldToViewportPoint(item.position);

            if (viewportPos.y >= 0 && viewportPos.y <= 0.92f) {

                if (!slotsInCamera[i]) {

                    float scale = BASE_SLOT_SCALE;

                    if (actRatioType == RatioType.Ratio_18_5_9) {
                        scale = BASE_SLOT_SCALE_18_5_9;
                    }

                    item.DOScale(new Vector3(scale, scale, 1f), 1.0f);

                    slotsInCamera[i] = true;
                }

            } else {



                if (slotsInCamera[i]) {

                    item.DOScale(new Vector3(SMALL_SLOT_SCALE, SMALL_SLOT_SCALE, 1f), 1f);

                    slotsInCamera[i] = false;
                }

            }
        }
    }

    /// <summary>
    /// Same clamping as moveAchievs, but measured from startTouchPosY plus an absolute offset
    /// instead of from the current position.
    /// </summary>
    private void moveAchievsToValue(float moveSlotsValue, float actFingerPos) {
        // Set to the value of bounds if to much
        float finalPos = startTouchPosY + moveSlotsValue;
        if (finalPos < bottomBound) {
            finalPos = bottomBound;
        } else if (finalPos > upperBound) {
            finalPos = upperBound;
        }

        // only if values is different check slots
        if (finalPos != slotsContainer.position.y) {
            // X and Z are forced to 0 on every move, so the container only ever travels
            // vertically.
            slotsContainer.position = new Vector3(0f, finalPos, 0f);
            checkSlotsEffect();
        }
    }

    /// <summary>
    /// Converts a pixel delta to world units and clamps it. Scales are rechecked only if Y actually
    /// changed, so dragging against a bound does no work.
    /// </summary>
    private void moveAchievs(float moveScreenUnit) {
        float finalMove = moveScreenUnit * screenUnit;

        float val = finalMove;

        // Set to the value of bounds if to much
        float finalPos = slotsContainer.position.y + val;

        if (finalPos < bottomBound) {
            finalPos = bottomBound;
        }
        else if (finalPos > upperBound) {
            finalPos = upperBound;
        }

        // only if values is different check slots
        if (finalPos != slotsContainer.position.y) {
            slotsContainer.position = new Vector3(0f, finalPos, 0f);
            checkSlotsEffect();
        }
    }

    // Init achievment slots branch
    void initAchievElems() {
        List<Achievment> achievsList = AchievManager.Instance.getAchievmentsList();

        float verticalCellMove = 1.5f;

        if (actRatioType == RatioType.Ratio_18_5_9) {
            // Rows are 1.5 world units apart, or 1.3 on 18.5:9 screens.
            verticalCellMove = 1.3f; // some gap are to smal on 18_5:9 ratio so we must move them a bit
        }


        for (int i = 0, size = achievsList.Count; i < size; i++) {
            Achievment item = achievsList[i];

            GameObject newSlot;

            // A counter of exactly 100 marks a completed achievement and selects the completed
            // prefab.
            if (item.Counter == 100) {
                newSlot = Instantiate(achievCompleteElemPrefab, achievCompleteElemPrefab.transform.position, Quaternion.Euler(0, 0, 0));
            } else {
                 newSlot = Instantiate(achievElemPrefab, achievElemPrefab.transform.position, Quaternion.Euler(0, 0, 0));
            }

            // Base slot move variables depend on ratio type and device size diff - init on screen 3.0 and later more move
            float moveAimX = 0f;
            float moveAimY = 0f;

            // Rows stack downward from Y 4: for i = 3, 4 - 3 * 1.5 = -0.5, or 4 - 3 * 1.3 = 0.1 on
            // 18.5:9.
            moveAimY =  4f - (i * verticalCellMove);

            Vector3 newAimPos = new Vector3(newSlot.transform.position.x + moveAimX, moveAimY, 0f);


            // Parenting happens before setting localPosition, so newAimPos is applied relative to
            // the container.
            newSlot.transform.parent = slotsContainer;

            newSlot.transform.localRotation = Quaternion.Euler(0, 0, 0);
            newSlot.transform.localPosition = newAimPos;

            // Change star particle system layer
            MeshRenderer[] psRenderers = newSlot.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer psRenderer in psRenderers) {
                if (psRenderer != null) {
                    
                    // Child mesh renderers go to the Default sorting layer at order 3.
                    psRenderer.sortingLayerName = "Default";
                    psRenderer.sortingOrder = 3;
                    
                }
            }


            AchievElem elem = newSlot.GetComponent<AchievElem>();
            if (elem != null) {


                int counterState = item.Counter;
                elem.setAchievData( item.CategoryName, item.Description, counterState);

                // Check value depend on achiev counter
                float xPos = counterState / 100.0f;

                elem.setPasek( item.Counter, pasekGradient.Evaluate(xPos) );
            }

            // Added at the end of list
            achievElemsList.Add(newSlot.transform);
            // Check state of element
            Vector3 viewportPos = Camera.main.WorldToViewportPoint(newSlot.transform.position);
            
            // This first check uses the full viewport height 0 to 1, not the 0.92 band used while
            // scrolling. Visible slots keep the prefab scale except on 18.5:9 screens.
            if (viewportPos.y >= 0 && viewportPos.y <= 1f) {
                slotsInCamera.Add(true);

                if (actRatioType == RatioType.Ratio_18_5_9) {
                    newSlot.transform.localScale = new Vector3(BASE_SLOT_SCALE_18_5_9, BASE_SLOT_SCALE_18_5_9, 1);
                }
            }
            else {
                slotsInCamera.Add(false);

                


                // Slots that start off screen are shrunk to the small scale at once, without a
                // tween.
                newSlot.transform.localScale = new Vector3(SMALL_SLOT_SCALE, SMALL_SLOT_SCALE, 1);
            }
        }

    }

    #region Skin methods
    void setActualSkin() {
        // Without a ThemeManager no skin is created, and setSkinSize then does nothing because
        // mySkin stays null.
        if (ThemeManager.Instance == null) {
            return;
        }

        // sprawdzam czy mam przechowany aktualny skin
        Theme theme = ThemeManager.Instance.getActualTheme();

        if (theme != null) {
            GameObject skinPrefabResource = theme.getPrefabResource();

            // insantiate new skin
            mySkin = Instantiate(skinPrefabResource, skinPrefabResource.transform.position, Quaternion.Euler(0, 0, 0));

            // Bet-only themes hide every child sprite object named "Surprise".
            if (theme.isBetOnly()) {
                SpriteRenderer[] spRenderers = mySkin.GetComponentsInChildren<SpriteRenderer>();

                foreach (SpriteRenderer item in spRenderers) {
                    if (item.gameObject.name.Equals("Surprise")) {
                        item.gameObject.SetActive(false);
                    }
                }
            }


            setSkinSize();
        }

    }

    /// <summary>
    /// Sets skin size and vert position
    /// </summary>
    void setSkinSize() {
        if (mySkin != null) {
            // Position and scale both come from ThemeManager, so the skin matches that manager's
            // background settings.
            mySkin.transform.position = new Vector3(0f, ThemeManager.Instance.getBackgroundVertPos(), 0f);
            mySkin.transform.localScale = new Vector3(ThemeManager.Instance.getBackgroundScale(), ThemeManager.Instance.getBackgroundScale(), 1f);
        }
        else {

        }
    }
    #endregion

    // load to menu with fade screen
    IEnumerator backToMenuWithFadeOutEffect() {

        // Fades the overlay to opaque over 0.6 seconds while the menu scene loads in the
        // background.
        if (fadeInOutImage != null)
        {
            fadeInOutCanvas.SetActive(true);
            fadeInOutImage.DOFade(1f, 0.6f).SetEase(Ease.InCubic);
        }


        AsyncOperation AO = SceneManager.LoadSceneAsync("MainMenuHero");
        // Activation is held back until the 0.6 second wait ends, so the scene switches only after
        // the fade has run.
        AO.allowSceneActivation = false;

        yield return new WaitForSeconds(0.6f);

        AO.allowSceneActivation = true;

    }

    public void backToMenu() {
        // Loads the menu synchronously, without the fade path above.
        MusicController.Instance.playClickClip();
        SceneManager.LoadScene("MainMenuHero");
    }

    void setScreenUnit()
    {
        // The distance between the world points of screen pixels (0,0) and (1,0) is the world
        // width of one pixel; the move code also applies it to vertical deltas.
        Vector3 stPos = Camera.main.ScreenToWorldPoint(Vector3.zero);
        Vector3 dstPos = Camera.main.ScreenToWorldPoint(Vector3.right);
        screenUnit = Vector3.Distance(stPos, dstPos);
    }

    void initColorGradient()
    {
        pasekGradient = new Gradient();
        pasekGradient.mode = GradientMode.Fixed;


        // Five color keys at quarter steps, running from pure red at 0 to green at 1.
        GradientColorKey[] colorKey = new GradientColorKey[5];
        colorKey[0].color = Color.red;
        colorKey[0].time = 0.0f;

        colorKey[1].color = new Color32(219, 97, 97, 255); //219, 97, 97 - czerowny
        colorKey[1].time = 0.25f;

        colorKey[2].color = new Color32(255, 178, 85, 255);
        colorKey[2].time = 0.50f;

        colorKey[3].color = new Color32(255, 251, 110, 255); // 255, 251, 110 - yellow
        colorKey[3].time = 0.75f;

        colorKey[4].color = new Color32(160, 255, 120, 255);
        colorKey[4].time = 1f;

        // All alpha keys are 1, so the bar color is always fully opaque.
        GradientAlphaKey[] alphaKey = new GradientAlphaKey[5];
        alphaKey[0].alpha = 1f;
        alphaKey[0].time = 0.0f;

        alphaKey[1].alpha = 1f;
        alphaKey[1].time = 0.25f;

        alphaKey[2].alpha = 1f;
        alphaKey[2].time = 0.50f;

        alphaKey[3].alpha = 1f;
        alphaKey[3].time = 0.75f;

        alphaKey[4].alpha = 1f;
        alphaKey[4].time = 1f;


        pasekGradient.SetKeys(colorKey, alphaKey);
    }
}
