// Stand-in for Unity's player loop (UnityEngine): the frame player the start program and tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Plays frames: Start, Update, the FrameUpdate hook, coroutines and Invokes, LateUpdate, then
    /// the end-of-frame destroys and a pending scene load.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> updated = new List<Component>();
        internal static readonly List<Component> pendingStarts = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(Object target, float time)> pendingDestroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, MethodInfo[]> stepsByType = new Dictionary<Type, MethodInfo[]>();

        /// <summary>Raised each frame after Update with the frame's deltaTime.</summary>
        public static event Action<float> FrameUpdate;

        public static void PlayFrame(float deltaTime = 0.02f)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            RunPendingStarts();
            // FixedUpdate runs exactly once per played frame, with that frame's deltaTime; Unity
            // runs it on its fixed timestep instead, which can mean zero or several calls in one
            // frame.
            CallAll(FixedUpdate);
            CallAll(Update);
            FrameUpdate?.Invoke(Time.deltaTime);
            RunCoroutines(false);
            RunInvokes();
            CallAll(LateUpdate);
            RunCoroutines(true);
            RunDestroys();
            SceneManager.LoadPending();
            gameObjects.RemoveAll(go => go.destroyed);
            updated.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        public static void PlayFrames(int n, float dt = 0.02f)
        {
            for (int i = 0; i < n; i++)
            {
                PlayFrame(dt);
            }
        }

        /// <summary>Plays frames until the condition holds (checked before each frame); false if it never did.</summary>
        public static bool PlayUntil(Func<bool> condition, int maxFrames = 10000, float dt = 0.02f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                PlayFrame(dt);
            }
            return condition();
        }

        /// <summary>Destroys every object (kept ones too) and clears pending work, Time, Input and the scene builder.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.treeParent == null)
                {
                    DestroyNow(go);
                }
            }
            gameObjects.Clear();
            updated.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
            SceneManager.Reset();
        }

        /// <summary>The named parameterless method declared by the type or its bases below the engine's, any visibility.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = method;
            }
            return method;
        }

        /// <summary>The lifecycle methods of a script type, indexed like <see cref="Steps"/>.</summary>
        private static MethodInfo[] StepsOf(Component c)
        {
            if (c.steps == null && !stepsByType.TryGetValue(c.GetType(), out c.steps))
            {
                c.steps = stepsByType[c.GetType()] = Array.ConvertAll(Steps, step => FindMethod(c.GetType(), step));
            }
            return c.steps;
        }

        private static readonly string[] Steps = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "FixedUpdate", "OnDisable", "OnDestroy" };

        private const int Awake = 0, OnEnable = 1, Start = 2, Update = 3, LateUpdate = 4, FixedUpdate = 5, OnDisable = 6, OnDestroy = 7;

        private static object Call(Component c, int step) => Call(c, StepsOf(c)[step]);

        /// <summary>Calls the method if the script has it; an exception is logged, as Unity does.</summary>
        private static object Call(Component c, MethodInfo method)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary>Awake on first activation, then OnEnable when enabled; queues Start.</summary>
        internal static void ActivateComponent(Component c)
        {
            if (c.destroyed || !c.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!c.awoken)
            {
                c.awoken = true;
                MethodInfo[] steps = StepsOf(c);
                if (steps[Update] != null || steps[LateUpdate] != null || steps[FixedUpdate] != null)
                {
                    updated.Add(c);
                }
                Call(c, Awake);
            }
            if (!c.enableCalled && c.IsEnabled && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                c.enableCalled = true;
                Call(c, OnEnable);
                if (!c.started && !c.startQueued)
                {
                    c.startQueued = true;
                    pendingStarts.Add(c);
                }
            }
        }

        internal static void DisableComponent(Component c)
        {
            if (c.enableCalled)
            {
                c.enableCalled = false;
                Call(c, OnDisable);
            }
        }

        /// <summary>After a SetActive or SetParent: runs the activation or deactivation down the tree when activeInHierarchy changed.</summary>
        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now != wasActive)
            {
                if (now)
                {
                    Activate(go);
                }
                else
                {
                    Deactivate(go);
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                ActivateComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && child.gameObject.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        /// <summary>OnDisable down the tree; the coroutines of the scripts stop, as in Unity.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                DisableComponent(c);
                if (c is MonoBehaviour behaviour)
                {
                    behaviour.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        /// <summary>Destroys at once: OnDisable then OnDestroy over the tree, then detached and marked destroyed.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed || obj.destroying)
            {
                return;
            }
            obj.destroying = true;
            if (obj is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                Gather(go, tree);
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        DisableComponent(c);
                    }
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        EndComponent(c);
                    }
                    g.destroyed = true;
                }
                go.transform.AttachTo(null);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DisableComponent(c);
                EndComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void Gather(GameObject go, List<GameObject> tree)
        {
            go.destroying = true;
            tree.Add(go);
            foreach (Transform child in go.transform.children)
            {
                Gather(child.gameObject, tree);
            }
        }

        private static void EndComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c.awoken)
            {
                Call(c, OnDestroy);
            }
            c.destroyed = true;
        }

        private static void RunPendingStarts()
        {
            while (pendingStarts.Count > 0)
            {
                Component[] batch = pendingStarts.ToArray();
                pendingStarts.Clear();
                foreach (Component c in batch)
                {
                    c.startQueued = false;
                    if (!c.destroyed && !c.started && c.enableCalled)
                    {
                        c.started = true;
                        if (Call(c, Start) is IEnumerator routine && c is MonoBehaviour behaviour)
                        {
                            behaviour.StartCoroutine(routine);
                        }
                    }
                }
            }
        }

        /// <summary>Calls the step on the components enabled when the pass begins: one enabled during it waits for the next frame.</summary>
        private static void CallAll(int step)
        {
            foreach (Component c in updated.FindAll(c => c.started && c.enableCalled && !c.destroyed))
            {
                if (c.enableCalled && !c.destroyed)
                {
                    Call(c, step);
                }
            }
        }

        /// <summary>Resumes the coroutines whose wait is over (the end-of-frame ones in the second pass).</summary>
        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed || (co.waitFor is WaitForEndOfFrame) != endOfFrame)
                {
                    continue;
                }
                bool ready = co.waitFor switch
                {
                    WaitForEndOfFrame => true,
                    Coroutine other => other.done,
                    WaitForSeconds => Time.time >= co.resumeTime && Time.frameCount > co.yieldFrame,
                    CustomYieldInstruction custom => !custom.keepWaiting,
                    _ => Time.frameCount > co.yieldFrame,
                };
                if (ready)
                {
                    Step(co);
                }
            }
        }

        /// <summary>Runs the coroutine to its next yield; a yielded IEnumerator runs nested to its end first.</summary>
        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (yielded is Coroutine other && other.done)
                {
                    continue;
                }
                co.waitFor = yielded;
                co.yieldFrame = Time.frameCount;
                if (yielded is WaitForSeconds wait)
                {
                    co.resumeTime = Time.time + wait.seconds;
                }
                return;
            }
        }

        private static void RunInvokes()
        {
            var due = invokes.FindAll(invoke => invoke.time <= Time.time);
            invokes.RemoveAll(invoke => invoke.time <= Time.time);
            foreach (var invoke in due)
            {
                if (!invoke.owner.destroyed)
                {
                    MethodInfo method = FindMethod(invoke.owner.GetType(), invoke.method);
                    if (method == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + invoke.owner.GetType().Name + "." + invoke.method + " couldn't be called.");
                    }
                    Call(invoke.owner, method);
                }
            }
        }

        private static void RunDestroys()
        {
            while (true)
            {
                var due = pendingDestroys.FindAll(pending => pending.time <= Time.time);
                if (due.Count == 0)
                {
                    return;
                }
                pendingDestroys.RemoveAll(pending => pending.time <= Time.time);
                foreach (var pending in due)
                {
                    DestroyNow(pending.target);
                }
            }
        }
    }
}
