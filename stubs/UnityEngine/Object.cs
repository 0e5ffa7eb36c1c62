// Stand-in for the Unity engine: objects, components and the transform hierarchy. Not Unity's code;
// only what the scripts, the example and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        // Clones the whole tree with its components; references inside the tree point at the clone.
        public static T Instantiate<T>(T original) where T : Object
        {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Value is Component component)
                    component.CopyFrom((Component)pair.Key, o => o != null && map.TryGetValue(o, out var c) ? c : o);
            if (Player.loaded && clone.activeSelf)
                Player.Awaken(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name) { tag = source.tag, active = source.active };
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var component in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType());
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, map).transform.SetParent(clone.transform);
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        /// <summary>
        /// A plain field: any string is taken as a tag, unlike Unity, which rejects a tag that is
        /// not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public override string name { get; set; }
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Player.roots.Add(this);
        }

        public void SetActive(bool value)
        {
            var was = activeInHierarchy;
            active = value;
            // Activation sends only Awake, once per component; Unity would also send OnEnable here
            // and OnDisable on deactivation.
            if (!was && activeInHierarchy && Player.loaded)
                Player.Awaken(this);
            if (was && !activeInHierarchy)
                Player.coroutines.RemoveAll(c => !c.owner.gameObject.activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (Player.loaded && activeInHierarchy)
                Player.Awaken(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        // The object's own component first, active or not; then those of its active children.
        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            if (own != null)
                return own;
            foreach (Transform child in transform)
                if (child.gameObject.activeInHierarchy && child.gameObject.GetComponentInChildren<T>() is T found)
                    return found;
            return default;
        }

        public static GameObject FindGameObjectWithTag(string tag) =>
            Player.SceneObjects().FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal bool awoken, started;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        // What Instantiate copies from the original; remap turns references into the clone's own.
        internal virtual void CopyFrom(Component source, Func<Object, Object> remap) { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        internal override void CopyFrom(Component source, Func<Object, Object> remap) =>
            enabled = ((Behaviour)source).enabled;
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion localRotation = new Quaternion(0, 0, 0, 1);
        public Transform parent { get; private set; }
        readonly List<Transform> children = new List<Transform>();

        public void SetParent(Transform newParent)
        {
            if (parent != null)
                parent.children.Remove(this);
            else
                Player.roots.Remove(gameObject);
            parent = newParent;
            // A null parent throws here, unlike Unity, where SetParent(null) makes the object a
            // root again.
            newParent.children.Add(this);
        }

        public void SetAsLastSibling()
        {
            parent.children.Remove(this);
            parent.children.Add(this);
        }

        /// <summary>
        /// Only a direct child of that exact name matches, unlike Unity, which also follows paths
        /// such as a/b.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal override void CopyFrom(Component source, Func<Object, Object> remap)
        {
            var original = (Transform)source;
            localPosition = original.localPosition;
            localScale = original.localScale;
            localRotation = original.localRotation;
        }
    }
}
