// A stand-in for the Unity engine: objects, components and their hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        /// <summary>False for null and for destroyed objects, as in Unity.</summary>
        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        /// <summary>Clones original with its children and the field values of its components.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent) {
            // Components are shallow MemberwiseClone copies, so fields that hold lists or objects
            // still point at the same instances as the original's; Unity copies serialized lists
            // and remaps references inside the cloned hierarchy to the clones.
            var copy = new GameObject(original.name, original.components.Select(c => c.MemberwiseClone()).Cast<Component>());
            copy.transform.parent = parent;
            foreach (var child in original.transform.children)
                Instantiate(child.gameObject, copy.transform);
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(GameObject obj) => Engine.toDestroy.Add(obj);

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.objects.Where(o => o).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();

        /// <summary>A UI object is made with typeof(RectTransform), which takes the Transform's place.</summary>
        public GameObject(string name, params Type[] components)
            : this(name, new[] { components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform() }) {
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        internal GameObject(string name, IEnumerable<Component> components) {
            this.name = name;
            foreach (var component in components)
                Add(component);
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform) components[0];

        public T AddComponent<T>() where T : Component => (T) AddComponent(typeof(T));

        Component AddComponent(Type type) => Add((Component) Activator.CreateInstance(type, true));

        Component Add(Component component) {
            component.gameObject = this;
            // A cloned Transform starts with no parent and no children of its own.
            if (component is Transform t) {
                t.children = new List<Transform>();
                t._parent = null;
            }
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                Engine.newBehaviours.Add(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>Self first, then the children depth first, in order.</summary>
        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        /// <summary>Self, then the parents outward.</summary>
        public T GetComponentInParent<T>() {
            for (var t = transform; t != null; t = t.parent) {
                var found = t.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }
    }

    public class Transform : Component {
        internal List<Transform> children = new List<Transform>();
        internal Transform _parent;

        public Vector3 position;
        /// <summary>
        /// position and rotation are plain stored values, untouched when the parent changes; in
        /// Unity they are world-space values derived from the parents, and setting parent keeps the
        /// world position.
        /// </summary>
        public Quaternion rotation = Quaternion.Euler(0, 0, 0);
        public Vector3 localScale = Vector3.one;

        public Transform parent {
            get => _parent;
            set {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) {
            if (index < 0 || index >= children.Count)
                throw new ArgumentOutOfRangeException(nameof(index), "Transform child out of bounds");
            return children[index];
        }
    }

    public class RectTransform : Transform {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    public class MonoBehaviour : Component {
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine) => Engine.StartCoroutine(this, routine);

        /// <summary>Stops the coroutine and the IEnumerators it yielded; a Coroutine it waits on runs on.</summary>
        public void StopCoroutine(Coroutine routine) => routine.Stop();
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}
