// Stand-in for the Unity engine: not Unity, only what TCM's scripts and its start call. Components live on a
// GameObject: AddComponent calls Awake, Play calls Start and then resumes the coroutines frame after frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
    public class GameObject {

        readonly List<MonoBehaviour> components = new List<MonoBehaviour>();
        readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        readonly List<Coroutine> running = new List<Coroutine>();

        public T AddComponent<T>() where T : MonoBehaviour, new() {
            T component = new T { gameObject = this };
            components.Add(component);
            Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        internal Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine coroutine = new Coroutine(routine);
            if (coroutine.Step()) {
                running.Add(coroutine);
            }
            return coroutine;
        }

        // Start on each component, then a frame every 10 ms resuming each coroutine whose wait is over:
        // until the process is stopped, or, given until, while it is false and a coroutine runs.
        public void Play(Func<bool> until = null) {
            foreach (MonoBehaviour component in components.ToArray()) {
                if (started.Add(component)) {
                    Call(component, "Start");
                }
            }
            while (until == null || (running.Count > 0 && !until())) {
                Thread.Sleep(10);
                foreach (Coroutine coroutine in running.ToArray()) {
                    if (coroutine.Ready() && !coroutine.Step()) {
                        running.Remove(coroutine);
                    }
                }
            }
        }

        void Call(MonoBehaviour component, string message) {
            MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method?.Invoke(component, null) is IEnumerator routine) {
                StartCoroutine(routine);
            }
        }
    }

    public class MonoBehaviour {

        public GameObject gameObject {
            get; internal set;
        }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        public Coroutine StartCoroutine(IEnumerator routine) {
            return gameObject.StartCoroutine(routine);
        }

        public static void print(object message) {
            // Writes straight to the console, unlike Unity, where print logs through Debug.Log.
            Console.WriteLine(message);
        }
    }

    public class Coroutine {

        readonly IEnumerator routine;
        bool running = true;

        internal Coroutine(IEnumerator routine) {
            this.routine = routine;
        }

        internal bool Step() {
            return running = routine.MoveNext();
        }

        internal bool Ready() {
            switch (routine.Current) {
                case Coroutine coroutine:
                    return !coroutine.running;
                case WaitForSeconds wait:
                    // Compares wall-clock time, unlike Unity, where WaitForSeconds counts scaled
                    // game time.
                    return DateTime.Now >= wait.end;
                case WWW www:
                    return www.isDone;
                default:
                    return true;
            }
        }
    }

    public class WaitForSeconds {

        internal readonly DateTime end;

        public WaitForSeconds(float seconds) {
            end = DateTime.Now.AddSeconds(seconds);
        }
    }

    public class WWW {

        static readonly HttpClient client = new HttpClient();
        readonly Task<string> download;

        public WWW(string url) {
            download = client.GetStringAsync(url);
        }

        public bool isDone {
            get { return download.IsCompleted; }
        }

        public string text {
            get { return download.IsCompletedSuccessfully ? download.Result : string.Empty; }
        }
    }

    public static class Debug {

        /// <summary>
        /// The context argument is ignored here, unlike Unity, which uses it to highlight that
        /// object in the editor.
        /// </summary>
        public static void LogError(object message, object context) {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message, object context) {
            Console.Error.WriteLine(message);
        }
    }

    public class HeaderAttribute : Attribute {

        /// <summary>
        /// The header text is dropped here, unlike Unity, which shows it above the field in the
        /// inspector.
        /// </summary>
        public HeaderAttribute(string header) {
        }
    }

    public static class Application {

        static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "TCM");

        // settable here, so that tests can keep the app's files in a folder of their own
        public static string persistentDataPath {
            get { return Directory.CreateDirectory(path).FullName; }
            set { path = value; }
        }
    }

    public static class JsonUtility {

        public static string ToJson(object obj, bool prettyPrint) {
            return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true, WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json) {
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
        }
    }
}
