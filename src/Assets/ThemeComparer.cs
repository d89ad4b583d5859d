/*
 * Orders themes by ascending orderId. Equal ids compare as 0, so their relative order is left to
 * the sort.
 */
using System.Collections.Generic;

public class ThemeComparer : IComparer<Theme>
{
	public int Compare(Theme a, Theme b)
    {
    	if(a.getOrderId() < b.getOrderId())
        {
            return -1;
        }
        if(a.getOrderId() > b.getOrderId())
        {
            return 1;
        }

        return 0;
    }

}
