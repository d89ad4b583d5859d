/*
 * Holds one hero's inspector settings (awards, names, sprites) plus runtime progress: a unique
 * list of board ids and a solved count. addBoards fills the list from CSV. setSolvedQuantity
 * compares the count against that list and switches the group to Passed on equality, so boards
 * must be added first. With no boards, a solved count of 0 already marks the group passed.
 */
using UnityEngine;

using System;
using System.Collections.Generic;


public enum HeroState {Locked, Unlocked, Passed}

[Serializable]
public class HeroGroup {
    [SerializeField]
    int singleBoardAward = 10;
    [SerializeField]
    int superAward = 100;
    [SerializeField]
    int groupId;
    [SerializeField]
    string heroName;
    [SerializeField]
    string attributeName;
    [SerializeField]
    Sprite avatarSad;
    [SerializeField]
    Sprite avatarHappy;
    [SerializeField]
    Sprite avatarSwing;
    [SerializeField]
    Sprite attributeSmall;
    [SerializeField]
    Sprite attributeLarge;

    /// <summary>
    /// Kept free of duplicates by addSingleToBoards.
    /// </summary>
    List<string> boards = new List<string>();

    int solvedQuantity = 0;
    /// <summary>
    /// Starts as Locked, the enum's first value, until set.
    /// </summary>
    HeroState state;

    bool allBoardsPassed = false;
    string firstBoardToPass;
    



    public int getSingleBoardAward() {
        return singleBoardAward;
    }
    public int getSuperAward() {
        return superAward;
    }

    void addSingleToBoards(string boardId) {
        if (boards.Contains(boardId)) {
            return;
        }
        boards.Add(boardId);
    }

    /// <summary>
    /// Only the exact equality sets Passed; the flag and state are never reverted here, so lowering
    /// the count afterwards leaves the group passed.
    /// </summary>
    public void setSolvedQuantity(int value) {
        solvedQuantity = value;

        if (solvedQuantity == getBoardsQuantity()) {
            allBoardsPassed = true;
            state = HeroState.Passed;
        }
    }

    public bool isAllBoardsPassed() {
        return allBoardsPassed;
    }

    public void setFirstBoardToPass(string boardId) {
        firstBoardToPass = boardId;
    }

    public void setHeroState(HeroState newState) {
        state = newState;
    }
    public HeroState getHeroState() {
        return state;
    }


    /// <summary>
    /// Splits on commas without trimming, so "a, b" yields the distinct ids "a" and " b". Repeats
    /// are skipped, and an empty string adds "" as an id.
    /// </summary>
    public void addBoards(string boardsCSV) {
        char[] splitter = { ',' };
        string[] records = boardsCSV.Split(splitter);
        foreach (string record in records) {
            addSingleToBoards(record);
        }
    }

    


    public int getGroupId() {
        return groupId;
    }
    public string getHeroName() {
        return heroName;
    }
    public string getAttributeName() {
        return attributeName;
    }
    /// <summary>
    /// Returns the live list, so changes made by a caller alter this group's board count.
    /// </summary>
    public List<string> getBoards() {
        return boards;
    }
    public int getBoardsQuantity() {
        return boards.Count;
    }
    public int getSolvedQuantity() {
        return solvedQuantity;
    }
    public Sprite getAvatarSad() {
        return avatarSad;
    }
    public Sprite getAvatarHappy() {
        return avatarHappy;
    }

    public Sprite getAvatarSwing() {
        return avatarSwing;
    }
    public Sprite getAttributeSmall() {
        return attributeSmall;
    }
    public Sprite getAttributeLarge() {
        return attributeLarge;
    }
    

    /// <summary>
    /// Formats as "&lt;groupId&gt; &lt;heroName&gt; boards: &lt;count&gt;", for example "3 Name
    /// boards: 5".
    /// </summary>
    public string ToString() {
        return groupId + " " + heroName + " boards: " + getBoardsQuantity();
    }
}
