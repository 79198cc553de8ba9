using System;
using System.Collections.Generic;
using System.Reflection;
using Jalmeria.Save;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Jalmeria.Example
{
    /// <summary>
    /// Does the engine's part of loading a scene: builds the title scene (0) or the level scene (1)
    /// from the game's real classes, and the prefabs they instantiate.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The scene's main objects: a reference of their type is pointed at them.</summary>
        private static readonly List<Component> shared = new List<Component>();
        private static readonly Dictionary<Type, Component> prefabs = new Dictionary<Type, Component>();
        private static readonly List<GameObject> pending = new List<GameObject>();
        private static Transform prefabRoot;
        private static readonly Dictionary<string, GameObject> ids = new Dictionary<string, GameObject>();

        /// <summary>Starts from nothing: the engine is reset and the title scene is built.</summary>
        public static void Start()
        {
            Engine.Reset();
            shared.Clear();
            prefabs.Clear();
            ids.Clear();
            prefabRoot = null;
            SceneManager.SceneBuilder = Build;
            SceneManager.LoadScene(0);
            Engine.PlayFrame();
        }

        private static void Build(int index)
        {
            shared.RemoveAll(c => c == null);
            if (index == 0)
            {
                BuildTitle();
            }
            else
            {
                BuildLevel();
            }
            foreach (GameObject go in pending)
            {
                foreach (Component c in go.GetComponentsInChildren<Component>(true))
                {
                    Fill(c, false);
                }
            }
            foreach (GameObject go in pending.ToArray())
            {
                go.SetActive(true);
            }
            pending.Clear();
        }

        /// <summary>The scene's one component of the type, if it has one.</summary>
        public static T Find<T>() where T : Component
        {
            foreach (Component c in shared)
            {
                if (c != null && c is T t)
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>A main object of the scene; it wakes once the whole scene is built.</summary>
        private static T Add<T>(Action<T> set = null) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            T component = go.AddComponent<T>();
            shared.Add(component);
            pending.Add(go);
            set?.Invoke(component);
            return component;
        }

        /// <summary>A prefab of the type, built once under the inactive prefab root.</summary>
        public static T Prefab<T>(string name = null, Action<T> set = null) where T : Component
        {
            T prefab = NewPrefab<T>(name ?? typeof(T).Name);
            set?.Invoke(prefab);
            FillTree(prefab.gameObject);
            return prefab;
        }

        private static T NewPrefab<T>(string name) where T : Component
        {
            return (T)NewPrefab(typeof(T), name);
        }

        private static Component NewPrefab(Type type, string name)
        {
            if (prefabRoot == null)
            {
                GameObject root = new GameObject("Prefabs");
                root.SetActive(false);
                Object.DontDestroyOnLoad(root);
                prefabRoot = root.transform;
            }
            GameObject go = new GameObject(name);
            go.transform.SetParent(prefabRoot, false);
            string id = name;
            for (int i = 2; ids.ContainsKey(id); i++)
            {
                id = name + " " + i;
            }
            ids[id] = go;
            go.AddComponent<PrefabIdentifier>().id = id;
            return go.AddComponent(type);
        }

        /// <summary>Every prefab by its id, as the save needs them.</summary>
        public static SavablePrefabDictionary PrefabDictionary()
        {
            SavablePrefabDictionary dictionary = Prefab<SavablePrefabDictionary>("Prefab Dictionary");
            foreach (KeyValuePair<string, GameObject> pair in ids)
            {
                dictionary.prefabDictionary[pair.Key] = pair.Value;
            }
            return dictionary;
        }

        private static void FillTree(GameObject go)
        {
            foreach (Component c in go.GetComponentsInChildren<Component>(true))
            {
                Fill(c, true);
            }
        }

        /// <summary>
        /// Fills the null references that the scene's serialized data would hold: a reference to a
        /// main object of the scene points at it; a reference to a UI part gets a new child object;
        /// a UI prefab gets a prefab. Map, content and other game data are set by the scene itself.
        /// </summary>
        private static void Fill(Component c, bool inPrefab)
        {
            if (c == null || c.GetType().Assembly != typeof(Village.Village).Assembly)
            {
                return;
            }
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized || f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(c) is Object o && o != null)
                    {
                        continue;
                    }
                    object value = ValueFor(f, c, inPrefab);
                    if (value != null)
                    {
                        f.SetValue(c, value);
                    }
                }
            }
        }

        private static object ValueFor(FieldInfo f, Component owner, bool inPrefab)
        {
            Type type = f.FieldType;
            if (!inPrefab && typeof(Component).IsAssignableFrom(type))
            {
                foreach (Component c in shared)
                {
                    if (c != null && type.IsInstanceOfType(c))
                    {
                        return c;
                    }
                }
            }
            bool ui = type == typeof(GameObject) || IsUi(type);
            if (!ui || type.IsAbstract)
            {
                return null;
            }
            if (f.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase))
            {
                if (type == typeof(GameObject))
                {
                    return NewPrefab(typeof(RectTransform), f.Name).gameObject;
                }
                if (!prefabs.TryGetValue(type, out Component prefab))
                {
                    prefab = NewPrefab(type, f.Name);
                    prefabs[type] = prefab;
                    FillTree(prefab.gameObject);
                }
                return prefab;
            }
            GameObject child = new GameObject(f.Name);
            child.transform.SetParent(owner.transform, false);
            if (type == typeof(GameObject))
            {
                return child;
            }
            Component part = child.AddComponent(type);
            Fill(part, inPrefab);
            return part;
        }

        /// <summary>The UI's own types: Unity's UI, and the game's UI and localization.</summary>
        private static bool IsUi(Type type)
        {
            string ns = type.Namespace ?? "";
            return ns.StartsWith("UnityEngine.UI") || ns.StartsWith("Jalmeria.UI") || ns.StartsWith("Jalmeria.Localization")
                || type == typeof(RectTransform) || type == typeof(Transform);
        }
    }
}
