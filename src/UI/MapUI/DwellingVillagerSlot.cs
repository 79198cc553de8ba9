using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.UI.MapUI
{
    /// <summary>
    /// One place of a dwelling in the dwelling's UI on the map. It shows who lives there, and a
    /// homeless villager dragged from the house tab onto it moves in.
    /// </summary>
    public class DwellingVillagerSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Index in the dwelling's villagers; a slot past the dwelling's capacity hides itself.
        /// </summary>
        public int index;
        public SpriteRenderer portrait;

        private Dwelling Dwelling
        {
            get { return GetComponentInParent<UIOnMap>().building.GetComponent<Dwelling>(); }
        }

        private void Start()
        {
            if (index >= Dwelling.villagers.Length)
            {
                gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            Villager villager = Dwelling.villagers[index];
            portrait.sprite = villager == null ? null : villager.portraitCircle;
        }

        /// <summary>
        /// Houses the villager here; whoever lived in this place becomes homeless.
        /// </summary>
        public void SetVillager(Villager villager)
        {
            Dwelling.villagers[index] = villager;
            FMODUnity.RuntimeManager.PlayOneShot(AudioManager.Instance.assignToDwellingSound);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            HomelessVillagerListItem dragged = DragAndDropManager.Instance.GetDraggedComponent<HomelessVillagerListItem>();
            if (dragged != null)
            {
                dragged.hoveredSlot = this;
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            HomelessVillagerListItem dragged = DragAndDropManager.Instance.GetDraggedComponent<HomelessVillagerListItem>();
            if (dragged != null && dragged.hoveredSlot == this)
            {
                dragged.hoveredSlot = null;
            }
        }
    }
}
