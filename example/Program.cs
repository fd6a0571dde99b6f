/*
 * Drives the game headless from standard input. After one frame and a first report, it splits each
 * line on spaces and runs it as a command, unless the line is blank, a # comment or quit. A report
 * follows each command, listing state, screen labels and sounds, and then the sound list is
 * cleared. A bad number, unknown key or missing argument prints a ? line and skips the report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The start: registers the level as scene 0, loads it and runs frames driven by the commands read
/// from standard input, one a line, printing after each what a player would see and hear.
/// </summary>
public static class Program
{
    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Host.Scenes[0] = Level.Build;
        Host.Load(0);
        Host.Frame();
        Print();
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) continue;
            if (line == "quit") break;
            try { Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) when (e is FormatException || e is KeyNotFoundException || e is IndexOutOfRangeException)
            {
                Console.WriteLine($"? {line}: {e.Message}");
                continue;
            }
            Print();
        }
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "wait": Frames(int.Parse(w[1]), Array.Empty<string>()); break;
            case "mouse": Host.Frame(null, new Vector2(F(w[1]), F(w[2]))); break;
            // Runs one frame with the button down, then LetGo releases it without running a frame,
            // so the next frame sees the button up.
            case "click": Host.Frame(null, new Vector2(F(w[1]), F(w[2])), true); Host.LetGo(); break;
            case "zone": Console.WriteLine($"zone {w[1]}: {GameManager.I.JumpToZone(int.Parse(w[1]))}"); break;
            case "at": GameManager.I.player.Respawn(new Vector3(F(w[1]), F(w[2]), 0)); break;
            default:
                // A trailing positive number is the frame count: "d space 30" holds d and space
                // for 30 frames, and "d" holds d for 1. Zero, a negative number or a lone number
                // stays in the key list and fails the check below.
                int n = int.TryParse(w[^1], out int k) ? k : 1;
                var keys = w.Take(k > 0 && n == k && w.Length > 1 ? w.Length - 1 : w.Length).ToArray();
                foreach (var key in keys) if (!Keyboard.Names.Contains(key)) throw new KeyNotFoundException("no key " + key);
                Frames(n, keys);
                break;
        }
    }

    static void Frames(int n, string[] keys)
    {
        for (int i = 0; i < n && !Host.QuitRequested; i++) Host.Frame(keys);
        // Releasing afterwards keeps keys from staying held into the next command.
        Host.LetGo();
    }

    static void Print()
    {
        var gm = GameManager.I;
        var p = gm.player;
        var f = p.flame;
        Console.WriteLine($"frame {Time.frameCount} t={Time.time:0.00} {gm.state}{(gm.paused ? " paused" : "")} zone {gm.Zone} " +
            $"at ({p.transform.position.x:0.00}, {p.transform.position.y:0.00}) fuel {f.fuel:0.00} {f.CurrentForm} {(f.Dead ? "out" : "alive")} " +
            $"deaths {gm.Deaths} checkpoint ({gm.Checkpoint.x:0.0}, {gm.Checkpoint.y:0.0})");
        Console.WriteLine("screen: " + string.Join(" | ", Host.Labels.Select(l => l.text)));
        Console.WriteLine("sounds: " + string.Join(" ", Host.Sounds));
        Host.Sounds.Clear();
    }
}
