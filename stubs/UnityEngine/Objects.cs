// A plain stand-in for the engine, written for this game: objects, components and their life.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public readonly Type type; public RequireComponent(Type t) { type = t; } }
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultExecutionOrder : Attribute { public readonly int order; public DefaultExecutionOrder(int order) { this.order = order; } }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public enum FindObjectsSortMode { None, InstanceID }
    public enum PrimitiveType { Cube }

    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) { bool la = a, lb = b; return !la || !lb ? la == lb : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && !this;
        public override int GetHashCode() => base.GetHashCode();

        /// Takes effect at the end of the frame; a GameObject takes its children along.
        public static void Destroy(Object o) { if (o) Host.doomed.Add(o); }

        /// <summary>
        /// Unity also copies originals that are neither a GameObject nor a Component, such as a
        /// Material. Here such an original makes the cast on the next line give null and fail.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var src = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            Host.loading++;
            var go = Clone(src, null, map);
            Host.loading--;
            go.transform.position = position; go.transform.rotation = rotation;
            foreach (var c in map.Values.OfType<Component>())
                for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object v && map.TryGetValue(v, out var mapped)) f.SetValue(c, mapped);
            Host.WakeTree(go);
            return (T)map[original];
        }

        static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { activeSelf = src.activeSelf };
            map[src] = go; map[src.transform] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.comps.Where(c => !(c is Transform)))
            {
                var k = (Component)c.MemberwiseClone();
                k.go = go; k.awoken = k.started = false;
                go.comps.Add(k); Host.Register(k); map[c] = k;
            }
            foreach (Transform ch in src.transform) Clone(ch.gameObject, go.transform, map);
            return go;
        }

        /// <summary>
        /// The sort mode is ignored, so results come in Host.all order even when InstanceID is
        /// asked for, which Unity sorts by.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object =>
            Host.all.Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToArray();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> comps = new();
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { go = this };
            comps.Add(transform);
            Host.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this; comps.Add(c); Host.Register(c);
            if (Host.loading == 0 && activeInHierarchy) Host.Wake(c);
            return c;
        }

        public Component GetComponent(Type t) => comps.FirstOrDefault(t.IsInstanceOfType);
        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            var tree = new List<GameObject>(); Collect(tree);
            var before = tree.Select(g => g.activeInHierarchy).ToArray();
            activeSelf = value;
            for (int i = 0; i < tree.Count; i++)
                if (before[i] != tree[i].activeInHierarchy)
                    foreach (var c in tree[i].comps.ToArray())
                        if (value) Host.Wake(c);
                        else if (c.awoken && c is Behaviour b && b.enabled) Host.Send(c, "OnDisable");
        }

        internal void Collect(List<GameObject> into)
        {
            into.Add(this);
            foreach (Transform c in transform) c.gameObject.Collect(into);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            // Unity gives the cube's MeshFilter a cube mesh and its renderer a default material.
            // Here the filter's mesh and the renderer's material stay unset.
            go.AddComponent<MeshFilter>(); go.AddComponent<MeshRenderer>(); go.AddComponent<BoxCollider>();
            return go;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;
        internal int seq;
        public GameObject gameObject => go;
        public override string name { get => go.name; set => go.name = value; }
        public Transform transform => go.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (awoken && go.activeInHierarchy) Host.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component, IEnumerable
    {
        Transform up;
        readonly List<Transform> children = new();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => up;
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        public bool IsChildOf(Transform t) => this == t || (up && up.IsChildOf(t));

        public Vector3 lossyScale => up ? Vector3.Scale(up.lossyScale, localScale) : localScale;
        public Quaternion rotation
        {
            get => up ? up.rotation * localRotation : localRotation;
            set => localRotation = up ? Quaternion.Inverse(up.rotation) * value : value;
        }
        public Vector3 position
        {
            get => up ? up.position + up.rotation * Vector3.Scale(up.lossyScale, localPosition) : localPosition;
            set => localPosition = up ? Vector3.Divide(Quaternion.Inverse(up.rotation) * (value - up.position), up.lossyScale) : value;
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            if (up) up.children.Remove(this);
            up = p;
            if (p) p.children.Add(this);
            if (!worldPositionStays) return;
            position = wp; rotation = wr;
            localScale = p ? Vector3.Divide(ws, p.lossyScale) : ws;
        }

        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);

        internal void Detach() { if (up) up.children.Remove(this); }
    }
}
