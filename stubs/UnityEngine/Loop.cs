// Stand-in for Unity's engine (UnityEngine) frame loop, time, input and scenes: plain C#, no rendering.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    // Host API: the program steps frames itself; nothing here exists in Unity.
    public static class EngineLoop
    {
        internal static readonly List<GameObject> all = new();
        internal static readonly List<Coroutine> routines = new();
        internal static readonly List<(Object obj, double at)> destroys = new();
        internal static int frame;
        internal static double scaled, unscaled;
        internal static bool inStep;
        internal static string nextScene;
        public static event Action<float> Tick;
        public static event Action OnReset;

        static List<MonoBehaviour> Live() => all.Where(g => g.live).SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToList();

        public static void Step(float seconds)
        {
            inStep = true;
            frame++;
            Time.unscaledDeltaTime = seconds;
            // No cap by Time.maximumDeltaTime, unlike Unity: a long step gives its whole length as
            // deltaTime.
            Time.deltaTime = seconds * Time.timeScale;
            scaled += Time.deltaTime;
            unscaled += seconds;
            Input.NextFrame();
            foreach (var b in Live())
            {
                if (b.on && !b.started && b.readyFrame < frame)
                {
                    b.started = true;
                    if (b.Send("Start") is System.Collections.IEnumerator e)
                    {
                        b.StartCoroutine(e);
                    }
                }
            }
            // Only Update and OnGUI are sent each frame, never FixedUpdate or LateUpdate as in
            // Unity.
            Send("Update");
            foreach (var r in routines.ToArray())
            {
                if (r.owner.dead || !r.owner.gameObject.live)
                {
                    routines.Remove(r);
                }
                else if (!r.done && r.frame < frame && r.ready())
                {
                    r.Advance();
                }
            }
            Tick?.Invoke(Time.deltaTime);
            Send("OnGUI");
            GUILayout.Clear();
            foreach (var g in all.Where(g => g.live).SelectMany(g => g.comps.OfType<GridLayoutGroup>()).ToList())
            {
                g.Layout();
            }
            var due = destroys.Where(d => d.at <= scaled + 1e-6).ToList();
            destroys.RemoveAll(due.Contains);
            due.ForEach(d => Object.DestroyImmediate(d.obj));
            inStep = false;
            if (nextScene != null)
            {
                SceneManagement.SceneManager.Load();
            }
        }

        internal static void Send(string message, bool unstarted = false)
        {
            foreach (var b in Live())
            {
                if (b.on && (b.started || unstarted) && !b.dead)
                {
                    b.Send(message);
                }
            }
        }

        public static void Reset()
        {
            foreach (var g in all.Where(g => g.transform.parent == null).ToList())
            {
                Object.DestroyImmediate(g);
            }
            all.Clear();
            routines.Clear();
            destroys.Clear();
            nextScene = null;
            inStep = false;
            Resources.assets.Clear();
            SceneManagement.SceneManager.scenes.Clear();
            Input.Clear();
            GUILayout.Clear();
            RemoteSettings.values.Clear();
            Time.timeScale = 1;
            OnReset?.Invoke();
        }

    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time => (float)EngineLoop.scaled;
        public static float timeScale { get; set; } = 1;
    }

    public static class Input
    {
        static Vector3 mouse;
        static bool held, was, now;
        static HashSet<KeyCode> keys = new(), prev = new(), cur = new();

        // Host API: the state the next Step reads; presses and releases come from the change between frames.
        public static void SetMouse(Vector3 screenPos, bool held)
        {
            mouse = screenPos;
            Input.held = held;
        }

        public static void SetKey(KeyCode key, bool held) => _ = held ? keys.Add(key) : keys.Remove(key);

        internal static void NextFrame()
        {
            was = now;
            now = held;
            prev = cur;
            cur = new HashSet<KeyCode>(keys);
        }

        internal static void Clear()
        {
            keys.Clear();
            held = false;
            NextFrame();
            NextFrame();
        }

        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only button 0 is tracked; Unity also reports the right and middle buttons, which here
        /// always read false.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && now;
        public static bool GetMouseButtonDown(int button) => button == 0 && now && !was;
        public static bool GetMouseButtonUp(int button) => button == 0 && !now && was;
        /// <summary>
        /// KeyCode.Mouse0 is held only when set with SetKey, while in Unity it follows the left
        /// mouse button.
        /// </summary>
        public static bool GetKey(KeyCode key) => cur.Contains(key);
        public static bool GetKeyDown(KeyCode key) => cur.Contains(key) && !prev.Contains(key);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new();

        public static void Register(string path, Object asset) => assets[path] = asset;

        // A registered asset, else a ScriptableObject read from Resources/<path>.json beside the program.
        public static T Load<T>(string path) where T : Object
        {
            if (!assets.TryGetValue(path, out var a))
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T)) || !File.Exists(file))
                {
                    return null;
                }
                a = assets[path] = ScriptableObject.CreateInstance(typeof(T));
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), a);
            }
            return a is GameObject g && typeof(Component).IsAssignableFrom(typeof(T)) ? g.GetComponent<T>() : a as T;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Unlike a Unity player, the program keeps running: this only sends OnApplicationQuit and
        /// saves PlayerPrefs.
        /// </summary>
        public static void Quit()
        {
            EngineLoop.Send("OnApplicationQuit", true);
            PlayerPrefs.Save();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, where Unity's are read-only and give the real screen size.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class RemoteSettings
    {
        internal static readonly Dictionary<string, int> values = new();
        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void Set(string key, int value) => values[key] = value;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        /// <summary>
        /// Draws nothing, where Unity shows the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public class GUIStyle
    {
    }

    public class GUILayoutOption
    {
    }

    public static class GUILayout
    {
        static readonly List<string> presses = new();
        static string typed;

        // Host API: a button press or typed text for the next OnGUI.
        public static void Press(string buttonText) => presses.Add(buttonText);
        public static void Type(string text) => typed = text;

        internal static void Clear()
        {
            presses.Clear();
            typed = null;
        }

        /// <summary>
        /// Nothing is drawn: true only if a press with this exact text was queued, and each queued
        /// press is used once.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) => presses.Remove(text);
        public static string TextField(string text, params GUILayoutOption[] options) => typed ?? text;
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
    }
}
