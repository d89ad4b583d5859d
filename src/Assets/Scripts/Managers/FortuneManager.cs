/*
 * Runs a 14-field prize wheel. A long enough swipe sets a strength, and the winning field is
 * chosen before spinning, either by a weighted random draw or by an index forced through
 * LevelManager. The wheel is then tweened so it stops on that field's middle angle. When the tween
 * ends, the final angle is matched back to a field, and a coin, boost or surprise award is shown.
 * Swipes are ignored while wheelState is Rotating, which resets to Idle only in OnEnable. A new
 * spin therefore needs the component disabled and re-enabled, and disabling also moves the wheel
 * to a random resting field.
 */
using UnityEngine;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using System.Collections.Generic;

public enum WheelState {Idle, Rotating}
public enum WheelFieldType{COINS, COINS_BOOST, SURPRISE}

public class FortuneManager : MonoBehaviour {
    public Transform stopper;
    private Stopper stopperScript;
    /// <summary>
    /// Default 30 gives 2 full loops; swipes overwrite it with a value between 20 and 80.
    /// </summary>
    private int wheelStrength = 30;
    private bool wheelRotating;
    private float actWheelStrength;

    public Transform wheelTransform;
    public Rigidbody2D stopperRB;
    HingeJoint2D stopperHingeJoint;

    /// <summary>
    /// Index matters: the forced indices in startWheelRotate and the fallback 2 in
    /// chooseRandomValue point into this array.
    /// </summary>
    WheelField[] myFields = new WheelField[14];
    WheelState wheelState;


    float tweenStrength;
    float screenWidth;
    float minSwipeLength;






    void Awake() {
        stopperScript = stopper.GetComponent<Stopper>();

        initWheelFields();
        this.screenWidth = Screen.width;
        // A swipe must cover at least a 3.5th of the screen width, for example about 308.6 px on a
        // 1080 px wide screen.
        this.minSwipeLength = this.screenWidth / 3.5f;

        setWheelRandomPosition();
    }

    void Start() {
        stopperHingeJoint = stopper.gameObject.GetComponent<HingeJoint2D>();

        stopperRB.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
    }

    void OnEnable() {
        wheelState = WheelState.Idle;
    }

    void OnDisable() {
        setWheelRandomPosition();
    }

	
	void Update () {
        if (wheelState == WheelState.Rotating) {
            return;
        }


        //---- Handling EasyTouch Inputs
        Gesture gesture = EasyTouch.current;
        

        if (gesture.type == EasyTouch.EvtType.On_SwipeEnd) {
            float actionTime = gesture.actionTime;
            float swipeLength = gesture.swipeLength;
            EasyTouch.SwipeDirection swipeDir = gesture.swipe;

            
            // Only swipes going down, down-left, down-right, left or up-left start a spin.
            if (swipeDir != EasyTouch.SwipeDirection.Down && swipeDir != EasyTouch.SwipeDirection.DownLeft && swipeDir != EasyTouch.SwipeDirection.DownRight &&
                swipeDir != EasyTouch.SwipeDirection.Left && swipeDir != EasyTouch.SwipeDirection.UpLeft) {
                return;
            }

            if (swipeLength < this.minSwipeLength) {
                return;
            }

            // Speed grows with the square of swipe length: 400 px on an 800 px wheel in 0.25 s
            // gives 400 * 0.5 / 0.25 = 800.
            float actionSwipeVal = swipeLength / LevelManager.wheelSizeInPixels;

            float speed = (swipeLength * actionSwipeVal) / actionTime;

            if (speed < 100) {
                speed = 100;
            } else if (speed > 3700) {
                speed = 3700;
            }

            float calculatedStrength = (speed - 100) / 60f; //from 0 to 60
            // Continuing the example: (800 - 100) / 60 = 11.67, rounded to 12, so the strength is
            // 32. The clamp keeps the result between 20 and 80.
            int newStrength = 20 + Mathf.RoundToInt(calculatedStrength);

            wheelStrength = newStrength;
            startWheelRotate();
        }
    }



    
    public void startWheelRotate() {
        // Until the swipe tutorial is done, the spin is forced onto field 1, 5, 8, 10 or 13, all
        // worth 100 or 250 coins.
        bool FortuneViewDone = LevelManager.Instance.getTeacherStates().FortuneSwipeDone;
        if (FortuneViewDone == false) {
            int[] drawIdx = new int[] { 1, 5, 8, 10, 13 };
            int rndIdx = drawIdx[Random.Range(0, drawIdx.Length)];
            LevelManager.Instance.setNextWheelIdx(rndIdx);
        } else {

        }


        // The spin count is lowered only when a MenuManager exists.
        if (MenuManager.Instance != null) {
            MenuManager.Instance.setFortuneWheelActive();
            LevelManager.Instance.changeSpinsQuantity(-1);
            MenuManager.Instance.refreshSpinsQuantityLabels();
        }

        wheelRotating = true;
        wheelState = WheelState.Rotating;
        
        // Integer division: strength 20 gives 1 loop, 32 gives 2, and 80 gives 7.
        int wheelRotations = (wheelStrength / 10) - 1; //quantity of full loops depended on wheelStrength

        // The draw runs before spinAfterAd is cleared, so the after-ad rules apply to this spin. A
        // forced index then replaces the drawn one and is reset to -1 so it is used once.
        int randomIdx = chooseRandomValue();

        LevelManager.Instance.spinAfterAd = false;
        if (LevelManager.Instance.getNextWheelIdx() >= 0) {
            randomIdx = LevelManager.Instance.getNextWheelIdx();
            LevelManager.Instance.setNextWheelIdx(-1);
        }

        float chooseDrawFielMiddlePoint = myFields[randomIdx].getMiddlePoint();

        
        // If getMiddlePoint returns 61 with 2 loops, the target is 720 + 299 = 1019. The wheel
        // turns to z = -1019, which is 61 mod 360, so checkResult reads back the chosen field's
        // angle.
        chooseDrawFielMiddlePoint = wheelRotations * 360 + (360 - chooseDrawFielMiddlePoint); 

        
        Ease[] variants = new Ease[] { Ease.OutCubic, Ease.OutCirc, Ease.OutQuart, Ease.OutQuint };
        Ease chooseEase = variants[Random.Range(0, variants.Length)];
        // With 2 loops the spin lasts 4.0 to 4.8 s; with 1 loop it lasts 3.0 to 3.8 s.
        float ddtime = 4.0f + (wheelRotations-2) * 1f + Random.Range(0f, 0.8f);
        wheelTransform.DOLocalRotate(new Vector3(0, 0, -(chooseDrawFielMiddlePoint)), ddtime, RotateMode.FastBeyond360).SetEase(chooseEase).OnComplete(endWheelRotate);
        

        // Invoked by name 1.5 s before the tween ends, so renaming setStopperDynamic would go
        // unnoticed by the compiler.
        Invoke("setStopperDynamic", ddtime - 1.5f);
    }

    void playWerble() {
        MusicController.Instance.playWerbleClip();
    }

    /// <summary>
    /// Draws 0 to 1000 and retries until the band is accepted. Bands: 0-150 gives 25 coins, to 470
    /// gives 50, to 790 gives 100, to 840 gives 250, to 860 gives 500, to 960 gives a boost and to
    /// 1000 a surprise. After an ad, 25 is always redrawn and 50 is redrawn unless a boost is
    /// active. A boost is redrawn while one is active, and a surprise only when no theme is left.
    /// The loop always ends because 100, 250 and 500 are never rejected.
    /// </summary>
    int chooseRandomValue() {
        int idx = 0;
        bool actBoostToDraw = false;
        if(LevelManager.Instance.getActPointsBoost() > 1) {
            actBoostToDraw = true;
        }
        bool anyThemeToDraw = ThemeManager.Instance.isAnyThemeToDraw();
        bool valueSelected = false;
        WheelFieldType selectedType = WheelFieldType.COINS;
        int variant = 25;

        // Reseeds Unity's generator from the tick count on every call.
        Random.seed = System.Environment.TickCount;
        while (valueSelected == false) {
            int rVal = Random.Range(0, 1001);

            if (rVal <= 150) {
                selectedType = WheelFieldType.COINS;
                variant = 25;

                if (LevelManager.Instance.spinAfterAd == true) {
                    valueSelected = false;
                } else {
                    valueSelected = true;
                }
            } else if (rVal <= 470) {
                selectedType = WheelFieldType.COINS;
                variant = 50;
                if (actBoostToDraw) {
                    valueSelected = true;
                } else if(LevelManager.Instance.spinAfterAd == true) {
                    valueSelected = false;
                } else {
                    valueSelected = true;
                }
            } else if (rVal <= 790) {
                selectedType = WheelFieldType.COINS;
                variant = 100;
                valueSelected = true;
            } else if (rVal <= 840) {
                selectedType = WheelFieldType.COINS;
                variant = 250;
                valueSelected = true;
            } else if (rVal <= 860) {
                selectedType = WheelFieldType.COINS;
                variant = 500;
                valueSelected = true;
            } else if (rVal <= 960) {
                selectedType = WheelFieldType.COINS_BOOST;
                if (actBoostToDraw) {
                    valueSelected = false;
                } else {
                    valueSelected = true;
                }
                
            } else if (rVal <= 1000) {
                selectedType = WheelFieldType.SURPRISE;
                if (anyThemeToDraw) {
                    valueSelected = true;
                } else {
                    valueSelected = false;
                }
            }
        }

        // Picks uniformly among the fields matching the drawn type and value, falling back to
        // field 2 (25 coins) when none match.
        List<int> idxList = getWheelFieldIdxList(selectedType, variant);
        if(idxList.Count > 1) {
            int choosesIdxOfidxList = Random.Range(0, idxList.Count);
            idx = idxList[choosesIdxOfidxList];
        } else if (idxList.Count == 1) {
            idx = idxList[0];
        } else {
            return 2;
        }
        return idx;
    }

    void setStopperDynamic() {
        stopperRB.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
    }

    void endWheelRotate() {
        checkResult(wheelTransform.localRotation.eulerAngles.z);
    }

    /// <summary>
    /// Only the first field containing the angle is used. A surprise with no theme left returns
    /// without any award.
    /// </summary>
    void checkResult(float angle) {
        for (int i = 0; i < myFields.Length; i++) {
            WheelField wf = myFields[i];
            if (wf.pointBetween(angle)) {
                if (wf.getFieldType() == WheelFieldType.COINS) {
                    MenuManager.Instance.showCoinsAwardFromFortuneWheel(wf.getCoins());
                    if(ThemeManager.Instance != null) {
                        ThemeManager.Instance.setEmptyDrawTheme();
                    }
                } else if(wf.getFieldType() == WheelFieldType.COINS_BOOST) {
                    MenuManager.Instance.showCoinsBoostEffect();
                    if (ThemeManager.Instance != null) {
                        ThemeManager.Instance.setEmptyDrawTheme();
                    }
                } else if (wf.getFieldType() == WheelFieldType.SURPRISE) {
                    if (ThemeManager.Instance.isAnyThemeToDraw() == false) {
                        return;
                    }

                    ThemeManager.Instance.selectDrawTheme();
                    MenuManager.Instance.showSurpriseEffect();
                }
                break;
            }
        }
    }

    void setWheelRandomPosition() {
        int i = UnityEngine.Random.Range(0, myFields.Length);
        float rand = myFields[i].getMiddlePoint();
        wheelTransform.eulerAngles = new Vector3(0, 0, rand);
    }

    /// <summary>
    /// Boost and surprise fields match on type alone; coin fields must also match the coin value.
    /// </summary>
    List<int> getWheelFieldIdxList(WheelFieldType drawType, int drawCoinsVariant) {
        List<int> returnIdxsList = new List<int>();

        for (int i = 0; i < myFields.Length; i++) {
            WheelField wf = myFields[i];
            if(wf.getFieldType() == drawType) {
                if(drawType == WheelFieldType.COINS_BOOST) {
                    returnIdxsList.Add(i);
                } else if(drawType == WheelFieldType.SURPRISE) {
                    returnIdxsList.Add(i);
                } else if (drawType == WheelFieldType.COINS && wf.getCoins() == drawCoinsVariant) {
                    returnIdxsList.Add(i);
                }
            }
        }

        return returnIdxsList;
    }

    /// <summary>
    /// Angle ranges tile the circle in steps of about 26 degrees, and field 3 wraps across 0 (357
    /// to 22). 25 coins sit at 2, 6 and 9; 50 at 0, 4 and 11; 100 at 1, 8 and 13; 250 at 5 and 10;
    /// 500 at 3. The surprise is at 7 and the boost at 12.
    /// </summary>
    void initWheelFields() {
        myFields[0] = new WheelField(WheelFieldType.COINS, 50, 0, 280, 305);
        myFields[1] = new WheelField(WheelFieldType.COINS, 100, 0, 305, 331);
        myFields[2] = new WheelField(WheelFieldType.COINS, 25, 0, 331, 357);
        myFields[3] = new WheelField(WheelFieldType.COINS, 500, 0, 357, 22);
        myFields[4] = new WheelField(WheelFieldType.COINS, 50, 0, 22, 48);
        myFields[5] = new WheelField(WheelFieldType.COINS, 250, 0, 48, 74);
        myFields[6] = new WheelField(WheelFieldType.COINS, 25, 0, 74, 99);
        myFields[7] = new WheelField(WheelFieldType.SURPRISE, 0, 0, 99, 125);
        myFields[8] = new WheelField(WheelFieldType.COINS, 100, 0, 125, 151);
        myFields[9] = new WheelField(WheelFieldType.COINS, 25, 0, 151, 176);
        myFields[10] = new WheelField(WheelFieldType.COINS, 250, 0, 176, 202);
        myFields[11] = new WheelField(WheelFieldType.COINS, 50, 0, 202, 228);
        myFields[12] = new WheelField(WheelFieldType.COINS_BOOST, 0, 2, 228, 254);
        myFields[13] = new WheelField(WheelFieldType.COINS, 100, 0, 254, 280);
    }
}
