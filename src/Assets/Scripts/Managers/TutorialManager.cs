/*
 * Runs a scripted tutorial level of a dot-linking puzzle from one singleton instance. It builds a
 * square board of coloured dots from the current level and loads precomputed solutions for that
 * board. The player may only trace the next move of a matching solution, and a looping finger
 * animation shows that move. A committed move clears the linked cells, drops the dots above and
 * plays a scripted sideways rock fall; hints and undos run through the same path. The field state
 * tracks each move, and tutorialState blocks input while runTipsSequence shows tips.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using System;
using System.Text;
using Newtonsoft.Json;

public class TutorialManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake by the first instance; any later instance destroys its own GameObject before
	/// touching level data.
	/// </summary>
	public static TutorialManager Instance;
	[SerializeField] GameObject gamePlayCanvas;
	[SerializeField] GameObject completeBoardCanvas;
	[SerializeField] Animator remainMovesAnimator;
	Transform actTipWindow;
	int actTipStep;
	/// <summary>
	/// Shown in order by runTipsSequence, indices 0 to 4, so all five slots need a window assigned.
	/// </summary>
	[SerializeField] Transform[] tipsWindows=new Transform[5];

	[SerializeField] GameObject fadeInOutCanvas;
	[SerializeField] Image fadeInOutImage;
	[SerializeField] Transform finger;
	[SerializeField] GameObject trailObj;
	TrailRenderer trailRender;

	[SerializeField] RectTransform coinsPanel;
	[SerializeField] Image belkaImage;
	[SerializeField] Sprite belkaSprite;
	[SerializeField] TextMeshProUGUI coinsQuantityLabel;

	[SerializeField] RectTransform coinsAwardPanel;
	[SerializeField] TextMeshProUGUI coinsAwardText;
	[SerializeField] TextMeshProUGUI wowText;


	[SerializeField] Image heroCompleteImage;

	[SerializeField] GameObject coinsEffect;
	[SerializeField] GameObject attributeEffect;
	[SerializeField] GameObject largeCoinObject;

	[SerializeField] Image attributeImage;

	bool showCompleteLevel=false;

	[SerializeField] Transform effectsContainer;

	[SerializeField] RectTransform belkaRectTrans;

	// Board declarations
	int[,] board;
	/// <summary>
	/// World position of each cell's starting dot, filled by initDotsPosArray and read by
	/// showFinger; a cell that had no dot at load keeps Vector2.zero.
	/// </summary>
	Vector2[,] boardPos;
	string boardId;
	int boardSize;
	string boardDef;

	/// <summary>
	/// Counts down from allowMoves on each committed move and back up on each undo; runTipsSequence
	/// advances the tutorial by watching this value drop.
	/// </summary>
	int remainMoves;
	int allowMoves;
	[SerializeField] Transform boardContainer;
	[SerializeField] TextMeshProUGUI remainMovesText;
	[SerializeField] Button undoButton;
	[SerializeField] Button hintButton;
	[SerializeField] Image undoImage;
	[SerializeField] Image hintImage;
	[SerializeField] Image daltonButtonImage;



	[SerializeField] GameObject dotPrefab;
	[SerializeField] GameObject dotHolePrefab;
	/// <summary>
	/// Holds every dot created at load, including ones later hidden by moves, so most loops filter
	/// on IsAvail when only visible dots count.
	/// </summary>
	List<DotTut> dotsList=new List<DotTut>();
	/// <summary>
	/// Board values are 1-based colour numbers, so colour n uses entry n-1 and the value 0 is free
	/// to mean an empty cell.
	/// </summary>
	Color32[] colorsPallete=new Color32[10];

	/// <summary>
	/// Move-cycle state: it gates input, the hint and undo buttons and the pause windows, and moves
	/// through None, Selecting, WaitingForMoveToEnd, WaitingForUndo, WaitingForHintEnd,
	/// LevelComplete, LackOfMove and LackOfProperMove.
	/// </summary>
	GameState state;
	/// <summary>
	/// Kept apart from state: while it is WaitingForTip, addDotToMove and useHint ignore the player
	/// so a tip window can be read before the next move.
	/// </summary>
	GameState tutorialState;

	int actChosenColor; // none is 0
	/// <summary>
	/// chosenDots and linkList stay parallel: link k joins chosen dot k to dot k+1, so a chain of n
	/// dots has n-1 links.
	/// </summary>
	List<DotTut> chosenDots=new List<DotTut>();
	[SerializeField] GameObject linkPrefab;
	[SerializeField] GameObject crackEffect;
	[SerializeField] GameObject undoEffect;
	/// <summary>
	/// Pools of particle systems reused once stopped; entries are added when none is free and are
	/// not removed here.
	/// </summary>
	List<ParticleSystem> crackEffectPool=new List<ParticleSystem>();
	List<ParticleSystem> undoEffectPool=new List<ParticleSystem>();

	[SerializeField] SpriteMask hangWindowMask;

	[SerializeField] GameObject getCoinsWindow;
	[SerializeField] GameObject pauseWindow;
	

	List<Link> linkList=new List<Link>();
	float[] xCoords;
	float[] yCoords;
	GameObject mySkin;

	bool dotsFallEnded=false;
	bool rockFallEnded=false;
	List<RockFallElemTut> rockFallDots=new List<RockFallElemTut>();

	/// <summary>
	/// Poll interval for every fall-related wait loop, and also the pause before dots start falling
	/// after a move.
	/// </summary>
	float fallDelayTime=0.1f;

	List<Solution> allSolutions;
	/// <summary>
	/// actMoves, undoList and endTimesList each grow by one per committed move and shrink by one
	/// per undo; actMoves.Count is the index of the next move looked up in a matching solution.
	/// </summary>
	List<Move> actMoves=new List<Move>();
	List<int[,]> undoList=new List<int[,]>();
	/// <summary>
	/// Incremented in makeMove and decremented in useUndo; lastProperMoveNumber copies it whenever
	/// findNextProperMove finds a target move.
	/// </summary>
	int actMoveNumber=0;
	int lastProperMoveNumber=0;
	/// <summary>
	/// Null when no loaded solution matches actMoves; addDotToMove then rejects every dot, so only
	/// undo or hint can move the game on.
	/// </summary>
	Move nextProperMove;

	float dotsDistance=1.1f;
	/// <summary>
	/// 16 fits a full 4x4 board; Awake replaces it with the real count from dotsOnBoard.
	/// </summary>
	int activeDots=16;

	/// <summary>
	/// Tolerance in world units for snapping a dot's position to a row or column centre in
	/// getRowForPosition and getColForPosition.
	/// </summary>
	const float checkPositionBound=0.1f;
	List<DotTut> dotsInMove=new List<DotTut>();
	Coroutine completeShowRoutine;
	int actCoinsForCompleteShow=0;
	Coroutine lackOfMoveRoutine;
	/// <summary>
	/// Time.time at which each move's falls finished; animateUndo hands the latest one to every
	/// dot's makeUndo.
	/// </summary>
	List<float> endTimesList=new List<float>();
	const int HINT_PRICE=50;
	const int UNDO_PRICE=5;
	RatioType actRatioType=RatioType.Unknown;
	/// <summary>
	/// True when MainTutorialDone was already set on load; showCompleteCanvas then skips the
	/// coin-award display and shows the attribute straight away.
	/// </summary>
	bool againTuts;

	/// <summary>
	/// The duplicate check runs first so a second instance is destroyed before it touches level
	/// state. Setup order matters: the board is parsed before dots are created from it, dots exist
	/// before initDotsPosArray reads their positions, and activeDots is counted last.
	/// </summary>
	void Awake () { 
		if (Instance) {
			Destroy(gameObject);
		} else {
			Instance = this;


			actRatioType=LevelManager.Instance.getRatioType();
			againTuts=LevelManager.Instance.getTeacherStates().MainTutorialDone;
			initColorsPallete();
			setActualSkin();
				
			// Level initialisation
			Level actLevel=LevelManager.Instance.getActualLevel();
			if (actLevel!=null) {
				boardId=actLevel.Id;
				boardSize=actLevel.BoardSize;
				boardDef=actLevel.BoardDef;

				// board is the logical grid indexed [row,col]: 0 for an empty cell, otherwise the
				// 1-based colour number of the dot there.
				board=new int[boardSize,boardSize];
				boardPos=new Vector2[boardSize,boardSize];
				initBoardFromDefinition(boardDef);

				allowMoves=actLevel.AllowedMoves;
				remainMoves=allowMoves;

				initializeAllDots();
				initDotsPosArray();
				initGameBoardCoords();
				activeDots=dotsOnBoard();
			}
			if (UIManager.Instance!=null) {
				// Default back action opens the pause window; the window methods swap this
				// delegate while a window is open and restore it on close.
				UIManager.Instance.backFunc=openPauseWindow;
			}
		}
	}
		
	void Start () {

		trailRender=trailObj.GetComponent<TrailRenderer>(); 
		if (trailRender!=null) {
			trailRender.enabled=false;
			trailRender.sortingLayerName="Board";
			trailRender.sortingOrder=7;
		}

		remainMovesAnimator.enabled=false;

		refreshCoinsBoostLabels();

		refreshRemainMoves();
		refreshUndoButtonState();
		refreshCoinsQuantityLabels();
			
		state=GameState.None;
		tutorialState=GameState.WaitingForTip;
		// StartCoroutine runs loadSolvesList up to its only yield at once, so allSolutions and
		// nextProperMove are set before the tip sequence below starts.
		StartCoroutine(loadSolvesList());

		setCentralHandlePosition();

		setSettingsButtonsView();

		StartCoroutine(runTipsSequence());
	}

	void OnLevelWasLoaded(int level) {
		if (fadeInOutImage!=null) {
			fadeInOutCanvas.SetActive(true);
			// Fades the overlay to transparent over 0.7 s and then deactivates its canvas so it no
			// longer covers the UI.
			fadeInOutImage.DOFade(0f,0.7f)
				.SetEase(Ease.Linear)
				.OnComplete(hideFadeInOutCanvas);
		}
	}

	void OnLevelFinishedLoading() {
		if (fadeInOutImage!=null) {
			fadeInOutImage.DOFade(0f,0.9f).OnComplete(hideFadeInOutCanvas);
		}
	}

	void hideFadeInOutCanvas() { 
		fadeInOutCanvas.SetActive(false);
	}

	void setCentralHandlePosition() {
		// The RectTransform position is treated as a screen point and converted to world space;
		// only the resulting y is passed on to place hanging windows.
		Vector3 handlePos=Camera.main.ScreenToWorldPoint(Vector3.zero+belkaRectTrans.transform.position);

		if (WindowsManager.Instance!=null) {
			WindowsManager.Instance.setWindowsVerticalPosition(handlePos.y);
		}
	}

	void OnDisable() {
		// Kills running tweens without jumping them to their end values and stops all coroutines,
		// so nothing keeps animating or polling after the object is disabled.
		DOTween.KillAll(complete:false);
		StopAllCoroutines();
	}

	/// <summary>
	/// Builds the finger path from the next move's places in getOrygMoveDots order, using
	/// start-of-level positions from boardPos. One loop takes 0.6 s per place, so a 3-dot move
	/// loops every 1.8 s. The tween repeats until hideFinger kills its "fingerPath" id. Each loop
	/// end clears the trail so it redraws from the first dot, unless hideFingerTrail has set
	/// fingerTrailIsHiden.
	/// </summary>
	void showFinger() { 
		if (nextProperMove==null) {
			return;
		}
		List<Place> placeList=nextProperMove.getOrygMoveDots();
		int placesCount=placeList.Count;
		Vector3[] fingerWayPoints=new Vector3[placesCount];
		for (int i=0;i<placesCount;i++) {
			Place myPlace=placeList[i];
			Vector2 dotsPos=getDotsPosFromBoard(myPlace.Row,myPlace.Col);
			fingerWayPoints[i]=new Vector3(dotsPos.x,dotsPos.y,0f);
		}

		finger.position=fingerWayPoints[0];
		finger.gameObject.SetActive(true);
		fingerTrailIsHiden=false;

		float fingerTime=0.6f*placesCount;

		Tween fingerTween=finger.DOPath(fingerWayPoints,fingerTime)
				.SetId("fingerPath")
			.SetLoops(-1,LoopType.Restart)
			.OnStepComplete(fingerReachedEnd)
			.OnStart(fingerStart)
			;
	}

	void reachedWaypoint(int waypointIndex) { 
		if (waypointIndex==0) { 
			trailRender.enabled=true; 
		} 
	}

	void fingerReachedEnd() { 
		if (!fingerTrailIsHiden) {
			trailRender.enabled=true;
			trailRender.Clear();
		}
	}

	/// <summary>
	/// Set when the player touches the first dot so the trail stops redrawing; makeMove resets it
	/// when a selection is cancelled.
	/// </summary>
	bool fingerTrailIsHiden=false;
	void hideFingerTrail() { 
		fingerTrailIsHiden=true;
		trailRender.enabled=false;
		trailRender.Clear();
	}

	void fingerStart() {
		trailRender.enabled=true;
	}

	void hideFinger() { 
		DOTween.Kill("fingerPath",false);
		finger.gameObject.SetActive(false);
	}

	/// <summary>
	/// Loads the text asset "Solves/" plus boardId from Resources and deserializes it into the
	/// solution list. The first target move is picked right after sorting so the finger and the
	/// input checks have something to follow.
	/// </summary>
	IEnumerator loadSolvesList() {
		allSolutions=new List<Solution>();

		TextAsset targetFile = Resources.Load<TextAsset>("Solves/"+boardId);
        string json = targetFile.text;
		allSolutions = JsonConvert.DeserializeObject<List<Solution>>(json);

		sortAllSolutions();

		findNextProperMove();

		yield return null;
	}

	/// <summary>
	/// Reads boardSize*boardSize comma-separated integers in row-major order: for 4x4, "1,0,2,..."
	/// puts 1 at [0,0], 0 at [0,1] and 2 at [0,2]. Split is capped at 64 parts, so any text after
	/// the 63rd comma stays in the last part.
	/// </summary>
	public void initBoardFromDefinition(string boardDef) {
		char[] splitchar = { ',' };
		string[] boardArray=boardDef.Split(splitchar,64);
		int startIdx=0;
		for (int r=0;r<boardSize;r++) {
			for (int c=0;c<boardSize;c++) {
				board[r,c]=int.Parse(boardArray[startIdx]);
				startIdx++;
			}
		}
	}

	/// <summary>
	/// Records the chosen dots as a Move. setOrygString runs before moveDots is sorted with
	/// PlaceComparer, the same steps sortAllSolutions applies to solution moves, so recorded and
	/// solution moves are prepared alike before onGoodWay compares them.
	/// </summary>
	public void addToActMoves() {
		Move newMove=new Move();
		int chosenDotsCount=chosenDots.Count;
		for (int i=0;i<chosenDotsCount;i++) {
			DotTut dotTut=chosenDots[i];
			if (dotTut!=null) {
				newMove.addPlace(new Place(dotTut.getRow(),dotTut.getCol()));
			}
		}
		newMove.setOrygString();
		newMove.moveDots.Sort(new PlaceComparer());
		actMoves.Add(newMove);
	}

	public void removeLastFromActMoves() {
		if (actMoves.Count==0) {
			return;
		}
		actMoves.RemoveAt(actMoves.Count-1);
	}

	/// <summary>
	/// Copies the board cell by cell instead of storing the array itself, because the board array
	/// is changed in place afterwards.
	/// </summary>
	void saveUndoState() {
		int[,] undoMap=new int[boardSize,boardSize];
		for (int r=0;r<boardSize;r++) { 
			for (int c=0;c<boardSize;c++) {
				undoMap[r,c]=board[r,c];
			}
		}
		undoList.Add(undoMap);
	}

	/// <summary>
	/// The window and state guards come before payment, and coins are checked before anything
	/// changes. With 3 coins against UNDO_PRICE 5, the coins panel jumps and the get-coins window
	/// opens, with no undo. A successful undo restores the logical board at once; animateUndo then
	/// moves the dot objects back.
	/// </summary>
	public void useUndo(bool isPayable) {

		if (WindowsManager.Instance!=null && WindowsManager.Instance.anyHangWindowIsOpen()) {
			return ;
		}

		// Stops the tweens tagged for the out-of-moves and no-proper-move states so they do not
		// keep running while the board rolls back.
		if (state==GameState.LackOfMove) {
			DOTween.Kill("lackOfMove",complete:false);
		}
		if (state==GameState.LackOfProperMove) {
			DOTween.Kill("undoButtonJump",complete:false);
			DOTween.Kill("hintButtonJump",complete:false);
		}

		// Repeat calls are ignored while an undo is still animating; makeHintMove relies on this
		// and simply calls again until nextProperMove is found.
		if (state==GameState.WaitingForUndo) {
			return ;
		}
		if (undoList.Count==0) {
			return;
		}

		if (isPayable) {
			int coins=LevelManager.Instance.getCoins();
			if (coins<UNDO_PRICE) {
				coinsPanel.DOJumpAnchorPos(Vector2.zero,20f,8,4.0f);
				openGetCoinsWindow();
				return;
			}

			LevelManager.Instance.changeCoinsQuantity(-UNDO_PRICE);
			refreshCoinsQuantityLabels();
		}

		disableHintButton();
		disableUndoButton();

		state=GameState.WaitingForUndo;

		removeLastFromActMoves();

		int[,] lastUndoState=undoList[undoList.Count-1];

		for (int r=0;r<boardSize;r++) {
			for (int c=0;c<boardSize;c++) {
				board[r,c]=lastUndoState[r,c];
			}
		}
		undoList.RemoveAt(undoList.Count-1);

		actMoveNumber--;

		StartCoroutine(animateUndo());
	}

	void showBlurAllDots() { 
		for (int i=0;i<dotsList.Count;i++) {
			DotTut myDot=dotsList[i];
			if (myDot!=null) { 
				myDot.showBlurEffect();
			}
		}
	}

	void hideBlurAllDots() {
		for (int i=0;i<dotsList.Count;i++) {
			DotTut myDot=dotsList[i];
			if (myDot!=null) { 
				myDot.hideBlurEffect();
			}
		}
	}

	/// <summary>
	/// Every dot rewinds using the time the last move finished. The coroutine polls every 0.1 s
	/// until all dots report UndoAnimated, then shows the dots the move had removed. The 0.8 s
	/// pause and reset to None happen only if nothing changed the state meanwhile.
	/// findNextProperMove runs last because actMoves is already one entry shorter.
	/// </summary>
	IEnumerator animateUndo() {

		float lastEndTime=endTimesList[endTimesList.Count-1];

		for (int i=0;i<dotsList.Count;i++) {
			DotTut myDot=dotsList[i];
			if (myDot!=null) {
				myDot.makeUndo(lastEndTime);
			}
		}

		bool undoAnimate=false;
		while (!undoAnimate) { 
			yield return new WaitForSeconds(0.1f);
			undoAnimate=checkAllDotsUndoAnimated();
		}
		yield return new WaitForSeconds(0.2f);
		showHiddenDotsFromLastMove();

		remainMoves++;
		refreshRemainMoves();
		endTimesList.RemoveAt(endTimesList.Count-1);

		removeLastPositionsFromPrevList();

		if (state==GameState.WaitingForUndo) {
			yield return new WaitForSeconds(0.8f);
			state=GameState.None;
			refreshUndoButtonState();
			enableHintButton();
		}

		findNextProperMove();


		yield return null;
	}

	void showBoardFromDotsList() {
		int[,] boardFromMap=new int[boardSize,boardSize];
		for (int i=0;i<dotsList.Count;i++) {
			DotTut dotTut=dotsList[i];
			if (dotTut!=null && dotTut.IsAvail()) {
				boardFromMap[dotTut.getRow(),dotTut.getCol()]=dotTut.getColor();
			}
		}
		for (int r=0;r<boardSize;r++) {
			string rowString=" ";
			for (int c=0;c<boardSize;c++) {
				rowString+=boardFromMap[r,c]+" ";
			}
		}
	}

	/// <summary>
	/// Dots for which showDotFromLastMove returns true also get the undo particle effect at their
	/// position.
	/// </summary>
	void showHiddenDotsFromLastMove() {
		for (int i=0;i<dotsList.Count;i++) {
			DotTut myDot=dotsList[i];
			if (myDot!=null) {
				bool showsDot=myDot.showDotFromLastMove();
				if (showsDot) {
					runUndoEffect(myDot);
				}
			}
		}
	}

	bool checkAllDotsUndoAnimated() {
		for (int i=0;i<dotsList.Count;i++) {
			DotTut myDot=dotsList[i];
			if (myDot!=null && !myDot.UndoAnimated) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Undo is usable exactly when at least one snapshot exists; otherwise the icon is drawn at
	/// half alpha.
	/// </summary>
	void refreshUndoButtonState() {
		undoButton.interactable=undoList.Count>0;

		Color newColor=undoImage.color;
		if (undoList.Count==0) {
			newColor.a=0.5f;
		} else {
			newColor.a=1f;
		}
		undoImage.color=newColor;
	}

	void disableUndoButton() {
		undoButton.interactable=false;

		Color newColor=undoImage.color;
		newColor.a=0.5f;
		undoImage.color=newColor;
	}

	void disableHintButton() {
		hintButton.interactable=false;
		Color newColor=hintImage.color;
		newColor.a=0.5f;
		hintImage.color=newColor;
	}

	void enableHintButton() {
		hintButton.interactable=true;
		Color newColor=hintImage.color;
		newColor.a=1f;
		hintImage.color=newColor;
	}

	void refreshRemainMoves() {
		remainMovesText.text=remainMoves.ToString();
	}

	public void refreshCoinsQuantityLabels() {
		int coins=LevelManager.Instance.getCoins();
		if (coinsQuantityLabel!=null) {
			coinsQuantityLabel.text=coins.ToString();
		}
	}

	void showSimpleBelka() {
		belkaImage.sprite=belkaSprite;
	}

	public void refreshCoinsBoostLabels() {
		belkaImage.sprite=belkaSprite;
	}

	// Update is called once per frame
	void Update () {

		// While a hanging window is open, a touch-down on nothing, or on an object outside the
		// "HangWindow" layer, runs backFunc to close the current window and ends this frame's
		// handling.
		if (WindowsManager.Instance!=null && WindowsManager.Instance.anyHangWindowIsOpen()){
			HedgehogTeam.EasyTouch.Gesture gesture=HedgehogTeam.EasyTouch.EasyTouch.current;
			if (gesture.type==HedgehogTeam.EasyTouch.EasyTouch.EvtType.On_TouchDown) {
				bool closesByTap=false;
				if (gesture.pickedObject==null) {
					closesByTap=true;
				} else {
					string layerName=LayerMask.LayerToName(gesture.pickedObject.layer);
					if (!layerName.Equals("HangWindow")) {
						closesByTap=true;
					}
				}
				if (closesByTap && UIManager.Instance.backFunc!=null) {
					UIManager.Instance.backFunc();
					return ;
				}
					
			}
			
		}

		// Releasing the touch during a selection commits or cancels the chain through makeMove.
		if (state==GameState.Selecting) {
				HedgehogTeam.EasyTouch.Gesture gesture=HedgehogTeam.EasyTouch.EasyTouch.current;
				if (gesture.type==HedgehogTeam.EasyTouch.EasyTouch.EvtType.On_TouchUp) {
					makeMove();
				}
		}

		// While dots fall after a move, each dot's row and column follow its on-screen position.
		// The board is rebuilt from the dots whenever at least one of them changed cell.
		if (state==GameState.WaitingForMoveToEnd) {
			int actualizeResult=actualizeDotsAccordingPositions();
			if (actualizeResult>0) {
				actualizeBoardFromDotsSituation();
			}
			
		}

	}

	/// <summary>
	/// Rejects touches while a window or tip is shown, while a move or undo animates, and on any
	/// place for which nextProperMove.placeBelongToMove is false, so the player can only trace
	/// cells of the scripted move. The pitch rises as the board empties: on 4x4 with 12 dots left
	/// and none chosen it is 16-12+0 = 4.
	/// </summary>
	public void addDotToMove(DotTut dotToAdd) {

		if (WindowsManager.Instance.anyHangWindowIsOpen()) {
			return ;
		}

		if (tutorialState==GameState.WaitingForTip) {
			return ;
		}

		if (state!=GameState.Selecting && state!=GameState.None && state!=GameState.WaitingForHintEnd) { 
			return ;
		}

		if (nextProperMove!=null) { 
			if (!nextProperMove.placeBelongToMove(new Place(dotToAdd.getRow(),dotToAdd.getCol()))) { 
				return ;
			}
		} else {
			// Don't pick element if there's no proper move. Undo should be clicked.
			return ;
		}

		int actChosenDotsCount=chosenDots.Count;

		activeDots=dotsOnBoard();
		int dotsPitch=boardSize*boardSize-activeDots+actChosenDotsCount;
		// Starting from idle switches to Selecting and locks both buttons; during a hint the state
		// stays WaitingForHintEnd.
		if (actChosenDotsCount==0) { // Add First dot
			if (state==GameState.None) {
				state=GameState.Selecting;
				hideFingerTrail();
				hintButton.interactable=false;
				undoButton.interactable=false;
			}
			actChosenColor=dotToAdd.getColor();
			chosenDots.Add(dotToAdd);
			dotToAdd.setLargerScale();

			MusicController.Instance.playDotsClip(dotsPitch);// dot pick
		} else {
			if (dotToAdd.getColor()!=actChosenColor) { 
				return ;
			}
			DotTut lastDot=chosenDots[chosenDots.Count-1];
			int dotToAddIndexInChosenDots=findDotAtChosenList(dotToAdd);

			// Touching a dot already in the chain cuts the chain back to it; touching the last dot
			// again removes nothing and only replays the sound.
			if (dotToAddIndexInChosenDots!=-1) {
				// Remove dots and associates links
				removeAllDotsAfterIndex(dotToAddIndexInChosenDots);
			
				int actDotGamePitch=(boardSize*boardSize)-activeDots+chosenDots.Count-1;
				MusicController.Instance.playDotsClip(actDotGamePitch);// dot pick
				return ;
			}

			// areNeighbours accepts all eight surrounding cells, diagonals included.
			if (!areNeighbours(lastDot.getRow(),lastDot.getCol(),dotToAdd.getRow(),dotToAdd.getCol())) {
				return ;
			}

			chosenDots.Add(dotToAdd);
			dotToAdd.setLargerScale();

			// Init new link
			Link myLink=initializeLinkFromPrefab(dotToAdd.getRow(),dotToAdd.getCol(),lastDot.getRow(),lastDot.getCol(),actChosenColor);
			if (myLink!=null) {
				linkList.Add(myLink);
			}

			MusicController.Instance.playDotsClip(dotsPitch);// dot pick
			
		}
	}

	/// <summary>
	/// Works from the end so indices stay valid, and removing dot i also destroys link i-1, the
	/// link that reached it. Example: 4 dots and 3 links cut at index 1 lose dots 3 and 2 and links
	/// 2 and 1, leaving 2 dots and link 0.
	/// </summary>
	void removeAllDotsAfterIndex(int removeAfterIdx) {
		for (int i=chosenDots.Count-1;i>removeAfterIdx;i--) {
			DotTut myDot=chosenDots[i];
			Link myLink=linkList[i-1];
			if (myDot!=null) {
				myDot.setNormalScale();
				chosenDots.Remove(myDot);
			}
			if (myLink!=null) { 
				linkList.Remove(myLink);
				Destroy(myLink.gameObject);
			}
		}
	}

	/// <summary>
	/// Has three outcomes: a chain whose length differs from the target move is cancelled, a chain
	/// of two or more dots is committed, and a shorter chain is cancelled. On commit, the undo
	/// snapshot, dot positions and move record are saved before hideAllMoveDots clears the cells.
	/// levelComplete then checks the cleared board before any falling starts.
	/// </summary>
	public void makeMove() {

		bool makeNextMove=false;

		// Only the count needs comparing because addDotToMove already limited the chain to places
		// of nextProperMove.
		if (nextProperMove!=null && nextProperMove.moveDots.Count!=chosenDots.Count) {
			removeAllLinks();
			int chsenDotsCount=chosenDots.Count;
			for (int i=0;i<chsenDotsCount;i++) {
				if (chosenDots[i]!=null) {
					chosenDots[i].setNormalScale();
				}
			}
			state=GameState.None;
			refreshUndoButtonState();
			enableHintButton();

			linkList.Clear();
			chosenDots.Clear();
			fingerTrailIsHiden=false;
			return;
		}

		if (chosenDots.Count>=2) {
			saveUndoState();
			saveAllDotsCoords();
			addToActMoves();
			state=GameState.WaitingForMoveToEnd;
			actMoveNumber++;

			removeAllLinks();
			hideAllMoveDots();
			runCrackEffect();
			remainMoves--;
			refreshRemainMoves();

			// An empty board ends the level at once: the level is marked passed, the reward
			// sequence starts and the falling steps are skipped.
			if (levelComplete()) { 
				MusicController.Instance.playPlumClip();

				state=GameState.LevelComplete;
				actCoinsForCompleteShow=LevelManager.Instance.getCoins();
				LevelManager.Instance.setPassedForLevel(boardId);
				completeShowRoutine=StartCoroutine(showCompleteCanvas());
				return;
			} else { 
				makeNextMove=true;
			}
		} else {
			removeAllLinks();
			int chsenDotsCount=chosenDots.Count;
			for (int i=0;i<chsenDotsCount;i++) {
				if (chosenDots[i]!=null) {
					chosenDots[i].setNormalScale();
				}
			}
			state=GameState.None;
			refreshUndoButtonState();
			enableHintButton();
		}
		linkList.Clear();
		chosenDots.Clear();

		// Falling runs with the finger hidden, and rockFallDots is cleared first so no entry from
		// an earlier move carries over.
		if (makeNextMove) {
			hideFinger();
			MusicController.Instance.playPlumClip();
			rockFallDots.Clear();
			StartCoroutine(prepareBoardAfterMove());	
		}



	}

	// for tutorial only
	IEnumerator prepareBoardAfterMove() { 

		// Vertical falls finish before the scripted rock fall starts, because the rock fall reads
		// the compacted board. Both coroutines report back through these flags, polled every
		// fallDelayTime. Afterwards the board is idle, and the end time is stored for undo.
		dotsFallEnded=false;
		rockFallEnded=false;

		yield return new WaitForSeconds(fallDelayTime);
		StartCoroutine(makeDotsFallDownTweens());

		while(!dotsFallEnded) { 
			yield return new WaitForSeconds(fallDelayTime);
		}

		StartCoroutine(makeRockFallTweensFromDef());
		while(!rockFallEnded) { 
			yield return new WaitForSeconds(fallDelayTime);
		}
		state=GameState.None;

		endTimesList.Add(Time.time);

		refreshUndoButtonState();
		enableHintButton();

		findNextProperMove();
		activeDots=dotsOnBoard();
		// Running out of moves takes precedence; otherwise LackOfProperMove is set when no two
		// same-coloured dots touch, diagonals included.
		if (remainMoves==0) { 
			state=GameState.LackOfMove;
		} else if (!anyMoveAvailable()) { 
			state=GameState.LackOfProperMove;
		}

	}
	
	IEnumerator showLackOfMoveEffect () {
		// Jumps the remaining-moves text once under the id "lackOfMove"; when that tween is
		// killed, rewindRemainTextPos eases the text back to y 0.
		remainMovesText.rectTransform.DOJumpAnchorPos(Vector2.zero,30f,5,3.0f)
			.SetId("lackOfMove")
			.SetLoops(1)
			.OnKill(rewindRemainTextPos);

		yield return null;
	}

	void rewindRemainTextPos() {
		if (remainMovesText!=null) { 
			remainMovesText.rectTransform.DOAnchorPosY(0,0.5f);
		}
	}

	void rewindUndoButtonPos() {
		if (undoButton!=null) { 
			undoButton.rectTransform().DOAnchorPosY(0,0.5f);
		}
	}

	void rewindHintButtonPos() {
		if (hintButton!=null) { 
			hintButton.rectTransform().DOAnchorPosY(0,0.5f);
		}
	}

	/// <summary>
	/// Each dot pushes its current position onto its own history before a move;
	/// removeLastPositionsFromPrevList pops that entry on undo.
	/// </summary>
	void saveAllDotsCoords() {
		for (int i=0;i<dotsList.Count;i++) {
			DotTut myDot=dotsList[i];
			if (myDot!=null) { 
				myDot.addActualPositionToPrevList();
			}
		}
	}

	void removeLastPositionsFromPrevList() { 
		for (int i=0;i<dotsList.Count;i++) {
			DotTut myDot=dotsList[i];
			if (myDot!=null) { 
				myDot.removeLastPrevPositionFromList();
			}
		}
	}

	void showAllHidenDots() {
		for (int i=0;i<dotsList.Count;i++) {
			DotTut myDot=dotsList[i];
			if (myDot!=null && !myDot.IsAvail()) { 
			}
		}
	}

	void showAllDotsMoveHistory() {
		for (int i=0;i<dotsList.Count;i++) {
			DotTut myDot=dotsList[i];
			if (myDot!=null) {
				myDot.showPrevPositions();
			}
		}
	}

	/// <summary>
	/// Clears each chosen cell on the logical board as well as hiding the dot, so board and dots
	/// agree before falling starts.
	/// </summary>
	void hideAllMoveDots() {
		int chsenDotsCount=chosenDots.Count;
		for (int i=0;i<chsenDotsCount;i++) {
			DotTut myDot=chosenDots[i];
			board[myDot.getRow(),myDot.getCol()]=0;
			if (myDot!=null) {
				myDot.hideDot();
			}
		}
	}

	/// <summary>
	/// Reuses the first stopped pooled system, moving it to the dot and calling Play. Otherwise it
	/// instantiates a new one at the dot under effectsContainer and adds it to the pool. Either way
	/// the system takes the dot's colour.
	/// </summary>
	void runUndoEffect(DotTut myDot) { 
		Transform myDotTransform=myDot.getMyTransform();
		Vector3 myWorldPosition=myDotTransform.TransformPoint(Vector3.zero);
		ParticleSystem partSystem=getFreeUndoParticleSystem();
		bool inPlace=false;
		if (partSystem==null) {
			GameObject effectGO=Instantiate(undoEffect,myWorldPosition,Quaternion.identity);
			partSystem=effectGO.GetComponent<ParticleSystem>();
			undoEffectPool.Add(partSystem);
			effectGO.transform.SetParent(effectsContainer);
		} else {
			inPlace=true;
		}
		if (partSystem!=null) {
			partSystem.startColor=myDot.getDotColor();
			if (inPlace) {
				partSystem.gameObject.transform.position=myWorldPosition;
				partSystem.Play();
			}
		}
	}
	/// <summary>
	/// Applies the same pooling as runUndoEffect to every chosen dot, drawing from the crack pool
	/// instead.
	/// </summary>
	void runCrackEffect() {
		int chsenDotsCount=chosenDots.Count;
		for (int i=0;i<chsenDotsCount;i++) {
			DotTut myDot=chosenDots[i];
			if (myDot!=null) {
				Transform myDotTransform=myDot.getMyTransform();
				Vector3 myWorldPosition=myDotTransform.TransformPoint(Vector3.zero);
				ParticleSystem partSystem=getFreeParticleSystem();
				bool inPlace=false;
				if (partSystem==null) {
					GameObject effectGO=Instantiate(crackEffect,myWorldPosition,Quaternion.identity);
					partSystem=effectGO.GetComponent<ParticleSystem>();
					crackEffectPool.Add(partSystem);
					effectGO.transform.SetParent(effectsContainer);
				} else {
					inPlace=true;
				}
				if (partSystem!=null) {
					partSystem.startColor=myDot.getDotColor();
					if (inPlace) {
						partSystem.gameObject.transform.position=myWorldPosition;
						partSystem.Play();
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the first stopped system, or null when all are playing or the pool is empty.
	/// </summary>
	ParticleSystem getFreeParticleSystem() {
		int poolSize=crackEffectPool.Count;
		for (int i=0;i<poolSize;i++) { 
			ParticleSystem partSystem=crackEffectPool[i];
			if (partSystem.isStopped) {
				return partSystem;
			}
		}
		return null;
	}

	ParticleSystem getFreeUndoParticleSystem() {
		int poolSize=undoEffectPool.Count;
		for (int i=0;i<poolSize;i++) { 
			ParticleSystem partSystem=undoEffectPool[i];
			if (partSystem.isStopped) {
				return partSystem;
			}
		}
		return null;
	}

	/// <summary>
	/// Destroys the link objects but leaves linkList as it is, so callers clear the list
	/// afterwards.
	/// </summary>
	void removeAllLinks() {
		int linkCount=linkList.Count;
		for (int i=0;i<linkCount;i++) {
			Link myLink=linkList[i];
			if (myLink!=null) {
				Destroy(myLink.gameObject);
			}
		}
	}

	/// <summary>
	/// Matches by row and column rather than by reference, and returns -1 when the cell is not in
	/// the chain.
	/// </summary>
	int findDotAtChosenList(DotTut dotToCheck) {
		int chsenDotsCount=chosenDots.Count;
		for (int i=0;i<chsenDotsCount;i++) {
			DotTut chsenDot=chosenDots[i];
			if (chsenDot.getRow()==dotToCheck.getRow() && chsenDot.getCol()==dotToCheck.getCol()) {
				return i;
			}
		}
		return -1;
	}

	void showChosenDots() { 
		int chsenDotsCount=chosenDots.Count;
		for (int i=0;i<chsenDotsCount;i++) {
			DotTut dotTut=chosenDots[i];
		}
	}

	/// <summary>
	/// Creates one dot per nonzero cell in row-major order, so dotsList starts out in row-major
	/// order.
	/// </summary>
	void initializeAllDots() {
		for (int r=0;r<boardSize;r++) { 
			for (int c=0;c<boardSize;c++) { 
				if (board[r,c]>=1) {
					initializeDotFromPrefab(r,c,board[r,c]);				
				}
			}
		}
	}

	/// <summary>
	/// Places the dot and its hole at local position (-1.65 + col*1.1, 1.4 - row*1.1). For row 2,
	/// col 3 that is (1.65, -0.8), matching xCoords[3] and yCoords[2]. colorNum must be at least 1
	/// because it indexes the palette and dalto sprites at colorNum-1.
	/// </summary>
	void initializeDotFromPrefab(int row,int col,int colorNum) {
		GameObject dotGO=Instantiate(dotPrefab,
			dotPrefab.transform.position,Quaternion.Euler(0,0,0));
		GameObject dotHoleGO=Instantiate(dotHolePrefab,
			dotHolePrefab.transform.position,Quaternion.Euler(0,0,0));

		float posY=0f;
		float posX=0f;

		posY=1.4f-(row)*dotsDistance;
		posX=-1.65f+(col)*dotsDistance;

		Vector3 dotPos=new Vector3(posX,posY,0);

		dotGO.transform.parent=boardContainer;
		dotGO.transform.localRotation=Quaternion.Euler(0f,0f,0f);
		dotGO.transform.localPosition=dotPos;
		dotHoleGO.transform.parent=boardContainer;
		dotHoleGO.transform.localPosition=dotPos;
		
		DotTut dotTut=dotGO.GetComponent<DotTut>();
		if (dotTut!=null) {
			dotTut.setDot(row,col,colorNum,colorsPallete[colorNum-1]);
			
			if (LevelManager.Instance.daltoOn()) {
				dotTut.setDaltoSprite(daltoSprites[colorNum-1]);
			}

			dotsList.Add(dotTut);

			// added to tutorial for show new dots coin on reload solution
			dotTut.showDotTweens();
		}
	}

	/// <summary>
	/// The link sits halfway between the two cells. A horizontal link keeps angle 0 and a vertical
	/// one turns 90. A diagonal gets 315 when row and column change the same way and 45 otherwise,
	/// with x scale 0.3 instead of 0.14 to span the longer gap. Example: (1,1) to (2,2) gives 315.
	/// </summary>
	Link initializeLinkFromPrefab(int rowFrom,int colFrom,int rowTo,int colTo,int colorNum) { 

		GameObject linkGO=Instantiate(linkPrefab,
			linkPrefab.transform.position,Quaternion.Euler(0,0,0));

		float linkPosX=(xCoords[colFrom]+xCoords[colTo])/2f;
		float linkPosY=(yCoords[rowFrom]+yCoords[rowTo])/2f;
		Vector3 linkPos=new Vector3(linkPosX,linkPosY,0);

		float linkAngle=0f;
		float verAndHorScaleFactor=0.14f;
		if (Mathf.Abs(rowTo-rowFrom)==1) {
			if (colFrom==colTo) {
				linkAngle=90f;
			} else {
				if ((rowTo>rowFrom && colTo>colFrom) || (rowTo<rowFrom && colTo<colFrom)) {
					linkAngle=315f;
					verAndHorScaleFactor=0.3f;
				} else if ((rowTo>rowFrom && colTo<colFrom) || (rowTo<rowFrom && colTo>colFrom)) {
					linkAngle=45f;
					verAndHorScaleFactor=0.3f;
				}
			}
		}

		linkGO.transform.parent=boardContainer;
		linkGO.transform.localRotation=Quaternion.Euler(0,0,linkAngle);
		linkGO.transform.localPosition=linkPos;
		linkGO.transform.localScale=new Vector3(verAndHorScaleFactor,linkGO.transform.localScale.y,1f);

		Link linkTut=linkGO.GetComponent<Link>();
		if (linkTut!=null) {
			linkTut.setLink(rowFrom,colFrom,rowTo,colTo,colorsPallete[colorNum-1]);
		}
		return linkTut;
	}

	bool areNeighbours(int dot1_X,int dot1_Y,int dot2_X,int dot2_Y) {
		// The squared distance is 1 for orthogonal and 2 for diagonal neighbours; (1,1) and (3,1)
		// give 4 and fail. The same cell gives 0 and passes, but addDotToMove handles repeats
		// earlier with findDotAtChosenList.
		float squareDistance=Mathf.Pow(Mathf.Abs(dot2_X-dot1_X),2f)+Mathf.Pow(Mathf.Abs(dot2_Y-dot1_Y),2f);
		return (squareDistance<=2f);
	}

	int dotsOnBoard() { 
		int retVal=0;
		for (int r=0;r<boardSize;r++) { 
			for (int c=0;c<boardSize;c++) { 
				if (board[r,c]!=0) {
					retVal++;
				}
			}
		}
		return retVal;
	}

	public bool levelComplete() {
		int rows=boardSize;
		int cols=boardSize;
		for (int r=0;r<rows;r++) { 
			for (int c=0;c<cols;c++) { 
				if (board[r,c]!=0) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// True only when moves are spent and dots remain on the board.
	/// </summary>
	public bool isLackOfMove() {
		if (!levelComplete()) {
			if (remainMoves==0) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True if any occupied cell has a same-coloured dot within one row and one column of it.
	/// theSameDotAtNeighbours scans the whole board for each cell and skips the cell itself.
	/// </summary>
	public bool anyMoveAvailable () {

		for (int r=0;r<boardSize;r++) { 
			for (int c=0;c<boardSize;c++) { 
				if (board[r,c]!=0) {
					int checkedColor=board[r,c];
					if (theSameDotAtNeighbours(checkedColor,r,c)) {
						return true;
					}
				}
			}
		}
		return false;
	}

	public bool theSameDotAtNeighbours(int color,int checkRow,int checkCol) { 
		// check all board for same color
		for (int r=0;r<boardSize;r++) { 
			for (int c=0;c<boardSize;c++) {
				if (r==checkRow && c==checkCol) {
					continue;
				}
				if (board[r,c]==color) {
					int rowDist=Mathf.Abs(r-checkRow);
					int colDist=Mathf.Abs(c-checkCol);
					if (rowDist<=1 && colDist<=1) {
						return true;
					}
				}
			}
		}
		return false;
	}

	public Vector2 getDotsPosFromBoard(int row,int col) {
		return boardPos[row,col];
	}

	/// <summary>
	/// Reads world positions from every tagged object that has a DotTut component, keyed by that
	/// dot's own row and column.
	/// </summary>
	void initDotsPosArray() {
		GameObject[] dotsToBoardPos=GameObject.FindGameObjectsWithTag("DotTut");
		int dotsCount=dotsToBoardPos.Length;
		for (int i=0;i<dotsCount;i++) {
			DotTut myDotTut=dotsToBoardPos[i].GetComponent<DotTut>();
			if (myDotTut!=null) { 
				int myDotTutRow=myDotTut.getRow();
				int myDotTutCol=myDotTut.getCol();
				boardPos[myDotTutRow,myDotTutCol]=new Vector2(
					myDotTut.gameObject.transform.position.x,
					myDotTut.gameObject.transform.position.y);
			}
		}
	}

	/// <summary>
	/// Link coordinates are filled only for a 4x4 board. The values follow
	/// initializeDotFromPrefab's layout: x = -1.65 + c*1.1, y = 1.4 - r*1.1.
	/// </summary>
	void initGameBoardCoords() {
		if (boardSize==4) { 
			xCoords=new float[4];
			yCoords=new float[4];

			xCoords[0]=-1.65f;
			xCoords[1]=-0.55f;
			xCoords[2]=0.55f;
			xCoords[3]=1.65f;

			yCoords[0]=1.4f;
			yCoords[1]=0.3f;
			yCoords[2]=-0.8f;
			yCoords[3]=-1.9f;
		}

	}

	void initColorsPallete() {
		colorsPallete[0]=new Color32(255,82,82,255); // red
		colorsPallete[1]=new Color32(119,237,141,255); // green
		colorsPallete[2]=new Color32(72,229,255,255); // cyan
		colorsPallete[3]=new Color32(255,226,82,255); // yellow
		colorsPallete[4]=new Color32(255,131,62,255); // orange
		colorsPallete[5]=new Color32(163,105,90,255); // brown
		colorsPallete[6]=new Color32(143,88,214,255); // violet
		colorsPallete[7]=new Color32(255,156,222,255); // pink
		colorsPallete[8]=new Color32(62,146,237,255); // blue
		colorsPallete[9]=new Color32(40,163,140,255); // dark green
	}

	/// <summary>
	/// One pass per column moves each empty cell's upper neighbour down by one row. Column
	/// [a,0,b,0], top to bottom, becomes [0,a,0,b] with 2 moves, then [0,0,a,b] with 1, and a third
	/// pass moves nothing and returns false.
	/// </summary>
	bool anyDotsFallDown() {
		int changedDots=0;
		for (int col=0;col<boardSize;col++) { 
			for (int row=boardSize-1;row>=1;row--) {
				if (board[row,col]==0) { 
					if (board[row-1,col]>0) {
						changedDots++;
					}
					board[row,col]=board[row-1,col];
					board[row-1,col]=0;
				}
			}
		}
		return (changedDots>0);
	}

	/// <summary>
	/// Starts each dot's fall tween with the number of empty cells below it, counted bottom-up. For
	/// column [a,0,b,0], b falls 1 and a falls 2. The logical board is then compacted one step
	/// every fallDelayTime until anyDotsFallDown reports no change.
	/// </summary>
	public IEnumerator makeDotsFallDownTweens () {
		bool somethingFallDown=true;
		for (int col=0;col<boardSize;col++) { 
			int emptyRows=0;
			for (int row=boardSize-1;row>=0;row--) {
				if (board[row,col]==0 && row>=1) { 
					emptyRows++;
				} else if (emptyRows>0) {
					DotTut dot=findDotByCoords(row,col);
					if (dot!=null) { 
						dot.fallDown(emptyRows);
					}
				}
			}
		}

		while (somethingFallDown) {
			yield return new WaitForSeconds(fallDelayTime);
			somethingFallDown=anyDotsFallDown();
		}
		dotsFallEnded=true;
	}

	IEnumerator makeRockFallTweensFromDef() {
		dotsInMove.Clear();
		// The current board as 1-based cell indices, with 0 for empty cells, is used as the key
		// for the scripted rock-fall steps.
		string actBoardDef=getActBoardDefinition();

		List<string> afterRockFallSteps=LevelManager.Instance.getAfterRockFallSituation(actBoardDef);
		if (afterRockFallSteps==null || afterRockFallSteps.Count==0) {
			rockFallEnded=true;
			yield break;
		}

		string lastBoardDef=afterRockFallSteps[afterRockFallSteps.Count-1];
		char[] splitchar ={','};
		string[] boardDefList=lastBoardDef.Split(splitchar,64);
		int animDotOrigIdx=1;
		for (int i=0;i<boardDefList.Length;i++) {
			int colorVal=int.Parse(boardDefList[i]);
			// The value at position i+1 names the original cell of the dot that ends there; when
			// it differs from i+1 the dot moved. On 4x4, value 6 at position 10 means the dot from
			// (1,1) ends at (2,1).
			if (colorVal>0 && colorVal!=animDotOrigIdx)  {
				DotTut animDot=findRockFallDotByIndex(colorVal);

				if (animDot!=null) {
					dotsInMove.Add(animDot);
					List<Place> movePlacesList=new List<Place>();
					// The dot's place in each step, in step order, becomes the path of its
					// rock-fall tween.
					for (int c=1;c<=afterRockFallSteps.Count;c++) {
						string rockFallStep=afterRockFallSteps[c-1];
						Place dotSearchedPlace=getPositionInList(rockFallStep,colorVal);
						if (dotSearchedPlace!=null) {
							movePlacesList.Add(dotSearchedPlace);
						}
					}

					if (movePlacesList.Count>0) {
						animDot.runRockFallTween(movePlacesList);
					}
				}
			}
			animDotOrigIdx++;
		}
	
		bool allRockFallEnds=false;
		while (!allRockFallEnds) { 
			yield return new WaitForSeconds(fallDelayTime);
			allRockFallEnds=checkAllRockFallEnds();
		}

		rockFallEnded=true;
		
	}

	bool checkAllRockFallEnds() {
		for (int i=0;i<dotsInMove.Count;i++) { 
			DotTut myDot=dotsInMove[i];
			if (myDot!=null && myDot.getRockFallRunning()) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the place of the first position holding value, or null when it is absent; positions
	/// are 1-based and row-major, like getDotPlaceByIndex.
	/// </summary>
	Place getPositionInList(string stepBoardDef,int value) {
		char[] splitchar ={','};
		string[] boardDefList=stepBoardDef.Split(splitchar,64);
		int actIdx=1;
		for (int i=0;i<boardDefList.Length;i++) { 
			int dotValue=int.Parse(boardDefList[i]);
			if (dotValue==value) {
				Place myPlace=getDotPlaceByIndex(actIdx);
				return myPlace;
			}
			actIdx++;
		}
		return null;
	}

	/// <summary>
	/// Works out the rock fall from the board instead of a definition. Each round drops finished
	/// rocks, finds new candidates, picks their directions and starts tweens, then waits until
	/// every unfinished rock has left its start column. It stops when a round has nothing to move.
	/// </summary>
	IEnumerator makeRockFallTweens() {
		Debug.Log("Board przed RockFall");
		showBoard();
		rockFallDots.Clear();
		bool continueRockFall=true;
		while (continueRockFall) {

			vanishRockFallDots();
			List<RockFallElemTut> rocks=findRocksToFall();
			showDotsList(rocks);
			if (rocks.Count>=1) {
				rocks = chooseRocksToFall(rocks);
				showDotsList(rocks);
				for (int i=0;i<rocks.Count;i++) {
					rockFallDots.Add(rocks[i]);
				}
			}

			if (rockFallDots.Count>0) {

				runRockFallTweens();
			
				bool allDotsChangeColumns=false;
				while (!allDotsChangeColumns) { 
					yield return new WaitForSeconds(fallDelayTime);
					allDotsChangeColumns=checkAllDotsChangeColumns();
				}
				continueRockFall=true;
	
			} else {
				continueRockFall=false;
			}
		}


		rockFallEnded=true;
	}

	void clearBoard() {
		for (int col=0;col<boardSize;col++) {
			for (int row=0;row<boardSize;row++) {
				board[row,col]=0;
			}
		}
	}

	/// <summary>
	/// Rebuilds the logical board from the visible dots' own coordinates; hidden dots leave their
	/// cells empty.
	/// </summary>
	void actualizeBoardFromDotsSituation() {
		clearBoard();
		for (int i=0;i<dotsList.Count;i++) { 
			DotTut myDot=dotsList[i];
			if (myDot!=null && myDot.IsAvail()) { 
				board[myDot.getRow(),myDot.getCol()]=myDot.getColor();
			}
		}
	}

	/// <summary>
	/// Snaps each visible dot's world position to a cell. A dot between cells, such as y = 0.5 with
	/// rows centred at 0.3 and 1.4, maps to -1 and keeps its old coordinates. Returns how many dots
	/// changed cell.
	/// </summary>
	int actualizeDotsAccordingPositions() {
		bool ret=true;
		int movesCount=0;
		for (int i=0;i<dotsList.Count;i++) { 
			DotTut myDot=dotsList[i];
			if (myDot!=null && myDot.IsAvail()) {
				int actRow=getRowForPosition(myDot.gameObject.transform.position.y);
				int actCol=getColForPosition(myDot.gameObject.transform.position.x);
				if (actRow>=0 && actCol>=0) {
					if (myDot.getRow()!=actRow || myDot.getCol()!=actCol) { 
						myDot.setCoords(actRow,actCol);	
						movesCount++;
					}
				} else {
					ret=false;
				}
			}
		}
		return movesCount;
	}

	// accuracy for getting row and col number for dot as positions

	int getRowForPosition(float pos) {
		// Row centres are 1.4, 0.3, -0.8 and -1.9; y = 0.35 gives row 1 and y = 0.45 gives -1.
		if (Mathf.Abs(pos-1.4f)<=checkPositionBound) {
			return 0;
		}
		if (Mathf.Abs(pos-0.3f)<=checkPositionBound) {
			return 1;
		}
		if (Mathf.Abs(pos+0.8f)<=checkPositionBound) {
			return 2;
		}
		if (Mathf.Abs(pos+1.9f)<=checkPositionBound) {
			return 3;
		}
		return -1;
	}

	int getColForPosition(float pos) {
		// Column centres are -1.65, -0.55, 0.55 and 1.65 within the same tolerance; anything else
		// gives -1.
		if (Mathf.Abs(pos+1.65f)<=checkPositionBound) {
			return 0;
		}
		if (Mathf.Abs(pos+0.55f)<=checkPositionBound) {
			return 1;
		}
		if (Mathf.Abs(pos-0.55f)<=checkPositionBound) {
			return 2;
		}
		if (Mathf.Abs(pos-1.65f)<=checkPositionBound) {
			return 3;
		}
		return -1;
	}

	void vanishRockFallDots() {
		// Iterates backwards so finished entries can be removed inside the loop.
		for (int i=rockFallDots.Count-1;i>=0;i--) {
			RockFallElemTut rockFallDot=rockFallDots[i];
			if (!rockFallDot.isFallEnded()) {
				checkMyRockFallEnded(rockFallDot);
			}
			if (rockFallDot.isFallEnded()) { 
				rockFallDots.Remove(rockFallDot);
			}
		}
	}

	/// <summary>
	/// Once the dot's column differs from the recorded one, the record is updated. The rock then
	/// ends unless an empty cell remains below it in the new column.
	/// </summary>
	void checkMyRockFallEnded(RockFallElemTut myRock) {
		DotTut myDot=myRock.moveDot;
		if (myRock.posY()!=myDot.getCol()) {
			myRock.setActPosY(myDot.getCol());
			int myDotRow=myDot.getRow();
			bool endedRockFall=false;
			for (int r=myDotRow+1;r<boardSize;r++) {
				if (board[r,myDot.getCol()]==0) { 
					endedRockFall=true;
					break;
				}
			}
			if (!endedRockFall) {
				myRock.setFallEnded();
			}
		}
	}

	bool checkRockFallAtColumn(int col) {
		for (int i=rockFallDots.Count-1;i>=0;i--) {
			RockFallElemTut rockFallDot=rockFallDots[i];
			if (!rockFallDot.isFallEnded() && rockFallDot.moveDot.getCol()==col) { 
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// False while any unfinished rock is still in the column recorded for it, so the caller keeps
	/// waiting.
	/// </summary>
	bool checkAllDotsChangeColumns() {
		for (int i=0;i<rockFallDots.Count;i++) { 
			RockFallElemTut rockFallDot=rockFallDots[i];
			if (rockFallDot.isFallEnded()) {
				continue;
			}
			if (rockFallDot.moveDot!=null && rockFallDot.moveDot.getCol()==rockFallDot.posY()) { 
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// endRow is 3 minus the dots expected under the rock in its destination column. That count is
	/// the occupied cells there, plus other rocks bound for the same column lying lower, minus
	/// rocks now in that column heading elsewhere. Two occupied cells and no other rocks give
	/// endRow 1. Rocks already moving keep their target.
	/// </summary>
	void runRockFallTweens() {
		for (int i=0;i<rockFallDots.Count;i++) {
			RockFallElemTut rockFallDot=rockFallDots[i];
			if (rockFallDot.isFallEnded()) {
				continue;
			}
			if (rockFallDot.moveForced) {
				continue;
			}
			int myDestCol=rockFallDot.destCol;
			int sameDirUpperRocksCount=0;
			int againstDirLowerRocksCount=0;
			for (int j=0;j<rockFallDots.Count;j++) { 
				if (i==j) {
					continue;
				}
				RockFallElemTut checkItem=rockFallDots[j];
				if (checkItem.isFallEnded()) {
					continue;
				}
				if (checkItem.moveForced && checkItem.moveDot.getCol()==checkItem.destCol) {
					continue;
				}
				if (myDestCol!=checkItem.destCol) {
					if (checkItem.moveDot.getCol()==myDestCol) {
						againstDirLowerRocksCount++;
					}
				} else {
					if (checkItem.moveDot.getRow()>rockFallDot.moveDot.getRow()) {
						sameDirUpperRocksCount++;
					}
				}
			}
			int dotsBelowRockFallsCount=sameDirUpperRocksCount-againstDirLowerRocksCount;

			for (int r=boardSize-1;r>=0;r--) {
				if (board[r,myDestCol]>0) {
					dotsBelowRockFallsCount++;
				}
			}
			rockFallDot.endRow=3-dotsBelowRockFallsCount;
		}

		// All targets are computed before any tween starts, so setting moveForced here cannot
		// change the counts used for other rocks in this round.
		for (int i=0;i<rockFallDots.Count;i++) {
			RockFallElemTut rockFallDot=rockFallDots[i];
			if (rockFallDot.isFallEnded()) {
				continue;
			}
			if (rockFallDot.moveForced) {
				continue;
			}
			DotTut myDot=rockFallDot.moveDot;
			if (myDot!=null) { 
				rockFallDot.moveForced=true;
				myDot.runRockFallTween(rockFallDot.getFallDir(),rockFallDot.endRow);
			}
		}
	}
		
	DotTut findRockFallDotByIndex(int idx) {
		Place myPlace=getDotPlaceByIndex(idx);
		if (myPlace!=null) { 
			DotTut myDot=findDotByCoords(myPlace.Row,myPlace.Col);
			return myDot;
		}
		return null;
	}

	/// <summary>
	/// Counts cells from 1 in row-major order: on 4x4, index 7 is (1,2). Returns null for indices
	/// below 1 or above boardSize squared.
	/// </summary>
	Place getDotPlaceByIndex(int destIdx) {
		int actIdx=1;
		for (int r=0;r<boardSize;r++) { 
			for (int c=0;c<boardSize;c++) { 
				if (actIdx==destIdx) {
					Place tmpPlace=new Place(r,c);
					return tmpPlace;
				}
				actIdx++;
			}
		}
		return null;
	}

	/// <summary>
	/// Only visible dots match, so a hidden dot recorded at the same cell is ignored.
	/// </summary>
	DotTut findDotByCoords(int row,int col) {
		for (int i=0;i<dotsList.Count;i++) { 
			DotTut myDot=dotsList[i];
			if (myDot!=null && myDot.IsAvail() &&
				myDot.getRow()==row &&
				myDot.getCol()==col) { 
				return myDot;
			}
		}
		return null;
	}

	/// <summary>
	/// Only the top occupied cell of each column not already rock-falling is tested. It becomes a
	/// candidate when the cell below is occupied and a neighbouring column is empty in both rows.
	/// Its landing place is the lower of those two side cells.
	/// </summary>
	List<RockFallElemTut> findRocksToFall() {
		List<RockFallElemTut> retVal=new List<RockFallElemTut>();

		for (int col=0;col<boardSize;col++) {
			if (checkRockFallAtColumn(col)) { 
				continue;
			}
			bool lastSurfaceFound=false;
			for (int row=0;row<boardSize-1;row++) {
				if (board[row,col]>0) { 
					lastSurfaceFound=true;
					if (board[row+1,col]>0) { 
						Place leftPlace=null;
						Place rightPlace=null;
						if (col>=1) {
							int leftCol=col-1;
							if (board[row,leftCol]==0 && board[row+1,leftCol]==0) {
								leftPlace=new Place(row+1,leftCol);
							}
						}
						if (col<boardSize-1) {
							int rightCol=col+1;
							if (board[row,rightCol]==0 && board[row+1,rightCol]==0) {
								rightPlace=new Place(row+1,rightCol);
							}
						}
						if (leftPlace!=null || rightPlace!=null) {
							DotTut moveDot=findDotByCoords(row,col);
							retVal.Add(new RockFallElemTut(row,col,leftPlace,rightPlace,moveDot));
						}
					}
				}
				if (lastSurfaceFound) { 
					break;
				}
			}
		}
		return retVal;
	}

	/// <summary>
	/// Left falls are preferred. A rock falls right only when it has no left place and its right
	/// landing cell is not already claimed by another rock.
	/// </summary>
	List<RockFallElemTut> chooseRocksToFall(List<RockFallElemTut> tmp) {
		List<RockFallElemTut> retVal=new List<RockFallElemTut>();
		List<Place> pickedItems=new List<Place>();

		for (int i=tmp.Count-1;i>=0;i--) {
			RockFallElemTut item=tmp[i];
			Place leftPlace=item.getLeftPlace();
			if (leftPlace!=null) {
				pickedItems.Add(leftPlace);
				item.setFallDirection(FallDirection.Left);
				item.destCol=leftPlace.Col;
				retVal.Add(item);
			}
		}

		for (int i=0;i<tmp.Count;i++) {
			RockFallElemTut item=tmp[i];
			if (!retVal.Contains(item)) {
				Place rightPlace=item.getRightPlace();
				if (rightPlace!=null) {
					bool isAdded=false;
					for (int j=0;j<pickedItems.Count;j++) {
						Place checkItem=pickedItems[j];
						if (rightPlace.Row==checkItem.Row && rightPlace.Col==checkItem.Col) {
							isAdded=true;
						}
					}
					if (!isAdded) {
						pickedItems.Add(rightPlace);
						item.setFallDirection(FallDirection.Right);
						item.destCol=rightPlace.Col;
						retVal.Add(item);
					}
				}
			}
		}
		return retVal;
	}

	void showBoard() {
		for (int r=0;r<boardSize;r++) {
			string rowString=" ";
			for (int c=0;c<boardSize;c++) {
				rowString+=board[r,c]+" ";
			}
		}
	}

	void showDotsList(List<RockFallElemTut> rocks) {
		for (int i=0;i<rocks.Count;i++) {
			RockFallElemTut rockItem=rocks[i];
		}
	}

	IEnumerator backToMenuWithFadeOutEffect() {
		if (fadeInOutImage!=null) {
			fadeInOutCanvas.SetActive(true);
			fadeInOutImage.DOFade(1.0f,0.6f)
				.SetEase(Ease.Linear);
		}
		// The menu scene loads in the background but is held back for 0.6 s so the fade to opaque
		// finishes before the switch.
		AsyncOperation AO=SceneManager.LoadSceneAsync("MainMenuHero");
		AO.allowSceneActivation=false;
		yield return new WaitForSeconds(0.6f);
		AO.allowSceneActivation=true;
	}

	public void backToBoardMenu() {
		MusicController.Instance.playClickClip();
		SceneManager.LoadScene("MainMenuHero");
	}

	public void backToMenu() {
		MusicController.Instance.playClickClip();
		SceneManager.LoadScene("MainMenuHero");
	}

	public void restartLevel() {
		// Tweens are killed without completing before the active scene reloads, so none act on
		// objects from the old scene.
		DOTween.KillAll(complete:false);
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	}

	/// <summary>
	/// The first matching solution in list order wins, and its move at index actMoves.Count becomes
	/// the target. After 2 recorded moves, the third move of that solution is used.
	/// </summary>
	void findNextProperMove() {
		int allSolutionsCount=allSolutions.Count;
		Solution myProperSolution=null;
		for (int i=0;i<allSolutionsCount;i++) {
			Solution mySolution=allSolutions[i];
			if (mySolution.onGoodWay(actMoves)) {
				myProperSolution=mySolution;
				// Found Good Solution
				break;
			}
		}

		if (myProperSolution==null) { 
			// No solutions matching actMoves
			nextProperMove=null;
		} else { 
			Move nextMove=myProperSolution.solutionMoves[actMoves.Count];
			if (nextMove!=null) {
				lastProperMoveNumber=actMoveNumber;
				nextProperMove=nextMove;
			} else {
				nextProperMove=null;
			}
		}

	}

	void showAllSolutions() {
		int allSolutionsCount=allSolutions.Count;
		for (int i=0;i<allSolutionsCount;i++) { 
			allSolutions[i].showSolution();
		}
	}

	/// <summary>
	/// Prepares every solution move the same way addToActMoves prepares player moves, so both
	/// compare on equal terms.
	/// </summary>
	void sortAllSolutions() {
		int allSolutionsCount=allSolutions.Count;
		for (int i=0;i<allSolutionsCount;i++) {

			Solution sol=allSolutions[i];
			List<Move> solutionMoves=sol.solutionMoves;
			int movesCount=solutionMoves.Count;
			for (int j=0;j<movesCount;j++) {
				solutionMoves[j].setOrygString();
				solutionMoves[j].moveDots.Sort(new PlaceComparer());
			}
		}
	}

	/// <summary>
	/// Unlike undo, a hint always costs HINT_PRICE once the window and tip guards pass. With fewer
	/// than 50 coins the get-coins window is offered instead. WaitingForHintEnd keeps addDotToMove
	/// open for the scripted picks while both buttons are locked.
	/// </summary>
	public void useHint() {
		
		if (WindowsManager.Instance!=null && WindowsManager.Instance.anyHangWindowIsOpen()) {
			return ;
		}

		if (tutorialState==GameState.WaitingForTip) {
			return ;
		}

		int coins=LevelManager.Instance.getCoins();
		if (coins<HINT_PRICE) {
			coinsPanel.DOJumpAnchorPos(Vector2.zero,20f,8,4.0f);
			openGetCoinsWindow();
			return;
		}

		if (state==GameState.LackOfMove) {
			DOTween.Kill("lackOfMove",complete:false);
		}
		if (state==GameState.LackOfProperMove) {
			DOTween.Kill("undoButtonJump",complete:false);
			DOTween.Kill("hintButtonJump",complete:false);
		}

		LevelManager.Instance.changeCoinsQuantity(-HINT_PRICE);
		refreshCoinsQuantityLabels();

		state=GameState.WaitingForHintEnd;
		disableHintButton();
		disableUndoButton();

		StartCoroutine(makeHintMove());
	}


	/// <summary>
	/// First it rolls back with free undos until a solution matches again, retrying every 0.4 s
	/// while an undo is still animating. It then picks the target move's dots in getOrygMoveDots
	/// order through addDotToMove, 0.2 s apart, and commits with makeMove as a player would.
	/// </summary>
	IEnumerator makeHintMove() {
		yield return new WaitForSeconds(0.3f);
		while (nextProperMove==null) {
			useUndo(isPayable:false);
			yield return new WaitForSeconds(0.4f);
		}
		yield return new WaitForSeconds(0.3f);

		if (nextProperMove!=null) {
			List<Place> dotsPlaces=nextProperMove.getOrygMoveDots();
			int i=0;
			while (i<dotsPlaces.Count) { 
				Place myPlace=dotsPlaces[i];
				DotTut myDot=findDotByCoords(myPlace.Row,myPlace.Col);
				if (myDot!=null) { 
					addDotToMove(myDot);
				}
				yield return new WaitForSeconds(0.2f);
				i++;
			}
			yield return new WaitForSeconds(0.6f);
			makeMove();

		} else {
			state=GameState.None;
			refreshUndoButtonState();
			enableHintButton();
		}

		yield return null;

	}

	/// <summary>
	/// Instantiates the current theme's prefab as the background. For a bet-only theme, children
	/// named "Surprise" are hidden before the skin is positioned and scaled.
	/// </summary>
	void setActualSkin() {

		if (ThemeManager.Instance==null) {
			return ;
		}

		Theme myTheme=ThemeManager.Instance.getActualTheme();
		if (myTheme!=null) {
			GameObject mySkinPrefab=myTheme.getPrefabResource();
			mySkin=Instantiate(mySkinPrefab,
				mySkinPrefab.transform.position,Quaternion.Euler(0,0,0));
			if (myTheme.isBetOnly()) {
				SpriteRenderer[] skinChildren = mySkin.GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer skinChild in skinChildren) {
					if (skinChild.gameObject.name.Equals("Surprise")) {
						skinChild.gameObject.SetActive(false);
					}
				}
			}
			setSkinSize();

		}


		
	}

	void setSkinSize() {
		if (mySkin!=null) {
			mySkin.transform.position=new Vector3(0,ThemeManager.Instance.getBackgroundVertPos(),0);
			mySkin.transform.localScale=new Vector3(
				ThemeManager.Instance.getBackgroundScale(),
				ThemeManager.Instance.getBackgroundScale(),
				1f);
		}
	}

	void showGamePlayCanvas() { 
		if (boardContainer!=null) { 
			boardContainer.gameObject.SetActive(true);
		}
		if (gamePlayCanvas!=null) {
			gamePlayCanvas.SetActive(true);
		}
	}

	void hideGamePlayCanvas() {
		if (gamePlayCanvas!=null) {
			gamePlayCanvas.SetActive(false);
		}
	}

	void hideCompleteCanvas () {
		if (completeBoardCanvas!=null) { 
			completeBoardCanvas.SetActive(false);
		}
	}

	/// <summary>
	/// Cross-fades the gameplay canvas into the completion canvas and shrinks the board away. It
	/// then either counts up and shows the coin award or goes straight to the attribute. The
	/// attribute shows with a particle effect, shrinks away, and the menu scene loads.
	/// </summary>
	IEnumerator showCompleteCanvas () {
		yield return new WaitForSeconds(0.3f);
		heroCompleteImage.sprite=LevelManager.Instance.getActualHeroHappyAvatar();

		wowText.text=getRandomSuccessText();

		int coinsSingleAward=LevelManager.Instance.getActualBoardCoinsSingleAward();

		attributeImage.transform.localScale=new Vector3(0.05f,0.05f,1f);
		if (!againTuts) {
			coinsAwardPanel.gameObject.SetActive(true);
			coinsAwardText.text="0";
			largeCoinObject.transform.localScale=new Vector3(0.05f,0.05f,1f);
			coinsAwardPanel.transform.localScale=new Vector3(0.05f,0.05f,1f);
		} else {
			coinsAwardPanel.gameObject.SetActive(false);
			largeCoinObject.SetActive(false);
			attributeImage.sprite=LevelManager.Instance.getActualHeroAttribute(false);
			attributeImage.gameObject.SetActive(true);
		}

		CanvasGroup gamePlayCanvasGroup=gamePlayCanvas.GetComponent<CanvasGroup>();
		CanvasGroup completeCanvasGroup=completeBoardCanvas.GetComponent<CanvasGroup>();
		if (completeBoardCanvas!=null) {
			completeBoardCanvas.SetActive(true);
		}
		Sequence mySequence = DOTween.Sequence ();
		mySequence.Append(gamePlayCanvasGroup.DOFade(0f,0.7f))
			.Join(completeCanvasGroup.DOFade(1f,0.7f));

		if (boardContainer!=null) {
			boardContainer.DOScale(Vector3.zero,0.3f);
			yield return new WaitForSeconds(0.3f);
			boardContainer.gameObject.SetActive(false);
		}

		yield return new WaitForSeconds(0.5f);

		if (!againTuts) {
			scaleUpFadeIn(largeCoinObject,0.9f,1.0f,Ease.OutBack);
			scaleUpFadeIn(coinsAwardPanel.gameObject,0.8f,1.0f,Ease.OutBack);

			yield return new WaitForSeconds(0.3f);

			Vector3 worldPos=Vector3.zero;
			GameObject effect=Instantiate(coinsEffect,worldPos,Quaternion.identity);

			int tmpCoinsAward=0;
			// Tweens a local integer from 0 to the award over 0.6 s. The loop copies it to the
			// label every frame and stops once it reaches the award, so an award of 0 ends after
			// one frame.
			DOTween.To(() => tmpCoinsAward ,(x) => tmpCoinsAward=x , coinsSingleAward, 0.6f);

			MusicController.Instance.playDrawCoinsClip();

			bool valueSet=false;
			while (!valueSet) {
				yield return new WaitForEndOfFrame();
				coinsAwardText.text=tmpCoinsAward.ToString();
				if (coinsSingleAward==tmpCoinsAward) {
					valueSet=true;
				}
			}

			yield return new WaitForSeconds(1.0f);

			scaleDownFadeOut(largeCoinObject,0.5f,0.05f);
			scaleDownFadeOut(coinsAwardPanel.gameObject,0.5f,0.05f);

			yield return new WaitForSeconds(0.5f);

			coinsAwardPanel.gameObject.SetActive(false);
			largeCoinObject.SetActive(false);
		} else {
			yield return new WaitForSeconds(0.3f);
		}

		yield return new WaitForSeconds(0.1f);

		if (!againTuts) {
			attributeImage.sprite=LevelManager.Instance.getActualHeroAttribute(false);
			attributeImage.gameObject.SetActive(true);
		}

		scaleUpFadeIn(attributeImage.gameObject,0.9f,1.0f,Ease.OutBack);

		MusicController.Instance.playDrawCoinsClip();

		yield return new WaitForSeconds(0.2f);

		GameObject attrEffect=Instantiate(attributeEffect,Vector3.zero,Quaternion.identity);
		ParticleSystem partSystem=attrEffect.GetComponent<ParticleSystem>();
		ParticleSystemRenderer partSystemRender=attrEffect.GetComponent<ParticleSystemRenderer>();
		if (partSystemRender!=null) { 
			Sprite coverSprite=LevelManager.Instance.getActualHeroAttribute(true);
			partSystemRender.material.mainTexture=coverSprite.texture;
		}
		if (partSystem!=null) { 
			partSystem.gameObject.transform.position=Vector3.zero;
		}

		yield return new WaitForSeconds(1.6f);

		scaleDownFadeOut(attributeImage.gameObject,0.5f,0.05f);

		yield return new WaitForSeconds(0.5f);

		backToBoardMenu();
	}

	/// <summary>
	/// Writes each cell's 1-based row-major index, or 0 for an empty cell, comma-separated. On 4x4
	/// with only (0,1) empty it starts "1,0,3,4,5".
	/// </summary>
	string getActBoardDefinition() {
		int actIdx=1;
		StringBuilder myDef=new StringBuilder();
		for (int r=0;r<boardSize;r++) { 
			for (int c=0;c<boardSize;c++) {
				int actVal=actIdx; 
				if (board[r,c]==0) {
					actVal=0;
				}
				if (myDef.Length==0) {
					myDef.Append(actVal);
				} else {
					myDef.Append(",").Append(actVal);
				}
				actIdx++;
			}
		} 
		return myDef.ToString();
	}

	/// <summary>
	/// Opens only in idle or out-of-moves states. Whether a window was already open is read before
	/// closeOtherWindows hides it, so dots are blurred only when no window was showing. backFunc
	/// becomes closePauseWindow, which the back action and Update's tap-outside handling both call.
	/// </summary>
	public void openPauseWindow() {

		if (state!=GameState.None && 
			state!=GameState.LackOfMove && 
			state!=GameState.LackOfProperMove) {
			return;
		}

		if (WindowsManager.Instance.isActualOpen(pauseWindow)) {
			return ;
		}

		MusicController.Instance.playClickClip();

		bool anyWindowAlreadyOpen=WindowsManager.Instance.anyHangWindowIsOpen();
		closeOtherWindows();

		showSimpleBelka();
		if (!anyWindowAlreadyOpen) {
			showBlurAllDots();
		}
		if (hangWindowMask!=null) {
			hangWindowMask.enabled=true;
		}

		float hangPosY=5.4f;
		float belkaScale=2.6f;

		Vector3 hangPos=pauseWindow.transform.position;
		hangPos.y=hangPosY;
		pauseWindow.transform.position=hangPos;


		WindowsManager.Instance.showHangingWindow(pauseWindow,hangPosY,belkaScale);

		disableHintButton();
		disableUndoButton();

		if (UIManager.Instance!=null) {
			UIManager.Instance.backFunc=closePauseWindow;
		}
	}

	public void closePauseWindow() {
		MusicController.Instance.playClickClip();

		WindowsManager.Instance.hideHangingWindow();
		if (hangWindowMask!=null) {
			hangWindowMask.enabled=false;
		}

		refreshCoinsBoostLabels();
		hideBlurAllDots();
		enableHintButton();
		refreshUndoButtonState();

		if (UIManager.Instance!=null) {
			UIManager.Instance.backFunc=openPauseWindow;
		}
	}

	/// <summary>
	/// Follows openPauseWindow at hang height 7.3. useUndo and useHint call it when coins run
	/// short, but outside idle or out-of-moves states it returns without opening.
	/// </summary>
	public void openGetCoinsWindow() {

		if (state!=GameState.None && 
			state!=GameState.LackOfMove && 
			state!=GameState.LackOfProperMove) {
			return;
		}

		if (WindowsManager.Instance.isActualOpen(getCoinsWindow)) {
			return ;
		}

		bool anyWindowAlreadyOpen=WindowsManager.Instance.anyHangWindowIsOpen();
		showSimpleBelka();

		if (!anyWindowAlreadyOpen) {
			showBlurAllDots();
		}
		closeOtherWindows();
		if (hangWindowMask!=null) {
			hangWindowMask.enabled=true;
		}

		float hangPosY=7.3f;
		float belkaScale=2.6f;

		Vector3 hangPos=getCoinsWindow.transform.position;
		hangPos.y=hangPosY;
		getCoinsWindow.transform.position=hangPos;


		WindowsManager.Instance.showHangingWindow(getCoinsWindow,hangPosY,belkaScale);

		disableHintButton();
		disableUndoButton();
		if (UIManager.Instance!=null) {
			UIManager.Instance.backFunc=closeGetCoinsWindow;
		}
	}

	public void closeGetCoinsWindow() {
		WindowsManager.Instance.hideHangingWindow();

		refreshCoinsBoostLabels();

		enableHintButton();
		refreshUndoButtonState();
		hideBlurAllDots();
		if (hangWindowMask!=null) { 
			hangWindowMask.enabled=false;
		}
		if (UIManager.Instance!=null) { 
			UIManager.Instance.backFunc=openPauseWindow;
		}
	}

	void closeOtherWindows() {
		WindowsManager.Instance.hideHangingWindow();
	}

	/// <summary>
	/// Flips the stored dalto setting, then updates the button's alpha and every dot's sprite to
	/// match.
	/// </summary>
	public void toggleDaltoButton() {
		MusicController.Instance.playClickClip();
		LevelManager.Instance.toggleDaltoState();
		setSettingsButtonsView();
		actualizeDaltoState();
	}

	void setSettingsButtonsView() { 

		if (LevelManager.Instance.daltoOn()) {
			daltonButtonImage.color=new Color32(255,255,255,255);
		} else {
			daltonButtonImage.color=new Color32(255,255,255,120);
		}
	}

	void actualizeDaltoState() {
		bool daltoOn=LevelManager.Instance.daltoOn();
		for (int i=0;i<dotsList.Count;i++) { 
			DotTut myDot=dotsList[i];
			if (myDot!=null) {
				if (daltoOn) {
					myDot.setDaltoSprite(daltoSprites[myDot.getColor()-1]);
				} else {
					myDot.disableDaltoSprite();
				}
			}
		}
	}

	/// <summary>
	/// Indexed by colour number minus 1 in initializeDotFromPrefab and actualizeDaltoState.
	/// </summary>
	[SerializeField] Sprite[] daltoSprites=new Sprite[8];

	string getRandomSuccessText() {
		string[] successArray=new string[] {"Wow!","Super!","Awesome!","Amazing!"};
		int randnum=UnityEngine.Random.Range(0, successArray.Length);
		return successArray[randnum];
	}

	/// <summary>
	/// Scripted tutorial: after two opening tips and the remaining-moves effects, each later step
	/// waits for remainMoves to drop from 5, then 4, 3, 2 and 1, one committed move each.
	/// tutorialState is WaitingForTip while a tip slides in and None while the player may move.
	/// After the last move, the finger and tip hide and completion is reported.
	/// </summary>
	IEnumerator runTipsSequence() {
		AnalyticsManager.sendStartTutorial();
		yield return new WaitForSeconds(0.2f);
		yield return StartCoroutine(showTipWindow(tipsWindows[0]));
		yield return new WaitForSeconds(1.5f);
		StartCoroutine(showLackOfMoveEffect());
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(playRemainMovesAnim());
		yield return new WaitForSeconds(2.3f);
		yield return StartCoroutine(showTipWindow(tipsWindows[1]));

		// Trail length per tip: short for the first move's finger path, longer for the second,
		// then kept for the rest.
		trailRender.time=0.6f;
		showFinger();

		tutorialState=GameState.None;
		while (remainMoves==5) { 
			yield return null;
		}

		yield return new WaitForSeconds(0.3f);
		tutorialState=GameState.WaitingForTip;

		yield return StartCoroutine(showTipWindow(tipsWindows[2]));
	
		yield return new WaitForSeconds(0.7f);

		trailRender.time=1.3f;
		showFinger();
		tutorialState=GameState.None;
		while (remainMoves==4) { 
			yield return null;
		}

		yield return new WaitForSeconds(0.3f);
		tutorialState=GameState.WaitingForTip;

		yield return StartCoroutine(showTipWindow(tipsWindows[3]));
		yield return new WaitForSeconds(0.7f);

		showFinger();
		tutorialState=GameState.None;
		while (remainMoves==3) { 
			yield return null;
		}

		yield return new WaitForSeconds(0.3f);
		tutorialState=GameState.WaitingForTip;

		yield return StartCoroutine(showTipWindow(tipsWindows[4]));
		yield return new WaitForSeconds(0.7f);
		showFinger();
		tutorialState=GameState.None;
		while (remainMoves==2) { 
			yield return null;
		}

		yield return new WaitForSeconds(0.3f);
		showFinger();
		while (remainMoves==1) { 
			yield return null;
		}

		hideFinger();
		hideActualTipWindow();


		AnalyticsManager.sendCompleteTutorial();

	}

	/// <summary>
	/// Hides the current tip and waits 0.3 s, or waits 0.5 s when none is shown. It then slides the
	/// new window to x 0 with an overshoot, at scale 0.4 on 4:3 screens.
	/// </summary>
	IEnumerator showTipWindow(Transform tipWindow) {
		if (actTipWindow!=null) {
			hideActualTipWindow();
			yield return new WaitForSeconds(0.3f);
		} else {
			yield return new WaitForSeconds(0.5f);
		}

		tipWindow.gameObject.SetActive(true);
		actTipWindow=tipWindow;
		if (actRatioType==RatioType.Ratio_4_3) {
			actTipWindow.localScale=new Vector3(0.4f,0.4f,1.0f);
		}
		actTipWindow.DOMoveX(0f,0.4f)
			.SetEase(Ease.OutBack);
		yield return new WaitForSeconds(0.4f);
	}

	/// <summary>
	/// Slides the window out to x 7 before deactivating it. The window is captured in a local so
	/// that a newer tip, assigned to actTipWindow meanwhile, is not the one deactivated.
	/// </summary>
	void hideActualTipWindow() {
		if (actTipWindow!=null) {
			Transform hidenWindow=actTipWindow;
			actTipWindow.DOMoveX(7f,0.4f)
				.SetEase(Ease.InBack).OnComplete(() => 
					hideTipWindow(hidenWindow));
		}
	}

	void hideTipWindow(Transform tipWindow) {
		tipWindow.gameObject.SetActive(false);
	}

	IEnumerator playRemainMovesAnim() {
		remainMovesAnimator.enabled=true;
		remainMovesAnimator.Play("RemainMoves");
		yield return null;
	}

	/// <summary>
	/// Shrinks and, when the object has an Image, fades it to transparent over the same time in
	/// parallel.
	/// </summary>
	void scaleDownFadeOut(GameObject obj,float tweenTime,float endScale) {
		Sequence mySequence=DOTween.Sequence();
		Tween scaleTweener=obj.transform.DOScale(new Vector3(endScale,endScale,1f),tweenTime).SetEase(Ease.InBack);
		mySequence.Append(scaleTweener);

		Image img=obj.GetComponent<Image>();
		if (img!=null) {
			Tween fadeTween=img.DOFade(0f,tweenTime).SetEase(Ease.Linear);
			mySequence.Join(fadeTween);
		}
	}

	/// <summary>
	/// The 0.2 s fade to full alpha is joined with the scale tween, so both start together; without
	/// an Image only the scale runs.
	/// </summary>
	void scaleUpFadeIn(GameObject obj,float tweenTime,float endScale,Ease easeMode=Ease.OutBack) {
		Sequence mySequence=DOTween.Sequence();
		Image img=obj.GetComponent<Image>();
		if (img!=null) {
			Tween fadeTween=img.DOFade(1f,0.2f).SetEase(Ease.Linear);
			mySequence.Append(fadeTween);
		}
		Tween scaleTweener=obj.transform.DOScale(new Vector3(endScale,endScale,1f),tweenTime).SetEase(easeMode);
		mySequence.Join(scaleTweener);
	}
}
