// Stand-in for the Unity engine, with only the members that the game's scripts, the example and the tests use.
// It holds a scene of GameObjects, clones them, runs its frames (Start, Update, animation events), reads the
// touches that the host sets and keeps PlayerPrefs in a text file. It draws nothing and plays no sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The host's part of the engine: the scene that is loaded and the frames that run it.
    public static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();

        // Starts an empty scene, as loading a scene does.
        public static void NewScene()
        {
            roots = new List<GameObject>();
        }

        // Start on each script that has not started, Update on each, then the events of the animator triggers set.
        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            // Only Start and Update run here. Unity also calls Awake, OnEnable, FixedUpdate and
            // LateUpdate, none of which this stub calls.
            MonoBehaviour[] scripts = Object.FindObjectsOfType<MonoBehaviour>().Where(s => s.enabled).ToArray();
            foreach (MonoBehaviour script in scripts.Where(s => !s.started))
            {
                script.started = true;
                script.Call("Start");
            }
            foreach (MonoBehaviour script in scripts.Where(s => s.enabled && s.gameObject.activeInHierarchy))
                script.Call("Update");
            foreach (Animator animator in Object.FindObjectsOfType<Animator>())
            {
                // Each trigger is handled once, after the scripts' updates, by calling its mapped
                // method at once on every script of the animator's object. Unity instead plays the
                // animation and sends its events as the clip reaches them.
                for (; animator.handled < animator.triggers.Count; animator.handled++)
                {
                    if (animator.events.TryGetValue(animator.triggers[animator.handled], out string method))
                        foreach (MonoBehaviour script in animator.GetComponents<MonoBehaviour>())
                            script.Call(method);
                }
            }
        }
    }

    public class Object
    {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original)
        {
            // The clone's fields are shallow copies, so references to other objects still point at
            // the originals. Unity points references within the copied hierarchy at the copies.
            GameObject clone = original.Clone();
            clone.name += "(Clone)";
            return clone;
        }

        public static void Destroy(GameObject obj)
        {
            // Destroy takes effect at once, unlike Unity, which removes the object after the
            // current frame's updates.
            obj.transform.parent = null;
            Engine.roots.Remove(obj);
            obj.destroyed = true;
        }

        // The components of type T on the active objects of the scene.
        public static T[] FindObjectsOfType<T>()
        {
            return Engine.roots.SelectMany(root => root.GetComponentsInChildren<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        public bool activeSelf = true;
        internal bool destroyed;
        List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.roots.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here, while Unity would also call OnEnable or OnDisable on the
            // object's scripts.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return GetComponents<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        // This object's components and its children's, of the objects active in the hierarchy only.
        public T[] GetComponentsInChildren<T>()
        {
            if (!activeInHierarchy)
                return new T[0];
            return GetComponents<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        internal GameObject Clone()
        {
            GameObject clone = new GameObject(name) { activeSelf = activeSelf };
            clone.transform.position = transform.position;
            clone.transform.eulerAngles = transform.eulerAngles;
            foreach (Component component in components)
                clone.components.Add(component.CopyTo(clone));
            foreach (Transform child in transform.children)
                child.gameObject.Clone().transform.parent = clone.transform;
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        // A copy with this one's field values, on another object, for a script not yet started.
        internal Component CopyTo(GameObject obj)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = obj;
            if (copy is MonoBehaviour script)
                script.started = false;
            return copy;
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// A plain field that ignores the parent, so children do not move with it, unlike Unity's
        /// world position.
        /// </summary>
        public Vector3 position;
        public Vector3 eulerAngles;
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                if (parentTransform == null)
                    Engine.roots.Remove(gameObject);
                else
                    parentTransform.children.Remove(this);
                parentTransform = value;
                if (value == null)
                    Engine.roots.Add(gameObject);
                else
                    value.children.Add(this);
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public class Animator : Behaviour
    {
        public List<string> triggers = new List<string>();
        // The animation event (a method name) that each trigger's animation sends to the scripts on this object.
        public Dictionary<string, string> events = new Dictionary<string, string>();
        internal int handled;

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop, even past the clip's length, while Unity's turns
            // false when a non-looping clip ends.
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x - b.x, a.y - b.y);
        }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})");
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180 / Math.PI);

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Floor(float f)
        {
            return (float)Math.Floor(f);
        }

        public static float Atan2(float y, float x)
        {
            return (float)Math.Atan2(y, x);
        }

        // Where value lies between a and b, from 0 to 1.
        public static float InverseLerp(float a, float b, float value)
        {
            return a == b ? 0 : Math.Clamp((value - a) / (b - a), 0, 1);
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static float value
        {
            // NextDouble never returns 1, while Unity's Random.value can return 1.0.
            get { return (float)generator.NextDouble(); }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public enum TouchPhase
    {
        Began,
        Ended
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// touches is a writable field here, while Unity's Input.touches is read-only and filled from
    /// the device.
    /// </summary>
    public static class Input
    {
        // Set by whoever drives the frames.
        public static Touch[] touches = new Touch[0];

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    // Ints kept in a plain text file in the working folder, one "key=value" a line.
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, int> values;

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FileName) ? File.ReadAllLines(FileName).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1])) : new Dictionary<string, int>();
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllLines(FileName, Values.Select(pair => pair.Key + "=" + pair.Value));
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
