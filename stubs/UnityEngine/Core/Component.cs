// Stand-in for Unity's Component, Behaviour and MonoBehaviour (UnityEngine): parts of a GameObject with a lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A part attached to a GameObject.</summary>
    public class Component : Object
    {
        internal bool awoken;
        internal bool enableCalled;
        internal bool started;
        internal bool startQueued;
        internal System.Reflection.MethodInfo[] steps;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        internal override string GetName() => gameObject.name;

        internal override void SetName(string value) => gameObject.name = value;

        /// <summary>Whether OnEnable may run; only Behaviours can be switched off.</summary>
        internal virtual bool IsEnabled => true;

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public bool CompareTag(string tag) => gameObject.tag == tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => gameObject.GetComponent(type);

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public Component[] GetComponents(Type type) => gameObject.GetComponents(type);

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentInChildren(type, includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => gameObject.GetComponentsInChildren(includeInactive, result);

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        private bool enabledFlag = true;

        /// <summary>Switching it runs OnEnable or OnDisable while the GameObject is active.</summary>
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                if (value)
                {
                    Engine.ActivateComponent(this);
                }
                else
                {
                    Engine.DisableComponent(this);
                }
            }
        }

        internal void SetEnabledRaw(bool value) => enabledFlag = value;

        internal override bool IsEnabled => enabledFlag;

        public bool isActiveAndEnabled => enabledFlag && gameObject.activeInHierarchy;
    }

    /// <summary>Base of the game's scripts: Awake, OnEnable, Start, Update, ... are found by name and called by the engine.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the first step at once, later steps in the frames after.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Engine.coroutines)
            {
                if (coroutine.owner == this)
                {
                    coroutine.done = true;
                }
            }
        }

        /// <summary>Calls the named method of this script after time seconds.</summary>
        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }

        /// <summary>Drops this script's pending calls of the named method.</summary>
        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(invoke => invoke.owner == this && invoke.method == methodName);
        }
    }
}
