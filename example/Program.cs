/*
 * Runs the game headless from typed lines. Boot registers the six scene builders, hooks touch
 * input before each frame and pacing after it, and loads scene 0. Main passes each stdin line to
 * Execute until quit is requested or input ends. Execute turns commands into input state, frames
 * or printouts. Tap clicks a named active button or calls a public method of the same name on a
 * running script.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;

/// The host's part: builds each scene in code, runs the frame loop and takes the user's taps and
/// touches as typed lines (see README).
public static class Host
{
    /// <summary>
    /// The current touch, or null when no finger is down; the BeforeFrame hook hands it to Input
    /// every frame.
    /// </summary>
    static Vector2? finger;
    static readonly Stopwatch clock = new Stopwatch();
    /// <summary>
    /// Frames run since Boot; together with the clock, it tells Pace how far ahead of wall time the
    /// game is.
    /// </summary>
    static double frames;

    /// With Paced set, frames keep step with the wall clock, as a game's do.
    public static bool Paced;

    public static void Main(string[] args)
    {
        Paced = true;
        Boot(args.Length > 0 ? args[0] : "game.prefs");
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) Execute(line);
        // If input ends without a quit request, the application is still quit.
        if (!Engine.QuitRequested) Application.Quit();
    }

    public static void Boot(string prefsFile)
    {
        Engine.Reset();
        PlayerPrefs.UseFile(prefsFile);
        finger = null;
        Engine.RegisterScene(0, BootScene.Build);
        Engine.RegisterScene(1, MenuScene.Build);
        Engine.RegisterScene(2, MatchScene.Build);
        Engine.RegisterScene(3, BracketScene.Build);
        Engine.RegisterScene(4, LobbyScene.Build);
        Engine.RegisterScene(5, Application.Quit);
        Engine.BeforeFrame += () => Input.SetTouch(finger);
        Engine.AfterFrame += Pace;
        clock.Restart();
        frames = 0;
        Engine.LoadScene(0);
    }

    static void Pace()
    {
        frames++;
        if (!Paced) return;
        // At a frame rate of 60, frame 120 is due at 2.0 s, so a clock reading of 1.95 s means a
        // 0.05 s sleep. When the game runs behind, it never sleeps.
        double ahead = frames / Engine.FrameRate - clock.Elapsed.TotalSeconds;
        if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public static void Execute(string line)
    {
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        // If more than 0.1 s passed idle between lines, the frame count jumps to the clock, so
        // Pace does not run the backlog unslept.
        if (Paced && clock.Elapsed.TotalSeconds - frames / Engine.FrameRate > 0.1) frames = clock.Elapsed.TotalSeconds * Engine.FrameRate;
        switch (w[0])
        {
            case "tap": Tap(w[1], w.Length > 2 ? w[2] : null); break;
            case "touch": finger = new Vector2(F(w[1]), F(w[2])); break;
            case "release": finger = null; break;
            case "mouse": Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0); break;
            // A key press also runs one frame so the press gets seen.
            case "key": Input.PressKey(w[1]); Engine.Frame(1f / Engine.FrameRate); break;
            case "wait": Engine.Run(F(w[1])); break;
            case "show": Show(); break;
            case "quit": Application.Quit(); break;
            case "swipe":
                var from = new Vector2(F(w[1]), F(w[2]));
                var to = new Vector2(F(w[3]), F(w[4]));
                // The step count is the duration times the frame rate, with at least one step. At
                // 60 fps, 0.5 s gives 30 frames, and the finger reaches "to" on the last one and
                // stays there.
                int n = Math.Max(1, (int)Math.Round(F(w[5]) * Engine.FrameRate));
                for (int i = 1; i <= n && !Engine.QuitRequested; i++)
                {
                    finger = from + (to - from) * (i / (float)n);
                    Engine.Frame(1f / Engine.FrameRate);
                }
                break;
            default: Console.WriteLine("unknown line: " + line); break;
        }
    }

    /// A UI button bound to a public method of an active script; the open scene's scripts come
    /// before the ones kept from earlier scenes.
    public static void Tap(string method, string arg)
    {
        // When an argument is given, button lookup is skipped and only script methods are tried.
        Button button = arg == null ? Engine.Objects().Where(g => g.name == method && g.activeInHierarchy).Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null) : null;
        if (button != null) { button.onClick.Invoke(); return; }
        // OrderBy on a bool puts false first, so scripts of the open scene come before kept ones.
        // The sort is stable, so engine order holds within each group.
        foreach (MonoBehaviour mb in Engine.RunningScripts().OrderBy(Kept).ToList())
        {
            MethodInfo m = mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(x => x.Name == method && x.DeclaringType.Assembly == mb.GetType().Assembly && x.GetParameters().Length == (arg == null ? 0 : 1));
            if (m == null) continue;
            // The argument text is converted with the invariant culture to the parameter's type,
            // for example "2" to the int 2.
            object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            try { m.Invoke(mb, args); }
            catch (TargetInvocationException e) { UnityEngine.Debug.LogException(e.InnerException); }
            return;
        }
        Console.WriteLine("no button for " + method);
    }

    static bool Kept(MonoBehaviour mb) => Engine.IsKept(mb.gameObject);

    /// Prints the active objects under each canvas, indented, with their text or sprite.
    public static void Show()
    {
        foreach (GameObject root in Engine.Roots().Where(r => r.activeInHierarchy && r.name.EndsWith("Canvas")))
            Print(root.transform, 0);
        foreach (var (texture, alpha) in GUI.Drawn)
            if (alpha > 0) Console.WriteLine("overlay " + texture?.name + " alpha " + alpha.ToString("0.00", CultureInfo.InvariantCulture));
    }

    static void Print(Transform t, int depth)
    {
        if (!t.gameObject.activeSelf) return;
        // Direct children of a canvas that lie off-screen horizontally are skipped, along with
        // everything under them.
        if (depth == 1 && (t.position.x < 0 || t.position.x > Screen.width)) return;
        string label = t.GetComponent<Text>() is Text text ? ": \"" + text.text + "\"" : t.GetComponent<Image>() is Image img && img.sprite != null ? ": [" + img.sprite.name + "]" : "";
        Console.WriteLine(new string(' ', depth * 2) + t.name + label);
        foreach (Transform child in t) Print(child, depth + 1);
    }
}
