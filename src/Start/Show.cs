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
        Commands.showExtras.Add(menuStates);
    }

    // the heroes, boards and chests the menu shows, with their states
    static IEnumerable<string> menuStates()
    {
        foreach (GameObject go in Player.allObjects())
        {
            if (!go.activeInHierarchy) continue;
            BrainHero hero = go.GetComponent<BrainHero>();
            if (hero != null) yield return "hero " + hero.getId() + " " + hero.getState();
            SubBrain board = go.GetComponent<SubBrain>();
            if (board != null) yield return "board " + board.getNum() + " " + board.getState();
            Chest chest = go.GetComponent<Chest>();
            if (chest != null && chest.getId() <= LevelManager.CHESTS_QUANTITY - 1) yield return "chest " + chest.getId() + " " + chest.getState();
        }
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
