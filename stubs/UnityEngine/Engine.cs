// Stand-in for the Unity engine (not Unity itself): the frame, messages, coroutines, triggers, prefab cloning,
// and the calls through which the host (the start) drives it: Frame, Run, Click, Press, Set, Show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UnityEngine
{
    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitUntil
    {
        internal Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public class WaitForEndOfFrame { }

    public class WaitForFixedUpdate { }

    public static class Engine
    {
        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float until;
            public bool done;
        }

        internal static readonly List<Transform> roots = new List<Transform>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly List<Object> doomed = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static List<Collider> colliders;
        private static int frame;
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static List<Collider> Colliders { get { return colliders ?? (colliders = Live<Collider>()); } }

        // Drops the whole scene and its assets, as a new run of the game starts with none.
        public static void Reset()
        {
            foreach (Transform root in roots.ToList()) Kill(root.gameObject);
            routines.Clear();
            doomed.Clear();
            touching.Clear();
            colliders = null;
            Resources.assets.Clear();
            Time.time = 0;
            Time.timeScale = 1;
            Application.quitting = false;
        }

        public static void Asset(GameObject prefab) { roots.Remove(prefab.transform); }

        // Sets a serialized field by name, private ones and base classes' included, as scene loading does.
        public static void Serialize(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Members);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return;
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no field " + field);
        }

        internal static List<T> Live<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (Transform root in roots.ToList()) Collect(root, found);
            return found;
        }

        private static void Collect<T>(Transform t, List<T> found) where T : Component
        {
            if (!t.gameObject.activeSelf) return;
            foreach (Component c in t.gameObject.components)
                if (c is T live && (!(c is Behaviour b) || b.enabled)) found.Add(live);
            foreach (Transform child in t.children.ToList()) Collect(child, found);
        }

        internal static Component Attach(GameObject go, Type type, bool awake)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = go;
            go.components.Add(c);
            if (awake) Send(c, "Awake");
            return c;
        }

        private static void Send(Component c, string message, object argument = null)
        {
            if (!messages.TryGetValue((c.GetType(), message), out MethodInfo method))
            {
                for (Type t = c.GetType(); method == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                    method = t.GetMethod(message, Members);
                messages[(c.GetType(), message)] = method;
            }
            if (method != null) Safely(() => method.Invoke(c, argument == null ? null : new[] { argument }));
        }

        // As Unity does, a script's exception is logged and the frame goes on.
        private static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine("exception: " + (e is TargetInvocationException ? e.InnerException : e));
            }
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            Advance(r);
            if (!r.done) routines.Add(r);
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (Routine r in routines) if (r.owner == owner) r.done = true;
        }

        private static void Advance(Routine r)
        {
            bool more = false;
            Safely(() => more = r.body.MoveNext());
            r.done = !more;
            r.frame = frame;
            if (more && r.body.Current is WaitForSeconds wait) r.until = Time.time + wait.seconds;
        }

        private static void Resume(Func<object, Routine, bool> ready)
        {
            foreach (Routine r in routines.ToList())
            {
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) r.done = true;
                if (!r.done && ready(r.body.Current, r)) Advance(r);
            }
            routines.RemoveAll(r => r.done);
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !doomed.Contains(obj)) doomed.Add(obj);
        }

        private static void Kill(Object obj)
        {
            if (obj is GameObject go)
            {
                go.transform.Attach(null);
                roots.Remove(go.transform);
                Mark(go);
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        private static void Mark(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) Mark(child.gameObject);
        }

        /// <summary>
        /// Unlike Unity, each call is exactly one frame of a fixed 0.02 s scaled by Time.timeScale,
        /// with one FixedUpdate and one physics step per Update and no LateUpdate.
        /// </summary>
        public static void Frame()
        {
            frame++;
            Time.deltaTime = 0.02f * Time.timeScale;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> live = Live<MonoBehaviour>();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in live) Send(b, "FixedUpdate");
            Step(Time.deltaTime);
            Resume((wait, r) => wait is WaitForFixedUpdate);
            foreach (MonoBehaviour b in live) Send(b, "Update");
            Resume((wait, r) => r.frame < frame && (wait == null || wait is WaitForSeconds && Time.time >= r.until || wait is WaitUntil until && until.predicate()));
            Resume((wait, r) => wait is WaitForEndOfFrame);
            foreach (Object obj in doomed.ToList()) Kill(obj);
            doomed.Clear();
        }

        // Moves the bodies, then tells the scripts which trigger pairs began or stopped overlapping.
        private static void Step(float dt)
        {
            foreach (Rigidbody body in Live<Rigidbody>()) body.Step(dt);
            colliders = Live<Collider>();
            Rigidbody[] bodies = colliders.Select(c => c.Body).ToArray();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = 0; j < colliders.Count && !(bodies[i] is null); j++)
                    if ((bodies[j] is null || j > i) && bodies[i] != bodies[j] && (colliders[i].isTrigger || colliders[j].isTrigger) && colliders[i].Overlaps(colliders[j]))
                        now.Add((colliders[i], colliders[j]));
            HashSet<Collider> present = new HashSet<Collider>(colliders);
            foreach ((Collider a, Collider b) in now.Where(pair => !touching.Contains(pair)))
                Tell(a, b, "OnTriggerEnter");
            foreach ((Collider a, Collider b) in touching.Where(pair => !now.Contains(pair) && present.Contains(pair.Item1) && present.Contains(pair.Item2)))
                Tell(a, b, "OnTriggerExit");
            touching = now;
        }

        private static void Tell(Collider a, Collider b, string message)
        {
            foreach (MonoBehaviour script in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(script, message, b);
            foreach (MonoBehaviour script in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(script, message, a);
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = Copy(original, map);
            root.name = original.name + " (Clone)";
            root.transform.Attach(parent);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            foreach (MonoBehaviour made in map.Values.OfType<MonoBehaviour>().ToList())
                if (made.gameObject.activeInHierarchy) Send(made, "Awake");
            return root;
        }

        private static GameObject Copy(GameObject from, Dictionary<Object, Object> map)
        {
            GameObject to = new GameObject(from.name) { tag = from.tag, layer = from.layer };
            to.SetActive(from.activeSelf);
            to.transform.localPosition = from.transform.localPosition;
            to.transform.localRotation = from.transform.localRotation;
            to.transform.localScale = from.transform.localScale;
            map[from] = to;
            map[from.transform] = to.transform;
            foreach (Component c in from.components)
                if (!(c is Transform)) map[c] = Attach(to, c.GetType(), false);
            foreach (Transform child in from.transform.children) Copy(child.gameObject, map).transform.Attach(to.transform);
            return to;
        }

        // Unity's serialization: the engine's own state, and the scripts' public or [SerializeField] fields
        // of serializable types, with references into the cloned hierarchy pointed at the clones.
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Unlike Unity, a field whose type is a plain [Serializable] class is skipped rather
            // than deep-copied, and arrays or lists are copied whatever their element type.
            for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Members))
                {
                    Type type = f.FieldType;
                    bool serializable = type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsArray
                        || typeof(UnityEventBase).IsAssignableFrom(type) || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
                    bool engine = t.Assembly == typeof(Engine).Assembly;
                    if (serializable && !f.IsDefined(typeof(NonSerializedAttribute)) && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object obj:
                    return map.TryGetValue(obj, out Object clone) ? clone : obj;
                case Array array:
                    Array copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                    return copy;
                case IList list:
                    IList items = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) items.Add(Remap(item, map));
                    return items;
                case UnityEventBase unityEvent:
                    return unityEvent.Copy(target => Remap(target, map));
                default:
                    return value;
            }
        }

        public static void Run(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds * 50); i > 0 && !Application.quitting; i--) Frame();
        }

        public static string Click(string path)
        {
            GameObject go = GameObject.Find(path);
            Button button = go == null ? null : go.GetComponent<Button>();
            bool blocked = button == null || !button.interactable;
            // Unlike Unity's event system, a click ignores alpha, blocksRaycasts and position on
            // screen: only the button's own interactable flag and each ancestor CanvasGroup's
            // interactable flag can block it, and one frame runs either way.
            for (Transform t = go == null ? null : go.transform; !(t is null) && !blocked; t = t.parent)
                blocked = t.GetComponent<CanvasGroup>() is CanvasGroup group && !group.interactable;
            if (!blocked) Safely(button.onClick.Invoke);
            Frame();
            return blocked ? path + " is not clickable" : null;
        }

        public static void Press(Key key)
        {
            // Only one key counts as pressed at a time, and only during the single frame run here.
            Keyboard.pressed = key;
            Frame();
            Keyboard.pressed = Key.None;
        }

        public static string Set(string path, string value)
        {
            GameObject go = GameObject.Find(path);
            // Unlike Unity, where assigning these notifies listeners, the stub's fields notify
            // nothing, so the listeners are invoked here explicitly; the slider value is not
            // clamped.
            if (go != null && go.GetComponent<Slider>() is Slider slider)
            {
                slider.value = float.Parse(value, CultureInfo.InvariantCulture);
                Safely(() => slider.onValueChanged.Invoke(slider.value));
                return null;
            }
            if (go != null && go.GetComponent<Toggle>() is Toggle toggle)
            {
                toggle.isOn = bool.Parse(value);
                Safely(() => toggle.onValueChanged.Invoke(toggle.isOn));
                return null;
            }
            return "nothing to set at " + path;
        }

        // The screen as text: each active object, its position, and what its components show.
        public static string Show(string path = null)
        {
            StringBuilder text = new StringBuilder();
            GameObject go = path == null ? null : GameObject.Find(path);
            if (path != null && go == null) return "nothing at " + path;
            foreach (Transform t in go == null ? roots.ToList() : new List<Transform> { go.transform }) Describe(t, 0, text);
            return text.ToString();
        }

        private static void Describe(Transform t, int depth, StringBuilder text)
        {
            if (!t.gameObject.activeSelf) return;
            text.Append(' ', 2 * depth).Append(t.name).Append(' ').Append(t.position);
            foreach (Component c in t.gameObject.components)
                if (c.Show() is string shown) text.Append(" | ").Append(shown);
            text.AppendLine();
            foreach (Transform child in t.children) Describe(child, depth + 1, text);
        }
    }
}
