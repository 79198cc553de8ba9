/*
 * Extends the 2D physics raycaster so each pointer raycast keeps at most one MapCell hit. The hit
 * kept is the one with the highest line index, with ties broken by the highest I. When the level
 * map disables element colliders, hits on objects that have a SpriteRenderer but no MapCell are
 * dropped as well. All other hits are left in the list.
 */
using Jalmeria.Map;
using Jalmeria.Village;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria
{
    public class MapRaycaster : Physics2DRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            base.Raycast(eventData, resultAppendList);

            //we allow only one mapcell in the results, to prevent any kind of problem
            RaycastResult? previousResult = null;
            int mostOfLineIndex = 0;
            int mostOfI = 0;
            for (int i = 0; i < resultAppendList.Count; i++)
            {
                var result = resultAppendList[i];
                var cell = result.gameObject.GetComponent<MapCell>();
                if (cell != null)
                {
                    int lineIndex, cellI;
                    ExtractResultOrderingInfo(result, out lineIndex, out cellI);
                    if (!previousResult.HasValue || lineIndex > mostOfLineIndex || (lineIndex == mostOfLineIndex && cellI > mostOfI))
                    {
                        if (previousResult.HasValue)
                        {
                            resultAppendList.Remove(previousResult.Value);
                            // The previous winner always sits earlier in the list, so removing it
                            // shifts the current item down one place, and i-- keeps the loop on
                            // the right element.
                            i--;
                        }
                        previousResult = result;
                        mostOfLineIndex = lineIndex;
                        mostOfI = cellI;
                    }
                    else
                    {
                        resultAppendList.Remove(result);
                        // The loser is the current item, so i-- revisits the element that moved
                        // into its place.
                        i--;
                    }
                }
                else if (Village.Village.Instance.levelMap.DisableElementColliders && result.gameObject.GetComponent<SpriteRenderer>() != null)
                {
                    resultAppendList.Remove(result);
                    i--;
                }
            }
        }

        private void ExtractResultOrderingInfo(RaycastResult result, out int lineIndex, out int i)
        {
            var cell = result.gameObject.GetComponent<MapCell>();
            lineIndex = cell.GetCellLineIndex();
            i = cell.I;
        }
    }
}
