// Stand-in for the engine's player loop, clock, input, application, preferences, resources and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop and the life cycle of behaviours, as the engine runs them.
    /// </summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static int loading;
        internal static string pendingScene;
        internal static AsyncOperation pendingOperation;
        internal static string activeScene = string.Empty;

        /// <summary>
        /// Awake, then OnEnable, for a behaviour on an active object; while a scene is being built this waits.
        /// </summary>
        internal static void Wake(MonoBehaviour mb)
        {
            if (loading > 0 || mb.destroyed || mb.go.isAsset || !mb.go.activeInHierarchy)
            {
                return;
            }
            if (mb.messages == null)
            {
                mb.messages = new Messages(mb);
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                mb.messages.Send("Awake");
            }
            if (mb.enabledValue && !mb.enableSent && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.enableSent = true;
                mb.messages.Send("OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb.enableSent)
            {
                mb.enableSent = false;
                mb.messages.Send("OnDisable");
            }
        }

        internal static void WakeHierarchy(GameObject root)
        {
            foreach (GameObject g in root.Hierarchy().ToList())
            {
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    Wake(mb);
                }
            }
        }

        /// <summary>
        /// Sends OnEnable or OnDisable through a hierarchy whose activation changed; leaving stops its coroutines.
        /// </summary>
        internal static void ActivationChanged(GameObject root, bool wasActive)
        {
            bool now = root.activeInHierarchy;
            if (now == wasActive || root.isAsset)
            {
                return;
            }
            if (now)
            {
                WakeHierarchy(root);
                return;
            }
            foreach (GameObject g in root.Hierarchy().ToList())
            {
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    Disable(mb);
                    StopCoroutines(mb);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == mb))
            {
                c.stopped = true;
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go == null)
            {
                if (!(obj is Component c))
                {
                    obj.destroyed = true;
                    return;
                }
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb);
                    if (mb.awoken)
                    {
                        mb.messages.Send("OnDestroy");
                    }
                }
                c.destroyed = true;
                c.go.components.Remove(c);
                return;
            }
            bool was = go.activeInHierarchy;
            List<GameObject> all = go.Hierarchy().ToList();
            if (was)
            {
                go.activeSelfValue = false;
                ActivationChanged(go, true);
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.components)
                {
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                    {
                        mb.messages.Send("OnDestroy");
                    }
                    c.destroyed = true;
                }
                g.destroyed = true;
                allObjects.Remove(g);
            }
            if (!(go.transform.parent is null))
            {
                go.transform.parent.children.Remove(go.transform);
            }
        }

        internal static void ForEachBehaviour(string message, object arg = null, bool startFirst = false)
        {
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (mb.destroyed || !mb.enableSent || !mb.isActiveAndEnabled)
                {
                    continue;
                }
                if (startFirst && !mb.started)
                {
                    continue;
                }
                mb.messages.Send(message, arg);
            }
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.Ready(endOfFrame))
                {
                    c.Advance();
                }
            }
            coroutines.RemoveAll(c => c.Finished);
        }

        internal static void Frame(float step)
        {
            Time.Advance(step);
            // Physics runs once a frame here with the frame's scaled time, which is 1/60 s at
            // timeScale 1; Unity steps it at its fixed timestep, zero or more times a frame, and
            // calls FixedUpdate before each step.
            Physics.Step(Time.deltaTime);
            foreach (MonoBehaviour mb in behaviours.ToList())
            {
                if (!mb.destroyed && !mb.started && mb.enableSent && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    mb.messages.Send("Start");
                }
            }
            ForEachBehaviour("Update", null, true);
            RunCoroutines(false);
            LeanTween.Update();
            ForEachBehaviour("LateUpdate", null, true);
            RunCoroutines(true);
            foreach (Object obj in destroyQueue.ToList())
            {
                DestroyNow(obj);
            }
            destroyQueue.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            if (pendingScene != null)
            {
                LoadScene(pendingScene);
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Unloads every root not kept with DontDestroyOnLoad, builds the named scene, wakes it, then raises sceneLoaded.
        /// </summary>
        internal static void LoadScene(string sceneName)
        {
            pendingScene = null;
            if (!sceneBuilders.TryGetValue(sceneName, out Action builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject root in allObjects.Where(g => g.transform.parent is null && !g.persistent && !g.isAsset).ToList())
            {
                DestroyNow(root);
            }
            List<GameObject> before = allObjects.ToList();
            loading++;
            try
            {
                builder();
            }
            finally
            {
                loading--;
            }
            activeScene = sceneName;
            Time.timeSinceLevelLoad = 0f;
            foreach (GameObject root in allObjects.Except(before).Where(g => g.transform.parent is null && !g.isAsset).ToList())
            {
                WakeHierarchy(root);
            }
            if (pendingOperation != null)
            {
                pendingOperation.isDone = true;
                pendingOperation = null;
            }
            SceneManager.RaiseLoaded(new Scene(sceneName));
        }
    }

    /// <summary>
    /// Clones a hierarchy as the engine's Instantiate does.
    /// </summary>
    internal static class Cloner
    {
        private static readonly Assembly engineAssembly = typeof(Object).Assembly;

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneObject(source, parent, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from)
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }
            Engine.WakeHierarchy(clone);
            return clone;
        }

        private static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            bool rect = source.transform is RectTransform;
            GameObject copy = new GameObject(source.name, rect ? new[] { typeof(RectTransform) } : null);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (!(parent is null))
            {
                copy.transform.parentValue = parent;
                parent.children.Add(copy.transform);
            }
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                if (cc is MonoBehaviour mb)
                {
                    Engine.behaviours.Add(mb);
                }
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                CloneObject(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        private static bool Copied(FieldInfo f)
        {
            if (f.IsStatic || f.GetCustomAttribute<NonSerializedAttribute>() != null || typeof(Delegate).IsAssignableFrom(f.FieldType))
            {
                return false;
            }
            Type declaring = f.DeclaringType;
            if (declaring == typeof(Object) || declaring == typeof(Component) || declaring == typeof(MonoBehaviour))
            {
                return false;
            }
            if (declaring == typeof(Transform))
            {
                return f.Name != "parentValue" && f.Name != "children";
            }
            if (declaring.Assembly == engineAssembly)
            {
                return true;
            }
            Type t = f.FieldType;
            bool collection = t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>);
            // A public readonly field passes this test and is set by reflection, and a field of a
            // plain class type is copied as the same reference; Unity's Instantiate leaves
            // readonly fields as the constructor set them and gives each clone its own copy only
            // of [Serializable] class values.
            return !collection && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(Copied))
                {
                    f.SetValue(to, Map(f.GetValue(from), map));
                }
            }
        }

        private static object Map(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Map(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Map(item, map));
                }
                return copy;
            }
            return value;
        }
    }

    /// <summary>
    /// What the host alone uses to play the engine's part; not an engine member.
    /// </summary>
    public static class UnityHost
    {
        public const float FrameStep = 1f / 60f;

        /// <summary>
        /// How far the device clock has been moved forward.
        /// </summary>
        public static TimeSpan ClockOffset { get; private set; }

        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string sceneName, Action builder)
        {
            Engine.sceneBuilders[sceneName] = builder;
        }

        /// <summary>
        /// Keeps an object as an asset under a Resources path: it never wakes and is only cloned.
        /// </summary>
        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                foreach (GameObject g in go.Hierarchy().ToList())
                {
                    g.isAsset = true;
                    Engine.allObjects.Remove(g);
                }
            }
            Engine.resources[path] = asset;
        }

        public static void LoadFirstScene(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }

        public static void Step()
        {
            Engine.Frame(FrameStep);
        }

        public static void Tap()
        {
            Input.pendingTouches = 1;
        }

        public static void KeyUp(KeyCode key)
        {
            Input.pendingKeys.Add(key);
        }

        public static void SendApplicationFocus(bool hasFocus)
        {
            Engine.ForEachBehaviour("OnApplicationFocus", hasFocus);
        }

        public static void MoveClock(double hours)
        {
            ClockOffset += TimeSpan.FromHours(hours);
        }

        public static IEnumerable<GameObject> SceneObjects
        {
            get { return Engine.allObjects.Where(g => !g.destroyed).ToList(); }
        }
    }

    public static class Time
    {
        private static float scale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Mathf.Max(0f, value); }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * scale;
            time += deltaTime;
            unscaledTime += step;
            timeSinceLevelLoad += deltaTime;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    /// <summary>
    /// Touches and keys the host sets for one frame.
    /// </summary>
    public static class Input
    {
        internal static int pendingTouches;
        internal static readonly List<KeyCode> pendingKeys = new List<KeyCode>();
        private static int touches;
        private static readonly List<KeyCode> keysUp = new List<KeyCode>();
        private static int frame = -1;

        private static void Sync()
        {
            if (frame != Time.frameCount)
            {
                frame = Time.frameCount;
                touches = pendingTouches;
                keysUp.Clear();
                keysUp.AddRange(pendingKeys);
                pendingTouches = 0;
                pendingKeys.Clear();
            }
        }

        internal static void EndFrame()
        {
            Sync();
            touches = 0;
            keysUp.Clear();
        }

        public static int touchCount
        {
            get { Sync(); return touches; }
        }

        public static Touch GetTouch(int index)
        {
            Sync();
            if (index >= touches)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            // Each touch is a Began touch at the screen centre here, which is (540, 960) on the
            // fixed 1080 by 1920 screen; Unity gives each finger its own phase and position.
            return new Touch { phase = TouchPhase.Began, position = new Vector2(Screen.width / 2f, Screen.height / 2f) };
        }

        public static bool GetKeyUp(KeyCode key)
        {
            Sync();
            return keysUp.Contains(key);
        }
    }

    public static class Screen
    {
        public static int width
        {
            // Fixed at 1080 by 1920 here; Unity gives the current screen or window size in pixels.
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public static class Application
    {
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>
        /// The device the game is built for.
        /// </summary>
        public static RuntimePlatform platform
        {
            // Always Android here; in Unity it is the platform actually running, which is an
            // editor value when playing in the editor.
            get { return RuntimePlatform.Android; }
        }

        public static string identifier
        {
            // A fixed value here; Unity returns the application identifier from the player
            // settings.
            get { return "com.example.game"; }
        }

        /// <summary>
        /// The folder named by PERSISTENT_DATA_PATH, or a default folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "persistent-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            // Only saves preferences and sets a flag that the host reads, and no OnApplicationQuit
            // is sent here; Unity sends OnApplicationQuit and closes the player, and it ignores
            // Quit in the editor.
            UnityHost.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Only prints to standard output here; Unity hands the address to the device to open.
            Console.WriteLine("Opening " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    /// <summary>
    /// Preferences kept in a file in the persistent data folder, written on Save and on quit.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, FileName);
                if (values == null || loadedFrom != path)
                {
                    values = new Dictionary<string, string>();
                    loadedFrom = path;
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                values[line.Substring(0, tab)] = line.Substring(tab + 1);
                            }
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static void Save()
        {
            File.WriteAllLines(Path.Combine(Application.persistentDataPath, FileName), Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    /// <summary>
    /// Returns what the host registered under a path.
    /// </summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return Engine.resources.TryGetValue(path, out Object o) ? o as T : null;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    /// <summary>
    /// Loads run the host's builder for the scene at the end of the frame.
    /// </summary>
    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene(Engine.activeScene);
        }

        public static void LoadScene(string sceneName)
        {
            Engine.pendingScene = sceneName;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.pendingScene = sceneName;
            // The load and this operation finish together at the end of the current frame here;
            // Unity's load runs over later frames, reports progress and can be held back with
            // allowSceneActivation.
            Engine.pendingOperation = new AsyncOperation();
            return Engine.pendingOperation;
        }

        internal static void RaiseLoaded(Scene scene)
        {
            if (sceneLoaded != null)
            {
                foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
                {
                    try
                    {
                        handler(scene, LoadSceneMode.Single);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
