// Stand-in for Unity's Object (UnityEngine): names, Instantiate, Destroy, and "destroyed equals null".
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed one compares equal to null.</summary>
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;
        internal bool destroying;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => objectName;

        internal virtual void SetName(string value) => objectName = value;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.destroyed;
            bool yNull = (object)y == null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => other == null ? destroyed : ReferenceEquals(this, other);

        /// <summary>
        /// The hash is the runtime's default object hash, unlike Unity, where it is the object's
        /// instance ID.
        /// </summary>
        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, true, null, null);

        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, true, position, rotation);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Instantiate(original, parent, true, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        /// <summary>Destroys the object at the end of the current frame, or t seconds later.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if ((object)obj != null)
            {
                Engine.pendingDestroys.Add((obj, Time.time + t));
            }
        }

        /// <summary>Destroys the object at once (children and components with it).</summary>
        public static void DestroyImmediate(Object obj)
        {
            if ((object)obj != null)
            {
                Engine.DestroyNow(obj);
            }
        }

        /// <summary>Keeps the object's root through scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // A child object here marks its root as kept; Unity takes only root objects and
                // logs a warning for others.
                go.transform.root.gameObject.keptOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>Every component (or GameObject) of type T on live objects active in the hierarchy.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (GameObject go in Engine.gameObjects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T self)
                {
                    result.Add(self);
                }
                foreach (Component c in go.components)
                {
                    if (c is T t)
                    {
                        result.Add(t);
                    }
                }
            }
            return result.ToArray();
        }
    }

    /// <summary>A data asset object.</summary>
    public class ScriptableObject : Object
    {
    }
}
