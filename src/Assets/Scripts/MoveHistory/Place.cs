/*
 * A row and column pair on the board, serialized to JSON under the short keys "r" and "c" and
 * compared by value in isTheSame.
 */
using Newtonsoft.Json;
using UnityEngine;

[System.Serializable]
public class Place 
{
    [JsonProperty("r")]
    public int Row { get; set; }

    [JsonProperty("c")]

    public int Col { get; set; }

    public Place(int row, int col)
    {
        Row = row;
        Col = col;
    }

    public bool isTheSame(Place other)
    {
        if ((Row == other.Row) && (Col == other.Col))
        {
            return true;
        }
        return false;
    }

    public string ToString()
    {
        return " [" + Row + "," + Col + "]";
    }


}
