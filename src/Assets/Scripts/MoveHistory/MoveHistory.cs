/*
 * Records one move: copies of its start and end places, the sub-moves added in order, and start
 * and end times that the caller sets. The copies keep later changes to the passed-in Place objects
 * out of this record.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveHistory
{
    private List<SubMove> subMoves = new List<SubMove>();

    private float startMoveTime;

    private float endMoveTime;

    private Place startPlace;

    private Place endPlace;

    public MoveHistory(Place start, Place end)
    {
        startPlace = new Place(start.Row, start.Col);
        endPlace = new Place(end.Row, end.Col);
    }

    public void addSubMove(SubMove subMoveToAdd)
    {
        subMoves.Add(subMoveToAdd);
    }

    public List<SubMove> getSubMoves()
    {
        return subMoves;
    }

    public void setStartMoveTime(float value)
    {
        startMoveTime = value;
    }

    public void setEndMoveTime(float value)
    {

        endMoveTime = value;
    }

    public float getStartMoveTime()
    {
        return startMoveTime;
    }

    public float getEndMoveTime()
    {
        return endMoveTime;
    }

    public Place getStartPlace()
    {
        return startPlace;
    }

    public Place getEndPlace()
    {
        return endPlace;
    }

    /// <summary>
    /// The two differences run in opposite directions: from (2,5) to (4,3) the column diff is 5-3=2
    /// and the row diff is 4-2=2.
    /// </summary>
    public int getColumnDiff()
    {
        return (startPlace.Col- endPlace.Col);
    }

    public int getRowDiff()
    {
        return (endPlace.Row - startPlace.Row);
    }

    /// <summary>
    /// The duration is endMoveTime minus startMoveTime; both stay 0 until set.
    /// </summary>
    public string ToString()
    {

        return startPlace.ToString() + " -> " + endPlace.ToString() + " time:" + (endMoveTime - startMoveTime);
    }
}
