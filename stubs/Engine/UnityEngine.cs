// Stand-in for the UnityEngine core API: a scene of GameObjects with components, the frame loop that
// calls Start/Update and runs coroutines and main-thread continuations, Resources, Debug and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Does nothing here; Unity keeps the object through scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            if (original is GameObject kGameObject)
                return (T)(Object)kGameObject.Clone(parent);
            // Unity also clones components and other assets; here anything but a GameObject
            // throws.
            throw new NotSupportedException("only GameObjects are instantiated");
        }

        public static void Destroy(Object target)
        {
            // Unity destroys the object at the end of the frame. Here a GameObject is only
            // detached from its parent or from the roots, so it leaves the scene but stays usable,
            // and any other target is left as is.
            if (target is GameObject kGameObject)
                kGameObject.transform.SetParent(null, true);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // Copies what a prefab holds; listeners and other run-time state are not copied.
        protected internal virtual void CopyFrom(Component kSource) { }
        protected internal virtual void Load(XmlElement kNode) { }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_bStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var kCoroutine = new Coroutine(routine);
            // Unity runs a new routine at once up to its first yield and stops it with its object.
            // Here it first steps in the next coroutine pass of RunFrame and keeps running
            // whatever becomes of this behaviour.
            EngineLoop.m_kCoroutines.Add(kCoroutine);
            return kCoroutine;
        }

        internal void Call(string kName)
        {
            GetType().GetMethod(kName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> m_kComponents = new List<Component>();
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null ? EngineLoop.m_kRoots.Contains(this) : transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;
        public bool inScene => transform.parent == null ? EngineLoop.m_kRoots.Contains(this) : transform.parent.gameObject.inScene;

        public GameObject(string name) : this(name, true) { }

        private GameObject(string name, bool bRoot)
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            m_kComponents.Add(transform);
            if (bRoot)
                EngineLoop.m_kRoots.Add(this);
        }

        /// <summary>Finds an active object by name anywhere, or by a path from a root ("App/Canvas/Root_1").</summary>
        public static GameObject Find(string name)
        {
            string[] kParts = name.Trim('/').Split('/');
            if (kParts.Length == 1)
                return EngineLoop.m_kRoots.ToArray().SelectMany(r => r.transform.Descendants()).Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
            foreach (GameObject kRoot in EngineLoop.m_kRoots.ToArray())
            {
                if (kRoot.name != kParts[0] || !kRoot.activeSelf)
                    continue;
                Transform kFound = kRoot.transform;
                for (int i = 1; i < kParts.Length && kFound != null; i++)
                    kFound = kFound.Find(kParts[i]);
                if (kFound != null && kFound.gameObject.activeInHierarchy)
                    return kFound.gameObject;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type kType)
        {
            var kComponent = (Component)Activator.CreateInstance(kType);
            kComponent.gameObject = this;
            m_kComponents.Add(kComponent);
            return kComponent;
        }

        public T GetComponent<T>() => m_kComponents.OfType<T>().FirstOrDefault();

        public IEnumerable<Component> GetComponents() => m_kComponents;

        public void SetActive(bool value) => activeSelf = value;

        internal GameObject Clone(Transform kParent)
        {
            var kCopy = new GameObject(name, false) { activeSelf = activeSelf };
            kCopy.transform.CopyFrom(transform);
            foreach (Component kComponent in m_kComponents.Skip(1))
                kCopy.AddComponent(kComponent.GetType()).CopyFrom(kComponent);
            foreach (Transform kChild in transform.m_kChildren.ToArray())
                kChild.gameObject.Clone(kCopy.transform);
            kCopy.transform.SetParent(kParent, false);
            return kCopy;
        }

        /// <summary>Builds a view from its XML: nested GameObject elements with a name and the components they hold.</summary>
        internal static GameObject FromXml(XmlElement kNode)
        {
            var kObject = new GameObject(kNode.GetAttribute("name"), false);
            kObject.activeSelf = kNode.GetAttribute("active") != "false";
            foreach (string kTypeName in kNode.GetAttribute("components").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Type kType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetTypes().FirstOrDefault(t => t.Name == kTypeName && typeof(Component).IsAssignableFrom(t))).FirstOrDefault(t => t != null);
                if (kType == null)
                    throw new TypeLoadException("unknown component " + kTypeName);
                kObject.AddComponent(kType).Load(kNode);
            }
            kObject.transform.Load(kNode);
            foreach (XmlElement kChild in kNode.ChildNodes.OfType<XmlElement>())
                FromXml(kChild).transform.SetParent(kObject.transform, false);
            return kObject;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_kChildren = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public int childCount => m_kChildren.Count;

        public Transform GetChild(int index) => m_kChildren[index];

        public Transform Find(string n) => m_kChildren.FirstOrDefault(c => c.gameObject.name == n);

        internal IEnumerable<Transform> Descendants() => new[] { this }.Concat(m_kChildren.ToArray().SelectMany(c => c.Descendants()));

        public void SetParent(Transform kParent, bool worldPositionStays = true)
        {
            // worldPositionStays is ignored here, and a GameObject given a null parent is not made
            // a root again, so it leaves the scene; Unity keeps it in the scene as a root.
            if (parent != null)
                parent.m_kChildren.Remove(this);
            else
                EngineLoop.m_kRoots.Remove(gameObject);
            parent = kParent;
            if (kParent != null)
                kParent.m_kChildren.Add(this);
        }

        protected internal override void CopyFrom(Component kSource) => localPosition = ((Transform)kSource).localPosition;
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        protected internal override void CopyFrom(Component kSource)
        {
            base.CopyFrom(kSource);
            sizeDelta = ((RectTransform)kSource).sizeDelta;
        }

        protected internal override void Load(XmlElement kNode)
        {
            string[] kSize = kNode.GetAttribute("size").Split(',');
            if (kSize.Length == 2)
                sizeDelta = new Vector2(float.Parse(kSize[0]), float.Parse(kSize[1]));
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogAssertion(object message) => Write(LogType.Assert, message);

        private static void Write(LogType kType, object message)
        {
            string kText = message?.ToString();
            Console.WriteLine(kType == LogType.Log ? kText : $"{kType}: {kText}");
            Application.RaiseLog(kText, kType);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// The stack trace is always empty here; Unity passes the message's stack trace.
        /// </summary>
        internal static void RaiseLog(string kText, LogType kType) => logMessageReceived?.Invoke(kText, "", kType);

        /// <summary>PERSISTENT_DATA_PATH when set, else the folder "localsave" under the working directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                string kPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(kPath))
                    kPath = Path.Combine(Directory.GetCurrentDirectory(), "localsave");
                Directory.CreateDirectory(kPath);
                return kPath;
            }
        }

        /// <summary>
        /// Always the local network here, whatever the real connection; Unity reports the device's
        /// actual reachability.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Time
    {
        public static float unscaledDeltaTime { get; internal set; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Resources
    {
        /// <summary>A file under the output's Resources folder, by its path without extension.</summary>
        public static Object Load(string path)
        {
            string kDir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string kFile = Directory.Exists(kDir) ? Directory.GetFiles(kDir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (kFile == null)
                return null;
            // Any matching file comes back as a TextAsset of its text, whatever it holds; Unity
            // loads assets by their type.
            return new TextAsset(File.ReadAllText(kFile)) { name = Path.GetFileName(path) };
        }

        /// <summary>A GameObject is built as a prefab from the view's XML.</summary>
        public static T Load<T>(string path) where T : Object
        {
            Object kAsset = Load(path);
            if (typeof(T) != typeof(GameObject) || kAsset == null)
                return kAsset as T;
            var kDoc = new XmlDocument();
            kDoc.LoadXml(((TextAsset)kAsset).text);
            return GameObject.FromXml(kDoc.DocumentElement) as T;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>Art is not shipped: every sprite is a blank placeholder.</summary>
    public sealed class Sprite : Object { }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_fSeconds;
        public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly Stack<IEnumerator> m_kStack = new Stack<IEnumerator>();
        private float m_fWait;
        internal bool m_bDone;

        internal Coroutine(IEnumerator routine) { m_kStack.Push(routine); }

        internal void Step(float dt)
        {
            if (m_fWait > 0 && (m_fWait -= dt) > 0)
                return;
            while (m_kStack.Count > 0)
            {
                IEnumerator kTop = m_kStack.Peek();
                if (!kTop.MoveNext())
                {
                    m_kStack.Pop();
                    continue;
                }
                if (kTop.Current is IEnumerator kNested)
                {
                    m_kStack.Push(kNested);
                    continue;
                }
                // Yielding a Coroutine only waits one frame here, unlike Unity, which waits for
                // that coroutine to finish; seconds are counted from the deltas given to RunFrame.
                m_fWait = kTop.Current is WaitForSeconds kWait ? kWait.m_fSeconds : 0;
                return;
            }
            m_bDone = true;
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
    }

    /// <summary>
    /// The engine's frame: what runs on the main thread once per frame. The host calls Init once on
    /// its main thread, then RunFrame for every frame.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> m_kRoots = new List<GameObject>();
        internal static readonly List<Coroutine> m_kCoroutines = new List<Coroutine>();
        private static readonly FrameSynchronizationContext m_kContext = new FrameSynchronizationContext();

        public static void Init() => SynchronizationContext.SetSynchronizationContext(m_kContext);

        public static void RunFrame(float fDeltaSeconds)
        {
            Time.unscaledDeltaTime = fDeltaSeconds;
            m_kContext.RunPending();
            // As in the engine, an exception in one script is logged and the frame goes on.
            foreach (MonoBehaviour kBehaviour in m_kRoots.ToArray().SelectMany(Active).OfType<MonoBehaviour>().ToArray())
            {
                if (!kBehaviour.enabled)
                    continue;
                // Unity calls Start and then Update in an object's first frame; here the first
                // frame gets only Start, and Update begins the frame after.
                bool bStart = !kBehaviour.m_bStarted;
                kBehaviour.m_bStarted = true;
                Run(() => kBehaviour.Call(bStart ? "Start" : "Update"));
            }
            foreach (Coroutine kCoroutine in m_kCoroutines.ToArray())
                Run(() => kCoroutine.Step(fDeltaSeconds), kCoroutine);
            m_kCoroutines.RemoveAll(c => c.m_bDone);
        }

        private static void Run(Action kAction, Coroutine kCoroutine = null)
        {
            try
            {
                kAction();
            }
            catch (Exception e)
            {
                if (kCoroutine != null)
                    kCoroutine.m_bDone = true;
                Debug.LogError((e as System.Reflection.TargetInvocationException)?.InnerException ?? e);
            }
        }

        private static IEnumerable<Component> Active(GameObject kObject)
        {
            if (!kObject.activeSelf)
                return Enumerable.Empty<Component>();
            return kObject.GetComponents().Concat(kObject.transform.m_kChildren.ToArray().SelectMany(c => Active(c.gameObject)));
        }

        private class FrameSynchronizationContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> m_kQueue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (m_kQueue)
                    m_kQueue.Enqueue((d, state));
            }

            public void RunPending()
            {
                while (true)
                {
                    (SendOrPostCallback, object) kItem;
                    lock (m_kQueue)
                    {
                        if (m_kQueue.Count == 0)
                            return;
                        kItem = m_kQueue.Dequeue();
                    }
                    Run(() => kItem.Item1(kItem.Item2));
                }
            }
        }
    }
}
