// Stand-in for the Unity engine's player loop, scene loading and renderer: frames that load a
// requested scene, call Update on active behaviours and resume coroutines, and a text screen that
// lists the active texts in hierarchy order, the active buttons numbered and each track's volume.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine {
    public static class PlayerLoop {
        class Coroutine {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public float wakeAt;
        }

        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<UI.Button> buttons = new List<UI.Button>();

        /// <summary>Clears whatever is loaded, survivors too, and loads the first scene.</summary>
        public static void Boot(string scene) {
            GameObject.world.transform.children.ToList().ForEach(t => Object.Destroy(t.gameObject));
            coroutines.Clear();
            SceneManagement.SceneManager.LoadScene(scene);
        }

        /// <summary>Shows the screen after each input; a typed number clicks that button, end of input quits.</summary>
        public static void Run(TextReader input, TextWriter output) {
            while (true) {
                Settle();
                output.WriteLine(Screen());
                var line = input.ReadLine();
                if (line == null) {
                    return;
                }
                if (int.TryParse(line, out var n) && n >= 1 && n <= buttons.Count) {
                    buttons[n - 1].onClick.Invoke();
                }
            }
        }

        /// <summary>Runs a second of frames, and on while a coroutine waits or a scene is to load.</summary>
        public static void Settle() {
            var end = Time.time + 1f;
            for (var i = 0; i < 1000 && (Time.time < end || coroutines.Count > 0 || SceneManagement.SceneManager.pending != null); i++) {
                Frame();
            }
        }

        static void Frame() {
            Time.time += Time.deltaTime;
            SceneManagement.SceneManager.Load();
            foreach (var b in Behaviours(GameObject.world)) {
                if (b) {
                    Send(b, "Update");
                }
            }
            foreach (var c in coroutines.ToList()) {
                if (!c.owner) {
                    coroutines.Remove(c);
                } else if (Time.time >= c.wakeAt) {
                    Step(c);
                }
            }
        }

        public static string Screen() {
            var screen = new StringBuilder("----\n");
            buttons.Clear();
            Draw(GameObject.world, screen);
            return screen.ToString();
        }

        static void Draw(GameObject go, StringBuilder screen) {
            if (!go.activeSelf) {
                return;
            }
            var button = go.GetComponent<UI.Button>();
            if (button) {
                buttons.Add(button);
                var label = go.Tree(true).Select(o => o.GetComponent<UI.Text>()).Where(t => t);
                screen.AppendLine($"[{buttons.Count}] " + string.Join(" ", label.Select(t => t.text)));
                return;
            }
            var text = go.GetComponent<UI.Text>();
            if (text) {
                screen.AppendLine(text.text);
            }
            var source = go.GetComponent<AudioSource>();
            if (source) {
                screen.AppendLine($"~ {go.name}: volume {source.volume:0.00}");
            }
            foreach (var child in go.transform.children) {
                Draw(child.gameObject, screen);
            }
        }

        internal static List<MonoBehaviour> Behaviours(GameObject root) => root.Tree(true).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

        internal static void Send(MonoBehaviour b, string message) =>
            b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal static void Start(MonoBehaviour owner, IEnumerator routine) {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
        }

        static void Step(Coroutine c) {
            if (c.routine.MoveNext()) {
                c.wakeAt = Time.time + ((c.routine.Current as WaitForSeconds)?.seconds ?? 0f);
            } else {
                coroutines.Remove(c);
            }
        }
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// <summary>The host's scene builders, by scene name.</summary>
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pending;

        /// <summary>Takes effect on the next frame.</summary>
        public static void LoadScene(string sceneName) => pending = sceneName;

        /// <summary>
        /// Destroys the scene's objects but those kept by DontDestroyOnLoad, builds the named scene,
        /// wakes its behaviours, then tells the survivors.
        /// </summary>
        internal static void Load() {
            if (pending == null) {
                return;
            }
            var survivors = GameObject.world.transform.children.Select(t => t.gameObject).ToList();
            survivors.Where(go => !go.persistent).ToList().ForEach(Object.Destroy);
            survivors.RemoveAll(go => go.destroyed);
            var name = pending;
            pending = null;
            scenes[name]();
            foreach (var go in GameObject.world.transform.children.Select(t => t.gameObject).Except(survivors).ToList()) {
                PlayerLoop.Behaviours(go).ForEach(b => PlayerLoop.Send(b, "Awake"));
            }
            survivors.SelectMany(PlayerLoop.Behaviours).ToList().ForEach(b => PlayerLoop.Send(b, "OnLevelWasLoaded"));
        }
    }
}
