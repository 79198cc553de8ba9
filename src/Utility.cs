using System;
using System.Collections.Generic;
using System.IO;
using FMOD.Studio;
using Jalmeria.Item;
using Jalmeria.Item.Tool;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Map.Plant;
using Jalmeria.Map.Renderer;
using Jalmeria.Recipe;
using Jalmeria.UI;
using Jalmeria.UI.Material;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Jalmeria
{
    /// <summary>
    /// Shared helpers: arrays, hierarchy and UI chores, villager skills and times, item flights.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Share of a task's time saved per whole skill level.
        /// </summary>
        private const float TIME_BONUS_PER_LEVEL = 0.1f;
        private const float FALL_DURATION = 1.5f;
        private const float FALL_FADE_DELAY = 1.25f;
        private const float DELAY_BETWEEN_FLYING_ITEMS = 0.2f;

        #region Arrays and lists

        public static T[] InitArray<T>(int size, T value)
        {
            T[] array = new T[size];
            Array.Fill(array, value);
            return array;
        }

        /// <summary>
        /// A width by height jagged array, indexed [x][y].
        /// </summary>
        public static T[][] InitArray<T>(int width, int height, T value)
        {
            T[][] array = new T[width][];
            for (int i = 0; i < width; i++)
            {
                array[i] = InitArray(height, value);
            }
            return array;
        }

        /// <summary>
        /// A copy cut or grown to newSize; the added cells hold value.
        /// </summary>
        public static T[] ChangeArraySize<T>(T[] array, int newSize, T value)
        {
            T[] result = InitArray(newSize, value);
            Array.Copy(array, result, Math.Min(array.Length, newSize));
            return result;
        }

        /// <summary>
        /// A null array contains nothing.
        /// </summary>
        public static bool Contains<T>(T[] array, T item)
        {
            return array != null && IndexOf(array, item) >= 0;
        }

        public static int IndexOf<T>(T[] array, T item)
        {
            return Array.IndexOf(array, item);
        }

        public static T[] ListToArray<T>(List<T> list)
        {
            return list.ToArray();
        }

        public static List<T> ArrayToList<T>(this T[] array)
        {
            return new List<T>(array);
        }

        public static void AddAll<T>(List<T> list, IEnumerable<T> items)
        {
            list.AddRange(items);
        }

        /// <summary>
        /// Rotates an [x][y] array by quarter turns, the way building elements turn: one turn
        /// sends (x, y) to (height - 1 - y, x); -1 is the turn back.
        /// </summary>
        public static T[][] RotateRectangleArray<T>(T[][] array, int angle)
        {
            for (int turn = 0; turn < (angle % 4 + 4) % 4; turn++)
            {
                int width = array.Length;
                int height = array[0].Length;
                T[][] rotated = InitArray(height, width, default(T));
                for (int x = 0; x < width; x++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        rotated[height - 1 - y][x] = array[x][y];
                    }
                }
                array = rotated;
            }
            return array;
        }

        /// <summary>
        /// Never negative: -1 modulo 5 is 4.
        /// </summary>
        public static long Modulus(long value, long modulus)
        {
            return (value % modulus + modulus) % modulus;
        }

        #endregion

        #region Objects and hierarchy

        /// <summary>
        /// Destroys at the end of the frame while playing, at once otherwise.
        /// </summary>
        public static void Destroy(GameObject gameObject)
        {
            if (Application.isPlaying)
            {
                Object.Destroy(gameObject);
            }
            else
            {
                Object.DestroyImmediate(gameObject);
            }
        }

        /// <summary>
        /// The clone keeps the original's name, without "(Clone)".
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            T clone = Object.Instantiate(original);
            clone.name = original.name;
            return clone;
        }

        public static void RemoveAllChildren(GameObject parent)
        {
            RemoveChildren(parent.transform, 0);
        }

        public static void RemoveAllChildren(Transform parent)
        {
            RemoveChildren(parent, 0);
        }

        /// <summary>
        /// Removes the children from index firstIndex on. They leave the parent at once, so the
        /// child count and indices are right for the content added in the same frame, and are
        /// switched off first, so none of them runs again at the scene's root.
        /// </summary>
        public static void RemoveChildren(Transform parent, int firstIndex)
        {
            for (int i = parent.childCount - 1; i >= firstIndex; i--)
            {
                Transform child = parent.GetChild(i);
                child.gameObject.SetActive(false);
                child.SetParent(null, false);
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// True when gameObject is drawn over other: it comes later in the hierarchy and does not
        /// contain other. Objects under different roots compare by their roots' order.
        /// </summary>
        public static bool IsAbove(this GameObject gameObject, GameObject other)
        {
            List<Transform> path = GetPathFromRoot(gameObject.transform);
            List<Transform> otherPath = GetPathFromRoot(other.transform);
            int i = 0;
            while (i < path.Count && i < otherPath.Count && path[i] == otherPath[i])
            {
                i++;
            }
            // A child is drawn over its parent.
            if (i == path.Count)
            {
                return false;
            }
            if (i == otherPath.Count)
            {
                return true;
            }
            return path[i].GetSiblingIndex() > otherPath[i].GetSiblingIndex();
        }

        private static List<Transform> GetPathFromRoot(Transform transform)
        {
            List<Transform> path = new List<Transform>();
            for (; transform != null; transform = transform.parent)
            {
                path.Insert(0, transform);
            }
            return path;
        }

        /// <summary>
        /// The components in the children and deeper, leaving out those on gameObject itself.
        /// </summary>
        public static T[] GetComponentsOnlyInChildren<T>(GameObject gameObject, bool includeInactive) where T : Component
        {
            List<T> result = new List<T>();
            foreach (T component in gameObject.GetComponentsInChildren<T>(includeInactive))
            {
                if (component.gameObject != gameObject)
                {
                    result.Add(component);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Keeps the components alive on the map: not destroyed and not about to be.
        /// </summary>
        public static List<T> FilterNonDestroyedMapEntities<T>(this IEnumerable<T> components) where T : Component
        {
            List<T> result = new List<T>();
            foreach (T component in components)
            {
                if (component != null && !component.GetComponent<MapEntity>().MarkedForDestroy)
                {
                    result.Add(component);
                }
            }
            return result;
        }

        /// <summary>
        /// Starts the age of every ChangingWithTime of the entity and its children at turn.
        /// </summary>
        public static void InitChangingWithTimes(this MapEntity mapEntity, int turn)
        {
            foreach (ChangingWithTime changingWithTime in mapEntity.GetComponentsInChildren<ChangingWithTime>(true))
            {
                changingWithTime.appearanceTurn = turn;
            }
        }

        /// <summary>
        /// The stronger the wind, the faster the entity falls.
        /// </summary>
        public static void Fall(Fallable fallable, int direction, float windSpeedMultiplier)
        {
            fallable.FallAndFade(Village.Village.Instance.levelMap, direction,
                FALL_DURATION / windSpeedMultiplier, FALL_FADE_DELAY / windSpeedMultiplier);
        }

        public static void SetBuildingSelected(Building.Building building, bool selected)
        {
            building.GetComponent<MapEntityRenderer>().SetSpecialMaterial(
                selected ? GameConstants.Instance.markedEntityMaterial : GameConstants.Instance.defaultEntityMaterial,
                Village.Village.Instance.levelMap);
        }

        #endregion

        #region Villagers and skills

        /// <summary>
        /// The name of the villager's prefab, translated when a translation has it as key.
        /// </summary>
        public static string GetVillagerDisplayName(Villager villager)
        {
            return LocalizationManager.Instance.GetTranslation(villager.name.Replace("(Clone)", "").Trim());
        }

        public static bool HasTrait(IEnumerable<Villager> villagers, Villager.Trait trait)
        {
            foreach (Villager villager in villagers)
            {
                if (villager.HasTrait(trait))
                {
                    return true;
                }
            }
            return false;
        }

        public static KnownSkill GetKnownSkill(Villager villager, Skill skill)
        {
            foreach (KnownSkill knownSkill in villager.knownSkills)
            {
                if (knownSkill.skill == skill)
                {
                    return knownSkill;
                }
            }
            return null;
        }

        public static float GetProgress(Villager villager, Skill skill)
        {
            return villager.GetProgress(skill);
        }

        /// <summary>
        /// True when no skill is required or the villager's whole level reaches minLevel.
        /// </summary>
        public static bool IsSkilledEnough(Villager villager, SkillRequirement skillRequirement)
        {
            return IsSkilledEnough(villager, skillRequirement.skill, skillRequirement.minLevel);
        }

        public static bool IsSkilledEnough(Villager villager, Skill skill, int minLevel)
        {
            return skill == null || Mathf.FloorToInt(villager.GetProgress(skill)) >= minLevel;
        }

        /// <summary>
        /// The bonus of type T that the skill gives at the villager's whole level, or null.
        /// </summary>
        public static T GetSkillBonus<T>(Skill skill, Villager villager) where T : SkillBonus
        {
            return GetSkillBonus<T>(skill, Mathf.FloorToInt(villager.GetProgress(skill)));
        }

        /// <summary>
        /// The bonus of type T listed for the level in skill.bonusByLevel, or null.
        /// </summary>
        public static T GetSkillBonus<T>(Skill skill, int level) where T : SkillBonus
        {
            if (skill.bonusByLevel == null || level < 0 || level >= skill.bonusByLevel.Length)
            {
                return null;
            }
            foreach (SkillBonus bonus in skill.bonusByLevel[level].skillBonusArray)
            {
                if (bonus is T found)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Each whole skill level takes TIME_BONUS_PER_LEVEL off the time, then the tool factor
        /// scales it; rounded up and never below 1 for a task that takes time. Example: 10 at
        /// level 2 with factor 1 gives 8.
        /// </summary>
        public static int GetRequiredTime(this int requiredTime, float progress, float timeFactor = 1f)
        {
            if (requiredTime <= 0)
            {
                return requiredTime;
            }
            float skillFactor = Mathf.Max(0f, 1f - TIME_BONUS_PER_LEVEL * Mathf.FloorToInt(progress));
            return Mathf.Max(1, Mathf.CeilToInt(requiredTime * skillFactor * timeFactor));
        }

        public static int GetRequiredTime(int requiredTime, Villager villager, Skill skill)
        {
            return GetRequiredTime(requiredTime, villager.GetProgress(skill));
        }

        /// <summary>
        /// Translation key of a skill level name, e.g. "SkillLevel2".
        /// </summary>
        public static string GetSkillLevelKey(int level)
        {
            return "SkillLevel" + level;
        }

        /// <summary>
        /// The date of a turn as the journal shows it, e.g. "Year 1, day 5 (Turn 5)".
        /// </summary>
        public static string GetFullTurnInfoText(int turn)
        {
            LocalizationManager localization = LocalizationManager.Instance;
            return localization.GetTranslation("ReportYearAndDay")
                .Replace("%year%", (turn / 16 + 1).ToString()).Replace("%day%", (turn % 16 + 1).ToString())
                + " (" + localization.GetTranslation("ReportTurn").Replace("%turn%", (turn + 1).ToString()) + ")";
        }

        #endregion

        #region Items

        public static List<ConsumeItemInfo> GetConsumeItemInfoFromRequiredMaterialSelectors(GameObject selectorList, params int[] quantities)
        {
            RequiredMaterialSelector[] selectors = selectorList.GetComponentsInChildren<RequiredMaterialSelector>(true);
            List<ConsumeItemInfo> result = new List<ConsumeItemInfo>();
            for (int i = 0; i < selectors.Length; i++)
            {
                AddConsumeItemInfo(result, selectors[i].GetSelectedFrame(), quantities[i]);
            }
            return result;
        }

        public static List<ConsumeItemInfo> GetConsumeItemInfoFromRequiredMaterialFrames(GameObject frameList, int[] quantities)
        {
            RequiredMaterialFrame[] frames = frameList.GetComponentsInChildren<RequiredMaterialFrame>(true);
            List<ConsumeItemInfo> result = new List<ConsumeItemInfo>();
            for (int i = 0; i < frames.Length; i++)
            {
                AddConsumeItemInfo(result, frames[i], quantities[i]);
            }
            return result;
        }

        /// <summary>
        /// Requirements of quantity 0 (hidden rows) take nothing.
        /// </summary>
        private static void AddConsumeItemInfo(List<ConsumeItemInfo> infos, RequiredMaterialFrame frame, int quantity)
        {
            if (quantity > 0)
            {
                infos.Add(new ConsumeItemInfo { availableItemInfo = frame.GetItemInfo(), quantityToConsume = quantity });
            }
        }

        /// <summary>
        /// Consumes the items, and each stack that this empties flies to the destination's center
        /// and fades out there; stacks that keep a quantity stay in place.
        /// </summary>
        public static void MakeReqItemsFly(MapEntity destination, List<ConsumeItemInfo> consumeItemInfos)
        {
            Vector2I destinationPos = MapUtility.GetCenterPosition(destination);
            float delay = 0f;
            // Emptied stacks must stay on the map until they have flown.
            ItemOnMap.RemoveEntityOnQuantityZero = false;
            try
            {
                foreach (ConsumeItemInfo info in consumeItemInfos)
                {
                    List<ItemInstance> instances = new List<ItemInstance>(info.availableItemInfo.instances);
                    RecipeUtility.ConsumeItems(info.availableItemInfo, info.quantityToConsume);
                    foreach (ItemInstance instance in instances)
                    {
                        if (instance is ItemOnMap itemOnMap && itemOnMap.Quantity <= 0)
                        {
                            itemOnMap.currentlyInUse = true;
                            new FlyingItem(itemOnMap, destinationPos, delay, true);
                            delay += DELAY_BETWEEN_FLYING_ITEMS;
                        }
                    }
                }
            }
            finally
            {
                ItemOnMap.RemoveEntityOnQuantityZero = true;
            }
        }

        public static void UpdateToolHealthSlider(ItemInstance itemInstance, Slider slider)
        {
            ToolInstance tool = itemInstance.GetComponent<ToolInstance>();
            slider.maxValue = tool.maxUses;
            slider.value = tool.remainingUses;
        }

        /// <summary>
        /// The key's text with %remaining% and %max% replaced by the tool's uses.
        /// </summary>
        public static void UpdateToolHealthText(ItemInstance itemInstance, Text text, string key)
        {
            ToolInstance tool = itemInstance.GetComponent<ToolInstance>();
            text.text = LocalizationManager.Instance.GetTranslation(key)
                .Replace("%remaining%", tool.remainingUses.ToString()).Replace("%max%", tool.maxUses.ToString());
        }

        #endregion

        #region UI

        /// <summary>
        /// Hides the tooltips of every displayer under gameObject, inactive ones included, and
        /// cancels those about to appear.
        /// </summary>
        public static void HideToolTips(GameObject gameObject)
        {
            foreach (ToolTipDisplayer displayer in gameObject.GetComponentsInChildren<ToolTipDisplayer>(true))
            {
                displayer.HideToolTip();
            }
        }

        public static void SetRaycastTargets(GameObject gameObject, bool raycastTarget)
        {
            foreach (Graphic graphic in gameObject.GetComponentsInChildren<Graphic>(true))
            {
                graphic.raycastTarget = raycastTarget;
            }
        }

        public static Color ChangeAlpha(Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }

        /// <summary>
        /// Sizes the image to its sprite times the largest whole factor that fits the parent, so
        /// pixels stay square; a sprite bigger than the parent is shrunk to fit.
        /// </summary>
        public static void MakeImageFitParentButNotPixelated(Image image)
        {
            Rect parent = ((RectTransform)image.transform.parent).rect;
            Rect sprite = image.sprite.rect;
            float scale = Mathf.Min(parent.width / sprite.width, parent.height / sprite.height);
            if (scale >= 1f)
            {
                scale = Mathf.FloorToInt(scale);
            }
            image.rectTransform.sizeDelta = new Vector2(sprite.width * scale, sprite.height * scale);
        }

        /// <summary>
        /// Caps the parent's LayoutElement height at maxHeight when the sprite is taller; otherwise
        /// the layout keeps the sprite's own height.
        /// </summary>
        public static void SetParentLayoutElementPreferredHeightIfNeeded(Image image, int maxHeight)
        {
            LayoutElement layoutElement = image.transform.parent.GetComponent<LayoutElement>();
            layoutElement.preferredHeight = image.sprite != null && image.sprite.rect.height > maxHeight ? maxHeight : -1;
        }

        /// <summary>
        /// Brings the scroll position back inside the content after the content changed size.
        /// </summary>
        public static void ValidateScrollRectPosition(ScrollRect scrollRect)
        {
            scrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollRect.verticalNormalizedPosition);
        }

        /// <summary>
        /// A sprite of the whole PNG file at path, or null when there is no such file.
        /// </summary>
        public static Sprite LoadNewSprite(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(path));
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        #endregion

        #region Application

        public static void QuitApplication()
        {
            Application.Quit();
        }

        public static void CopyToClipboard(string text)
        {
            GUIUtility.systemCopyBuffer = text;
        }

        public static bool IsPlaying(EventInstance eventInstance)
        {
            eventInstance.getPlaybackState(out PLAYBACK_STATE state);
            return state != PLAYBACK_STATE.STOPPED;
        }

        #endregion
    }
}
