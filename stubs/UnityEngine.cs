// Stand-in for the Unity engine (UnityEngine): the scene of GameObjects with their components, and the frame
// that Unity runs (Engine.Frame). Only the members that the game's code calls are here; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Q = System.Numerics.Quaternion;
using N = System.Numerics.Vector3;

namespace UnityEngine
{
    /// <summary>
    /// There is no == overload here, so a destroyed object is not equal to null, unlike Unity,
    /// where it is.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static Object Instantiate(Object original)
        {
            // Only a GameObject is accepted here, and any other Object fails the cast, unlike
            // Unity, which clones any Object.
            return Resources.Build(((GameObject)original).prefab, true);
        }

        public static void Destroy(Object obj)
        {
            Engine.destroys.Add(obj);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static T FindObjectOfType<T>()
        {
            return Engine.Active().SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal string prefab;
        internal bool inScene;
        public int layer;
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public GameObject(string name = "New Game Object") : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            transform = (Transform)Add(typeof(Transform));
            if (inScene)
            {
                Engine.roots.Add(this);
            }
        }

        internal Component Add(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        /// <summary>
        /// No Awake is called here, unlike Unity, which calls Awake before OnEnable as the
        /// component is added.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            T c = (T)Add(typeof(T));
            if (inScene && activeInHierarchy)
            {
                Engine.Call(c, "OnEnable");
            }
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>()
        {
            return (activeInHierarchy ? Engine.Tree(this) : new GameObject[0]).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            // Calls OnEnable or OnDisable across the active subtree even under an inactive parent,
            // unlike Unity, which calls them only where activeInHierarchy changes.
            if (activeSelf != value)
            {
                activeSelf = true;
                Component[] all = Engine.Tree(this).SelectMany(g => g.components).ToArray();
                activeSelf = value;
                foreach (Component c in all)
                {
                    Engine.Call(c, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        // Calls the named method of each component, whatever its access (Unity's SendMessage).
        public void SendMessage(string methodName, object value = null)
        {
            // A name that no component has is ignored here, while Unity by default logs an error
            // when no receiver is found.
            foreach (Component c in components.ToArray())
            {
                Engine.Call(c, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            return StartCoroutine((IEnumerator)Engine.Call(this, methodName, value));
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float time;

        internal void Step()
        {
            if (!routine.MoveNext())
            {
                Engine.coroutines.Remove(this);
                return;
            }
            // Any other yield, WaitForEndOfFrame or a nested coroutine included, resumes on the
            // next frame here. Unity resumes WaitForEndOfFrame within the same frame and waits for
            // a nested coroutine to finish.
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            frame = Time.frameCount + 1;
            time = wait == null ? 0 : Time.time + wait.seconds;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame
    {
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        internal Q localRotation = Q.Identity;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }

        // Keeps the world position, rotation and scale, as Unity does.
        public void SetParent(Transform p)
        {
            Vector3 pos = position, scale = lossyScale;
            Q rot = rotation;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            Engine.roots.Remove(gameObject);
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else if (gameObject.inScene)
            {
                Engine.roots.Add(gameObject);
            }
            position = pos;
            rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }

        internal Q rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Q.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles { get { return ToEuler(rotation); } set { rotation = FromEuler(value); } }
        public Vector3 localEulerAngles { get { return ToEuler(localRotation); } set { localRotation = FromEuler(value); } }
        public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }
        public Vector3 right { get { return Rotate(rotation, new Vector3(1, 0, 0)); } }
        public Vector3 up { get { return Rotate(rotation, new Vector3(0, 1, 0)); } }
        public Vector3 forward { get { return Rotate(rotation, new Vector3(0, 0, 1)); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            p = Rotate(localRotation, Vector3.Scale(localScale, p)) + localPosition;
            return parentTransform == null ? p : parentTransform.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentTransform != null)
            {
                p = parentTransform.InverseTransformPoint(p);
            }
            p = Rotate(Q.Inverse(localRotation), p - localPosition);
            return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
        }

        public Transform Find(string n)
        {
            // Matches only a direct child's name, unlike Unity, which also follows paths such as
            // a/b.
            return children.FirstOrDefault(c => c.name == n);
        }

        public Transform FindChild(string n)
        {
            return Find(n);
        }

        static float Div(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        static Vector3 Rotate(Q q, Vector3 v)
        {
            N n = N.Transform(new N(v.x, v.y, v.z), q);
            return new Vector3(n.X, n.Y, n.Z);
        }

        // Unity's order: Z, then X, then Y.
        static Q FromEuler(Vector3 e)
        {
            return Q.CreateFromYawPitchRoll(e.y * Mathf.Deg2Rad, e.x * Mathf.Deg2Rad, e.z * Mathf.Deg2Rad);
        }

        static Vector3 ToEuler(Q q)
        {
            Vector3 r = Rotate(q, new Vector3(1, 0, 0)), u = Rotate(q, new Vector3(0, 1, 0)), f = Rotate(q, new Vector3(0, 0, 1));
            Vector3 e = Mathf.Abs(f.y) > 0.9999f
                ? new Vector3(f.y < 0 ? 90 : -90, Mathf.Atan2(f.y < 0 ? u.x : -u.x, r.x) * Mathf.Rad2Deg, 0)
                : new Vector3(Mathf.Asin(-f.y), Mathf.Atan2(f.x, f.z), Mathf.Atan2(r.y, u.y)) * Mathf.Rad2Deg;
            return new Vector3((e.x + 360) % 360, (e.y + 360) % 360, (e.z + 360) % 360);
        }
    }

    // What the host (Unity's player) does: one call a frame.
    public static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Object> destroys = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Runs only Start, Update and coroutines; Unity also runs FixedUpdate and LateUpdate,
        /// which this stub never calls.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = Time.smoothDeltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (AsyncOperation load in SceneManagement.SceneManager.loads.ToArray())
            {
                load.Step();
            }
            List<MonoBehaviour> live = Active().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour m in live.Where(m => !m.started && !m.destroyed))
            {
                m.started = true;
                Call(m, "Start");
            }
            foreach (MonoBehaviour m in live.Where(m => m.started && !m.destroyed && m.gameObject.activeInHierarchy))
            {
                Call(m, "Update");
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner.destroyed)
                {
                    coroutines.Remove(c);
                }
                else if (c.owner.gameObject.activeInHierarchy && Time.frameCount >= c.frame && Time.time + 1e-4f >= c.time)
                {
                    c.Step();
                }
            }
            while (destroys.Count > 0)
            {
                Object o = destroys[0];
                destroys.RemoveAt(0);
                DestroyNow(o);
            }
            Input.Next();
        }

        internal static IEnumerable<GameObject> Active()
        {
            return roots.ToArray().SelectMany(Tree);
        }

        internal static IEnumerable<GameObject> Tree(GameObject g)
        {
            if (!g.activeSelf)
            {
                yield break;
            }
            yield return g;
            foreach (Transform t in g.transform.children.ToArray())
            {
                foreach (GameObject c in Tree(t.gameObject))
                {
                    yield return c;
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null || o.destroyed)
            {
                return;
            }
            GameObject g = o as GameObject;
            if (g != null)
            {
                foreach (Transform t in g.transform.children.ToArray())
                {
                    DestroyNow(t.gameObject);
                }
                foreach (Component c in g.components.ToArray())
                {
                    DestroyNow(c);
                }
                if (g.transform.parent != null)
                {
                    g.transform.parent.children.Remove(g.transform);
                }
                roots.Remove(g);
            }
            else
            {
                Component c = (Component)o;
                // Only OnDestroy is sent here; Unity first sends OnDisable to an enabled component
                // on an active object.
                Call(c, "OnDestroy");
                c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        // Finds a message by name on the most derived class, whatever its access, as Unity does.
        internal static object Call(object target, string name, object arg = null)
        {
            MethodInfo m;
            if (!methods.TryGetValue((target.GetType(), name), out m))
            {
                for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
                }
                methods[(target.GetType(), name)] = m;
            }
            return m == null ? null : m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
        }
    }

    public static class Time
    {
        public static float deltaTime;
        /// <summary>
        /// Set equal to deltaTime each frame here, unlike Unity, which smooths it.
        /// </summary>
        public static float smoothDeltaTime;
        public static float time;
        public static int frameCount;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 here, while Unity reports the real screen size.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
    }

    // The pointer: the host sets where it is and whether button 0 is held (the device's part).
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        static bool wasHeld;

        /// <summary>
        /// The button argument is ignored, so every button reports the one held state.
        /// </summary>
        public static bool GetMouseButton(int button) { return mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return mouseHeld && !wasHeld; }
        public static bool GetMouseButtonUp(int button) { return !mouseHeld && wasHeld; }

        internal static void Next()
        {
            wasHeld = mouseHeld;
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class ExecuteInEditMode : Attribute
    {
    }

    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, and AddComponent does not add the required component as Unity does.
        /// </summary>
        public RequireComponent(Type type)
        {
        }
    }
}
