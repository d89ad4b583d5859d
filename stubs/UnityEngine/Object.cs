// Stand-in for the Unity engine's object model (UnityEngine.CoreModule): Object, GameObject, Component,
// Transform, RectTransform, Behaviour, MonoBehaviour and the yield instructions of coroutines.
// The lifecycle itself (Awake, Start, Update, coroutines, Destroy, scenes) runs in UnityPlayer.Player.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityPlayer;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model. Destroyed objects compare equal to null, and components share
    /// their GameObject's name and tag. Transforms compose position, scale and z rotation through
    /// the parent chain, and lifecycle calls are forwarded to the player.
    /// </summary>
    public class Object
    {
        static int nextId;
        internal int instanceId = ++nextId;
        internal bool isDestroyed;
        string objectName = string.Empty;

        public string name
        {
            get { return this is Component ? ((Component)this).gameObject.objectName : objectName; }
            set { if (this is Component) ((Component)this).gameObject.objectName = value; else objectName = value; }
        }

        public int GetInstanceID() { return instanceId; }

        internal static bool isNull(Object o) { return ReferenceEquals(o, null) || o.isDestroyed; }

        public static implicit operator bool(Object o) { return !isNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = isNull(a);
            bool bNull = isNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Reference equality only, so a destroyed object does not Equals null here even though ==
        /// treats it as null; Unity's Equals follows the same check as its ==.
        /// </summary>
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Player.destroy(obj); }
        public static void DontDestroyOnLoad(Object target) { Player.dontDestroyOnLoad(target); }
        public static Object Instantiate(Object original) { return Player.instantiate(original); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = (T)Player.instantiate(original, true, position, rotation);
            return copy;
        }

        internal Object shallowCopy() { return (Object)MemberwiseClone(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool activeFlag = true;
        internal bool asset;
        internal bool keepOnLoad;
        string tagName = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            tr = new RectTransform();
            tr.go = this;
            components.Add(tr);
            Player.register(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy { get { return !isDestroyed && activeFlag && (tr.parentTr == null || tr.parentTr.go.activeInHierarchy); } }
        public string tag { get { return tagName; } set { tagName = value; } }
        public int layer { get; set; }

        public void SetActive(bool value) { Player.setActive(this, value); }
        public bool CompareTag(string tag) { return tagName == tag; }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T && !c.isDestroyed) return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            collect(this, includeInactive, found);
            return found.ToArray();
        }

        internal T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        // an object switched off itself is left out (with its children); one that is off only because an ancestor
        // is off is searched, as the game's carousel relies on when it fills its slots under a hidden container
        static void collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (go.isDestroyed || (!includeInactive && !go.activeFlag)) return;
            foreach (Component c in go.components)
            {
                if (c is T && !c.isDestroyed) found.Add((T)(object)c);
            }
            foreach (Transform child in go.tr.children.ToArray())
            {
                collect(child.go, includeInactive, found);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)Player.addComponent(this, typeof(T)); }

        public static GameObject Find(string name) { return Player.find(name); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Player.findWithTag(tag); }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.tr; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public bool CompareTag(string tag) { return go.CompareTag(tag); }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
    }

    public class Transform : Component
    {
        internal Transform parentTr;
        internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Vector3 localEuler;
        internal Vector3 localScl = new Vector3(1, 1, 1);

        public Transform parent { get { return parentTr; } set { SetParent(value, true); } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPos = position;
            Vector3 worldEuler = eulerAngles;
            if (parentTr != null) parentTr.children.Remove(this);
            parentTr = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPos;
                eulerAngles = worldEuler;
            }
            Player.activityChanged(go, wasActive);
        }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Quaternion localRotation { get { return Quaternion.Euler(localEuler.x, localEuler.y, localEuler.z); } set { localEuler = value.euler; } }
        public Vector3 localEulerAngles { get { return Quaternion.Euler(localEuler.x, localEuler.y, localEuler.z).eulerAngles; } set { localEuler = value; } }

        public Vector3 eulerAngles
        {
            get { return Quaternion.Euler(worldEuler.x, worldEuler.y, worldEuler.z).eulerAngles; }
            set { localEuler = parentTr == null ? value : value - parentTr.worldEuler; }
        }

        internal Vector3 worldEuler { get { return parentTr == null ? localEuler : localEuler + parentTr.worldEuler; } }

        /// <summary>
        /// Internal here, whereas Unity's lossyScale is public; it multiplies scales down the
        /// parent chain and ignores rotation.
        /// </summary>
        internal Vector3 lossyScale
        {
            get
            {
                if (parentTr == null) return localScl;
                Vector3 p = parentTr.lossyScale;
                return new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
            }
        }

        public Vector3 position
        {
            get { return parentTr == null ? localPos : parentTr.TransformPoint(localPos); }
            set { localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
        }

        /// <summary>
        /// Only the z angle rotates the point, so x and y rotations have no effect here, unlike
        /// Unity's full 3D rotation.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 scaled = new Vector3(p.x * localScl.x, p.y * localScl.y, p.z * localScl.z);
            Vector3 inParent = rotate(scaled, localEuler.z) + localPos;
            return parentTr == null ? inParent : parentTr.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentTr == null ? p : parentTr.InverseTransformPoint(p);
            Vector3 r = rotate(inParent - localPos, -localEuler.z);
            return new Vector3(div(r.x, localScl.x), div(r.y, localScl.y), div(r.z, localScl.z));
        }

        static float div(float a, float b) { return b == 0 ? 0 : a / b; }

        static Vector3 rotate(Vector3 v, float degrees)
        {
            if (degrees == 0) return v;
            double rad = degrees * Math.PI / 180.0;
            float c = (float)Math.Cos(rad);
            float s = (float)Math.Sin(rad);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }
    }

    /// <summary>Every GameObject here carries a RectTransform, so UI and world objects share one kind of transform.</summary>
    public class RectTransform : Transform
    {
        internal Vector2 size = new Vector2(100, 100);
        internal Vector2 anchors;

        /// <summary>
        /// Reads and writes the local position's x and y directly, ignoring anchors; Unity measures
        /// anchoredPosition from the anchor reference point.
        /// </summary>
        public Vector2 anchoredPosition { get { return new Vector2(localPos.x, localPos.y); } set { localPos = new Vector3(value.x, value.y, localPos.z); } }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Rect rect { get { return new Rect(-size.x * pivot.x, -size.y * pivot.y, size.x, size.y); } }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                Player.enabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) { return Player.startCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { Player.stopCoroutine(routine); }
        public void StopAllCoroutines() { Player.stopAllCoroutines(this); }
        public void Invoke(string methodName, float time) { Player.invoke(this, methodName, time); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingFor;
        internal int resumeFrame;
        internal float resumeTime;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is not stored; Unity adds the required components when a component
        /// carrying this attribute is added.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }
}
