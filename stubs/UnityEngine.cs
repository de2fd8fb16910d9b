/*
 * Stand-in for the Unity engine (UnityEngine, UnityEngine.Serialization): objects, components,
 * Instantiate, Resources, Random and the other members that the game's scripts call. No registry
 * serves Unity; the frame loop and the console that stand in for the screen are in Application.cs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>Clones the tree and its components, pointing references inside the tree at
        /// the clones; a List field gets a list of its own. Active clones are awoken at once.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent = null, bool worldPositionStays = true)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = CloneTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized) f.SetValue(pair.Value, CloneValue(f.GetValue(pair.Key), map));
            copy.transform.SetParent(parent);
            foreach (var behaviour in map.Values.OfType<MonoBehaviour>()) Application.Awake(behaviour);
            return copy;
        }

        private static GameObject CloneTree(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
                map[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in original.transform)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }

        private static object CloneValue(object value, Dictionary<object, object> map)
        {
            if (value != null && map.TryGetValue(value, out object clone)) return clone;
            if (!(value is IList list) || value is Array) return value;
            var copy = (IList) Activator.CreateInstance(value.GetType());
            foreach (object item in list) copy.Add(CloneValue(item, map));
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Only a GameObject is handled: destroying a component does nothing here, while Unity
            // removes it. The object also leaves the scene at once and gets no OnDestroy call,
            // whereas Unity calls OnDestroy and finishes destruction at the end of the frame.
            if (obj is GameObject go)
            {
                go.transform.SetParent(null);
                Application.roots.Remove(go);
                foreach (var c in go.GetComponentsInChildren<Component>(true)) c.destroyed = true;
            }
        }

        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object =>
            Application.roots.ToList().SelectMany(r => r.GetComponentsInChildren<T>(true))
                .FirstOrDefault(c => includeInactive || (c as Component)?.gameObject.activeInHierarchy == true);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = (Transform) AddComponent(typeof(Transform));
            Application.roots.Add(this);
        }

        /// <summary>
        /// Only the flag changes, and a behaviour not yet awoken gets Awake on the next Frame.
        /// Unity calls Awake and OnEnable within SetActive.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component) Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m) Application.pending.Add(m);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        /// <summary>
        /// Inactive objects are searched too, and GetComponentsInChildren ignores includeInactive.
        /// Unity skips inactive objects unless includeInactive is true.
        /// </summary>
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>Depth first, this object first; inactive children are included.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = true) =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] public GameObject gameObject;
        [NonSerialized] internal bool destroyed;
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = true) => gameObject.GetComponentsInChildren<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (parent != null) parent.children.Remove(this);
            else Application.roots.Remove(gameObject);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            else Application.roots.Add(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            parent.children.Remove(this);
            parent.children.Insert(Math.Max(0, Math.Min(index, parent.children.Count)), this);
        }

        /// <summary>
        /// Only a direct child with this exact name matches. Unity's Find also takes a path such as
        /// a/b through descendants.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public void Invoke(string methodName, float time) =>
            Application.timers.Add(Tuple.Create(Time.time + time, this, methodName));

        /// <summary>Runs to the first yield now; `yield return null` waits one frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (Application.Call(routine.MoveNext)) Application.coroutines.Add(Tuple.Create(this, routine));
            return new Coroutine();
        }
    }

    public class Coroutine { }

    public class ScriptableObject : Object { }

    /// <summary>A blank placeholder: a name and nothing else.</summary>
    public class Sprite : Object { }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class ColorUtility
    {
        public static string ToHtmlStringRGB(Color c) =>
            string.Concat(new[] { c.r, c.g, c.b }.Select(v => ((int) Math.Round(Mathf.Clamp01(v) * 255)).ToString("X2")));
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Clamp01(float v) => Math.Max(0f, Math.Min(1f, v));
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        /// <summary>The upper bound is excluded, as in Unity's integer overload.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Time
    {
        public static float time, deltaTime;
    }

    public static class Input
    {
        internal static bool submit;
        /// <summary>
        /// Only the Submit button exists, and it reads true only while an enter command runs its
        /// field's onEndEdit. In Unity it stays true for the whole frame the button was pressed.
        /// </summary>
        public static bool GetButtonDown(string buttonName) => buttonName == "Submit" && submit;
    }

    public static class Resources
    {
        /// <summary>Reads Resources/PATH.asset beside the program: `field: value` lines. A Sprite
        /// field gets a blank Sprite of that name; a string field left out is empty, as in Unity.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path + ".asset");
            if (!File.Exists(file)) return null;
            T asset = Activator.CreateInstance<T>();
            asset.name = Path.GetFileName(path);
            foreach (FieldInfo f in typeof(T).GetFields().Where(f => f.FieldType == typeof(string) && f.GetValue(asset) == null))
                f.SetValue(asset, "");
            foreach (string line in File.ReadAllLines(file).Where(l => l.Contains(":")))
            {
                int colon = line.IndexOf(':');
                FieldInfo f = typeof(T).GetField(line.Substring(0, colon).Trim());
                string value = line.Substring(colon + 1).Trim();
                if (f == null) continue;
                if (f.FieldType == typeof(Sprite)) f.SetValue(asset, new Sprite { name = value });
                else f.SetValue(asset, Convert.ChangeType(value, f.FieldType));
            }
            return asset;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private Action listeners;
        public void AddListener(Action call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T>
    {
        private Action<T> listeners;
        public void AddListener(Action<T> call) => listeners += call;
        public void Invoke(T arg) => listeners?.Invoke(arg);
    }
}
