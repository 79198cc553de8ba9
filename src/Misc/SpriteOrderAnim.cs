/*
 * Replays the map's draw order on screen. Pressing Space hides the sprites and then reveals them
 * one at a time every `delay` seconds, chaining NextStep through Invoke. With decomposeElements
 * set, every SpriteRenderer under levelMap.Cells is sorted and shown in that order. Otherwise each
 * cell's child objects are shown in turn, walking the cells diagonal by diagonal.
 */
using Jalmeria.Map;
using System.Collections.Generic;
using UnityEngine;

namespace Jalmeria.Misc
{
    public class SpriteOrderAnim : MonoBehaviour
    {
        public LevelMap levelMap;
        public float delay = 0.5f;
        public bool decomposeElements;

        int cellI;
        int cellJ;
        int elementIndex;
        int spriteIndex;
        List<SpriteRenderer> spriteRenderers;

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                StartAnim();
            }
        }

        private void StartAnim()
        {
            // Cancelling first stops an earlier run from leaving a second chain of steps going.
            CancelInvoke("NextStep");
            cellI = cellJ = elementIndex = spriteIndex = 0;
            if (decomposeElements)
            {
                spriteRenderers = levelMap.Cells.GetComponentsInChildren<SpriteRenderer>().ArrayToList();
                foreach (var spriteRenderer in spriteRenderers)
                {
                    spriteRenderer.gameObject.SetActive(false);
                }
                bool sorted;
                // A bubble sort that repeats passes until one makes no swap; only the sign of
                // Compare matters.
                do
                {
                    sorted = true;
                    for (int i = 0; i < spriteRenderers.Count - 1; i++)
                    {
                        if (Compare(spriteRenderers[i], spriteRenderers[i + 1]) > 0)
                        {
                            var tmp = spriteRenderers[i];
                            spriteRenderers[i] = spriteRenderers[i + 1];
                            spriteRenderers[i + 1] = tmp;
                            sorted = false;
                        }
                    }
                } while (!sorted);
                // In this mode the first sprite appears at once, while the cell mode waits one
                // delay.
                NextStep();
            }
            else
            {
                for (int i = 0; i < levelMap.size; i++)
                {
                    for (int j = 0; j < levelMap.size; j++)
                    {
                        var cell = levelMap.GetCell(i, j);
                        for (int k = 0; k < cell.transform.childCount; k++)
                        {
                            cell.transform.GetChild(k).gameObject.SetActive(false);
                        }
                    }
                }

                Invoke("NextStep", delay);
            }
        }

        private float Compare(SpriteRenderer sr1, SpriteRenderer sr2)
        {
            if (sr1.sortingOrder != sr2.sortingOrder)
            {
                return (sr1.sortingOrder - sr2.sortingOrder);
            }
            else if (sr1.transform.parent.parent != sr2.transform.parent.parent)
            {
                // Sprites under different grandparent transforms are ordered by that grandparent's
                // x position.
                return (sr1.transform.parent.parent.position.x - sr2.transform.parent.parent.position.x);
            }
            else
            {
                // Under the same grandparent, higher z comes first.
                return (sr2.transform.position.z - sr1.transform.position.z);
            }
        }

        void NextStep()
        {
            if (decomposeElements)
            {
                spriteRenderers[spriteIndex].gameObject.SetActive(true);
                spriteIndex++;
                if (spriteIndex < spriteRenderers.Count)
                {
                    Invoke("NextStep", delay);
                }
            }
            else
            {
                // Cells are walked along diagonals. For size 3 the order is (0,0), (0,1), (1,0),
                // (0,2), (1,1), (2,0), (1,2), (2,1), (2,2), and the walk stops after (2,2).
                var cell = levelMap.GetCell(cellI, cellJ);
                if (elementIndex == cell.transform.childCount)
                {
                    elementIndex = 0;
                    cellI++;
                    cellJ--;
                    if (cellJ < 0 || cellI >= levelMap.size)
                    {
                        // The step back to the diagonal's start: after (1,0) the walk reaches i=2,
                        // j=-1, so delta = 2 - 1 + 1 = 2 gives (0,1), and the increment of j then
                        // moves to (0,2).
                        int deltaFirstLine = cellI - 1 - cellJ;
                        cellI -= deltaFirstLine;
                        cellJ += deltaFirstLine;
                        if (cellJ < levelMap.size - 1)
                        {
                            cellJ++;
                        }
                        else if (cellI < levelMap.size - 1)
                        {
                            cellI++;
                        }
                        else
                        {
                            return;
                        }
                    }
                    // Calling directly without a delay skips empty cells instantly.
                    NextStep();
                }
                else
                {
                    if (!decomposeElements)
                    {
                        cell.transform.GetChild(elementIndex).gameObject.SetActive(true);
                        elementIndex++;
                        Invoke("NextStep", delay);
                    }
                }
            }
        }
    }
}
