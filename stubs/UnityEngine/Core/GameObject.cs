// Stand-in for Unity's GameObject (UnityEngine): components, activation and the scene hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A scene object: a Transform plus components, active or not.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        private static readonly HashSet<Type> adding = new HashSet<Type>();
        private bool active = true;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.gameObjects.Add(this);
        }

        public GameObject(string name, params Type[] components)
            : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.treeParent)
                {
                    if (!t.gameObject.active)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>Runs OnEnable (and a first Awake) or OnDisable down the hierarchy when its active state changes.</summary>
        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            active = value;
            Engine.HierarchyChanged(this, was);
        }

        internal void SetActiveRaw(bool value) => active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the component (after any [RequireComponent] ones); Awake and OnEnable run at once when active.</summary>
        public Component AddComponent(Type componentType)
        {
            adding.Add(componentType);
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    // Two components may require each other: the one being added is not added again.
                    if (required != null && !adding.Contains(required) && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            adding.Remove(componentType);
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                {
                    UseRectTransform();
                }
                return transform;
            }
            // Nothing here checks [DisallowMultipleComponent], so a second component of such a
            // type is still added; Unity refuses it, logs an error and returns null.
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            Cloner.InitSerialized(component, componentType);
            components.Add(component);
            Engine.ActivateComponent(component);
            return component;
        }

        /// <summary>Replaces the Transform by a RectTransform that takes its place in the hierarchy.</summary>
        internal void UseRectTransform()
        {
            Transform old = transform;
            RectTransform rect = new RectTransform { gameObject = this };
            rect.CopyLocal(old);
            rect.TakePlaceOf(old);
            components[components.IndexOf(old)] = rect;
            transform = rect;
            old.destroyed = true;
        }

        /// <summary>
        /// Any T is accepted, and a T that no component can be gives default; Unity throws an
        /// ArgumentException when T is neither a Component type nor an interface.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    result.Add(t);
                }
            }
            return result.ToArray();
        }

        public Component[] GetComponents(Type type) => components.FindAll(type.IsInstanceOfType).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            Collect(this, includeInactive, c => c is T, found, true);
            return found.Count > 0 ? (T)(object)found[0] : default;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            Collect(this, includeInactive, type.IsInstanceOfType, found, true);
            return found.Count > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            GetComponentsInChildren(includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            List<Component> found = new List<Component>();
            Collect(this, includeInactive, c => c is T, found, false);
            result.Clear();
            foreach (Component c in found)
            {
                result.Add((T)(object)c);
            }
        }

        /// <summary>
        /// An asset's object (under an inactive root kept on load, as the start program keeps its
        /// prefabs), active up to that root: Unity searches a prefab asset as active.
        /// </summary>
        private bool IsAsset()
        {
            Transform t = transform;
            for (; t.treeParent != null; t = t.treeParent)
            {
                if (!t.gameObject.active)
                {
                    return false;
                }
            }
            return !t.gameObject.active && t.gameObject.keptOnLoad;
        }

        /// <summary>Depth-first: this object's components, then each child's; inactive objects only when asked.</summary>
        private static bool Collect(GameObject go, bool includeInactive, Predicate<Component> match, List<Component> found, bool firstOnly, bool top = true)
        {
            if (!includeInactive && !(top ? go.activeInHierarchy || go.IsAsset() : go.active))
            {
                return false;
            }
            foreach (Component c in go.components)
            {
                if (match(c))
                {
                    found.Add(c);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in go.transform.children)
            {
                if (Collect(child.gameObject, includeInactive, match, found, firstOnly, false))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The first T on this object or a parent, among active objects.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default;
        }
    }
}
