/*
 * Serializable data for one chest: inspector ids, reward and sprites, plus a runtime list of board
 * ids and progress. Callers fill the list with addBoards, then report progress with
 * setSolvedQuantity, which marks the chest Passed once the solved count equals the board count.
 * setChestState can set any state directly.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ChestGroup  {

	// id grupy
	[SerializeField]
	private int groupId;

	// id bohatera. Po nim odblokowana
	// jest grupa
	[SerializeField]
	private int afterHeroId;

	// nagroda za pojedyncza plansze
	private int singleBoardAward;

	// nagroda za przejscie wszystkiego
	[SerializeField]
	private int superAward = 100;

	/// <summary>
	/// Not serialized, so it starts empty and only addBoards fills it.
	/// </summary>
	private List<string> boards = new List<string> ();

	[SerializeField]
	private Sprite chestPassed;

	[SerializeField]
	private Sprite chestLocked;

	[SerializeField]
	private Sprite chestUnlocked;

	[SerializeField]
	private Sprite keySprite;

	[SerializeField]
	private Sprite keyShadowSprite;

	private int solvedQuantity;

	private HeroState state;

	private bool allBoardsPassed;


	public ChestGroup() {
		
	}

	public int getSuperAward() {
		return superAward;
	}

	private void addSingleToBoards(string boardId) {
		// Duplicate ids are dropped, so getBoardsQuantity counts distinct boards.
		if(boards.Contains(boardId))
			return;
		boards.Add(boardId);
	}

	public void setSolvedQuantity(int value) {
		solvedQuantity = value;
		// Only exact equality counts: with 3 boards, a value of 3 marks the group passed and 4
		// does not. With no boards, 0 marks it passed. Nothing here sets allBoardsPassed back to
		// false.
		if(solvedQuantity == getBoardsQuantity()) {
			allBoardsPassed = true;
			state = HeroState.Passed;
		}
	}

	public bool isAllBoardsPassed() {
		return allBoardsPassed;
	}

	// Stan skrzynki
	public void setChestState(HeroState newState) {
		state = newState;
	}

	public HeroState getChestState() {
		return state;
	}



	//--- SETTERS/GETTERS
	// boardId separowane przecinkiem
	public void addBoards(string boardsCSV) {
		// The limit of 64 caps the pieces; the 64th holds the rest of the text, commas included.
		// Pieces are not trimmed, so "a, b" stores " b".
		string[] cols = boardsCSV.Split(new char[]{','},64);
	
		for(int i = 0,d=cols.Length; i < d; i++) {
			string actBoardId = cols[i];
			addSingleToBoards(actBoardId);
		}
	}

	public int getGroupId() {
		return groupId;
	}

	public int getAfterHeroId() {
		return afterHeroId;
	}


	/// <summary>
	/// Returns the live list, so changes made by the caller alter this group.
	/// </summary>
	public List<string> getBoards() {
		return boards;
	}

	public int getBoardsQuantity() {
		return boards.Count;
	}


	public Sprite getChestPassedSprite() {
		return chestPassed;
	}

	public Sprite getChestLockedSprite() {
		return chestLocked;
	}

	public Sprite getChestUnlockedSprite() {
		return chestUnlocked;
	}

	public Sprite getKeySprite() {
		return keySprite;
	}

	public Sprite getKeyShadowSprite() {
		return keyShadowSprite;
	}
}
