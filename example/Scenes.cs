using System;
using System.Collections.Generic;
using System.Reflection;
using Jalmeria.Localization;
using Jalmeria.Save;
using Jalmeria.UI;
using Jalmeria.UI.Dialog;
using Jalmeria.UI.Options;
using Jalmeria.UI.Journal;
using Jalmeria.UI.SaveLoad;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Jalmeria.Example
{
    /// <summary>
    /// Does the engine's part of loading a scene: builds the title scene (0), the level scene (1) or
    /// the debug scene (2) from the game's real classes, and the prefabs they instantiate.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The scene's main objects: a reference of their type is pointed at them.</summary>
        private static readonly List<Component> shared = new List<Component>();
        private static readonly Dictionary<Type, Component> prefabs = new Dictionary<Type, Component>();
        private static readonly List<GameObject> pending = new List<GameObject>();
        /// <summary>Main objects that the game opens itself later, such as the HUD before the team lands.</summary>
        private static readonly HashSet<GameObject> closed = new HashSet<GameObject>();
        /// <summary>Closed panels that the scene's data holds open at load: they wake there (Awake), then close.</summary>
        private static readonly HashSet<GameObject> woken = new HashSet<GameObject>();
        private static Transform prefabRoot;
        /// <summary>Whether the scene being built is the level, whose UI manager holds the interaction blocker.</summary>
        private static bool inLevel;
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
            Engine.PlayFrames(2);
        }

        private static void Build(int index)
        {
            shared.RemoveAll(c => c == null);
            inLevel = index == 1;
            if (index == 0)
            {
                BuildTitle();
            }
            else if (index == 1)
            {
                BuildLevel();
            }
            else
            {
                BuildDebug();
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
                go.SetActive(!closed.Contains(go) && go.GetComponent<FadingUI>() == null);
            }
            foreach (GameObject go in woken)
            {
                go.SetActive(true);
                go.SetActive(false);
            }
            woken.Clear();
            closed.Clear();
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
            T component = (T)Add(typeof(T));
            set?.Invoke(component);
            return component;
        }

        private static Component Add(Type type)
        {
            GameObject go = new GameObject(type.Name);
            go.SetActive(false);
            Component component = AddTo(go, type);
            shared.Add(component);
            pending.Add(go);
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
            return AddTo(go, type);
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
            if (Array.IndexOf(setByScene, f.Name) >= 0)
            {
                return null;
            }
            // Unity loads a serialized array that the scene leaves unset as an empty one, never null.
            if (type.IsArray)
            {
                return f.GetValue(owner) == null ? Array.CreateInstance(type.GetElementType(), 0) : null;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                foreach (Component c in shared)
                {
                    if (c != null && type.IsInstanceOfType(c))
                    {
                        // A prefab cannot point at the scene: the game sets such a reference itself.
                        return inPrefab ? null : c;
                    }
                }
            }
            bool ui = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && IsUi(type);
            // A transform field is a container of the owner's own, a new child: never the owner's
            // own transform or a parent's, which the owner would empty when it refills the container.
            if (ui && type != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(type))
            {
                // A part that points back at a whole it belongs to, or at a neighbour on its own
                // object, points at it.
                for (Transform t = owner.transform; t != null; t = t.parent)
                {
                    Component whole = t.GetComponent(type);
                    if (whole != null && whole != owner)
                    {
                        return whole;
                    }
                }
            }
            if (!ui || type.IsAbstract)
            {
                return null;
            }
            if (f.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase))
            {
                if (type == typeof(GameObject))
                {
                    return NewPrefab(typeof(Image), f.Name).gameObject;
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
            // A UI part is laid out in a RectTransform.
            child.AddComponent<RectTransform>();
            if (type == typeof(GameObject))
            {
                return child;
            }
            // The game's panels wait, closed, until the game opens them.
            child.SetActive(!(type.Namespace ?? "").StartsWith("Jalmeria.UI"));
            Component part = AddTo(child, type);
            // A skill's name text is translated where it stands.
            if (part is Text && (owner is SkillIcon || owner is SkillDescription) && f.Name.EndsWith("NameText"))
            {
                child.AddComponent<LocalizedUIText>();
            }
            if (!inPrefab && IsSingle(type))
            {
                shared.Add(part);
            }
            Fill(part, inPrefab);
            return part;
        }

        /// <summary>
        /// References that the scene sets itself where it has them: the screen to reopen on cancel
        /// is the one that opened the panel; a special blocker replaces the UI's default one.
        /// </summary>
        private static readonly string[] setByScene = { "reopenOnCancel", "specialInteractionBlocker" };

        /// <summary>
        /// Adds the component with what stands beside it on the same object: a text under its
        /// translation, a fader under a panel that fades in and out (such a panel starts closed).
        /// </summary>
        private static Component AddTo(GameObject go, Type type)
        {
            if (type == typeof(LocalizedUIText))
            {
                go.AddComponent<Text>();
            }
            if (Array.Exists(fading, f => f.IsAssignableFrom(type)))
            {
                go.SetActive(false);
                go.AddComponent<FadingUI>();
                // A modal panel of the level blocks the map and the HUD's keys while it shows.
                if (inLevel && type != typeof(JournalWindow) && !typeof(TabContent).IsAssignableFrom(type))
                {
                    go.AddComponent<UseInteractionBlocker>();
                }
            }
            // An alert shows on an image of its own.
            if (typeof(UI.Alert.AbstractAlert).IsAssignableFrom(type))
            {
                go.AddComponent<Image>();
            }
            return go.AddComponent(type);
        }

        /// <summary>A scene holds one panel, window or manager of a kind, which every reference shares.</summary>
        private static bool IsSingle(Type type)
        {
            string[] kinds = { "Window", "Panel", "Content", "Details", "Manager", "Preview", "Selector", "List", "Tooltip", "Menu", "Layer", "Dialog" };
            // An item frame has its own item tooltip.
            return type.Assembly == typeof(Village.Village).Assembly && Array.Exists(kinds, k => type.Name.EndsWith(k))
                && type != typeof(UI.Tooltip.ItemTooltip);
        }

        /// <summary>The panels that open and close by fading.</summary>
        private static readonly Type[] fading =
        {
            typeof(VillagerDialogPanel), typeof(SaveListPanel), typeof(OptionsPanel), typeof(ErrorDialog), typeof(InfoDialog),
            typeof(ConfirmDialog), typeof(VillagerDeathPanel), typeof(EscMenu), typeof(GameOver), typeof(SurvivalVictoryPanel),
            typeof(JournalWindow), typeof(TabContent),
        };

        /// <summary>The UI's own types: Unity's UI, and the game's UI and localization.</summary>
        private static bool IsUi(Type type)
        {
            string ns = type.Namespace ?? "";
            return ns.StartsWith("UnityEngine.UI") || ns.StartsWith("Jalmeria.UI") || ns.StartsWith("Jalmeria.Localization")
                || Array.IndexOf(uiTypes, type) >= 0;
        }

        /// <summary>The UI's types that stand outside its namespaces.</summary>
        private static readonly Type[] uiTypes =
        {
            typeof(RectTransform), typeof(Transform), typeof(LoadingScreen), typeof(FadingUI), typeof(FadingUIMaxAlpha),
            typeof(FoodRationingSlider), typeof(ItemTypeFrame), typeof(JalmeriaScrollView), typeof(ProductItemFrame),
            typeof(StorageRequirementIcon), typeof(ToolRequirementIcon), typeof(VersionNumber), typeof(GameOver), typeof(EndTurnButton),
        };
    }
}
