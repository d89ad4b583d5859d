/*
 * Stores one falling element's state: its starting coordinates (x, y, fixed at construction), its
 * current coordinates (actX, actY, changed through setters), the neighbouring places on its left
 * and right (either may be null), a chosen fall direction, an end flag, and public destination
 * fields that start at -1. It holds no fall logic; callers read and set these values.
 */
using UnityEngine;

public enum FallDirection {Left, Right}

public class RockFallElem  {

	private int x;
	private int y;
    private int actX;
    private int actY;
    private Place leftPlace;
    private Place rightPlace;
	private bool fallEnded = false;
	public int destCol = -1;
	public int endRow = -1;
	public bool moveForced = false;
	public Dot moveDot;
	private FallDirection fallDir;
	
	public RockFallElem (int x, int y, Place leftPlace, Place rightPlace, Dot moveDot) {
		this.x = x;
		this.y = y;
		this.moveDot = moveDot;
        actX = x;
        actY = y;
        this.leftPlace = leftPlace;
        this.rightPlace = rightPlace;
	}

	public int posX () {
		return x;
	}

	public int posY () {
		return y;
	}

	public int actPosX() {
		return actX;
	}

	public int actPosY() {
		return actY;
	}

	public void setActPosX(int val) {
		actX = val;
	}

    public void setActPosY(int val) {
		actY = val;
	}

	public void setFallEnded() {
		fallEnded = true;
	}

	public bool isFallEnded() {
		return fallEnded;
	}

    public Place getLeftPlace() {
        return leftPlace;
    }

    public Place getRightPlace() {
        return rightPlace;
    }
   

	public void setFallDirection(FallDirection dir) {

		fallDir = dir;
	}

	public FallDirection getFallDir() {
		return fallDir;
	}
    /// <summary>
    /// dirsAvail reports which neighbour places are non-null: BOTH, LEFT, RIGHT or NONE.
    /// </summary>
    public override string ToString() {

        string dirAvail = "NONE";
        if (leftPlace != null && rightPlace != null) dirAvail = "BOTH";
        else if (leftPlace != null) dirAvail = "LEFT";
        else if (rightPlace != null) dirAvail = "RIGHT";

        string txt = "RockFallElem " + x + "," + y + " dir=" + fallDir + " dirsAvail = " + dirAvail;
        return txt;
    }
}
