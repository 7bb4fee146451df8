// Stand-in for the Unity engine's object tree: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform. FrameLoop runs their lifecycle; Serialization clones them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool _destroyed;

        public virtual string name { get => _name; set => _name = value; }

        /// <summary>
        /// A destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = IsNull(a);
            bool bIsNull = IsNull(b);
            if (aIsNull || bIsNull)
            {
                return aIsNull && bIsNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : (other == null && IsNull(this));

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name;

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        /// <summary>
        /// Clones the whole tree under parent, keeping the original's local transform.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent) => Serialization.Clone(original, parent);

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => FrameLoop.Destroy(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            // There is only one scene, so nothing is ever unloaded.
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject gameObject in GameObject.All)
            {
                if (gameObject.activeInHierarchy && gameObject.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();

        internal readonly List<Component> Components = new List<Component>();
        internal bool _activeSelf = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            All.Add(this);
            Attach(new Transform());
        }

        public Transform transform => (Transform)Components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only awakes the tree here; Unity also calls OnEnable or OnDisable on the behaviours
            // the change turns on or off.
            _activeSelf = value;
            FrameLoop.AwakeTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            Serialization.CreateMissingFields(component, 0);
            Attach(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
            {
                FrameLoop.Awake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in Components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>
        /// Objects whose activeSelf is false are skipped, from this one downwards.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        internal void Attach(Component component)
        {
            component._gameObject = this;
            Components.Add(component);
        }

        private static void Collect<T>(GameObject gameObject, List<T> found)
        {
            if (!gameObject._activeSelf)
            {
                return;
            }
            foreach (Component component in gameObject.Components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            foreach (Transform child in gameObject.transform)
            {
                Collect(child.gameObject, found);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        /// <summary>
        /// Setting enabled only flips the flag in this stub; Unity also calls OnEnable or OnDisable
        /// when the value changes.
        /// </summary>
        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine) => FrameLoop.StartCoroutine(this, routine);
    }

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();
        private Quaternion _localRotation = Quaternion.identity;

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get => _localRotation; set => _localRotation = value; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public int childCount => _children.Count;

        /// <summary>
        /// Setting the parent keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get => _parent;
            // This stub keeps world position and rotation but leaves localScale as it was, whereas
            // Unity's parent setter also adjusts the local scale to keep the world scale.
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Attach(value);
                position = worldPosition;
                rotation = worldRotation;
                FrameLoop.AwakeTree(gameObject);
            }
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
            set => _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Transform GetChild(int index) => _children[index];

        /// <summary>
        /// Children in the order they were added; the list is copied, so the loop may reparent them.
        /// </summary>
        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(Vector3 eulers) => _localRotation = _localRotation * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + _localRotation * Vector3.Scale(localScale, point);
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(_localRotation) * ((_parent == null ? point : _parent.InverseTransformPoint(point)) - localPosition);
            return new Vector3(Divide(local.x, localScale.x), Divide(local.y, localScale.y), Divide(local.z, localScale.z));
        }

        /// <summary>
        /// Moves this transform under parent without changing its local values.
        /// </summary>
        internal void Attach(Transform parent)
        {
            _parent?._children.Remove(this);
            _parent = parent;
            parent?._children.Add(this);
        }

        private static float Divide(float value, float scale) => scale == 0f ? 0f : value / scale;
    }
}
