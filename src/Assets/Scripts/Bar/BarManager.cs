/*
 * Runs the swaying bars of hero brains, chests and board brains, each item a Rigidbody2D joined to
 * its handle by a Vectrosity line. Awake keeps one instance and caches rigidbodies, start heights,
 * scroll ends and screen bounds. Start then builds the lines and the touch band, so both must run
 * before the physics and input loops. FixedUpdate redraws the lines and pushes the bodies with the
 * device's sideways tilt, while Update turns one-finger horizontal swipes into clamped scrolling
 * of the active bar's handle pack. actBarType and the quantity setters decide which set every loop
 * touches, the center methods jump a pack toward a chosen item, and an open hanging window blocks
 * swipes.
 */
using System.Collections.Generic;
using UnityEngine;
using HedgehogTeam.EasyTouch;
using DG.Tweening;
using Vectrosity;

/// <summary>
/// Heroes works on hero brains and chests under mainHandlesPack; Boards works on board brains under
/// subHandlesPack.
/// </summary>
public enum BarType {Heroes, Boards}

public class BarManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later one destroys its own game object in Awake.
    /// </summary>
    public static BarManager Instance;
    public Camera uiCamera;

    /// <summary>
    /// Parent scrolled by swipes and center calls in Heroes mode; its screen position also anchors
    /// the swipe band.
    /// </summary>
    [SerializeField]
    private Transform mainHandlesPack;
    [SerializeField]
    private Transform subHandlesPack;

    /// <summary>
    /// Scroll ends of the main pack: the first hero handle and the last chest handle, so the chests
    /// extend the bar's right side.
    /// </summary>
    private Transform leftEnd;
    private Transform rightEnd;

    /// <summary>
    /// rightEndSub starts as the last board handle and becomes handlesSub[count - 1] in
    /// setSubBrainsQuantity.
    /// </summary>
    private Transform leftEndSub;
    private Transform rightEndSub;

    [SerializeField]
    private Texture2D lineTex;

    /// <summary>
    /// Index i in handles, brains, swingTimes, initPositions, rigidBodies and vectLines refers to
    /// the same hero; the Sub and Chest arrays pair up the same way.
    /// </summary>
    [SerializeField]
    private Transform[] handles = new Transform[LevelManager.BRAIN_HEROES];
    [SerializeField]
    private Transform[] brains = new Transform[LevelManager.BRAIN_HEROES];
    /// <summary>
    /// Time.fixedTime of the last physics step in which each hero brain moved sideways faster than
    /// 1.2; 0 until then.
    /// </summary>
    private float[] swingTimes = new float[LevelManager.BRAIN_HEROES];
    /// <summary>
    /// Local y of each item at wake, put back by showBrains(true).
    /// </summary>
    private float[] initPositions = new float[LevelManager.BRAIN_HEROES];
    private Rigidbody2D[] rigidBodies = new Rigidbody2D[LevelManager.BRAIN_HEROES];
    private VectorLine[] vectLines = new VectorLine[LevelManager.BRAIN_HEROES];

    [SerializeField]
    private Transform[] handlesSub = new Transform[LevelManager.MAX_BOARDS_PER_HERO];
    [SerializeField]
    private Transform[] brainsSub = new Transform[LevelManager.MAX_BOARDS_PER_HERO];
    private float[] initPositionsSub = new float[LevelManager.MAX_BOARDS_PER_HERO];
    private Rigidbody2D[] rigidBodiesSub = new Rigidbody2D[LevelManager.MAX_BOARDS_PER_HERO];
    private VectorLine[] vectLinesSub = new VectorLine[LevelManager.MAX_BOARDS_PER_HERO];

    [SerializeField]
    private Transform[] handlesChest = new Transform[LevelManager.CHESTS_QUANTITY];
    [SerializeField]
    private Transform[] chests = new Transform[LevelManager.CHESTS_QUANTITY];
    private float[] initPositionsChest = new float[LevelManager.CHESTS_QUANTITY];
    private Rigidbody2D[] rigidBodiesChest = new Rigidbody2D[LevelManager.CHESTS_QUANTITY];
    private VectorLine[] vectLinesChest = new VectorLine[LevelManager.CHESTS_QUANTITY];

    /// <summary>
    /// Loops over drawing, forces and show/hide stop at these counts; items past them are left as
    /// they are.
    /// </summary>
    private int subBrainsQuantity = LevelManager.MAX_BOARDS_PER_HERO;
    private int showingBrainsQuantity = LevelManager.BRAIN_HEROES;
    private int showingChestsQuantity = LevelManager.CHESTS_QUANTITY;
    private BarType actBarType = BarType.Heroes;

    /// <summary>
    /// Replaced in Awake by initLeftRightBounds, so these starting values hold only until then.
    /// </summary>
    private float leftBound = -2.15f;
    private float rightBound = 2.15f;
    /// <summary>
    /// Screen-pixel y band in which touches may scroll, set in setSwipeBound.
    /// </summary>
    private float swipeUpperBound;
    private float swipeBottomBound;
    /// <summary>
    /// World units per screen pixel along x, turning a swipe's pixel delta into a pack move.
    /// </summary>
    private float screenUnit;
    /// <summary>
    /// Lines are built at twice this width.
    /// </summary>
    private float lineThickness = 12f;
    private bool firstLoop = true;
    /// <summary>
    /// Copy of the saved tutorial flag; while false, moveBrainsBar watches for the main pack
    /// passing x = -5.
    /// </summary>
    private bool heroesSwipeDone = true;
    private bool isHangWindow = false;
    private GameObject actHangWindow = null;
    /// <summary>
    /// False makes the Boards bar ignore swipes; setSubBrainsQuantity derives it from board count
    /// and screen ratio.
    /// </summary>
    private bool allowSubBarMove = true;



    void Awake()
    {
        // A second manager leaves the first in place and removes itself before touching any state.
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        // Order matters: saveInitPositions aligns handles to their brains before Start copies
        // their positions into the lines, and the scroll ends it sets are used by every later
        // move.
        setLineThickness();

        saveInitPositions();
        initLeftRightBounds();
        setRigidBodyListForBrains();
        setRigidBodyListForSubBrains();
        setRigidBodyListForChests();

        // Read once; moveBrainsBar later updates both this copy and the saved state.
        heroesSwipeDone = LevelManager.Instance.getTeacherStates().HeroesBarSwipeDone;
    }


    // Use this for initialization
    void Start()
    {
        // The canvas camera is set before initVectorLines creates the lines, and setSwipeBound
        // reads mainHandlesPack before any swipe can move it.
        VectorLine.SetCanvasCamera(uiCamera);
        setSwipeBound();
        initVectorLines();
        initSwingTimesArray();
    }


    public Transform getBrainTransformById(int id)
    {
        // id is zero-based, unlike the one-based ids taken by centerHero and centerChest.
        return brains[id];
    }

    public Transform getSubBrainTransformById(int id)
    {
        return brainsSub[id];
    }


    /// <summary>
    /// Builds one two-point line per hero, board and chest across the full arrays, from handle to
    /// item with z flattened to 0, sharing one texture, one color and width 2 × lineThickness, that
    /// is 24 or 16.
    /// </summary>
    private void initVectorLines()
    {
        // Brains
        for (int i = 0; i < LevelManager.BRAIN_HEROES; i++)
        { 
            List<Vector3> vectorLineList = new List<Vector3> {
                new Vector3(handles[i].position.x, handles[i].position.y, 0f),
                new Vector3(brains[i].position.x, brains[i].position.y, 0f)
            };

            vectLines[i] = new VectorLine("3DLine", vectorLineList, lineTex, 2f * lineThickness);
            vectLines[i].SetColor(new Color32(86, 166, 185, 255));
        }

        // Sub Brains
        for (int i = 0; i < LevelManager.MAX_BOARDS_PER_HERO; i++)
        {
            List<Vector3> vectorLineList = new List<Vector3> {
                new Vector3(handlesSub[i].position.x, handlesSub[i].position.y, 0f),
                new Vector3(brainsSub[i].position.x, brainsSub[i].position.y, 0f)
            };

            vectLinesSub[i] = new VectorLine("3DLine", vectorLineList, lineTex, 2f * lineThickness);
            vectLinesSub[i].SetColor(new Color32(86, 166, 185, 255));
        }

        // Chests
        for (int i = 0; i < LevelManager.CHESTS_QUANTITY; i++)
        {
            List<Vector3> vectorLineList = new List<Vector3> {
                new Vector3(handlesChest[i].position.x, handlesChest[i].position.y, 0f),
                new Vector3(chests[i].position.x, chests[i].position.y, 0f)
            };

            vectLinesChest[i] = new VectorLine("3DLine", vectorLineList, lineTex, 2f * lineThickness);
            vectLinesChest[i].SetColor(new Color32(86, 166, 185, 255));
        }
    }


    public void setActBarType(BarType type)
    {
        actBarType = type;
    }

    /// <summary>
    /// Call with a count of 1 or more before Boards scrolling or centerSubBrain: it sets
    /// rightEndSub to handlesSub[boardsQuantity - 1], so 0 would index -1.
    /// </summary>
    public void setSubBrainsQuantity(int boardsQuantity)
    {
        subBrainsQuantity = boardsQuantity;

        RatioType crntRatioType = LevelManager.Instance.getRatioType();

        // Sub-bar swiping: at most MAX_BOARDS_PER_HERO_5 boards allows it only on 16:9; otherwise
        // at most MAX_BOARDS_PER_HERO_7 allows it on every ratio but 5:4; any larger count always
        // allows it.
        if (subBrainsQuantity <= LevelManager.MAX_BOARDS_PER_HERO_5)
        {
            if (crntRatioType != RatioType.Ratio_16_9)
            {
                allowSubBarMove = false;
            }
            else
            {
                allowSubBarMove = true;
            }
        }
        else if (subBrainsQuantity <= LevelManager.MAX_BOARDS_PER_HERO_7)
        {
            if (crntRatioType != RatioType.Ratio_5_4)
            {
                allowSubBarMove = true;
            }
            else
            {
                allowSubBarMove = false;
            }
        }
        else
        {
            allowSubBarMove = true;
        }

        rightEndSub = handlesSub[boardsQuantity - 1];
    }

    public int getSubBrainsQuantity()
    {
        return subBrainsQuantity;
    }

    /// <summary>
    /// Exactly BRAIN_HEROES_1 heroes drops every chest from drawing, forces and show/hide; any
    /// other count brings all chests back.
    /// </summary>
    public void setShowingBrainsQuantity(int brainsToShowQuantity)
    {
        showingBrainsQuantity = brainsToShowQuantity;

        if (brainsToShowQuantity == LevelManager.BRAIN_HEROES_1)
        { 
            showingChestsQuantity = 0;
        }
        else
        { 
            showingChestsQuantity = LevelManager.CHESTS_QUANTITY;
        }
    }


    void FixedUpdate()
    {
        float lfVal = Input.acceleration.x;

        // To simulate the swipe with keyboard
        // -------------------------------------
        if (Input.GetKey(KeyCode.A))
        {
            // A and D stand in for a tilt of 0.4 to either side and override the accelerometer.
            lfVal = -0.4f;
        }
        else if (Input.GetKey(KeyCode.D))
        {
            lfVal = 0.4f;
        }
        // -------------------------------------

        if (Mathf.Abs(lfVal) < 0.1f)
        {
            // Dead zone: readings within ±0.1 apply no push at all.
            lfVal = 0f;
        }

        if (actBarType == BarType.Heroes)
        {
            for (int i = 0; i < showingBrainsQuantity; i++)
            {
                // points3 is edited in place and Draw3D redraws the line at the items' current
                // positions.
                List<Vector3> linePositions = vectLines[i].points3;
                linePositions[0] = new Vector3(handles[i].position.x, handles[i].position.y, 0f);
                linePositions[1] = new Vector3(brains[i].position.x, brains[i].position.y, 0f);

                vectLines[i].Draw3D();
            }

            for (int i = 0; i < showingChestsQuantity; i++)
            {
                List<Vector3> linePositions = vectLinesChest[i].points3;
                linePositions[0] = new Vector3(handlesChest[i].position.x, handlesChest[i].position.y, 0f);
                linePositions[1] = new Vector3(chests[i].position.x, chests[i].position.y, 0f);

                vectLinesChest[i].Draw3D();
            }

            float currTime = Time.fixedTime;

            for (int i = 0; i < showingBrainsQuantity; i++)
            {
                Rigidbody2D rb = rigidBodies[i];

                // Force is lfVal × 50 along x: a tilt of 0.3 gives 15, the A key gives -20.
                if (rb != null) rb.AddForce(new Vector2(lfVal * 50, 0), ForceMode2D.Force);

                // Any sideways speed beyond ±1.2 stamps this brain's swingTimes entry with the
                // current fixed time.
                if (rb.velocity.x < -1.2f || rb.velocity.x > 1.2f)
                {
                    swingTimes[i] = currTime;
                }
            }

            for (int i = 0; i < showingChestsQuantity; i++)
            {
                Rigidbody2D rbc = rigidBodiesChest[i];

                // Chests get the same push but keep no swing times.
                if (rbc != null) rbc.AddForce(new Vector2(lfVal * 50, 0), ForceMode2D.Force);
            }
        }
        else
        {
            // Boards mode draws and pushes only the first subBrainsQuantity board brains; heroes
            // and chests get nothing.
            for (int i = 0; i < subBrainsQuantity; i++)
            {
                List<Vector3> linePositions = vectLinesSub[i].points3;
                linePositions[0] = new Vector3(handlesSub[i].position.x, handlesSub[i].position.y, 0f);
                linePositions[1] = new Vector3(brainsSub[i].position.x, brainsSub[i].position.y, 0f);

                vectLinesSub[i].Draw3D();
            }

            for (int i = 0; i < subBrainsQuantity; i++)
            {
                Rigidbody2D rb = rigidBodiesSub[i];

                if (rb != null) rb.AddForce(new Vector2(lfVal * 50, 0), ForceMode2D.Force);
            }
        }
    }


    void Update()
    {
		// An open hanging window blocks all swipes until hideHangingWindow runs.
		if (anyHangWindowIsOpen())
		{
			return;
		}

        // Multi touch, no touches
        Gesture stateSwipe = EasyTouch.current;

        if (stateSwipe.touchCount > 1) // Disallow multi touch
        {
            return;
        }

        // Touch-down is accepted too; with a zero x delta it ends without moving anything.
        if (stateSwipe.type == EasyTouch.EvtType.On_Swipe || stateSwipe.type == EasyTouch.EvtType.On_TouchDown)
        {
            float posY = stateSwipe.position.y;

            if (posY < swipeBottomBound || posY > swipeUpperBound)
            {
                return;
            }

            // BRAIN_HEROES_3 or fewer heroes showing blocks scrolling; this tests the hero count
            // even while the Boards bar is active.
            if (showingBrainsQuantity <= LevelManager.BRAIN_HEROES_3)
            {
                return;
            }

            // x movement in screen pixels since the previous event; negative values move the pack
            // left.
            float value = stateSwipe.deltaPosition.x;

            if (value != 0f)
            {
                moveBrainsBar(value);
            }
        }
    }


    /// <summary>
    /// Converts a pixel delta to world units and moves the active pack by it, clamped so the right
    /// end (plus 0.65 in Heroes mode) stops at rightBound and the left end stops at leftBound. A
    /// move whose leading end is already at or inside its bound, within 0.01, is dropped whole.
    /// </summary>
    private void moveBrainsBar(float moveScreenUnit)
    {
        float distToMove = moveScreenUnit * screenUnit;
        float actDistToMove = distToMove;
        Transform actLeftEnd = leftEnd;
        Transform actRightEnd = rightEnd;
        // Width counted past the right-end handle in Heroes mode; Boards mode counts none.
        float sizeOfBrain = 0.65f;

        if (actBarType == BarType.Boards)
        {
            if ( ! allowSubBarMove)
            {
                return;
            }

            actLeftEnd = leftEndSub;
            actRightEnd = rightEndSub;
            sizeOfBrain = 0f;
        }

        // Swipe left, e.g. rightBound 2.15 and right end at 3.0, so 3.65 with the 0.65; a move of
        // -2 would reach 1.65, so it is cut to 2.15 - 3.0 - 0.65 = -1.5.
        if (moveScreenUnit < 0f)
        {
            if (actRightEnd.position.x + sizeOfBrain - 0.01f > rightBound)
            {
                float rBound = actRightEnd.position.x + sizeOfBrain + distToMove;

                if (rBound < rightBound)
                {
                    actDistToMove = (rightBound - actRightEnd.position.x - sizeOfBrain);
                }
            }
            else
            {
                return;
            }
        }
        else if (moveScreenUnit > 0f)
        {
            // Swipe right: the mirror case, cut so the left end stops exactly at leftBound.
            if (actLeftEnd.position.x + 0.01f < leftBound)
            {
                float lBound = actLeftEnd.position.x + distToMove;

                if (lBound > leftBound)
                {
                    actDistToMove = (leftBound - actLeftEnd.position.x);
                }
            }
            else
            {
                return;
            }
        }

        if (actBarType == BarType.Heroes)
        {
            mainHandlesPack.position += new Vector3(actDistToMove, 0f, 0f);

            // Tutorial: the first time the main pack goes past x = -5, the flag is saved and the
            // finger hint hidden.
            if ( !heroesSwipeDone)
            {
                if (mainHandlesPack.position.x < -5f)
                {
                    LevelManager.Instance.getTeacherStates().HeroesBarSwipeDone = true;
                    heroesSwipeDone = true;
                    LevelManager.Instance.saveTeacherStates();

                    if (MenuManager.Instance != null)
                    {
                        MenuManager.Instance.hideFingerEffect();
                    }
                }
            }
        }
        else if (actBarType == BarType.Boards)
        { 
            subHandlesPack.position += new Vector3(actDistToMove, 0f, 0f);
        }
    }


    /// <summary>
    /// Example: with the pack at screen y 900 on a 1920-pixel-high screen, the band runs from 900 -
    /// 1056 = -156 to 900 + 288 = 1188.
    /// </summary>
    private void setSwipeBound()
    {
        Vector3 crntOrigin = Camera.main.WorldToScreenPoint(mainHandlesPack.position);

        float sheight = Screen.height;

        swipeUpperBound = crntOrigin.y + Mathf.Round(sheight * 0.15f);
        swipeBottomBound = crntOrigin.y - Mathf.Round(sheight * 0.55f);

        // Mapping pixels x = 0 and x = 1 to world space gives the world width of one pixel, the
        // factor moveBrainsBar applies to swipe deltas.
        Vector3 posFromScreen = Camera.main.ScreenToWorldPoint(Vector3.zero);
        Vector3 posToScreen = Camera.main.ScreenToWorldPoint(Vector3.right);

        screenUnit = Vector3.Distance(posFromScreen, posToScreen);
    }




    /// <summary>
    /// Scrolls the main pack so chest chestId (one-based) moves toward x = 0, limited on the right
    /// by rightEnd against rightBound and on the left by leftBound measured from the pack's own x,
    /// then calls shiftAllBrains with the same amount; a chest within 0.01 of the center changes
    /// nothing.
    /// </summary>
    public void centerChest(int chestId)
    {
        float axisRightDist = handlesChest[chestId - 1].position.x;

        if (Mathf.Abs(axisRightDist) < 0.01f)
        {
            return;
        }

        float diffX = axisRightDist;

        if (axisRightDist > 0f)
        {
            // Example: chest handle at 1.5, rightEnd at 3.0, rightBound 2.15 gives rBound 0.85, so
            // the pack moves left 0.85 rather than 1.5.
            float rBound = rightEnd.position.x - rightBound;

            if (axisRightDist > rBound)
            {
                diffX = rBound;
            }

            if (diffX != 0f)
            {
                mainHandlesPack.position -= new Vector3(diffX, 0f, 0f);
            }
        }
        else
        {
            // Left of center: move right by -axisRightDist, or by lBound when that is smaller.
            float lBound = leftBound - mainHandlesPack.position.x;

            if (lBound >= -axisRightDist)
            {
                diffX = -axisRightDist;
            }
            else
            {
                diffX = lBound;
            }

            if (diffX != 0f)
            {
                mainHandlesPack.position += new Vector3(diffX, 0f, 0f);
            }
        }

        shiftAllBrains(diffX);
    }


    /// <summary>
    /// Resting x of a pack for the current screen ratio; a ratio not listed keeps the 16:9 value
    /// -2.38.
    /// </summary>
    private float getMainHandlesPack()
    {
        float crntHandlesPackPos = -2.38f;

        switch (LevelManager.Instance.getRatioType())
        {
            case RatioType.Ratio_16_9:
                crntHandlesPackPos = -2.38f;
                break;
            case RatioType.Ratio_4_3:
                crntHandlesPackPos = -3.29f;
                break;
            case RatioType.Ratio_3_2:
                crntHandlesPackPos = -2.9f;
                break;
            case RatioType.Ratio_5_4:
                crntHandlesPackPos = -3.5f;
                break;
            case RatioType.Ratio_16_10:
                crntHandlesPackPos = -2.65f;
                break;
            case RatioType.Ratio_15_9:
                crntHandlesPackPos = -2.65f;
                break;
            case RatioType.Ratio_18_5_9:
                crntHandlesPackPos = -2f;
                break;
        }

        return crntHandlesPackPos;
    }


    /// <summary>
    /// Same centering as centerChest for the one-based heroId, except that ids 1 to 3 set the main
    /// pack to getMainHandlesPack's resting x and shift no brains.
    /// </summary>
    public void centerHero(int heroId)
    {
        if (heroId <= 3)
        { 
            Vector3 newPos = mainHandlesPack.position;

            newPos.x = getMainHandlesPack();

            mainHandlesPack.position = newPos;

            return;
        }

        float axisRightDist = handles[heroId - 1].position.x;

        if (Mathf.Abs(axisRightDist) < 0.01f)
        {
            return;
        }

        float diffX = axisRightDist;

        if (axisRightDist > 0f)
        {
            float rBound = rightEnd.position.x - rightBound;

            if (axisRightDist > rBound)
            {
                diffX = rBound;
            }

            if (diffX != 0f)
            {
                mainHandlesPack.position -= new Vector3(diffX, 0f, 0f);
            }
        }
        else
        {
            float lBound = leftBound - mainHandlesPack.position.x;

            if (lBound >= -axisRightDist)
            {
                diffX = -axisRightDist;
            }
            else
            {
                diffX = lBound;
            }

            if (diffX != 0f)
            {
                mainHandlesPack.position += new Vector3(diffX, 0f, 0f);
            }
        }
      
        shiftAllBrains(diffX);
    }


    /// <summary>
    /// Both branches move each brain and chest left by |diffX|, over the full arrays rather than
    /// only the shown items.
    /// </summary>
    private void shiftAllBrains(float diffX)
    {
        for (int i = 0; i < brains.Length; i++)
        {
            if (diffX > 0f)
            {
                brains[i].position -= new Vector3(diffX, 0f, 0f);
            }
            else
            {
                brains[i].position += new Vector3(diffX, 0f, 0f);
            }
        }

        for (int i = 0; i < chests.Length; i++)
        {
            if (diffX > 0f)
            {
                chests[i].position -= new Vector3(diffX, 0f, 0f);
            }
            else
            {
                chests[i].position += new Vector3(diffX, 0f, 0f);
            }
        }
    }


    /// <summary>
    /// Jumps the sub pack for board levelId (one-based), using subBrainsQuantity and rightEndSub
    /// from setSubBrainsQuantity. Fixed layouts come first: MAX_BOARDS_PER_HERO_5 boards off 16:9,
    /// MAX_BOARDS_PER_HERO_7 boards on 5:4, levels up to MAX_BOARDS_PER_HERO_2 on 16:9, and levels
    /// up to 3 (or 4 on 5:4) each set a preset x and return. Other cases follow a clamped move like
    /// centerChest, but three boards force level 2 and skip the clamp.
    /// </summary>
    public void centerSubBrain(int levelId)
    {
        bool threeBoards = false;

        RatioType crntRatioType = LevelManager.Instance.getRatioType();

        if (subBrainsQuantity == LevelManager.MAX_BOARDS_PER_HERO_3)
        {
            levelId = 2;
            threeBoards = true;
        }
        else if (subBrainsQuantity == LevelManager.MAX_BOARDS_PER_HERO_5 && crntRatioType != RatioType.Ratio_16_9)
        {
            Vector3 newPackPos5 = subHandlesPack.position;
            newPackPos5.x = -2.52f;
            subHandlesPack.position = newPackPos5;
            return;
        }
        else if (subBrainsQuantity == LevelManager.MAX_BOARDS_PER_HERO_7 && crntRatioType == RatioType.Ratio_5_4)
        {
            Vector3 newPackPos7 = subHandlesPack.position;
            newPackPos7.x = -3.7f;
            subHandlesPack.position = newPackPos7;
            return;
        }
        else if (levelId <= LevelManager.MAX_BOARDS_PER_HERO_2 && crntRatioType == RatioType.Ratio_16_9)
        {
            Vector3 newPackPos = subHandlesPack.position;
            newPackPos.x = -2.1f;
            subHandlesPack.position = newPackPos;

            return;
        }
        else if (levelId <= 3 || (levelId == 4 && crntRatioType == RatioType.Ratio_5_4))
        {
            Vector3 newPackPos = subHandlesPack.position;
            newPackPos.x = getMainHandlesPack();
            subHandlesPack.position = newPackPos;

            return;
        }


        float axisRightDist = handlesSub[levelId - 1].position.x;
        float diffX = axisRightDist;

        if (axisRightDist > 0f)
        {
            // The right end is always visible for the first three Min Game.
            // On other ratio devices even the other four levels right end
            // is always visible (5-min level).
            if ( ! threeBoards)
            {
                float rBound = rightEndSub.position.x - rightBound;

                if (axisRightDist > rBound)
                {
                    diffX = rBound;
                }
            }

            // Either sign moves the pack left by |diffX|.
            if (diffX != 0f)
            {
                if (diffX > 0)
                {
                    subHandlesPack.position -= new Vector3(diffX, 0f, 0f);
                }
                else
                {
                    subHandlesPack.position += new Vector3(diffX, 0f, 0f);
                }
            }
        }
        else
        {
            // Look at the comment few lines above (threeBoards)
            if ( ! threeBoards)
            {
                // diffX becomes leftBound - leftEndSub.x when the level's handle lies further left
                // than that value.
                float lBound = leftBound - leftEndSub.position.x;

                if (axisRightDist < lBound)
                {
                    diffX = lBound;
                }
            }

            // Either sign moves the pack right by |diffX|.
            if (diffX != 0f)
            {
                if (diffX < 0)
                {
                    subHandlesPack.position -= new Vector3(diffX, 0f, 0f);
                }
                else
                {
                    subHandlesPack.position += new Vector3(diffX, 0f, 0f);
                }
            }
        }

        // shiftAllSubBrains moves every board brain left by |diffX|, whichever way the pack went.
        shiftAllSubBrains(diffX);
    }


    private void shiftAllSubBrains(float diffX)
    {
        for (int i = 0; i < brainsSub.Length; i++)
        {
            if (diffX > 0f)
            {
                brainsSub[i].position -= new Vector3(diffX, 0f, 0f);
            }
            else
            {
                brainsSub[i].position += new Vector3(diffX, 0f, 0f);
            }
        }
    }


    /// <summary>
    /// Caches each brain's Rigidbody2D; a null brain slot leaves its entry null, which the force
    /// calls check before pushing.
    /// </summary>
    private void setRigidBodyListForBrains()
    {
        for (int i = 0; i < LevelManager.BRAIN_HEROES; i++)
        {
            Transform brain = brains[i];

            if (brain != null)
            {
                rigidBodies[i] = brain.gameObject.GetComponent<Rigidbody2D>();
            }
        }
    }

    private void setRigidBodyListForSubBrains()
    {
        for (int i = 0; i < LevelManager.MAX_BOARDS_PER_HERO; i++)
        {
            Transform brain = brainsSub[i];

            if (brain != null)
            {
                rigidBodiesSub[i] = brain.gameObject.GetComponent<Rigidbody2D>();
            }
        }
    }

    private void setRigidBodyListForChests()
    {
        for (int i = 0; i < LevelManager.CHESTS_QUANTITY; i++)
        {
            Transform brain = chests[i];

            if (brain != null)
            {
                rigidBodiesChest[i] = brain.gameObject.GetComponent<Rigidbody2D>();
            }
        }
    }


    /// <summary>
    /// Deactivates the shown items of the active bar type and hides their lines; items past the
    /// counts keep their state.
    /// </summary>
    public void hideBrains()
    {
        if (actBarType == BarType.Heroes)
        {
            for (int i = 0; i < showingBrainsQuantity; i++)
            {
                Transform brain = brains[i];
                brain.gameObject.SetActive(false);

                vectLines[i].active = false;
            }

            for (int i = 0; i < showingChestsQuantity; i++)
            {
                Transform brain = chests[i];
                brain.gameObject.SetActive(false);

                vectLinesChest[i].active = false;
            }
        }
        else
        {
            for (int i = 0; i < subBrainsQuantity; i++)
            {
                Transform brain = brainsSub[i];
                brain.gameObject.SetActive(false);

                vectLinesSub[i].active = false;
            }
        }
    }


    /// <summary>
    /// Hides board lines only; the board brains stay active.
    /// </summary>
    public void hideSubLines()
    {
        for (int i = 0; i < subBrainsQuantity; i++)
        {
            vectLinesSub[i].active = false;
        }
    }


    /// <summary>
    /// Judges by the first item only: brains[0] in Heroes mode, brainsSub[0] in Boards mode.
    /// </summary>
    public bool anyBrainsShowing()
    {
        if (actBarType == BarType.Heroes)
        {
            return brains[0].gameObject.activeSelf;
        }
        else if (actBarType == BarType.Boards)
        {
            return brainsSub[0].gameObject.activeSelf;
        }

        return false;
    }


    /// <summary>
    /// With fromInitPos, items are first put back under their handles at their saved heights, then
    /// the active set and its lines are shown.
    /// </summary>
    public void showBrains(bool fromInitPos)
    {
        if (fromInitPos)
        {
            restoreInitPositions();
        }

        if (actBarType == BarType.Heroes)
        {
            for (int i = 0; i < showingBrainsQuantity; i++)
            {
                Transform brain = brains[i];
                brain.gameObject.SetActive(true);

                vectLines[i].active = true;
            }

            for (int i = 0; i < showingChestsQuantity; i++)
            {
                Transform brain = chests[i];
                brain.gameObject.SetActive(true);

                vectLinesChest[i].active = true;
            }
        }
        else
        {
            for (int i = 0; i < subBrainsQuantity; i++)
            {
                Transform brain = brainsSub[i];
                brain.gameObject.SetActive(true);

                vectLinesSub[i].active = true;
            }
        }
    }


    /// <summary>
    /// This center method used only for showing the brain on the Guide
    /// Speech Bubble on the start of the game.
    /// </summary>
    public void centerFirstBrain()
    {
        // Puts brain 0 and its handle at x = 0, shrinks the brain to 0.23 and sets its spring
        // length to 1.65 when a SpringJoint2D is present.
        Vector3 newBrain = brains[0].position;
        newBrain.x = 0f;
        Vector3 newHandle = handles[0].position;
        newHandle.x = 0f;

        brains[0].position = newBrain;
        brains[0].localScale = new Vector3(0.23f, 0.23f, 1f);
        handles[0].position = newHandle;

        SpringJoint2D sj = brains[0].gameObject.GetComponent<SpringJoint2D>();

        if (sj != null)
        {
            sj.distance = 1.65f;
        }
    }


    /// <summary>
    /// Runs in Awake before any scroll, so handles and brains are still where the scene placed
    /// them.
    /// </summary>
    private void saveInitPositions()
    { 
        // The goals of left-right ends are the dynamic scroll on demand, NOT for the bounds!!!
        leftEnd = handles[0];
        rightEnd = handlesChest[LevelManager.CHESTS_QUANTITY - 1];

        leftEndSub = handlesSub[0];
        rightEndSub = handlesSub[LevelManager.MAX_BOARDS_PER_HERO - 1];

        // Brains
        for (int i = 0; i < LevelManager.BRAIN_HEROES; i++)
        {
            Transform brain = brains[i];
            initPositions[i] = brain.localPosition.y;

            // Each hero handle is slid to its brain's x so every line starts vertical.
            Vector3 newHandle = handles[i].position;
            newHandle.x = brain.position.x;
            handles[i].position = newHandle;
        }

        // Chests
        for (int i = 0; i < LevelManager.CHESTS_QUANTITY; i++)
        {
            Transform brain = chests[i];
            initPositionsChest[i] = brain.localPosition.y;
        }

        // Sub Brains
        for (int i = 0; i < LevelManager.MAX_BOARDS_PER_HERO; i++)
        {
            Transform brain = brainsSub[i];
            initPositionsSub[i] = brain.localPosition.y;
        }
    }


    /// <summary>
    /// Writes localPosition with x from the handle's position.x, y from the saved local y and z =
    /// -0.1, for the active bar's shown items only.
    /// </summary>
    private void restoreInitPositions()
    {
        if (actBarType == BarType.Heroes)
        {
            for (int i = 0; i < showingBrainsQuantity; i++)
            {
                Transform brain = brains[i];

                brain.localPosition = new Vector3(handles[i].position.x, initPositions[i], -0.1f);
            }

            for (int i = 0; i < showingChestsQuantity; i++)
            {
                Transform brain = chests[i];

                brain.localPosition = new Vector3(handlesChest[i].position.x, initPositionsChest[i], -0.1f);
            }
        }
        else
        {
            for (int i = 0; i < subBrainsQuantity; i++)
            {
                Transform brain = brainsSub[i];

                brain.localPosition = new Vector3(handlesSub[i].position.x, initPositionsSub[i], -0.1f);
            }
        }
    }


    /// <summary>
    /// Marks the window open, lifts every child MeshRenderer into the Window sorting layer at order
    /// 3, hides the choose-brain label and drops the window to endPos over 0.5 s with a bouncing
    /// ease.
    /// </summary>
    public void showHangingWindow(GameObject hangWindow, float startPos, float endPos)
    {
        isHangWindow = true;

        actHangWindow = hangWindow;

        MeshRenderer[] renderers = hangWindow.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer mr in renderers)
        {
            if (mr != null)
            {
                mr.sortingLayerName = "Window";
                mr.sortingOrder = 3;
            }
        }

        hangWindow.SetActive(true);

        if (MenuManager.Instance != null)
        {
            MenuManager.Instance.setChooseBrainLabelActivity(false);
        }

        hangWindow.transform.DOMoveY(endPos, 0.5f).SetEase(Ease.OutBounce);
    }


    /// <summary>
    /// Same as the tweened overload but keeps each renderer's sorting layer, sets only the order,
    /// and shows the window where it is.
    /// </summary>
    public void showHangingWindow(GameObject hangWindow)
    {
        isHangWindow = true;

        actHangWindow = hangWindow;

        MeshRenderer[] renderers = hangWindow.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer mr in renderers)
        {
            if (mr != null)
            {
                mr.sortingOrder = 3;
            }
        }

        hangWindow.SetActive(true);

        if (MenuManager.Instance != null)
        {
            MenuManager.Instance.setChooseBrainLabelActivity(false);
        }
    }


    /// <summary>
    /// Does nothing when no window is open; otherwise deactivates it, lifts the block on swipes
    /// and, by default, shows the choose-brain label again.
    /// </summary>
    public void hideHangingWindow(bool showChooseBrainLabel = true)
    {
        if (actHangWindow == null)
        {
            return;
        }

        isHangWindow = false;

        actHangWindow.SetActive(false);
        actHangWindow = null;

        if (showChooseBrainLabel && MenuManager.Instance != null)
        {
            MenuManager.Instance.setChooseBrainLabelActivity(true);
        }
    }


    public bool anyHangWindowIsOpen()
    {
        return isHangWindow;
    }


    /// <summary>
    /// True only when hangWindow is the window last shown and not yet hidden.
    /// </summary>
    public bool isActualOpen(GameObject hangWindow)
    {
        if (actHangWindow == null)
        {
            return false;
        }

        if (hangWindow.Equals(actHangWindow))
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Visible world width comes from the orthographic size and aspect, inset 1 unit per side.
    /// Example: size 5 on 1080 × 1920 gives height 10, width 5.625, bounds ±1.8125.
    /// </summary>
    private void initLeftRightBounds()
    {
        float height = Camera.main.orthographicSize * 2f;
        float width = (height / Screen.height) * Screen.width;

        float halfWidth = width / 2;

        // Do not let the limits be ON them
        leftBound = -halfWidth + 1f;
        rightBound = halfWidth - 1f;
    }


    /// <summary>
    /// Returns the live array, so callers see later updates from FixedUpdate.
    /// </summary>
    public float[] getSwingTimes()
    {
        return swingTimes;
    }


    /// <summary>
    /// Sets every entry to 0, the value that stays until FixedUpdate records a fast swing.
    /// </summary>
    private void initSwingTimesArray()
    {
        for (int i = 0; i < swingTimes.Length; i++)
        {
            swingTimes[i] = 0f;
        }
    }

    /// <summary>
    /// At or below 750 pixels wide the line half-width drops from 12 to 8, so lines are 16 instead
    /// of 24.
    /// </summary>
    private void setLineThickness()
    {
        int swidth = Screen.width;

        if (swidth <= 750)
        {
            lineThickness = 8f;
        }
    }
}
