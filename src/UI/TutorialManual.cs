/*
 * Pages through a manual of images and localized texts. Setting CurrentPageNumber updates the
 * counter, the image, the text and both buttons together. The page number indexes both sprites and
 * textKeys, so textKeys needs at least as many entries as sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Localization;
using Sirenix.OdinInspector;

namespace Jalmeria.UI
{
    public class TutorialManual : MonoBehaviour
    {
        public Image pageImage;
        public LocalizedUIText pageText;
        public Text pageNumbers;
        public Sprite[] sprites;
        public string[] textKeys;

        public Button previousButton;
        public Button nextButton;

        private int currentPageNumber;
        public int CurrentPageNumber
        {
            get{ return currentPageNumber; }
            set
            {
                currentPageNumber = value;
                // The zero-based page is shown one-based: page 0 of 5 sprites reads current 1,
                // total 5.
                pageNumbers.text = LocalizationManager.Instance.GetTranslation("TutorialManualPageNumber")
                    .Replace("%current%", (currentPageNumber + 1).ToString())
                    .Replace("%total%", sprites.Length.ToString());
                // The setter has no range check; only Increment and Decrement clamp.
                pageImage.sprite = sprites[currentPageNumber];
                pageText.Key = textKeys[currentPageNumber];

                previousButton.interactable = (currentPageNumber != 0);
                nextButton.interactable = (currentPageNumber < sprites.Length-1);
            }
        }

        void Awake()
        {
            // Opening on page 0 requires at least one sprite.
            CurrentPageNumber = 0;
        }

        public void IncrementPageNumber()
        {
            // On the last page of five, min(5, 4) keeps the page at 4.
            CurrentPageNumber = Mathf.Min(currentPageNumber + 1, sprites.Length - 1);
        }

        public void DecrementPageNumber()
        {
            CurrentPageNumber = Mathf.Max(currentPageNumber - 1, 0);
        }
    }
}
