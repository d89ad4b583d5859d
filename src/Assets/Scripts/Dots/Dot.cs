/*
 * Animates one board piece: it scales in and out, falls straight or diagonally between cells,
 * fades a blur, and replays its recorded moves backwards to undo them. Before a move the caller
 * pushes a PrevPosition snapshot with addActualPositionToPrevList. Each fall then builds a
 * MoveHistory in actMoveHistory, stamps its start and end with Time.time from the tween callbacks,
 * and attaches it to that newest snapshot. makeUndo and makeUndoPrevious read the newest snapshot
 * and play its histories last-first. When they finish they restore row and col and set
 * UndoAnimated to true, which callers can poll. Cell coordinates become positions through
 * PlayManagerPhysics.Instance.getDotsPosFromBoard.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;


/// <summary>
/// Expects a SpriteRenderer on the same GameObject. The blur methods also need the two _2dxFX_Blur
/// components that Awake looks up among the object and its children.
/// </summary>
public class Dot : MonoBehaviour
{
    private SpriteRenderer renderer;
    /// <summary>
    /// The SpriteRenderer on a child named "Dalto". It stays null when no such object exists, and
    /// every use checks for that first.
    /// </summary>
    private SpriteRenderer daltoRenderer;

    /// <summary>
    /// Dot Blur Objects
    /// </summary>
    private _2dxFX_Blur blurDot;
    /// <summary>
    /// Assigned in Awake only when exactly two blur components are found: the first in
    /// GetComponentsInChildren order goes to blurDot, the second to blurShadow.
    /// </summary>
    private _2dxFX_Blur blurShadow;

    /// <summary>
    /// The board cell the dot counts as occupying. setDot and setCoords set it, and
    /// undoSequenceComplete restores it. The fall methods read it as their start cell but never
    /// move it to the destination.
    /// </summary>
    private int row;
    private int col;

    /// <summary>
    /// Integer colour id used by getColor and ToString. It is kept apart from color32, which is the
    /// tint actually shown.
    /// </summary>
    private int color;

    //new color store
    private Color32 color32;

    private Transform myTransform;

    /// <summary>
    /// Seconds per row for a straight fall: dropping 3 holes takes 3 × 0.15 = 0.45 s.
    /// </summary>
    const float baseTime = 0.15f;


    /// <summary>
    /// The move being animated now. A fall creates it, and its completion callback appends it to
    /// the newest PrevPosition. The field holds one move at a time.
    /// </summary>
    private MoveHistory actMoveHistory;

    /// <summary>
    /// False while an undo sequence is playing. True once it completes, or at once when there was
    /// nothing to replay.
    /// </summary>
    public bool UndoAnimated
    {
        get;
        set;
    }

    /// <summary>
    /// Uniform x/y scales. appearScale is the shrunken size used at the end of hideDot and as the
    /// start of showDotTweens.
    /// </summary>
    private const float appearScale = 0.03f;
    private const float normalScale = 0.17f;
    private const float largerScale = 0.19f;

    /// <summary>
    /// True from the call to the list-based runRockFallTween until its sequence completes; read
    /// through getRockFallRunning.
    /// </summary>
    private bool rockFallRunning;
    /// <summary>
    /// Stack of snapshots, one per move; the last entry belongs to the current move and collects
    /// its MoveHistory entries.
    /// </summary>
    private List<PrevPosition> prevPositions = new List<PrevPosition>();

    /// <summary>
    /// Whether the dot is in play. Each snapshot stores it, so undo can tell whether a hidden dot
    /// should reappear.
    /// </summary>
    private bool isAvail = true;

    /// <summary>
    /// Seconds per step, and per waiting step, in the list-driven rock fall.
    /// </summary>
    private float stepTweenTime = 0.15f;

    /// <summary>
    /// Caches the renderer and transform. The "Dalto" renderer is looked up here only when
    /// LevelManager.Instance.daltoOn() is true; otherwise setDaltoSprite and disableDaltoSprite
    /// look it up when first used.
    /// </summary>
    void Awake()
    {
        renderer = this.gameObject.GetComponent<SpriteRenderer>();
        myTransform = this.gameObject.transform;
        if (LevelManager.Instance.daltoOn())
        {
            this.setDaltoRenderer();
        }

        var blurs = this.gameObject.GetComponentsInChildren<_2dxFX_Blur>();
        if (blurs.Length == 2)
        {
			blurDot = blurs [0];
			blurShadow = blurs [1];
        }

        UndoAnimated = false;
    }

    public Transform getMyTransform()
    {
        return myTransform;
    }

    private void setDaltoRenderer()
    {
        // GetComponentsInChildren includes this object itself. The first match named "Dalto" wins,
        // and if none matches the field keeps its previous value.
        SpriteRenderer [] srs = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sr in srs)
        {
            if (sr.gameObject.name.Equals("Dalto"))
            {
                daltoRenderer = sr;
                break;
            }
        }
    }


    /// <summary>
    /// Stores the logical cell and both colour forms, raises the sorting order to 5 and applies
    /// color32 to the renderer.
    /// </summary>
    public void setDot(int row, int col, int color, Color32 color32)
    {
        this.row   = row;
        this.col   = col;
        this.color = color;
        this.color32 = color32;

        if (renderer != null)
        {
            renderer.sortingOrder = 5;
        }

        this.setSelectedColor();
    }


    /// <summary>
    /// The lazy lookup lets this work even when Awake skipped it. The call does nothing when no
    /// "Dalto" child exists.
    /// </summary>
    public void setDaltoSprite(Sprite spriteToSet)
    {
        if (daltoRenderer == null)
            this.setDaltoRenderer();

        if (daltoRenderer != null)
            daltoRenderer.sprite = spriteToSet;
    }

    public void disableDaltoSprite()
    {
        if (daltoRenderer == null)
            this.setDaltoRenderer();

        if (daltoRenderer != null)
            daltoRenderer.sprite = null;
    }
  
    /// <summary>
    /// Call this before a move is animated. fallDownComplete and stopRockFallRunning index the last
    /// entry and attach their MoveHistory to it.
    /// </summary>
    public void addActualPositionToPrevList()
    {
        prevPositions.Add(new PrevPosition(this.row, this.col,this.isAvail));
    }

    /// <summary>
    /// Pops the newest snapshot. On an empty list RemoveAt(-1) throws ArgumentOutOfRangeException.
    /// </summary>
    public void removeLastPrevPositionFromList()
    {
        prevPositions.RemoveAt(prevPositions.Count - 1);
    }

    /// <summary>
    /// Returns null instead of throwing when no move has been recorded.
    /// </summary>
    public PrevPosition getLastPrevPosition()
    {
        if (prevPositions.Count == 0)
        {
            return null;
        }
        return prevPositions[prevPositions.Count - 1];
    }


    public bool IsAvail()
    {
        return isAvail;
    }

    public void setAvail(bool avail)
    {
        isAvail = avail;
    }

    /// <summary>
    /// isAvail turns false at once, so the dot counts as gone during the 0.2 s shrink. The
    /// GameObject is deactivated only when the tween completes.
    /// </summary>
    public void hideDot()
    {
        isAvail = false;
        myTransform.DOScale(new Vector3(appearScale, appearScale, 1.0f), 0.2f).SetLoops(1).SetEase(Ease.Linear).OnComplete(setDotInActive);
    }

    /// <summary>
    /// Snapping to the tiny scale before activating keeps the dot from flashing at full size. It
    /// then grows to normalScale over 0.8 s, and OutBack overshoots slightly before settling.
    /// </summary>
    public void showDotTweens()
    {
        isAvail = true;
        setAppearScale();
        this.gameObject.SetActive(true);
        myTransform.DOScale(new Vector3(normalScale,normalScale,1.0f), 0.8f).SetLoops(1).SetEase(Ease.OutBack);
     }

    private void setDotInActive()
    {
        this.gameObject.SetActive(false);
    }

    private void setDotActive()
    {
        this.gameObject.SetActive(true);
    }

    public void setAppearScale()
    {
        myTransform.localScale = new Vector3(appearScale, appearScale, 1.0f);
    }

    public void setNormalScale()
    {
        myTransform.localScale = new Vector3(normalScale, normalScale, 1.0f);
    }

    public void setLargerScale()
    {
        myTransform.localScale =  new Vector3(largerScale, largerScale, 1.0f);
    }

    /// <summary>
    /// Changes no scale, so the dot reappears at whatever scale it last had.
    /// </summary>
    public void showDot()
    {
        isAvail = true;
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Reappears only a dot that is hidden now, whose newest snapshot recorded no movement and
    /// marks it available before the move. That is a dot removed during the move without falling.
    /// Returns true when it started the grow animation.
    /// </summary>
    public bool showDotFromLastMove()
    {
        if (!isAvail)
        {
            PrevPosition lastPrevPosition = this.getLastPrevPosition();
            if (lastPrevPosition != null)
            {
                if (lastPrevPosition.getMoveHistoryCount() == 0)
                {
                    if (lastPrevPosition.Avail)
                    {
                        showDotTweens();
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Builds one sequence that plays the histories newest-first, and each diagonal history's
    /// submoves newest-first, returning the dot to each start cell. The sequence is delayed by
    /// moveEndTime minus the newest history's end time. Example: moveEndTime 10.0 and a last end of
    /// 9.6 give a 0.4 s wait. A difference that is not positive adds no wait.
    /// </summary>
    public void makeUndo(float moveEndTime)
    {
        this.UndoAnimated = false;
        PrevPosition lastPrevPosition = this.getLastPrevPosition();
        // With nothing to replay, undo reports done at once and row and col stay unchanged.
        if (lastPrevPosition == null || lastPrevPosition.getMoveHistoryCount() == 0)
        {
            this.UndoAnimated = true;
            return;
        }
       
        Sequence forUndo = DOTween.Sequence();
        float prependTime = 0.1f;

        List<MoveHistory> moveHistories = lastPrevPosition.getMoveHistory();
       
        for (int i = moveHistories.Count - 1; i >= 0; i-- )
        {
            MoveHistory actMoveHist = moveHistories[i];

            int colDiff = actMoveHist.getColumnDiff();
            int rowDiff = actMoveHist.getRowDiff();
            // The replay takes the same time the recorded move took, measured between the
            // Time.time stamps set in the start and complete callbacks.
            float moveTime = actMoveHist.getEndMoveTime() - actMoveHist.getStartMoveTime();

            if (i == moveHistories.Count - 1)
            {
                prependTime = moveEndTime - actMoveHist.getEndMoveTime();
            }

            Place startPlace = new Place(actMoveHist.getStartPlace().Row, actMoveHist.getStartPlace().Col);
            Vector2 actPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(startPlace.Row, startPlace.Col);
        
            if (colDiff == 0)
            {
                Tween moveYTween = this.myTransform.DOMoveY(actPos.y, moveTime).SetEase(Ease.Linear);
                forUndo.Append(moveYTween);
            }
            else
            {
                List<SubMove> subMoves = actMoveHist.getSubMoves();
                // The history's duration is split evenly: 0.6 s over 3 submoves gives 0.2 s each.
                float subMoveMoveTime = moveTime / subMoves.Count;
                for (int j = subMoves.Count - 1; j >= 0; j--)
                {
                    SubMove subMove = subMoves[j];
                    int subMoveRowDiff = subMove.getRowDiff();
                    int subMoveColDiff = subMove.getColumnDiff();
                    Vector2 subMoveActPos =
                               PlayManagerPhysics.Instance.getDotsPosFromBoard(subMove.getStartPlace().Row,
                                                                                subMove.getStartPlace().Col);
                    if (subMoveColDiff == 0)
                    {
                        Tween moveYTween = this.myTransform.DOMoveY(subMoveActPos.y, subMoveMoveTime).SetEase(Ease.Linear);
                        forUndo.Append(moveYTween);
                    }
                    else
                    {
                        Vector2 destPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(subMove.getEndPlace().Row,
                                                                                        subMove.getEndPlace().Col);

                        // The path reverses the forward diagonal curve made by
                        // createRockFallStepTween, with its offsets scaled by the submove's column
                        // difference. For colDiff +1 the points are start.x − 0.74 at y − 0.29,
                        // then start.x − 0.37 at y − 0.07, then the start cell. The signs flip for
                        // −1.
                        Vector3[] path = new Vector3[4];
                        path[0] = new Vector3(destPos.x, destPos.y, 0);
                        path[1] = new Vector3(subMoveActPos.x - (subMoveColDiff * 0.74f), subMoveActPos.y - 0.29f, 0);
                        path[2] = new Vector3(subMoveActPos.x - (subMoveColDiff * 0.37f), subMoveActPos.y - 0.07f, 0);
                        path[3] = new Vector3(subMoveActPos.x, subMoveActPos.y, 0);

                        Tween tweenPos = myTransform.DOLocalPath(path, subMoveMoveTime, PathType.CatmullRom).SetLoops(1).SetEase(Ease.Linear);
                        forUndo.Append(tweenPos);
                    }//else                    
                }//for
            }//else
        }//for
        // PrependInterval puts the wait before every appended tween.
        if (prependTime > 0)
        {
            forUndo.PrependInterval(prependTime);
        }
        // The logical cell is restored only when the whole sequence has finished.
        forUndo.OnComplete(undoSequenceComplete);
    }

    /// <summary>
    /// Works like makeUndo but at the history level, without submoves. Vertical histories take
    /// twice their recorded time. Diagonal ones follow one path from the end cell back to the start
    /// cell. The side of the curve comes from the column difference: −1 puts the curve points on
    /// the +x side, any other value on the −x side.
    /// </summary>
    public void makeUndoPrevious(float moveEndTime)
    {
        this.UndoAnimated = false;
        PrevPosition lastPrevPosition = this.getLastPrevPosition();

        if (lastPrevPosition == null || lastPrevPosition.getMoveHistoryCount() == 0)
        {
            this.UndoAnimated = true;
            return;
        }

        Sequence forUndo = DOTween.Sequence();
        float prependTime = 0.1f;

        List<MoveHistory> moveHistories = lastPrevPosition.getMoveHistory();

        for (int i = moveHistories.Count - 1; i >= 0; i--)
        {
            MoveHistory actMoveHist = moveHistories[i];

            int colDiff = actMoveHist.getColumnDiff();
            int rowDiff = actMoveHist.getRowDiff();
            float moveTime = actMoveHist.getEndMoveTime() - actMoveHist.getStartMoveTime();

            if (i == moveHistories.Count - 1)
            {
                prependTime = moveEndTime - actMoveHist.getEndMoveTime();
            }

            Place endPlace = new Place(actMoveHist.getEndPlace().Row, actMoveHist.getEndPlace().Col);
            Place startPlace = new Place(actMoveHist.getStartPlace().Row, actMoveHist.getStartPlace().Col);
        
            Vector2 actEndPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(actMoveHist.getEndPlace().Row, actMoveHist.getEndPlace().Col);
            Vector2 actStartPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(actMoveHist.getStartPlace().Row, actMoveHist.getStartPlace().Col);

            if (colDiff == 0)
            {
                Tween moveYTween = this.myTransform.DOMoveY(actStartPos.y, 2.0f * moveTime).SetEase(Ease.Linear);
                forUndo.Append(moveYTween);
            }
            else
            {
                Vector3[] path;
                
                // Adds a waypoint one row below the start, in the end column, when getRowDiff
                // exceeds 1. Example: from (2,3) to (5,4) the helper cell is (3,4).
                if (rowDiff > 1)
                {
                    path = new Vector3[5];
                }
                else
                {
                    path = new Vector3[4];
                }

                path[0] = new Vector3(actEndPos.x, actEndPos.y, 0);
                int helperIndex = 1;

                if (rowDiff > 1)
                {
                    Vector2 helper = PlayManagerPhysics.Instance.getDotsPosFromBoard(actMoveHist.getStartPlace().Row+1, actMoveHist.getEndPlace().Col);
                    path[1] = new Vector3(helper.x, helper.y, 0);
                    helperIndex = 2;
                }

                if (colDiff == -1)
                {
                    path[helperIndex] = new Vector3(actStartPos.x + 0.74f, actStartPos.y - 0.29f, 0);
                    path[helperIndex + 1] = new Vector3(actStartPos.x + 0.37f, actStartPos.y - 0.07f, 0);
                }
                else
                {
                    path[helperIndex] = new Vector3(actStartPos.x - 0.74f, actStartPos.y - 0.29f, 0);
                    path[helperIndex + 1] = new Vector3(actStartPos.x - 0.37f, actStartPos.y - 0.07f, 0);
                }
                path[helperIndex + 2] = new Vector3(actStartPos.x, actStartPos.y, 0);
               
                Tween tweenPos = myTransform.DOLocalPath(path, moveTime, PathType.CatmullRom).SetLoops(1).
                                SetEase(Ease.Linear);
                forUndo.Append(tweenPos);
            }//else
        }//for
        // The delay is prepended as computed, with no check for a positive value.
        forUndo.PrependInterval(prependTime);

        forUndo.OnComplete(undoSequenceComplete);
        
    }

    /// <summary>
    /// Restores row and col from the newest snapshot but neither pops it nor restores isAvail;
    /// popping is left to removeLastPrevPositionFromList.
    /// </summary>
    private void undoSequenceComplete()
    {
        PrevPosition lastPrevPosition = this.getLastPrevPosition();
        if (lastPrevPosition != null)
        {
            row = lastPrevPosition.Row;
            col = lastPrevPosition.Col;
        }
    
        this.UndoAnimated = true;
    }

    /// <summary>
    /// A straight drop of holes rows in the same column, recorded as one history with one submove.
    /// The duration is holes × baseTime. The method does nothing when PlayManagerPhysics.Instance
    /// is null, and it leaves row and col to setCoords.
    /// </summary>
    public void fallDown(int holes)
    {
        if (PlayManagerPhysics.Instance != null)
        {
            //create movehisttory for fall
            actMoveHistory = new MoveHistory(new Place(row, col),
                                             new Place(row + holes, col));
            actMoveHistory.addSubMove(new SubMove(new Place(this.row, this.col), new Place(row+holes, col)));


            Vector2 actPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(row, col);
            Vector2 destPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(row + holes, col);

            // Two waypoints, from the current cell to the destination cell.
            Vector3[] path = new Vector3[2];
            path[0] = new Vector3(actPos.x, actPos.y, 0);
            path[1] = new Vector3(destPos.x, destPos.y, 0);

            Tween tweenPos = myTransform.DOLocalPath(path, holes * baseTime, PathType.CatmullRom).SetLoops(1).SetEase(Ease.Linear)
                                                .OnStart(fallDownStart)
                                                .OnComplete(fallDownComplete);
        }//if
    }

    private void fallDownStart()
    {
        if (actMoveHistory != null)
        {
            // Stamped when the tween actually starts playing, not when it was created, so the
            // recorded duration matches what was shown.
            actMoveHistory.setStartMoveTime(Time.time);
        }
    }

    private void fallDownComplete()
    {
        if (actMoveHistory != null)
        {
            actMoveHistory.setEndMoveTime(Time.time);
            // Needs at least one snapshot; on an empty list the index −1 throws.
            PrevPosition prevPosition = prevPositions[prevPositions.Count - 1];
            if (prevPosition != null)
            {
                prevPosition.AddMoveHistory(actMoveHistory);
            }
        }
    }

    /// <summary>
    /// steps lists the dot's cell at each tick, and a repeat of the previous cell means waiting one
    /// stepTweenTime. Waits before the first movement add up into a prepended delay; later waits
    /// become intervals. The loop stops at a repeat of the final cell. Example from (2,3):
    /// (2,3),(2,3),(3,3),(3,3),(4,4),(4,4) gives a 0.3 s delay, a drop, 0.15 s wait, a diagonal,
    /// then break. An empty list throws.
    /// </summary>
    public void runRockFallTween(List<Place> steps)
    {
        rockFallRunning = true;
        float waitTime = 0.0f;
        int subMoveCount = 0;
        Place endPlace = steps[steps.Count - 1];
        Sequence sequenceRockFall = DOTween.Sequence();
        Place stepBefore = new Place(row,col);

        actMoveHistory = new MoveHistory(new Place(row,col), new Place(endPlace.Row,endPlace.Col));
        PrevPosition prevPosition = prevPositions[prevPositions.Count - 1];

        for (int i = 0; i < steps.Count; i++)
        {
            Place step = steps[i];
            if (step.isTheSame(stepBefore))
            {
                if (step.isTheSame(endPlace))
                {
                    break;
                }
                else
                {
                    if (subMoveCount == 0)
                    {
                        waitTime += stepTweenTime;
                    }
                    else
                    {
                        sequenceRockFall.AppendInterval(stepTweenTime);
                    }
                }
            }
            else
            {
                Vector2 actV2 = PlayManagerPhysics.Instance.getDotsPosFromBoard(stepBefore.Row, stepBefore.Col);
                Vector2 destV2 = PlayManagerPhysics.Instance.getDotsPosFromBoard(step.Row, step.Col);
                sequenceRockFall.Append(createRockFallStepTween(actV2,destV2));
                subMoveCount++;
                actMoveHistory.addSubMove(new SubMove(stepBefore, step));
            }//else
            stepBefore = step;
        }//for
        if (waitTime > 0.0f)
        {
            sequenceRockFall.PrependInterval(waitTime);
        }
        // The start and end times of the history come from the sequence's own callbacks.
        sequenceRockFall.OnStart(rockFallStart).OnComplete(stopRockFallRunning);
    }

    private void rockFallStart()
    {
        if (actMoveHistory != null)
        {
            actMoveHistory.setStartMoveTime(Time.time);
        }
    }

    /// <summary>
    /// Clears the running flag first, then stamps the end time and attaches the history to the
    /// newest snapshot, which must exist.
    /// </summary>
    private void stopRockFallRunning()
    {
        rockFallRunning = false;
        if (actMoveHistory != null)
        {
            actMoveHistory.setEndMoveTime(Time.time);
            PrevPosition prevPosition = prevPositions[prevPositions.Count - 1];
            if (prevPosition != null)
            {
                prevPosition.AddMoveHistory(actMoveHistory);
            }
        }
    }

    public bool getRockFallRunning()
    {
        return rockFallRunning;
    }

    /// <summary>
    /// A horizontal gap under 0.1 world units counts as a vertical step and tweens Y only.
    /// Otherwise a 4-point curve moves 0.37, then 0.74, sideways while dipping 0.07, then 0.29, and
    /// ends on the destination.
    /// </summary>
    private Tween createRockFallStepTween(Vector2 actV2, Vector2 destV2)
    {
        if (Mathf.Abs(destV2.x - actV2.x) < 0.1)
        {
            Tween moveYTween = this.myTransform.DOMoveY(destV2.y, stepTweenTime).SetEase(Ease.Linear);
            return moveYTween;
        }

        Vector3[] path = new Vector3[4];

        if (destV2.x < actV2.x)
        {
            path[0] = new Vector3(actV2.x, actV2.y, 0);
            path[1] = new Vector3(actV2.x - 0.37f, actV2.y - 0.07f, 0);
            path[2] = new Vector3(actV2.x - 0.74f, actV2.y - 0.29f, 0);
            path[3] = new Vector3(destV2.x, destV2.y, 0);
        }
        else
        {
            path[0] = new Vector3(actV2.x, actV2.y, 0);
            path[1] = new Vector3(actV2.x + 0.37f, actV2.y - 0.07f, 0);
            path[2] = new Vector3(actV2.x + 0.74f, actV2.y - 0.29f, 0);
            path[3] = new Vector3(destV2.x, destV2.y, 0);
        }

        Tween tweenPos = myTransform.DOLocalPath(path, stepTweenTime, PathType.CatmullRom).SetLoops(1).SetEase(Ease.Linear);
        return tweenPos;

    }
	
    /// <summary>
    /// RunRockFallTween, a lényeg, hogy ez nem olyan zene mint a fall down....
    /// </summary>
    /// <param name="dir"></param>
    /// <param name="endRow"></param>
    public void runRockFallTween(FallDirection dir, int endRow)
    {
        // Moves one diagonal step down to row+1 in the neighbouring column, then drops straight to
        // endRow if that is lower. Example from (2,3) going Left with endRow 5: a 0.2 s curve to
        // (3,2), then 0.2 × 2 = 0.4 s down to (5,2). The history ends at (5,2) with two submoves.
        // When endRow ≤ row+1 only the diagonal runs.
        int actRow = row + 1;
        int actCol = (dir == FallDirection.Left) ? col - 1 : col + 1;

        if (PlayManagerPhysics.Instance == null)
        {
            return;
        }

        //create movehisttory for fall
        actMoveHistory = new MoveHistory(new Place(row, col),
                                         new Place(endRow > actRow ? endRow : actRow, actCol));
        actMoveHistory.addSubMove(new SubMove(new Place(row, col), new Place(actRow, actCol)));
        if (endRow > actRow)
        {
            actMoveHistory.addSubMove(new SubMove(new Place(actRow, actCol), new Place(endRow, actCol)));
        }

        Vector2 actPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(row, col);
        Vector2 destPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(actRow, actCol);

        Sequence sequence = DOTween.Sequence();

        Vector3[] path = new Vector3[4];

        float tweenTime = 0.2f;


        if (dir == FallDirection.Left)
        {
            path[0] = new Vector3(actPos.x, actPos.y, 0);
            path[1] = new Vector3(actPos.x - 0.37f, actPos.y - 0.07f, 0);
            path[2] = new Vector3(actPos.x - 0.74f, actPos.y - 0.29f, 0);
            path[3] = new Vector3(destPos.x, destPos.y, 0);

            Tween tweenPos = myTransform.DOLocalPath(path, tweenTime, PathType.CatmullRom).SetLoops(1).SetEase(Ease.Linear);
            sequence.Append(tweenPos);

            if (endRow > actRow)
            {
                Vector2 endPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(endRow, actCol);
                Tween tweenFall = myTransform.DOMoveY(endPos.y, tweenTime * (endRow - actRow)).SetEase(Ease.Linear);
                sequence.Append(tweenFall);
            }//if
        }//if
        else
        {
            path[0] = new Vector3(actPos.x, actPos.y, 0);
            path[1] = new Vector3(actPos.x + 0.37f, actPos.y - 0.07f, 0);
            path[2] = new Vector3(actPos.x + 0.74f, actPos.y - 0.29f, 0);
            path[3] = new Vector3(destPos.x, destPos.y, 0);

            Tween tweenPos = myTransform.DOLocalPath(path, tweenTime, PathType.CatmullRom).SetLoops(1).SetEase(Ease.Linear);
            sequence.Append(tweenPos);

            if (endRow > actRow)
            {
                Vector2 endPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(endRow, actCol);
                Tween tweenFall = myTransform.DOMoveY(endPos.y, tweenTime * (endRow - actRow)).SetEase(Ease.Linear);
                sequence.Append(tweenFall);
            }//if
        }//else
	   
        // Shares fallDown's callbacks, so timing and history bookkeeping are the same.
        sequence.OnStart(fallDownStart)
                .OnComplete(fallDownComplete);
    }//--------runRockFallTween-----------

    /// <summary>
    /// RunRockFallTween, a lényeg, hogy ez nem olyan zene mint a fall down....
    /// </summary>
    /// <param name="dir"></param>
    /// <param name="endRow"></param>
    public void runRockFallTweenOld(FallDirection dir, int endRow)
    {
        // Plays one path tween, with a fifth waypoint when endRow lies below row+1. The duration
        // is 0.3 + baseTime × (endRow − actRow): from row 2 to endRow 5 that is 0.3 + 0.15 × 2 =
        // 0.6 s. The history has no submoves and ends at (actRow, actCol) even after a further
        // drop.
        int actRow = row + 1;
        int actCol = (dir == FallDirection.Left) ? col - 1 : col+1;

        if (PlayManagerPhysics.Instance != null)
        {
            //create movehisttory for fall
            actMoveHistory = new MoveHistory(new Place(row, col),
                                             new Place(actRow, actCol));

            Vector2 actPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(row, col);
            Vector2 destPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(actRow, actCol);

            Vector3[] path;
            if (endRow > actRow)
            {
                path = new Vector3[5];
            }
            else
            {
                path = new Vector3[4];
            }
            if (dir == FallDirection.Left)
            {
                path[0] = new Vector3(actPos.x, actPos.y, 0);
                path[1] = new Vector3(actPos.x - 0.37f, actPos.y - 0.07f, 0);
                path[2] = new Vector3(actPos.x - 0.74f, actPos.y - 0.29f, 0);
                path[3] = new Vector3(destPos.x, destPos.y, 0);
                if (endRow > actRow)
                {
                    Vector2 endPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(endRow, actCol);
                    // The extra waypoint stays in the new column at endRow's height.
                    path[4] = new Vector3(destPos.x, endPos.y, 0);
                }
            }
            else
            {
                path[0] = new Vector3(actPos.x, actPos.y, 0);
                path[1] = new Vector3(actPos.x + 0.37f, actPos.y - 0.07f, 0);
                path[2] = new Vector3(actPos.x + 0.74f, actPos.y - 0.29f, 0);
                path[3] = new Vector3(destPos.x, destPos.y, 0);
                if (endRow > actRow)
                {
                    Vector2 endPos = PlayManagerPhysics.Instance.getDotsPosFromBoard(endRow, actCol);
                    path[4] = new Vector3(destPos.x, endPos.y, 0);
                }
            }
            float tweenTime = 0.3f + (baseTime * (endRow - actRow));
            Tween tweenPos = myTransform.DOLocalPath(path, tweenTime, PathType.CatmullRom).SetLoops(1).SetEase(Ease.Linear)
                                                .OnStart(fallDownStart)
                                                .OnComplete(fallDownComplete);
        }//if
    }//--------runRockFallTween-----------

    /// <summary>
    /// Changes only the logical cell; nothing moves on screen.
    /// </summary>
    public void setCoords(int row, int col)
    {
        this.row = row;
        this.col = col;
    }

    public int getColor()
    {
        return this.color;
    }

    public int getRow()
    {
        return this.row;
    }

    public int getCol()
    {
        return this.col;
    }

    /// <summary>
    /// Tints the renderer without touching color32, so getDotColor still returns the colour given
    /// to setDot.
    /// </summary>
    public void setOtherColor(Color32 otherColor)
    {
        if (renderer != null)
            renderer.color = otherColor;
    }

    private void setSelectedColor()
    {
        if (renderer != null)
            renderer.color = color32;
    }

    public Color32 getDotColor()
    {
        return color32;
    }

    /// <summary>
    /// Resets both blur layers to sharp and opaque, then over 1 s tweens alpha to 0.4 and blur to
    /// 10. The "Dalto" sprite fades to 0.4 when present. Needs blurDot and blurShadow set in Awake.
    /// </summary>
    public void showBlurEffect()
    {
        blurDot.Blur = 0;
        blurDot._Alpha = 1;
         DOTween.To(()=> blurDot._Alpha, x => blurDot._Alpha = x, 0.4f, 1);
         DOTween.To(()=> blurDot.Blur, x =>  blurDot.Blur = x , 10, 1);

        blurShadow.Blur = 0;
        blurShadow._Alpha = 1;
        
		DOTween.To(()=> blurShadow._Alpha, x => blurShadow._Alpha = x, 0.4f, 1);
        DOTween.To(()=> blurShadow.Blur, x =>  blurShadow.Blur = x , 10, 1);

        if(daltoRenderer)
        {
        		daltoRenderer.DOFade(0.4f, 1);
        }


    }

    /// <summary>
    /// Tweens back over 1 s to alpha 1 and blur 0 from whatever values are current, without
    /// resetting first.
    /// </summary>
    public void hideBlurEffect()
    {
		DOTween.To(()=> blurDot._Alpha, x => blurDot._Alpha = x, 1, 1);
		DOTween.To(()=> blurDot.Blur, x =>  blurDot.Blur = x , 0, 1);

		DOTween.To(()=> blurShadow._Alpha, x => blurShadow._Alpha = x, 1, 1);
        DOTween.To(()=> blurShadow.Blur, x =>  blurShadow.Blur = x , 0, 1);

        if(daltoRenderer)
        {
			daltoRenderer.DOFade(1, 1);
        }
    }

	/// <summary>
	/// Reacts only to the first finger (fingerIndex 0), and only when the picked object is this
	/// dot's own GameObject. The dot is then handed to the play manager's addDotToMove with true.
	/// </summary>
	public void On_TouchStart(HedgehogTeam.EasyTouch.Gesture gesture)
	{
		if (gesture.fingerIndex > 0)
			return;
		
		GameObject objectPicked = gesture.GetCurrentPickedObject();
		
		if (objectPicked != null && objectPicked == this.gameObject)
		{
            if (PlayManagerPhysics.Instance != null)
            {
                PlayManagerPhysics.Instance.addDotToMove(objectPicked.GetComponent<Dot>(), true);
            }
        }
    }

    public void showPrevPositions()
    {
        for (int i = 0; i < prevPositions.Count; i++)
        {
            PrevPosition pos = prevPositions[i];
            if (pos.getMoveHistory().Count > 0)
            {
            }
        }//for
    }

    /// <summary>
    /// Formats the cell and colour id, for example "[2,3] color = 1".
    /// </summary>
    public override string ToString()
    {
        return "[" + row + "," + col + "] color = " + this.color;
    }
}//-----------------------------
