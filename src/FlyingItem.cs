/*
 * Animates an item hopping from its map cell to a destination cell with DOTween. It moves the
 * item's middle cell element, not the entity, then re-registers the entity at the destination and
 * runs one finishing callback. The path depends on the front cell, the one with the higher line
 * index. If the origin is in front, the whole rise and sideways slide play on the origin cell
 * before the entity moves. Otherwise the item only rises, moves to the destination, and finishes
 * the arc there. The constructors choose the callback: stockpile delivery, stack merging, fade-out
 * removal, or none.
 */
using DG.Tweening;
using Jalmeria.Audio;
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using Jalmeria.Village.Manager;
using UnityEngine;

namespace Jalmeria
{
    public class FlyingItem
    {
        /// <summary>
        /// DY is the arc height in local units. T1 is the fall time and, on one path, the rise
        /// time; T2 is the sideways travel time, both in seconds.
        /// </summary>
        private const float DY = 225;
        private const float T1 = 1f;
        private const float T2 = 1.5f;
        private const float APOGEE_DY = 50;


        private MapEntity itemEntity;
        private Vector2I destCellPos;
        private CellElement middleElement;
        private StockManager stockManager;
        private StockManager.SlotInfo slotInfo;
        private ItemOnMap similarStack;
        private bool destroyItemOnMap;

        private LevelMap levelMap;

        private MapCell origCell;
        private MapCell destCell;
        private MapCell frontCell;
        private TweenCallback callback;

        public FlyingItem(ItemOnMap itemOnMap, Vector2I destCellPos, StockManager stockManager, StockManager.SlotInfo slotInfo, float delay = 0)
            : this(itemOnMap, destCellPos, delay)
        {
            this.stockManager = stockManager;
            // The slot is reserved for this item at launch and released in AddToStockpile when the
            // flight ends.
            slotInfo.slot.reservedForItem = itemOnMap.item;
            this.slotInfo = slotInfo;
            // The callback is assigned after the base constructor has already started the
            // sequence. This works because the callback is only read when the second part runs.
            callback = AddToStockpile;
        }

        /// <summary>
        /// Passing false stops the base constructor from choosing DestroyItem. MergeStacks calls
        /// DestroyItem itself, after moving the quantity, when destroyOnFinish is set.
        /// </summary>
        public FlyingItem(ItemOnMap itemOnMap, ItemOnMap similarStack, Vector2I destCellPos, bool destroyOnFinish, float delay = 0)
            : this(itemOnMap, destCellPos, delay, false)
        {
            this.similarStack = similarStack;
            destroyItemOnMap = destroyOnFinish;
            callback = MergeStacks;
        }

        /// <summary>
        /// Finds the cells and starts the first part of the flight after delay seconds. Used
        /// directly with destroyOnFinish false, the flight ends with no callback.
        /// </summary>
        public FlyingItem(ItemOnMap itemOnMap, Vector2I destCellPos, float delay = 0, bool destroyOnFinish = false)
        {
            this.destCellPos = destCellPos;
            if (destroyOnFinish)
            {
                callback = DestroyItem;
            }

            itemEntity = itemOnMap.GetComponent<MapEntity>();
            var renderer = itemOnMap.GetComponent<MapEntityRenderer>();
            levelMap = renderer.GetLevelMap();
            UpdateMiddleElement();
            origCell = levelMap.GetCell(itemEntity.positionOnMap);
            destCell = levelMap.GetCell(destCellPos);
            // The front cell is the one with the higher line index, or the origin on a tie. It
            // decides which of the two flight paths plays.
            frontCell = origCell.GetCellLineIndex() < destCell.GetCellLineIndex() ? destCell : origCell;

            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(delay);

            if (frontCell == origCell)
            {
                // Origin in front: the element rises to DY over T1, then slides by the
                // cell-to-cell offset over T2, all while the entity is still on the origin cell.
                Vector2 ptHalf = new Vector2(0, DY);
                Vector2 ptDest = new Vector2(0, DY) + DistBetweenCells();

                seq.Append(middleElement.transform.DOLocalMove(ptHalf, T1).SetEase(Ease.OutSine));
                seq.Append(middleElement.transform.DOLocalMove(ptDest, T2).SetEase(Ease.OutSine));
                seq.AppendCallback(OrigCellOnFrontMovePart2);
            }
            else
            {
                // Destination in front: the element only rises to DY over half a second; the
                // sideways part happens after the entity has moved to the destination.
                seq.Append(middleElement.transform.DOLocalMoveY(DY, 0.5f).SetEase(Ease.OutSine));
                seq.AppendCallback(DestCellOnFrontMovePart2);
            }

            // The sound plays as soon as the object is built, not after the delay.
            FMODUnity.RuntimeManager.PlayOneShot(AudioManager.Instance.flyingItemSound);
        }

        /// <summary>
        /// If the entity has no cell elements yet, it is added to the map first so that an element
        /// exists to animate.
        /// </summary>
        private void UpdateMiddleElement()
        {
            var renderer = itemEntity.GetComponent<MapEntityRenderer>();
            var cellElements = renderer.GetCellElements(levelMap);
            if (cellElements == null)
            {
                levelMap.AddEntity(itemEntity);
                cellElements = renderer.GetCellElements(levelMap);
            }
            // Takes the centre of the element grid; for a 3 by 2 grid that is index [1][1].
            middleElement = cellElements[cellElements.Length / 2][cellElements[0].Length / 2];
        }

        private void OrigCellOnFrontMovePart2()
        {
            AddToDestCell();
            // The element had reached DY plus the cell offset relative to the origin, which equals
            // (0, DY) relative to the destination. Setting it there avoids a visible jump before
            // it drops to 0 over T1.
            middleElement.transform.localPosition = new Vector2(0, DY);

            Sequence seq = DOTween.Sequence();
            seq.Append(middleElement.transform.DOLocalMoveY(0f, T1).SetEase(Ease.OutSine));

            if (callback != null)
            {
                seq.AppendCallback(callback);
            }
        }

        private void AddToDestCell()
        {
            // The entity changes cell by being removed, given the new position and re-added. The
            // middle element is fetched again afterwards because the entity was re-added.
            levelMap.RemoveEntity(itemEntity, false);
            itemEntity.positionOnMap = destCellPos;
            levelMap.AddEntity(itemEntity);
            UpdateMiddleElement();
        }

        private Vector2 DistBetweenCells()
        {
            return destCell.transform.localPosition - origCell.transform.localPosition;
        }

        private void DestCellOnFrontMovePart2()
        {
            AddToDestCell();
            // Starting at (0, DY) minus the cell offset keeps the element where it was above the
            // origin. For a destination 64 units to the right, x starts at -64, travels to (0, DY)
            // over T2 and then drops over T1.
            middleElement.transform.localPosition = new Vector2(0, DY) - DistBetweenCells();

            Vector2 ptDest = new Vector2(0, DY);


            Sequence seq = DOTween.Sequence();
            seq.Append(middleElement.transform.DOLocalMove(ptDest, T2).SetEase(Ease.OutSine));
            seq.Append(middleElement.transform.DOLocalMoveY(0, T1).SetEase(Ease.OutSine));

            if (callback != null)
            {
                seq.AppendCallback(callback);
            }
        }

        /// <summary>
        /// Moves the whole quantity onto similarStack and sets this item's quantity to 0 before any
        /// optional removal.
        /// </summary>
        private void MergeStacks()
        {
            var itemOnMap = itemEntity.GetComponent<ItemOnMap>();
            similarStack.quantity += itemOnMap.quantity;
            itemOnMap.quantity = 0;
            if (destroyItemOnMap)
            {
                DestroyItem();
            }
        }

        /// <summary>
        /// Releases the reservation made in the constructor, then hands the item and slot to the
        /// stock manager.
        /// </summary>
        private void AddToStockpile()
        {
            slotInfo.slot.reservedForItem = null;
            stockManager.FlyingItemMoveFinished(itemEntity.GetComponent<ItemOnMap>(), slotInfo);
        }

        /// <summary>
        /// Fades the entity out over T2 and removes it from the village level map.
        /// </summary>
        private void DestroyItem()
        {
            Map.MapUtility.RemoveMapEntityWithFadeOut(itemEntity, Village.Village.Instance.levelMap, true, T2);
        }
    }
}
