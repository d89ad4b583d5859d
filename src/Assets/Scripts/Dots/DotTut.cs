/*
 * Drives one dot on the tutorial board: it keeps the dot's grid row, column, colour and
 * availability, and animates the dot with DOTween (scaling in and out, straight falls, sideways
 * rock falls, and replaying recorded moves backwards for undo). Before a move, a snapshot of the
 * current place goes on the prevPositions stack through addActualPositionToPrevList. The fall
 * methods then build a MoveHistory in actMoveHistory, stamp its start and end times from Time.time
 * in tween callbacks, and attach it to the newest snapshot when the tween completes. makeUndo and
 * makeUndoPrevious read that newest snapshot, play its recorded moves backwards, then restore row
 * and col from it and raise UndoAnimated. Board coordinates become positions through
 * TutorialManager.Instance.getDotsPosFromBoard, and touches on the dot are passed to
 * TutorialManager.addDotToMove.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using TMPro;

public class DotTut : MonoBehaviour
{
    
    /// <summary>
    /// Main sprite renderer, tinted with color32 or setOtherColor. Every use checks it for null.
    /// </summary>
    private SpriteRenderer renderer;
    /// <summary>
    /// Child renderer whose GameObject is named "Dalto". Awake finds it only when LevelManager
    /// reports dalto on; otherwise the sprite methods look it up on first use.
    /// </summary>
    private SpriteRenderer daltoRenderer;
    /// <summary>
    /// The two blur components are assigned only when exactly two are found in the children. The
    /// first found is used for the dot and the second for the shadow, and the blur effect methods
    /// expect both to be set.
    /// </summary>
    private _2dxFX_Blur blurDot;
    private _2dxFX_Blur blurShadow;
    /// <summary>
    /// Grid coordinates. Falls add to row, so a larger row is lower on the board.
    /// </summary>
    private int row;
    private int col;
    private int color;
    private Color32 color32;
    /// <summary>
    /// Cleared by hideDot and set by the show methods. Each snapshot copies it, so
    /// showDotFromLastMove can tell whether the dot was visible before the last move.
    /// </summary>
    private bool isAvail = true;
    private Transform myTransform;
    /// <summary>
    /// Seconds per row for fallDown, so a drop of 3 holes takes 0.45s.
    /// </summary>
    private const float baseTime = 0.15f;
    /// <summary>
    /// The move being recorded by the fall tween now running. Each new fall replaces it, and the
    /// completion callback attaches whatever it holds at that time.
    /// </summary>
    private MoveHistory actMoveHistory;

    /// <summary>
    /// False while an undo sequence is playing. True once it finishes, or at once when there is
    /// nothing to animate.
    /// </summary>
    public bool UndoAnimated { get; set; }

    /// <summary>
    /// Stack of snapshots, one per move. The newest one also collects the MoveHistory entries
    /// recorded while that move animates.
    /// </summary>
    private List<PrevPosition> prevPositions = new List<PrevPosition>();

    //teto ertek a digok tweenhez
    private float stepTweenTime = 0.15f;

    //az appear tween ertek
    private const float appearScale = 0.03f;
    //normal scale
    private const float normalScale = 0.17f;
    //nagyobb scale a skyHighHammer-hez
    private const float largerScale = 0.19f;

    /// <summary>
    /// Only the list-based runRockFallTween sets this, and it is cleared when that sequence
    /// completes.
    /// </summary>
    private bool rockFallRunning = false;
        
    /// <summary>
    /// Caches the renderer and transform. UndoAnimated starts false, so it reads as true only after
    /// an undo has run or found nothing to do.
    /// </summary>
    void Awake() {
        renderer = base.gameObject.GetComponent<SpriteRenderer>();
        myTransform = base.gameObject.transform;
        if (LevelManager.Instance.daltoOn()) {
            setDaltoRenderer();
        }
        // The components are taken in GetComponentsInChildren order, which decides which one is
        // treated as dot and which as shadow.
        _2dxFX_Blur[] blurs = gameObject.GetComponentsInChildren<_2dxFX_Blur>();
        if (blurs.Length == 2) {
            blurDot = blurs[0];
            blurShadow = blurs[1];
        }
        UndoAnimated = false;
    }
    
    public Transform getMyTransform() {
        return myTransform;
    }
    
    /// <summary>
    /// Picks the first SpriteRenderer, in this object or its children, whose GameObject is named
    /// "Dalto". If there is none, daltoRenderer stays null and the callers skip the sprite change.
    /// </summary>
    private void setDaltoRenderer() {
        SpriteRenderer [] renderers = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer spr in renderers) {
            if (spr.gameObject.name.Equals("Dalto")) {
                daltoRenderer = spr;
                break;
            }
        }
    }

    /// <summary>
    /// Sorting order 5 is set here, and color32 is applied, which also undoes any earlier
    /// setOtherColor tint.
    /// </summary>
    public void setDot(int row, int col, int color, Color32 color32) {
        this.row = row;
        this.col = col;
        this.color = color;
        this.color32 = color32;
        if (renderer != null) {
            renderer.sortingOrder = 5;
        }
        setSelectedColor();
    }

    public void setDaltoSprite(Sprite spriteToSet) {
        if (daltoRenderer == null) {
            setDaltoRenderer();
        }
        if (daltoRenderer != null) {
            daltoRenderer.sprite = spriteToSet;
        }
    }
    
    public void disableDaltoSprite() {
        if (daltoRenderer == null) {
            setDaltoRenderer();
        }
        if (daltoRenderer != null) {
            daltoRenderer.sprite = null;
        }
    }
    
    /// <summary>
    /// Snapshot of row, col and isAvail. It must be pushed before a move starts, because the fall
    /// callbacks and the undo methods all read the newest entry.
    /// </summary>
    public void addActualPositionToPrevList() {
        prevPositions.Add(new PrevPosition(row, col, isAvail));
    }
    /// <summary>
    /// List.RemoveAt throws on an empty list, so this must follow at least one push.
    /// </summary>
    public void removeLastPrevPositionFromList() {
        prevPositions.RemoveAt(prevPositions.Count - 1);
    }
    
    /// <summary>
    /// Returns null when no snapshot exists; makeUndo and showDotFromLastMove treat that as nothing
    /// to do.
    /// </summary>
    public PrevPosition getLastPrevPosition() {
        if (prevPositions.Count == 0) {
            return null;
        }
        return prevPositions[prevPositions.Count - 1];
    }

    public bool IsAvail()
    {
        return isAvail;
    }

    public void setAvail(bool avail) {
        isAvail = avail;
    }

    /// <summary>
    /// isAvail drops immediately, while the GameObject is deactivated only after the 0.2s shrink to
    /// appearScale finishes.
    /// </summary>
    public void hideDot() {
        isAvail = false;
        Tween dotTween = myTransform.DOScale(new Vector3(appearScale,appearScale,1), 0.2f).SetLoops(1).SetEase(Ease.Linear).OnComplete(setDotInActive);
    }
    
    /// <summary>
    /// The scale is reset to the tiny appear size before activation, so the 0.8s OutBack tween
    /// grows the dot from small to normal with a slight overshoot.
    /// </summary>
    public void showDotTweens() {
        isAvail = true;
        this.setAppearScale();
        this.gameObject.SetActive(true);
        Tween dotTween = myTransform.DOScale(new Vector3(normalScale,normalScale,1), 0.8f).SetLoops(1).SetEase(Ease.OutBack);
    }
    
    private void setDotInActive() {
        this.gameObject.SetActive(false);
    }

    private void setDotActive() {
        this.gameObject.SetActive(true);
    }

    public void setAppearScale() {
        myTransform.localScale = new Vector3(appearScale, appearScale, 1);
    }
    
    public void setNormalScale() {
        myTransform.localScale = new Vector3(normalScale, normalScale, 1);
    }
    
    public void setLargerScale() {
        myTransform.localScale = new Vector3(largerScale, largerScale, 1);
    }

    public void showDot() {
        isAvail = true;
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// A hidden dot is brought back only if the newest snapshot recorded no movement and the dot
    /// was available when that snapshot was taken. Returns true only when the show animation
    /// starts.
    /// </summary>
    public bool showDotFromLastMove() {
        if (isAvail) {
            return false;
        } else {
            PrevPosition prev = getLastPrevPosition();
            if (prev != null) {
                if (prev.getMoveHistoryCount() == 0 && prev.Avail) {
                    showDotTweens();
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Rebuilds the last move backwards. Histories are walked newest first and, within each
    /// history, sub-moves newest first, so the dot retraces its path in reverse. The wait before
    /// the first tween is moveEndTime minus the end time of the newest history: a value of 5.0
    /// against 4.6 gives a 0.4s delay. That delay is prepended only when it is positive.
    /// </summary>
    public void makeUndo(float moveEndTime) {
        UndoAnimated = false;
        PrevPosition prev = getLastPrevPosition();
        if (prev == null || prev.getMoveHistoryCount() == 0) {//dot po not moved since last move
            UndoAnimated = true;
            return; //no movement
        }
        
        Sequence seq = DOTween.Sequence();
        float afterTime = 0.1f;

        List<MoveHistory> moveHistories = prev.getMoveHistory();
        
        for (int i = moveHistories.Count - 1; i >= 0; i--) {
            MoveHistory moveHistory = moveHistories[i];
            int actColumnDiff = moveHistory.getColumnDiff();
            int actRowDiff = moveHistory.getRowDiff();

            float actMoveTimeMove = moveHistory.getEndMoveTime() - moveHistory.getStartMoveTime();
            if (i == moveHistories.Count - 1) {  //a legelso stepnil meg kell varni vmeddig
                afterTime = moveEndTime - moveHistory.getEndMoveTime();
            }
            Place p = new Place(moveHistory.getStartPlace().Row, moveHistory.getStartPlace().Col);
            Vector2 start3d = TutorialManager.Instance.getDotsPosFromBoard(p.Row,
                p.Col);
            // A history with no column change is replayed as one vertical tween back to its start
            // row, using the recorded duration.
            if (actColumnDiff == 0) {
                Tween down = myTransform.DOMoveY(start3d.y, actMoveTimeMove).SetEase(Ease.Linear);
                seq.Append(down);
                continue;
            }

            List<SubMove> subMoves = moveHistory.getSubMoves();
            // The recorded duration is split evenly: a 0.45s history with 3 sub-moves gives 0.15s
            // per sub-move.
            float subMoveTime = actMoveTimeMove / subMoves.Count;
            for (int j = subMoves.Count - 1; j >= 0; j--) {
                SubMove subMove = subMoves[j];
                int actSubRowDiff = subMove.getRowDiff();
                int actSubColumnDiff = subMove.getColumnDiff();
                Vector2 start = TutorialManager.Instance.getDotsPosFromBoard(subMove.getStartPlace().Row,
                    subMove.getStartPlace().Col);
                
                if (actSubColumnDiff == 0) {
                    Tween down = myTransform.DOMoveY(start.y, subMoveTime).SetEase(Ease.Linear);
                    seq.Append(down);
                    continue;
                }
                Vector2 end = TutorialManager.Instance.getDotsPosFromBoard(subMove.getEndPlace().Row,
                     subMove.getEndPlace().Col);
                
                // The path runs from the sub-move's end place to its start place, through two
                // points at fixed offsets scaled by the column difference. This retraces the
                // curved rock-fall step in the opposite direction.
                Vector3[] vecs = new Vector3[4];
                
                vecs[0] = new Vector3(end.x, end.y, 0);
                vecs[1] = new Vector3((start.x - actSubColumnDiff * 0.74f), start.y - 0.29f, 0);
                vecs[2] = new Vector3((start.x - actSubColumnDiff * 0.37f), (start.y - 0.07f), 0);
                vecs[3] = new Vector3(start.x, start.y, 0);

                Tween moveTween = myTransform.DOLocalPath(vecs,
                        subMoveTime, PathType.CatmullRom, PathMode.Ignore, 10)
                    .SetLoops(1).SetEase(Ease.Linear);
        
                seq.Append(moveTween);
            }
        }
        if (afterTime > 0) {
            seq.PrependInterval(afterTime);
        }
        
        seq.OnComplete(undoSequenceComplete);
    }

    /// <summary>
    /// Works like makeUndo but uses whole histories and ignores sub-moves. A vertical history is
    /// given twice its recorded time. A diagonal history is rebuilt as one curved path, and the
    /// wait is prepended without checking that it is positive.
    /// </summary>
    public void makeUndoPrevious(float moveEndTime) {
        UndoAnimated = false;
        PrevPosition prev = getLastPrevPosition();
        if (prev == null || prev.getMoveHistoryCount() == 0) { //dot po not moved since last move
            UndoAnimated = true;
            return; //no movement
        }
        
        Sequence seq = DOTween.Sequence();
        float afterTime = 0.1f;
        List<MoveHistory> moveHistories = prev.getMoveHistory();
        
        for (int i = moveHistories.Count - 1; i >= 0; i--) {
            MoveHistory moveHistory = moveHistories[i];
            int actColumnDiff = moveHistory.getColumnDiff();
            int actRowDiff = moveHistory.getRowDiff();
            
            float actMoveTimeMove = moveHistory.getEndMoveTime() - moveHistory.getStartMoveTime();
            if (i == moveHistories.Count - 1) {  //a legelso stepnil meg kell varni vmeddig
                afterTime = moveEndTime - moveHistory.getEndMoveTime();
            }
            
            Place p = new Place(moveHistory.getEndPlace().Row, moveHistory.getEndPlace().Col);
            Place p2 = new Place(moveHistory.getStartPlace().Row, moveHistory.getStartPlace().Col);
            Vector2 start = TutorialManager.Instance.getDotsPosFromBoard(moveHistory.getEndPlace().Row,
                moveHistory.getEndPlace().Col);
            Vector2 start2 = TutorialManager.Instance.getDotsPosFromBoard(moveHistory.getStartPlace().Row,
                moveHistory.getStartPlace().Col);
            
            if (actColumnDiff == 0) { ////if the dot not to change col than its just a down move
                float topTime = 2 * actMoveTimeMove;
                Tween down = myTransform.DOMoveY(start2.y, topTime).SetEase(Ease.Linear);
                seq.Append(down);
                continue;
            }

            // Five points when the history dropped more than one row: the extra point is one row
            // below the start, in the end column, so the path goes up the column before curving
            // back.
            Vector3[] vecs;
            if (actRowDiff > 1) {
                vecs = new Vector3[5];
            } else {
                vecs = new Vector3[4];
            }
            vecs[0] = new Vector3(start.x, start.y, 0);
            
            int endIndex = 1;
            if (actRowDiff > 1) {
                vecs[1] = TutorialManager.Instance.getDotsPosFromBoard(moveHistory.getStartPlace().Row + 1, moveHistory.getEndPlace().Col);
                endIndex = 2;
            }

            // A column difference of -1 puts the curve points on the right of the start; any other
            // value puts them on the left.
            if (actColumnDiff == -1) {
                vecs[endIndex] = new Vector3((start2.x + 0.74f), start2.y - 0.29f, 0);
                vecs[endIndex + 1] = new Vector3((start2.x + 0.37f), (start2.y - 0.07f), 0);
            } else {
                vecs[endIndex] = new Vector3((start2.x - 0.74f), start2.y - 0.29f, 0);
                vecs[endIndex + 1] = new Vector3((start2.x - 0.37f), (start2.y - 0.07f), 0);
            }
             
            vecs[endIndex + 2] = new Vector3(start2.x, start2.y, 0);

            Tween moveTween = myTransform.DOLocalPath(vecs,
                    actMoveTimeMove, PathType.CatmullRom, PathMode.Ignore, 10)
                .SetLoops(1).SetEase(Ease.Linear);
        
            seq.Append(moveTween);
        }
        seq.PrependInterval(afterTime);
        
        seq.OnComplete(undoSequenceComplete);
    }
    
    /// <summary>
    /// Only the coordinates are restored here. The snapshot stays on the stack until
    /// removeLastPrevPositionFromList is called.
    /// </summary>
    private void undoSequenceComplete() {
        PrevPosition prev = getLastPrevPosition();
        if (prev != null) {
            row = prev.Row;
            col = prev.Col;
        }
        UndoAnimated = true;
    }

    /// <summary>
    /// Records a straight drop as a history with a single sub-move, then tweens along a two-point
    /// path in holes × baseTime seconds (2 holes → 0.3s). Row and col are not changed here;
    /// setCoords does that. Nothing happens when TutorialManager.Instance is null.
    /// </summary>
    public void fallDown(int holes) {
        if (TutorialManager.Instance != null) {
            actMoveHistory = new MoveHistory(new Place(row, col), new Place(row + holes, col));
            actMoveHistory.addSubMove(new SubMove(new Place(row, col), new Place(row + holes, col)));
            Vector2 start = TutorialManager.Instance.getDotsPosFromBoard(row, col);
            Vector2 end = TutorialManager.Instance.getDotsPosFromBoard(row + holes, col);
            
            Vector3[] vecs = new Vector3[2];
            vecs[0] = new Vector3(start.x, start.y, 0);
            vecs[1] = new Vector3(end.x, end.y, 0);
            
            Tween moveTween = myTransform.DOLocalPath(vecs,
                    holes * baseTime, PathType.CatmullRom, PathMode.Ignore, 10)
                .SetLoops(1).SetEase(Ease.Linear).OnStart(fallDownStart).OnComplete(fallDownComplete);
        }
    }

    private void fallDownStart() {
        if (actMoveHistory != null) {
            actMoveHistory.setStartMoveTime(Time.time);
        }
    }
    
    /// <summary>
    /// Attaches the finished history to the newest snapshot, which is read by index, so a snapshot
    /// must have been pushed before the fall began.
    /// </summary>
    private void fallDownComplete() {
        if (actMoveHistory != null) {
            actMoveHistory.setEndMoveTime(Time.time);
            PrevPosition prev = prevPositions[prevPositions.Count - 1];
            if (prev != null) {
                prev.AddMoveHistory(actMoveHistory);
            }
        }
    }
    
    
    /// <summary>
    /// steps lists the places visited one tick at a time and must not be empty. A step equal to the
    /// previous place is a pause of stepTweenTime: pauses before the first real move are added up
    /// and prepended, and later ones are appended. Walking steps stops at a pause that sits on the
    /// end place. Each real move adds a tween and a SubMove. From (2,3) with steps
    /// (2,3),(3,3),(3,3),(4,2), this gives a 0.15s lead pause, a drop, a 0.15s pause and a curved
    /// step.
    /// </summary>
    public void runRockFallTween(List<Place> steps) {
        rockFallRunning = true;
        float firstInterval = 0;
        int counter = 0;
        Place endPlace = steps[steps.Count - 1];
        Sequence seq = DOTween.Sequence();
        
        Place prevPlace = new Place(row, col);
        actMoveHistory = new MoveHistory(new Place(row, col), new Place(endPlace.Row, endPlace.Col));
        PrevPosition prev = prevPositions[prevPositions.Count - 1];
        
        for (int i = 0; i < steps.Count; i++) {
            Place actStep = steps[i];
            if (actStep.isTheSame(prevPlace)) {
                if (actStep.isTheSame(endPlace)) {
                    break;
                }
                if (counter == 0) {
                    firstInterval += stepTweenTime;
                } else {
                    seq.AppendInterval(stepTweenTime);
                }
            } else {
                Vector2 start = TutorialManager.Instance.getDotsPosFromBoard(prevPlace.Row,
                    prevPlace.Col);
                Vector2 end = TutorialManager.Instance.getDotsPosFromBoard(actStep.Row,
                    actStep.Col);

                seq.Append(createRockFallStepTween(start, end));
                counter++;
                
                actMoveHistory.addSubMove(new SubMove(prevPlace, actStep));
            }
            prevPlace = actStep;
        }
        if (firstInterval > 0) {
            seq.PrependInterval(firstInterval);
        }
        seq.OnStart(rockFallStart);
        seq.OnComplete(stopRockFallRunning);
    }
    
    private void rockFallStart() {
        if (actMoveHistory != null) {
            actMoveHistory.setStartMoveTime(Time.time);
        }
    }
    
    private void stopRockFallRunning() {
        rockFallRunning = false;
        if (actMoveHistory != null) {
            actMoveHistory.setEndMoveTime(Time.time);
            PrevPosition prev = prevPositions[prevPositions.Count - 1];
            if (prev != null) {
                prev.AddMoveHistory(actMoveHistory);
            }
        }
    }
    
    public bool getRockFallRunning() {
        return rockFallRunning;
    }
    
    /// <summary>
    /// When the horizontal distance is under 0.1, the step counts as vertical and only y is
    /// tweened. Otherwise a four-point CatmullRom path bends toward the side of the destination.
    /// </summary>
    private Tween createRockFallStepTween(Vector2 actV2, Vector2 destV2) {
        if (Mathf.Abs(destV2.x - actV2.x) < 0.1) {
            Tween miniMove = myTransform.DOMoveY(destV2.y, stepTweenTime).SetEase(Ease.Linear);
            return miniMove;
        }
        
        Vector3[] vecs = new Vector3[4];
        
        if (destV2.x < actV2.x) {
            vecs[0] = new Vector3(actV2.x, actV2.y, 0);
            vecs[1] = new Vector3((actV2.x - 0.37f), (actV2.y - 0.07f), 0);
            vecs[2] = new Vector3((actV2.x - 0.74f), (actV2.y - 0.29f), 0);
            vecs[3] = new Vector3(destV2.x, destV2.y, 0);
        } else {
            vecs[0] = new Vector3(actV2.x, actV2.y, 0);
            vecs[1] = new Vector3((actV2.x + 0.37f), (actV2.y - 0.07f), 0);
            vecs[2] = new Vector3((actV2.x + 0.74f), (actV2.y - 0.29f), 0);
            vecs[3] = new Vector3(destV2.x, destV2.y, 0);
        }
        
        Tween moveTween = myTransform.DOLocalPath(vecs,
                stepTweenTime, PathType.CatmullRom, PathMode.Ignore, 10)
            .SetEase(Ease.Linear);
        
        return moveTween;
    }
    
    /// <summary>
    /// One diagonal step to the next row and the neighbouring column, then an optional straight
    /// drop, at 0.2s per row. From (2,4), falling Left with endRow 5: the target is (3,3), the
    /// history ends at (5,3) with two sub-moves, and the animation is a 0.2s curve then a 0.4s
    /// drop. It uses the fallDown callbacks, so rockFallRunning is not set.
    /// </summary>
    public void runRockFallTween(FallDirection dir, int endRow) {
        int actRow = row + 1;
        int actCol = dir == FallDirection.Left ? col - 1 : col + 1;

        if (TutorialManager.Instance == null) {
            return;
        }
        actMoveHistory = new MoveHistory(new Place(row, col), new Place(endRow > actRow ? endRow : actRow, actCol));
        actMoveHistory.addSubMove(new SubMove(new Place(row, col), new Place(actRow, actCol)));
        if (endRow > actRow) {
            actMoveHistory.addSubMove(new SubMove(new Place(actRow, actCol), new Place(endRow, actCol)));
        }
        
        Vector2 start = TutorialManager.Instance.getDotsPosFromBoard(row, col);
        Vector2 end = TutorialManager.Instance.getDotsPosFromBoard(actRow, actCol);

        Sequence seq = DOTween.Sequence();
        Vector3[] vecs = new Vector3[4];
        float stepTime = 0.2f;
        
        if (dir == FallDirection.Left) {
            vecs[0] = new Vector3(start.x, start.y, 0);
            vecs[1] = new Vector3((start.x - 0.37f), (start.y - 0.07f), 0);
            vecs[2] = new Vector3((start.x - 0.74f), (start.y - 0.29f), 0);
            vecs[3] = new Vector3(end.x, end.y, 0);
            Tween moveTween = myTransform.DOLocalPath(vecs,
                    stepTime, PathType.CatmullRom, PathMode.Ignore, 10)
                .SetEase(Ease.Linear);
            seq.Append(moveTween);
            if (endRow > actRow) {
                Vector2 lastEndPos = TutorialManager.Instance.getDotsPosFromBoard(endRow, actCol);
                Tween down = myTransform.DOMoveY(lastEndPos.y, stepTime * (endRow - actRow)).SetEase(Ease.Linear);
                seq.Append(down);
            }
        } else {
            vecs[0] = new Vector3(start.x, start.y, 0);
            vecs[1] = new Vector3((start.x + 0.37f), (start.y - 0.07f), 0);
            vecs[2] = new Vector3((start.x + 0.74f), (start.y - 0.29f), 0);
            vecs[3] = new Vector3(end.x, end.y, 0);
            Tween moveTween = myTransform.DOLocalPath(vecs,
                    stepTime, PathType.CatmullRom, PathMode.Ignore, 10)
                .SetEase(Ease.Linear);
            seq.Append(moveTween);
            if (endRow > actRow) {
                Vector2 lastEndPos = TutorialManager.Instance.getDotsPosFromBoard(endRow, actCol);
                Tween down = myTransform.DOMoveY(lastEndPos.y, stepTime * (endRow - actRow)).SetEase(Ease.Linear);
                seq.Append(down);
            }
        }
        
        seq.OnStart(fallDownStart).OnComplete(fallDownComplete);
    }
    
    /// <summary>
    /// Builds the whole fall as one path of 4 or 5 points, with no sub-moves recorded and a history
    /// that ends at the diagonal cell, not at endRow. Its time is 0.3s plus baseTime per extra row:
    /// endRow 5 after a step to row 3 gives 0.6s.
    /// </summary>
    public void runRockFallTweenOld(FallDirection dir, int endRow) {
        int actRow = row + 1;
        int actCol = dir == FallDirection.Left ? col - 1 : col + 1;

        if (TutorialManager.Instance != null) {
            actMoveHistory = new MoveHistory(new Place(row, col), new Place(actRow, actCol));
            
            Vector2 start = TutorialManager.Instance.getDotsPosFromBoard(row, col);
            Vector2 end = TutorialManager.Instance.getDotsPosFromBoard(actRow, actCol);

            Vector3[] vecs;
            if (endRow > actRow) {
                vecs = new Vector3[5];
            } else {
                vecs = new Vector3[4];
            }
            
            if (dir == FallDirection.Left) {
                vecs[0] = new Vector3(start.x, start.y, 0);
                vecs[1] = new Vector3((start.x - 0.37f), (start.y - 0.07f), 0);
                vecs[2] = new Vector3((start.x - 0.74f), (start.y - 0.29f), 0);
                vecs[3] = new Vector3(end.x, end.y, 0);
                if (endRow > actRow) {
                    Vector2 lastEndPos = TutorialManager.Instance.getDotsPosFromBoard(endRow, actCol);
                    vecs[4] = new Vector3(end.x, lastEndPos.y, 0);
                }
            } else {
                vecs[0] = new Vector3(start.x, start.y, 0);
                vecs[1] = new Vector3((start.x + 0.37f), (start.y - 0.07f), 0);
                vecs[2] = new Vector3((start.x + 0.74f), (start.y - 0.29f), 0);
                vecs[3] = new Vector3(end.x, end.y, 0);
                if (endRow > actRow) {
                    Vector2 lastEndPos = TutorialManager.Instance.getDotsPosFromBoard(endRow, actCol);
                    vecs[4] = new Vector3(end.x, lastEndPos.y, 0);
                }
            }
            
            float actMoveTime = 0.3f + baseTime * (endRow - actRow);
            
            Tween moveTween = myTransform.DOLocalPath(vecs,
                    actMoveTime, PathType.CatmullRom, PathMode.Ignore, 10)
                .SetLoops(1).SetEase(Ease.Linear).OnStart(fallDownStart).OnComplete(fallDownComplete);
        }
    }
    
    /// <summary>
    /// Grid coordinates are also changed by setDot and by undo completion; the fall tweens move
    /// only the transform.
    /// </summary>
    public void setCoords(int row, int col)
    {
        this.row = row;
        this.col = col;
    }

    public int getColor()
    {
        return color;
    }

    public int getRow()
    {
        return row;
    }

    public int getCol()
    {
        return col;
    }

    /// <summary>
    /// Tints only the renderer and keeps color32, which getDotColor still returns.
    /// </summary>
    public void setOtherColor(Color32 otherColor) {
        if (renderer != null) {
            renderer.color = otherColor;
        }        
    }
    
    private void setSelectedColor() {
        if (renderer != null) {
            renderer.color = color32;
        }
    }
    
    public Color32 getDotColor() {
        return color32;
    }
   
    /// <summary>
    /// Resets both layers to sharp and opaque, then over 1s tweens alpha to 0.4 and blur to 10, and
    /// fades the dalto sprite to match. It needs both blur components and daltoRenderer to be set.
    /// </summary>
    public void showBlurEffect() {
        blurDot.Blur = 0;
        blurDot._Alpha = 1;
        DOTween.To(() => blurDot._Alpha,(x)=> blurDot._Alpha = x,0.4f,1f);
        DOTween.To(() => blurDot.Blur,(x)=> blurDot.Blur = x,10f,1f);

        blurShadow.Blur = 0;
        blurShadow._Alpha = 1;
        DOTween.To(() => blurShadow._Alpha,(x)=> blurShadow._Alpha = x,0.4f,1f);
        DOTween.To(() => blurShadow.Blur,(x)=> blurShadow.Blur = x,10f,1f);
        daltoRenderer.DOFade(0.4f, 1f);

    }

    /// <summary>
    /// Tweens back to full alpha and zero blur over 1s, starting from whatever values are current.
    /// </summary>
    public void hideBlurEffect() {
        DOTween.To(() => blurDot._Alpha,(x)=> blurDot._Alpha = x,1,1f);
        DOTween.To(() => blurDot.Blur,(x)=> blurDot.Blur = x,0,1f);
        DOTween.To(() => blurShadow._Alpha,(x)=> blurShadow._Alpha = x,1,1f);
        DOTween.To(() => blurShadow.Blur,(x)=> blurShadow.Blur = x,0,1f);
        daltoRenderer.DOFade(1f, 1f);
    }
    
    /// <summary>
    /// Touch-start handler. It forwards this dot only when the picked object is this dot's own
    /// GameObject, so touches on other objects are ignored.
    /// </summary>
    public void On_TouchStart(Gesture gesture) {
        GameObject pickedObject = gesture.GetCurrentPickedObject();
        if (pickedObject != null) {
            if (pickedObject == base.gameObject) {
                if (TutorialManager.Instance != null) {
                    TutorialManager.Instance.addDotToMove(pickedObject.GetComponent<DotTut>());
                }
            }
        }
    }
    
    public void showPrevPositions() {
        for (int i = 0; i < prevPositions.Count; i++) {
            PrevPosition prev = prevPositions[i];
            if (prev.getMoveHistory().Count > 0) {
            }
        }
    }

    /// <summary>
    /// For example "[2,3] color = 1".
    /// </summary>
    public override string ToString() {
        return "[" + row + "," + col + "] color = " + color;
    }
}
