// Engine stand-in: time, input, resources, preferences, logging and the other engine services the
// game calls. State only: nothing is rendered or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        private static float s_deltaTime;
        private static float s_realtime;
        private static float s_time;

        /// <summary>The frame's length scaled by timeScale.</summary>
        public static float deltaTime { get { return s_deltaTime; } }
        /// <summary>Unscaled seconds since the start; it keeps going while timeScale is 0.</summary>
        public static float realtimeSinceStartup { get { return s_realtime; } }
        public static float time { get { return s_time; } }
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float unscaled)
        {
            s_realtime += unscaled;
            s_deltaTime = unscaled * timeScale;
            s_time += s_deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            s_deltaTime = 0f;
            s_realtime = 0f;
            s_time = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
    }

    public static class Input
    {
        internal static HashSet<KeyCode> s_pending = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        internal static bool s_mouseHeld;
        internal static Vector2 s_mousePosition;
        internal static Touch[] s_touches = new Touch[0];

        /// <summary>True during the frame the key went down.</summary>
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        /// <summary>
        /// Only button 0 is tracked here, so any other button gives false, while Unity also reports
        /// buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_mouseHeld; }
        public static Vector3 mousePosition { get { return s_mousePosition; } }
        public static int touchCount { get { return s_touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }

        internal static void BeginFrame()
        {
            s_down = s_pending;
            s_pending = new HashSet<KeyCode>();
        }

        internal static void EndFrame() { s_down.Clear(); }

        internal static void Reset()
        {
            s_pending.Clear();
            s_down.Clear();
            s_mouseHeld = false;
            s_mousePosition = Vector2.zero;
            s_touches = new Touch[0];
        }
    }

    public class TextAsset : Object
    {
        private readonly string m_text;

        public TextAsset(string text) { m_text = text; }

        public string text { get { return m_text; } }
    }

    public static class Resources
    {
        private static readonly string[] s_extensions = { ".txt", ".json", ".xml", ".bytes" };

        /// <summary>A registered object, else a text file under the Resources folder by path without extension, else null.</summary>
        public static Object Load(string path)
        {
            Object registered = Host.FindResource(path);
            if (registered) return registered;
            foreach (string extension in s_extensions)
            {
                string file = Path.Combine(Host.ResourcesPath, path + extension);
                if (File.Exists(file))
                {
                    TextAsset asset = new TextAsset(File.ReadAllText(file));
                    asset.name = Path.GetFileName(path);
                    return asset;
                }
            }
            return null;
        }

        /// <summary>
        /// The body is empty: Unity frees the asset's memory, while here the object stays as it
        /// was.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    /// <summary>Values kept in a file, so a second run finds what the first one saved.</summary>
    public static class PlayerPrefs
    {
        internal static string s_path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        internal static Dictionary<string, string> s_values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = s_path != null && File.Exists(s_path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(s_path))
                        : new Dictionary<string, string>();
                }
                return s_values;
            }
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Every SetString rewrites the whole file at once, unlike Unity, which keeps values in
            // memory and writes them on Save or on quit.
            Save();
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void Save()
        {
            if (s_path != null) File.WriteAllText(s_path, JsonSerializer.Serialize(Values));
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        /// <summary>Asks the host for a scene; scenes are the engine's content, so the host only records the name.</summary>
        public static void LoadLevel(string name)
        {
            Host.LoadedLevels.Add(name);
            Debug.Log("[ENGINE] Load scene " + name);
        }

        public static void OpenURL(string url)
        {
            Host.OpenedUrls.Add(url);
            Console.WriteLine("[ENGINE] Open " + url);
        }
    }

    public static class Screen
    {
        internal static int s_width;
        internal static int s_height;
        internal static float s_dpi;

        static Screen() { Reset(); }

        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
        public static float dpi { get { return s_dpi; } }

        /// <summary>
        /// Size and dpi are fixed values here unless set through the internal fields, where Unity
        /// reports the real display.
        /// </summary>
        internal static void Reset()
        {
            s_width = 1280;
            s_height = 720;
            s_dpi = 160f;
        }
    }

    public static class SystemInfo
    {
        /// <summary>Megabytes of memory, as the host sets it.</summary>
        public static int systemMemorySize { get { return Host.SystemMemorySize; } }
    }

    public static class LayerMask
    {
        /// <summary>
        /// Layer names come from this fixed table, not from the project's settings as in Unity; an
        /// unknown name gives -1 in both.
        /// </summary>
        private static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Platform", 8 }, { "Collideable", 9 }, { "CameraHint", 10 },
        };

        public static int NameToLayer(string layerName)
        {
            int layer;
            return s_layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }

    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3,
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static FogMode fogMode;
        public static Color fogColor;
        public static float fogDensity;
        public static float fogStartDistance;
        public static float fogEndDistance;

        internal static void Reset()
        {
            fog = false;
            fogMode = FogMode.ExponentialSquared;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogDensity = 0.01f;
            fogStartDistance = 0f;
            fogEndDistance = 300f;
        }
    }

    /// <summary>Global shader values; the renderer would read them, here they are only kept.</summary>
    public static class Shader
    {
        internal static readonly Dictionary<string, Vector4> s_globals = new Dictionary<string, Vector4>();

        public static void SetGlobalVector(string propertyName, Vector4 vec) { s_globals[propertyName] = vec; }

        public static Vector4 GetGlobalVector(string propertyName)
        {
            Vector4 value;
            return s_globals.TryGetValue(propertyName, out value) ? value : new Vector4();
        }
    }

    public static class GUI
    {
        /// <summary>
        /// Nothing is drawn: each call is only recorded on Host, unlike Unity, which draws the
        /// texture during OnGUI.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image)
        {
            Host.GuiDraws.Add(new KeyValuePair<Rect, Texture>(position, image));
        }
    }
}
