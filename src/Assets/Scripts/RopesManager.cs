/*
 * Draws ten ropes as Vectrosity lines from fixed handles to physics-driven brain objects, plus two
 * ropes for one hanging window at a time. On each physics step it moves the ropes' lower ends to
 * those bodies and pushes the bodies sideways by device tilt. Awake caches brain start positions
 * and rigidbodies and aligns the handles with the brains, Start builds the lines, and the first
 * FixedUpdate sets their sorting. While a window hangs, only its two ropes update. Brains 0-3 get
 * thicker opaque ropes, higher sorting and five times the tilt force.
 */
using UnityEngine;
using Vectrosity;					//need!
using System.Collections.Generic; 	//need!

public class RopesManager : MonoBehaviour {

	//creating singleton
	public static RopesManager Instance;

	//exposed parameters inspector
	public Transform centerHandle;
	public Texture2D lineTex;

	//exposed parameters scene
	public Transform[] handles = new Transform[10];
	public Transform[] brains = new Transform[10];

	//local fields
	private Vector2[] initPositions = new Vector2[10];
	private VectorLine[] vectLines = new VectorLine[10]; 
	private Rigidbody2D[] rigidBodies = new Rigidbody2D[10];
	private float hangInitPosY = 2.7f;

	private bool isHangWindow = false;
	private GameObject actHangWindow;
	private SpriteRenderer hangWindowRenderer;
	private Rigidbody2D hangWindowRB;
	private Transform leftHangWindowHandle;
	private Transform rightHangWindowHandle;
	private VectorLine leftHangWindowLine;
	private VectorLine rightHangWindowLine;

	float lineThickness = 12;
	bool firstLoop = true;
	bool hangWindowFirstLoop = true;

	void Awake () {															//initializing stuff

		if (Instance) {														//making singleton
			Destroy(gameObject);
		} else {
			Instance = this;
		}

		// Brain positions are saved before setHandlePositions and Start read them, so
		// restoreInitPositions later returns to the layout the scene started with.
		saveInitPositions();
		setTextMeshAwardsOrderLayer();
		setHandlePositions();
		setRigidBodyListForBrains();

	}

	/// <summary>
	/// Point 0 is the handle and point 1 the brain; FixedUpdate rewrites only point 1, so handles
	/// are treated as fixed after Start.
	/// </summary>
	void Start () {															//using lists of vectors for endpoints of ropes
		for(int j = 0; j < 10; j++) {
			List<Vector3> points = new List<Vector3>();

			points.Add( new Vector3(handles[j].position.x, handles[j].position.y, 0.0f) );
			points.Add( new Vector3(brains[j].position.x, brains[j].position.y, 0.0f) );

			if(j < 4) {
				// Brains 0-3 get width 24 and full alpha; brains 4-9 get width 12 and alpha 150 of
				// 255.
				vectLines[j] = new VectorLine("3DLine", points, lineTex, 2*lineThickness);
				vectLines[j].SetColor(new Color32(86,166,185,255));
			} else {
				vectLines[j] = new VectorLine("3DLine", points, lineTex, lineThickness);
				vectLines[j].SetColor(new Color32(86,166,185,150));
			}
			vectLines[j].Draw3D();
		}
	}

	void FixedUpdate() {

		float inputX = Input.acceleration.x * 1;       									
		// Dead zone: a tilt of 0.05 gives no force, while 0.3 pushes brains 0-3 with 15 (0.3 ×
		// 50), brains 4-9 with 3, and a hanging window with 9.
		if(Mathf.Abs(inputX) < 0.1f)  inputX = 0f;										//filtering out the small values.... ahh probably many times in 1 second

		if(isHangWindow) {
			
			List<Vector3> tmpPoints = leftHangWindowLine.points3;
			// Writing index 1 of the line's point list moves the rope's lower end onto the window
			// handle; Draw3D below redraws it.
			tmpPoints[1] = new Vector3(leftHangWindowHandle.position.x, leftHangWindowHandle.position.y, 0.0f);

			tmpPoints = rightHangWindowLine.points3;
			tmpPoints[1] = new Vector3(rightHangWindowHandle.position.x, rightHangWindowHandle.position.y, 0.0f);

			// Sorting is applied once per shown window, because showHangingWindow resets the flag
			// for the new lines.
			if(hangWindowFirstLoop) {
				hangWindowFirstLoop = false;

				MeshRenderer rendererLine = leftHangWindowLine.rectTransform.GetComponent<MeshRenderer>();
				if(rendererLine != null) {
					rendererLine.sortingLayerName = "Default";
					rendererLine.sortingOrder = 0;
				}
				rendererLine = rightHangWindowLine.rectTransform.GetComponent<MeshRenderer>();
				if(rendererLine != null) {
					rendererLine.sortingLayerName = "Default";
					rendererLine.sortingOrder = 0;
				}
			}

			leftHangWindowLine.Draw3D ();
			rightHangWindowLine.Draw3D ();

			if(hangWindowRB != null) {														//hang window springy effect
				hangWindowRB.AddForce(new Vector2(inputX*30, 0), ForceMode2D.Force);					
			}
			
			// Returning here skips the brain rope redraw and the brain forces while a window
			// hangs.
			return;
		}


		// Runs once: brain ropes go to the Brains layer, with order 2 for brains 0-3 and 0 for the
		// rest, below the award text at 4.
		if(firstLoop) {
			firstLoop = false;
			for(int j = 0; j < 10; j++) {
				MeshRenderer rendererLine = vectLines[j].rectTransform.GetComponent<MeshRenderer>();
				if(rendererLine != null) {
					rendererLine.sortingLayerName = "Brains";
					if(j < 4) {
						rendererLine.sortingOrder = 2;
					} else {
						rendererLine.sortingOrder = 0;
					}
				}
			}
		}
		
		for(int j = 0; j < 10; j++) {							//setting up ropes, we cannot use RopeGen because of shaders placements, so we make them from lines
			
			List<Vector3> tmpPoints = vectLines[j].points3;
			tmpPoints[1] = new Vector3(brains[j].position.x, brains[j].position.y, 0.0f);

			vectLines[j].Draw3D ();
		}

		//adding centripetal force to brains to make ropes "springy"
		for(int j = 0; j < 10; j++) {													
			Rigidbody2D rb = rigidBodies[j];
			if(rb != null) {

				if(j < 4) {
					rb.AddForce(new Vector2(inputX*50, 0), ForceMode2D.Force);			//not very elegant but faster
				} else {
					rb.AddForce(new Vector2(inputX*10, 0), ForceMode2D.Force);
				}
			}
		}

	}

	private void saveInitPositions() {
		for(int j = 0; j < 10; j++) {
			Transform tr = brains[j];
			initPositions[j] = new Vector2(tr.localPosition.x, tr.localPosition.y);
		}
	}

	private void restoreInitPositions() {
		for(int j = 0; j < 10; j++) {
			Transform tr = brains[j];
			// Only x and y were saved, so z is always put back at -0.1.
			tr.localPosition = new Vector3(initPositions[j].x, initPositions[j].y, -0.1f);
		}
	}

	public void hideBrains() {
		for(int j = 0; j < 10; j++) {						
			Transform tr = brains[j];
			tr.gameObject.SetActive(false);
			vectLines[j].active = false;
		}
	}

	public void showBrains(bool fromInitPos) {
		
		if(fromInitPos) {
			restoreInitPositions();
		}
		
		for(int j = 0; j < 10; j++) {						
			Transform tr = brains[j];
			tr.gameObject.SetActive(true);
			vectLines[j].active = true;
		}
	}

	private void setHandlePositions () {												//magic for left-right move about 4x2

		for(int j = 0; j < 10; j++) {												//settings handles horizontal init positions on local parents
			Transform brainObj = brains[j];
			// The brain's local x,y is converted through the handle's InverseTransformPoint, and
			// only the resulting x is kept, leaving the handle's own y and z.
			Vector3 pos = handles[j].InverseTransformPoint(new Vector3(brainObj.localPosition.x, brainObj.localPosition.y, -0.1f));
			
			handles[j].localPosition = new Vector3(pos.x, handles[j].localPosition.y, handles[j].localPosition.z);
		}
	}

	private void setRigidBodyListForBrains () {											//collecting rigidBodies of brains #0-#9, to prevent looping for component on each entry to FixedUpdate

		for(int j = 0; j < 10; j++) {
			Transform brainObj = brains[j];
			
			if(brainObj != null) {
				rigidBodies[j] = brainObj.gameObject.GetComponent<Rigidbody2D>();
			}
		}
	}

	private void setTextMeshAwardsOrderLayer() {										//forcing text award after ropes were created
		// Award text meshes tagged BrainAward sit on the Brains layer at order 4, above the brain
		// ropes.
		GameObject[] gos = GameObject.FindGameObjectsWithTag ("BrainAward");
		
		for(var i = 0; i < gos.Length; i++) {
			
			MeshRenderer r = gos[i].GetComponent<MeshRenderer>();
			if(r != null) {
				r.sortingLayerName = "Brains";
				r.sortingOrder = 4;
			}
		}
	}

	public void showHangingWindow(GameObject hangWindow) {								//showing hanging windows
		
		isHangWindow = true;
		hangInitPosY = hangWindow.transform.localPosition.y;
		actHangWindow = hangWindow;

		// GetComponentsInChildren includes the window itself; if several children carry the same
		// tag, the last one found is used.
		Transform[] allChildren = hangWindow.GetComponentsInChildren<Transform> ();
		foreach (Transform child in allChildren) {

			if(child.tag == "LeftHandle") {
				leftHangWindowHandle = child;
			} else if(child.tag == "RightHandle") {
				rightHangWindowHandle = child;
			}
		}

		MeshRenderer[] brainsTextMeshList = hangWindow.GetComponentsInChildren<MeshRenderer> ();			//getting list of every TextMesh used as configuration for window
		foreach(MeshRenderer brain in brainsTextMeshList) {
			// Every MeshRenderer in the window, text included, gets sorting order 3.
			if(brain != null) brain.sortingOrder = 3;
		}

		hangWindowRB = hangWindow.GetComponent<Rigidbody2D>();
		hangWindowRenderer = hangWindow.GetComponent<SpriteRenderer>();

		hangWindow.SetActive(true);

		List<Vector3> points = new List<Vector3>();
		// Each window rope starts at its handle's x and the centerHandle's y, so both ropes hang
		// straight down from a shared height.
		points.Add( new Vector3(leftHangWindowHandle.position.x, centerHandle.position.y, 0.0f) );
		points.Add( new Vector3(leftHangWindowHandle.position.x, leftHangWindowHandle.position.y, 0.0f) );
		leftHangWindowLine = new VectorLine("3DLine", points, lineTex, 2*lineThickness);
		leftHangWindowLine.SetColor(new Color32(86,166,185,255));

		points = new List<Vector3>();
		points.Add( new Vector3(rightHangWindowHandle.position.x, centerHandle.position.y, 0.0f) );
		points.Add( new Vector3(rightHangWindowHandle.position.x, rightHangWindowHandle.position.y, 0.0f) );
		rightHangWindowLine = new VectorLine("3DLine", points, lineTex, 2*lineThickness);
		rightHangWindowLine.SetColor(new Color32(86,166,185,255));

		hangWindowFirstLoop = true;
		leftHangWindowLine.Draw3D ();
		rightHangWindowLine.Draw3D ();
	}

	public void hideHangingWindow() {

		// Does nothing when no window is shown, so repeated calls have no effect.
		if(actHangWindow == null) {
			return;
		}

		isHangWindow = false;
		leftHangWindowHandle = null;
		rightHangWindowHandle = null;
		VectorLine.Destroy(ref leftHangWindowLine);
		VectorLine.Destroy(ref rightHangWindowLine);
		// The window returns to x 0 at its saved y with its rotation cleared, so tilt sway does
		// not carry into the next show.
		actHangWindow.transform.localPosition = new Vector3(0f, hangInitPosY, actHangWindow.transform.localPosition.z);
		actHangWindow.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		actHangWindow.SetActive(false);
		actHangWindow = null;
	}

	public bool anyHangWindowIsOpen() {

		return isHangWindow;
	}

	public bool isActualOpen(GameObject hangWindow) {

		if(actHangWindow == null) {
			return false;
		}
		if(hangWindow.Equals(actHangWindow)) {
			return true;
		}

		return false;
	}



}    //end class
