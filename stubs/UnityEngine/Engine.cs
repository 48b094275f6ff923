// Stand-in of the Unity engine: the host's side. Engine does what Unity's editor and player loop
// would do: it runs frames (lifecycle calls, coroutines, Invoke timers, time), feeds input,
// registers scenes and resources, makes prefabs, clones objects for Instantiate and can tear
// everything down between runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object wait;
            public int frame;
            public double until;
        }

        internal class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public double at;
        }

        internal static readonly List<Transform> roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly Dictionary<string, List<Object>> resources = new Dictionary<string, List<Object>>();
        internal static readonly List<string> pendingLoads = new List<string>();
        internal static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static string activeScene = "";
        internal static double clock, realClock;
        internal static float deltaTime, unscaledDeltaTime, timeScale = 1f;
        internal static int frameCount;
        internal static bool mouseDown;
        private static bool madeDataPath;
        internal static Vector2 scrollDelta;

        public static Vector3 mousePosition;
        /// <summary>
        /// Fixed unless the host changes them; Unity reports the real screen or window size.
        /// </summary>
        public static int screenWidth = 1920, screenHeight = 1080;
        public static string persistentDataPath;

        // Input for the next frame.
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        public static void Click() => mouseDown = true;
        public static void Scroll(float y) => scrollDelta = new Vector2(0, y);

        // The order of registration is the build index.
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        public static void AddResource(string path, Object asset)
        {
            if (!resources.TryGetValue(path, out List<Object> list)) resources[path] = list = new List<Object>();
            list.Add(asset);
        }

        // A GameObject made outside the scene: its behaviours get no lifecycle calls.
        public static GameObject Prefab(string name) => new GameObject(name, true);

        public static void Frames(int count, float dt = 0.1f)
        {
            for (int i = 0; i < count; i++) Frame(dt);
        }

        public static void Frame(float dt = 0.1f)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;

            foreach (string scene in pendingLoads.ToArray()) { pendingLoads.Remove(scene); LoadNow(scene); }
            foreach (AsyncOperation op in asyncLoads.ToArray())
            {
                // Here a load takes at least two frames: the first sets progress to 0.9, and a
                // later one with activation allowed loads the scene and sets 1; in Unity the time
                // depends on the load.
                if (op.progress < 0.9f) op.progress = 0.9f;
                else if (op.allowSceneActivation)
                {
                    asyncLoads.Remove(op);
                    LoadNow(op.sceneName);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }

            foreach (MonoBehaviour b in behaviours.ToArray())
                if (Live(b) && !b.started) { b.started = true; Call(b, "Start"); }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (Live(b) && b.started) Call(b, "Update");
            foreach (Routine r in routines.ToArray())
                if (routines.Contains(r) && Ready(r)) Step(r);
            foreach (Timer t in timers.ToArray())
            {
                if (t.owner == null) timers.Remove(t);
                else if (clock >= t.at) { timers.Remove(t); Call(t.owner, t.method); }
            }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (Live(b) && b.started) Call(b, "LateUpdate");

            clock += deltaTime;
            realClock += dt;
            keysDown.Clear();
            mouseDown = false;
            scrollDelta = Vector2.zero;
        }

        // Destroys everything and resets time, input, scenes and resources.
        public static void Reset()
        {
            foreach (Transform root in roots.ToArray()) Destroy(root.gameObject);
            roots.Clear();
            behaviours.Clear();
            routines.Clear();
            timers.Clear();
            scenes.Clear();
            resources.Clear();
            pendingLoads.Clear();
            asyncLoads.Clear();
            keysDown.Clear();
            activeScene = "";
            clock = realClock = 0;
            deltaTime = unscaledDeltaTime = 0;
            timeScale = 1f;
            frameCount = 0;
            mouseDown = false;
            scrollDelta = Vector2.zero;
            mousePosition = Vector3.zero;
            if (madeDataPath && Directory.Exists(persistentDataPath)) Directory.Delete(persistentDataPath, true);
            madeDataPath = false;
            persistentDataPath = null;
            SceneManagement.SceneManager.ClearEvents();
            Application.ClearEvents();
        }

        private static bool Live(MonoBehaviour b) =>
            !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy && b.gameObject.InScene;

        internal static void Call(MonoBehaviour target, string methodName)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, methodName), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, methodName)] = method;
            }
            if (method == null) return;
            try { method.Invoke(target, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            if (!go.activeSelf) return;
            foreach (Component c in go.components.ToArray())
            {
                if (go.destroyed) return;
                if (c is MonoBehaviour b && !b.destroyed) Wake(b);
            }
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && b.awoken && b.enabled && !b.destroyed)
                {
                    b.StopAllCoroutines();
                    Call(b, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        /// <summary>
        /// Takes effect at once here, unlike Unity's Object.Destroy, which waits until the end of
        /// the current frame.
        /// </summary>
        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (go.InScene && go.activeInHierarchy) Deactivate(go);
                go.transform.Siblings.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    b.StopAllCoroutines();
                    if (b.awoken && b.enabled && c.gameObject.activeInHierarchy && c.gameObject.InScene) Call(b, "OnDisable");
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour b) behaviours.Remove(b);
            }
            routines.RemoveAll(r => ReferenceEquals(r.owner.gameObject, go));
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator enumerator)
        {
            var routine = new Routine { owner = owner };
            routine.stack.Push(enumerator);
            routines.Add(routine);
            Step(routine);
            return new Coroutine();
        }

        private static bool Ready(Routine r)
        {
            if (r.frame == frameCount) return false;
            switch (r.wait)
            {
                case WaitForSeconds _: return clock >= r.until;
                case WaitForSecondsRealtime _: return realClock >= r.until;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        private static void Step(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more = top.MoveNext();
                if (!routines.Contains(r)) return;
                if (!more)
                {
                    r.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    r.stack.Push(nested);
                    continue;
                }
                r.wait = top.Current;
                r.frame = frameCount;
                if (r.wait is WaitForSeconds w) r.until = clock + w.seconds;
                if (r.wait is WaitForSecondsRealtime rt) r.until = realClock + rt.seconds;
                return;
            }
            routines.Remove(r);
        }

        internal static void LoadNow(string sceneName)
        {
            foreach (Transform root in roots.ToArray())
                if (!root.gameObject.keepOnLoad) Destroy(root.gameObject);
            activeScene = sceneName;
            scenes.Find(s => s.name == sceneName).build?.Invoke();
            SceneManagement.SceneManager.RaiseLoaded();
        }

        internal static string DataPath()
        {
            if (persistentDataPath == null)
            {
                persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(persistentDataPath);
                madeDataPath = true;
            }
            return persistentDataPath;
        }

        // Instantiate: the whole tree with its components; references that point inside the
        // original are re-pointed into the copy.
        internal static Object Clone(Object original, Transform parent)
        {
            if (original is Component component)
            {
                GameObject copy = (GameObject)Clone(component.gameObject, parent);
                return copy.components[component.gameObject.components.IndexOf(component)];
            }
            var map = new Dictionary<Object, Object>();
            if (!(original is GameObject source))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject root = CopyTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            root.name = source.name + "(Clone)";
            root.transform.parentTransform = parent;
            root.transform.Siblings.Add(root.transform);
            foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true)) behaviours.Add(b);
            if (root.InScene && root.activeInHierarchy) Activate(root);
            return root;
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false) { activeFlag = source.activeFlag };
            map[source] = copy;
            if (source.transform is RectTransform) copy.EnsureRectTransform();
            CopyFields(source.transform, copy.transform, map);
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        // Copies what Unity serializes: public or [SerializeField] fields of the game's types, and
        // the state of the engine's own components.
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    bool engineType = t.Assembly == typeof(Engine).Assembly;
                    if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    if (!Serializable(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        private static bool Serializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type) || typeof(Events.UnityEventBase).IsAssignableFrom(type)) return true;
            if (type.IsArray) return Serializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(type.GetGenericArguments()[0]);
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _: return value;
                // Events come back with no listeners; Unity's Instantiate keeps those set in the
                // Inspector and drops only ones added by code.
                case Events.UnityEventBase _: return Activator.CreateInstance(value.GetType());
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) listCopy.Add(CopyValue(item, map));
                    return listCopy;
            }
            Type type = value.GetType();
            if (type.IsValueType) return value;
            object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map);
            return copy;
        }
    }

    public static class Time
    {
        public static float deltaTime => Engine.deltaTime;
        public static float unscaledDeltaTime => Engine.unscaledDeltaTime;
        public static float time => (float)Engine.clock;
        public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = value; }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only these keys, numbered from 0; Unity's KeyCode has many more with fixed values, such
        /// as Escape at 27 and A at 97.
        /// </summary>
        A, D, Escape, RightArrow, LeftArrow, Return, KeypadEnter, BackQuote
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
        /// <summary>
        /// Only button 0 ever reads as pressed; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.mouseDown;
        public static Vector2 mouseScrollDelta => Engine.scrollDelta;
        public static Vector3 mousePosition => Engine.mousePosition;
    }

    public static class Screen
    {
        public static int width => Engine.screenWidth;
        public static int height => Engine.screenHeight;
    }

    /// <summary>
    /// No Assert or Exception here, and the numbers differ; Unity's order is Error, Assert,
    /// Warning, Log, Exception.
    /// </summary>
    public enum LogType { Error, Warning, Log }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log, "");
        public static void LogWarning(object message) => Write(message, LogType.Warning, "WARNING: ");
        public static void LogError(object message) => Write(message, LogType.Error, "ERROR: ");

        private static void Write(object message, LogType type, string prefix)
        {
            Console.WriteLine(prefix + message);
            // The stack trace passed on is always empty here; Unity fills it where its log
            // settings capture one.
            Application.RaiseLog(message?.ToString(), type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        /// <summary>
        /// A new temporary folder per run, made on first read and deleted by Engine.Reset; Unity
        /// gives a fixed folder per application that outlasts runs.
        /// </summary>
        public static string persistentDataPath => Engine.DataPath();

        /// <summary>
        /// Only raises quitting here; in a built player Unity also closes the application.
        /// </summary>
        public static void Quit() => quitting?.Invoke();

        internal static void RaiseLog(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);

        internal static void ClearEvents()
        {
            logMessageReceived = null;
            quitting = null;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// Finds only assets added under exactly this path with AddResource; Unity loads them from
        /// the project's Resources folders.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = new List<T>();
            if (Engine.resources.TryGetValue(path, out List<Object> assets))
                foreach (Object asset in assets)
                    if (asset is T match) found.Add(match);
            return found.ToArray();
        }
    }

    public class YieldInstruction { }

    public class Coroutine : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    /// <summary>
    /// Handled as a plain one-frame wait that resumes in the next frame's coroutine pass; Unity
    /// resumes it at the end of the same frame, after rendering.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public bool allowSceneActivation { get; set; } = true;
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}
