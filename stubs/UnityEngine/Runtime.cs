// Stand-in for the Unity engine (UnityEngine): Time, Input, Screen, Application, SystemInfo, Debug, Resources, GUI, Gizmos, Android.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public static class Input
    {
        static bool down, was;
        public static Vector3 mousePosition { get; private set; }
        internal static void Step(bool mouseDown, Vector3 pos) { was = down; down = mouseDown; mousePosition = pos; }
        internal static void Clear() { down = was = false; mousePosition = Vector3.zero; }
        public static bool GetMouseButton(int b) => b == 0 && down;
        public static bool GetMouseButtonDown(int b) => b == 0 && down && !was;
        public static bool GetMouseButtonUp(int b) => b == 0 && !down && was;
        /// <summary>
        /// Only "Fire1" is known here, and it follows the left mouse button alone; any other name
        /// gives false, where Unity throws for a button not set up in its input manager.
        /// </summary>
        public static bool GetButton(string name) => name == "Fire1" && GetMouseButton(0);
        public static bool GetButtonDown(string name) => name == "Fire1" && GetMouseButtonDown(0);
        public static bool GetButtonUp(string name) => name == "Fire1" && GetMouseButtonUp(0);
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English, French, German, Japanese, Unknown }

    public static class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(Host.PersistentDataPath); return Host.PersistentDataPath; } }
        /// <summary>
        /// A fixed local-network answer in this stub; Unity reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage
        {
            get
            {
                var lang = (Environment.GetEnvironmentVariable("LANG") ?? "").ToLowerInvariant();
                return lang.StartsWith("ja") ? SystemLanguage.Japanese : lang.StartsWith("fr") ? SystemLanguage.French
                     : lang.StartsWith("de") ? SystemLanguage.German : SystemLanguage.English;
            }
        }
        public static void OpenURL(string url) => Host.Report("[url] " + url);
        /// <summary>
        /// Only raises a flag and reports; Unity's Quit ends the player.
        /// </summary>
        public static void Quit() { Host.QuitRequested = true; Host.Report("[quit]"); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Host.PersistentDataPath));
                return Convert.ToHexString(bytes).ToLowerInvariant();
            }
        }
        public static string deviceModel => "PC";
        public static string deviceName => Environment.MachineName;
        public static string operatingSystem => "Linux " + Environment.OSVersion.Version;
    }

    public static class Debug
    {
        public static void Log(object message) => Host.Report(message == null ? "Null" : message.ToString());
        /// <summary>
        /// Warnings and errors come out as plain log lines here, while Unity marks each with its
        /// own log type.
        /// </summary>
        public static void LogWarning(object message) => Log(message);
        public static void LogError(object message) => Log(message);
    }

    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(Host.ResourcesRoot, path);
            string name = Path.GetFileName(path);
            foreach (var ext in new[] { ".json", ".txt", ".bytes", ".wav", ".png", ".jpg" })
            {
                if (!File.Exists(file + ext)) continue;
                Object o = ext == ".wav" ? new AudioClip(File.ReadAllBytes(file + ext))
                         : ext == ".png" || ext == ".jpg" ? new Texture(File.ReadAllBytes(file + ext))
                         : new TextAsset(File.ReadAllBytes(file + ext));
                o.name = name;
                if (type.IsInstanceOfType(o)) return o;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        public TextAsset(byte[] data) { bytes = data; }
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public int width, height;
        // Size from the PNG header when there is one, else a blank texture.
        internal Texture(byte[] png)
        {
            if (png == null || png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G') return;
            width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
        }
    }
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class AnimationState { public string name; public float speed = 1f, time, length; public bool enabled; }
    public enum QueueMode { CompleteOthers, PlayNow }

    public sealed class GUILayoutOption { }
    public static class GUI
    {
        public static void Label(Rect r, string text) => Host.GuiLabels.Add(text);
        /// <summary>
        /// The rectangle is ignored and only Host.PressButton makes it return true; Unity's button
        /// answers real clicks inside the rectangle.
        /// </summary>
        public static bool Button(Rect r, string text) => GUILayout.Button(text);
        /// <summary>
        /// Returns the value clamped and never moves it; Unity's slider also changes it when
        /// dragged.
        /// </summary>
        public static float HorizontalSlider(Rect r, float value, float min, float max) => Mathf.Clamp(value, Math.Min(min, max), Math.Max(min, max));
    }
    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) => Host.GuiLabels.Add(text);
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Host.GuiLabels.Add(text);
            if (Host.PressButton == null || Host.PressButton != text) return false;
            Host.PressButton = null;
            return true;
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static readonly List<(Vector3 from, Vector3 to, Color color)> Lines = new List<(Vector3, Vector3, Color)>();
        public static void DrawLine(Vector3 from, Vector3 to) => Lines.Add((from, to, color));
    }

    public class AndroidJavaClass
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }
        public void CallStatic(string method, params object[] args) => Host.Report("[java] " + className + "." + method + "(" + string.Join(", ", args ?? new object[0]) + ")");
    }
}
