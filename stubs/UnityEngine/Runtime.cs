// Stand-in for the Unity engine: Time, Input, Debug, Application, PlayerPrefs, SceneManager, Resources,
// Screen, Cursor and the inspector attributes. Input is set from outside (host, tests); PlayerPrefs are kept
// in a file under Application.persistentDataPath; SceneManager and Resources ask the host through Engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's runtime statics with plain fields that the host sets and reads. Input keeps
    /// a pressed name for exactly one frame and keeps an axis value until it is set again.
    /// PlayerPrefs caches a tab-separated file and rewrites it on every set, while scene loading
    /// and Resources are passed to Engine.
    /// </summary>
    public static class Time
    {
        public static float time, deltaTime, unscaledDeltaTime, realtimeSinceStartup;
        public static float fixedDeltaTime = Engine.FrameStep;
        public static float timeScale = 1f;
        public static int frameCount;
        internal static void Reset() { time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0; timeScale = 1f; frameCount = 0; fixedDeltaTime = Engine.FrameStep; }
    }

    public enum KeyCode { None, Return, Escape, Space, UpArrow, DownArrow, LeftShift, RightShift, J, V }

    public static class Input
    {
        static readonly HashSet<string> pending = new HashSet<string>(), down = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>Presses a key ("down", "return", "j", "joystick button 0") or a button ("Cancel") for the next frame.</summary>
        public static void Press(string name) { pending.Add(name.ToLowerInvariant()); }
        /// <summary>Holds an axis ("Vertical", "Horizontal") at a value until it is set again.</summary>
        public static void SetAxis(string name, float value) { axes[name] = value; }

        /// <summary>
        /// A press shows in GetKeyDown and GetButtonDown for one frame only, and buttons are
        /// matched by their name rather than mapped through an input manager as in Unity.
        /// </summary>
        internal static void BeginFrame() { down.Clear(); down.UnionWith(pending); pending.Clear(); }
        internal static void EndFrame() { down.Clear(); }

        static string Name(KeyCode k)
        {
            switch (k)
            {
                case KeyCode.UpArrow: return "up";
                case KeyCode.DownArrow: return "down";
                case KeyCode.LeftShift: return "left shift";
                case KeyCode.RightShift: return "right shift";
                default: return k.ToString().ToLowerInvariant();
            }
        }
        public static bool GetKeyDown(KeyCode key) => down.Contains(Name(key));
        public static bool GetKeyDown(string name) => down.Contains(name.ToLowerInvariant());
        public static bool GetButtonDown(string name) => down.Contains(name.ToLowerInvariant());
        public static bool GetMouseButtonDown(int button) => down.Contains("mouse " + button);
        /// <summary>
        /// An axis that was never set gives 0, where Unity throws for an axis it does not define; a
        /// set value comes back unchanged, without the smoothing Unity applies.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
    }

    public static class Debug
    {
        /// <summary>Where the log goes; the host prints it, tests may read it.</summary>
        public static Action<string> Sink = Console.WriteLine;
        public static void Log(object message) => Sink?.Invoke(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Sink?.Invoke("Warning: " + message);
        public static void LogError(object message) => Sink?.Invoke("Error: " + message);
        public static void LogException(Exception ex) => Engine.LogException(ex);
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>Addresses opened by OpenURL, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "fitness-race-data");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static NetworkReachability internetReachability =>
            string.IsNullOrEmpty(Environment.GetEnvironmentVariable(Networking.UnityWebRequest.BackendVariable))
                ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("[engine] open URL: " + url); }
        public static bool QuitRequested;
        /// <summary>
        /// Only sets a flag, whereas Unity closes the player.
        /// </summary>
        public static void Quit() { QuitRequested = true; Debug.Log("[engine] quit"); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        int i = line.IndexOf('\t');
                        if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                    }
                return values;
            }
        }
        /// <summary>
        /// Every set writes the whole file, where Unity writes on Save or on quit.
        /// </summary>
        static void Put(string key, string v) { Values[key] = v; Save(); }
        public static void Save() => File.WriteAllLines(FilePath, Values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value)));
        /// <summary>Forgets the cached values, so the file is read again (a new start of the program).</summary>
        public static void Reload() { values = null; }

        public static void SetInt(string key, int v) => Put(key, "i" + v.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float v) => Put(key, "f" + v.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string v) => Put(key, "s" + v);
        public static int GetInt(string key, int d = 0) => Values.TryGetValue(key, out var v) && v[0] == 'i' ? int.Parse(v.Substring(1), CultureInfo.InvariantCulture) : d;
        public static float GetFloat(string key, float d = 0f) => Values.TryGetValue(key, out var v) && v[0] == 'f' ? float.Parse(v.Substring(1), CultureInfo.InvariantCulture) : d;
        public static string GetString(string key, string d = "") => Values.TryGetValue(key, out var v) && v[0] == 's' ? v.Substring(1) : d;
        public static bool HasKey(string key) => Values.ContainsKey(key);
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.Resources.TryGetValue(path, out var o) ? o : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values, not the real display size.
        /// </summary>
        public static int width = 1920, height = 1080;
        public static int sleepTimeout;
    }
    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int a, int b) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string name) => Engine.LoadScene(name);
        /// <summary>
        /// The index goes to the host as text, by the same path as a scene name, while Unity loads
        /// the scene with that build index.
        /// </summary>
        public static void LoadScene(int index) => Engine.LoadScene(index.ToString());
    }
}
