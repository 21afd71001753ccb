// Stand-in for Unity's engine (not Unity itself): objects, GameObjects, components, transforms and
// MonoBehaviour messages and coroutines, run frame by frame by the host entry points in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = --nextId;
        internal bool destroyed;
        public virtual string name { get; set; }
        public int GetInstanceID() { return id; }
        static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        // Unity's fake null: a destroyed object equals null and converts to false.
        public static implicit operator bool(Object o) { return Alive(o); }
        public static bool operator ==(Object a, Object b) { return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }
        public override int GetHashCode() { return id; }
        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) { if (Alive(obj)) Engine.ScheduleDestroy(obj, t); }
        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.Objects.Where(g => g && g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().Where(c => Alive(c)).ToArray();
        }
        internal virtual void DestroyNow() { destroyed = true; }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public Transform transform { get; private set; }
        /// <summary>
        /// Any number is kept, while Unity allows only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is kept, while Unity throws for a tag not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => active;
        internal bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.Objects.Add(this);
        }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var type in components) AddComponent(type); }

        void Attach(Component c) { c.gameObject = this; components.Add(c); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        internal Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if ((type == typeof(RectTransform) || type.Namespace == "UnityEngine.UI" || type == typeof(Canvas)) && !(transform is RectTransform))
            {
                // A RectTransform replaces the Transform in place, as Unity's RequireComponent does.
                var rect = new RectTransform();
                transform.MoveTo(rect);
                components[components.IndexOf(transform)] = rect;
                rect.gameObject = this;
                transform.destroyed = true;
                transform = rect;
            }
            if (type == typeof(RectTransform)) return transform;
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && components.Any(type.IsInstanceOfType)) return null;
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            // The renderers that Unity's RequireComponent adds with them.
            if (component is ParticleSystem && GetComponent<ParticleSystemRenderer>() == null) AddComponent<ParticleSystemRenderer>();
            if (component is TextMesh && GetComponent<MeshRenderer>() == null) AddComponent<MeshRenderer>();
            if (component is MonoBehaviour behaviour && activeInHierarchy) behaviour.Wake();
            return component;
        }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(c => c is Object o && o); }
        /// <summary>
        /// Turning an object off sends nothing, while Unity sends OnDisable to its active
        /// behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value && activeInHierarchy) WakeAll();
        }
        internal void WakeAll()
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) b.Wake();
            foreach (var child in transform.children.ToList()) if (child.gameObject.active) child.gameObject.WakeAll();
        }
        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (var child in transform.children.ToList()) child.gameObject.DestroyNow();
            foreach (var c in components.ToList()) c.DestroyNow();
            transform.SetParent(null, true);
            base.DestroyNow();
            Engine.Objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return Engine.Hierarchy(gameObject).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray(); }
        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (this is MonoBehaviour b && b.awake) b.Send("OnDestroy");
            base.DestroyNow();
            gameObject.components.Remove(this);
            Engine.Coroutines.RemoveAll(r => r.owner == this);
            if (this is MonoBehaviour) Engine.Behaviours.Remove((MonoBehaviour)this);
        }
    }

    /// <summary>
    /// Setting this only stores the flag, while Unity also sends OnEnable or OnDisable when it
    /// changes.
    /// </summary>
    public class Behaviour : Component { public bool enabled { get; set; } = true; }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float since;
    }
    public class WaitForSeconds { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime { internal readonly float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool awake;
        Action update, lateUpdate;
        /// <summary>
        /// Only Awake is sent, once. Unity also sends OnEnable here and later Start, and this stub
        /// never calls either.
        /// </summary>
        internal void Wake() { if (awake) return; awake = true; Engine.Behaviours.Add(this); Send("Awake"); }
        internal static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return messages[(type, name)] = m;
        }
        internal void Send(string name) { Engine.Guard(() => Message(GetType(), name)?.Invoke(this, null)); }
        internal void Tick(bool late)
        {
            if (late) Engine.Guard(lateUpdate ??= Bind("LateUpdate"));
            else Engine.Guard(update ??= Bind("Update"));
        }
        Action Bind(string name) { var m = Message(GetType(), name); return m == null ? () => { } : (Action)Delegate.CreateDelegate(typeof(Action), this, m); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine starts and runs to its first yield even on an inactive object, and is
            // dropped only at the next coroutine pass. Unity logs an error instead and does not
            // start it.
            var c = new Coroutine { owner = this, routine = routine };
            Engine.Coroutines.Add(c);
            Engine.Step(c);
            return c;
        }
        public void StopCoroutine(Coroutine routine) { Engine.Coroutines.Remove(routine); }
        public void StopAllCoroutines() { Engine.Coroutines.RemoveAll(r => r.owner == this); }
    }

    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public int childCount => children.Count;
        public Transform GetChild(int index) { return children[index]; }
        public Transform parent { get => parentTransform; set => SetParent(value, true); }
        Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition);
            set => localPosition = parentTransform == null ? value : Vector3.Unscale(Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), parentTransform.lossyScale);
        }
        // Only turns about z, as a 2D game does.
        public Vector3 right
        {
            get => rotation * new Vector3(1, 0, 0);
            set => rotation = Quaternion.Euler(0, 0, Mathf.Atan2(value.y, value.x) * Mathf.Rad2Deg);
        }
        public void Rotate(float xAngle, float yAngle, float zAngle) { localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle); }
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 p = position, s = lossyScale; Quaternion r = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = p; rotation = r;
                localScale = newParent == null ? s : Vector3.Unscale(s, newParent.lossyScale);
            }
            if (newParent != null && newParent.gameObject.activeInHierarchy && gameObject.activeSelf) gameObject.WakeAll();
        }
        public void SetAsFirstSibling() { if (parentTransform != null) { parentTransform.children.Remove(this); parentTransform.children.Insert(0, this); } }
        public void SetAsLastSibling() { if (parentTransform != null) { parentTransform.children.Remove(this); parentTransform.children.Add(this); } }
        internal void MoveTo(Transform other)
        {
            other.localPosition = localPosition; other.localRotation = localRotation; other.localScale = localScale;
            other.parentTransform = parentTransform;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(this)] = other;
            other.children.AddRange(children);
            foreach (var child in children) child.parentTransform = other;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(.5f, .5f);
        public Vector2 anchorMax { get; set; } = new Vector2(.5f, .5f);
        public Vector2 pivot { get; set; } = new Vector2(.5f, .5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
        // The root canvas fills the 1600x900 screen.
        public Rect rect
        {
            get
            {
                Vector2 parentSize = parent is RectTransform p ? p.rect.size : new Vector2(Engine.ScreenWidth, Engine.ScreenHeight);
                Vector2 size = Vector2.Scale(parentSize, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
