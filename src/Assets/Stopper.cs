/*
 * Tilts a stopper while it touches a fortune-wheel pin and lets it fall back afterward. The
 * trigger callbacks set isTouching, and Update steps the z rotation once per frame.
 */
using UnityEngine;

public class Stopper : MonoBehaviour
{
	public Rigidbody2D stopperRB;
	public bool isTouching;

	private Transform myTransform;
	
	private const float PLUS_ANGLE_CHANGE = 5.0f;
	private const float MINUS_ANGLE_CHANGE = 2.0f;

	/// <summary>
	/// Re-entering the same pin sets the touch flag without replaying the click, so each new pin
	/// clicks only once.
	/// </summary>
	private int lastGameObjectId;

	void Awake()
	{
		myTransform = gameObject.transform;
	}


	void Update () 
	{
		float actAngle = myTransform.localRotation.eulerAngles.z;

		if(isTouching)
		{
			// For example, at 27 degrees the next step would be 32, which is clamped to 30.
			// Falling back works the same way toward 0 at 2 per frame.
			if(actAngle < 30)
			{
				float nextAngle = actAngle + PLUS_ANGLE_CHANGE;

				if(nextAngle > 30)
				{
					nextAngle = 30;
				}

				myTransform.eulerAngles = new Vector3(0,0,nextAngle);
			}
		}
		else
		{
			if(actAngle > 0)
			{
				float nextAngle = actAngle - MINUS_ANGLE_CHANGE;
				
				if(nextAngle < 0)
				{
					nextAngle = 0;
				}
				
				myTransform.eulerAngles = new Vector3(0,0,nextAngle);
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other) 
	{		
		bool hitFortunePin = other.gameObject.CompareTag("FortunePin");
		if (hitFortunePin)
		{
			isTouching = true;

			int objectId = other.gameObject.GetInstanceID();
			if(lastGameObjectId == objectId)
			{
				return;
			}

			lastGameObjectId = objectId;
			MusicController.Instance.playFortuneWheelClick();
		}
	}

	void OnTriggerExit2D(Collider2D other)
	{
		bool hitFortunePin = other.gameObject.CompareTag("FortunePin");
		if (hitFortunePin) 
		{
			isTouching = false;
		}
    }

}
