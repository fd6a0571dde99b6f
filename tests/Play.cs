using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example's level on the stand-in and drives it as a player would.</summary>
static class Play
{
    static readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Environment.ProcessId + ".txt");
    static Play() { Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefs); Host.Scenes[0] = Level.Build; }

    public static GameManager Gm => GameManager.I;
    public static FlamePlayer P => GameManager.I.player;
    public static Flame F => P.flame;

    /// The title screen, with no settings saved.
    public static void Title() { File.Delete(prefs); Host.QuitRequested = false; Host.Load(0); Host.Frame(); Host.Sounds.Clear(); }
    /// Play from the title: Enter, then the story skipped with Esc.
    public static void Start() { Title(); Keys(1, "enter"); Frames(30); Keys(1, "esc"); }
    /// Play in zone n with the flame put at (x, y).
    public static void At(int zone, float x, float y) { Start(); Gm.JumpToZone(zone); Frames(1); P.Respawn(new Vector3(x, y)); Host.Sounds.Clear(); }
    /// Frames with the flame held at (x, y), until done or n frames.
    public static void Hold(float x, float y, int n, System.Func<bool> done = null)
    {
        for (int i = 0; i < n && !(done?.Invoke() ?? false); i++) { P.Respawn(new Vector3(x, y)); Frames(1); }
    }
    public static void Keys(int n, params string[] keys) { for (int i = 0; i < n; i++) Host.Frame(keys); Host.LetGo(); }
    public static void Frames(int n) => Keys(n);
    public static void Click(float x, float y) { Host.Frame(null, new Vector2(x, y), true); Host.LetGo(); }
    public static bool Shows(string text) => Host.Labels.Any(l => l.text.Contains(text));
    public static bool Heard(string clip) => Host.Sounds.Contains(clip);
    public static float X => P.transform.position.x;
    public static float Y => P.transform.position.y;
    public static T Near<T>(float x, float y) where T : Component =>
        UnityEngine.Object.FindObjectsByType<T>(FindObjectsSortMode.None).OrderBy(c => Vector2.Distance(c.transform.position, new Vector2(x, y))).First();
}
