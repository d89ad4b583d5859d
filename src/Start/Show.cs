using System.Collections.Generic;
using UnityEngine;
using UnityPlayer;

// What `show` prints of the game's own state, beside the texts and touchable objects.
public static partial class Scenes
{
    static void showExtras()
    {
        Commands.showExtras.Clear();
        Commands.showExtras.Add(dots);
    }

    static IEnumerable<string> dots()
    {
        Camera cam = Camera.main;
        foreach (GameObject go in Player.allObjects())
        {
            Dot dot = go.GetComponent<Dot>();
            if (dot == null || !go.activeInHierarchy || !dot.IsAvail()) continue;
            Vector3 s = cam.WorldToScreenPoint(go.transform.position);
            yield return "dot " + dot.getRow() + "," + dot.getCol() + " colour " + dot.getColor() + " at " + (int)s.x + "," + (int)s.y;
        }
    }
}
