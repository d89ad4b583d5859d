using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//this is used for sorting position list to compare pos1:3x3, pos2:3x4, pos3:3x7, pos4:4x2, pos5:4x3
public class PlaceComparer : IComparer<Place> {

    public PlaceComparer() {
    }

    public int Compare(Place a, Place b) {

        if (a.Row < b.Row)
            return -1;
        if (a.Row > b.Row)
            return 1;
        if (a.Col < b.Col)
            return -1;
        if (a.Col > b.Col)
            return 1;

        return 0;
    }

}
