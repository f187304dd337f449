// Stand-in for the Unity engine (UnityEngine): the frame loop, coroutines, scenes, time, input and PlayerPrefs.
// Own code, written from the calls that src/ and player/ make. Engine is the host's handle: the start and the
// tests register the scenes, load the first one and run the frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public int frame;
            public float until;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static bool building;
        private static List<Routine> routines = new List<Routine>();
        private static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static AsyncOperation pendingLoad;
        private static int frameCount;

        public static string sceneName { get; private set; }

        // What the scripts threw: Unity logs such an exception and goes on, and so does this loop.
        public static List<Exception> exceptions = new List<Exception>();

        public static void AddScene(string name, Action build)
        {
            scenes[name] = build;
        }

        // Drops the current scene and builds the one registered under that name; Awake runs once it is whole.
        public static void LoadScene(string name)
        {
            Clear();
            sceneName = name;
            building = true;
            scenes[name]();
            building = false;
            Awaken();
        }

        public static void Frame()
        {
            frameCount++;
            Time.time += Time.deltaTime;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && b.awoken && !b.started && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && b.started && b.enabled && b.gameObject.activeInHierarchy && !b.destroyed)
                {
                    Call(b, "Update");
                }
            }
            foreach (Routine r in routines.ToArray())
            {
                if (r.frame < frameCount && routines.Contains(r) && IsReady(r))
                {
                    routines.Remove(r);
                    Step(r);
                }
            }
            foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
            {
                if (entry.Value <= Time.time)
                {
                    destroyQueue.Remove(entry);
                    Destroyed(entry.Key);
                }
            }
            StopInactiveRoutines();
            Input.EndFrame();
            if (pendingLoad != null && pendingLoad.allowSceneActivation)
            {
                AsyncOperation load = pendingLoad;
                pendingLoad = null;
                LoadScene(load.scene);
                load.progress = 1f;
                load.isDone = true;
            }
        }

        internal static void Awaken()
        {
            if (building) return;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && !b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
        }

        internal static void StopInactiveRoutines()
        {
            routines.RemoveAll(r => r.owner.destroyed || !r.owner.gameObject.activeInHierarchy);
        }

        internal static void Step(Routine r)
        {
            try
            {
                if (!r.body.MoveNext()) return;
            }
            catch (Exception e)
            {
                Report(e);
                return;
            }
            r.wait = r.body.Current;
            r.frame = frameCount;
            WaitForSeconds seconds = r.wait as WaitForSeconds;
            r.until = seconds == null ? 0f : Time.time + seconds.seconds;
            routines.Add(r);
        }

        private static bool IsReady(Routine r)
        {
            if (r.wait is WaitForSeconds) return Time.time >= r.until;
            if (r.wait is AsyncOperation) return ((AsyncOperation)r.wait).isDone;
            return true;
        }

        private static void Call(MonoBehaviour b, string method)
        {
            for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                try
                {
                    m.Invoke(b, null);
                }
                catch (TargetInvocationException e)
                {
                    Report(e.InnerException);
                }
                return;
            }
        }

        private static void Report(Exception e)
        {
            exceptions.Add(e);
            Console.WriteLine("Exception: " + e);
        }

        private static void Destroyed(Object obj)
        {
            obj.destroyed = true;
            GameObject go = obj as GameObject;
            if (go is null)
            {
                components.Remove(obj as Component);
                return;
            }
            go.transform.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                components.Remove(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Destroyed(child.gameObject);
            }
            go.transform.SetParent(null, false);
        }

        // A fresh start for the tests: no scene, no time passed, default input.
        public static void Reset()
        {
            Clear();
            frameCount = 0;
            Time.time = 0f;
            Time.timeScale = 1f;
            Input.mousePosition = new Vector3(0f, 0f);
            Input.SetMouseButton(false);
            Input.EndFrame();
            exceptions.Clear();
            pendingLoad = null;
        }

        private static void Clear()
        {
            foreach (GameObject o in objects) Destroyed(o);
            objects.Clear();
            components.Clear();
            routines.Clear();
            destroyQueue.Clear();
            sceneName = null;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation
    {
        internal string scene;
        public float progress;
        public bool allowSceneActivation = true;
        public bool isDone;
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at a sixtieth of a second times timeScale here, unlike Unity, where deltaTime is
        /// the measured length of the last frame.
        /// </summary>
        public static float deltaTime { get { return timeScale / 60f; } }
    }

    public static class Application
    {
        /// <summary>
        /// Setting this changes nothing here, where frames run only when Engine.Frame is called;
        /// Unity paces its frames by it.
        /// </summary>
        public static int targetFrameRate { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    // Set by the start before each frame: where the finger is, whether it is down, which key went down.
    public static class Input
    {
        private static bool held;
        private static bool heldLastFrame;
        private static string keyDown;

        public static Vector3 mousePosition { get; set; }

        public static void SetMouseButton(bool down)
        {
            held = down;
        }

        public static void PressKey(string key)
        {
            keyDown = key;
        }

        /// <summary>
        /// The button index is ignored here and in GetMouseButtonUp, so every button reads as the
        /// one set by SetMouseButton; Unity tells buttons apart.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return held;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return heldLastFrame && !held;
        }

        public static bool GetKeyDown(string key)
        {
            return keyDown == key;
        }

        internal static void EndFrame()
        {
            heldLastFrame = held;
            keyDown = null;
        }
    }

    // In memory; kept in a file when the start names one.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values = new Dictionary<string, object>();
        private static string file;

        public static void UseFile(string path)
        {
            file = path;
            values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t');
                if (parts[1] == "int") values[parts[0]] = int.Parse(parts[2], CultureInfo.InvariantCulture);
                else values[parts[0]] = float.Parse(parts[2], CultureInfo.InvariantCulture);
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object value;
            return values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        /// <summary>
        /// Each set writes the whole file at once when one is named, unlike Unity, which keeps
        /// changes in memory until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            values[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }

        public static void Save()
        {
            if (file == null) return;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                lines.Add(pair.Key + "\t" + (pair.Value is int ? "int" : "float") + "\t" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(file, lines);
        }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }

        public static int RandomRange(int min, int max)
        {
            return Range(min, max);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene is built at once; it comes when its activation is allowed, at the end of that frame.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation load = new AsyncOperation { scene = sceneName, progress = 0.9f };
            Engine.pendingLoad = load;
            return load;
        }
    }
}
