/*
 * Lets a test pick a board through LevelManager, load the Board_Physics scene, and play it with
 * drag commands. solution() reads the first stored solution of the current level from
 * Resources/Solves. drag() turns each board place into the on-screen position of the dot there,
 * using dot() and screen(), and sends all of them as one drag command. live, text and active query
 * only objects that are active in the hierarchy.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityPlayer;

// Helpers for a board: the test chooses it through LevelManager as the menu does, and plays it with drags.
public abstract class BoardGameTest : GameTest
{
    protected void openBoard(int hero, int board, bool howToSeen = true)
    {
        // The game boots only when no LevelManager exists yet, so a test that has already started,
        // or has seeded a save, keeps that state.
        if (LevelManager.Instance == null) start("wait 8");
        // Passing false leaves the gameplay tutorial undone, so the HowTo window shows when the
        // board loads.
        LevelManager.Instance.getTeacherStates().GamePlayTutorialDone = howToSeen;
        LevelManager.Instance.setGamePlayBanner(false);
        LevelManager.Instance.setActualHero(LevelManager.Instance.getHeroGroupById(hero));
        LevelManager.Instance.setBoardFromActHeroOrChestGroup(board);
        SceneManager.LoadScene("Board_Physics");
        // The wait gives the scene time to load before any dot is looked up.
        run("wait 1");
    }

    protected List<Move> solution()
    {
        string id = LevelManager.Instance.getActualLevel().Id;
        // Only the first solution is used, and this throws when the level has no Solves resource.
        return JsonConvert.DeserializeObject<List<Solution>>(Resources.Load<TextAsset>("Solves/" + id).text)[0].solutionMoves;
    }

    protected static IEnumerable<T> live<T>() where T : Component
    {
        return Player.allObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c != null);
    }

    // the dot (of a board or of the tutorial) now at this place
    protected static Component dot(int row, int col)
    {
        foreach (GameObject g in Player.allObjects().Where(g => g.activeInHierarchy))
        {
            Dot d = g.GetComponent<Dot>();
            // Cleared dots can stay in the hierarchy, so IsAvail decides which one counts; a Dot
            // is checked before a DotTut on the same object.
            if (d != null && d.IsAvail() && d.getRow() == row && d.getCol() == col) return d;
            DotTut t = g.GetComponent<DotTut>();
            if (t != null && t.IsAvail() && t.getRow() == row && t.getCol() == col) return t;
        }
        throw new System.InvalidOperationException("no dot at " + row + "," + col);
    }

    protected static string screen(Component c)
    {
        Vector3 s = Camera.main.WorldToScreenPoint(c.transform.position);
        // The coordinates are truncated to whole pixels, so (540.7, 1200.2) becomes "540 1200".
        return (int)s.x + " " + (int)s.y;
    }

    // a drag through the dots at these places, in this order
    protected void drag(IEnumerable<Place> places)
    {
        // Every dot position is resolved before the command runs, and the fixed 2-second wait lets
        // the move settle before the next lookup.
        run("drag " + string.Join(" ", places.Select(p => screen(dot(p.Row, p.Col)))), "wait 2");
    }

    /// <summary>
    /// The label text must parse as a plain integer, or int.Parse throws.
    /// </summary>
    protected int remainMoves { get { return int.Parse(text("remainMovesText")); } }

    protected static string text(string name)
    {
        return live<TMPro.TMP_Text>().First(t => t.name == name).text;
    }

    protected static GameObject active(string name)
    {
        // Returns null when no active object has the name, which the tests check with Null and
        // NotNull.
        return Player.allObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }
}
