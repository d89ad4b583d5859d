/*
 * Holds a board cell (Row, Col) with an availability flag and a growing list of MoveHistory
 * entries. getMoveHistory returns the field's own list, so edits made by callers change this
 * object's history.
 */
using System;
using System.Collections.Generic;

public class PrevPosition
{
    
    public PrevPosition (int row, int col, Boolean avail)
    {
        Row = row;
        Col = col;
        Avail = avail;
    }
    private List<MoveHistory> moveHistory = new List<MoveHistory>();

    public int Row {
        get;
        set;
    }
    public int Col {
        get;
        set;
    }
    public bool Avail {
        get;
        set;
    }

    public void AddMoveHistory(MoveHistory histToAdd) {
        moveHistory.Add(histToAdd);
    }

    public List<MoveHistory> getMoveHistory() {
        return moveHistory;
    }

    public int getMoveHistoryCount() {
        return moveHistory.Count;
    }

    public override string ToString()
    {
        // For example, row 3, col 4, available, with 2 entries gives "3,4 avail=True size=2".
        return Row + "," + Col + " avail=" + Avail + " size=" + moveHistory.Count;
    }
}
