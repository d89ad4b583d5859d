/*
 * Keeps six digit displays in step with an int array. The first setClock after enabling places
 * every digit directly, with no animation. Later calls start a transition only on digits whose
 * value changed. OnDisable re-arms that first path.
 */
using UnityEngine;

public class ClockManager : MonoBehaviour {

	[SerializeField]
	private ClockController[] digitsArray = new ClockController[6];

	// basic digits
	private int[] digitsValues = new int[6];


	// flaga umozliwia pominac animacje przy pierwszorazowym
	// ustawianiu poprawnej wartosci. (Inaczej animowane od zera)
	private bool firstLoop = true;


	void Awake() {
	}
		
	void OnDisable() {
		firstLoop = true;
	}

	// setter
	public void setClock(int[] setValues) {
		if(firstLoop) {
			firstLoop = false;
			initDigitsValues(setValues);
		}
		else {
			// setValues needs at least digitsArray.Length entries. Example: old 0,1,2,3,4,5 and
			// new 0,1,2,3,4,6 calls setTransitionTo(6) on the last digit only.
			for(int i = 0; i < digitsArray.Length; i++) {
				int digitToSet = setValues[i];
				if(digitToSet != digitsValues[i]) {
					digitsValues[i] = digitToSet;
					digitsArray[i].setTransitionTo(digitsValues[i]);
				}
			}
		}

	}

	private void initDigitsValues(int[] initValues) {
		for(int i = 0; i < digitsValues.Length; i++) {
			digitsValues[i] = initValues[i];
		}
		initDigits();
	}

	private void initDigits() {
		for(int i = 0; i < digitsArray.Length; i++) {
			ClockController c = digitsArray[i];
			c.setInitDigit(digitsValues[i]);
		}
	}
}
