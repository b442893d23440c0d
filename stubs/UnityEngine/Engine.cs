// Stand-in for the Unity player loop: the host drives frames, registers scene builders, makes prefabs;
// this file also holds Instantiate's cloning and the lifecycle, coroutine and destroy machinery.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        internal static double now;
        static int frames;
        static GameObject mouseTarget;

        /// <summary>Exceptions thrown by the game's scripts (each is also written to stderr); cleared by Reset.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static IEnumerable<GameObject> Objects => LiveObjects().ToList();

        /// <summary>
        /// Unlike Unity, time does not follow the clock: each call is one frame, so a frame that is
        /// slow or fast in real time still counts as exactly 1/30 s.
        /// </summary>
        public static void Frame()
        {
            SceneManager.ProcessLoads();
            MouseEvents();
            List<MonoBehaviour> list = LiveBehaviours();
            foreach (MonoBehaviour b in list)
                if (!b.started && !b.destroyed && b.isActiveAndEnabled && b.gameObject.Woken)
                {
                    b.started = true;
                    if (Call(b, Start) is IEnumerator e) b.StartCoroutine(e);
                }
            foreach (MonoBehaviour b in list) if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, Update);
            RunCoroutines(false);
            DG.Tweening.DOTween.Tick(Time.deltaTime);
            foreach (MonoBehaviour b in LiveBehaviours()) if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, LateUpdate);
            RunCoroutines(true);
            ProcessDestroys();
            Input.EndFrame();
            frames++;
            Time.frameCount = frames;
            // Time here comes from the frame count alone, so after 45 frames now is exactly 1.5,
            // whatever time has passed in real life.
            now = frames / 30.0;
        }

        /// <summary>
        /// Runs whole frames until now reaches the target, with 1e-6 of slack so that float error
        /// doesn't add a frame. Run(1) from zero runs exactly 30 frames, while Run(0.01) still runs
        /// one frame and moves now to 1/30 s.
        /// </summary>
        public static void Run(float seconds)
        {
            double end = now + seconds - 1e-6;
            while (now < end) Frame();
        }

        public static void Reset()
        {
            foreach (GameObject g in all) { g.destroyed = true; foreach (Component c in g.comps) c.destroyed = true; }
            all.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            SceneManager.Reset();
            Input.Reset();
            DG.Tweening.DOTween.Reset();
            Errors.Clear();
            mouseTarget = null;
            frames = 0;
            Time.frameCount = 0;
            now = 0;
        }

        /// <summary>
        /// Sends OnApplicationQuit and nothing more: unlike a real Unity quit, no OnDisable or
        /// OnDestroy follows and every object stays live.
        /// </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in LiveBehaviours()) if (!b.destroyed && b.gameObject.activeInHierarchy) Call(b, OnApplicationQuit);
        }

        /// <summary>Takes go (and its children) out of every scene and makes it an asset to Instantiate.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.transform.Detach();
            go.SetSceneTree(null, true);
            return go;
        }

        internal static IEnumerable<GameObject> LiveObjects() => all.Where(g => !g.destroyed && !g.prefab && !g.limbo && g.sceneData != null);
        internal static IEnumerable<T> Live<T>() => LiveObjects().SelectMany(g => g.comps).OfType<T>();
        static List<MonoBehaviour> LiveBehaviours() => all.Where(g => g.Woken).SelectMany(g => g.comps).OfType<MonoBehaviour>().ToList();

        internal static void Register(GameObject g, SceneData scene)
        {
            g.sceneData = scene;
            g.limbo = false;
            all.Add(g);
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Errors.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        // ---- lifecycle ----
        const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, LateUpdate = 4, OnDisable = 5, OnDestroy = 6, OnApplicationQuit = 7;
        internal const int OnMouseDown = 8, OnMouseUp = 9, OnMouseUpAsButton = 10;
        /// <summary>
        /// This table holds only these eleven messages. FixedUpdate, OnGUI, collision and trigger
        /// messages and the other ones Unity sends have no entry here.
        /// </summary>
        static readonly string[] messages = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy", "OnApplicationQuit", "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" };
        static readonly Dictionary<Type, MethodInfo[]> methodCache = new Dictionary<Type, MethodInfo[]>();

        // Unity calls the most derived declaration, whatever its access.
        static MethodInfo[] Methods(Type type)
        {
            if (methodCache.TryGetValue(type, out MethodInfo[] found)) return found;
            MethodInfo[] ms = new MethodInfo[messages.Length];
            for (int i = 0; i < messages.Length; i++)
                for (Type t = type; ms[i] == null && t != null && t != typeof(Behaviour); t = t.BaseType)
                    ms[i] = t.GetMethod(messages[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methodCache[type] = ms;
        }

        internal static object Call(Behaviour b, int message)
        {
            MethodInfo m = Methods(b.GetType())[message];
            if (m == null) return null;
            try { return m.Invoke(b, null); }
            catch (Exception e) { Report(e); return null; }
        }

        internal static void Refresh(Behaviour b)
        {
            GameObject g = b.gameObject;
            if (b.destroyed || g == null || !g.Woken) return;
            if (!g.activeInHierarchy)
            {
                if (b.onEnabled) { b.onEnabled = false; Call(b, OnDisable); }
                StopCoroutines(b);
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, Awake);
                if (b.destroyed || !g.activeInHierarchy) return;
            }
            if (b.enabled != b.onEnabled)
            {
                b.onEnabled = b.enabled;
                Call(b, b.enabled ? OnEnable : OnDisable);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (!go.Woken) return;
            foreach (GameObject g in go.Tree(true).ToList())
                foreach (Behaviour b in g.comps.OfType<Behaviour>().ToList()) Refresh(b);
        }

        static void StopCoroutines(Behaviour b)
        {
            foreach (Coroutine c in coroutines) if (c.owner == b) c.done = true;
        }

        /// <summary>
        /// Only the left button drives mouse messages, and only OnMouseDown, OnMouseUp and
        /// OnMouseUpAsButton are sent. Unity also sends OnMouseEnter, OnMouseOver, OnMouseExit and
        /// OnMouseDrag, which never happen here.
        /// </summary>
        static void MouseEvents()
        {
            if (Input.GetMouseButtonDown(0))
            {
                mouseTarget = MouseHit();
                Send(mouseTarget, OnMouseDown);
            }
            if (Input.GetMouseButtonUp(0))
            {
                GameObject t = mouseTarget;
                mouseTarget = null;
                if (t == null) return;
                Send(t, OnMouseUp);
                if (MouseHit() == t) Send(t, OnMouseUpAsButton);
            }
        }

        static GameObject MouseHit()
        {
            Camera cam = Camera.main;
            if (cam == null) return null;
            RaycastHit hit;
            return Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, ~(1 << 2)) ? hit.collider.gameObject : null;
        }

        static void Send(GameObject g, int message)
        {
            if (g == null) return;
            foreach (MonoBehaviour b in g.comps.OfType<MonoBehaviour>().ToList()) if (!b.destroyed) Call(b, message);
        }

        // ---- coroutines ----
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                bool ready = endOfFrame ? c.endOfFrame
                    : !c.endOfFrame && frames >= c.readyFrame && (c.waitFor == null || c.waitFor.done) && now >= c.waitUntil - 1e-6;
                if (ready) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Step(Coroutine c)
        {
            c.endOfFrame = false;
            c.waitFor = null;
            c.waitUntil = 0;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count > 0) continue;
                    c.done = true;
                    foreach (Coroutine p in coroutines.ToArray()) if (p.waitFor == c && !p.done) Step(p);
                    return;
                }
                object y = top.Current;
                c.readyFrame = frames + 1;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) c.waitUntil = now + w.seconds;
                else if (y is WaitForEndOfFrame) c.endOfFrame = true;
                else if (y is Coroutine other) c.waitFor = other;
                // Any other yielded value, null included, waits one frame. Unity gives some yield
                // types, such as an AsyncOperation, waits of their own, and none of those apply
                // here.
                return;
            }
        }

        // ---- destroying ----
        static void ProcessDestroys()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = destroyQueue.Where(d => d.at <= now + 1e-6).ToList();
                if (due.Count == 0) break;
                destroyQueue.RemoveAll(d => d.at <= now + 1e-6);
                foreach (var d in due) DestroyNow(d.obj);
            }
            all.RemoveAll(g => g.destroyed);
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed || o.dying) return;
            if (o is GameObject go)
            {
                List<GameObject> tree = go.Tree(true).ToList();
                foreach (GameObject g in tree) g.dying = true;
                foreach (GameObject g in tree)
                    foreach (Behaviour b in g.comps.OfType<Behaviour>().ToList())
                        if (b.onEnabled) { b.onEnabled = false; Call(b, OnDisable); }
                foreach (GameObject g in tree)
                    foreach (Behaviour b in g.comps.OfType<Behaviour>().ToList()) { StopCoroutines(b); if (b.awoken) Call(b, OnDestroy); }
                foreach (GameObject g in tree) { g.destroyed = true; foreach (Component c in g.comps) c.destroyed = true; }
                go.transform.Detach();
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (o is Component comp)
            {
                comp.dying = true;
                if (comp is Behaviour b)
                {
                    if (b.onEnabled) { b.onEnabled = false; Call(b, OnDisable); }
                    StopCoroutines(b);
                    if (b.awoken) Call(b, OnDestroy);
                }
                comp.destroyed = true;
                comp.gameObject.comps.Remove(comp);
            }
            else o.destroyed = true;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool hasParent, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneTree(src, map, pairs);
            foreach (var (a, b) in pairs) CopyFields(a, b, map, 0);
            root.name = src.name + "(Clone)";
            Transform rt = root.transform;
            if (!hasParent) { rt.localPosition = src.transform.position; rt.localRotation = src.transform.rotation; }
            SceneData scene = parent != null ? parent.gameObject.sceneData : SceneManager.TargetScene();
            foreach (GameObject g in root.Tree(true).ToList()) { Register(g, scene); g.prefab = parent != null && parent.gameObject.prefab; }
            if (parent != null) rt.Link(parent);
            if (position.HasValue) rt.position = position.Value;
            if (rotation.HasValue) rt.rotation = rotation.Value;
            RefreshTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject g = new GameObject(s.name, true) { layer = s.layer, tag = s.tag };
            g.active = s.activeSelf;
            map[s] = g;
            foreach (Component c in s.comps)
            {
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            for (int i = 0; i < s.transform.childCount; i++)
                CloneTree(s.transform.GetChild(i).gameObject, map, pairs).transform.Link(g.transform);
            return g;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // What Unity serializes: public or [SerializeField] instance fields, not readonly, const, [NonSerialized] or delegates.
        static FieldInfo[] SerialFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerialFields(src.GetType()))
                if (CopyValue(f.GetValue(src), map, depth, out object v)) f.SetValue(dst, v);
        }

        static bool Serializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");

        // False when Unity would not serialize the value: the clone then keeps its own initialiser.
        static bool CopyValue(object v, Dictionary<Object, Object> map, int depth, out object r)
        {
            r = v;
            if (v == null) return true;
            if (v is Object o) { if (map.TryGetValue(o, out Object m)) r = m; return true; }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return true;
            if (v is Delegate d) { r = Remap(d, map); return true; }
            if (depth > 10) return false;
            if (t.IsValueType)
            {
                if (Serializable(t)) CopyFields(v, v, map, depth + 1);
                return true;
            }
            if (t.IsArray)
            {
                Array a = (Array)v;
                if (a.Rank != 1) return false;
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    if (!CopyValue(a.GetValue(i), map, depth + 1, out object e)) return false;
                    n.SetValue(e, i);
                }
                r = n;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                {
                    if (!CopyValue(e, map, depth + 1, out object x)) return false;
                    n.Add(x);
                }
                r = n;
                return true;
            }
            if (!Serializable(t)) return false;
            object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map, depth + 1);
            r = copy;
            return true;
        }

        // Listeners aimed at an object inside the copied hierarchy are aimed at its copy.
        static Delegate Remap(Delegate d, Dictionary<Object, Object> map)
        {
            Delegate r = null;
            foreach (Delegate x in d.GetInvocationList())
                r = Delegate.Combine(r, x.Target is Object t && map.TryGetValue(t, out Object m) ? Delegate.CreateDelegate(x.GetType(), m, x.Method) : x);
            return r;
        }
    }
}
