// Stand-in for Unity's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform,
// RectTransform, Time, Debug, Screen, Cursor, the script attributes and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = --lastId;
        string objName = "";
        internal bool destroyed, dying;

        internal virtual Object NameHolder => this;

        public string name { get { return NameHolder.objName; } set { NameHolder.objName = value; } }
        public int GetInstanceID() => id;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.destroyQueue.Add((obj, Engine.now + t)); }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, true, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            if (typeof(T) == typeof(GameObject)) return Engine.LiveObjects().Where(g => g.activeInHierarchy).Cast<T>().ToArray();
            return Engine.Live<T>().Where(c => ((Component)(object)c).gameObject.activeInHierarchy).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal Transform tr;
        internal readonly List<Component> comps = new List<Component>();
        internal SceneData sceneData;
        internal bool prefab, limbo, active = true;

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, where setting a tag that is
        /// not defined in the project throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false)
        {
            Attach(new Transform());
            Engine.Register(this, SceneManager.TargetScene());
        }

        internal GameObject(string name, bool limbo) { this.name = name; this.limbo = limbo; }

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t) { tr = t; comps.Insert(0, t); }
            else comps.Add(c);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public Scene scene => new Scene(sceneData);
        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; t != null; t = t.parent) if (!t.gameObject.active) return false;
                return true;
            }
        }

        // Awake/OnEnable run only for objects in a woken scene (not prefabs, not scenes being built).
        internal bool Woken => !destroyed && !prefab && !limbo && sceneData != null && sceneData.woken;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            if (type == typeof(Transform)) return tr;
            Component c = (Component)Activator.CreateInstance(type, true);
            if (c is RectTransform rt) { if (tr is RectTransform old) return old; rt.TakeOver(tr); }
            Attach(c);
            if (c is Behaviour b) Engine.Refresh(b);
            return c;
        }

        public Component GetComponent(Type type) => comps.FirstOrDefault(c => type.IsInstanceOfType(c));
        public T GetComponent<T>() { foreach (Component c in comps) if (c is T t) return t; return default(T); }
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.comps).OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.comps).OfType<T>().ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c && c != null) return c;
            return default(T);
        }

        // Depth first, this object first; inactive objects (and what hangs under them) are skipped unless asked for.
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            for (int i = 0; i < tr.childCount; i++)
                foreach (GameObject g in tr.GetChild(i).gameObject.Tree(includeInactive)) yield return g;
        }

        internal void SetSceneTree(SceneData s, bool isPrefab)
        {
            foreach (GameObject g in Tree(true)) { g.sceneData = s; g.prefab = isPrefab; }
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        internal override Object NameHolder => (Object)go ?? this;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, onEnabled, started;

        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; Engine.Refresh(this); }
        }

        public bool isActiveAndEnabled => m_Enabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            Engine.Step(c);
            return c;
        }

        // As in Unity, the name form stops only coroutines started by name; the scripts start none that way.
        public void StopCoroutine(string methodName) { }
        public void StopCoroutine(Coroutine routine) { if (routine == null) throw new NullReferenceException("routine is null"); routine.done = true; }
        public void StopAllCoroutines() { foreach (Coroutine c in Engine.coroutines) if (c.owner == this) c.done = true; }
    }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 lp;
        [SerializeField] Quaternion lr = Quaternion.identity;
        [SerializeField] Vector3 ls = Vector3.one;
        Transform par;
        List<Transform> kids = new List<Transform>();

        internal void TakeOver(Transform old)
        {
            lp = old.lp; lr = old.lr; ls = old.ls; par = old.par; kids = old.kids;
            foreach (Transform k in kids) k.par = this;
            if (par != null) par.kids[par.kids.IndexOf(old)] = this;
            old.go.comps.Remove(old);
            old.kids = new List<Transform>();
            old.destroyed = true;
        }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value.normalized; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return par == null ? lp : par.TransformPoint(lp); }
            set { lp = par == null ? value : par.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return par == null ? lr : (par.rotation * lr).normalized; }
            set { lr = (par == null ? value : Quaternion.Inverse(par.rotation) * value).normalized; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        // Each local axis's length in the world, so a child turned inside a stretched parent reads its own stretch.
        public Vector3 lossyScale => par == null ? ls : new Vector3(AxisLength(Vector3.right), AxisLength(Vector3.up), AxisLength(Vector3.forward));
        float AxisLength(Vector3 axis) => (TransformPoint(axis) - TransformPoint(Vector3.zero)).magnitude;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lr * Vector3.Scale(ls, p) + lp;
            return par == null ? v : par.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(lr) * ((par == null ? p : par.InverseTransformPoint(p)) - lp);
            return new Vector3(Div(v.x, ls.x), Div(v.y, ls.y), Div(v.z, ls.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public Transform parent { get { return par; } set { SetParent(value, true); } }
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        public void SetAsLastSibling() { if (par != null) { par.kids.Remove(this); par.kids.Add(this); } }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == par) return;
            for (Transform t = p; t != null; t = t.par) if (t == this) return;
            Vector3 wp = position, wls = lossyScale;
            Quaternion wr = rotation;
            bool wasActive = go.activeInHierarchy, wasWoken = go.Woken;
            if (par != null) par.kids.Remove(this);
            par = p;
            if (p != null) { p.kids.Add(this); go.SetSceneTree(p.go.sceneData, p.go.prefab); }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                ls = p == null ? wls : new Vector3(Div(wls.x, p.AxisLength(lr * Vector3.right)), Div(wls.y, p.AxisLength(lr * Vector3.up)), Div(wls.z, p.AxisLength(lr * Vector3.forward)));
            }
            if (wasActive != go.activeInHierarchy || wasWoken != go.Woken) Engine.RefreshTree(go);
        }

        internal void Detach() { if (par != null) par.kids.Remove(this); par = null; }
        internal void Link(Transform p) { par = p; p.kids.Add(this); }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d);
        }

        // About the object's own axes, as Unity's default Space.Self.
        public void Rotate(Vector3 eulers) { localRotation = lr * Quaternion.Euler(eulers); }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < kids.Count; i++) yield return kids[i];
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchoredPosition, m_SizeDelta;

        /// <summary>
        /// Only the two values are stored here: setting anchoredPosition does not move the
        /// transform, unlike Unity, where it places the rect relative to its anchors.
        /// </summary>
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
    }

    public static class Time
    {
        public static float time => (float)Engine.now;
        /// <summary>
        /// Fixed at one thirtieth of a second in this stub, while Unity reports the measured length
        /// of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 30f;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard error only when GAME_DEBUG is set in the environment; Unity
        /// writes every Log and LogError to its console and log.
        /// </summary>
        static bool On => Environment.GetEnvironmentVariable("GAME_DEBUG") != null;
        static void Write(string kind, object m) { if (On) Console.Error.WriteLine(kind + m); }

        public static void Log(object message) => Write("", message);
        public static void LogError(object message) => Write("Error: ", message);
        /// <summary>
        /// Nothing is drawn in this stub; in Unity the line shows in the Scene view for the given
        /// duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f) { }
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() => new System.Diagnostics.StackTrace(1, true).ToString();
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920 by 1080 in this stub, whereas Unity returns the size of the actual screen
        /// or window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        /// <summary>
        /// Only stored here; in Unity these settings lock and hide the real cursor.
        /// </summary>
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal int readyFrame;
        internal double waitUntil;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// The bounds are dropped in this stub, while Unity keeps min and max on the attribute for the
    /// Inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
}
