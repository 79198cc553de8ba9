/*
 * Keeps one active map tool at a time and routes input to it. SetSelectedTool deselects the old
 * tool and unregisters it as a levelMap listener before selecting and registering the new one.
 * Each frame, Update forwards Ctrl+scroll to the tool and to mouseWheelListeners, performs any
 * deferred switch to defaultTool and tracks the vision-mode key. That key, together with the
 * tool's surface-only setting, decides whether element colliders are disabled.
 */
using UnityEngine;

namespace Jalmeria.Village.Manager
{
    public class MapInteractionManager : MonoBehaviour
    {

        public delegate void MouseWheelListener(float wheelAxis);

        private MapInteractionTool currentTool;
        public DefaultTool defaultTool;
        public MouseWheelListener mouseWheelListeners;
        public bool mouseOverScrollView = false;
        /// <summary>
        /// Set by SelectDefaultTool(true) and consumed by the next Update, which then switches with
        /// no further delay.
        /// </summary>
        bool selectDefaultToolNextUpdate;
        bool visionMode;

        public MapInteractionTool CurrentTool
        {
            get
            {
                return currentTool;
            }
        }

        public void SetSelectedTool(MapInteractionTool tool)
        {
            // Selecting the active tool again does nothing, so it is not deselected and
            // re-registered.
            if (tool != currentTool)
            {
                if (currentTool != null)
                {
                    currentTool.SetSelected(false);
                    Village.Instance.levelMap.RemoveListener(currentTool);
                }
                currentTool = tool;
                if (currentTool != null)
                {
                    currentTool.SetSelected(true);
                    Village.Instance.levelMap.AddListener(currentTool);
                    // The collider state is refreshed only for a non-null tool; passing null just
                    // deselects the old one.
                    UpdateDisableElementColliders();
                }
            }
        }

        public void SelectDefaultTool(bool waitForNextFrame = false)
        {
            if (waitForNextFrame)
            {
                selectDefaultToolNextUpdate = true;
            } else
            {
                SetSelectedTool(defaultTool);
            }
        }

        void Update()
        {
            float axis = Input.GetAxis("Mouse ScrollWheel");
            // Wheel input counts only while left Control is held; the tool gets it before the
            // delegate listeners.
            if (axis != 0
                && Input.GetKey(KeyCode.LeftControl))
            {
                if (currentTool != null)
                {
                    currentTool.OnMouseWheel(axis);
                }
                if (mouseWheelListeners != null)
                {
                    mouseWheelListeners(axis);
                }
            }

            if (selectDefaultToolNextUpdate)
            {
                selectDefaultToolNextUpdate = false;
                SelectDefaultTool(false);
            }

            // Read every frame; the setter ignores unchanged values, so colliders are updated only
            // when the key state flips.
            VisionMode = RebindableInput.GetKey("VisionMode");
        }

        bool VisionMode
        {
            get
            {
                return visionMode;
            } set
            {
                if (value != visionMode)
                {
                    visionMode = value;
                    UpdateDisableElementColliders();
                }
            }
        }

        public void UpdateDisableElementColliders()
        {
            // Element colliders are off when the tool interacts with cell surfaces only, or while
            // vision mode is held. With no tool they wait for the next one to be selected.
            if (currentTool != null)
            {
                Village.Instance.levelMap.DisableElementColliders = currentTool.GetInteractWithCellSurfaceOnly() || VisionMode;
            }
        }

    }
}
