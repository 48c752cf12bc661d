// Stand-in for the Unity engine, not Unity's code: a headless object model and frame loop with the
// members that the game scripts, the player and the tests call. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool Gone(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject clone = Clone(original, parent);
            Host.Wake(clone);
            return clone;
        }

        static GameObject Clone(GameObject original, Transform parent)
        {
            var clone = new GameObject(original.name) { active = original.active };
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localScale = original.transform.localScale;
            clone.transform.Attach(parent);
            foreach (Component c in original.components)
            {
                // A new instance runs the field initialisers; the public fields are then copied.
                var copy = (Component)Activator.CreateInstance(c.GetType());
                // Only public fields are copied, and as they are: a reference into the original's
                // hierarchy still points at the original, and a list is shared. Unity remaps such
                // references to the clone and also copies serialized private fields.
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    f.SetValue(copy, f.GetValue(c) is Array a ? a.Clone() : f.GetValue(c));
                clone.Add(copy);
            }
            foreach (Transform child in original.transform.children) Clone(child.gameObject, clone.transform);
            return clone;
        }

        public static void Destroy(Object o) => Host.doomed.Add(o);

        /// <summary>
        /// This keeps the root of any object. Unity honours the call only for root objects and
        /// warns for children.
        /// </summary>
        public static void DontDestroyOnLoad(Object o)
        {
            Transform t = o is Component c ? c.transform : ((GameObject)o).transform;
            while (t.parent != null) t = t.parent;
            t.gameObject.kept = true;
        }
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        internal List<Component> components = new List<Component>();
        internal bool active = true, kept;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { go = this };
            Host.objects.Add(this);
        }

        public bool activeSelf => active;
        internal bool Live => !destroyed && active && (transform.parent == null || transform.parent.gameObject.Live);

        public void SetActive(bool value)
        {
            active = value;
            Host.Wake(this);
        }

        /// <summary>
        /// The transform is not in the component list, so GetComponent&lt;Transform&gt;() gives
        /// null here, where Unity returns the transform.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            Add(c);
            Host.Wake(this);
            return c;
        }

        internal void Add(Component c)
        {
            c.go = this;
            components.Add(c);
            Host.components.Add(c);
        }

        /// <summary>
        /// Names are matched whole, so a path with '/' finds nothing, unlike Unity.
        /// </summary>
        public static GameObject Find(string name) => Host.objects.FirstOrDefault(o => o.name == name && o.Live);
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awake, started;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
        internal bool Live => !destroyed && go.Live;
    }

    public class MonoBehaviour : Component
    {
        public void StartCoroutine(IEnumerator routine) => Host.Resume(this, routine);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Nothing rotates in the game, so a world position is the parents' positions and scales applied.</summary>
    public class Transform : Component
    {
        Transform up;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>Setting it keeps the world position and the world scale, as Unity does.</summary>
        public Transform parent
        {
            get => up;
            set
            {
                Vector3 p = position, s = lossyScale;
                Attach(value);
                localPosition = value == null ? p : Vector3.Unscale(p - value.position, value.lossyScale);
                localScale = value == null ? s : Vector3.Unscale(s, value.lossyScale);
            }
        }

        internal void Attach(Transform p)
        {
            up?.children.Remove(this);
            up = p;
            p?.children.Add(this);
        }

        Vector3 lossyScale => up == null ? localScale : Vector3.Scale(up.lossyScale, localScale);
        public Vector3 position => up == null ? localPosition : up.position + Vector3.Scale(up.lossyScale, localPosition);

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Translate(Vector3 v) => localPosition += up == null ? v : Vector3.Unscale(v, up.lossyScale);

        /// <summary>
        /// This matches direct children by whole name only, while Unity also follows a path with
        /// '/'.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.go.name == name);
        public bool IsChildOf(Transform p) => ReferenceEquals(this, p) || up != null && up.IsChildOf(p);
    }

    public static class Resources
    {
        /// <summary>
        /// Any type but TextAsset gives null here, even when the file exists, where Unity loads the
        /// asset of that type.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string file = Files(path, "*").FirstOrDefault();
            if (file == null || typeof(T) != typeof(TextAsset)) return null;
            return (T)(Object)new TextAsset { name = path, text = File.ReadAllText(file) };
        }

        /// <summary>
        /// This gives at most one empty object, for the file path.png, where Unity returns every
        /// asset at the path, such as each sprite sliced from a texture.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object, new() =>
            Files(path, "png").Select(f => new T { name = Path.GetFileNameWithoutExtension(f) }).ToArray();

        static string[] Files(string path, string extension)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + "." + extension) : new string[0];
        }
    }

    /// <summary>
    /// The host's side of the stand-in, which Unity itself would do: the scenes' builders, the frame
    /// loop at 60 frames a second, the input of each frame and the screen as a player reads it.
    /// </summary>
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Object> doomed = new List<Object>();
        internal static string pending;
        static List<(MonoBehaviour owner, IEnumerator routine, int at)> routines = new List<(MonoBehaviour, IEnumerator, int)>();
        static Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool building;
        static Button click;
        public static string scene;
        public static int frame;

        public static void Register(string scene, Action builder) => builders[scene] = builder;

        /// <summary>Builds a scene at once, in place of every object there is, kept ones too.</summary>
        public static void Start(string scene)
        {
            objects.ForEach(o => o.kept = false);
            routines.Clear();
            doomed.Clear();
            click = null;
            Input.Clear();
            pending = scene;
            Load();
        }

        public static void Frame()
        {
            frame++;
            if (click != null && click.Live) Run(() => click.onClick.Invoke());
            click = null;
            for (int i = 0; i < components.Count; i++)
                if (components[i] is MonoBehaviour b && !b.started && b.Live)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            int count = components.Count;
            for (int i = 0; i < count; i++)
                if (components[i] is MonoBehaviour b && b.started && b.Live) Send(b, "Update");
            foreach (var r in routines.Where(r => r.at <= frame).ToList())
            {
                routines.Remove(r);
                Resume(r.owner, r.routine);
            }
            foreach (Object o in doomed.ToList()) Kill(o);
            doomed.Clear();
            Compact();
            if (pending != null) Load();
            Input.Clear();
        }

        public static void Mouse(bool down, bool up, float x, float y)
        {
            Input.down = down;
            Input.up = up;
            Input.position = new Vector3(x, y, 0);
        }

        public static void Key(KeyCode key) => Input.keys.Add(key);

        /// <summary>The button's onClick runs first in the next frame, before the scripts see the release.</summary>
        public static void Click(Button button) => click = button;

        /// <summary>What a player reads: each active Text as "name: text", its colour where not black, and each active Button as [name].</summary>
        public static string ScreenText()
        {
            var lines = new List<string>();
            foreach (Component c in components.Where(c => c.Live))
            {
                if (c is Text t)
                    lines.Add(t.gameObject.name + ": " + t.text + (t.color.r + t.color.g + t.color.b == 0 ? "" : $" ({t.color.r},{t.color.g},{t.color.b})"));
                if (c is Button) lines.Add("[" + c.gameObject.name + "]");
            }
            return string.Join("\n", lines);
        }

        /// <summary>
        /// Only WaitForSeconds sets a delay, rounded to frames at 60 a second and at least one. A
        /// routine is dropped only when its owner is destroyed, where Unity also stops it when its
        /// object is deactivated.
        /// </summary>
        internal static void Resume(MonoBehaviour owner, IEnumerator routine) => Run(() =>
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, frame + Math.Max(1, (int)Math.Round(((routine.Current as WaitForSeconds)?.seconds ?? 0) * 60))));
        });

        /// <summary>Awake for each component that is active in the hierarchy for the first time; a scene's wait until it is built.</summary>
        internal static void Wake(GameObject o)
        {
            if (building || !o.Live) return;
            foreach (Component c in o.components.ToList())
                if (!c.awake)
                {
                    c.awake = true;
                    Send(c, "Awake");
                }
            foreach (Transform t in o.transform.children.ToList()) Wake(t.gameObject);
        }

        static void Send(Component c, string message)
        {
            if (!methods.TryGetValue((c.GetType(), message), out MethodInfo m))
                methods[(c.GetType(), message)] = m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            // Start's return value is dropped, so a Start written as an IEnumerator never runs its
            // body, where Unity runs it as a coroutine. No message other than Awake, Start and
            // Update is ever sent.
            if (m != null) Run(() => m.Invoke(c, null));
        }

        /// <summary>As in Unity, an exception in a script is logged and the frame goes on.</summary>
        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogError(e is TargetInvocationException ? e.InnerException : e); }
        }

        static void Kill(Object o)
        {
            if (o is GameObject g)
            {
                g.transform.Attach(null);
                Mark(g);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        static void Mark(GameObject g)
        {
            g.destroyed = g.transform.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            g.transform.children.ForEach(t => Mark(t.gameObject));
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            routines.RemoveAll(r => r.owner.destroyed);
        }

        static void Load()
        {
            string name = pending;
            pending = null;
            objects.Where(o => o.transform.parent == null && !o.kept).ToList().ForEach(Kill);
            Compact();
            building = true;
            try { builders[name](); }
            finally { building = false; }
            scene = name;
            objects.ToList().ForEach(Wake);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is built by its registered builder at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Host.pending = sceneName;
    }
}
