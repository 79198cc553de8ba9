/*
 * Lists saved games as preview entries, newest first. Each time the panel is enabled, it fetches
 * the save infos from SaveController and clears the old entries. It then sorts the file-name/info
 * pairs by date in descending order, instantiates one SavedGamePreview per save, and re-validates
 * the scroll position. When there is no InteractionManager, or when UI interaction is permitted
 * and this panel is not blocked, the Cancel key fades the panel out and fades in reopenOnCancel if
 * one is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Save;

namespace Jalmeria.UI.SaveLoad
{
    public class SaveListPanel : MonoBehaviour
    {
        public SavedGamePreview saveGamePreviewPrefab;
        public GameObject previewList;
        public FadingUI reopenOnCancel;
        public ScrollRect scrollRect;

		private void OnEnable()
        {
            SetData(SaveController.GetSaveInfos());
        }

        public void SetData(Dictionary<string, SaveInfo> saveInfos)
        {
            Utility.RemoveAllChildren(previewList);
            var sortedSaveInfos = new KeyValuePair<string, SaveInfo>[saveInfos.Count];
            var index = 0;
            foreach (var item in saveInfos)
            {
                sortedSaveInfos[index] = item;
                index++;
            }
            // Bubble sort that repeats passes until one makes no swap. A pair is swapped when the
            // earlier entry is older, so times [1, 3] become [3, 1]. Entries with equal times keep
            // their dictionary enumeration order.
            bool finished = false;
            while (!finished)
            {
                finished = true;
                for (var i = 0; i < sortedSaveInfos.Length - 1; i++)
                {
                    if (sortedSaveInfos[i].Value.dateTime < sortedSaveInfos[i + 1].Value.dateTime)
                    {
                        var temp = sortedSaveInfos[i];
                        sortedSaveInfos[i] = sortedSaveInfos[i + 1];
                        sortedSaveInfos[i + 1] = temp;
                        finished = false;
                    }
                }
            }

            foreach (var item in sortedSaveInfos)
            {
                var preview = Instantiate(saveGamePreviewPrefab, previewList.transform, false);
                preview.SetInfo(item.Value, item.Key);
            }

            Utility.ValidateScrollRectPosition(scrollRect);
        }

        void Update()
        {
            if (InteractionManager.Instance == null ||
                InteractionManager.Instance != null && InteractionManager.Instance.UIInteractionPermitted && !InteractionManager.Instance.IsBlocked(gameObject))
            {
                if (RebindableInput.GetKeyDown("Cancel"))
                {
                    GetComponent<FadingUI>().FadeOut();
                    if (reopenOnCancel != null)
                    {
                        reopenOnCancel.FadeIn();
                    }
                }
            }
        }
    }
}
