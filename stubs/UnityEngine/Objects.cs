// Stand-in for Unity's engine (UnityEngine) objects, components and life cycle: plain C#, no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
#pragma warning disable CS0660, CS0661, SYSLIB0050

namespace UnityEngine
{
    public class Object
    {
        internal bool dead;
        string _name;

        public string name
        {
            get => this is Component c ? c.gameObject._name : _name;
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.dead, bn = b is null || b.dead;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);
        /// <summary>
        /// The rotation argument is ignored, since Transform here has no rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, position);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, position);

        public static void Destroy(Object obj, float t = 0) => EngineLoop.destroys.Add((obj, t > 0 ? EngineLoop.scaled + t : double.MinValue));

        /// <summary>
        /// A Transform is left in place without any message, where Unity refuses to destroy it and
        /// logs an error.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject g && g)
            {
                g.Kill();
            }
            else if (obj is Component c && c && !(c is Transform))
            {
                c.Kill();
                c.gameObject.comps.Remove(c);
            }
        }

        /// <summary>
        /// Marks any object, child or root, while Unity honours this only for root objects or
        /// components on them.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) => ((obj as Component)?.gameObject ?? (GameObject)obj).keep = true;

        public static T FindObjectOfType<T>() where T : Object =>
            EngineLoop.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<T>().FirstOrDefault();

        /// <summary>
        /// Only a GameObject or a Component can be copied: any other Object, such as a
        /// ScriptableObject, fails the cast to GameObject, while Unity copies those as well.
        /// </summary>
        static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            var src = (original as Component)?.gameObject ?? (GameObject)(Object)original;
            var root = Build(src, map, pairs);
            foreach (var (a, b) in pairs)
            {
                CopyFields(a, b, map);
            }
            var t = root.transform;
            t._parent = parent;
            parent?.kids.Add(t);
            if (position != null || parent == null)
            {
                t.position = position ?? src.transform.position;
            }
            t.gameObject.Refresh();
            return (T)map[original];
        }

        static GameObject Build(GameObject s, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            // The copy keeps the source's name, where Unity adds "(Clone)" to the name of the new
            // root.
            var g = new GameObject(s._name, s.transform is RectTransform) { activeSelf = s.activeSelf, tag = s.tag, layer = s.layer };
            map[s] = g;
            foreach (var c in s.comps)
            {
                var n = c is Transform ? g.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (n != g.transform)
                {
                    n.gameObject = g;
                    g.comps.Add(n);
                }
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var k in s.transform.kids)
            {
                var kt = Build(k.gameObject, map, pairs).transform;
                kt._parent = g.transform;
                g.transform.kids.Add(kt);
            }
            return g;
        }

        // Unity's serialization rules: public or [SerializeField] instance fields of serializable types.
        internal static IEnumerable<FieldInfo> SerFields(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Ser(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        static bool Ser(Type t) =>
            t.IsArray ? Ser(t.GetElementType())
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Ser(t.GetGenericArguments()[0])
            : t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
              || (t.IsSerializable || t.IsValueType) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerFields(from.GetType()))
            {
                f.SetValue(to, Copy(f.GetValue(from), map));
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            if (v is null || v is string || v.GetType().IsValueType)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out var m) ? m : o;
            }
            if (v is Array a)
            {
                var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    r.SetValue(Copy(a.GetValue(i), map), i);
                }
                return r;
            }
            var c = Activator.CreateInstance(v.GetType(), true);
            if (v is IList l)
            {
                foreach (var e in l)
                {
                    ((IList)c).Add(Copy(e, map));
                }
            }
            else
            {
                CopyFields(v, c, map);
            }
            return c;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new();
        internal bool live, keep;
        /// <summary>
        /// Any string is taken as a tag, while Unity rejects a tag that is not defined in the
        /// project.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name = "New Game Object", params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (var t in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(t);
            }
            Refresh();
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            comps.Add(rect ? new RectTransform { gameObject = this } : new Transform { gameObject = this });
            EngineLoop.all.Add(this);
        }

        public Transform transform => (Transform)comps[0];
        public bool activeInHierarchy => !dead && activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.gameObject = this;
            comps.Add(c);
            c.Sync();
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();

        IEnumerable<GameObject> Tree() => transform.kids.SelectMany(k => k.gameObject.Tree()).Prepend(this);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Refresh();
        }

        // Sends Awake/OnEnable/OnDisable where activeInHierarchy changed, down the subtree.
        internal void Refresh()
        {
            bool now = activeInHierarchy;
            if (now == live)
            {
                return;
            }
            live = now;
            foreach (var c in comps.ToArray())
            {
                c.Sync();
            }
            foreach (var k in transform.kids.ToArray())
            {
                k.gameObject.Refresh();
            }
        }

        internal void Kill()
        {
            foreach (var k in transform.kids.ToArray())
            {
                k.gameObject.Kill();
            }
            live = false;
            foreach (var c in comps.ToArray())
            {
                c.Kill();
            }
            transform._parent?.kids.Remove(transform);
            dead = true;
            EngineLoop.all.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        internal virtual void Sync() { }
        internal virtual void Kill() => dead = true;
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> kids = new();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];
        /// <summary>
        /// Matches only a direct child's name, while Unity's Find also follows paths such as a/b
        /// through grandchildren.
        /// </summary>
        public Transform Find(string n) => kids.FirstOrDefault(k => k.name == n);
        /// <summary>
        /// Points and world positions only add the parents' offsets: neither localScale nor any
        /// rotation enters them, unlike Unity, where each parent's scale and rotation transform the
        /// point.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + p;

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var w = position;
            _parent?.kids.Remove(this);
            _parent = p;
            p?.kids.Add(this);
            if (worldPositionStays)
            {
                position = w;
            }
            gameObject.Refresh();
        }
    }

    /// <summary>
    /// Adds nothing to Transform, where Unity's RectTransform has anchors, pivot and size.
    /// </summary>
    public class RectTransform : Transform
    {
    }

    public class Behaviour : Component
    {
        [SerializeField] bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set { _enabled = value; Sync(); }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new();
        internal bool awoken, on, started;
        internal int readyFrame;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            EngineLoop.routines.Add(c);
            c.Advance();
            return c;
        }

        public void StopAllCoroutines() => EngineLoop.routines.RemoveAll(r => r.owner == this && (r.done = true));

        // Calls the most-derived parameterless method of that name, public or not, like Unity's messages.
        internal object Send(string n)
        {
            var t = GetType();
            if (!methods.TryGetValue((t, n), out var m))
            {
                for (var b = t; m == null && b != null; b = b.BaseType)
                {
                    m = b.GetMethod(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(t, n)] = m;
            }
            try
            {
                return m?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return null;
            }
        }

        internal override void Sync()
        {
            if (gameObject.live && !awoken)
            {
                awoken = true;
                readyFrame = EngineLoop.frame;
                Send("Awake");
            }
            bool now = gameObject.live && enabled && awoken && !dead;
            if (now != on)
            {
                on = now;
                Send(now ? "OnEnable" : "OnDisable");
            }
            if (!gameObject.live)
            {
                StopAllCoroutines();
            }
        }

        internal override void Kill()
        {
            if (on)
            {
                on = false;
                Send("OnDisable");
            }
            if (awoken)
            {
                Send("OnDestroy");
            }
            StopAllCoroutines();
            dead = true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// Only constructs the object: Unity also calls Awake and OnEnable on a new
        /// ScriptableObject, which this stub never does.
        /// </summary>
        public static ScriptableObject CreateInstance(Type t) => (ScriptableObject)Activator.CreateInstance(t, true);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new();
        internal Func<bool> ready;
        internal int frame;
        internal bool done;

        internal void Advance()
        {
            frame = EngineLoop.frame;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    break;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator e2)
                {
                    stack.Push(e2);
                    continue;
                }
                double s = EngineLoop.scaled, u = EngineLoop.unscaled;
                ready = top.Current switch
                {
                    WaitForSeconds w => () => EngineLoop.scaled + 1e-6 >= s + w.seconds,
                    WaitForSecondsRealtime w => () => EngineLoop.unscaled + 1e-6 >= u + w.seconds,
                    WaitUntil w => w.predicate,
                    Coroutine c => () => c.done,
                    _ => () => true
                };
                return;
            }
            done = true;
            EngineLoop.routines.Remove(this);
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped, while Unity keeps it in the attribute's header field for the
        /// Inspector.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinAttribute : Attribute
    {
        /// <summary>
        /// The value is dropped, while Unity keeps it in the attribute's min field.
        /// </summary>
        public MinAttribute(float min) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}
