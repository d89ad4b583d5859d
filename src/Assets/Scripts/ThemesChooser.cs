/*
 * Runs a theme-selection screen: a horizontal carousel of theme slots is built from ThemeManager
 * data and scrolled by the A/D keys, finger drags or swipe throws. Whichever slot lies nearest
 * world x 0 is drawn largest and becomes the shown theme, and the panels below switch between a
 * set-theme button and coin, cash or pivoty purchase panels. Coin purchases go through
 * LevelManager and cash purchases through IAPManager, and both end in showBuyEffect. The screen
 * also downloads wallpapers to share or save, hosts a shop window chosen by screen ratio, and
 * plays a coin award animation after ads or coin purchases. Awake builds and positions the slots,
 * and Start then measures them for the position pointer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using SA.Common.Models;
using TMPro;

public class ThemesChooser : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake; any later instance destroys its own GameObject.
	/// </summary>
	public static ThemesChooser Instance;
	/// <summary>
	/// Blurred copy of the current theme's prefab, shown as the screen background.
	/// </summary>
	private GameObject mySkin;

	/// <summary>
	/// Theme and index of the slot currently drawn largest; updateCarousel and setCarouselPosition
	/// keep the two in step.
	/// </summary>
	private Theme actShowTheme;
	private SpriteRenderer actShowRenderer;
	private int actThemeIdx = -1;
	/// <summary>
	/// Index of the theme ThemeManager reports as actual; setCarouselPosition falls back to it when
	/// given -1.
	/// </summary>
	private int setThemeIdx = -1;
	/// <summary>
	/// Set when a purchase starts and read again by the purchase callback and by showBuyEffect.
	/// </summary>
	private Theme unlockTheme;
	/// <summary>
	/// Captured when the button is pressed, so the download coroutine uses that theme even if the
	/// carousel moves meanwhile.
	/// </summary>
	private Theme themeToShare;

	[SerializeField] private GameObject slotPrefab;
	[SerializeField] private GameObject surprisePrefab;
	[SerializeField] private Transform carouselContainer;
	[SerializeField] private GameObject adCoinsCanvas;
	[SerializeField] private GameObject adLargeCoinObject;
	[SerializeField] private RectTransform adCoinsAwardPanel;
	[SerializeField] private TextMeshProUGUI adCoinsAwardText;
	[SerializeField] private GameObject coinsEffect;
	/// <summary>
	/// Parallel arrays indexed by theme index and filled in initCarouselSlots; shadow and padlock
	/// entries are set only for normal slots, not surprise slots.
	/// </summary>
	private SpriteRenderer[] slotsRenders;
	private SpriteRenderer[] shadowsRenders;
	private SpriteRenderer[] padlocksRenders;
	private Transform[] slotsTranforms;
	/// <summary>
	/// A slot's scale falls linearly with its distance d from x 0: centre scale minus d times
	/// factor. For a normal slot 2.16 away this gives 0.432 - 2.16*0.0369 ≈ 0.352, and at d = 4 it
	/// gives 0.2844, close to the base scale.
	/// </summary>
	const float BASE_SLOT_SCALE						= 0.288f;
	const float CENTRE_SLOT_SCALE					= 0.432f;
	const float CENTRE_SLOT_SCALE_5_4				= 0.41f;
	const float BASE_SURPRISE_SCALE					= 0.25f;
	const float CENTRE_SURPRISE_SCALE				= 0.40f;
	float slot_factor								= 0.0369f;
	float surprise_factor							= 0.0384f;
	/// <summary>
	/// True for locked bet-only themes, which are shown with surprisePrefab and have no shadow or
	/// padlock.
	/// </summary>
	bool[] surprises;
	int themesCount;

	[SerializeField] private GameObject myCanvas;
	[SerializeField] private GameObject fadeInOutCanvas;
	[SerializeField] private Image fadeInOutImage;

	//Ustawienie skina jako naszego
	[SerializeField] private GameObject setThemePanel;
	[SerializeField] private Image setThemeButton;
	[SerializeField] private Button setThemeRealButton;
	[SerializeField] private GameObject coinsCashPanel;
	[SerializeField] private GameObject coinsOnlyPanel;
	[SerializeField] private GameObject pivotyPanel;
	[SerializeField] private GameObject coinsPanel;
	[SerializeField] private TextMeshProUGUI coinsQuantityText;
	[SerializeField] private TextMeshProUGUI coinsLimitText;
	[SerializeField] private TextMeshProUGUI coinsOnlyLimitText;
	[SerializeField] private TextMeshProUGUI priceText;
	[SerializeField] private RectTransform skinPointerBackground;
	[SerializeField] private RectTransform skinPointerImage;
	/// <summary>
	/// World-x span from the first slot to the last, measured in initSkinPointerParams;
	/// refreshSkinPointer divides by it.
	/// </summary>
	float fullSlotsDistance;

	private GameObject shopWindow;
	private ShopWindowController shopController;

	//unlockEffect
	[SerializeField] private GameObject unlockEffect;

	Vector2 coinsCashImagePos;
	Vector2 coinsOnlyImagePos;

	/// <summary>
	/// Range of the pointer's x; maxPointerPos is computed in initSkinPointerParams.
	/// </summary>
	float minPointerPos = -3.0f;
    float maxPointerPos;

	bool skinPointerFirstLoop = true;
    float skinPointerBackgroundWidth;
	float skinPointerWidth;
	float skinPointerUnit;
	/// <summary>
	/// Result of isAnyThemeToBuy; a value of -1 makes setCarouselPosition centre the current theme
	/// instead.
	/// </summary>
	int mostCostlyThemeIdx = -1;
	/// <summary>
	/// True while the swipe tween runs: a new swipe is ignored, and Update rescales the slots each
	/// frame.
	/// </summary>
	bool runningSwipe = false;
	const float SWIPE_MAX_TIME = 1.3f; //time of swipe effect to slider stop
	float rightBound;
	float leftBound = 20.5f;
	/// <summary>
	/// World units per screen pixel, set by setScreenUnit and used to turn touch deltas into
	/// carousel movement.
	/// </summary>
	float screenUnit;
	float startTouchPosX;
	float swipeStartPos;
	/// <summary>
	/// Screen x of the last touch-down; a swipe's throw distance is measured from it.
	/// </summary>
	float lastTouchDownPos;
	float lastTouchDownTime;
	RatioType actRatioType							= RatioType.Unknown;
	bool userOnline;

	/// <summary>
	/// Pointer x wrapped as a property so DOTween can read it and animate it.
	/// </summary>
	public float skinPointerPos {
		get { return skinPointerImage.GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot).x; }
		set { skinPointerImage.SetPositionX(value, CoordinateSystem.IgnoreAnchorsAndPivot); }
	}

	private void Awake() {
		if (Instance) {
			Destroy(gameObject);
			return;
		} else {
			Instance = this;
		}

		if (UIManager.Instance != null) {
			UIManager.Instance.backFunc = this.backToMenu;
		}
		
		// Prices are initialised before counting, so the slots and purchase panels below see them.
		ThemeManager.Instance.initThemesPrices();
		
		themesCount = ThemeManager.Instance.getThemesCount();
        // All per-slot arrays take the theme count as their length; any theme index is valid in
        // every array.
        slotsTranforms = new Transform[themesCount];
		slotsRenders = new SpriteRenderer[themesCount];
		shadowsRenders = new SpriteRenderer[themesCount];
		padlocksRenders = new SpriteRenderer[themesCount];
		surprises = new bool[themesCount];

		// updateCarousel uses this ratio to choose the smaller 5:4 centre scale.
		actRatioType = LevelManager.Instance.getRatioType();
		
		// Slots must exist before anything below reads their positions, and setActualSkin must run
		// before setCarouselPosition because a -1 index falls back to setThemeIdx.
		initCarouselSlots();
		setActualSkin();
		mostCostlyThemeIdx = ThemeManager.Instance.isAnyThemeToBuy();
        setCarouselPosition(mostCostlyThemeIdx);
		setScreenUnit();
		initShopWindow();

		if (shopWindow != null) {
			shopController = shopWindow.GetComponent<ShopWindowController>();
		}
	}

	/// <summary>
	/// Runs after Awake, so the slot positions are final when the pointer measures the slot span
	/// and is placed again with it.
	/// </summary>
	void Start () {
		refreshCoinsQuantityLabels();
		initSkinPointerParams();
		refreshSkinPointer();
		setCentralHandlePosition();
	}

    private void OnDisable() {
        if (UIManager.Instance != null) {
			UIManager.Instance.stopUIEffects();
		}
    }

    /// <summary>
    /// Fades the overlay image to transparent over 0.7 s and then hides its canvas.
    /// </summary>
    private void OnLevelWasLoaded(int level) {
		if (fadeInOutImage != null) {
			fadeInOutCanvas.SetActive(true);
			fadeInOutImage.DOFade(0f, 0.7f).SetEase(Ease.Linear).OnComplete(this.hideFadeInOutCanvas);
		}
	}

	private void hideFadeInOutCanvas() {
		fadeInOutCanvas.SetActive(false);
	}
	
	void Update() {
		
		float widthDiff = 0;
		// Keyboard scrolling moves the container 2 world units per second, and only while the end
		// slot in that direction has not yet crossed x 0.
		if (Input.GetKey(KeyCode.A)) {
			widthDiff = -1 * Time.deltaTime;
		} else if (Input.GetKey(KeyCode.D)) {
			widthDiff = 1 * Time.deltaTime;
		}
		
		if (widthDiff != 0) {
			bool widthDiffNormalized = true;
			if (widthDiff > 0) {
				if (slotsTranforms[0].position.x > 0) {
					widthDiffNormalized = false;
				}
			}
			if (widthDiff < 0) {
				if (slotsTranforms[themesCount - 1].position.x < 0) {
					widthDiffNormalized = false;
				}
			}
			if (widthDiffNormalized) {
				carouselContainer.position += 2f * widthDiff * Vector3.right;
				updateCarousel();
			}
		}

		Gesture myGesture = EasyTouch.current;
		
		// With more than one finger the method returns at once, which also skips the per-frame
		// swipe rescale at its end.
		if (myGesture.touchCount > 1) {
			return;
		} else {
			float actTime = myGesture.actionTime;
			float deltaTime = myGesture.deltaTime;
			float touchLength = myGesture.swipeLength;
			// A horizontal swipe end throws the carousel: the pixel distance since touch-down is
			// converted to world units and multiplied by 25. For example, 40 px at 0.01 world
			// units per pixel gives a 10-unit throw.
			if (myGesture.type == EasyTouch.EvtType.On_SwipeEnd) {
				EasyTouch.SwipeDirection swipeDirection = myGesture.swipe;
				if (swipeDirection == EasyTouch.SwipeDirection.Left || swipeDirection == EasyTouch.SwipeDirection.Right) {
					//podłączanie throw esffecta po puszczeniu ekranu
					float swipeDiff = myGesture.position.x - lastTouchDownPos; //one or value scale on device

					if (!runningSwipe) {
						runningSwipe = true;
						float sidesUnits = swipeDiff * screenUnit; //from one or value to real unit world
						float swipeValue = 25f	* sidesUnits;
						float distanceToMove = carouselContainer.position.x + swipeValue;

						if (swipeDirection == EasyTouch.SwipeDirection.Left) {
							//ustawienie dystansu przesunicia
							float diff = distanceToMove - carouselContainer.position.x;
							// A leftward throw is shortened so the last slot stops at x 0 instead
							// of passing it.
							float rightPos = slotsTranforms[themesCount - 1].position.x + diff;
							if (rightPos < 0) {
								distanceToMove = distanceToMove - rightPos;
							}
						} else if (swipeDirection == EasyTouch.SwipeDirection.Right) {
							// A rightward throw may not take the container past x 0, the position
							// at which the first slot, at local x 0, is centred.
							if (distanceToMove > 0) {
								distanceToMove = 0;
							}
						}
						
						float moveDistance = Mathf.Abs(distanceToMove - carouselContainer.position.x);

						// The tween carries an id so that a new touch can kill it by that id.
						Tween t = carouselContainer.DOMoveX(distanceToMove, SWIPE_MAX_TIME).SetId("tweeningSwipe").OnComplete(this.endTwinningSwipe);
					}

				}
			} else if (myGesture.type == EasyTouch.EvtType.On_Swipe || myGesture.type == EasyTouch.EvtType.On_TouchDown ) {
				if (myGesture.type == EasyTouch.EvtType.On_TouchDown) {
					lastTouchDownPos = myGesture.position.x;
					lastTouchDownTime = Time.realtimeSinceStartup;
				}
				
				float deltaPos = myGesture.deltaPosition.x;
				if (deltaPos != 0) {
					moveCarousel(deltaPos);
				}
			} else if (myGesture.type == EasyTouch.EvtType.On_TouchStart) {
				if (runningSwipe) {
					// A new touch stops the throw where it is; passing false kills the tween
					// without jumping to its end.
					DOTween.Kill("tweeningSwipe", false);
					runningSwipe = false;
				}
			}
		}
		
		// The tween moves only the container, so slot scales and the centred theme are recomputed
		// each frame while it runs.
		if (runningSwipe) {
			updateCarousel();
		}
	}

	void endTwinningSwipe() {
		runningSwipe = false;
	}

	/// <summary>
	/// Moves the carousel by a pixel delta converted to world units, clamped so neither end slot
	/// crosses x 0. For example, with the last slot at x 0.3 a move of -0.5 is cut to -0.3; once an
	/// end slot sits at 0, further moves that way do nothing.
	/// </summary>
	void moveCarousel(float moveScreenUnit) {
        float distance = moveScreenUnit * screenUnit;
		float normalizeMoveDiff = distance;
			
		if (normalizeMoveDiff < 0) {
			float rightPos = slotsTranforms[themesCount - 1].position.x;
			if (rightPos + normalizeMoveDiff < 0) {
				normalizeMoveDiff = -rightPos;
			}
		} else {
			float leftPos = slotsTranforms[0].position.x;
			if (leftPos + normalizeMoveDiff > 0) {
				normalizeMoveDiff = -leftPos;
			}
		}

		if (normalizeMoveDiff == 0) {
			return;
		}
		
		float newPosition = carouselContainer.position.x + normalizeMoveDiff;
		
		if (newPosition != carouselContainer.position.x) {
			// The container's y is reset to 0.2 on every drag move.
			carouselContainer.position = new Vector3(newPosition, 0.2f, 0f);
			updateCarousel();
		}
	}
	
	/// <summary>
	/// Moves the container to startTouchPosX plus the offset, capped at x 0 and, when moving left,
	/// pulled back so the last slot does not go left of x 0.
	/// </summary>
	void moveCarouselToValue(float moveSlotsValue, float actFingerPos) {
		float newPos = startTouchPosX + moveSlotsValue;
		if (newPos > 0) {
			newPos = 0;
		}
		if (newPos < carouselContainer.position.x) {
			float diff = newPos - carouselContainer.position.x;
			float rightPos = slotsTranforms[themesCount - 1].position.x + diff;
			if (rightPos < 0) {
				newPos = newPos - rightPos;
			}
		}
		
		if (newPos != carouselContainer.position.x) {
			carouselContainer.position = new Vector3(newPos, carouselContainer.position.y, 0f);
			updateCarousel();
		}
	}
	
	/// <summary>
	/// Rescales every slot within 4 world units of x 0 and makes the largest one the shown theme.
	/// Sorting orders and panels are refreshed only when that index changes. Slots further out keep
	/// the scale they last had.
	/// </summary>
	void updateCarousel() {
        int idxForLargestScale = -1;
        float maxScale = 0f;

        for (int i = 0; i < themesCount; i++) {
            Transform ts = slotsTranforms[i];
            float tsPos = Mathf.Abs(ts.position.x);
			if (tsPos > 4f) {
				continue;
			}
			if (!surprises[i]) {
				float tsScale = CENTRE_SLOT_SCALE - tsPos * slot_factor;
				if (actRatioType == RatioType.Ratio_5_4) {
					tsScale = CENTRE_SLOT_SCALE_5_4 - tsPos * slot_factor;
				}
				ts.localScale = new Vector3(tsScale, tsScale, 1f);
				if (tsScale > maxScale) {
					idxForLargestScale = i;
					maxScale = tsScale;
				}
			} else {
				// Surprise slots use their own centre scale and falloff; at d = 2.16 this gives
				// 0.40 - 2.16*0.0384 ≈ 0.317.
				float tsScale = CENTRE_SURPRISE_SCALE - tsPos * surprise_factor;
				ts.localScale = new Vector3(tsScale, tsScale, 1f);
				if (tsScale > maxScale) {
					idxForLargestScale = i;
					maxScale = tsScale;
				}
			}
        }
		if (idxForLargestScale >= 0) {
			if (idxForLargestScale != actThemeIdx) {
				actThemeIdx = idxForLargestScale;
				refreshSlotsSortingOrder(actThemeIdx);
				actShowTheme = ThemeManager.Instance.getThemeByIndex(actThemeIdx);
				showThemeStatus(actShowTheme);
			}
		}

		refreshSkinPointer();
	}

	/// <summary>
	/// Stacks the centred slot and its two neighbours on each side: the centre is drawn at 10,
	/// neighbours one away at 6 and two away at 3, each with its shadow one below and its padlock
	/// one above. Slots further out keep the orders they had.
	/// </summary>
	void refreshSlotsSortingOrder(int idxForLargestScale) {
		slotsRenders[idxForLargestScale].sortingOrder = 10;
		if (!surprises[idxForLargestScale]) {
			shadowsRenders[idxForLargestScale].sortingOrder = 9;
			padlocksRenders[idxForLargestScale].sortingOrder = 11;
		}

		if (idxForLargestScale - 1 >= 0) {
			slotsRenders[idxForLargestScale - 1].sortingOrder = 6;
			if (!surprises[idxForLargestScale - 1]) {
				shadowsRenders[idxForLargestScale - 1].sortingOrder = 5;
				padlocksRenders[idxForLargestScale - 1].sortingOrder = 7;
			}
		}
		
		if (idxForLargestScale - 2 >= 0) {
			slotsRenders[idxForLargestScale - 2].sortingOrder = 3;
			if (!surprises[idxForLargestScale - 2]) {
				shadowsRenders[idxForLargestScale - 2].sortingOrder = 2;
				padlocksRenders[idxForLargestScale - 2].sortingOrder = 4;
			}
		}
			
		if (idxForLargestScale + 1 < themesCount) {
			slotsRenders[idxForLargestScale + 1].sortingOrder = 6;
			if (!surprises[idxForLargestScale + 1]) {
				shadowsRenders[idxForLargestScale + 1].sortingOrder = 5;
				padlocksRenders[idxForLargestScale + 1].sortingOrder = 7;
			}
		}

		if (idxForLargestScale + 2 < themesCount) {
			slotsRenders[idxForLargestScale + 2].sortingOrder = 3;
			if (!surprises[idxForLargestScale + 2]) {
				shadowsRenders[idxForLargestScale + 2].sortingOrder = 2;
				padlocksRenders[idxForLargestScale + 2].sortingOrder = 4;
			}
		}
	}

	/// <summary>
	/// Applies the shown theme, records its name in LevelManager and returns to the menu scene.
	/// </summary>
	public void setActShowTheme() {
		ThemeManager.Instance.setThemeByName(actShowTheme.getName());

		if (LevelManager.Instance != null) {
			LevelManager.Instance.setChooseThemeName(actShowTheme.getName());
		}
		backToMenu();
	}

	//buying skin by money
	public void buySkinByMoney() {
		unlockTheme = actShowTheme;

		MusicController.Instance.playClickClip();

		// The store product id is "skin_" plus the lowercased theme name, so a theme named Forest
		// is bought as "skin_forest".
		string skinName = "skin_" + unlockTheme.getName().ToLower();

		// With the dev flag set, the store is skipped and the success path runs at once.
		if (LevelManager.devTestInApps) {
			successBuySkin(unlockTheme.getName());
			return;
		}

		IAPManager.Instance.afterBuyFuncStringParam = this.successBuySkin;
		IAPManager.Instance.purchase(skinName);
	}

	/// <summary>
	/// Purchase callback. When the returned name is not unlockTheme's, the theme is looked up by
	/// that name, and nothing happens if no theme matches.
	/// </summary>
	private void successBuySkin(string skinName) {
		if (!unlockTheme.getName().Equals(skinName)) {
			unlockTheme = ThemeManager.Instance.getThemeByName(skinName);
			if (unlockTheme == null) {
				return;
			}
		}

		unlockTheme.setThemeUnlocked();

		if (LevelManager.Instance != null) {
			LevelManager.Instance.addSkinToUnlockedList(unlockTheme.getName());
		}

		// The index is looked up by name because the unlocked theme need not be the slot now
		// shown.
		StartCoroutine(showBuyEffect(ThemeManager.Instance.getThemeIndexByName(unlockTheme.getName())));
		AchievManager.Instance.actualizeAchievmentsByGroupId(3);
	}

	public void buySkinByCoins() {
		int actCoins = LevelManager.Instance.getCoins();

		int price = actShowTheme.coinsToUnlocked();
		
		// With too few coins the shop opens instead; for example, 300 coins against a price of 500
		// opens it.
		if (actCoins < price) {
			openShopWindow();
			return;
		}
		
		unlockTheme = actShowTheme;

		// Coins are deducted and the label refreshed before the theme is unlocked and recorded.
		LevelManager.Instance.changeCoinsQuantity(-price);
		refreshCoinsQuantityLabels();
		
		unlockTheme.setThemeUnlocked();

		if (LevelManager.Instance != null) {
			LevelManager.Instance.addSkinToUnlockedList(unlockTheme.getName());
		}

		StartCoroutine(showBuyEffect(actThemeIdx));

		AnalyticsManager.sendDesignEvent("getSkinByCoins:" + unlockTheme.getName() + ":" + price);
		AchievManager.Instance.actualizeAchievmentsByGroupId(3);
	}

	/// <summary>
	/// Timed unlock effect: after 0.2 s the sound and particle effect start, after another 0.3 s
	/// the padlock is hidden, and after 0.1 s more the panels are refreshed, but only if the bought
	/// theme is still the one shown, compared by order id.
	/// </summary>
	private IEnumerator showBuyEffect(int buyThemeIdx) {
		yield return new WaitForSeconds(0.2f);

		MusicController.Instance.playUnlockBrainClip();

		GameObject effect = Instantiate(unlockEffect, slotsTranforms[buyThemeIdx].position, Quaternion.identity);
		
		yield return new WaitForSeconds(0.3f);

		padlocksRenders[buyThemeIdx].enabled = false;

		yield return new WaitForSeconds(0.1f);

		if (actShowTheme.getOrderId() == unlockTheme.getOrderId()) {
			showThemeStatus(actShowTheme);
		}
	}

	void hideUIElems() {
		
	}

	void showUIElems() {
		
	}

	/// <summary>
	/// Shifts the container so the slot at idx sits at world x 0; for example, a slot at x 6.48
	/// moves the container by -6.48. An idx of -1 means the current theme, and an index beyond the
	/// count is ignored.
	/// </summary>
	void setCarouselPosition(int idx) {
		if (idx >= themesCount) {
			return;
		}
		if (idx == -1) {
			idx = setThemeIdx;
		}
		actShowTheme = ThemeManager.Instance.getThemeByIndex(idx);
		actThemeIdx = idx;
		float moveDistance = slotsTranforms[idx].position.x;
		Vector3 v = carouselContainer.position;
		v.x -= moveDistance;
		carouselContainer.position = v;

		updateCarousel();
		refreshSlotsSortingOrder(actThemeIdx);
		showThemeStatus(actShowTheme);
	}

	void setMostCostlySkin() {
		Theme t = ThemeManager.Instance.getThemeByIndex(mostCostlyThemeIdx);
		if (t != null) {
			actShowTheme = t;
			setCarouselPosition(mostCostlyThemeIdx);
			showThemeStatus(actShowTheme);
		}
	}

	/// <summary>
	/// Records the current theme's index and adds a copy of its prefab behind the carousel, blurred
	/// at 0.6 with alpha 0.4.
	/// </summary>
	void setActualSkin() {
		if (ThemeManager.Instance == null) {
			return;
		}
		
		Theme myTheme = ThemeManager.Instance.getActualTheme();
		setThemeIdx = ThemeManager.Instance.getThemeIndexByName(myTheme.getName());

		if (myTheme != null) {
			GameObject prefab = myTheme.getPrefabResource();
			GameObject mySkinObj = 
                Instantiate(prefab, prefab.transform.position, Quaternion.Euler(0, 0, 0));
			mySkin = mySkinObj;
			setSkinSize();
			_2dxFX_Blur blur = mySkin.AddComponent<_2dxFX_Blur>();
			blur.Blur = 0.6f;
			blur._Alpha = 0.40f;
		}
	}

	void setSkinSize() {
		if (mySkin != null) {
			mySkin.transform.position = new Vector3(0f, ThemeManager.Instance.getBackgroundVertPos(), 0f);
			// Scaled to 2% larger than ThemeManager's background scale.
			mySkin.transform.localScale = new Vector3(ThemeManager.Instance.getBackgroundScale() * 1.02f, ThemeManager.Instance.getBackgroundScale() * 1.02f, 1f);
		}
	}
	
	/// <summary>
	/// Chooses the panels for a theme. An unlocked theme, or a pivoty theme when pivoty is present,
	/// gets the set button, dimmed to alpha 0.3 and disabled if it is already the current theme. A
	/// locked bet-only theme shows no purchase panel, a pivoty theme shows the pivoty panel, a
	/// price above 0.5 shows coins plus cash, and anything else, such as a price of 0, shows coins
	/// only.
	/// </summary>
	void showThemeStatus(Theme actTheme) {
		if (actTheme.isThemeUnlocked() || (actTheme.isPivotyRequired() && LevelManager.Instance.isPivotyPresent())) {
			if (ThemeManager.Instance.getActualTheme().Equals(actTheme)) {

				setThemePanel.SetActive(true);
				
				Color setThemePanelColor = setThemeButton.color;
				setThemePanelColor.a = 0.3f;
				setThemeButton.color = setThemePanelColor;

				setThemeRealButton.interactable = false;
			} else {

				setThemePanel.SetActive(true);
				//ustawienie przycisku ok
				
				Color setThemePanelColor = setThemeButton.color;
				setThemePanelColor.a = 1f;
				setThemeButton.color = setThemePanelColor;

				setThemeRealButton.interactable = true;
			}

			coinsCashPanel.SetActive(false);
			coinsOnlyPanel.SetActive(false);
			pivotyPanel.SetActive(false);
		} else {
			//ukrywanie przycisku ok
			setThemePanel.SetActive(false);
			refreshCoinsQuantityLabels();

			if (actTheme.isBetOnly()) {
				coinsCashPanel.SetActive(false);
				coinsOnlyPanel.SetActive(false);
				pivotyPanel.SetActive(false);
			} else if (actTheme.isPivotyRequired()) {
				pivotyPanel.SetActive(true);
				coinsCashPanel.SetActive(false);
				coinsOnlyPanel.SetActive(false);
			} else {
				pivotyPanel.SetActive(false);
				if (actTheme.getPrice() > 0.5) {
					coinsCashPanel.SetActive(true);
					coinsOnlyPanel.SetActive(false);
					coinsLimitText.text = actTheme.coinsToUnlocked().ToString();
					priceText.text = actTheme.getRealPrice();
				} else {
					coinsCashPanel.SetActive(false);
					coinsOnlyPanel.SetActive(true);
					coinsOnlyLimitText.text = actTheme.coinsToUnlocked().ToString();
				}
			}
		}
	}

	/// <summary>
	/// Goes ahead only when the network is reachable; shows a wait message and then shares from a
	/// coroutine.
	/// </summary>
	public void shareThemeBySocialMedia() {
        themeToShare = actShowTheme;
		checkInternetConnection();
		if (!userOnline) {
			UIManager.Instance.showOfflineAlert();
			return;
		}
		MusicController.Instance.playClickClip();
		UIManager.Instance.showWaitMsg();

		StartCoroutine(shareTheme());
    }

	/// <summary>
	/// Downloads the theme's share image into a texture, which LoadImageIntoTexture resizes to the
	/// image, and opens the platform share intent with fixed text; any download error shows the
	/// failure message.
	/// </summary>
	IEnumerator shareTheme() {
		string fileName = themeToShare.getWallpaperFile() + "_share";
		
		string url = "https://wallpapers.example/shareandroid/" + fileName + ".jpg";	
		int texHeight = 1024;
		int texWidth = 1024;
		Texture2D tex = new Texture2D(texWidth, texHeight, TextureFormat.ARGB32, false);
		WWW www = new WWW(url);
		yield return www;

		if (www.isDone && string.IsNullOrEmpty(www.error)) {
			www.LoadImageIntoTexture(tex);

			string shareText = "https://play.google.com/store/apps/details?id=com.lanvotra.dotbrain";
			string mySentence = "Look! This game is awesome #dotbrain #lanvotra ";
			AndroidSocialGate.StartShareIntent ("Dot Brain", mySentence + shareText, tex, string.Empty);
		} else {
			UIManager.Instance.failWallpaperMsg();
		}
		www.Dispose();
	}
	
	public void saveThemeToGallery() {
        themeToShare = actShowTheme;
		checkInternetConnection();
		if (!userOnline) {
			UIManager.Instance.showOfflineAlert();
			return;
		}
		MusicController.Instance.playClickClip();
		UIManager.Instance.showWaitMsg();

        StartCoroutine(downloadTheme());
    }

	/// <summary>
	/// Picks the wallpaper variant whose aspect, 16:9 or 4:3, lies closer to the device ratio. A
	/// ratio of 1.5 is 0.277 from 1.777 and 0.167 from 1.333, so it gets the 1536x2048 file, while
	/// 2.0 gets the 750x1334 one.
	/// </summary>
	IEnumerator downloadTheme() {
		string fileName = themeToShare.getWallpaperFile();
		
		int texHeight = 1334;
		int texWidth = 750;
		
		float myRatio = LevelManager.Instance.getRatio();
		float diff16_9 = Mathf.Abs(1.777f - myRatio);
		float diff4_3 = Mathf.Abs(1.333f - myRatio);
		if (diff16_9 < diff4_3) {
			fileName += "_750";
		} else {
			fileName += "_1536";
			texHeight = 2048;
			texWidth = 1536;
		}
		
		string url = "https://wallpapers.example/skins/" + fileName + ".jpg";	
		
		Texture2D tex = new Texture2D(texWidth, texHeight, TextureFormat.ARGB32, false);
		WWW www = new WWW(url);
		yield return www;
		
		if (www.isDone && string.IsNullOrEmpty(www.error)) {
			www.LoadImageIntoTexture(tex);
			
			//Subscribe to the Result event.
			AndroidCamera.Instance.OnImageSaved += OnImageSaved;
			AndroidCamera.Instance.SaveImageToGallery(tex, themeToShare.getName());
		} else {
			UIManager.Instance.failWallpaperMsg();
		}
		www.Dispose();

		Destroy(tex);
	}

	private void OnImageSaved(GallerySaveResult result) {
		AndroidCamera.Instance.OnImageSaved -= OnImageSaved;
		
		if (result.IsSucceeded) {
			UIManager.Instance.showWallpaperMsg();
		} else {
			UIManager.Instance.failWallpaperMsg();
		}
	}

	public void refreshCoinsQuantityLabels() {
		coinsQuantityText.text = LevelManager.Instance.getCoins().ToString();
	}

	public void backToMenu() {
		MusicController.Instance.playClickClip();
		UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenuHero");
	}

	/// <summary>
	/// Checks only the reported reachability; a reachable network can still fail the download,
	/// which falls through to the error message.
	/// </summary>
	void checkInternetConnection() {
		userOnline = Application.internetReachability != NetworkReachability.NotReachable;
	}

	/// <summary>
	/// Maps scroll progress to the pointer's x. Progress is the container's leftward offset over
	/// the slot span, snapped to the ends within 1%. For example, a span of 21.6 and container x
	/// -10.8 give 0.5, so the pointer lands halfway between minPointerPos and maxPointerPos.
	/// </summary>
	void refreshSkinPointer() {
		float leftPos = -1f * carouselContainer.position.x;
		
		float posFactor = leftPos / fullSlotsDistance;
		float newHandlerPos = 0;
		if (posFactor <= 0.01f) {
			newHandlerPos = this.minPointerPos;
		} else if (posFactor >= 0.99f) {
			newHandlerPos = maxPointerPos;
		} else {
			newHandlerPos = this.minPointerPos + (maxPointerPos - this.minPointerPos) * posFactor;
		}

		skinPointerImage.SetPositionX(newHandlerPos, CoordinateSystem.IgnoreAnchorsAndPivot);
	}

	/// <summary>
	/// Places the pointer by theme index instead: the first theme at 0, the last at the track's
	/// right end plus 2, others at index times skinPointerUnit. It jumps on the first call and
	/// tweens over 0.2 s after that.
	/// </summary>
	void refreshSkinPointer2() {
		int themeIdx = ThemeManager.Instance.getThemeIndexByName(actShowTheme.getName());
		if (themeIdx >= 0) {
			themeIdx += 1; //min idx = 1

			float newHandlerPos = 0;
			
			if (themeIdx == 1) {
				newHandlerPos = 0;
			} else if (themeIdx == themesCount) {
				newHandlerPos = skinPointerBackgroundWidth - skinPointerWidth + 2f;
			} else {
				newHandlerPos = (themeIdx - 1) * skinPointerUnit;
			}

			if (skinPointerFirstLoop) {
				skinPointerImage.SetPositionX(newHandlerPos, CoordinateSystem.IgnoreAnchorsAndPivot);
			} else {
				Tween t = DOTween.To(()=> skinPointerPos, x=> skinPointerPos = x, newHandlerPos, 0.2f).SetEase(Ease.Linear);
			}
		}

		if (skinPointerFirstLoop) {
			skinPointerFirstLoop = false;
		}
	}

	void initSkinPointerParams() {
		fullSlotsDistance = slotsTranforms[themesCount - 1].position.x - slotsTranforms[0].position.x;
	
		if (skinPointerBackground != null) {
			skinPointerBackgroundWidth = skinPointerBackground.GetSize(CoordinateSystem.IgnoreAnchorsAndPivot).x;
		}
		if (skinPointerImage != null) {
			skinPointerWidth = skinPointerImage.GetSize(CoordinateSystem.IgnoreAnchorsAndPivot).x;
		}

		// The track width minus the pointer width is split across count-1 gaps; for example, a
		// track of 400 and a pointer of 40 with 10 themes give 40 per step.
		skinPointerUnit = (skinPointerBackgroundWidth - skinPointerWidth) / (themesCount - 1);
		maxPointerPos = skinPointerBackgroundWidth - skinPointerWidth + 6f;
	}

	void setCentralHandlePosition() {
		// Passes the pointer's height, converted with the main camera, to WindowsManager for
		// vertical window placement.
		Vector3 skinPos = Camera.main.ScreenToWorldPoint(skinPointerImage.transform.position);
		if (WindowsManager.Instance != null) {
			WindowsManager.Instance.setWindowsVerticalPosition(skinPos.y);
		}
	}

	/// <summary>
	/// Does nothing if the shop is already open; while it is open, the back action closes the shop
	/// instead of leaving the screen.
	/// </summary>
	public void openShopWindow() {
		if (shopWindow.activeSelf) {
			return;
		}
		shopWindow.SetActive(true);
		this.shopController.showWindow();

		MusicController.Instance.playClickClip();
		
		if (UIManager.Instance != null) {
			UIManager.Instance.backFunc = this.closeShopWindow;
		}
	}

	/// <summary>
	/// Slides the shop out and restores the back action to returning to the menu.
	/// </summary>
	public void closeShopWindow() {
		MusicController.Instance.playClickClip();
		this.shopController.slideOutWindow();
		
		if (UIManager.Instance != null) {
			UIManager.Instance.backFunc = this.backToMenu;
		}
	}

	private void initCarouselSlots() {
		carouselContainer.gameObject.SetActive(false); //to fix bug with wrong select element with highest scale
		
		// Slots are laid out 2.16 local units apart, slot i at i * 2.16.
		float diff = 2.16f;
	
		List<Theme> themes = ThemeManager.Instance.getThemes();

		for (int i = 0; i < themesCount; i++) {
			Theme theme = themes[i];
			if (theme != null) {
				//skin tu nie jest kupiony atypowo czyli slot to zakupisz pieniedzmi
				//niespodzianka dla nieznajaych
				if (theme.isBetOnly() && !theme.isThemeUnlocked()) {
					// Locked bet-only themes get a surprise slot with no shadow or padlock.
					GameObject slot = Instantiate(surprisePrefab, surprisePrefab.transform.position, Quaternion.Euler(0, 0, 0));
                	SpriteRenderer slotRender = slot.GetComponent<SpriteRenderer>();

					slot.transform.parent = carouselContainer;
					slot.transform.localPosition = new Vector3(i * diff, 0, 0);
					slot.transform.localScale = new Vector3(BASE_SURPRISE_SCALE, BASE_SURPRISE_SCALE, 1f);
					
					slotsTranforms[i] = slot.transform;
					slotsRenders[i] = slotRender;
					surprises[i] = true;
				} else {
					//normalne ustawienie
					surprises[i] = false;
					// Other themes get a slot showing the sprite from their prefab's
					// SpriteRenderer; themes without one get no slot.
					GameObject themeObject = theme.getPrefabResource();
					if (themeObject != null) {
						SpriteRenderer themeRenderer = themeObject.GetComponent<SpriteRenderer>();
						if (themeRenderer != null) {
							GameObject slot = Instantiate(slotPrefab, slotPrefab.transform.position, Quaternion.Euler(0, 0, 0));
							SpriteRenderer slotRender = slot.GetComponent<SpriteRenderer>();
							slotRender.sprite = themeRenderer.sprite;

							slot.transform.parent = carouselContainer;
							slot.transform.localPosition = new Vector3(i * diff, 0, 0);
							slot.transform.localScale = new Vector3(BASE_SLOT_SCALE, BASE_SLOT_SCALE, 1f);
							
							slotsTranforms[i] = slot.transform;
							slotsRenders[i] = slotRender;

							SpriteRenderer[] slotChildRenders = slot.GetComponentsInChildren<SpriteRenderer>();

							foreach (SpriteRenderer rendr in slotChildRenders) {
								// Shadow and padlock are found by child object name, and the
								// padlock is hidden for unlocked themes.
								if (rendr.gameObject.name.Equals("Shadow")) {
									shadowsRenders[i] = rendr;
								} else if (rendr.gameObject.name.Equals("Padlock")) {
									padlocksRenders[i] = rendr;
									if (theme.isThemeUnlocked()) {
										padlocksRenders[i].enabled = false;
									}
								}
							}
						}
					}
				}
			}
		}
		
		carouselContainer.gameObject.SetActive(true);
	}

	/// <summary>
	/// World distance between screen pixels x 0 and x 1, which is world units per pixel.
	/// </summary>
	void setScreenUnit() {
		Vector3 onePos = Camera.main.ScreenToWorldPoint(Vector3.zero);
		Vector3 realOnePos = Camera.main.ScreenToWorldPoint(Vector3.right);
		screenUnit = Vector3.Distance(onePos, realOnePos);
	}

	public void afterBuyCoffee() {
		StartCoroutine(afterBuyCoffeeCoroutine());
	}

	private IEnumerator afterBuyCoffeeCoroutine() {
		closeShopWindow();
		yield return new WaitForSeconds(0.5f);
		if (UIManager.Instance != null) {
			UIManager.Instance.showThanksForCoffeeWindow();
		}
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
	/// Closes the shop and plays the award animation; unlike the ad path, it does not change the
	/// coin total here.
	/// </summary>
	private IEnumerator afterBuyCoinsCoroutine(int coinsQuantity) {
		closeShopWindow();
		yield return StartCoroutine(showCoinsAwardEffectFromAd(coinsQuantity));
	}

	public void afterShowAd() {
		StartCoroutine(afterShowAdCoroutine());
	}

	private IEnumerator afterShowAdCoroutine() {
		// Coins for the ad are added before the animation, so the final label refresh shows the
		// new total.
		LevelManager.Instance.changeCoinsQuantity(LevelManager.COINS_FROM_AD);
		closeShopWindow();
		yield return StartCoroutine(showCoinsAwardEffectFromAd(LevelManager.COINS_FROM_AD));
	}

	/// <summary>
	/// Award animation: the canvas fades in, the coin and panel scale up, and the text counts from
	/// 0 to the award over 0.6 s, refreshed each frame until the tweened value equals it. The total
	/// label updates 1.5 s later, then everything scales down, fades out and is hidden.
	/// </summary>
	private IEnumerator showCoinsAwardEffectFromAd(int coinsQuantity) {
		int fullCoinsAward = coinsQuantity;
		yield return new WaitForSeconds(0.5f);

		adLargeCoinObject.transform.localScale = new Vector3(0.05f, 0.05f, 1f);
		adCoinsAwardPanel.transform.localScale = new Vector3(0.05f, 0.05f, 1f);

		adCoinsAwardText.text = string.Empty;
		CanvasGroup adCoinsCanvasGroup = adCoinsCanvas.GetComponent<CanvasGroup>();
		if (adCoinsCanvasGroup != null) {
			adCoinsCanvas.SetActive(true);
		}
		adCoinsCanvasGroup.DOFade(1f, 0.7f);

		yield return new WaitForSeconds(0.5f);

		scaleUpFadeIn(adLargeCoinObject, 0.9f, 1f, Ease.OutBack);
		scaleUpFadeIn(adCoinsAwardPanel.gameObject, 0.8f, 1f, Ease.OutBack);

		yield return new WaitForSeconds(0.3f);

		MusicController.Instance.playDrawCoinsClip();
		Vector3 worldPos = Vector3.zero;
		GameObject effect = Instantiate(coinsEffect, worldPos, Quaternion.identity);

		int tmpCoinsAward = 0;
		DOTween.To(()=> tmpCoinsAward, x=> tmpCoinsAward = x, fullCoinsAward, 0.6f);
		bool valueSet = false;
		while (!valueSet) {
			yield return new WaitForEndOfFrame();
			adCoinsAwardText.text = tmpCoinsAward.ToString();
			if (fullCoinsAward == tmpCoinsAward) {
				valueSet = true;
			}
		}
		
		yield return new WaitForSeconds(1.5f);

		refreshCoinsQuantityLabels();
		scaleDownFadeOut(adLargeCoinObject, 0.5f, 0.05f);
		scaleDownFadeOut(adCoinsAwardPanel.gameObject, 0.5f, 0.05f);

		yield return new WaitForSeconds(0.3f);
		adCoinsCanvasGroup.DOFade(0f, 0.7f);

		yield return new WaitForSeconds(0.8f);
		if (adCoinsCanvasGroup != null) {
			adCoinsCanvas.SetActive(false);
		}
	}

	/// <summary>
	/// Scales down with InBack while fading the Image, if present, to transparent in parallel.
	/// </summary>
	void scaleDownFadeOut(GameObject obj, float tweenTime, float endScale) {
		Sequence mySeq = DOTween.Sequence();
		Tween myTween = obj.transform.DOScale(new Vector3(endScale, endScale, 1f), tweenTime).SetEase(Ease.InBack);
		mySeq.Append(myTween);
		Image img = obj.GetComponent<Image>();
		if (img != null) {
			Tween fadeOut = img.DOFade(0f, tweenTime).SetEase(Ease.Linear);
			mySeq.Join(fadeOut);
		}
	}

	/// <summary>
	/// A 0.2 s fade-in of the Image, if present, runs alongside the scale tween, which Join places
	/// at the same start.
	/// </summary>
	void scaleUpFadeIn(GameObject obj, float tweenTime, float endScale, Ease easeMode = Ease.OutBack) {
		Sequence mySeq = DOTween.Sequence();
		Image img = obj.GetComponent<Image>();
		if (img != null) {
			Tween fadeIn = img.DOFade(1f, 0.2f).SetEase(Ease.Linear);
			mySeq.Append(fadeIn);
		}
		
		Tween myTween = obj.transform.DOScale(new Vector3(endScale, endScale, 1f), tweenTime).SetEase(easeMode);
		mySeq.Join(myTween);
	}

	/// <summary>
	/// Loads the shop prefab that matches the screen ratio and points its back and large-area
	/// buttons at closeShopWindow. It then parents the shop under MenuCanvas, or Canvas if that is
	/// not found, keeping its local layout, and starts it hidden.
	/// </summary>
	private void initShopWindow() {
		RatioType ratioType = LevelManager.Instance.getRatioType();

		if (ratioType == RatioType.Ratio_5_4 || ratioType == RatioType.Ratio_4_3 || ratioType == RatioType.Ratio_3_2) {
			shopWindow = Instantiate(Resources.Load("ShopWindowRatio5_4")) as GameObject;
        } else if (ratioType == RatioType.Ratio_18_5_9) {
			shopWindow = Instantiate(Resources.Load("ShopWindowRatio18_5_9")) as GameObject;
		} else {
			shopWindow = Instantiate(Resources.Load("ShopWindowStandard")) as GameObject;
		}
        
        if (shopWindow == null) {
			return;
		}

		Button[] allButtons = shopWindow.GetComponentsInChildren<Button>();

		foreach(Button b in allButtons) {
			
			if (b.name.Equals("BackButton") || b.name.Equals("LargeAreaButton")) {
				b.onClick.RemoveAllListeners();
				b.onClick.AddListener(this.closeShopWindow);
			}
		}
		
		GameObject parentObj = GameObject.Find("MenuCanvas");
		if (parentObj == null) {
			parentObj = GameObject.Find("Canvas");
		}

		if (parentObj != null) {
            shopWindow.transform.SetParent(parentObj.transform, false);
            shopWindow.SetActive(false);
        }
	}
}
