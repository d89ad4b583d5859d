/*
 * Stores the grid cells a link joins and tints its sprite. setLink saves the two row/column pairs
 * and the color, then applies the color to the SpriteRenderer cached in Awake.
 */
using UnityEngine;

public class Link : MonoBehaviour {

	private SpriteRenderer renderer;
	private int rowFrom, colFrom, rowTo, colTo;
    private Color32 color32;

	private void Awake() {
        renderer = gameObject.GetComponent<SpriteRenderer>();
    }

	public void setLink(int rowFrom, int colFrom, int rowTo, int colTo, Color32 color32) {
		this.rowFrom = rowFrom;
		this.colFrom = colFrom;
		this.rowTo = rowTo;
		this.colTo = colTo;
        this.color32 = color32;
		setSelectedColor ();
    }

    public int getRowFrom() {
        return rowFrom;
    }

    public int getColFrom() {
        return colFrom;
    }

    public int getRowTo() {
        return rowTo;
    }

    public int getColTo() {
        return colTo;
    }

    /// <summary>
    /// Skips tinting when the object has no SpriteRenderer. Only setLink calls this.
    /// </summary>
    private void setSelectedColor() {
		if (renderer != null) {
			renderer.color = color32;
		}
	}
}
