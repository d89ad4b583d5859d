/// <summary>
/// Pairs a start and end Place, each copied into a new Place so later changes to the passed places
/// do not affect this move.
/// </summary>
public class SubMove 
{
	private Place startPlace;
	private Place endPlace;

	public SubMove(Place start, Place end)
	{
		startPlace = new Place(start.Row,start.Col);
		endPlace = new Place(end.Row,end.Col);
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
	/// The signs differ between the two methods. Moving from row 2, column 5 to row 4, column 3
	/// gives a column diff of 5 minus 3 = 2 and a row diff of 4 minus 2 = 2.
	/// </summary>
	public int getColumnDiff()
	{
		return (startPlace.Col - endPlace.Col);
	}
	
	public int getRowDiff()
	{
		return (endPlace.Row - startPlace.Row);
	}
}
