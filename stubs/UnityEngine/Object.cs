// Stand-in for Unity's object model (UnityEngine.CoreModule): objects, GameObjects, components,
// transforms, MonoBehaviour lifecycle and coroutines, driven step by step by Engine.Step().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

    public class Object
    {
        private string _name = "";
        internal bool destroyed;
        public HideFlags hideFlags;
        public virtual string name { get => _name; set => _name = value; }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool na = !a, nb = !b;
            if (na || nb) return na && nb;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : (o == null && !this);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, position, rotation);
        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        internal Object ShallowCopy() => (Object)MemberwiseClone();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        private bool _active = true;
        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.Attach(this);
            components.Add(transform);
        }
        internal GameObject(string name, bool asset) : this(name) { isAsset = asset; }

        public GameObject gameObject => this;
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => !transform.root.gameObject.isAsset;

        public void SetActive(bool value)
        {
            if (_active == value) return;
            bool was = activeInHierarchy;
            _active = value;
            if (!inScene) return;
            if (!was && activeInHierarchy) Engine.Activate(this);
            else if (was && !activeInHierarchy) Engine.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            if (inScene && activeInHierarchy) Engine.Wake(c);
            return c;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t && c) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c) && c) return c; return null; }
        public T[] GetComponents<T>() => components.Where(c => c && c is T).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        private static void Collect<T>(GameObject g, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !g.activeSelf) return;
            foreach (var c in g.components) if (c is T t && c) list.Add(t);
            foreach (var child in g.transform.children.ToArray()) Collect(child.gameObject, list, includeInactive);
        }
    }

    public class Component : Object
    {
        private GameObject _gameObject;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public string tag => _gameObject.tag;
        public override string name { get => _gameObject != null ? _gameObject.name : base.name; set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
        internal void Attach(GameObject g) => _gameObject = g;
        internal bool awoken, started, onEnabled;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (awoken && gameObject.inScene && gameObject.activeInHierarchy)
                {
                    if (value) Engine.CallEnable(this); else Engine.CallDisable(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public sealed class Coroutine { internal IEnumerator routine; internal MonoBehaviour owner; internal float resumeAt; }
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            bool was = gameObject.inScene && gameObject.activeInHierarchy;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            bool now = gameObject.inScene && gameObject.activeInHierarchy;
            // Only the inactive-to-active case is handled in this stub, unlike Unity, which also
            // sends OnDisable when an object is moved under an inactive parent.
            if (!was && now) Engine.Activate(gameObject);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindDeep(string n) => n == name ? this : children.Select(c => c.FindDeep(n)).FirstOrDefault(t => t != null);

        /// <summary>Set on a model that RoR2's ModelLocator detaches: it follows its parent's position and rotation, not its scale.</summary>
        internal bool ignoreParentScale;
        public Vector3 lossyScale => _parent == null || ignoreParentScale ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime = 0.02f;
        public static float time;
        public static float fixedTime;
        /// <summary>
        /// Never read by Engine.Step in this stub, unlike Unity, which scales deltaTime and the
        /// fixed-step rate by it.
        /// </summary>
        public static float timeScale = 1f;
    }

    public static class Resources
    {
        /// <summary>
        /// This stub returns only awakened scene components, unlike Unity, which also returns
        /// assets, objects that were never activated and non-component objects such as GameObjects.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.live.Where(c => c && c.gameObject.inScene).OfType<T>().ToArray();
    }

    /// <summary>The game loop: runs scene objects' lifecycle, physics and coroutines, 50 steps a second.</summary>
    public static class Engine
    {
        internal static readonly List<Component> live = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, float at)> pending = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        public static bool stepping;
        public static event Action onFixedStep;

        public static IEnumerable<GameObject> SceneRoots() => live.Select(c => c ? c.transform.root.gameObject : null).Where(g => g).Distinct().ToList();

        public static void Step()
        {
            stepping = true;
            Time.fixedTime += Time.fixedDeltaTime;
            // Update runs exactly once per fixed step here, with deltaTime equal to
            // fixedDeltaTime, unlike Unity, where Update runs once per rendered frame with a
            // varying deltaTime.
            Time.deltaTime = Time.fixedDeltaTime;
            for (int i = 0; i < live.Count; i++)
            {
                var c = live[i];
                if (!IsRunnable(c)) continue;
                if (!c.started) { c.started = true; Call(c, "Start"); }
                if (IsRunnable(c)) Call(c, "FixedUpdate");
            }
            onFixedStep?.Invoke();
            Physics.Simulate(Time.fixedDeltaTime);
            Time.time = Time.fixedTime;
            foreach (var c in Runnable()) if (c.started) Call(c, "Update");
            foreach (var co in coroutines.ToList()) if (co.resumeAt <= Time.time + 1e-4f) Advance(co);
            foreach (var c in Runnable()) if (c.started) Call(c, "LateUpdate");
            stepping = false;
            foreach (var p in pending.ToList()) if (p.at <= Time.time + 1e-4f) { pending.Remove(p); DestroyNow(p.obj); }
            live.RemoveAll(c => !c);
        }

        private static bool IsRunnable(Component c) => c && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy && c.gameObject.inScene;
        private static List<Component> Runnable() => live.Where(IsRunnable).ToList();

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }
        public static void Call(Component c, string name)
        {
            var m = Find(c.GetType(), name);
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { Console.Error.WriteLine($"{c.GetType().Name}.{name}: {e.InnerException}"); }
        }
        /// <summary>Calls a method by name on every component of the object, as Unity's SendMessage and animation events do.</summary>
        public static void SendMessage(GameObject g, string name)
        {
            foreach (var c in g.components.ToList()) if (c && (!(c is Behaviour b) || b.enabled)) Call(c, name);
        }

        internal static void Wake(Component c)
        {
            if (c.awoken || !c) return;
            c.awoken = true;
            live.Add(c);
            Call(c, "Awake");
            if (c is Behaviour b && b.enabled && c) CallEnable(b);
        }
        internal static void CallEnable(Behaviour b) { if (b.onEnabled) return; b.onEnabled = true; Call(b, "OnEnable"); }
        internal static void CallDisable(Behaviour b)
        {
            if (!b.onEnabled) return;
            b.onEnabled = false;
            // Coroutines stop whenever a behaviour is disabled in this stub, including when
            // enabled is set to false, unlike Unity, which stops them only on deactivation or
            // destruction, not when the component is just disabled.
            coroutines.RemoveAll(co => co.owner == b);
            Call(b, "OnDisable");
        }
        internal static void Activate(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToList())
            {
                if (!c.awoken) Wake(c);
                else if (c is Behaviour b && b.enabled) CallEnable(b);
            }
            foreach (var child in g.transform.children.ToList()) Activate(child.gameObject);
        }
        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.ToList()) if (c is Behaviour b) CallDisable(b);
            foreach (var child in g.transform.children.ToList()) Deactivate(child.gameObject);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            // Outside a step, a zero delay destroys the object at once in this stub, unlike Unity,
            // which always defers destruction until after the current Update loop.
            if (t <= 0 && !stepping) DestroyNow(obj);
            else pending.Add((obj, Time.time + t));
        }
        public static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                foreach (var child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in g.components.ToList()) Kill(c);
                g.transform._parent?.children.Remove(g.transform);
                g.destroyed = true;
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c) { Kill(c); c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }
        private static void Kill(Component c)
        {
            if (c is Behaviour b) CallDisable(b);
            if (c.awoken) Call(c, "OnDestroy");
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        private static void Advance(Coroutine co)
        {
            if (!co.owner || !co.routine.MoveNext()) { coroutines.Remove(co); return; }
            co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time + Time.deltaTime;
        }

        /// <summary>Destroys every object in the scene but those kept, as loading a new scene does.</summary>
        public static void ClearScene(params GameObject[] keep)
        {
            foreach (var r in SceneRoots().Where(r => !keep.Contains(r))) DestroyNow(r);
            live.RemoveAll(c => !c);
            coroutines.Clear();
            pending.Clear();
        }
    }

    /// <summary>Instantiate: copies a whole hierarchy and points every reference into the original at its copy.</summary>
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original is GameObject go) return CloneGameObject(go, parent, position, rotation, false);
            if (original is Component comp)
            {
                var map = new Dictionary<object, object>(new RefEq());
                var copy = CloneGameObject(comp.gameObject, parent, position, rotation, false, map);
                return (Object)map[comp];
            }
            var o = original.ShallowCopy();
            o.destroyed = false;
            if (o is ICloneHook h) h.OnCloned();
            return o;
        }

        public static GameObject CloneGameObject(GameObject go, Transform parent, Vector3? position, Quaternion? rotation, bool asAsset, Dictionary<object, object> map = null)
        {
            map = map ?? new Dictionary<object, object>(new RefEq());
            var copy = Copy(go, map);
            foreach (var v in map.Values.ToList()) RemapFields(v, map);
            copy.transform._parent = null;
            copy.isAsset = asAsset;
            if (parent != null)
            {
                copy.transform._parent = parent;
                parent.children.Add(copy.transform);
            }
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            if (copy.inScene) Engine.Activate(copy);
            return copy;
        }

        private static GameObject Copy(GameObject g, Dictionary<object, object> map)
        {
            var c = (GameObject)g.ShallowCopy();
            c.destroyed = false;
            map[g] = c;
            foreach (var comp in g.components.Where(x => x))
            {
                var cc = (Component)comp.ShallowCopy();
                cc.awoken = cc.started = cc.onEnabled = false;
                map[comp] = cc;
            }
            foreach (var child in g.transform.children) Copy(child.gameObject, map);
            return c;
        }

        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => !x.FieldType.IsPrimitive && x.FieldType != typeof(string) && !x.FieldType.IsEnum && !typeof(Delegate).IsAssignableFrom(x.FieldType)));
            return fieldCache[type] = list.ToArray();
        }

        private static void RemapFields(object target, Dictionary<object, object> map)
        {
            foreach (var f in Fields(target.GetType())) f.SetValue(target, Remap(f.GetValue(target), map, 0));
        }

        private static object Remap(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || depth > 3) return v;
            if (v is Object) return map.TryGetValue(v, out var m) ? m : v;
            var type = v.GetType();
            if (v is Array arr)
            {
                var copy = (Array)arr.Clone();
                var et = type.GetElementType();
                if (!et.IsPrimitive && !et.IsEnum && et != typeof(string))
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) list.Add(Remap(e, map, depth + 1));
                return list;
            }
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Dictionary<,>) || type.GetGenericTypeDefinition() == typeof(HashSet<>)))
                return Activator.CreateInstance(type, v);
            if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Namespace != "UnityEngine")
            {
                foreach (var f in Fields(type)) f.SetValue(v, Remap(f.GetValue(v), map, depth + 1));
                return v;
            }
            return v;
        }

        private class RefEq : IEqualityComparer<object>
        {
            public new bool Equals(object a, object b) => ReferenceEquals(a, b);
            public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
        }
    }

    /// <summary>Lets a plain object (a material) fix up its own state after Instantiate copies it.</summary>
    internal interface ICloneHook { void OnCloned(); }
}
