// Stand-in for the Unity engine's object model: Object, GameObject, Component, Transform,
// Behaviour and MonoBehaviour, with the message lifecycle, coroutines, Invoke, scene loading and
// the frame loop that the host drives. No rendering, physics simulation or audio.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static implicit operator bool(Object o) { return !Dead(o); }

        public static bool operator ==(Object a, Object b)
        {
            if (Dead(a) || Dead(b))
                return Dead(a) && Dead(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && Dead(this); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name; }

        public static void Destroy(Object o) { if (o) Engine.destroyQueue.Add(o); }

        public static void DontDestroyOnLoad(Object o)
        {
            GameObject go = o as GameObject ?? ((Component)o).gameObject;
            go.transform.root.gameObject.persistent = true;
        }

        /// <summary>
        /// Unity's Instantiate also copies a component and returns the copy's component; this stub
        /// casts to GameObject, so anything else throws an InvalidCastException.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Engine.Clone((GameObject)original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Wake(copy);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene, persistent, active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, Transform parent)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            if (parent)
                transform.SetParent(parent);
            if (!Engine.makingPrefab)
            {
                inScene = true;
                Engine.objects.Add(this);
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (destroyed)
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            if (active == value)
                return;
            active = value;
            foreach (GameObject go in Engine.Tree(this))
                foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
                    Engine.Refresh(b);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null)
                    AddComponent(r.type);
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is Behaviour)
                Engine.Refresh((Behaviour)c);
            return c;
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Engine.Tree(this).Where(go => includeInactive || go.activeInHierarchy)
                .SelectMany(go => go.components).OfType<T>().ToArray();
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
                received |= Engine.Send(b, methodName, value);
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>Active objects only, by name or by a path from a root object.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            foreach (GameObject go in Engine.objects.ToList())
            {
                if (go.destroyed || go.name != parts[0] || (parts.Length > 1 && go.transform.parent != null))
                    continue;
                Transform t = parts.Length > 1 ? go.transform.Find(string.Join("/", parts.Skip(1))) : go.transform;
                if (t != null && t.gameObject.activeInHierarchy)
                    return t.gameObject;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, unlike Unity, which
            // throws an exception naming the undefined tag.
            return Engine.objects.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parentTransform; }
            // Only the world position is kept across the reparenting here; Unity's parent setter
            // keeps the world rotation and scale as well.
            set { Vector3 world = position; SetParent(value); position = world; }
        }

        /// <summary>
        /// This SetParent keeps the local position, so the world position shifts under a new
        /// parent, unlike Unity's one-argument SetParent, which keeps the world position.
        /// </summary>
        public void SetParent(Transform p)
        {
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = p;
            if (p != null)
                p.children.Add(this);
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        public Vector3 position
        {
            // The world position here is the parent's position plus the local offset, with the
            // parent's rotation and scale ignored; Unity applies both.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        /// <summary>A child by name or path, inactive children too.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (t == null)
                    return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true, awoken, live, started;

        public bool enabled
        {
            get { return enabledField; }
            set { enabledField = value; Engine.Refresh(this); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.Pending { owner = this, method = methodName, at = Time.time + time });
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.Method(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Engine.StartRoutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartRoutine(this, routine, null); }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Engine.routines.Where(c => c.owner == this && c.name == methodName))
                c.done = true;
        }

        public void StopAllCoroutines() { Engine.StopRoutines(this); }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal object wait;
        internal float until;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    /// <summary>
    /// The engine's part that the host drives: scenes and their builders, prefabs, the frame loop
    /// and the contacts that the physics engine would report. Not a Unity type.
    /// </summary>
    public static class Engine
    {
        internal class Pending { public MonoBehaviour owner; public string method; public float at; }

        public const float Step = 0.02f;

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<Coroutine> routines = new List<Coroutine>();
        internal static List<Pending> invokes = new List<Pending>();
        internal static bool building, makingPrefab;
        internal static string pendingLevel;
        static readonly Dictionary<string, Tuple<int, Action>> scenes = new Dictionary<string, Tuple<int, Action>>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

        /// <summary>Called once a frame before the scripts run, by the stand-ins.</summary>
        internal static List<Action> ticks = new List<Action>();

        /// <summary>What the network and the stores answer on the next frame.</summary>
        internal static List<Action> later = new List<Action>();

        /// <summary>Every line logged since the last reset.</summary>
        public static List<string> Logs = new List<string>();
        public static System.IO.TextWriter Output = Console.Out;
        public static bool QuitRequested;

        /// <summary>How much faster than the device clock the game clock runs (a speed-hack tool).</summary>
        public static float SpeedHack = 1f;

        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToList(); } }

        /// <summary>A fresh engine: no objects, clocks at zero, and every stand-in back at its start.</summary>
        public static void Reset()
        {
            objects.Clear(); destroyQueue.Clear(); routines.Clear(); invokes.Clear(); ticks.Clear(); later.Clear(); Logs.Clear();
            scenes.Clear();
            building = makingPrefab = QuitRequested = false;
            pendingLevel = null;
            SpeedHack = 1f;
            Time.Reset();
            Application.loadedLevelName = null;
            PlayerPrefs.Reset();
            Resources.registry.Clear();
            Random.InitState(1);
            PhotonNetwork.Reset();
            Advertisements.Advertisement.Reset();
            GameServer.Version = "1.0";
            GoogleIABManager.Reset();
            com.amazon.device.iap.cpt.AmazonIapV2Impl.Reset();
            CodeStage.AntiCheat.Detectors.SpeedHackDetector.Reset();
        }

        public static void AddScene(string name, int buildIndex, Action builder)
        {
            scenes[name] = Tuple.Create(buildIndex, builder);
        }

        /// <summary>Builds a prefab: objects made in the builder stay out of the scene and never wake.</summary>
        public static GameObject Prefab(string name, Action<GameObject> builder)
        {
            makingPrefab = true;
            try
            {
                GameObject go = new GameObject(name);
                builder(go);
                Resources.registry[name] = go;
                return go;
            }
            finally { makingPrefab = false; }
        }

        /// <summary>Loads a scene now, as the end of a frame does after Application.LoadLevel.</summary>
        public static void LoadScene(string name)
        {
            Tuple<int, Action> scene;
            if (!scenes.TryGetValue(name, out scene))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.persistent && !o.destroyed).ToList())
                DestroyNow(go);
            Debug.Log("Loading scene " + name);
            Application.loadedLevelName = name;
            Time.timeSinceLevelLoadStart = Time.time;
            int first = objects.Count;
            building = true;
            try { scene.Item2(); }
            finally { building = false; }
            foreach (GameObject go in objects.Skip(first).ToList())
                foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
                    Refresh(b);
            Broadcast("OnLevelWasLoaded", scene.Item1);
            FlushDestroyed();
        }

        /// <summary>One frame of the fixed step: the network, Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, then the end of the frame.</summary>
        public static void Frame()
        {
            Time.Advance(Step, SpeedHack);
            List<Action> now = later;
            later = new List<Action>();
            foreach (Action tick in ticks.ToList().Concat(now))
                Guard(tick);
            foreach (Behaviour b in LiveBehaviours())
                if (!b.started && b.live)
                {
                    b.started = true;
                    Send((MonoBehaviour)b, "Start", null);
                }
            // FixedUpdate runs exactly once per frame here, just before Update, where Unity runs
            // it zero or more times per frame to keep pace with the fixed timestep.
            foreach (string message in new[] { "FixedUpdate", "Update" })
                foreach (Behaviour b in LiveBehaviours())
                    if (b.started && b.live)
                        Send((MonoBehaviour)b, message, null);
            foreach (Coroutine c in routines.ToList())
                if (!c.done && Ready(c))
                    Resume(c);
            routines.RemoveAll(c => c.done);
            foreach (Pending p in invokes.Where(p => p.at <= Time.time).ToList())
            {
                invokes.Remove(p);
                if (p.owner)
                    Send(p.owner, p.method, null);
            }
            foreach (Behaviour b in LiveBehaviours())
                if (b.started && b.live)
                    Send((MonoBehaviour)b, "LateUpdate", null);
            FlushDestroyed();
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                LoadScene(level);
            }
        }

        /// <summary>Runs frames for that much game time.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            int frames = (int)(seconds / Step) + 1;
            while (Time.time < end - 0.0001f && !QuitRequested && (Time.timeScale > 0 || frames-- > 0))
                Frame();
        }

        /// <summary>A physics contact, as the engine reports it: triggers get OnTriggerEnter, others OnCollisionEnter, on both objects.</summary>
        public static bool Contact(GameObject a, GameObject b)
        {
            Collider ca = a.GetComponent<Collider>(), cb = b.GetComponent<Collider>();
            if (!a.activeInHierarchy || !b.activeInHierarchy || (ca != null && !ca.enabled) || (cb != null && !cb.enabled))
                return false;
            // No rigidbody is needed for either event in this stub, while Unity reports collisions
            // and trigger entries only when at least one side has a rigidbody.
            bool trigger = (ca != null && ca.isTrigger) || (cb != null && cb.isTrigger);
            Vector3 point = (a.transform.position + b.transform.position) / 2;
            foreach (var pair in new[] { Tuple.Create(a, b, cb), Tuple.Create(b, a, ca) })
                foreach (MonoBehaviour m in Receivers(pair.Item1).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList())
                    if (trigger)
                        Send(m, "OnTriggerEnter", pair.Item3);
                    else
                        Send(m, "OnCollisionEnter", new Collision(pair.Item2, pair.Item3, point));
            FlushDestroyed();
            return true;
        }

        /// <summary>The collider's object, and the object of the rigidbody it belongs to where that is a parent.</summary>
        static IEnumerable<GameObject> Receivers(GameObject go)
        {
            yield return go;
            if (go.GetComponent<Rigidbody>() != null)
                yield break;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                if (t.gameObject.GetComponent<Rigidbody>() != null)
                {
                    yield return t.gameObject;
                    break;
                }
        }

        /// <summary>The app goes to the background and comes back.</summary>
        public static void Pause()
        {
            Broadcast("OnApplicationPause", true);
            Broadcast("OnApplicationPause", false);
        }

        /// <summary>Sends a message to every behaviour of every active object, enabled or not.</summary>
        public static void Broadcast(string message, object arg)
        {
            foreach (GameObject go in objects.Where(o => o.activeInHierarchy).ToList())
                foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToList())
                    if (!m.destroyed)
                        Send(m, message, arg);
        }

        static List<Behaviour> LiveBehaviours()
        {
            return objects.Where(o => !o.destroyed && o.activeInHierarchy)
                .SelectMany(o => o.components).OfType<MonoBehaviour>().Cast<Behaviour>().ToList();
        }

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
                foreach (GameObject go in Tree(child.gameObject))
                    yield return go;
        }

        /// <summary>Awake on first activation, then OnEnable or OnDisable as the object and the behaviour come and go.</summary>
        internal static void Refresh(Behaviour b)
        {
            MonoBehaviour m = b as MonoBehaviour;
            if (m == null || building || b.destroyed || !b.gameObject.inScene)
                return;
            if (b.gameObject.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                Send(m, "Awake", null);
            }
            bool live = b.gameObject.activeInHierarchy && b.enabledField && !b.destroyed;
            if (live && !b.live)
            {
                b.live = true;
                Send(m, "OnEnable", null);
            }
            else if (!live && b.live)
            {
                b.live = false;
                Send(m, "OnDisable", null);
            }
            if (!b.gameObject.activeInHierarchy)
                StopRoutines(m);
        }

        internal static void Wake(GameObject root)
        {
            foreach (GameObject go in Tree(root).ToList())
                foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
                    Refresh(b);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            var key = Tuple.Create(type, name);
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[key] = m;
            }
            return m;
        }

        /// <summary>Calls a message method by name, whatever its visibility; a method with no parameters takes no argument.</summary>
        internal static bool Send(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null)
                return false;
            object result = Call(target, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            if (result is IEnumerator)
                StartRoutine(target, (IEnumerator)result, null);
            return true;
        }

        /// <summary>Runs a script's method; an exception is logged and the frame goes on, as in Unity.</summary>
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
                return null;
            }
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, name = name };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return c;
            }
            routines.Add(c);
            Resume(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in routines.Where(c => c.owner == owner))
                c.done = true;
        }

        /// <summary>
        /// Only WaitForSeconds and WWW hold a coroutine here; any other yielded value, a nested
        /// Coroutine or IEnumerator included, lets it go on next frame, where Unity waits for the
        /// nested routine to finish.
        /// </summary>
        static bool Ready(Coroutine c)
        {
            if (c.wait is WaitForSeconds)
                return Time.time >= c.until - 0.00001f;
            // The download is waited for here, blocking the frame until the request ends, where
            // Unity keeps running frames and resumes the coroutine once the request is done.
            if (c.wait is WWW)
                ((WWW)c.wait).Wait();
            return true;
        }

        static void Resume(Coroutine c)
        {
            bool more = false;
            Guard(() => more = c.routine.MoveNext());
            if (!more || !c.owner)
            {
                c.done = true;
                return;
            }
            c.wait = c.routine.Current;
            if (c.wait is WaitForSeconds)
                c.until = Time.time + ((WaitForSeconds)c.wait).seconds;
        }

        /// <summary>A copy of a tree of objects; fields that point inside the original point inside the copy.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
                CopyFields(pair.Key, pair.Value, map);
            return copy;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name, parent) { tag = original.tag, layer = original.layer };
            copy.active = original.activeSelf;
            map[original] = copy;
            Transform t = original.transform;
            copy.transform.localPosition = t.localPosition;
            copy.transform.localRotation = t.localRotation;
            copy.transform.localScale = t.localScale;
            map[t] = copy.transform;
            foreach (Component c in original.components.Skip(1))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = copy;
                copy.components.Add(n);
                if (c is Behaviour)
                    ((Behaviour)n).enabledField = ((Behaviour)c).enabledField;
                map[c] = n;
            }
            foreach (Transform child in t.children)
                CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        /// <summary>Public fields are what the inspector serializes; the rest keep their initial values.</summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            // Unity's clone also copies private fields marked SerializeField and deep-copies
            // serializable lists and classes; here only public fields are copied, arrays are
            // cloned one level deep, and any other reference, such as a List, is shared with the
            // original.
            foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                object v = f.GetValue(from);
                if (v is Array && f.FieldType.IsArray)
                {
                    Array a = (Array)((Array)v).Clone();
                    for (int i = 0; i < a.Length; i++)
                        a.SetValue(MapRef(a.GetValue(i), map), i);
                    v = a;
                }
                f.SetValue(to, MapRef(v, map));
            }
        }

        static object MapRef(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object, mapped;
            return o != null && map.TryGetValue(o, out mapped) ? mapped : v;
        }

        internal static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (o is GameObject)
                    DestroyNow((GameObject)o);
                else if (o is Component && !o.destroyed)
                    DestroyComponent((Component)o);
            }
        }

        static void DestroyNow(GameObject root)
        {
            if (root.destroyed)
                return;
            foreach (GameObject go in Tree(root).ToList())
            {
                foreach (Component c in go.components.ToList())
                    DestroyComponent(c);
                go.destroyed = true;
                objects.Remove(go);
            }
            root.transform.SetParent(null);
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour m = c as MonoBehaviour;
            if (m != null)
            {
                if (m.live)
                {
                    m.live = false;
                    Send(m, "OnDisable", null);
                }
                if (m.awoken)
                    Send(m, "OnDestroy", null);
                StopRoutines(m);
            }
            c.destroyed = true;
        }
    }
}
