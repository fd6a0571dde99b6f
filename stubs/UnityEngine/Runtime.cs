// A plain stand-in for the engine, written for this game: time, IMGUI labels, the screen, scenes,
// saved settings, resources, the log and the program's settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// The host runs fixed frames; deltaTime is the frame scaled by timeScale.
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance(float frame)
        {
            frameCount++;
            unscaledDeltaTime = frame; unscaledTime += frame;
            deltaTime = frame * timeScale; time += deltaTime;
        }
    }

    public enum TextAnchor { UpperLeft, MiddleCenter, MiddleRight }
    public enum FontStyle { Normal, Bold, Italic }
    public class GUIStyleState { public Color textColor; }
    public class GUIStyle
    {
        public TextAnchor alignment;
        public FontStyle fontStyle;
        public int fontSize;
        public bool wordWrap;
        public GUIStyleState normal = new();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment; fontStyle = other.fontStyle; fontSize = other.fontSize; wordWrap = other.wordWrap;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }
    }
    public class GUISkin { public Font font; public GUIStyle label = new(); }

    /// Labels are recorded for the frame; textures draw nothing.
    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;
        public static GUISkin skin { get; } = new();
        public static void Label(Rect position, string text, GUIStyle style) => Host.Labels.Add((position, text));
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class QualitySettings
    {
        public static string[] names { get; } = { "Low", "Medium", "High" };
        public static int level { get; private set; }
        public static void SetQualityLevel(int index) => level = index;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }

    /// Floats kept in a file beside the build, or where PLAYERPREFS_FILE points.
    public static class PlayerPrefs
    {
        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? System.IO.Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
        static Dictionary<string, string> Read() => File.Exists(Path)
            ? File.ReadAllLines(Path).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();
        public static float GetFloat(string key, float defaultValue) =>
            Read().TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
        public static void SetFloat(string key, float value)
        {
            var d = Read();
            d[key] = value.ToString(CultureInfo.InvariantCulture);
            File.WriteAllLines(Path, d.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// An asset named so, when the game ships a file of that name in Resources/ beside the build.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            var dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(dir) || Directory.GetFiles(dir, path + ".*").Length == 0) return null;
            var o = (T)Activator.CreateInstance(typeof(T), true);
            o.name = path;
            return o;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { public int buildIndex; }
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new() { buildIndex = Host.ActiveScene };
        /// Takes effect at the end of the frame: every object is destroyed and the scene built again.
        public static void LoadScene(int sceneBuildIndex) => Host.pendingLoad = sceneBuildIndex;
    }
}
