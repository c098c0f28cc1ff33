// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, components, Transform,
// ScriptableObject) and its messages Awake, Start and OnDestroy. No serialization, no scale.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// There is no == overload as in Unity, so a destroyed object still compares as non-null.
    /// </summary>
    public class Object
    {
        private static int _lastEntityId;

        private int _entityId = ++_lastEntityId;

        /// <summary>
        /// Each object keeps its own name here; in Unity, a component's name is its GameObject's
        /// name.
        /// </summary>
        public string name { get; set; }

        public int GetEntityId() => _entityId;

        /// <summary>
        /// Destruction happens at once, whereas Unity defers it to the end of the frame. OnDestroy
        /// goes to every component, even ones never awoken, whereas Unity calls it only on objects
        /// that were active.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component component)
            {
                component.gameObject.Components.Remove(component);
                component.Send("OnDestroy");
            }
            else if (obj is GameObject gameObject)
            {
                EngineLoop.Objects.Remove(gameObject);

                foreach (Transform child in gameObject.transform.Children.ToArray())
                    Destroy(child.gameObject);

                foreach (Component part in gameObject.Components)
                    part.Send("OnDestroy");
            }
        }

        /// <summary>
        /// Components are shallow copies and children are not cloned; Unity clones the whole
        /// hierarchy and remaps references into it.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = new GameObject(source.name + "(Clone)") { layer = source.layer };
            copy.activeSelf = source.activeSelf;
            copy.transform.SetPositionAndRotation(source.transform.position, source.transform.rotation);

            foreach (Component component in source.Components.Where(x => x is not Transform))
            {
                Component clone = (Component)component.MemberwiseClone();
                clone._entityId = ++_lastEntityId;
                clone.gameObject = copy;
                clone.Awoken = false;
                copy.Add(clone);
            }

            return original is GameObject ? copy as T : copy.Components.OfType<T>().First();
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            EngineLoop.Objects.Where(x => x.activeSelf).SelectMany(x => x.Components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            EngineLoop.Objects.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)Components[0];

        public bool activeSelf { get; internal set; } = true;

        public int layer { get; set; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            Add(component);

            return component;
        }

        public void SetActive(bool value)
        {
            activeSelf = value;

            if (value)
                foreach (Component component in Components.ToArray())
                    component.Awaken();
        }

        public static GameObject Find(string name) => EngineLoop.Objects.FirstOrDefault(x => x.activeSelf && x.name == name);

        internal void Add(Component component)
        {
            Components.Add(component);

            if (activeSelf)
                component.Awaken();
        }
    }

    public class Component : Object
    {
        internal bool Awoken;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        /// <summary>
        /// Includes inactive objects, which Unity's GetComponentsInChildren&lt;T&gt;() skips by
        /// default.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            transform.SelfAndDescendants().SelectMany(x => x.gameObject.Components).OfType<T>().ToArray();

        internal void Awaken()
        {
            if (Awoken)
                return;

            Awoken = true;
            Send("Awake");
            EngineLoop.PendingStarts.Add(this);
        }

        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;

            parent?.Children.Remove(this);
            parent = newParent;
            newParent?.Children.Add(this);

            if (worldPositionStays)
                SetPositionAndRotation(worldPosition, worldRotation);
        }

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            position = newPosition;
            rotation = newRotation;
        }

        internal IEnumerable<Transform> SelfAndDescendants() =>
            new[] { this }.Concat(Children.SelectMany(x => x.SelfAndDescendants()));
    }
}
