using System.Collections.Generic;
using System.Reflection;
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
        Commands.showExtras.Add(centredTheme);
        Commands.showExtras.Add(openWindows);
    }

    // the windows that are open, also those with no text or touch that would show them
    static IEnumerable<string> openWindows()
    {
        foreach (GameObject go in Player.allObjects())
        {
            if (go.activeInHierarchy && go.name.EndsWith("Window")) yield return "window " + go.name + " open";
        }
    }

    // the theme that the themes carousel shows at its centre (the chooser's own), and the panel shown for it
    static IEnumerable<string> centredTheme()
    {
        if (GameObject.Find("CarouselContainer") == null) yield break;
        Theme theme = (Theme)typeof(ThemesChooser).GetField("actShowTheme", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ThemesChooser.Instance);
        yield return "centred theme " + theme.getName() + (theme.isThemeUnlocked() ? " unlocked" : " locked") + (ThemeManager.Instance.getActualTheme() == theme ? ", chosen" : string.Empty);
        foreach (string panel in new[] { "SetThemePanel", "CoinsCashPanel", "CoinsOnlyPanel", "PivotyPanel" })
        {
            if (GameObject.Find(panel) != null) yield return "panel " + panel;
        }
    }

    // the dots of a board (or of the tutorial's board): place, colour and the screen point to touch
    static IEnumerable<string> dots()
    {
        Camera cam = Camera.main;
        foreach (GameObject go in Player.allObjects())
        {
            if (!go.activeInHierarchy) continue;
            if (go.name == "Finger" && go.GetComponent<TutorialManager>() == null && Player.activeScene == "Tutorial")
            {
                Vector3 f = cam.WorldToScreenPoint(go.transform.position);
                yield return "finger at " + (int)f.x + "," + (int)f.y;
            }
            Dot dot = go.GetComponent<Dot>();
            DotTut tut = go.GetComponent<DotTut>();
            if ((dot == null || !dot.IsAvail()) && (tut == null || !tut.IsAvail())) continue;
            Vector3 s = cam.WorldToScreenPoint(go.transform.position);
            string place = dot != null ? dot.getRow() + "," + dot.getCol() + " colour " + dot.getColor() : tut.getRow() + "," + tut.getCol() + " colour " + tut.getColor();
            yield return "dot " + place + " at " + (int)s.x + "," + (int)s.y;
        }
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
}
