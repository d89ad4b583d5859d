/*
 * Holds a solution's moves, serialized by Json.NET under the key "sm", and checks whether the
 * moves played so far match its start.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable()]
public class Solution  
{
	[JsonProperty("sm")] public List<Move> solutionMoves = new List<Move>();

	public bool onGoodWay(List<Move> actMoves)
	{
		// Each played move must match the solution move at the same index. An empty played list
		// returns true.
		int numMoves = actMoves.Count;
		bool isOk = true;

		for(int i = 0; i < numMoves; i++)
		{
			if(actMoves[i].isTheSame(solutionMoves[i]) == false)
			{
				isOk = false;
				break;
			}
		}

		return isOk;
	}

	public void showSolution()
	{
		Debug.Log("showSolution count = " + solutionMoves.Count);
		for(int i = 0; i < solutionMoves.Count; i++)
        {
        	Move myMove = solutionMoves[i];
           Debug.Log("Krok " + (i+1) + " - " + myMove.ToString());
        }
	}
}
