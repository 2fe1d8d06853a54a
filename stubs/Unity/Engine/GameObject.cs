// Stand-in for the game engine's GameObject: a named node of the scene holding components and a transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A scene node whose component list starts with its transform. Activity, prefab status and the
    /// find methods all walk the parent chain, and activity or component changes are passed to
    /// Engine so that behaviours get their lifecycle calls.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeField = true;
        internal bool prefabFlag, kept;
        internal long order;
        string tagField = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform as its first component, whereas Unity gives
            // ordinary objects a plain Transform.
            var t = new RectTransform { go = this };
            components.Add(t);
            Engine.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted and null becomes Untagged, unlike Unity, which throws when a tag
        /// that is not defined is assigned.
        /// </summary>
        public string tag { get => tagField; set => tagField = value ?? "Untagged"; }
        public bool activeSelf => activeField;
        public bool activeInHierarchy => !destroyed && activeField && (transform.parentT == null || transform.parentT.go.activeInHierarchy);
        internal bool IsPrefab => prefabFlag || (transform.parentT != null && transform.parentT.go.IsPrefab);
        internal bool Live => !destroyed && !IsPrefab;

        public void SetActive(bool value)
        {
            if (activeField == value) return;
            activeField = value;
            Engine.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is Behaviour b) Engine.RegisterBehaviour(b);
            Engine.Refresh(this);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in components) if (c is T t) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, includeInactive, l, true);
            return l.Count > 0 ? l[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, includeInactive, l, false);
            return l.ToArray();
        }
        static bool Collect<T>(GameObject g, bool inactive, List<T> l, bool first)
        {
            if (!inactive && !g.activeInHierarchy) return false;
            foreach (var c in g.components) if (c is T t) { l.Add(t); if (first) return true; }
            foreach (var ch in g.transform.children.ToArray())
                if (Collect(ch.go, inactive, l, first) && first) return true;
            return false;
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT)
                foreach (var c in t.go.components) if (c is T r) return r;
            return default;
        }

        public static GameObject Find(string name)
        {
            foreach (var g in Engine.Objects())
                if (g.Live && g.activeInHierarchy && PathMatches(g, name)) return g;
            return null;
        }
        static bool PathMatches(GameObject g, string path)
        {
            bool rooted = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            var t = g.transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.go.name != parts[i]) return false;
                t = t.parentT;
            }
            return !rooted || t == null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var g in Engine.Objects())
                if (g.Live && g.activeInHierarchy && g.tag == tag) l.Add(g);
            return l.ToArray();
        }
    }
}
