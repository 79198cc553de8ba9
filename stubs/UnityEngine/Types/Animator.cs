// Stand-in for Unity's Animator, AnimatorStateInfo and RuntimeAnimatorController (UnityEngine): hold the state asked for, play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An animation controller asset, held by reference only.</summary>
    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>The state an Animator layer is in.</summary>
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    /// <summary>Holds its controller, the triggers set and the state last played; nothing animates.</summary>
    public class Animator : Behaviour
    {
        private readonly HashSet<string> triggers = new HashSet<string>();
        private AnimatorStateInfo state;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
        }

        /// <summary>A bool parameter's value; a trigger reads true once set (no transition consumes it here).</summary>
        public bool GetBool(string name)
        {
            return triggers.Contains(name);
        }

        /// <summary>Enters the state with that hash at the given normalized time, on any layer.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            state = new AnimatorStateInfo { fullPathHash = stateNameHash, normalizedTime = normalizedTime };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return state;
        }
    }
}
