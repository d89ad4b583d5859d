/*
 * Each public method forwards to the MenuManager.Instance method of the same name, and does
 * nothing while Instance is null.
 */
using UnityEngine;

public class ChestPanelFuncRef : MonoBehaviour {

	public ChestPanelFuncRef() {

	}

	public void showOpenChest() {
		if(MenuManager.Instance != null)
			MenuManager.Instance.showOpenChest();
	}
		
	public void showHappyBrain() {
		if(MenuManager.Instance != null)
			MenuManager.Instance.showHappyBrain();
	}
		
	public void showOpenEffect() {
		if(MenuManager.Instance != null)
			MenuManager.Instance.showOpenEffect();
	}
		
	public void fadeOutSubBrains() {
		if(MenuManager.Instance != null)
			MenuManager.Instance.fadeOutSubBrains();
	}
}
