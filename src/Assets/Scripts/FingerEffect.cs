/*
 * Animates a hint finger image on a canvas: it places the image, turns it to point one of four
 * ways, and loops a swipe motion with DOTween. fingerPosX and fingerPosY expose one axis each of
 * the RectTransform's normalized position, so a tween can drive a single coordinate through them.
 * setSwipeMove starts an endless tween tagged "fingerMove", and stopSwipeMove kills every tween
 * with that id. Each setSwipeMove call starts a new tween under the same id, so one stopSwipeMove
 * ends all of them.
 */
using UnityEngine;
using DG.Tweening;

public enum FingerMove {Up_Down, Down_Up, Left_To_Right, Right_To_Left}
public enum FingerDir {Up, Down, Left, Right}

public class FingerEffect : MonoBehaviour {
    [SerializeField]
    RectTransform myTransform; //własny transform obrazka pod palcem
    FingerMove fingerMove;
    FingerDir fingerDir;
    


    /// <summary>
    /// Y in the IgnoreAnchorsAndPivotNormalized system; the setter changes only Y, which is what
    /// the vertical tween writes each frame.
    /// </summary>
    public float fingerPosY {
        get {
            return myTransform.GetPosition(CoordinateSystem.IgnoreAnchorsAndPivotNormalized, false).y;
        }
        set {
            myTransform.SetPositionY(value, CoordinateSystem.IgnoreAnchorsAndPivotNormalized, false);
        }
    }

    public float fingerPosX {
        get {
            return myTransform.GetPosition(CoordinateSystem.IgnoreAnchorsAndPivotNormalized, false).x;
        }
        set {
            myTransform.SetPositionX(value, CoordinateSystem.IgnoreAnchorsAndPivotNormalized, false);
        }
    }

    
    void Awake() {
    }

    /// <summary>
    /// Uses AsChildOfCanvasNormalized, not the system fingerPosX/fingerPosY use, so a value written
    /// here may not read back unchanged through them.
    /// </summary>
    public void setPosition(Vector2 vecPos) {
        myTransform.SetPosition(vecPos, CoordinateSystem.AsChildOfCanvasNormalized, false);
    }
   

    public void setSwipeMove(FingerMove fingMove, float endMoveValue) {
        this.fingerMove = fingMove;

        // Up_Down and Down_Up share one branch; the direction comes only from endMoveValue
        // compared with the current position.
        if(this.fingerMove == FingerMove.Up_Down || fingerMove == FingerMove.Down_Up) {
            // Tweens Y from where it is now to endMoveValue over 0.7 s and restarts forever (-1
            // loops), so the finger jumps back to its start on each loop.
            DOTween.To(() => fingerPosY, x => fingerPosY = x, endMoveValue, 0.7f).SetLoops(-1, LoopType.Restart).SetEase(Ease.InOutSine).SetId("fingerMove");
        } else if(this.fingerMove == FingerMove.Right_To_Left || this.fingerMove == FingerMove.Left_To_Right) {
            float baseX = fingerPosX;
            Sequence mySequence = DOTween.Sequence();
            Tween mTween = DOTween.To(() => fingerPosX, x => fingerPosX = x, endMoveValue, 0.5f).SetEase(Ease.InOutSine);

            // Horizontal swipe: a 0.3 s pause, then a 0.5 s move to endMoveValue, with the whole
            // sequence repeating endlessly.
            mySequence.PrependInterval(0.3f);
            mySequence.Append(mTween);
            mySequence.SetLoops(-1);
            mySequence.SetId("fingerMove");
        }
    }

    void setBaseFingerPos(float basePos) {
        fingerPosX = basePos;
    }

    public void stopSwipeMove() {
        DOTween.Kill("fingerMove");
    }


    /// <summary>
    /// Z rotations: Up 0, Left 90, Down 180, Right 270. Up needs no rotation, so the sprite itself
    /// points up.
    /// </summary>
    public void setFingerDir(FingerDir fingDir) {
        fingerDir = fingDir;
        if(fingDir == FingerDir.Right) {
            myTransform.eulerAngles = new Vector3(0, 0, 270);
        } else if (fingDir == FingerDir.Left) {
            myTransform.eulerAngles = new Vector3(0, 0, 90);
        } else if (fingDir == FingerDir.Up) {
            myTransform.eulerAngles = new Vector3(0, 0, 0);
        } else if (fingDir == FingerDir.Down) {
            myTransform.eulerAngles = new Vector3(0, 0, 180);
        } 
    }

   
}
