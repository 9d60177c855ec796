// Stand-in for the Unity engine: only what src/ and the example call. Inspector and MainThread play
// Unity's part as host of a scene: inspector values set before Awake, and the main thread that runs
// what other threads post to it.
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Transform
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();

        public Transform(GameObject gameObject)
        {
            this.gameObject = gameObject;
        }

        public GameObject gameObject { get; }

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                parentTransform?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class GameObject
    {
        private readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform(this);
        }

        public string name;
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public T AddComponent<T>() where T : MonoBehaviour, new()
        {
            var component = new T() { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        /// <summary>
        /// Calls the method of that name, public or not, on each component that has one.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var component in components.ToArray())
            {
                component.GetType()
                    .GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                    ?.Invoke(component, null);
            }
        }
    }

    public class MonoBehaviour
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// Looks on this object, then on each parent up.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var node = transform; node != null; node = node.parent)
            {
                var component = node.gameObject.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Places a copy of the original, named as Unity names clones, under parent.
        /// </summary>
        static public GameObject Instantiate(GameObject original, Transform parent, bool instantiateInWorldSpace)
        {
            var copy = new GameObject(original.name + "(Clone)");
            copy.transform.parent = parent;
            return copy;
        }
    }

    public static class Debug
    {
        static public void Log(object message)
        {
            Console.WriteLine(message);
        }

        static public void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        static public void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class PlayerPrefs
    {
        static private Dictionary<string, int> ints = new Dictionary<string, int>();

        static public void SetInt(string key, int value)
        {
            ints[key] = value;
        }

        static public int GetInt(string key, int defaultValue = 0)
        {
            return ints.TryGetValue(key, out var value) ? value : defaultValue;
        }
    }

    public static class Application
    {
        /// <summary>
        /// Set by the host, as the player settings set it.
        /// </summary>
        static public string bundleIdentifier { get; set; } = string.Empty;
    }

    public static class Inspector
    {
        /// <summary>
        /// Sets a field, private [SerializeField] ones included, as the inspector does before Awake.
        /// A string given for a field of another type is read as JSON, as the scene file holds it.
        /// </summary>
        static public void Set(MonoBehaviour component, string fieldName, object value)
        {
            var field = component.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (value is string json && field.FieldType != typeof(string))
            {
                value = JsonConvert.DeserializeObject(json, field.FieldType);
            }
            field.SetValue(component, value);
        }
    }

    /// <summary>
    /// The main thread's SynchronizationContext: what other threads post waits here and runs, in
    /// order and one at a time, while RunUntil is pumping on the main thread.
    /// </summary>
    public class MainThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> posted = new BlockingCollection<Action>();

        static public MainThread Start()
        {
            var mainThread = new MainThread();
            SetSynchronizationContext(mainThread);
            return mainThread;
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            posted.Add(() => callback(state));
        }

        /// <summary>
        /// Runs posted work until done says so; false when the timeout comes first.
        /// </summary>
        public bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            while (!done())
            {
                var left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || !posted.TryTake(out var work, left))
                {
                    return false;
                }
                work();
            }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
    }
}
