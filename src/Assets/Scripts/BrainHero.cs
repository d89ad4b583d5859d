/*
 * Holds one hero avatar's inspector settings and keeps its sprite in step with its state. Awake
 * caches the SpriteRenderer, transform and starting local y, so it must run before either setter
 * touches the renderer. setHeroState stores a HeroState and shows the sad avatar for Locked or
 * Unlocked, or the happy one for Passed, fetched from LevelManager by id. setSwingerValue then
 * swaps between the swing and sad avatars, but only while the state is Locked or Unlocked.
 */
using UnityEngine;

public class BrainHero : MonoBehaviour {

	[SerializeField]
	private int id;

	[SerializeField]
	private float renderScale;

	[SerializeField]
	private Vector2 selectorPos;

	[SerializeField]
	private Vector2 arrowPos;

	private float initVertPos;
	private SpriteRenderer renderer;
	private Transform myTransform;

	private HeroState state;

	private bool swinger;

	void Awake () {
		renderer = gameObject.GetComponent<SpriteRenderer>();
		myTransform = gameObject.transform;
		// Starts as the local y at Awake; setVertPos can replace it later.
		initVertPos = this.myTransform.localPosition.y;
	}

	public int getId() {
		return id;
	}


	public Vector2 getSelectorPos() {
		return selectorPos;
	}

	public Vector2 getArrowPos() {
		return arrowPos;
	}

	public void setVertPos(float value) {
		initVertPos = value;
	}

	public float getVertPos() {
		return initVertPos;
	}

	public Transform getTransform() {
		return myTransform;
	}
		
	public float getRenderScale() {
		return renderScale;
	}

	public HeroState getState() {
		return state;
	}

	public void setSwingerValue(bool value) {
		// Repeating the current value returns here, so no sprite is re-fetched.
		if(swinger == value)
			return;

		swinger = value;

		bool setChangedSprite = false;
		if(state == HeroState.Locked || state == HeroState.Unlocked)
			setChangedSprite = true;

		if(setChangedSprite)
		{
			Sprite newSprite = null;
			if(swinger == true) {
				newSprite = LevelManager.Instance.getHeroSwingAvatar(id);
			} else {
				newSprite = LevelManager.Instance.getHeroSadAvatar(id);
			}

			// A null sprite from LevelManager leaves the current sprite showing.
			if(newSprite != null)
				renderer.sprite = newSprite;

		}
	}


	public void setHeroState(HeroState actState) {
		state = actState;
		setHeroSprite();
	}

	private void setHeroSprite() {
		if(state == HeroState.Locked || state == HeroState.Unlocked) {
			Sprite s = LevelManager.Instance.getHeroSadAvatar(id);
			if(s != null)
				renderer.sprite = s;
		}
		else if(state == HeroState.Passed) {
			Sprite s = LevelManager.Instance.getHeroHappyAvatar(id);
			if(s != null)
				renderer.sprite = s;
		}
	}
}
