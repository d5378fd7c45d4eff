// Stand-in for Unity: the player loop, simulated time, input and scene loading.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The player loop. The host calls LoadScene, Frame, PressKey, Pause, Quit and Reset; the
    /// rest is the engine's own.
    /// </summary>
    public static class Engine
    {
        public const float FrameStep = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static int frameCount;
        private static readonly List<Action> nextFrame = new List<Action>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static Action sceneBuilder;
        private static AsyncOperation pendingLoad;
        private static bool loading;

        /// <summary>
        /// Host: registers the builder of scene 0 and loads it. As in a scene, Awake and OnEnable
        /// run only once everything is built and its fields are set.
        /// </summary>
        public static void LoadScene(Action builder)
        {
            sceneBuilder = builder;
            int first = objects.Count;
            loading = true;
            try
            {
                builder();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in objects.GetRange(first, objects.Count - first))
            {
                if (go.transform.parent == null && !go.destroyed)
                {
                    Activate(go);
                }
            }
        }

        /// <summary>
        /// Host: runs one frame: Start for new behaviours, Update, coroutines, then a pending
        /// scene load.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            Time.realtimeSinceStartup += FrameStep;
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.time += Time.deltaTime;

            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour b in live)
            {
                if (!b.started && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in live)
            {
                if (b.started && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Call(b, "Update");
                }
            }
            foreach (MonoBehaviour b in live)
            {
                foreach (Coroutine c in b.routines.ToArray())
                {
                    if (!b.destroyed && b.gameObject.activeInHierarchy)
                    {
                        c.Step();
                    }
                }
                b.routines.RemoveAll(c => c.done);
            }
            Action[] actions = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (Action a in actions)
            {
                a();
            }
            Input.pressed.Clear();

            if (pendingLoad != null)
            {
                AsyncOperation load = pendingLoad;
                pendingLoad = null;
                foreach (GameObject go in objects.ToArray())
                {
                    if (go.transform.parent == null && !go.keep)
                    {
                        Object.DestroyImmediate(go);
                    }
                }
                LoadScene(sceneBuilder);
                load.isDone = true;
            }
        }

        /// <summary>
        /// Host: the key reads as pressed during the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            Input.pressed.Add(key);
        }

        /// <summary>
        /// Host: the app goes to the background (true) or comes back (false).
        /// </summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in Live())
            {
                Call(b, "OnApplicationPause", paused);
            }
        }

        /// <summary>
        /// Host: the app quits; PlayerPrefs are saved as Unity does.
        /// </summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in Live())
            {
                Call(b, "OnApplicationQuit");
            }
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Host: destroys every object, kept ones too, so that a new scene starts clean.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                Destroy(go);
            }
            nextFrame.Clear();
            Input.pressed.Clear();
            pendingLoad = null;
            Time.timeScale = 1;
        }

        internal static void Later(Action action)
        {
            nextFrame.Add(action);
        }

        internal static void Load(AsyncOperation operation)
        {
            pendingLoad = operation;
        }

        internal static void Activate(GameObject go)
        {
            if (loading || !go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>())
            {
                if (!b.awoken && !b.destroyed)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                if (!b.enabledNow && !b.destroyed)
                {
                    b.enabledNow = true;
                    Call(b, "OnEnable");
                }
            }
        }

        internal static void Destroy(GameObject go)
        {
            foreach (Transform child in go.transform)
            {
                Destroy(child.gameObject);
            }
            foreach (Component c in go.components)
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.awoken && !b.destroyed)
                {
                    Call(b, "OnDestroy");
                }
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        private static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is MonoBehaviour)
                        {
                            live.Add((MonoBehaviour)c);
                        }
                    }
                }
            }
            return live;
        }

        /// <summary>
        /// Calls a lifecycle method found by name, private ones too, as Unity does; a method
        /// without parameters is called without the argument. An exception is logged.
        /// </summary>
        private static void Call(MonoBehaviour b, string name, params object[] args)
        {
            string key = b.GetType().FullName + "." + name;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                method = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(b, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale = 1;
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
