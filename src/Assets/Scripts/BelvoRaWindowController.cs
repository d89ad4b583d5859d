/*
 * Slides a UI window vertically with DOTween on a canvas-normalized Y position: showWindow eases
 * it to 0 with an overshoot, and slideOutWindow eases it to 1.05 and then deactivates the
 * GameObject. Awake must cache the RectTransform before either tween reads windowVertPos.
 */
using UnityEngine;

using DG.Tweening;



public class BelvoRaWindowController : MonoBehaviour {
    private RectTransform windowRectTrans;

    public void showWindow() {
        DOTween.To(() => windowVertPos, x => windowVertPos = x, 0f, 0.4f).SetEase(Ease.OutBack);
    }


    public void slideOutWindow() {
        DOTween.To(()=>windowVertPos, x=> windowVertPos = x, 1.05f, 0.4f).SetEase(Ease.InOutBack).OnComplete(hideWindow);        
    }

    private void hideWindow() {
        this.gameObject.SetActive(false);
    }

    private void hideBelvoRaWindow() {

        // Closes through the MenuManager singleton only when that instance exists.
        if (MenuManager.Instance != null) {
            MenuManager.Instance.closeShopWindow();
        }
    }

    public float windowVertPos {                /// LocalPosition.y in (canvas) Rect coordinates (ignoring RectTransform anchors) (0f=up, 1f=down)
        get { return windowRectTrans.GetPosition(CoordinateSystem.AsChildOfCanvasNormalized, false).y; }
        set { windowRectTrans.SetPositionY(value, CoordinateSystem.AsChildOfCanvasNormalized, false); }
    }

    void Awake() {
        windowRectTrans = this.GetComponent<RectTransform>();
    }
}
