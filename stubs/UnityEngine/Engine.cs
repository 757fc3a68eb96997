// A stand-in for the Unity engine: the frame loop in simulated time, coroutines, input, scenes and
// resources. Engine's members are the calls the start makes in the engine's place.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
    public static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> toDestroy = new List<GameObject>();
        internal static readonly List<MonoBehaviour> newBehaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static string sceneToLoad;
        internal static int frame;
        internal static double time;

        public static bool quit { get; internal set; }

        public static bool coroutinesRunning => coroutines.Any(c => c.Running);

        /// <summary>Registers what builds the scene of that name when SceneManager.LoadScene asks for it.</summary>
        public static void AddScene(string name, Action build) => scenes[name] = build;

        /// <summary>The key reads as down with Input.GetKeyDown during the next frame.</summary>
        public static void PressKey(KeyCode key) => pressed.Add(key);

        /// <summary>Awake for every new behaviour, then Start, then every Update, then the coroutines
        /// that may resume; destroys and scene loads take effect at the end.</summary>
        public static void RunFrame() {
            frame++;
            time += Time.deltaTime;
            keysDown = pressed;
            pressed = new HashSet<KeyCode>();

            var fresh = newBehaviours.ToList();
            newBehaviours.Clear();
            // Awake runs here, in the frame after the component was added, together with Start;
            // Unity calls Awake as soon as the component is created on an active object.
            foreach (var step in new[] { "Awake", "Start" })
                foreach (var behaviour in fresh.Where(b => b))
                    Call(behaviour, step);
            behaviours.AddRange(fresh);
            foreach (var behaviour in behaviours.ToList().Where(b => b))
                Call(behaviour, "Update");

            foreach (var coroutine in coroutines.ToList().Where(c => c.Ready))
                coroutine.Step();
            coroutines.RemoveAll(c => !c.Running);

            foreach (var obj in toDestroy.ToList())
                DestroyNow(obj);
            toDestroy.Clear();
            if (sceneToLoad != null)
                LoadScene();
        }

        static void Call(MonoBehaviour behaviour, string method) {
            try {
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(behaviour, null);
            } catch (TargetInvocationException e) {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        static void DestroyNow(GameObject obj) {
            obj.destroyed = true;
            obj.components.ForEach(c => c.destroyed = true);
            obj.transform.children.ToList().ForEach(c => DestroyNow(c.gameObject));
            obj.transform.parent = null;
            objects.Remove(obj);
        }

        static void LoadScene() {
            var name = sceneToLoad;
            sceneToLoad = null;
            objects.ToList().ForEach(DestroyNow);
            behaviours.Clear();
            newBehaviours.Clear();
            coroutines.Clear();
            scenes[name]();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }
    }

    /// <summary>A running IEnumerator with the ones it yielded stacked on it.</summary>
    public sealed class Coroutine {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Coroutine waitingFor;
        int resumeFrame;
        double resumeTime;
        bool stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Running => !stopped && owner && stack.Count > 0;

        internal bool Ready => Running && Engine.frame >= resumeFrame && Engine.time >= resumeTime
            && (waitingFor == null || !waitingFor.Running);

        internal void Stop() => stopped = true;

        internal void Step() {
            waitingFor = null;
            while (Running) {
                var top = stack.Peek();
                try {
                    if (!top.MoveNext()) {
                        stack.Pop();
                        continue;
                    }
                } catch (Exception e) {
                    Console.Error.WriteLine(e);
                    stopped = true;
                    return;
                }
                resumeFrame = Engine.frame + 1;
                switch (top.Current) {
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    case WaitForSeconds wait:
                        resumeTime = Engine.time + wait.seconds;
                        return;
                    case Coroutine other:
                        waitingFor = other;
                        return;
                    default:
                        return;
                }
            }
        }
    }

    public class WaitForSeconds {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time {
        /// <summary>
        /// Fixed at 1/64 of a second, so 64 frames make one simulated second; in Unity deltaTime is
        /// the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 64;
    }

    public enum KeyCode { Escape, RightArrow }

    public static class Input {
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 1920 by 1080 here; Unity reports the size of the actual window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Debug {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
    }

    public static class Application {
        /// <summary>
        /// Only sets the flag that ends Main's loop; Unity's Quit closes the player.
        /// </summary>
        public static void Quit() => Engine.quit = true;
    }

    public static class Resources {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>Reads Resources/path.json beside the game's assembly; null where there is none.</summary>
        public static T Load<T>(string path) where T : Object {
            // Reads JSON text from beside the assembly; Unity loads assets that were built from a
            // Resources folder.
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            return File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file), options) : null;
        }
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// <summary>At the end of the frame, destroys the scene's objects and builds the named one.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}
