/*
 * Drives one digit's Animator. setInitDigit jumps straight to an idle state for the digit, while
 * setDigit and setTransitionTo only write the Digit and TransitionTo integer parameters for the
 * controller to act on.
 */
using UnityEngine;
using System.Collections;

public class ClockController : MonoBehaviour {


	private Animator myAnimator;

	private int id;

	private int lastDigit = -1;

	private bool firstLoop = true;

	void Awake() {
		myAnimator = GetComponent<Animator>();
		id = myAnimator.GetInstanceID();
	}

	public void setInitDigit(int initDigit) {
		// For 7 this plays "Idle7", so a state of that name must exist.
		string getState = "Idle"+initDigit;
		lastDigit = initDigit;

		myAnimator.Play(getState);
	}
		

	public void setDigitTransition(int transitionToValue) {
	}



	IEnumerator myTimer() {
		WaitForSeconds second = new WaitForSeconds(1.0f);
		while(true) {
			yield return second;
		}
	}
		
	// setter
	public void setDigit(int digitToSet) {
		myAnimator.SetInteger("Digit",digitToSet);
	}

	public void setTransitionTo(int transitionToSet) {
		myAnimator.SetInteger("TransitionTo",transitionToSet);
	}
	
}
