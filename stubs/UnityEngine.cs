// Stand-in for the Unity engine's core (UnityEngine, UnityEngine.Events, UnityEngine.SceneManagement):
// objects and components, the lifecycle found by reflection, coroutines, time, scenes and resources,
// with a frame loop (Engine) that the host program drives. It is not the engine and renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        static bool Alive(Object o) => o is not null && !o.destroyed;
        // As in the engine, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object o) { if (o is not null) Engine.doomed.Add(o); }
        public static void DontDestroyOnLoad(Object o) => (o as GameObject ?? ((Component)o).gameObject).kept = true;

        /// <summary>
        /// Only a GameObject can be cloned here; the engine also clones a component together with
        /// its object.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Engine.Clone(original as GameObject);

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live().OfType<T>().ToArray();
        /// <summary>
        /// The sort mode is ignored: results always come in the order their objects were created,
        /// while InstanceID in the engine sorts by instance ID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsOfType<T>();
        public static T FindFirstObjectByType<T>() where T : Object => Engine.Live().OfType<T>().FirstOrDefault();
    }

    public enum FindObjectsSortMode { None, InstanceID }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool kept, active = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            if (!value) Engine.Disable(this);
            active = value;
            if (value) Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (!Engine.building && Engine.objects.Contains(this) && activeInHierarchy) Engine.WakeOne(c);
            return c;
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T[] GetComponentsInChildren<T>() =>
            Engine.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal bool awake, started;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: changing it calls neither OnEnable nor OnDisable, as setting enabled
        /// does in the engine.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// The coroutine starts even on an inactive object here, which the engine refuses with an
        /// error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, body = routine };
            Engine.Step(co);
            return co;
        }
    }

    public sealed class Transform : Component
    {
        /// <summary>
        /// Held as a world position only: a child keeps its position when its parent moves, while
        /// in the engine it moves with the parent.
        /// </summary>
        public Vector3 position;
        internal readonly List<Transform> children = new();
        public Transform parent { get; private set; }

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
    }

    public class Camera : Behaviour { }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        internal int frame;
    }

    public class YieldInstruction { internal virtual bool Due => true; }
    /// <summary>
    /// Resumes here like a plain yield, in the next frame's coroutine pass, since this loop runs no
    /// FixedUpdate; the engine resumes it after its fixed-step physics update.
    /// </summary>
    public class WaitForFixedUpdate : YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        readonly float until;
        public WaitForSeconds(float seconds) => until = Time.time + seconds;
        internal override bool Due => Time.time >= until;
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float seconds) => until = Time.unscaledTime + seconds;
        internal override bool Due => Time.unscaledTime >= until;
    }

    public static class Time
    {
        public static float deltaTime, time, fixedTime, unscaledTime, timeScale = 1;
        public static int frameCount;
    }

    public static class Screen
    {
        public static int width, height;
    }

    public static class Debug
    {
        /// <summary>Every line logged, in order, for the host to read.</summary>
        public static readonly List<string> lines = new();
        public static void Log(object message) => Write(message.ToString());
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogError(object message) => Write("Error: " + message);
        static void Write(string line) { lines.Add(line); Console.WriteLine(line); }
    }

    public static class Application
    {
        /// <summary>
        /// Only logs the URL; the engine opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }

    public static class TouchScreenKeyboard
    {
        public static bool hideInput;
    }

    public static class Random
    {
        static readonly System.Random random = new();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        public static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));
        public static int Abs(int value) => Math.Abs(value);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => default;
        public float magnitude => MathF.Sqrt(x * x + y * y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
        /// <summary>
        /// Prints each component in C#'s own float format, e.g. (0, 1, 0), while the engine prints
        /// a fixed number of decimals.
        /// </summary>
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color white => new() { r = 1, g = 1, b = 1, a = 1 };
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SerializeField : Attribute { }
    /// <summary>
    /// RequireComponent adds nothing here; the engine adds the required component when the
    /// attributed one is added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new();
        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var o) ? o as T : null;

        /// <summary>Host: makes a built object a prefab found by its name; it leaves the scene and never wakes.</summary>
        public static void Add(GameObject prefab)
        {
            foreach (var g in Engine.Tree(prefab)) Engine.objects.Remove(g);
            assets[prefab.name] = prefab;
        }
    }

    /// <summary>The engine's own side for the host: scenes, frames and the lifecycle.</summary>
    public static class Engine
    {
        public static readonly Dictionary<string, Action<string>> scenes = new();
        public static string scene;
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Object> doomed = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static string pendingScene;
        internal static bool building;

        internal static IEnumerable<GameObject> Tree(GameObject go) =>
            go.transform.children.ToList().SelectMany(t => Tree(t.gameObject)).Prepend(go);

        internal static IEnumerable<Component> Live() =>
            objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Component>());

        static IEnumerable<Behaviour> Running() => Live().OfType<Behaviour>().Where(b => b.enabled && b.awake);

        static void Call(Component c, string method)
        {
            try { c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.GetBaseException()); }
        }

        internal static void WakeOne(Component c)
        {
            if (!c.awake) { c.awake = true; Call(c, "Awake"); }
            if (c is Behaviour { enabled: true } && !c.destroyed && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
        }

        internal static void Wake(GameObject go)
        {
            if (building || !objects.Contains(go)) return;
            foreach (var g in Tree(go).ToList())
                foreach (var c in g.components.ToList())
                    if (g.activeInHierarchy) WakeOne(c);
        }

        internal static void Disable(GameObject go)
        {
            foreach (var g in Tree(go).Where(g => g.activeInHierarchy).ToList())
                foreach (var c in g.components.ToList())
                    if (c is Behaviour { enabled: true, awake: true }) Call(c, "OnDisable");
        }

        static void Kill(GameObject go)
        {
            if (go.activeInHierarchy) Disable(go);
            foreach (var g in Tree(go).ToList())
            {
                foreach (var c in g.components.ToList()) KillOne(c, false);
                g.destroyed = true;
                objects.Remove(g);
            }
            go.transform.SetParent(null);
        }

        static void KillOne(Component c, bool alone)
        {
            if (c.destroyed) return;
            if (alone && c is Behaviour { enabled: true, awake: true } && c.gameObject.activeInHierarchy) Call(c, "OnDisable");
            if (c.awake) Call(c, "OnDestroy");
            c.destroyed = true;
            if (alone) c.gameObject.components.Remove(c);
        }

        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<object, object>();
            var copies = new List<(Component from, Component to)>();
            GameObject Copy(GameObject o, Transform parent)
            {
                var g = new GameObject(o.name) { active = o.active };
                map[o] = g;
                map[o.transform] = g.transform;
                g.transform.position = o.transform.position;
                g.transform.SetParent(parent);
                foreach (var c in o.components.Where(c => c is not Transform))
                {
                    var n = (Component)Activator.CreateInstance(c.GetType());
                    n.gameObject = g;
                    g.components.Add(n);
                    map[c] = n;
                    copies.Add((c, n));
                }
                foreach (var child in o.transform.children.ToList()) Copy(child.gameObject, g.transform);
                return g;
            }
            var root = Copy(original, null);
            root.name += "(Clone)";
            // Fields are copied, and references into the original point at their copies, as in the engine.
            foreach (var (from, to) in copies)
                for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var v = f.GetValue(from);
                        f.SetValue(to, v != null && map.TryGetValue(v, out var m) ? m : v);
                    }
            Wake(root);
            return root;
        }

        internal static void Step(Coroutine co)
        {
            if (co.body.MoveNext())
            {
                co.frame = Time.frameCount;
                coroutines.Add(co);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                var wait = co.body.Current;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) coroutines.Remove(co);
                else if (endOfFrame ? wait is WaitForEndOfFrame
                         : wait is not WaitForEndOfFrame && co.frame < Time.frameCount && (wait as YieldInstruction)?.Due != false)
                {
                    coroutines.Remove(co);
                    Step(co);
                }
            }
        }

        /// <summary>Runs one frame of the given real seconds.</summary>
        public static void Frame(float seconds)
        {
            Time.frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.fixedTime += Time.deltaTime;
            Time.unscaledTime += seconds;
            foreach (var b in Running().Where(b => !b.started).ToList()) { b.started = true; Call(b, "Start"); }
            RunCoroutines(false);
            foreach (var b in Running().Where(b => b.started)) Call(b, "Update");
            foreach (var b in Running().Where(b => b.started)) Call(b, "LateUpdate");
            foreach (var c in Running().OfType<Animations.PositionConstraint>()) c.Apply();
            RunCoroutines(true);
            foreach (var o in doomed.ToList())
                if (o is GameObject g) Kill(g); else KillOne((Component)o, true);
            doomed.Clear();
            if (pendingScene == null) return;
            var name = pendingScene;
            pendingScene = null;
            foreach (var g in objects.Where(g => g.transform.parent is null && !g.kept).ToList()) Kill(g);
            Build(name);
        }

        static void Build(string name)
        {
            scene = name;
            building = true;
            scenes[name](name);
            building = false;
            foreach (var g in objects.ToList())
                foreach (var c in g.components.ToList())
                    if (!c.awake && g.activeInHierarchy) WakeOne(c);
        }

        /// <summary>Destroys every object, kept ones too, and resets time, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var g in objects.Where(g => g.transform.parent is null).ToList()) Kill(g);
            doomed.Clear();
            coroutines.Clear();
            pendingScene = null;
            Time.deltaTime = Time.time = Time.fixedTime = Time.unscaledTime = 0;
            Time.timeScale = 1;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            if (Engine.scenes.ContainsKey(sceneName)) Engine.pendingScene = sceneName;
            else Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action calls;
        public void AddListener(Action call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T>
    {
        Action<T> calls;
        public void AddListener(Action<T> call) => calls += call;
        public void Invoke(T value) => calls?.Invoke(value);
    }
}
