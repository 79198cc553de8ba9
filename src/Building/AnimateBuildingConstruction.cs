/*
 * Shows a building being constructed piece by piece. DOTween drives the displayed element count
 * linearly from 0 to the total over duration, and each change makes the Building show that many
 * elements and redraws its renderer against the parent LevelMap.
 */
using UnityEngine;
using DG.Tweening;
using Jalmeria.Map;
using Jalmeria.Map.Renderer;

namespace Jalmeria.Building
{
	public class AnimateBuildingConstruction : MonoBehaviour
    {
        public float duration;
        private Building building;
        private BuildingRenderer buildingRenderer;
        private LevelMap levelMap;
        private int buildingElementCount;

		private int displayedElementCount;
		/// <summary>
		/// The setter carries the side effects; the tween writes through it, so every step redraws.
		/// </summary>
		private int DisplayedElementCount
		{
			get  { return displayedElementCount; }
			set 
            {
				displayedElementCount = value;

                building.SetDisplayedElementCount(displayedElementCount);
				buildingRenderer.UpdateRenderer(levelMap);
			}
		}        

		private void Awake()
        {
			building         = GetComponent<Building>();
			buildingRenderer = building.GetComponent<BuildingRenderer>();
            levelMap         = building.GetComponentInParent<LevelMap>();
            // Counted once, so elements added or removed after Awake do not change the tween's end
            // value.
            buildingElementCount = building.GetElementInstances(true).Count;
		}


        public void Animate()
        {
            displayedElementCount = 0;
            // Writing through the property hides every element and redraws before the tween
            // starts. The tween drives an int, so with 20 elements over 2 seconds roughly one
            // element appears every 0.1 seconds.
            DisplayedElementCount = 0;
            DOTween.To(() => DisplayedElementCount, x => DisplayedElementCount = x, buildingElementCount, duration).SetEase(Ease.Linear);
        }
    }
}
