/*
 * Shows one numbered sub-level marker whose look follows its HeroState. Locked shows the padlock,
 * unlocked hides the attribute, and passed shows either the current hero attribute or a chest key,
 * depending on LevelManager's sub-hero mode. setSubLevelState is the only path that redraws the
 * marker. Awake records the starting height and moves child mesh renderers onto the Brains sorting
 * layer.
 */
using UnityEngine;
using TMPro;

public class SubBrain : MonoBehaviour
{
	[SerializeField] private int num;
	[SerializeField] private Vector2 selectorPos;

	[SerializeField] private SpriteRenderer attributeRenderer;
	[SerializeField] private SpriteRenderer keyRenderer;
	[SerializeField] private TextMeshPro levelNumTMP;

	/// <summary>
	/// Holds the start height from Awake until setVertPos replaces it. The value is only stored,
	/// and the transform is never moved here.
	/// </summary>
	private float initVertPos;
	private Transform myTransform;

	/// <summary>
	/// The state starts as Locked, but no sprite is applied until setSubLevelState is first called.
	/// </summary>
	private HeroState state = HeroState.Locked;


	void Awake()
	{
		myTransform = gameObject.transform;
		initVertPos = myTransform.localPosition.y;

		setNumberVisible();
	}


	public int getNum()
	{
		return num;
	}

	public Vector2 getSelectorPos()
	{
		return selectorPos;
	}

	public void setVertPos(float value)
	{
		initVertPos = value;
	}

	public float getVertPos()
	{
		return initVertPos;
	}

	public Transform getTransform()
	{
		return myTransform;
	}

	public HeroState getState()
	{
		return state;
	}

	public void setSubLevelState(HeroState actState)
	{
		state = actState;
		setHeroLook();
	}

	public Transform getAttributeTransform()
	{
		return attributeRenderer.transform;
	}

	private void setHeroLook()
	{
		if(state == HeroState.Locked)
		{
			attributeRenderer.sprite = LevelManager.Instance.getPadlockSprite();
			attributeRenderer.gameObject.SetActive(true);
			if(keyRenderer != null)
			{
				keyRenderer.gameObject.SetActive(false);
			}
			if(levelNumTMP != null)
			{
				levelNumTMP.gameObject.SetActive(true);
			}
		}
		else if(state == HeroState.Unlocked)
		{
			attributeRenderer.gameObject.SetActive(false);
			if(keyRenderer != null)
			{
				keyRenderer.gameObject.SetActive(false);
			}
			if(levelNumTMP != null)
			{
				levelNumTMP.gameObject.SetActive(true);
			}
		}
		else if(state == HeroState.Passed)
		{
			int heroMode = LevelManager.Instance.getSubHeroMode();

			// Any mode other than 1 or 2 leaves the previous look unchanged.
			if(heroMode == 1)
			{	
				attributeRenderer.sprite = LevelManager.Instance.getActualHeroAttribute(true);
				attributeRenderer.gameObject.SetActive(true);
				if(keyRenderer != null)
				{
					keyRenderer.gameObject.SetActive(false);
				}
				if(levelNumTMP != null)
				{
					levelNumTMP.gameObject.SetActive(true);
				}
			}
			else if(heroMode == 2)
			{
				// Without a key renderer, mode 2 changes nothing at all.
				if(keyRenderer != null)
				{
					keyRenderer.sprite = LevelManager.Instance.getActualChestKey();
					keyRenderer.gameObject.SetActive(true);
					attributeRenderer.gameObject.SetActive(false);
					if(levelNumTMP != null)
					{
						// Re-applies the sorting layer only if Awake found no child mesh renderer
						// to set.
						if(!numberLayerSet)
						{
							setNumberVisible();
						}
					
						levelNumTMP.gameObject.SetActive(false);
					}
				}
			}
		}
	}

	private bool numberLayerSet = false;

	private void setNumberVisible()
	{
		MeshRenderer[] myRenderers = GetComponentsInChildren<MeshRenderer>();

		foreach(MeshRenderer myMesh in myRenderers)
		{
			if(myMesh != null)
			{	
				numberLayerSet = true;
				myMesh.sortingLayerName = "Brains";
				myMesh.sortingOrder = 4;
			}
		}
	}
}
