/*
 * Shows a value as a row of star images, where each star is worth two points and can be full, half
 * or empty. The child Images are found on first use and cached. SetData caps both the value and
 * the maximum at twice the star count and hides stars beyond the maximum. When the maximum is odd,
 * the last visible star becomes a half-size star.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI.Build
{
    public class BuildingStarBar : MonoBehaviour
    {
        public Sprite fullStarFullSprite;
        public Sprite fullStarHalfSprite;
        public Sprite fullStarEmptySprite;
        public Sprite halfStarFullSprite;
        public Sprite halfStarEmptySprite;

        private Image[] starImages;
        private int amount;

        private void Awake()
        {

        }

        public void SetData(int amount)
        {
            SetData(amount, StarImages.Length * 2);
        }

        public void SetData(int amount, int max)
        {
            // Example with 3 stars, max 5 and amount 4: star 0 (points 1–2) and star 1 (points
            // 3–4) are full. Star 2 matches max 5 = 2*2+1, so it becomes a half-size star, and it
            // is empty because 4 is less than 5.
            max = Mathf.Min(max, StarImages.Length * 2);
            this.amount = Mathf.Min(amount, max);

            for (int i = 0; i < StarImages.Length; ++i)
            {
                StarImages[i].gameObject.SetActive(max > i * 2);

                if (max == i * 2 + 1)
                {
                    if (this.amount == max)
                    {
                        StarImages[i].sprite = halfStarFullSprite;
                    }
                    else
                    {
                        StarImages[i].sprite = halfStarEmptySprite;
                    }
                        
                }
                else if (this.amount < i * 2 + 1)
                {
                    StarImages[i].sprite = fullStarEmptySprite;
                }
                else if (this.amount == i * 2 + 1)
                {
                    StarImages[i].sprite = fullStarHalfSprite;
                }
                else
                {
                    StarImages[i].sprite = fullStarFullSprite;
                }
            }
        }

        public int Amount
        {
            get { return amount; }
        }

        private Image[] StarImages
        {
            get
            {
                if (starImages == null)
                {
                    // Found once and reused, so star images added to the hierarchy later are not
                    // picked up.
                    starImages = Utility.GetComponentsOnlyInChildren<Image>(gameObject, true);
                }

                return starImages;
            }
        }
    }
}
