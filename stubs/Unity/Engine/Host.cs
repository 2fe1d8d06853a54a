// Stand-in for the game engine's runtime: the frame loop, scene loading, lifecycle calls, coroutines, destruction and Instantiate.
// Host is the API the player and the tests drive it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Host drives Engine, which keeps every object, behaviour, pending destroy and coroutine in
    /// static lists. Step runs one frame of lifecycle calls, coroutines and deferred destroys.
    /// Refresh fires Awake and OnEnable/OnDisable as activity changes, and Instantiate clones a
    /// hierarchy by reflection. Each frame here lasts exactly 0.02 s and runs FixedUpdate exactly
    /// once, whereas in Unity the frame time varies and FixedUpdate may run zero or several times
    /// per frame.
    /// </summary>
    public static class Host
    {
        /// <summary>Where Debug.Log, print, script exceptions, OpenURL and ExternalEval lines go. Not changed by Reset.</summary>
        public static Action<string> Log = Console.WriteLine;

        /// <summary>Registers a scene builder; registration order is the build index (Application.LoadLevel(int)).</summary>
        public static void RegisterScene(string name, Action build) => Engine.RegisterScene(name, build);

        /// <summary>Destroys every object (kept ones and prefabs too) without callbacks, clears scenes, coroutines, time,
        /// pending loads and destroys; platform, orientation and copy buffer back to their defaults.</summary>
        public static void Reset() => Engine.Reset();

        /// <summary>One frame of 0.02 s: a scene load requested outside a frame happens first; then Start for new
        /// behaviours, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame destroys and scene loads.</summary>
        public static void Step() => Engine.Step();

        public static void RunSeconds(float s)
        {
            int n = (int)Math.Round(s * 50, MidpointRounding.AwayFromZero);
            for (int i = 0; i < n; i++) Engine.Step();
        }

        /// <summary>OnApplicationFocus(on) on every active and enabled behaviour.</summary>
        public static void SetFocus(bool on) => Engine.SetFocus(on);

        /// <summary>Root objects of the scene and kept ones, in creation order; prefabs excluded.</summary>
        public static IEnumerable<GameObject> Roots => Engine.Objects().Where(g => g.Live && g.transform.parentT == null).ToList();

        /// <summary>Marks go (and its children, present and future) as an asset outside the scene. Returns go.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.prefabFlag = true;
            Engine.Refresh(go);
            return go;
        }

        /// <summary>Runs a script callback (e.g. a UI listener); an exception is logged as the engine does and swallowed.</summary>
        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { LogException(e); }
        }

        internal static void LogException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            var lines = (e.StackTrace ?? "").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Take(3);
            Log(e.GetType().Name + ": " + e.Message + string.Concat(lines.Select(l => "\n  " + l)));
        }
    }

    /// <summary>Implemented by plain values that Instantiate must copy rather than share (e.g. UnityEvent).
    /// remap(x) returns the copy's counterpart of x: Objects of the original hierarchy map to the copy's ones,
    /// delegates get their targets remapped, Lists/arrays/Dictionaries are copied with their elements remapped; other values are returned as is.</summary>
    internal interface IInstantiateCopy
    {
        object InstantiateCopy(Func<object, object> remap);
    }

    internal static class Engine
    {
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static long nextOrder;
        internal static long frame;
        internal static double time;
        internal static bool building, inFrame;
        static int pendingLoad = -1;
        internal static int activeScene = -1;

        internal static IEnumerable<GameObject> Objects() => all.ToArray();

        internal static void Register(GameObject g) { g.order = nextOrder++; all.Add(g); }
        internal static void RegisterBehaviour(Behaviour b) => behaviours.Add(b);

        // ---------- scenes ----------
        internal static void RegisterScene(string name, Action build)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i >= 0) scenes[i] = (name, build); else scenes.Add((name, build));
        }
        internal static string SceneName(int i) => i >= 0 && i < scenes.Count ? scenes[i].name : "";
        internal static void RequestLoad(string name)
        {
            int i = scenes.FindIndex(s => s.name == name);
            if (i < 0) { Host.Log("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
            pendingLoad = i;
        }
        internal static void RequestLoad(int index)
        {
            if (index < 0 || index >= scenes.Count) { Host.Log("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings"); return; }
            pendingLoad = index;
        }
        static void DoLoad()
        {
            int index = pendingLoad;
            pendingLoad = -1;
            foreach (var g in all.ToArray())
                if (!g.destroyed && g.transform.parentT == null && !g.kept && !g.IsPrefab) DestroyNow(g);
            activeScene = index;
            building = true;
            try { scenes[index].build(); }
            catch (Exception e) { Host.LogException(e); }
            finally { building = false; }
            foreach (var g in all.ToArray()) Refresh(g, false);
            ProcessDestroys();
        }

        internal static void Reset()
        {
            foreach (var g in all) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            foreach (var o in pendingDestroy) o.destroyed = true;
            all.Clear(); behaviours.Clear(); pendingDestroy.Clear(); coroutines.Clear(); scenes.Clear();
            frame = 0; time = 0; building = false; inFrame = false; pendingLoad = -1; activeScene = -1;
            Application.platform = Application.DefaultPlatform;
            Screen.Reset();
            GUIUtility.systemCopyBuffer = "";
        }

        // ---------- frame ----------
        internal static void Step()
        {
            if (inFrame) return;
            ProcessDestroys();
            if (pendingLoad >= 0) DoLoad();
            inFrame = true;
            try
            {
                frame++;
                time = frame * 0.02;
                RunStarts();
                Each("FixedUpdate");
                RunStarts();
                Each("Update");
                RunCoroutines();
                Each("LateUpdate");
                ProcessDestroys();
                if (pendingLoad >= 0) DoLoad();
            }
            finally { inFrame = false; }
        }

        static void RunStarts()
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.started || !b.onEnabled || b.destroyed) continue;
                b.started = true;
                object r = Call(b, "Start");
                if (r is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
            }
        }

        static void Each(string method)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && b.onEnabled && !b.destroyed) Call(b, method);
        }

        internal static void SetFocus(bool on)
        {
            foreach (var b in behaviours.ToArray())
                if (b.onEnabled && !b.destroyed) Call(b, "OnApplicationFocus", on);
        }

        // ---------- lifecycle ----------
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type t, string name, int argc)
        {
            var key = (t, name, argc);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (var ty = t; ty != null && ty != typeof(MonoBehaviour) && m == null; ty = ty.BaseType)
                m = ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                      .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
            methodCache[key] = m;
            return m;
        }

        static object Call(Behaviour b, string name, params object[] args)
        {
            var m = FindMethod(b.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(b, args.Length == 0 ? null : args); }
            catch (Exception e) { Host.LogException(e); return null; }
        }

        /// Brings every behaviour of go's subtree in line with its activity: Awake (not while a scene builder runs),
        /// OnEnable/OnDisable, and coroutines stopped on deactivated objects.
        internal static void Refresh(GameObject root) => Refresh(root, true);
        static void Refresh(GameObject root, bool subtree)
        {
            if (root == null || root.destroyed) return;
            var gos = new List<GameObject>();
            if (subtree) Gather(root, gos); else gos.Add(root);
            foreach (var g in gos.OrderBy(x => x.order))
            {
                foreach (var c in g.components.ToArray())
                {
                    if (!(c is Behaviour b) || b.destroyed || g.destroyed) continue;
                    bool active = g.activeInHierarchy && !g.IsPrefab;
                    if (active && !b.awoken && !building)
                    {
                        b.awoken = true;
                        Call(b, "Awake");
                        active = g.activeInHierarchy && !g.IsPrefab && !b.destroyed;
                    }
                    bool on = active && b.awoken && b.enabled;
                    if (on && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable"); }
                    else if (!on && b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
                    if (!active && b is MonoBehaviour mb) StopCoroutines(mb, x => true);
                }
            }
        }
        static void Gather(GameObject g, List<GameObject> l)
        {
            l.Add(g);
            foreach (var c in g.transform.children.ToArray()) Gather(c.go, l);
        }

        // ---------- destruction ----------
        internal static void Destroy(Object o)
        {
            // Destroying a Transform is silently ignored here, whereas Unity logs an error and
            // keeps the component.
            if (o == null || o is Transform) return;
            var g = o as GameObject ?? (o as Component)?.go;
            if (g != null && g.IsPrefab) { Host.Log("Destroying assets is not permitted to avoid data loss."); return; }
            if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch)
                {
                    if (o.destroyed) continue;
                    if (o is GameObject g) DestroyNow(g);
                    else if (o is Component c) DestroyComponent(c, true);
                    else o.destroyed = true;
                }
            }
        }

        static void DestroyNow(GameObject g)
        {
            var gos = new List<GameObject>();
            Gather(g, gos);
            foreach (var x in gos)
                foreach (var c in x.components.ToArray()) if (c is Behaviour) DestroyComponent(c, false);
            g.transform.Attach(null);
            foreach (var x in gos)
            {
                x.destroyed = true;
                foreach (var c in x.components) c.destroyed = true;
                all.Remove(x);
            }
        }

        static void DestroyComponent(Component c, bool remove)
        {
            if (c is Behaviour b)
            {
                if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
                if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
            if (remove) c.go.components.Remove(c);
        }

        internal static void DontDestroyOnLoad(Object o)
        {
            var g = o as GameObject ?? (o as Component)?.go;
            if (g == null) return;
            var t = g.transform;
            while (t.parentT != null) t = t.parentT;
            t.go.kept = true;
        }

        // ---------- coroutines ----------
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy || owner.go.IsPrefab)
            {
                Host.Log("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToArray())
                if (ReferenceEquals(c.owner, owner) && which(c)) { c.done = true; coroutines.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            c.lastFrame = frame;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Host.LogException(e); more = false; }
            if (c.done) return;
            if (!more) { c.done = true; coroutines.Remove(c); return; }
            object y = c.routine.Current;
            if (y is IEnumerator ie && !(y is CustomYieldInstruction))
                y = StartCoroutine(c.owner, ie);
            if (y is WaitForSeconds w) c.resumeAt = time + w.seconds;
            c.waitFor = y;
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitFor)
            {
                case WaitForSeconds _: return time + 1e-9 >= c.resumeAt;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case Coroutine inner: return inner.done;
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.lastFrame == frame) continue;
                var o = c.owner;
                if (o.destroyed || !o.go.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
                bool ready;
                try { ready = Ready(c); }
                catch (Exception e) { Host.LogException(e); c.done = true; coroutines.Remove(c); continue; }
                if (ready) Advance(c);
            }
        }

        // ---------- Instantiate ----------
        static readonly HashSet<Type> engineBases = new HashSet<Type>
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static FieldInfo[] Fields(Type t)
        {
            if (fieldCache.TryGetValue(t, out var f)) return f;
            var l = new List<FieldInfo>();
            for (var ty = t; ty != null && ty != typeof(object) && !engineBases.Contains(ty); ty = ty.BaseType)
                l.AddRange(ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return fieldCache[t] = l.ToArray();
        }

        internal static Object Instantiate(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.go;
            if (srcGo == null)
            {
                // Objects that are not part of a GameObject get a shallow memberwise copy that
                // shares reference fields with the original, unlike Unity, which copies their
                // serialized data into the clone.
                var copy = (Object)memberwiseClone.Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(srcGo, map, pairs);
            // Every instance field declared below the engine base types is copied, public or
            // private, serializable or not. Unity's Instantiate copies only serialized fields and
            // leaves the others at the values the constructor gives them.
            foreach (var (src, dst) in pairs)
                foreach (var f in Fields(src.GetType()))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
            root.name = srcGo.name + "(Clone)";
            if (parent != null) root.transform.Attach(parent);
            if (pos.HasValue) root.transform.position = pos.Value;
            // The rotation is applied as local rotation, while Unity treats the rotation passed to
            // Instantiate as world rotation. The two agree only when there is no parent or the
            // parent is unrotated.
            if (rot.HasValue) root.transform.localRotation = rot.Value;
            Refresh(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var g = new GameObject(src.name) { tag = src.tag, activeField = src.activeField };
            map[src] = g;
            var st = (RectTransform)src.transform; var dt = (RectTransform)g.transform;
            dt.position = st.position; dt.localScale = st.localScale;
            dt.localRotation = st.localRotation; dt.sizeDelta = st.sizeDelta;
            map[st] = dt;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                Component n;
                try { n = (Component)Activator.CreateInstance(c.GetType(), true); }
                catch (MissingMethodException) { n = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType()); }
                n.go = g;
                if (c is Behaviour sb) { var nb = (Behaviour)n; nb.SetEnabledRaw(sb.enabled); behaviours.Add(nb); }
                g.components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in src.transform.children.ToArray())
                CloneTree(ch.go, map, pairs).transform.Attach(dt);
            return g;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string || v is Type || v is MemberInfo) return v;
            if (map.TryGetValue(v, out var done)) return done;
            object r;
            switch (v)
            {
                case IInstantiateCopy ic:
                    r = ic.InstantiateCopy(x => CopyValue(x, map));
                    break;
                case Delegate d:
                    r = Delegate.Combine(d.GetInvocationList().Select(x => RemapDelegate(x, map)).ToArray());
                    break;
                case Array a when a.Rank == 1:
                    var na = Array.CreateInstance(t.GetElementType(), a.Length);
                    map[v] = na;
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case Array a:
                    r = a.Clone();
                    break;
                case IList l when t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(t);
                    map[v] = nl;
                    foreach (var x in l) nl.Add(CopyValue(x, map));
                    return nl;
                case IDictionary dict when t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>):
                    var nd = (IDictionary)Activator.CreateInstance(t);
                    map[v] = nd;
                    foreach (DictionaryEntry e in dict) nd[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                    return nd;
                default:
                    if (t.IsSerializable && !(t.Namespace ?? "").StartsWith("System"))
                    {
                        var n = memberwiseClone.Invoke(v, null);
                        map[v] = n;
                        foreach (var f in Fields(t)) f.SetValue(n, CopyValue(f.GetValue(v), map));
                        return n;
                    }
                    r = v;
                    break;
            }
            map[v] = r;
            return r;
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            var target = d.Target;
            if (target == null) return d;
            object nt;
            if (target is Object o) nt = map.TryGetValue(o, out var m) ? m : o;
            else if (target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) nt = RemapClosure(target, map);
            else return d;
            return ReferenceEquals(nt, target) ? d : Delegate.CreateDelegate(d.GetType(), nt, d.Method);
        }

        static object RemapClosure(object closure, Dictionary<object, object> map)
        {
            if (map.TryGetValue(closure, out var done)) return done;
            var n = memberwiseClone.Invoke(closure, null);
            map[closure] = n;
            foreach (var f in closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var fv = f.GetValue(closure);
                if (fv is Object) f.SetValue(n, CopyValue(fv, map));
                else if (fv != null && fv.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) f.SetValue(n, RemapClosure(fv, map));
            }
            return n;
        }
    }
}
