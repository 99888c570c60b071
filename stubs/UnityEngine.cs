// Stand-in for the game engine (UnityEngine, UnityEngine.UI): only what the project calls, with the
// engine's object lifecycle (deferred Awake, OnEnable/OnDisable, Start before the first Update,
// OnDestroy) and a small player loop (PlayerLoop.Step) for game time, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => !a ? !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        public static T FindObjectOfType<T>() where T : Object =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<T>().FirstOrDefault();

        /// <summary>
        /// Destruction is immediate here: the object tests false, OnDestroy runs and it leaves its
        /// parent at once, whereas Unity waits until the current frame's updates end. The argument
        /// is cast to GameObject, so passing a component throws here, while Unity destroys just
        /// that component.
        /// </summary>
        public static void Destroy(Object o)
        {
            GameObject g = (GameObject)o;
            if (!g) return;
            if (g.activeInHierarchy) g.Deactivate();
            g.Destroyed();
            g.transform.parent = null;
        }

        /// <summary>Clones the object's whole hierarchy; fields that referred into it point at the clones.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject root = original as GameObject ?? ((Component)(Object)original).gameObject;
            Clone(root, null, map).name = root.name + "(Clone)";
            foreach (Component c in map.Values.OfType<MonoBehaviour>())
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object v = f.GetValue(c);
                        if (v is Object o && map.TryGetValue(o, out Object n)) f.SetValue(c, n);
                        else if (v is Object[] a)
                        {
                            Array copy = Array.CreateInstance(f.FieldType.GetElementType(), a.Length);
                            for (int i = 0; i < a.Length; i++) copy.SetValue(a[i] != null && map.TryGetValue(a[i], out Object m) ? m : a[i], i);
                            f.SetValue(c, copy);
                        }
                    }
            return (T)map[original];
        }

        static GameObject Clone(GameObject g, Transform parent, Dictionary<Object, Object> map)
        {
            var n = new GameObject(g.name) { active = g.active };
            n.transform.parent = parent;
            n.transform.localPosition = g.transform.localPosition;
            map[g] = n;
            map[g.transform] = n.transform;
            foreach (Component c in g.comps)
            {
                var k = (Component)c.MemberwiseClone();
                k.gameObject = n;
                // Unity runs the clone's Awake, and OnEnable when active, during Instantiate; this
                // stub only clears these flags and calls neither.
                if (k is MonoBehaviour m) m.awoken = m.started = m.enabledNow = false;
                n.comps.Add(k);
                map[c] = k;
            }
            foreach (Transform child in g.transform) Clone(child.gameObject, n.transform, map);
            return n;
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> comps = new List<Component>();
        internal bool active = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            all.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name) => all.LastOrDefault(g => g.name == name && g.activeInHierarchy);

        public T GetComponent<T>() where T : Component => comps.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() where T : Component => comps.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            comps.Add(c);
            if (activeInHierarchy && c is MonoBehaviour m) m.Enable();
            return c;
        }

        public void SetActive(bool value)
        {
            if (value == active) return;
            if (!value && activeInHierarchy) Deactivate();
            active = value;
            if (value && activeInHierarchy) Activate();
        }

        void Activate()
        {
            foreach (MonoBehaviour m in comps.OfType<MonoBehaviour>().ToList()) m.Enable();
            foreach (Transform t in transform.ToList()) if (t.gameObject.active) t.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (MonoBehaviour m in comps.OfType<MonoBehaviour>().ToList()) m.Disable();
            foreach (Transform t in transform.ToList()) if (t.gameObject.active) t.gameObject.Deactivate();
        }

        internal void Destroyed()
        {
            destroyed = true;
            all.Remove(this);
            foreach (MonoBehaviour m in comps.OfType<MonoBehaviour>())
            {
                if (m.awoken) m.Send("OnDestroy");
                m.destroyed = true;
            }
            foreach (Transform t in transform.ToList()) t.gameObject.Destroyed();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable<Transform>
    {
        readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        /// <summary>
        /// Only direct children match, by exact name; Unity's Find also follows a slash-separated
        /// path.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(t => t.gameObject.name == n);
        public IEnumerator<Transform> GetEnumerator() => children.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double wakeAt;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started, enabledNow;

        internal void Send(string message)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (m != null) { m.Invoke(this, null); return; }
            }
        }

        internal void Enable()
        {
            if (enabledNow) return;
            enabledNow = true;
            if (!awoken) { awoken = true; Send("Awake"); }
            if (enabledNow && gameObject.activeInHierarchy) Send("OnEnable");
        }

        internal void Disable()
        {
            if (!enabledNow) return;
            enabledNow = false;
            PlayerLoop.coroutines.RemoveAll(c => c.owner == this);
            Send("OnDisable");
        }

        /// <summary>
        /// This starts on an inactive object too and runs the first step at once; Unity refuses on
        /// an inactive object and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            PlayerLoop.coroutines.Add(c);
            PlayerLoop.Resume(c);
            return c;
        }

        public void StopCoroutine(Coroutine c) => PlayerLoop.coroutines.Remove(c);

        public void Invoke(string method, float delay) =>
            PlayerLoop.invokes.Add((this, method, PlayerLoop.time + delay));

        public void CancelInvoke(string method) => PlayerLoop.invokes.RemoveAll(i => i.owner == this && i.method == method);
    }

    /// <summary>The engine's frame loop; stand-in-only: the host calls Step to let game time pass.</summary>
    public static class PlayerLoop
    {
        internal static double time;
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();

        public static void Step(float seconds)
        {
            time += seconds;
            foreach (MonoBehaviour m in LiveBehaviours())
            {
                if (!m.started) { m.started = true; m.Send("Start"); }
            }
            foreach (MonoBehaviour m in LiveBehaviours()) m.Send("Update");
            foreach (var i in invokes.Where(i => i.at <= time + 1e-6).ToList())
            {
                if (!invokes.Remove(i) || !i.owner) continue;
                i.owner.Send(i.method);
            }
            foreach (Coroutine c in coroutines.Where(c => c.wakeAt <= time + 1e-6).ToList())
                if (coroutines.Contains(c)) Resume(c);
        }

        static List<MonoBehaviour> LiveBehaviours() =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).OfType<MonoBehaviour>().Where(m => m.enabledNow).ToList();

        internal static void Resume(Coroutine c)
        {
            if (!c.routine.MoveNext()) { coroutines.Remove(c); return; }
            // Any yield other than WaitForSeconds waits one frame here, including a yielded
            // coroutine or enumerator, while Unity waits for such a nested routine to finish.
            c.wakeAt = time + (c.routine.Current is WaitForSeconds w ? w.seconds : 0.000001);
        }

        /// <summary>Stand-in only: clears the world (objects, invokes, coroutines, time) between tests.</summary>
        public static void Reset()
        {
            foreach (GameObject g in GameObject.all) g.destroyed = true;
            GameObject.all.Clear();
            coroutines.Clear();
            invokes.Clear();
            time = 0;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip) => Debug.Log("Sound: " + clip.name);
    }

    public struct Resolution
    {
        public int height;
    }

    /// <summary>The device's display; currentResolution is settable here.</summary>
    public static class Screen
    {
        public static Resolution currentResolution = new Resolution { height = 1080 };
    }

    public class LocalUser
    {
        public string id = "LocalPlayer";
        public bool authenticated;
    }

    public static class Social
    {
        public static LocalUser localUser = new LocalUser();
    }

    public class NetworkPlayer
    {
        public string ipAddress => "127.0.0.1";
    }

    public static class Network
    {
        public static NetworkPlayer player = new NetworkPlayer();
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    /// <summary>internetReachability is the device's connection, settable here.</summary>
    public static class Application
    {
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output, which the tests redirect; Unity sends it to its console and
        /// log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Text : Component
    {
        public string text;
    }

    public class Button : Component { }

    public class GridLayoutGroup : Component
    {
        public Vector2 cellSize;
    }
}
