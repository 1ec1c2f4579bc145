// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): only the members that the
// game's scripts and the start call, each doing what Unity does with it. Host is the player's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool marked, destroyed;
        public virtual string name { get => objectName; set => objectName = value; }

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        /// <summary>Marks the object and its children; they are gone at the end of the frame.</summary>
        public static void Destroy(Object o)
        {
            // Only a GameObject is destroyed here. Passing a component does nothing, while Unity
            // removes that component from its object.
            if (o is GameObject g && g)
            {
                foreach (var t in g.transform.children) Destroy(t.gameObject);
                g.marked = true;
                g.components.ForEach(c => c.marked = true);
            }
        }

        public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o).keep = true;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = Clone(original, null);
            // The rotation argument is ignored, since transforms here hold no rotation; Unity
            // applies it to the copy.
            copy.transform.position = position;
            Host.Wake(copy);
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = Clone(original, parent);
            Host.Wake(copy);
            return copy;
        }

        static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Shell(original, map);
            copy.name = original.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            foreach (var pair in map.Where(p => p.Key is not GameObject and not Transform))
                CopyFields(pair.Key, pair.Value, map);
            return copy;
        }

        static GameObject Shell(GameObject o, Dictionary<Object, Object> map)
        {
            var g = new GameObject(o.name) { layer = o.layer, activeSelf = o.activeSelf };
            map[o] = g;
            map[o.transform] = g.transform;
            g.transform.localPosition = o.transform.localPosition;
            g.transform.localScale = o.transform.localScale;
            foreach (var c in o.components.Where(c => c is not Transform))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = g;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (var child in o.transform.children)
                Shell(child.gameObject, map).transform.SetParent(g.transform, false);
            return g;
        }

        // Serialized fields: public or [SerializeField]; the others keep their initialisers.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized
                        && Copy(f.GetValue(from), map, out var v))
                        f.SetValue(to, v);
        }

        // References into the cloned hierarchy point at the clone, other Objects are shared,
        // [Serializable] plain classes and lists are deep-copied.
        static bool Copy(object v, Dictionary<Object, Object> map, out object copy)
        {
            copy = v;
            switch (v)
            {
                case null or string or ValueType:
                    return true;
                case Object o:
                    copy = map.TryGetValue(o, out var c) ? c : o;
                    return true;
                case Array a when a.Rank == 1:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        if (Copy(a.GetValue(i), map, out var e)) array.SetValue(e, i);
                    copy = array;
                    return true;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in l)
                        list.Add(Copy(item, map, out var e) ? e : null);
                    copy = list;
                    return true;
                case not (Delegate or Array or IDictionary) when (v.GetType().Attributes & TypeAttributes.Serializable) != 0:
                    copy = RuntimeHelpers.GetUninitializedObject(v.GetType());
                    CopyFields(v, copy, map);
                    return true;
            }
            return false;
        }
    }

    public sealed class GameObject : Object
    {
        public int layer;
        internal bool activeSelf = true, keep;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Host.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Host.Wake(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are searched too, unlike Unity's GetComponentsInChildren&lt;T&gt;(),
        /// which skips inactive objects by default.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    /// <summary>Position and scale through the parents; no rotation.</summary>
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null) { localPosition = value; return; }
                var s = parent.lossyScale;
                var d = value - parent.position;
                localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
            }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public int childCount => children.Count;
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Here it is a plain field, so changing it sends no OnEnable or OnDisable as Unity does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// Returns nothing, whereas Unity returns a Coroutine object.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Host.Run(this, routine);
        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Host.Send(this, methodName));
        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));

        IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Host.Send(this, methodName);
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here, while Unity also calls Awake and OnEnable on a newly
        /// created ScriptableObject.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class CustomYieldInstruction
    {
        internal Func<bool> ready;
    }

    public class WaitForSeconds : CustomYieldInstruction
    {
        public WaitForSeconds(float seconds)
        {
            var end = Host.now + seconds;
            ready = () => Host.now >= end - 1e-6;
        }
    }

    /// <summary>Time is simulated and never scaled, so real time is the same as game time.</summary>
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float seconds) : base(seconds) { }
    }

    public class WaitUntil : CustomYieldInstruction
    {
        public WaitUntil(Func<bool> predicate) => ready = predicate;
    }

    /// <summary>The player's part: scenes, frames, pointer and log. Only the start and tests call it.</summary>
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static List<(MonoBehaviour owner, IEnumerator routine, Func<bool> ready)> routines = new List<(MonoBehaviour, IEnumerator, Func<bool>)>();
        static bool building;
        internal static string sceneToLoad;
        internal static double now;
        internal static int frame;
        public static readonly List<string> log = new List<string>();

        public static IEnumerable<GameObject> Objects => objects.Where(g => !g.destroyed);

        public static void Register(string scene, Action build) => scenes[scene] = build;

        /// <summary>A clean engine: everything is destroyed and PlayerPrefs are read from the given file.</summary>
        public static void Reset(string prefsFile)
        {
            sceneToLoad = null;
            foreach (var g in objects) Object.Destroy(g);
            EndOfFrame();
            Pointer(Vector3.zero, false);
            Input.held = false;
            routines.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            now = frame = 0;
            Application.targetFrameRate = -1;
            PlayerPrefs.Use(prefsFile);
            log.Clear();
        }

        /// <summary>Builds a scene as Unity loads it: all objects first, then Awake on the active ones.</summary>
        public static void Load(string scene)
        {
            building = true;
            try { scenes[scene](); }
            finally { building = false; }
            foreach (var g in objects.Where(g => g.transform.parent == null).ToList()) Wake(g);
        }

        /// <summary>Keeps a built object out of the scene, as a prefab asset is.</summary>
        public static GameObject Prefab(GameObject prefab)
        {
            foreach (var t in prefab.GetComponentsInChildren<Transform>()) objects.Remove(t.gameObject);
            return prefab;
        }

        public static void Pointer(Vector3 position, bool pressed)
        {
            Input.mousePosition = position;
            Input.pressed = pressed;
        }

        /// <summary>One frame: Start, Update, the UI's input, coroutines, tweens, then destruction and loading.</summary>
        public static void Frame(Action ui = null)
        {
            frame++;
            now += Time.deltaTime;
            Input.Advance();
            // Only Start and Update are sent. FixedUpdate, LateUpdate and OnEnable, which Unity
            // also calls, never run in this stub.
            var live = objects.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var m in live.Where(m => !m.started && m.awoken && Live(m)))
            {
                m.started = true;
                Send(m, "Start");
            }
            foreach (var m in live.Where(m => m.started && Live(m))) Send(m, "Update");
            Catch(ui);
            foreach (var r in routines.ToList())
                if (r.owner.marked || r.ready())
                {
                    routines.Remove(r);
                    if (!r.owner.marked) Run(r.owner, r.routine);
                }
            DG.Tweening.DOTween.Step(Time.deltaTime);
            EndOfFrame();
        }

        static bool Live(Behaviour b) => b.enabled && !b.marked && b.gameObject.activeInHierarchy;

        static void EndOfFrame()
        {
            foreach (var g in objects.Where(g => g.marked).ToList())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
            if (sceneToLoad == null) return;
            var scene = sceneToLoad;
            sceneToLoad = null;
            foreach (var g in objects.Where(g => !Root(g).keep)) Object.Destroy(g);
            EndOfFrame();
            Load(scene);
        }

        static GameObject Root(GameObject g) => g.transform.parent == null ? g : Root(g.transform.parent.gameObject);

        /// <summary>Awake for the components of an active object and its children that have not had it.</summary>
        internal static void Wake(GameObject g)
        {
            if (building || !g.activeInHierarchy || g.marked) return;
            foreach (var m in g.components.OfType<MonoBehaviour>().Where(m => !m.awoken).ToList())
            {
                m.awoken = true;
                Send(m, "Awake");
            }
            foreach (var t in g.transform.children.ToList()) Wake(t.gameObject);
        }

        internal static void Run(MonoBehaviour owner, IEnumerator routine)
        {
            bool more = false;
            Catch(() => more = routine.MoveNext());
            if (!more) return;
            var ready = routine.Current is CustomYieldInstruction y ? y.ready : null;
            int yieldFrame = frame;
            routines.Add((owner, routine, ready ?? (() => frame > yieldFrame)));
        }

        /// <summary>Calls a message by name, private too; an exception is logged, as Unity does.</summary>
        internal static object Send(object target, string method)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (m == null) continue;
                object result = null;
                Catch(() => result = m.Invoke(target, null));
                return result;
            }
            return null;
        }

        static void Catch(Action action)
        {
            try { action?.Invoke(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException { InnerException: { } inner }) e = inner;
                Debug.Log("Exception: " + e.GetType().Name + ": " + e.Message + e.StackTrace?.Split('\n').FirstOrDefault());
            }
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to Host.log, which the start prints with "&gt; ", rather than to Unity's
        /// console.
        /// </summary>
        public static void Log(object message) => Host.log.Add(message?.ToString());
    }

    public static class Time
    {
        /// <summary>
        /// This is a fixed step of 1/targetFrameRate, or 1/30 s when unset, so each default frame
        /// advances about 0.0333 s; Unity measures the real time between frames.
        /// </summary>
        public static float deltaTime => 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
        public static float time => (float)Host.now;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// Always false here; in Unity it is true when running in the editor.
        /// </summary>
        public static bool isEditor => false;
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => min < max ? random.Next(min, max) : min;
    }

    public static class Input
    {
        internal static bool pressed, held, down, up;
        public static Vector3 mousePosition;
        /// <summary>
        /// Only button 0 is simulated; every other button always reports false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        internal static void Advance()
        {
            down = pressed && !held;
            up = !pressed && held;
            held = pressed;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Always present here, unlike Unity, where Camera.main is null when no camera is tagged
        /// MainCamera.
        /// </summary>
        public static Camera main { get; } = new Camera();
        /// <summary>
        /// Returns the position unchanged, so the coordinates the start passes are world
        /// coordinates; Unity projects screen pixels through the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    /// <summary>Written to a file at each change, so a later run continues where this one stopped.</summary>
    public static class PlayerPrefs
    {
        static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "block-puzzle", "playerprefs.json");
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file))
            : new Dictionary<string, string>();

        internal static void Use(string prefsFile)
        {
            file = prefsFile;
            values = null;
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllText(file, JsonConvert.SerializeObject(Values));
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also writes public properties, while Unity's JsonUtility writes only
        /// serializable fields.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    [AttributeUsage(AttributeTargets.All)]
    public class SerializeField : Attribute { }

    public class CreateAssetMenu : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) => menuItem = itemName;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) => Host.sceneToLoad = sceneName;
    }
}
