// A stand-in for the Unity engine: only the members of UnityEngine that Watchlist's scripts call, and the
// frame loop that a Unity player runs (Player). It is not Unity: no rendering, no layout, no physics, no editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        public static T Instantiate<T>(T original) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            source.Copy(null, copies).name = source.name + "(Clone)";
            return (T)copies[original];
        }

        public static void Destroy(Object obj)
        {
            // Only a GameObject is accepted here, so passing a component throws, unlike Unity. The
            // tree also leaves the scene at once rather than at the end of the frame, and no
            // OnDestroy is called.
            GameObject gameObject = (GameObject)obj;
            gameObject.transform.SetParent(null, false);
            foreach (GameObject g in gameObject.Tree().ToList()) GameObject.all.Remove(g);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        private bool active = true;
        public string name;

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            // Every object gets a RectTransform as its first component, whereas Unity gives a new
            // GameObject a plain Transform.
            AddComponent<RectTransform>();
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        /// <summary>
        /// No Awake or OnEnable runs when a component is added here, unlike Unity, which calls them
        /// at once on an active object.
        /// </summary>
        public Component AddComponent(Type type)
        {
            Component component = (Component)System.Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        internal IEnumerable<GameObject> Tree()
        {
            return new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Tree()));
        }

        internal GameObject Copy(Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = (GameObject)MemberwiseClone();
            copies[this] = copy;
            all.Add(copy);
            // MemberwiseClone makes shallow copies, so a field that pointed into the original tree
            // still points there. Unity's Instantiate redirects such references to the matching
            // copies.
            copy.components = components.Select(c => (Component)(copies[c] = c.Clone(copy))).ToList();
            copy.transform.children = new List<Transform>();
            copy.transform.parent = null;
            copy.transform.SetParent(parent, false);
            foreach (Transform child in transform.children) child.gameObject.Copy(copy.transform, copies);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        internal virtual Component Clone(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; internal set; }

        public Vector3 position
        {
            // Positions only add up the parents' local positions and ignore localScale, unlike
            // Unity's transforms.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parent != null) parent.children.Remove(this);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public Vector3 InverseTransformPoint(Vector3 point) { return point - position; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 30);
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        /// <summary>
        /// The size comes from sizeDelta alone, ignoring anchors and the parent. In Unity,
        /// sizeDelta equals the rect size only when the anchors meet.
        /// </summary>
        public Rect rect { get { return new Rect { width = sizeDelta.x, height = sizeDelta.y }; } }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            Player.Step(coroutine);
            if (!coroutine.done) Player.coroutines.Add(coroutine);
            return coroutine;
        }

        internal override Component Clone(GameObject owner)
        {
            MonoBehaviour copy = (MonoBehaviour)base.Clone(owner);
            copy.started = false;
            return copy;
        }
    }

    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal bool done;
    }

    public class Canvas : Component { }

    public class Animator : Component
    {
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool value) && value; }

        internal override Component Clone(GameObject owner)
        {
            Animator copy = (Animator)base.Clone(owner);
            copy.bools = new Dictionary<string, bool>(bools);
            return copy;
        }
    }

    public struct Rect
    {
        public float width;
        public float height;
    }

    public struct Vector2
    {
        public float x;
        public float y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public static Vector2 up { get { return new Vector2(0, 1); } }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime)
        {
            Vector3 velocity = currentVelocity;
            Vector2 result = Vector3.SmoothDamp(current, target, ref velocity, smoothTime);
            currentVelocity = velocity;
            return result;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;
        public Vector3(float x, float y) : this(x, y, 0) { }
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        // Moves a share of the way to target each frame: no spring, only an end that is reached.
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            currentVelocity = (target - current) * (1 / Math.Max(smoothTime, Time.deltaTime));
            return current + currentVelocity * Time.deltaTime;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame counts as a fixed 0.02 seconds, whereas Unity measures the real time since
        /// the last frame.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Input
    {
        public static bool GetKey(string name) { return Player.keys.Contains(name); }
    }

    public static class Application
    {
        /// <summary>
        /// Only sets the flag that stops Player.Run and Scene's input loop; unlike Unity, nothing
        /// else shuts down.
        /// </summary>
        public static void Quit() { Player.quit = true; }
    }

    public static class PlayerPrefs
    {
        private static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        private static Dictionary<string, string> prefs = Load();

        private static Dictionary<string, string> Load()
        {
            return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        public static void SetString(string key, string value) { prefs[key] = value; }
        public static void SetInt(string key, int value) { prefs[key] = value.ToString(); }
        public static string GetString(string key, string defaultValue) { return prefs.TryGetValue(key, out string value) ? value : defaultValue; }
        public static void DeleteAll() { prefs.Clear(); }
        /// <summary>
        /// Nothing reaches the file until Save is called; Unity also writes the preferences when
        /// the application quits.
        /// </summary>
        public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(prefs)); }
        internal static void Reload() { prefs = Load(); }
    }

    public class WWWForm
    {
        private readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) { fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value)); }
        public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
    }

    public class WWW
    {
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task request;
        public string text { get; private set; } = string.Empty;
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public bool isDone { get { return request.IsCompleted; } }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            request = Post(url, postData, headers);
        }

        private async Task Post(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData) };
                message.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                foreach (KeyValuePair<string, string> header in headers) message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using HttpResponseMessage response = await client.SendAsync(message);
                foreach (var header in response.Headers) responseHeaders[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                text = await response.Content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                // A failed request is only logged and leaves text empty; this stub has no error
                // property as Unity's WWW does.
                Debug.Log("WWW " + url + ": " + e.Message);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    // The player's frame loop: Start once, then Update each frame, then the coroutines, as Unity runs them.
    public static class Player
    {
        public static bool quit;
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static HashSet<string> keys = new HashSet<string>();

        // A new start: the scene is gone, and PlayerPrefs are read again from what Save wrote.
        public static void Reset()
        {
            GameObject.all.Clear();
            coroutines.Clear();
            quit = false;
            PlayerPrefs.Reload();
        }

        // Holds a key down for the next frame.
        public static void Press(string key) { keys.Add(key); }

        public static void Frame()
        {
            List<MonoBehaviour> behaviours = GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours) Call(behaviour, "Update");
            foreach (Coroutine coroutine in coroutines.ToList()) Step(coroutine);
            coroutines.RemoveAll(c => c.done);
            keys.Clear();
        }

        // Runs frames until no coroutine is pending and the Updates have seen the results.
        public static void Run()
        {
            for (int quiet = 0; quiet < 3 && !quit; quiet = coroutines.Count > 0 ? 0 : quiet + 1)
            {
                Frame();
                if (coroutines.Count > 0) Thread.Sleep(1);
            }
        }

        internal static void Step(Coroutine coroutine)
        {
            object waitFor = coroutine.routine.Current;
            if (waitFor is WWW www && !www.isDone || waitFor is Coroutine other && !other.done) return;
            try
            {
                coroutine.done = !coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                coroutine.done = true;
            }
        }

        private static void Call(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                if (method != null) method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }
}
