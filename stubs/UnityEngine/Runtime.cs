// Stand-in for Unity's runtime services that the scripts in src/ call: Time, Screen, Input,
// PlayerPrefs (kept in a file that the host names), Resources (blank placeholder assets),
// Application, Debug and SceneManager. Not Unity; the host sets the device's state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public static class Time
    {
        static float scaledTime, fixedTimeValue, delta;
        static bool inFixed;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }

        public static float time => inFixed ? fixedTimeValue : scaledTime;
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float fixedTime => fixedTimeValue;

        internal static void Reset()
        {
            scaledTime = fixedTimeValue = delta = 0;
            timeScale = 1; fixedDeltaTime = 0.02f; frameCount = 0; inFixed = false;
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            delta = dt * timeScale;
            scaledTime += delta;
        }

        internal static void BeginFixed() { fixedTimeValue += fixedDeltaTime; inFixed = true; }
        internal static void EndFixed() => inFixed = false;
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        static ScreenOrientation orientationValue = ScreenOrientation.LandscapeLeft;
        /// <summary>
        /// Fixed at 1920 by 1080 and changed only by the orientation setter, unlike Unity, which
        /// reports the device's actual resolution.
        /// </summary>
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// Turning the device between landscape and portrait swaps the screen's sides.
        public static ScreenOrientation orientation
        {
            get => orientationValue;
            set
            {
                bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                if (portrait ? width > height : width < height) (width, height) = (height, width);
                orientationValue = value;
            }
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] current = new Touch[0];
        static readonly HashSet<string> keysDown = new HashSet<string>();
        public static Vector3 mousePosition;

        public static Touch[] touches => current;
        public static bool GetKeyDown(string name) => keysDown.Contains(name);

        /// Host: a finger held at this point (null lifts it).
        public static void SetTouch(Vector2? position)
        {
            if (position is Vector2 p)
            {
                // A finger that is set again is always Moved, even at the same point, and lifting
                // it empties touches at once with no Ended touch, unlike Unity, which reports
                // Stationary and Ended phases.
                TouchPhase phase = current.Length == 0 ? TouchPhase.Began : TouchPhase.Moved;
                current = new[] { new Touch { position = p, phase = phase } };
                mousePosition = p;
            }
            else current = new Touch[0];
        }

        /// Host: the key counts as pressed down during the next frame only.
        public static void PressKey(string name) => keysDown.Add(name);

        internal static void EndFrame() => keysDown.Clear();
        internal static void Reset() { current = new Touch[0]; keysDown.Clear(); mousePosition = Vector3.zero; }
    }

    /// Ints and strings kept in memory and written to the file the host names.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        static string file;

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) { ints[key] = value; strings.Remove(key); }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) { strings[key] = value; ints.Remove(key); }
        public static void DeleteAll() { ints.Clear(); strings.Clear(); }

        /// Host: reads the file (a missing file means a first run) and writes to it on Save.
        public static void UseFile(string path)
        {
            DeleteAll();
            file = path;
            if (path == null || !File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                if (parts[0] == "i") ints[parts[1]] = int.Parse(parts[2]);
                else strings[parts[1]] = parts[2];
            }
        }

        public static void Save()
        {
            if (file == null) return;
            File.WriteAllLines(file, ints.Select(p => "i\t" + p.Key + "\t" + p.Value).Concat(strings.Select(p => "s\t" + p.Key + "\t" + p.Value)));
        }
    }

    public class Sprite : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }

    /// No art ships with the scripts: every load gives a blank placeholder asset named after the path.
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static Object Load(string path, Type systemTypeInstance)
        {
            // A path with no asset still gives a new blank asset here, unlike Unity's
            // Resources.Load, which returns null.
            if (!loaded.TryGetValue((path, systemTypeInstance), out Object asset))
            {
                asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
                asset.name = path;
                loaded[(path, systemTypeInstance)] = asset;
            }
            return asset;
        }
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        /// <summary>
        /// Always Android, whatever machine runs the tests, unlike Unity, which reports the
        /// platform the player runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static void LoadLevel(int index) => Engine.RequestLoad(index);
        public static void Quit() => Engine.Quit();
        /// <summary>
        /// Only logs the URL, unlike Unity, which opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[open url] " + url);
    }

    public static class Debug
    {
        /// Every line logged since the last Reset; tests read it.
        public static readonly List<string> Lines = new List<string>();
        public static int ErrorCount { get; private set; }
        public static bool Echo = true;

        static void Write(string line)
        {
            Lines.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogError(object message) { ErrorCount++; Write("Error: " + message); }
        public static void LogException(Exception e) { ErrorCount++; Write("Exception: " + e); }
        /// <summary>
        /// Draws nothing, unlike Unity, which draws the ray in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void ClearLines() { Lines.Clear(); ErrorCount = 0; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.ActiveScene };
    }
}
