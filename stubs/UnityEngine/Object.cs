// Stand-in for the Unity engine (not Unity itself): objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }

        public static GameObject Instantiate(GameObject original) { return Engine.Clone(original, null); }
        public static GameObject Instantiate(GameObject original, Transform parent) { return Engine.Clone(original, parent); }
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = Engine.Clone(original, null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }
        public static void Destroy(Object obj) { Engine.Destroy(obj); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(transform);
        }

        public bool activeInHierarchy { get { return activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }
        /// <summary>
        /// This only stores the flag, unlike Unity, which also calls OnEnable or OnDisable on the
        /// object's scripts.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }
        /// <summary>
        /// A tag that is not defined simply gives false here, unlike Unity, which reports an error.
        /// </summary>
        public bool CompareTag(string other) { return tag == other; }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found && !c.destroyed) return found;
            return default;
        }

        public T AddComponent<T>() where T : Component { return (T)Engine.Attach(this, typeof(T), true); }

        public static GameObject Find(string path)
        {
            List<Transform> level = Engine.roots;
            Transform found = null;
            // Each part of the path is matched one level deeper, starting at the roots, so a lone
            // name finds only a root object, unlike Unity, which searches for that name at every
            // depth.
            foreach (string part in path.Split('/'))
            {
                found = level.Find(t => t.name == part && t.gameObject.activeSelf);
                if (found is null) return null;
                level = found.children;
            }
            return found.gameObject;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
        internal virtual string Show() { return null; }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
        public void StartCoroutine(IEnumerator routine) { Engine.StartRoutine(this, routine); }
        public void StopAllCoroutines() { Engine.StopRoutines(this); }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent { get { return parentTransform; } set { SetParent(value); } }
        public Vector3 position
        {
            // Parent scale is not applied here, unlike Unity, so a scaled parent gives a different
            // world position.
            get { return parent is null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent is null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }
        public Quaternion rotation
        {
            get { return parent is null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Attach(newParent);
            position = worldPosition;
            rotation = worldRotation;
        }

        internal void Attach(Transform newParent)
        {
            (parentTransform is null ? Engine.roots : parentTransform.children).Remove(this);
            parentTransform = newParent;
            (newParent is null ? Engine.roots : newParent.children).Add(this);
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class Tooltip : Attribute
    {
        public Tooltip(string tooltip) { }
    }
}
