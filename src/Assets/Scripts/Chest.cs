/*
 * Shows a chest whose sprite follows a HeroState: setChestState stores the state, then fetches the
 * locked, unlocked or passed sprite for this chest's id from LevelManager.Instance. Awake caches
 * the renderer, transform and starting local height, so it must run before setChestState.
 */
using UnityEngine;

public class Chest : MonoBehaviour {

	[SerializeField]
	private int id;

	private float initVertPos;

	private SpriteRenderer renderer;

	private Transform myTransform;

	private HeroState state;

	// Use this for initialization
	private void Awake () {	
		renderer = this.gameObject.GetComponent<SpriteRenderer> ();
		myTransform = this.gameObject.transform;
		// Kept until setVertPos overwrites it; this class never moves the chest itself.
		initVertPos = myTransform.localPosition.y;
	}

	public int getId(){
		return id;
	}
		
	public void setVertPos(float value){
		initVertPos = value;
	}

	public float getVertPos(){
		return initVertPos;
	}
		
	public Transform getTransform(){
		return myTransform;
	}
		
	public HeroState getState(){
		return state;
	}	
		
	public void setChestState(HeroState actState){
		state = actState;
		setChestSprite ();
	}

	private void setChestSprite(){
		// Any other state, or a null sprite, leaves the current sprite in place.
		if (state == HeroState.Locked) {
			Sprite chestTemp = LevelManager.Instance.getChestLocked(id);
			if (chestTemp != null) {
				renderer.sprite = chestTemp;
			}
		} else if (state == HeroState.Unlocked) {
			Sprite chestTemp = LevelManager.Instance.getChestUnlocked(id);
			if (chestTemp != null) {
				renderer.sprite = chestTemp;
			}
		} else if (state == HeroState.Passed) {
			Sprite chestTemp = LevelManager.Instance.getChestPassed(id);
			if (chestTemp != null) {
				renderer.sprite = chestTemp;
			}
		}
	}

}
