/*
 * Draws an animated ring with Vectrosity. Start runs initCircle, which places circleParent,
 * registers the mirrored "Counter" end cap, builds circleLine as a circle and starts
 * animateCounter. That coroutine lengthens the visible part step by step, while Update redraws the
 * line every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class Counter : MonoBehaviour {

	public GameObject mainCanvas;
	private VectorLine counterLine;
	private VectorLine circleLine;
	public Texture2D lineTex;
	public Texture2D frontCapTex;
	public Texture2D endCapTex;
	public RectTransform circleParent;

	// Use this for initialization
	void Start () {
		initCircle ();
	}
	
	// Update is called once per frame
	void Update () {
		// circleLine is created in Start, which Unity runs before the first Update.
		circleLine.Draw ();
	}

	private void initCounterLine() {

		VectorLine.SetEndCap("Counter", EndCap.Both, new Texture2D[] {lineTex,frontCapTex,endCapTex} );

		List<Vector2> linePoints = new List<Vector2> () {
			new Vector2 (100,100),
			new Vector2 (200,100)
		};

		counterLine = new VectorLine ("CounterLine", linePoints, 20.0f);
		counterLine.endCap = "Counter";
		counterLine.Draw ();
	}


	private void initCircle() {
		circleParent.anchoredPosition = new Vector2 (100, 100);
		VectorLine.SetEndCap("Counter", EndCap.Mirror, new Texture2D[] {lineTex,frontCapTex });
		// A capacity of 121 fits the points of 120 segments plus the closing point.
		List<Vector2> linePoints = new List<Vector2> (121);
		circleLine = new VectorLine ("CounterLine", linePoints, lineTex, 20.0f, LineType.Continuous);
		circleLine.endCap = "Counter";
		// Centre (100,100), radius 50, 120 segments, points rotated by -40 degrees.
		circleLine.MakeCircle (new Vector2 (100, 100), 50f, 120, -40f);
		StartCoroutine (animateCounter ());
	}

	// animacja
	private IEnumerator animateCounter() {
		// drawEnd goes 15, 17, … 99 every 0.05 s: 43 steps, about 2.15 s, ending short of the full
		// 120 segments.
		int drawEndIdx = 15;
		while (drawEndIdx < 100) {
			yield return new WaitForSeconds (0.05f);
			circleLine.drawEnd = drawEndIdx;
			circleLine.Draw ();
			drawEndIdx += 2;
		}
	}
}
