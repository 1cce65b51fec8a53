// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and the attributes and yield instructions the game uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static void Destroy(Object obj, float t = 0f) { Runtime.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Runtime.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj) { Runtime.DontDestroyOnLoad(obj); }

        public static T Instantiate<T>(T original) where T : Object { return Runtime.Instantiate(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Runtime.Instantiate(original, parent, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Runtime.Instantiate(original, null, position, rotation); }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Runtime.LiveObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public override string ToString() { return name; }
    }
#pragma warning restore CS0660, CS0661

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] internal bool liveRoot;
        [NonSerialized] internal bool dontDestroy;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // A new object gets a RectTransform here. The engine gives an object made with new
            // GameObject a plain Transform.
            var t = new RectTransform();
            t.go = this;
            this.components.Add(t);
            Runtime.Created(this);
            foreach (var c in components) AddComponent(c);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        internal bool live { get { return transform.root.gameObject.liveRoot && !destroyed; } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Runtime.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.go = this;
            components.Add(c);
            Runtime.Refresh(this, false);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        // The object itself is always included, as the engine's GetComponentsInChildren searches it whatever its state.
        internal IEnumerable<GameObject> Hierarchy(bool includeInactive)
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                if (includeInactive || child.gameObject.activeInHierarchy)
                    foreach (var g in child.gameObject.Hierarchy(includeInactive)) yield return g;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Hierarchy(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        /// <summary>A plain name finds the first active live object of that name; a path "a/b" goes down from a root.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
                foreach (var root in Runtime.roots.ToArray())
                    if (root.name == parts[0] && root.activeInHierarchy)
                    {
                        var t = root.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Runtime.LiveObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (go != null) Runtime.Refresh(go, false);
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && go != null && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, onEnabled, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Runtime.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            return Runtime.StartCoroutine(this, (IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(Coroutine routine) { Runtime.StopCoroutines(this, c => c.handle == routine); }
        public void StopAllCoroutines() { Runtime.StopCoroutines(this, c => true); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The bounds are thrown away here. The engine's RangeAttribute keeps them in its min and
        /// max fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    public class YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// This always reports done. The engine's operation reports false until its work has
        /// finished.
        /// </summary>
        public virtual bool isDone { get { return true; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool finished;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public static class Debug
    {
        public static void Log(object message) { Runtime.Log(message + ""); }
        /// <summary>
        /// Errors go to the same log as plain messages, with nothing to mark them. The engine logs
        /// them as errors.
        /// </summary>
        public static void LogError(object message) { Runtime.Log(message + ""); }
        public static void LogException(Exception exception) { Runtime.Log(exception.ToString()); }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Application
    {
        public static void Quit() { Runtime.quitRequested = true; }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed settable values here. The engine reports the real screen size, and its
        /// width and height can only be read.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class SystemInfo
    {
        // A stable id for this machine, as the engine derives one from the device.
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    return string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName)).Select(b => b.ToString("x2")));
            }
        }
    }
}
