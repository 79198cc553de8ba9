/*
 * Gives a building element's sprite object an animator with a chosen controller, and removes it
 * again.
 */
using UnityEngine;

namespace Jalmeria.Building
{
    public class BuildingElementSprite : MonoBehaviour
    {
        public BuildingElementInstance buildingElementInstance;

        public void AddAnimator(RuntimeAnimatorController controller)
        {
            // Each call adds a new Animator component.
            Animator animator = gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
        }

        public void RemoveAnimator()
        {
            // Destroy removes the component at the end of the frame.
            Destroy(GetComponent<Animator>());
        }
    }
}
