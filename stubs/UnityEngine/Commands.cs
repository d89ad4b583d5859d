// Stand-in for the phone's touch screen and the scenes' button wiring: typed commands, one a line, each
// printing what it did. wait S | press Type.method [arg] | click Name | tap X Y | drag X1 Y1 X2 Y2 [...] |
// swipe X1 Y1 X2 Y2 S | back | offline | online | show | quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using HedgehogTeam.EasyTouch;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    public static class Commands
    {
        const int FramesPerSegment = 6;

        /// <summary>Lines the start adds to `show` (the game's own state that no text shows).</summary>
        public static readonly List<Func<IEnumerable<string>>> showExtras = new List<Func<IEnumerable<string>>>();

        internal static bool fingerDown;
        internal static Vector2 fingerPos;

        public static void run(TextReader input)
        {
            string line;
            while (!Player.quitRequested && (line = input.ReadLine()) != null) execute(line);
        }

        public static void execute(string line)
        {
            string[] w = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            Console.WriteLine("> " + string.Join(" ", w));
            if (w[0] == "press" || w[0] == "click" || w[0] == "tap" || w[0] == "drag" || w[0] == "swipe" || w[0] == "back") Player.returnToApp();
            try
            {
                switch (w[0])
                {
                    case "wait": Player.runSeconds(num(w[1])); say("waited " + w[1] + " s"); break;
                    case "press": press(w[1], w.Length > 2 ? w[2] : null); break;
                    case "click": click(w[1]); break;
                    case "tap": touch(new[] { point(w, 1), point(w, 1) }, 1); break;
                    case "drag": touch(Enumerable.Range(0, (w.Length - 1) / 2).Select(i => point(w, 1 + 2 * i)).ToArray(), FramesPerSegment); break;
                    case "swipe": touch(new[] { point(w, 1), point(w, 3) }, Math.Max(1, (int)Math.Round(num(w[5]) / Player.FrameTime))); break;
                    case "back": Player.escapeDown = true; Player.runFrame(); say("back key"); break;
                    case "offline": Application.online = false; say("offline"); break;
                    case "online": Application.online = true; say("online"); break;
                    case "show": show(); break;
                    case "quit": Player.quitRequested = true; break;
                    default: say("unknown command: " + w[0]); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                say("bad command: " + line);
            }
        }

        static void say(string text) { Console.WriteLine(text); }

        static float num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static Vector2 point(string[] w, int i) { return new Vector2(num(w[i]), num(w[i + 1])); }

        static void press(string target, string arg)
        {
            int dot = target.LastIndexOf('.');
            string typeName = target.Substring(0, dot);
            string methodName = target.Substring(dot + 1);
            Component c = Player.findActive(typeName);
            if (c == null)
            {
                say("press: no active " + typeName + " in this scene (a scene's button reaches only the scene's own objects)");
                return;
            }
            int args = arg == null ? 0 : 1;
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args);
            if (m == null)
            {
                say("press: " + typeName + " has no public " + methodName + " with " + args + " argument(s)");
                return;
            }
            object[] values = args == 0 ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            Player.runFrame(() => Player.guard(() => m.Invoke(c, values)));
            say("pressed " + target + (arg == null ? string.Empty : " " + arg));
        }

        static void click(string name)
        {
            Button button = Player.allObjects().Where(g => g.name == name && g.activeInHierarchy)
                .Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null);
            if (button == null)
            {
                say("click: no active button " + name);
                return;
            }
            if (button.onClick.empty)
            {
                say("click: " + name + " has no action set by the code (press reaches the scene's handlers)");
                return;
            }
            bool pressed = false;
            Player.runFrame(() => pressed = button.press());
            say(pressed ? "clicked " + name : "click: " + name + " is not interactable");
        }

        /// <summary>Finger down at the first point, through the others (frames per segment), then up.</summary>
        static void touch(Vector2[] points, int framesPerSegment)
        {
            GameObject picked = EasyTouch.pick(points[0]);
            fingerDown = true;
            fingerPos = points[0];
            Player.runFrame();
            Player.runFrame();
            for (int i = 1; i < points.Length; i++)
            {
                for (int f = 1; f <= framesPerSegment; f++)
                {
                    float t = (float)f / framesPerSegment;
                    fingerPos = new Vector2(points[i - 1].x + (points[i].x - points[i - 1].x) * t, points[i - 1].y + (points[i].y - points[i - 1].y) * t);
                    Player.runFrame();
                }
            }
            fingerDown = false;
            Player.runFrame();
            Player.runFrame();
            say("touched " + string.Join(" -> ", points.Select(p => (int)p.x + "," + (int)p.y)) + (picked != null ? " (first on " + picked.name + ")" : string.Empty));
        }

        static void show()
        {
            say("scene: " + Player.activeScene);
            Camera cam = Camera.main;
            foreach (GameObject go in Player.allObjects())
            {
                if (!go.activeInHierarchy) continue;
                TMP_Text tmp = go.GetComponent<TMP_Text>();
                Text uiText = go.GetComponent<Text>();
                string text = tmp != null ? tmp.text : uiText != null ? uiText.text : null;
                if (!string.IsNullOrEmpty(text)) say("  " + go.name + ": " + text.Replace("\n", " "));
                Animator animator = go.GetComponent<Animator>();
                if (animator != null && animator.enabled) say("  [animator] " + go.name + " in state " + animator.state);
                Collider2D col = go.GetComponent<Collider2D>();
                if (col != null && col.enabled && cam != null)
                {
                    Vector3 s = cam.WorldToScreenPoint(go.transform.position);
                    say("  [touch] " + go.name + " at " + (int)Math.Round(s.x) + "," + (int)Math.Round(s.y));
                }
            }
            foreach (Func<IEnumerable<string>> extra in showExtras)
            {
                foreach (string l in extra()) say("  " + l);
            }
        }
    }
}
