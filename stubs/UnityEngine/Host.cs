// A plain stand-in for the engine, written for this game: the host's part. It builds a scene from
// its registered builder and steps one frame at a time: input, Start, Update, LateUpdate, OnGUI,
// then the destroys and a scene load asked for during the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60;
        /// Scene builders by build index.
        public static readonly Dictionary<int, Action> Scenes = new();
        public static int ActiveScene { get; private set; }
        /// Set by Application.Quit.
        public static bool QuitRequested;
        /// The GUI labels of the last frame, in drawing order.
        public static readonly List<(Rect rect, string text)> Labels = new();
        /// Names of the clips started; the caller clears it.
        public static readonly List<string> Sounds = new();

        internal static readonly List<Component> all = new();
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Object> doomed = new();
        internal static int loading, pendingLoad = -1;
        static int seq;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new();

        internal static void Register(Component c) { c.seq = seq++; all.Add(c); }

        /// Destroys every object, builds the scene, then wakes what it built.
        public static void Load(int index)
        {
            foreach (var go in objects.ToArray()) Kill(go);
            doomed.Clear();
            ActiveScene = index;
            loading++;
            try { Scenes[index](); } finally { loading--; }
            foreach (var go in objects.Where(g => !g.transform.parent).ToArray()) WakeTree(go);
        }

        /// Lets go of every key and the mouse button without running a frame.
        public static void LetGo()
        {
            Keyboard.current.Set(Array.Empty<string>());
            Mouse.current.Set(Mouse.current.position.ReadValue(), false);
        }

        /// One frame with these keys down (names as in Keyboard.Key), the mouse at pos (pixels from
        /// the bottom left, or where it was) and its left button down or not.
        public static void Frame(IEnumerable<string> keys = null, Vector2? mouse = null, bool button = false)
        {
            Keyboard.current.Set(keys ?? Array.Empty<string>());
            Mouse.current.Set(mouse ?? Mouse.current.position.ReadValue(), button);
            Time.Advance(FrameTime);
            foreach (var b in Running()) if (!b.started) { b.started = true; Send(b, "Start"); }
            foreach (var b in Running()) if (b.started) Send(b, "Update");
            foreach (var b in Running()) if (b.started) Send(b, "LateUpdate");
            Labels.Clear();
            foreach (var b in Running()) Send(b, "OnGUI");
            foreach (var o in doomed.ToArray()) Kill(o);
            doomed.Clear();
            if (pendingLoad >= 0) { int i = pendingLoad; pendingLoad = -1; Load(i); }
        }

        static IEnumerable<MonoBehaviour> Running() =>
            all.OfType<MonoBehaviour>().OrderBy(Order).ToArray().Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy);

        static readonly Dictionary<Type, int> orders = new();
        static int Order(MonoBehaviour b)
        {
            var t = b.GetType();
            if (!orders.TryGetValue(t, out int o)) orders[t] = o = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return o;
        }

        internal static void WakeTree(GameObject root)
        {
            var tree = new List<GameObject>(); root.Collect(tree);
            foreach (var go in tree) if (go.activeInHierarchy) foreach (var c in go.comps.ToArray()) Wake(c);
        }

        /// Awake once, then OnEnable while enabled: a component on an object that is active.
        internal static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !c.destroyed) Send(c, "OnEnable");
        }

        internal static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform ch in go.transform) Kill(ch.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.comps.ToArray()) End(c, active);
                go.destroyed = true;
                go.transform.Detach();
                objects.Remove(go);
            }
            else if (o is Component c) { End(c, c.gameObject.activeInHierarchy); c.gameObject.comps.Remove(c); }
        }

        static void End(Component c, bool active)
        {
            if (c.awoken && active && c is Behaviour b && b.enabled) Send(c, "OnDisable");
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
            all.Remove(c);
        }

        /// Calls a message method found on the runtime type whatever its access, base classes
        /// included. An exception is printed, as the engine logs it, and the frame goes on.
        internal static void Send(Component c, string message)
        {
            var t = c.GetType();
            if (!messages.TryGetValue((t, message), out var m))
            {
                for (var k = t; m == null && k != typeof(MonoBehaviour) && k != null; k = k.BaseType)
                    m = k.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(t, message)] = m;
            }
            try { m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogError($"{t.Name}.{message}: {e}"); }
        }
    }
}
