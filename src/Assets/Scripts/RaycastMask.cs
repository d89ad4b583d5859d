/*
 * Lets a UI Image accept raycasts only where the sprite pixel under the pointer has non-zero
 * alpha. The point is converted into the rect's local space and shifted so the bottom-left corner
 * is the origin. It is then mapped to a texel inside the sprite's texture rect, with nine-slice
 * border handling for Sliced images, and that texel's alpha is read from the texture.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastMask: MonoBehaviour, ICanvasRaycastFilter {

	Image _image;
	Sprite _sprite;

	// Use this for initialization
	void Start () {
		_image = GetComponent<Image>();
	}

	public bool IsRaycastLocationValid (Vector2 sp, Camera eventCamera)
	{
		_sprite = _image.sprite;

		RectTransform t = (RectTransform)transform;

		Vector2 lp;
		RectTransformUtility.ScreenPointToLocalPointInRectangle ((RectTransform)transform, sp, eventCamera, out lp);

		// lp is measured from the pivot, so adding pivot × size moves the origin to the
		// bottom-left; for example, pivot 0.5, width 200 and lp.x -100 give pos.x 0.
		Vector2 pos = new Vector2 (lp.x + t.pivot.x * t.rect.width, lp.y + t.pivot.y * t.rect.height);

		Rect spriter = _sprite.textureRect;
		Rect r = t.rect;

		int x = 0;
		int y = 0;
		switch (_image.type) {
		case Image.Type.Sliced:

			// Probably the hardest case.
			// If the sprite has borders, we cannot do a simple x,y projection from the widget
			// to the sprite.
			Vector4 border = _sprite.border;
			if (pos.x < border.x) {
				x = Mathf.FloorToInt (spriter.x + pos.x);
			} else if (pos.x > r.width - border.z) {
				x = Mathf.FloorToInt (spriter.x + spriter.width - (r.width - pos.x));
			} else {
				// Between the borders, the fraction across the stretched middle is scaled onto the
				// sprite's unstretched middle.
				x = Mathf.FloorToInt (spriter.x + border.x + (pos.x - border.x) / (r.width - border.x - border.z) * (spriter.width - border.x - border.z));
			}

			if (pos.y < border.y) {
				y = Mathf.FloorToInt (spriter.y + pos.y);
			} else if (pos.y > r.height - border.w) {
				y = Mathf.FloorToInt (spriter.y + spriter.height - (r.height - pos.y));
			} else {
				y = Mathf.FloorToInt (spriter.y + border.y + (pos.y - border.y) / (r.height - border.y - border.w) * (spriter.height - border.y - border.w));
			}
			break;

		case Image.Type.Simple:
		default:
			x = Mathf.FloorToInt (spriter.x + spriter.width * pos.x / r.width);
			y = Mathf.FloorToInt (spriter.y + spriter.height * pos.y / r.height);
			break;
		}
		try {
			Color color = _sprite.texture.GetPixel (x, y);
			return color.a > 0;
		} catch (UnityException) {
			Debug.LogError("Mask texture not readable, set your sprite to Texture Type 'Advanced' and check 'Read/Write Enabled'");
			Destroy(this);
			return false;
		}
	}
}
