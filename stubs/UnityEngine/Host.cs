// Stand-in for the engine's own loop (not the real engine): the host side a program uses to register scenes and
// resources, advance frames and set input. The only class here that is not Unity's API.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Runs frames by hand for the stub engine: each Step sets Time.time, starts new scripts, then
    /// sends FixedUpdate, Update, due Invoke calls, coroutine resumes, LateUpdate and end-of-frame
    /// resumes, and finally applies queued destroys and scene loads; scripts, scenes and resources
    /// all live in these static lists.
    /// </summary>
    public static class Host
    {
        public static bool quitRequested; // set by Application.Quit

        internal const int Seed = 1;
        internal static List<GameObject> objects = new List<GameObject>(); // live, non-asset, in creation order
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<GameObject> doomed = new List<GameObject>();
        internal static List<string> sceneNames = new List<string>();
        internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static string activeScene;
        internal static int dormant; // > 0 while a scene or prefab is built or a copy is made
        internal static bool prefab;
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static List<SceneLoad> loads = new List<SceneLoad>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frame;
        static bool stepping;

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float time, repeat; // repeat < 0: once
        }

        class SceneLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation op;
            public int frames;
        }

        // Everything gone at once, without messages.
        public static void Reset()
        {
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            loads.Clear();
            sceneNames.Clear();
            scenes.Clear();
            resources.Clear();
            activeScene = null;
            frame = 0;
            Time.time = 0;
            stepping = false;
            dormant = 0;
            prefab = false;
            quitRequested = false;
            Input.held.Clear();
            Input.axes.Clear();
            Input.joysticks = new string[0];
            Input.mousePosition = Vector3.zero;
            Input.mouseHeld.Clear();
            ClearEdges();
            // Re-seeding with the fixed Seed makes every run after Reset draw the same random
            // sequence.
            Random.rng = new System.Random(Seed);
            Button.selected = null;
            SceneManager.Clear();
        }

        // Registers a scene in build order; build() creates its GameObjects.
        public static void AddScene(string name, Action build)
        {
            sceneNames.Add(name);
            scenes[name] = build;
        }

        public static void AddResource(string path, Object asset) { resources[path] = asset; }

        // The hierarchy build returns is an asset: in no scene, no messages, never found or updated.
        public static GameObject Prefab(Func<GameObject> build)
        {
            prefab = true;
            dormant++;
            GameObject g = build();
            dormant--;
            prefab = false;
            return g;
        }

        public static void Step(int frames = 1)
        {
            for (int n = 0; n < frames; n++)
            {
                stepping = true;
                frame++;
                Time.time = frame * Time.fixedDeltaTime;
                // An object made during Start starts now too.
                for (List<MonoBehaviour> todo = Pending(); todo.Count > 0; todo = Pending())
                    foreach (MonoBehaviour b in todo)
                        if (b.on && !b.started)
                        {
                            b.started = true;
                            Call(b, "Start");
                        }
                // FixedUpdate runs exactly once per Step, and Time.time is frame count times
                // fixedDeltaTime, whereas Unity runs FixedUpdate zero or more times per frame
                // depending on real elapsed time.
                Each("FixedUpdate");
                Each("Update");
                foreach (Invocation i in invokes.ToArray())
                {
                    if (i.time > Time.time) continue;
                    if (i.repeat < 0) invokes.Remove(i);
                    else i.time += i.repeat;
                    Call(i.owner, i.method);
                }
                foreach (Coroutine c in coroutines.ToArray())
                    if (!c.done && c.frame < frame && (c.wait == null || c.wait is WaitForSeconds && Time.time >= c.until)) Resume(c);
                Each("LateUpdate");
                foreach (Coroutine c in coroutines.ToArray())
                    if (!c.done && c.wait is WaitForEndOfFrame) Resume(c);
                while (doomed.Count > 0)
                {
                    GameObject g = doomed[0];
                    doomed.RemoveAt(0);
                    Kill(g);
                }
                foreach (SceneLoad l in loads.ToArray())
                {
                    if (--l.frames > 0)
                    {
                        // Progress follows a fixed schedule: a load queued with 4 frames reads
                        // 0.3, 0.6 and 0.9 on the next three Steps and completes on the fourth,
                        // whereas Unity's progress follows the real loading work.
                        l.op.progress = 0.3f * (4 - l.frames);
                        continue;
                    }
                    loads.Remove(l);
                    Load(l.name, l.mode, l.op);
                }
                ClearEdges();
                stepping = false;
            }
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held ? Input.held.Add(key) : Input.held.Remove(key)) (held ? Input.down : Input.up).Add(key);
        }

        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetJoystickNames(params string[] names) { Input.joysticks = names; }
        public static void SetMouse(Vector3 screenPosition) { Input.mousePosition = screenPosition; }

        public static void SetMouseButton(int button, bool held)
        {
            if (!held) Input.mouseHeld.Remove(button);
            else if (Input.mouseHeld.Add(button)) Input.mouseDown.Add(button);
        }

        // What the animation timeline would do: raises the skeleton's AnimationState.Event now.
        public static void FireSpineEvent(Spine.Unity.SkeletonAnimation skeleton, string eventName) { skeleton.state.Raise(eventName); }

        static void ClearEdges()
        {
            Input.down.Clear();
            Input.up.Clear();
            Input.mouseDown.Clear();
        }

        static List<MonoBehaviour> Pending() { return behaviours.Where(b => b.on && !b.started).ToList(); }

        // Updates go to started, enabled scripts on active objects.
        static void Each(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.on && b.started) Call(b, message);
        }

        // A message by name, private too, looked up from the runtime type towards its bases. An exception is
        // written out and the frame goes on, as in Unity.
        internal static void Call(MonoBehaviour b, string name, object arg = null)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[(type, name)] = m;
            }
            // A message that no method receives is dropped silently, whereas Unity's SendMessage
            // logs an error by default.
            if (m == null) return;
            object[] args = null;
            // A one-parameter method gets arg, with a string converted to a primitive parameter
            // type, whereas Unity's SendMessage passes the value unconverted.
            if (m.GetParameters().Length == 1)
            {
                Type p = m.GetParameters()[0].ParameterType;
                // A typed host command ("send Bird SetHook true") gives text.
                args = new[] { arg is string s && p.IsPrimitive ? Convert.ChangeType(s, p, CultureInfo.InvariantCulture) : arg };
            }
            try { m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Console.WriteLine(e); }
        }

        // Awake when first active; OnEnable/OnDisable as enabled-and-active changes.
        internal static void Sync(MonoBehaviour b)
        {
            GameObject g = b.gameObject;
            if (g.dormant || b.destroyed) return;
            if (!b.awake && g.activeInHierarchy)
            {
                b.awake = true;
                Call(b, "Awake");
            }
            bool want = b.enabled && g.activeInHierarchy && !b.destroyed;
            if (want == b.on) return;
            b.on = want;
            Call(b, want ? "OnEnable" : "OnDisable");
        }

        internal static void SyncTree(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour b) Sync(b);
            foreach (Transform t in g.transform.children.ToArray())
                SyncTree(t.gameObject);
        }

        internal static void Resume(Coroutine c)
        {
            c.frame = frame;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e)
            {
                Console.WriteLine(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            c.wait = c.routine.Current;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        internal static void Stop(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.Where(c => match(c))) c.done = true;
            coroutines.RemoveAll(match);
        }

        internal static bool IsUnder(Transform t, Transform root)
        {
            for (; (object)t != null; t = t.parent)
                if (ReferenceEquals(t, root)) return true;
            return false;
        }

        // OnDisable and OnDestroy to the whole hierarchy, then it is gone.
        static void Kill(GameObject g)
        {
            if (g.destroyed) return;
            List<GameObject> tree = g.Collect(typeof(Transform), true, new List<Component>()).Select(c => c.gameObject).ToList();
            foreach (GameObject x in tree)
                foreach (Component c in x.components.ToArray())
                    if (c is MonoBehaviour b)
                    {
                        if (b.on)
                        {
                            b.on = false;
                            Call(b, "OnDisable");
                        }
                        if (b.awake) Call(b, "OnDestroy");
                    }
            foreach (GameObject x in tree)
            {
                x.destroyed = true;
                foreach (Component c in x.components) c.destroyed = true;
                objects.Remove(x);
                behaviours.RemoveAll(b => b.gameObject == x);
                invokes.RemoveAll(i => i.owner.gameObject == x);
                Stop(c => c.owner.gameObject == x);
            }
            g.transform.parent?.children.Remove(g.transform);
        }

        internal static void QueueLoad(string name, LoadSceneMode mode, AsyncOperation op, int frames)
        {
            if (stepping || frames > 1) loads.Add(new SceneLoad { name = name, mode = mode, op = op ?? new AsyncOperation(), frames = frames });
            else Load(name, mode, op);
        }

        // Single: every root not kept by DontDestroyOnLoad goes first and the scene becomes active before its
        // objects wake, in creation order.
        static void Load(string name, LoadSceneMode mode, AsyncOperation op)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in objects.ToArray())
                    if (g.transform.parent == null && !g.keep) Kill(g);
                activeScene = name;
            }
            int first = objects.Count;
            dormant++;
            scenes[name]();
            dormant--;
            List<GameObject> made = objects.GetRange(first, objects.Count - first);
            foreach (GameObject g in made) g.dormant = false;
            foreach (GameObject g in made)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour b) Sync(b);
            if (op != null)
            {
                op.progress = 1;
                op.isDone = true;
            }
            SceneManager.Loaded(name, mode);
        }
    }
}
