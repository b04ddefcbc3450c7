// Stand-in for Unity's engine (not Unity itself): only the members the project's scripts call,
// plainly; no rendering, physics or layout. Engine is the host's side: frames, scenes, screen, touches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // Unity's rule: a destroyed object equals null.
        public static bool operator ==(Object a, Object b) =>
            ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Engine.Copy(original, null);
            copy.transform.SetPositionAndRotation(position, rotation);
            return copy;
        }

        /// <summary>
        /// worldPositionStays is ignored here, so the copy keeps the original's world position and
        /// rotation, while Unity's default of false places it relative to parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays = false) =>
            Engine.Copy(original, parent);

        // Unity destroys at the end of the frame; here at once.
        public static void Destroy(Object obj) => DestroyImmediate(obj);

        public static void DestroyImmediate(Object obj)
        {
            // Only a GameObject is destroyed here; destroying a component does nothing, while
            // Unity removes it from its object.
            if (obj is not GameObject go) return;
            go.transform.SetParent(null);
            Engine.roots.Remove(go);
            Engine.Mark(go);
        }

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.Shown().SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool activeSelf = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets the flag here; Unity also calls OnEnable or OnDisable on the object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);

        /// <summary>
        /// No Awake runs here, unlike Unity, which calls it at once on an active object; the
        /// script's Start comes at the next frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponentInChildren<T>() where T : Component =>
            GetComponent<T>() ?? transform.children.Where(t => t.gameObject.activeSelf)
                .Select(t => t.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        // Shown objects only, as in Unity.
        public static GameObject Find(string name) => Engine.Shown().FirstOrDefault(g => g.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        public Transform parent { get; private set; }
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Vector3 up => rotation * new Vector3(0, 1, 0);

        /// <summary>
        /// Offset from the parent's position only; unlike Unity, the parent's rotation and scale
        /// play no part.
        /// </summary>
        public Vector3 localPosition
        {
            get => parent == null ? position : position - parent.position;
            set => position = parent == null ? value : parent.position + value;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void SetParent(Transform value)
        {
            parent?.children.Remove(this);
            parent = value;
            if (value == null) { if (!Engine.roots.Contains(gameObject)) Engine.roots.Add(gameObject); }
            else { Engine.roots.Remove(gameObject); value.children.Add(this); }
        }

        // A child by name, or a path of names joined by /.
        public Transform Find(string path) => path.Split('/').Aggregate(this,
            (t, n) => t?.children.FirstOrDefault(c => c.gameObject.name == n));
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Step(new Engine.Routine { owner = this, body = routine });
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
        public static void print(object message) => Debug.Log(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame { }

    public class AsyncOperation
    {
        internal Task task = Task.CompletedTask;
        public bool isDone => task.IsCompleted;
    }

    // The host's side: the frame loop, the scene builders, the screen and the touches.
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new();
        static readonly List<Routine> routines = new();
        public static readonly Dictionary<string, Action> Scenes = new();
        internal static string pendingScene;
        internal static byte[] screen;
        static int frame;
        static DateTime last = DateTime.UtcNow;

        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public object wait;
            public float until;
            public int frame;
        }

        public static IEnumerable<GameObject> All() => roots.ToList().SelectMany(Tree);
        static IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));
        internal static IEnumerable<GameObject> Shown() => All().Where(g => g.activeInHierarchy);

        // An object found by its path from a root, shown or not.
        public static GameObject Find(string path)
        {
            var names = path.Split('/', 2);
            var root = roots.FirstOrDefault(g => g.name == names[0]);
            return names.Length == 1 ? root : root?.transform.Find(names[1])?.gameObject;
        }

        public static void Frame()
        {
            var now = DateTime.UtcNow;
            Time.deltaTime = Math.Min((float)(now - last).TotalSeconds, 1 / 3f); // Unity's maximumDeltaTime
            Time.time += Time.deltaTime;
            last = now;
            frame++;
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                foreach (var g in roots.ToList()) Object.DestroyImmediate(g);
                Scenes[name]();
            }
            var shown = Shown().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var b in shown.Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
            foreach (var b in shown.Where(b => b != null && b.gameObject.activeInHierarchy)) Call(b, "Update");
            foreach (var i in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (i.owner != null) Call(i.owner, i.method);
            }
            foreach (var r in routines.ToList())
                if (r.wait is not WaitForEndOfFrame && r.frame < frame && Time.time >= r.until && (r.wait as AsyncOperation)?.isDone != false)
                    Step(r);
            foreach (var r in routines.Where(r => r.wait is WaitForEndOfFrame).ToList()) Step(r);
            Input.touches.Clear();
        }

        // Frames for that many seconds.
        public static void Wait(float seconds)
        {
            for (var end = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < end; System.Threading.Thread.Sleep(15)) Frame();
        }

        internal static void Step(Routine r)
        {
            routines.Remove(r);
            if (r.owner == null || !r.owner.gameObject.activeInHierarchy) return;
            try
            {
                if (!r.body.MoveNext()) return;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return;
            }
            r.wait = r.body.Current;
            r.until = r.wait is WaitForSeconds w ? Time.time + w.seconds : 0;
            r.frame = frame;
            routines.Add(r);
        }

        // A script's private method, found by name; an exception is logged and the frames go on.
        static void Call(MonoBehaviour b, string method)
        {
            try
            {
                b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void Mark(GameObject g)
        {
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            g.transform.children.ForEach(c => Mark(c.gameObject));
        }

        // Copies the hierarchy and its components' field values (a script's public ones, as Unity serializes);
        // references inside it point at the copies, and events start with no listeners, as in Unity.
        internal static GameObject Copy(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = Clone(original, map);
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent);
            foreach (var (from, to) in map.Where(p => p.Key is Component and not Transform).ToList())
                for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // A script's private fields are skipped here even when marked
                        // [SerializeField], which Unity would copy.
                        if (!f.IsPublic && from is MonoBehaviour) continue;
                        var v = f.GetValue(from);
                        f.SetValue(to, v is Events.UnityEventBase ? Activator.CreateInstance(f.FieldType)
                            : v != null && map.TryGetValue(v, out var mapped) ? mapped : v);
                    }
            return copy;
        }

        static GameObject Clone(GameObject g, Dictionary<object, object> map)
        {
            var n = new GameObject(g.name) { activeSelf = g.activeSelf };
            n.transform.SetPositionAndRotation(g.transform.position, g.transform.rotation);
            map[g] = n;
            map[g.transform] = n.transform;
            foreach (var c in g.components.Where(c => c is not Transform))
            {
                var k = (Component)Activator.CreateInstance(c.GetType(), true);
                k.gameObject = n;
                n.components.Add(k);
                map[c] = k;
            }
            foreach (var child in g.transform.children) Clone(child.gameObject, map).transform.SetParent(n.transform);
            return n;
        }

        // What the camera sees fills the screen (nearest pixel); with no picture the screen is blank.
        public static void CameraPicture(string file)
        {
            screen = null;
            if (file == "") return;
            var img = ImageResult.FromMemory(File.ReadAllBytes(file), StbImageSharp.ColorComponents.RedGreenBlue);
            int w = Screen.width, h = Screen.height;
            screen = new byte[w * h * 3];
            for (var y = 0; y < h; y++)
                for (var x = 0; x < w; x++)
                    Array.Copy(img.Data, ((y * img.Height / h) * img.Width + x * img.Width / w) * 3, screen, (y * w + x) * 3, 3);
        }

        // One touch for the next frame.
        public static void Tap(int count) => Input.touches.Add(new Touch { tapCount = count, phase = TouchPhase.Began });
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory only, so values are lost when the program exits; Unity saves them.
        /// </summary>
        static readonly Dictionary<string, object> values = new();
        public static int GetInt(string key) => values.TryGetValue(key, out var v) ? (int)v : 0;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key) => values.TryGetValue(key, out var v) ? (string)v : "";
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            // Only a .txt file under the program's Resources folder loads, as a TextAsset;
            // anything else gives null here, while Unity loads any asset type.
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }
    }

    public enum ScreenOrientation { Portrait, LandscapeLeft }

    public static class Screen
    {
        /// <summary>
        /// Fixed values here; in Unity these are read-only and give the real screen size.
        /// </summary>
        public static int width = 1280, height = 720;
        public static ScreenOrientation orientation;
        public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
    }

    public enum RuntimePlatform { Android }

    public static class Application
    {
        /// <summary>
        /// Always Android here, whatever the machine; Unity reports the platform it is running on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
    }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public int tapCount;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static readonly List<Touch> touches = new();
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(float d, Vector3 a) => new(a.x * d, a.y * d, a.z * d);
        public static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        /// <summary>
        /// A zero vector gives NaN components here; Unity returns the zero vector.
        /// </summary>
        public Vector3 normalized => (1 / MathF.Sqrt(x * x + y * y + z * z)) * this;
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new() { w = 1 };

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = 2 * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public void SetLookRotation(Vector3 view, Vector3 up) => this = LookRotation(view, up);

        // The rotation whose forward is the given direction and whose up is nearest the given up.
        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, new Vector3(0, 1, 0));

        public static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            var f = forward.normalized;
            var r = Vector3.Cross(up, f).normalized;
            var u = Vector3.Cross(f, r);
            float trace = r.x + u.y + f.z, s;
            if (trace > 0)
            {
                s = MathF.Sqrt(trace + 1) * 2;
                return new Quaternion { w = s / 4, x = (u.z - f.y) / s, y = (f.x - r.z) / s, z = (r.y - u.x) / s };
            }
            if (r.x > u.y && r.x > f.z)
            {
                s = MathF.Sqrt(1 + r.x - u.y - f.z) * 2;
                return new Quaternion { w = (u.z - f.y) / s, x = s / 4, y = (u.x + r.y) / s, z = (f.x + r.z) / s };
            }
            if (u.y > f.z)
            {
                s = MathF.Sqrt(1 + u.y - r.x - f.z) * 2;
                return new Quaternion { w = (f.x - r.z) / s, x = (u.x + r.y) / s, y = s / 4, z = (f.y + u.z) / s };
            }
            s = MathF.Sqrt(1 + f.z - r.x - u.y) * 2;
            return new Quaternion { w = (r.y - u.x) / s, x = (f.x + r.z) / s, y = (f.y + u.z) / s, z = s / 4 };
        }
    }

    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Camera : Component
    {
        /// <summary>
        /// Any shown Camera counts here; Unity's main is the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
        /// <summary>
        /// Same as main here; in Unity, current is the camera now rendering.
        /// </summary>
        public static Camera current => main;
        public Vector3 ViewportToScreenPoint(Vector3 p) => new(p.x * Screen.width, p.y * Screen.height, p.z);
    }

    // A box on the screen, set by the scene; origin bottom-left.
    public class RectTransform : Component
    {
        /// <summary>
        /// A writable field set by the scene; in Unity, rect is read-only and computed from the
        /// anchors and size.
        /// </summary>
        public Rect rect;

        public void GetWorldCorners(Vector3[] corners)
        {
            corners[0] = new Vector3(rect.x, rect.y, 0);
            corners[1] = new Vector3(rect.x, rect.y + rect.height, 0);
            corners[2] = new Vector3(rect.x + rect.width, rect.y + rect.height, 0);
            corners[3] = new Vector3(rect.x + rect.width, rect.y, 0);
        }
    }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Object
    {
        readonly int width, height;
        readonly byte[] data; // RGB, top row first

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            data = new byte[width * height * 3];
        }

        // Reads the rectangle (origin bottom-left, as in Unity) from what the screen shows.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (var y = 0; y < (int)source.height && destY + y < height; y++)
                for (var x = 0; x < (int)source.width && destX + x < width; x++)
                {
                    int sx = (int)source.x + x, sy = Screen.height - 1 - ((int)source.y + y);
                    var to = ((height - 1 - destY - y) * width + destX + x) * 3;
                    if (Engine.screen == null) data[to] = data[to + 1] = data[to + 2] = 255;
                    else Array.Copy(Engine.screen, (sy * Screen.width + sx) * 3, data, to, 3);
                }
        }

        /// <summary>
        /// Does nothing here; Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToJPG()
        {
            using var stream = new MemoryStream();
            // Quality is fixed at 90 here; Unity's EncodeToJPG with no argument uses 75.
            new ImageWriter().WriteJpg(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, 90);
            return stream.ToArray();
        }
    }

    public class Sprite : Object { }

    public class AudioClip : Object
    {
        public int samples, channels, frequency;
        float[] data;
        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new() { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }
    }

    // Plays nothing aloud: keeps the time its clip plays for, and prints a line when it starts.
    public class AudioSource : Component
    {
        AudioClip _clip;
        float _left, _from;
        bool _on;

        public AudioClip clip { get => _clip; set { _clip = value; _on = false; _left = 0; } }
        public bool isPlaying => _on && Time.time - _from < _left;

        public void Play()
        {
            if (clip == null) return;
            if (_on || _left <= 0) _left = clip.length;
            _from = Time.time;
            _on = true;
            Debug.Log($"[audio] {clip.name} {clip.length:F1}s");
        }

        public void Pause()
        {
            if (isPlaying) _left -= Time.time - _from;
            _on = false;
        }

        public void Stop()
        {
            _on = false;
            _left = 0;
        }
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new();
        /// <summary>
        /// A repeated field name overwrites the earlier value here; Unity's WWWForm keeps both.
        /// </summary>
        public void AddField(string fieldName, string value) => fields[fieldName] = value;
    }

    public class AndroidJavaObject
    {
        readonly object target;

        // The C# stand-in of the Java class of that full name.
        public AndroidJavaObject(string className) =>
            target = Activator.CreateInstance(AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(className)).First(t => t != null));

        public void Call(string methodName, params object[] args) => target.GetType().GetMethod(methodName).Invoke(target, args);
        public T Get<T>(string fieldName) => (T)target.GetType().GetField(fieldName).GetValue(target);
        public void Set<T>(string fieldName, T val) => target.GetType().GetField(fieldName).SetValue(target, val);
    }
}

namespace UnityEngine.Android
{
    // The Android side calls a proxy by method name, as Unity's bridge does.
    public class AndroidJavaProxy
    {
        public readonly string javaInterface;
        public AndroidJavaProxy(string javaInterface) => this.javaInterface = javaInterface;
        public virtual object Invoke(string methodName, params object[] args) => GetType().GetMethod(methodName).Invoke(this, args);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene changes at the next frame, through the builder the host registered under its name.
        public static void LoadScene(string sceneName)
        {
            Debug.Log("[scene] " + sceneName);
            Engine.pendingScene = sceneName;
        }

        /// <summary>
        /// Returns nothing here, while Unity returns an AsyncOperation.
        /// </summary>
        public static void LoadSceneAsync(string sceneName) => LoadScene(sceneName);
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Component
    {
        public string url;
        public void Play() => Debug.Log("[video] " + url);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        event UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        event UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}
