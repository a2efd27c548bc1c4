// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.SceneManagement). It is not the engine: it holds the members the game's scripts call,
// doing the work they rely on, plus the few the host's part needs (Host, the registers, the pointer
// and the PlayerPrefs file). Rotations are about z only and colliders are axis-aligned boxes.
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
        static int next_id;
        internal readonly int id = next_id++;
        internal bool destroyed;
        public string name;

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, Vector3.zero, Quaternion.identity);
        }

        /// <summary>
        /// Only a Prefab from Resources.Load can be copied here: any other object fails the cast
        /// and throws, whereas Unity's Instantiate clones any object, including a scene object or a
        /// component. The copy is built by the registered builder, not cloned.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var go = ((Prefab)original).build();
            go.transform.localPosition = position;
            go.transform.localRotation = rotation;
            Host.Wake(go);
            return go;
        }

        /// <summary>Removes the game object and its children at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Only game objects can be destroyed here: a component fails the cast and throws,
            // whereas Unity's Destroy removes just that component from its object.
            var go = (GameObject)obj;
            if (!go.destroyed && !Host.to_destroy.Contains(go))
            {
                Host.to_destroy.Add(go);
            }
        }
    }

    /// <summary>What Resources.Load gives for a prefab: the host's builder of a fresh copy.</summary>
    internal class Prefab : Object
    {
        internal Func<GameObject> build;
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform = new RectTransform();
        internal readonly List<Component> components = new List<Component>();
        bool active_self = true;

        public GameObject(string name)
        {
            this.name = name;
            transform.gameObject = this;
            components.Add(transform);
            Host.roots.Add(this);
        }

        public bool activeSelf => active_self;
        public bool activeInHierarchy => active_self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Setting true wakes the components that have never been woken.</summary>
        public void SetActive(bool value)
        {
            active_self = value;
            if (value)
            {
                Host.Wake(this);
            }
        }

        /// <summary>The component is woken with its object, not here: the host sets its fields first.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (c is MonoBehaviour m)
            {
                Host.behaviours.Add(m);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>The object itself and all below it, parents first.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            // Inactive children are included here, unlike Unity, whose GetComponentsInChildren
            // without includeInactive skips inactive objects.
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal readonly List<Transform> children = new List<Transform>();
        Transform parent_transform;

        public Transform parent => parent_transform;
        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>A direct child by name, or null.</summary>
        public Transform Find(string name)
        {
            // Only one level is searched, so a name holding a slash matches only a child literally
            // named that way, unlike Unity's Find, which follows a path such as a/b.
            return children.FirstOrDefault(c => c.gameObject.name == name);
        }

        /// <summary>The local values are kept whatever worldPositionStays says.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent_transform == null)
            {
                Host.roots.Remove(gameObject);
            }
            else
            {
                parent_transform.children.Remove(this);
            }
            parent_transform = parent;
            if (parent == null)
            {
                Host.roots.Add(gameObject);
            }
            else
            {
                parent.children.Add(this);
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? p : parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = parent == null ? point : parent.InverseTransformPoint(point);
            p = Quaternion.Euler(0, 0, -localRotation.z_angle) * (p - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }
    }

    public class RectTransform : Transform
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool woken;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        /// <summary>Runs to the first yield now, then resumes once a frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The value a routine yields is never read, so every yield waits exactly one frame,
            // whatever it yields; Unity honours timed waits.
            if (routine.MoveNext())
            {
                Host.routines.Add((this, routine));
            }
            return new Coroutine();
        }
    }

    public class Coroutine
    {
    }

    public class Canvas : Behaviour
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Playing is observable: the object's name goes to Host.sounds.</summary>
        public void Play()
        {
            Host.sounds.Add(gameObject.name);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        /// <summary>Unity's default force mode with mass 1.</summary>
        public void AddForce(Vector2 force)
        {
            velocity = velocity + force * Time.fixedDeltaTime;
        }
    }

    /// <summary>An axis-aligned box of size local units, centred on its object, always a trigger.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 size = new Vector2(100, 100);

        internal bool Overlaps(Collider2D other)
        {
            Vector3 d = transform.position - other.transform.position;
            Vector3 s = Vector3.Scale(transform.lossyScale, size) + Vector3.Scale(other.transform.lossyScale, other.size);
            return Math.Abs(d.x) * 2 < s.x && Math.Abs(d.y) * 2 < s.y;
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

        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 down => new Vector2(0, -1);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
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

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;

        /// <summary>Unsigned angle in degrees, 0 to 180.</summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            float m = from.magnitude * to.magnitude;
            if (m == 0)
            {
                return 0;
            }
            float cos = (from.x * to.x + from.y * to.y + from.z * to.z) / m;
            return (float)(Math.Acos(Math.Clamp(cos, -1, 1)) * 180 / Math.PI);
        }

        /// <summary>Whole units, as the host prints positions.</summary>
        public override string ToString() => string.Format("({0}, {1})", Math.Round(x) + 0, Math.Round(y) + 0);
    }

    /// <summary>A turn about z only: the game is flat.</summary>
    public struct Quaternion
    {
        internal float z_angle;

        public static Quaternion identity => new Quaternion();

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { z_angle = z };
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public Vector3 eulerAngles => new Vector3(0, 0, z_angle);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            double r = q.z_angle * Math.PI / 180;
            return new Vector3((float)(v.x * Math.Cos(r) - v.y * Math.Sin(r)), (float)(v.x * Math.Sin(r) + v.y * Math.Cos(r)), v.z);
        }
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
        public static float deltaTime;
        public static float realtimeSinceStartup;
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        /// <summary>max is left out.</summary>
        public static int Range(int min, int max) => random.Next(min, max);

        /// <summary>max is taken in.</summary>
        public static float Range(float min, float max) => min + (float)(random.Next(0, 1000001) / 1000000.0) * (max - min);
    }

    public static class Input
    {
        /// <summary>Set by the host's pointer.</summary>
        public static Vector3 mousePosition;
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        IPhonePlayer,
        Android
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>
        /// This is always LinuxPlayer, whatever machine runs it, whereas Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }

    /// <summary>The log goes to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("error: " + message);
        }
    }

    /// <summary>
    /// Kept as key=value lines in the file that the PLAYERPREFS_FILE environment variable names,
    /// else playerprefs.txt in the working folder; it is read again whenever that setting changes.
    /// </summary>
    public static class PlayerPrefs
    {
        static string path;
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values()
        {
            var file = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";
            if (file != path)
            {
                path = file;
                values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
            }
            return values;
        }

        public static int GetInt(string key, int defaultValue) => Values().TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;

        public static string GetString(string key, string defaultValue) => Values().TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            // Each set rewrites the whole file at once, whereas Unity keeps changes in memory
            // until PlayerPrefs.Save or a normal quit.
            Values()[key] = value;
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();

        /// <summary>The host's part: a builder of the prefab under that path.</summary>
        public static void Register(string path, Func<GameObject> build)
        {
            prefabs[path] = build;
        }

        public static Object Load(string path)
        {
            // A path that was never registered throws KeyNotFoundException from the dictionary,
            // whereas Unity's Resources.Load gives null.
            return new Prefab { name = path, build = prefabs[path] };
        }

        /// <summary>The art is missing: a blank sprite named after it.</summary>
        public static Object Load(string path, Type type)
        {
            // The type is ignored and a sprite comes back even for a path with nothing behind it,
            // whereas Unity gives null.
            return new Sprite { name = path };
        }
    }

    /// <summary>Reads file:// URLs at once.</summary>
    public class WWW
    {
        public readonly string text;
        public readonly bool isDone = true;

        public WWW(string url)
        {
            text = File.ReadAllText(new Uri(url).LocalPath);
        }
    }

    /// <summary>
    /// The host's part of the engine: the scene's objects, and the frame loop that calls the
    /// scripts' Awake, FixedUpdate, Update, OnTriggerEnter2D, OnTriggerStay2D and OnDestroy.
    /// </summary>
    public static class Host
    {
        public static readonly List<GameObject> roots = new List<GameObject>();
        /// <summary>Names of the AudioSources played; the host clears it.</summary>
        public static readonly List<string> sounds = new List<string>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<GameObject> to_destroy = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> routines = new List<(MonoBehaviour, IEnumerator)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();
        static double fixed_time;

        /// <summary>One frame of 0.02 s.</summary>
        public static void Frame()
        {
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            Time.realtimeSinceStartup += Time.fixedDeltaTime;
            for (fixed_time += Time.deltaTime; fixed_time > Time.fixedDeltaTime / 2; fixed_time -= Time.fixedDeltaTime)
            {
                Send("FixedUpdate");
                Physics();
            }
            // Only FixedUpdate and Update are sent each frame: Start and LateUpdate are never
            // called here, unlike in Unity.
            Send("Update");
            foreach (var r in routines.ToArray())
            {
                // A routine goes on while its owner is inactive, unlike in Unity, which stops an
                // object's coroutines when the object is deactivated.
                if (r.owner.gameObject.destroyed || !r.routine.MoveNext())
                {
                    routines.Remove(r);
                }
            }
            DG.Tweening.DOTween.Tick(Time.deltaTime);
            Flush();
        }

        /// <summary>Destroys now what Destroy left for the end of the frame.</summary>
        static void Flush()
        {
            while (to_destroy.Count > 0)
            {
                var go = to_destroy[0];
                to_destroy.RemoveAt(0);
                DestroyNow(go);
            }
            behaviours.RemoveAll(b => b.gameObject.destroyed);
        }

        /// <summary>Active components of type T in the scene, parents first.</summary>
        public static IEnumerable<T> Active<T>()
        {
            return roots.ToArray().Where(r => r.activeSelf).SelectMany(r => Active<T>(r));
        }

        static IEnumerable<T> Active<T>(GameObject go)
        {
            return go.components.OfType<T>().Concat(go.transform.children.Where(c => c.gameObject.activeSelf).SelectMany(c => Active<T>(c.gameObject)));
        }

        internal static void Wake(GameObject go)
        {
            foreach (var m in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!m.woken && go.activeInHierarchy)
                {
                    m.woken = true;
                    Call(m, "Awake");
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    Wake(child.gameObject);
                }
            }
        }

        internal static void LoadScene(Action build)
        {
            foreach (var go in roots.ToArray())
            {
                DestroyNow(go);
            }
            to_destroy.Clear();
            Flush();
            routines.Clear();
            touching.Clear();
            DG.Tweening.DOTween.KillAll();
            build();
            foreach (var go in roots.ToArray())
            {
                Wake(go);
            }
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            go.transform.SetParent(null, false);
            roots.Remove(go);
            foreach (var t in go.GetComponentsInChildren<Transform>())
            {
                t.gameObject.destroyed = true;
            }
            // OnDestroy goes to every behaviour below, woken or not, whereas Unity calls it only
            // on objects that have been active.
            foreach (var m in go.GetComponentsInChildren<MonoBehaviour>())
            {
                Call(m, "OnDestroy");
            }
        }

        static void Send(string method)
        {
            foreach (var m in behaviours.ToArray())
            {
                if (m.woken && !m.gameObject.destroyed && m.gameObject.activeInHierarchy)
                {
                    Call(m, method);
                }
            }
        }

        static void Call(MonoBehaviour m, string method, params object[] args)
        {
            var key = (m.GetType(), method);
            if (!methods.TryGetValue(key, out var info))
            {
                info = methods[key] = m.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            info?.Invoke(m, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        /// <summary>Bodies move by their velocity, then overlapping colliders are told.</summary>
        static void Physics()
        {
            foreach (var body in Active<Rigidbody2D>())
            {
                // Bodies feel no gravity or drag here, unlike Unity's Rigidbody2D, whose default
                // gravity scale is 1.
                body.transform.position = body.transform.position + (Vector3)(body.velocity * Time.fixedDeltaTime);
            }
            var colliders = Active<Collider2D>().ToArray();
            var now = new HashSet<(int, int)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if (a.Overlaps(b))
                    {
                        // Trigger messages come for any overlapping pair, with no Rigidbody2D
                        // needed on either, unlike in Unity, which needs one. A pair that stops
                        // overlapping simply leaves touching, since no OnTriggerExit2D is ever
                        // sent.
                        var key = (Math.Min(a.id, b.id), Math.Max(a.id, b.id));
                        now.Add(key);
                        var method = touching.Contains(key) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                        Tell(a, b, method);
                        Tell(b, a, method);
                    }
                }
            }
            touching = now;
        }

        static void Tell(Collider2D to, Collider2D other, string method)
        {
            foreach (var m in to.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                Call(m, method, other);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
        /// <summary>The handler that the scene wires to the button.</summary>
        public Action onClick;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>The host's part: what builds the scene of that name.</summary>
        public static void Register(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Destroys the current scene's objects, then builds and wakes the named one.</summary>
        public static void LoadScene(string name)
        {
            // The switch is complete before this returns, whereas Unity finishes a LoadScene in
            // the next frame.
            Host.LoadScene(scenes[name]);
        }
    }
}
