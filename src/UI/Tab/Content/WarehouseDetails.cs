/*
 * Lists a warehouse's stored items: SetData clears the container, then adds one StoredItemFrame
 * per storage slot, in slot order, showing that slot's itemOnMap.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Building;
using Jalmeria.UI.Store;

namespace Jalmeria.UI.Tab.Content
{
  public class WarehouseDetails : MonoBehaviour
  {
    public GameObject storedItemListContainer;
    public StoredItemFrame storedItemFramePrefab;

    public void SetData(Warehouse warehouse)
    {
      // Clearing first keeps repeated calls from stacking frames.
      Utility.RemoveAllChildren(storedItemListContainer);

      foreach (StorageSlot storageSlot in warehouse.storageSlots)
      {
        StoredItemFrame storedItemFrame = Instantiate(storedItemFramePrefab, storedItemListContainer.transform, false);

        storedItemFrame.SetItemInstance(storageSlot.itemOnMap);
      }
    }
  }
}
