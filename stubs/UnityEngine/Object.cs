// Stand-in for Unity's Object, GameObject, Component, Behaviour and MonoBehaviour (not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds object identity with Unity's destroyed-equals-null rule, the GameObject and component
    /// tree, and reflection-based Instantiate, all registered in Host's lists so the frame loop can
    /// find and message them. Destroy accepts only a GameObject here, whereas Unity can also
    /// destroy a single component.
    /// </summary>
    public class Object
    {
        string objectName;
        internal bool destroyed; // set when a Destroy takes effect (end of frame) or by Host.Reset

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool Live(Object o) { return (object)o != null && !o.destroyed; }

        // A destroyed object compares equal to null and reads as false.
        public static implicit operator bool(Object o) { return Live(o); }
        public static bool operator ==(Object a, Object b) { return Live(a) || Live(b) ? ReferenceEquals(a, b) : true; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // Deferred to the end of the frame.
        public static void Destroy(Object obj) { Host.doomed.Add((GameObject)obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target is Component c ? c.gameObject : (GameObject)target;
            g.transform.root.gameObject.keep = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            IEnumerable<GameObject> live = Host.objects.Where(g => g.activeInHierarchy);
            return (typeof(T) == typeof(GameObject) ? live.Cast<Object>() : live.SelectMany(g => g.components)).OfType<T>().ToArray();
        }

        // Copies the hierarchy: each component is a new instance with its public and [SerializeField] fields copied,
        // lists and arrays copied, references into the copied hierarchy pointing at the copies.
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            GameObject src = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            Host.dormant++;
            GameObject root = Copy(src, parent, map);
            Host.dormant--;
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component)pair.Value, map);
            root.name = src.name + "(Clone)";
            if (parent == null)
            {
                root.transform.position = src.transform.position;
                root.transform.rotation = src.transform.rotation;
            }
            if (Host.dormant == 0)
            {
                foreach (Object o in map.Values)
                    if (o is GameObject made) made.dormant = false;
                Host.SyncTree(root);
            }
            return (T)map[original];
        }

        static GameObject Copy(GameObject s, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(s.name) { layer = s.layer, tag = s.tag, active = s.active };
            Transform t = g.transform;
            map[s] = g;
            map[s.transform] = t;
            t.localPosition = s.transform.localPosition;
            t.localRotation = s.transform.localRotation;
            t.localScale = s.transform.localScale;
            if (parent != null) t.SetParent(parent, false);
            foreach (Component c in s.components)
                if (!(c is Transform)) map[c] = g.Attach(c.GetType());
            foreach (Transform child in s.transform.children)
                Copy(child.gameObject, t, map);
            return g;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(dst, Remap(f.GetValue(src), map));
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o && map.TryGetValue(o, out Object copy)) return copy;
            if (v is Array a)
            {
                Array b = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++) b.SetValue(Remap(a.GetValue(i), map), i);
                return b;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                IList n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in list) n.Add(Remap(x, map));
                return n;
            }
            // Any other reference, such as a plain class instance or a Dictionary, ends up shared
            // between the original and the copy, whereas Unity's serialization gives a clone its
            // own instance of a serializable class and leaves unserialized types at their
            // defaults.
            return v;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool dormant; // built in a scene not yet woken, being copied, or a prefab asset: gets no messages
        internal bool asset;   // a prefab asset: in no scene, never found or updated
        internal bool keep;    // DontDestroyOnLoad
        public int layer;
        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            asset = Host.prefab;
            dormant = Host.dormant > 0;
            transform = new Transform { gameObject = this };
            this.components.Add(transform);
            if (!asset) Host.objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (!value) Host.Stop(c => Host.IsUnder(c.owner.transform, transform));
            Host.SyncTree(this);
        }

        public static GameObject Find(string name) { return Host.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            return Attach(type);
        }

        internal Component Attach(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && !asset)
            {
                Host.behaviours.Add(b);
                Host.Sync(b);
            }
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T GetComponentInChildren<T>() { return (T)(object)Collect(typeof(T), false, new List<Component>()).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return Collect(typeof(T), false, new List<Component>()).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Collect(type, includeInactive, new List<Component>()).ToArray(); }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                Component c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        // Self and descendants, depth first; without includeInactive only those active in the hierarchy.
        internal List<Component> Collect(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy) return list;
            list.AddRange(components.Where(type.IsInstanceOfType));
            foreach (Transform child in transform.children) child.gameObject.Collect(type, includeInactive, list);
            return list;
        }

        // Calls the method on every script of this object that has it; a one-parameter method gets value.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour b) Host.Call(b, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return gameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool isEnabled = true;

        // Sends OnDisable/OnEnable (when active); coroutines keep running.
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour b) Host.Sync(b);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, on, started; // Awake sent; OnEnable sent (and no OnDisable since); Start sent

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine starts even on an inactive object, whereas Unity refuses with an error
            // in that case.
            Coroutine c = new Coroutine { routine = routine, owner = this };
            Host.coroutines.Add(c);
            Host.Resume(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine) { Host.Stop(c => c == routine); }
        public void StopCoroutine(IEnumerator routine) { Host.Stop(c => c.owner == this && c.routine == routine); }
        public void StopAllCoroutines() { Host.Stop(c => c.owner == this); }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.invokes.Add(new Host.Invocation { owner = this, method = methodName, time = Time.time + time, repeat = repeatRate });
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;  // what it last yielded
        internal float until;  // for WaitForSeconds
        internal int frame;    // the frame it last ran in
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }
}
