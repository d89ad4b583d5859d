/*
 * Manages one hanging window at a time. showHangingWindow activates it, finds its LeftHandle and
 * RightHandle children, and builds two Vectrosity lines from the center handle's height down to
 * each handle. FixedUpdate then moves each line's lower end to follow its handle, redraws both
 * lines, and pushes the window sideways by device tilt. hideHangingWindow destroys the lines,
 * stops tweens, and resets the window's position and rotation.
 */
using UnityEngine;
using DG.Tweening;
using Vectrosity;
using System.Collections.Generic;

/**
 * Singleton
 **/
public class WindowsManager : MonoBehaviour {

    public static WindowsManager Instance;
	[SerializeField]	private Transform centerHandle;
	public Texture2D lineTex;

	/* Hang */
	private bool isHangWindow = false;
	private GameObject actHangWindow;
	private SpriteRenderer hangWindowRenderer;
	private Rigidbody2D hangWindowRB;
	private Transform leftHangWindowHandle;
	private Transform rightHangWindowHandle;
	private VectorLine leftHangWindowLine;
	private VectorLine rightHangWindowLine;
	/// <summary>
	/// Local y captured when a window is shown and restored when it is hidden.
	/// </summary>
	private float hangInitPosY = 2.4f;
	/* Hang */
	private float lineThickness = 12.0f;

	private void Awake() {
		if (Instance) {
			Destroy (gameObject);
		} else {
            Instance = this;
        }
	}
	public void setWindowsVerticalPosition (float y) {
		centerHandle.transform.localPosition = new Vector3 (0, y, 1);
	}

	/// <summary>
	/// Reset on each show, so the sorting setup below runs once for each new pair of lines.
	/// </summary>
	private bool hangWindowFirstLoop = true;
	void FixedUpdate() {
		float tx = Input.acceleration.x;
		// Dead zone: tilt under 0.1 either way counts as none.
		if (Mathf.Abs (tx) < 0.1f) {
			tx = 0;
		}
		if (isHangWindow) {
			List<Vector3> p;
			// Only point 1 tracks the handle; point 0 stays at the top anchor set at show time.
			p = leftHangWindowLine.points3;
			p [1] = new Vector3 (leftHangWindowHandle.position.x, leftHangWindowHandle.position.y, 0);
			p = rightHangWindowLine.points3;
			p [1] = new Vector3 (rightHangWindowHandle.position.x, rightHangWindowHandle.position.y, 0);

            // vector line renderer - vyriesi problem radu v pozadi
			if (hangWindowFirstLoop) {
				hangWindowFirstLoop = false;
				MeshRenderer renderer;
				renderer = leftHangWindowLine.rectTransform.GetComponent<MeshRenderer>();
				if (renderer != null) {
					renderer.sortingLayerName = "Default";
					renderer.sortingOrder = 0;
				}
				renderer = rightHangWindowLine.rectTransform.GetComponent<MeshRenderer>();
				if (renderer != null) {
					renderer.sortingLayerName = "Default";
					renderer.sortingOrder = 0;
				}
			}

			leftHangWindowLine.Draw3D();
			rightHangWindowLine.Draw3D();

			if (hangWindowRB != null) {
                // For example, a filtered tilt of 0.5 gives a force of 15 to the right each step.
                hangWindowRB.AddForce(new Vector2(tx * 30f, 0), ForceMode2D.Force);
			}
		}
	}

	public void showHangingWindow(GameObject hangWindow) {
		isHangWindow = true;
		// Read before any tween moves the window.
		hangInitPosY = hangWindow.transform.localPosition.y;
		actHangWindow = hangWindow;
		// Includes the root itself; if several transforms share a tag, the last one found wins.
		// Both tags are needed, since the line setup reads both handles.
		Transform[] transforms = hangWindow.GetComponentsInChildren<Transform>();
		foreach(Transform transform in transforms) {
			if (transform.CompareTag("LeftHandle")) {
				leftHangWindowHandle = transform;
			} else if (transform.CompareTag("RightHandle")) {
				rightHangWindowHandle = transform;
			}
		}

        // vector line renderer - vyriesi problem radu v pozadi
		MeshRenderer[] renderers = hangWindow.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer renderer in renderers) {
			if (renderer != null) {
				renderer.sortingOrder = 3;
			}
		}
		hangWindowRB = hangWindow.GetComponent<Rigidbody2D>();
        hangWindowRenderer = hangWindow.GetComponent<SpriteRenderer>();

        hangWindow.SetActive(true);

		List<Vector3> points;
		points = new List<Vector3>();
		// Each line is vertical at its handle's x, from the center handle's y down to the handle.
		points.Add (new Vector3 (leftHangWindowHandle.position.x, centerHandle.position.y, 0));
		points.Add (new Vector3 (leftHangWindowHandle.position.x, leftHangWindowHandle.position.y, 0));
		leftHangWindowLine = new VectorLine ("3DLine", points, lineTex, 2 * lineThickness);
		leftHangWindowLine.SetColor (new Color32(86, 166, 185, 255));

		points = new List<Vector3> ();
		points.Add (new Vector3 (rightHangWindowHandle.position.x, centerHandle.position.y, 0));
		points.Add (new Vector3 (rightHangWindowHandle.position.x, rightHangWindowHandle.position.y, 0));
		rightHangWindowLine = new VectorLine ("3DLine", points, lineTex, 2 * lineThickness);
		rightHangWindowLine.SetColor (new Color32(86, 166, 185, 255));

        hangWindowFirstLoop = true;

		leftHangWindowLine.Draw3D();
		rightHangWindowLine.Draw3D();
	}

	/// <summary>
	/// Sets the window up where it stands, then tweens its world y to endPos over 0.5 s with a
	/// bounce; the lines follow through FixedUpdate.
	/// </summary>
	public void showHangingWindow(GameObject hangWindow, float startPos, float endPos) {
		hangWindow.SetActive(true);
		showHangingWindow(hangWindow);
		hangWindow.transform.DOMoveY(endPos, 0.5f).SetEase(Ease.OutBounce);
	}

	public void hideHangingWindow() {
		if (actHangWindow == null) {
			return;
		}
		isHangWindow = false;
		leftHangWindowHandle = null;
		rightHangWindowHandle = null;
		VectorLine.Destroy(ref leftHangWindowLine);
		VectorLine.Destroy(ref rightHangWindowLine);
		// Stops any running bounce so it cannot move the window after the reset below.
		DOTween.Kill(actHangWindow.transform);
        actHangWindow.transform.localPosition = new Vector3(0, hangInitPosY, actHangWindow.transform.localPosition.z);
        actHangWindow.transform.localEulerAngles = new Vector3(0, 0, 0);
        actHangWindow.SetActive(false);
		actHangWindow = null;
	}

	public bool anyHangWindowIsOpen() {
		return isHangWindow;
	}

	/// <summary>
	/// False when no window is shown.
	/// </summary>
	public bool isActualOpen(GameObject hangWindow) {
		if (actHangWindow == null) {
			return false;
		}
		if (hangWindow.Equals (actHangWindow)) {
			return true;
		}
		return false;
	}
}
