// A plain stand-in for the engine's input system, written for this game: a keyboard and a mouse
// that the host fills each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        public bool isPressed { get; private set; }
        /// True on the first frame down.
        public bool wasPressedThisFrame { get; private set; }
        internal void Set(bool down) { wasPressedThisFrame = down && !isPressed; isPressed = down; }
    }
    public class KeyControl : ButtonControl { }

    public class Vector2Control
    {
        Vector2 v;
        public Vector2 ReadValue() => v;
        internal void Set(Vector2 value) => v = value;
    }

    public class Keyboard
    {
        /// The keys by the names the host takes.
        public static readonly string[] Names = { "a", "d", "w", "s", "e", "x", "k", "r", "space", "enter", "esc", "shift", "left", "right", "up", "down" };
        /// <summary>
        /// Always returns a keyboard here; in the Input System it is null when no keyboard is
        /// connected.
        /// </summary>
        public static Keyboard current { get; } = new();
        readonly Dictionary<string, KeyControl> keys = Names.ToDictionary(n => n, n => new KeyControl());
        public KeyControl aKey => keys["a"];
        public KeyControl dKey => keys["d"];
        public KeyControl wKey => keys["w"];
        public KeyControl sKey => keys["s"];
        public KeyControl eKey => keys["e"];
        public KeyControl xKey => keys["x"];
        public KeyControl kKey => keys["k"];
        public KeyControl rKey => keys["r"];
        public KeyControl spaceKey => keys["space"];
        public KeyControl enterKey => keys["enter"];
        public KeyControl escapeKey => keys["esc"];
        public KeyControl leftShiftKey => keys["shift"];
        /// <summary>
        /// A separate control outside the name table, so nothing ever presses it, unlike the Input
        /// System, where it follows the right Shift key.
        /// </summary>
        public KeyControl rightShiftKey { get; } = new();
        public KeyControl leftArrowKey => keys["left"];
        public KeyControl rightArrowKey => keys["right"];
        public KeyControl upArrowKey => keys["up"];
        public KeyControl downArrowKey => keys["down"];

        internal void Set(IEnumerable<string> down)
        {
            var d = new HashSet<string>(down);
            foreach (var n in d) if (!keys.ContainsKey(n)) throw new KeyNotFoundException("no key " + n);
            foreach (var k in keys) k.Value.Set(d.Contains(k.Key));
        }
    }

    public class Mouse
    {
        public static Mouse current { get; } = new();
        /// Pixels from the bottom left.
        public Vector2Control position { get; } = new();
        public Vector2Control delta { get; } = new();
        public ButtonControl leftButton { get; } = new();

        internal void Set(Vector2 pos, bool button)
        {
            delta.Set(pos - position.ReadValue());
            position.Set(pos);
            leftButton.Set(button);
        }
    }
}
