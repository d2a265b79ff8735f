// Stand-in for the Unity engine (UnityEngine), which can't be had here: objects in a hierarchy
// with an active flag, prefab copies and the few engine types that the game's scripts call.
// Every game object is a UI object, so its transform is a RectTransform.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        /// <summary>
        /// Copies the original's game object with its children; references and button listeners
        /// that point inside the copied objects point at the copies.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(original as GameObject ?? ((Component)(Object)original).gameObject, map);
            foreach (var o in map.Values.OfType<Component>()) {
                for (var t = o.GetType(); t != null; t = t.BaseType) {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        f.SetValue(o, f.GetValue(o) switch {
                            Object r when map.ContainsKey(r) => map[r],
                            Events.UnityEvent e => e.Copy(map),
                            List<Transform> l => l.ConvertAll(c => (Transform)map[c]),
                            var v => v,
                        });
                    }
                }
            }
            copy.transform.SetParent(null);
            return (T)map[original];
        }

        static GameObject Copy(GameObject go, Dictionary<Object, Object> map) {
            var copy = (GameObject)go.MemberwiseClone();
            map[go] = copy;
            copy.components = go.components.ConvertAll(c => (Component)(map[c] = (Component)c.MemberwiseClone()));
            foreach (var child in go.transform.children) {
                Copy(child.gameObject, map);
            }
            return copy;
        }

        public static void Destroy(Object obj) {
            obj.destroyed = true;
            if (obj is GameObject go) {
                // Destroy takes effect at once in this stub, unlike Unity, which destroys the
                // object after the current frame's update. A destroyed component is only flagged
                // here and stays in its object's list.
                go.transform.parent.children.Remove(go.transform);
                foreach (var o in go.Tree(false)) {
                    o.destroyed = true;
                    o.components.ForEach(c => c.destroyed = true);
                }
            }
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);

        /// <summary>
        /// This stub casts to GameObject, so passing a component throws, unlike Unity, which
        /// accepts a component and keeps its game object.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) => ((GameObject)obj).persistent = true;

        public static Object FindObjectOfType(Type type) =>
            GameObject.world.Tree(true).SelectMany(go => go.components).FirstOrDefault(type.IsInstanceOfType);
    }

    public class GameObject : Object {
        internal static readonly GameObject world = new GameObject("world");
        public string name;
        internal bool activeSelf = true, persistent;
        internal List<Component> components = new List<Component>();

        public GameObject(string name) {
            this.name = name;
            AddComponent<RectTransform>();
            if (world != null) {
                transform.SetParent(null);
            }
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public T AddComponent<T>() where T : Component, new() {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Here SetActive only sets the flag; Unity also sends OnEnable or OnDisable to the
        /// object's behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>This object and its children, depth first; with activeOnly, inactive ones and their children are left out.</summary>
        internal IEnumerable<GameObject> Tree(bool activeOnly) =>
            activeOnly && !activeSelf ? Enumerable.Empty<GameObject>()
                : transform.children.ToList().SelectMany(c => c.gameObject.Tree(activeOnly)).Prepend(this);
    }

    public class Component : Object {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.Tree(true).Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public class Transform : Component {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();

        /// <summary>A null parent makes this a root object of the scene.</summary>
        public void SetParent(Transform p, bool worldPositionStays = true) {
            parent?.children.Remove(this);
            parent = p ?? GameObject.world.transform;
            parent.children.Add(this);
        }
    }

    public class RectTransform : Transform { }

    public class MonoBehaviour : Component {
        public void StartCoroutine(System.Collections.IEnumerator routine) => PlayerLoop.Start(this, routine);

        public static void print(object message) => Debug.Log(message);
    }

    public class Animator : Component { }

    public class AudioSource : Component {
        public float volume;
    }

    public class TextAsset : Object {
        public TextAsset(string text) {
            this.text = text;
        }

        public string text { get; }
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public static class Time {
        /// <summary>
        /// The frame time is fixed in this stub, whereas Unity measures it anew each frame.
        /// </summary>
        public static float deltaTime = 0.1f;
        public static float time;
    }

    public static class Random {
        static readonly System.Random random = new System.Random();

        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    public static class Mathf {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Debug {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public class SerializeField : Attribute { }

    public class HideInInspector : Attribute { }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text = "";
    }

    public class Button : Component {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public class UnityEvent {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke() => calls.ToList().ForEach(call => call());

        /// <summary>A copy whose calls on copied objects go to their copies.</summary>
        internal UnityEvent Copy(Dictionary<Object, Object> map) {
            var copy = new UnityEvent();
            foreach (var call in calls) {
                copy.AddListener(call.Target is Object o && map.ContainsKey(o)
                    ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), map[o], call.Method) : call);
            }
            return copy;
        }
    }
}
