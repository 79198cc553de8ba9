/*
 * Shows a tooltip once the pointer has rested on this object for APPEARANCE_DELAY seconds, and
 * hides it when the pointer leaves. On show, the content is moved under the shared ToolTipLayer,
 * placed just below the mouse and clamped to the screen. On hide, it is moved back under its
 * original parent at the position recorded before the move. The DOTween sequence that holds the
 * delay is killed first on every enter, exit and destroy, so only one pending Show can exist.
 */
using DG.Tweening;
using Jalmeria.Item.Tool;
using Jalmeria.Item;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Recipe;
using Jalmeria.Village;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalmeria.UI
{
    public class ToolTipDisplayer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Delay in seconds.
        /// </summary>
        private const float APPEARANCE_DELAY = 0.3f;

        public GameObject toolTipContent;

        private Transform toolTipOriginalParent;
        /// <summary>
        /// Position the content returns to on hide; Show records it just before reparenting.
        /// </summary>
        private Vector2 originalPosition;

        private Sequence currentSequence;

        void Awake()
        {
            originalPosition = transform.position;
            toolTipOriginalParent = toolTipContent.transform.parent;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            StartAppearanceDelay();
        }

        public void StartAppearanceDelay()
        {
            // Re-entering restarts the delay instead of queuing a second Show.
            StopCurrentSequence();
            currentSequence = DOTween.Sequence();
            currentSequence.AppendInterval(APPEARANCE_DELAY);
            currentSequence.AppendCallback(Show);
        }

        private void Show()
        {
            Utility.SetRaycastTargets(toolTipContent.gameObject, false);

            originalPosition = toolTipContent.transform.position;
            toolTipContent.transform.SetParent(ToolTipLayer.Instance.transform);
            toolTipContent.SetActive(true);
            // Rebuilding now gives rect the content's final size before it is used for clamping.
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(toolTipContent.transform as RectTransform);

            // Starts 32 pixels below the cursor.
            var position = new Vector2(Input.mousePosition.x, Input.mousePosition.y - 32);
            var rect = ((RectTransform) toolTipContent.transform).rect;
            // Example: screen width 1920, tooltip 300 by 100 and mouse at (1800, 10) give x =
            // min(1800, 1620) = 1620 and y = max(-22, 100) = 100.
            position.x = Mathf.Min(position.x, Screen.width - rect.width);
            position.y = Mathf.Max(position.y, rect.height);
            toolTipContent.transform.position = position;
        }

        private void StopCurrentSequence()
        {
            if (currentSequence != null)
            {
                currentSequence.Kill();
                currentSequence = null;
            }
        }

        void OnDestroy()
        {
            // A pending Show must not run on a destroyed displayer.
            StopCurrentSequence();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            HideToolTip();
        }

        public void HideToolTip()
        {
            StopCurrentSequence();

            // If no parent was recorded, the current parent is used instead.
            if (toolTipOriginalParent == null)
            {
                toolTipOriginalParent = toolTipContent.transform.parent;
            }

            // Deactivates before reparenting so that the tooltip is not visible while it is moved
            // back.
            toolTipContent.SetActive(false);
            toolTipContent.transform.SetParent(toolTipOriginalParent);
            toolTipContent.transform.position = originalPosition;
        }
    }
}
