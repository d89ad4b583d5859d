/*
 * Holds a move as an ordered list of board places; only that list is written to JSON, under the
 * key "md". setOrygString copies the places into a private snapshot list and a display string, and
 * moves compare by row and column values rather than by reference.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class Move
{
    [JsonProperty("md")]
    public List<Place> moveDots = new List<Place>();

    [JsonIgnore]
    private List<Place> orygMoveDots = new List<Place>();

    [JsonIgnore]
    private string orygString;

    public void addPlace(Place dotToAdd)
    {
        moveDots.Add(dotToAdd);
    }

    public Move()
    {
    }

    /// <summary>
    /// Appends a copy of each current place to the snapshot and writes 1-based coordinates, so Row
    /// 0, Col 2 becomes " [1,3]".
    /// </summary>
    public void setOrygString()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < moveDots.Count; ++i)
        {
            Place place = moveDots[i];
            orygMoveDots.Add(new Place(place.Row, place.Col));
            sb.Append(" [" + (place.Row + 1) + "," + (place.Col + 1) + "]");
        }
        orygString = sb.ToString();
 
    }

    public bool placeBelongToMove(Place placeToCheck)
    {
        for (int i = 0; i < moveDots.Count; ++i)
        {
            Place place = new Place(moveDots[i].Row,moveDots[i].Col);
            if (place.isTheSame(placeToCheck))
            {
                return true;
            }
        }
        return false;
    }

    public List<Place> getOrygMoveDots()
    {
        return orygMoveDots;
    }

    public string getOrygString()
    {
        return orygString;
    }

    /// <summary>
    /// Order matters: the same places in another order count as a different move.
    /// </summary>
    public bool isTheSame(Move other)
    {
        if (moveDots.Count != other.moveDots.Count) return false;
        int lenght = moveDots.Count;
        for (int i = 0; i < lenght; ++i)
        {
            if (!moveDots[i].isTheSame(other.moveDots[i])) return false;
        }
        return true;
    }

    /// <summary>
    /// Unlike the snapshot string, this keeps the 0-based coordinates from Place.ToString.
    /// </summary>
    public string ToString()
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < moveDots.Count; ++i)
        {
            Place place = moveDots[i];
            sb.Append(place.ToString());
        }
        return sb.ToString();
    }
}
