/*
 * Runs each turn's eating and sleeping for a village's villagers and turns the results into stat
 * changes. ConsumeFood shares out the village's food, and Rest looks at each villager's dwelling,
 * roommates and traits. Both of them only append VillagerModifier entries to each villager's
 * modifiers list. ApplyModifiers later reads that list to set health and the turn's produced time,
 * adding one health-band modifier of its own. GetFoodNeedsQuantity and GetEatExplanationTexts
 * expose the same eating rules for display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalmeria.Building;
using Jalmeria.Journal;
using Jalmeria.Recipe;

namespace Jalmeria.Village
{
    public static class EatAndRestUtil
    {

        /// <summary>
        /// Food is shared round-robin. Each pass gives one unit to every villager still below both
        /// their maximum and their full-stomach threshold, so scarce food spreads evenly before
        /// anyone gets seconds. For example, with three villagers who can each eat 3 and 4 units in
        /// stock, pass one feeds everyone and leaves 1 unit. Pass two feeds only the first villager
        /// and empties the stock, so the villagers end with 2, 1 and 1.
        /// </summary>
        public static void ConsumeFood(Village village)
        {
            var villagers = village.Villagers;
            var foodQty = village.GetAvailableFoodQuantity(out var availableFoodItems);
            var foodConsumptionDatas = new FoodConsumptionData[villagers.Count];
            var hasCook = HasCook(village);
            for (var i = 0 ; i < villagers.Count ; i++)
            {
                foodConsumptionDatas[i] = new FoodConsumptionData(villagers[i], hasCook);
            }
            // end stays true after a pass unless some villager can still take another unit. A pass
            // in which nobody ate therefore also ends the loop, which covers an empty villager
            // list.
            var end = false;
            var totalConsumed = 0;
            while (!end && foodQty > 0)
            {
                end = true;
                for (var i = 0 ; i < villagers.Count && foodQty > 0 ; i++)
                {
                    if (foodConsumptionDatas[i].eatenQty < foodConsumptionDatas[i].maxQuantityEaten
                        && foodConsumptionDatas[i].eatenQty < foodConsumptionDatas[i].fullStomachThreshold)
                    {
                        foodConsumptionDatas[i].eatenQty++;
                        foodQty--;
                        totalConsumed++;
                        if (foodConsumptionDatas[i].eatenQty < foodConsumptionDatas[i].maxQuantityEaten
                            && foodConsumptionDatas[i].eatenQty < foodConsumptionDatas[i].fullStomachThreshold)
                        {
                            end = false;
                        }
                    }
                }
            }
            // Only the total is removed from stock, once the loop is done, and listeners are
            // notified a single time.
            RecipeUtility.ConsumeItems(availableFoodItems, totalConsumed);
            if (village.onVillageItemsChanged != null)
            {
                village.onVillageItemsChanged();
            }
            // Eating nothing, including when there was no food at all, gives the starving
            // modifier. Reaching the full-stomach threshold exactly gives the full modifier. A
            // villager whose maximum is below the threshold stops early and gets neither.
            for (var i = 0 ; i < villagers.Count ; i++)
            {
                if (foodConsumptionDatas[i].eatenQty == 0)
                {
                    AddModifier(villagers[i], GameConstants.Instance.starvingModifier);
                }
                else if (foodConsumptionDatas[i].eatenQty == foodConsumptionDatas[i].fullStomachThreshold)
                {
                    AddModifier(villagers[i], GameConstants.Instance.fullStomachModifier);
                }
            }
        }

        private static bool HasCook(Village village)
        {
            return Utility.HasTrait(village.Villagers, Villager.Trait.Cook);
        }

        /// <summary>
        /// Glutton and LittleBelly cancel out when both are present. With a default of 3, a glutton
        /// gets 4 and a LittleBelly villager gets 2.
        /// </summary>
        private static int GetMaxQuantityEaten(Villager villager)
        {
            var maxQty = GameConstants.Instance.defaultMaxQuantityEaten;
            if (villager.HasTrait(Villager.Trait.Glutton))
            {
                maxQty += 1;
            }
            if (villager.HasTrait(Villager.Trait.LittleBelly))
            {
                maxQty -= 1;
            }
            return maxQty;
        }

        /// <summary>
        /// The threshold starts from the same default as the maximum, and a cook in the village
        /// lowers it by one. With a default of 3, a LittleBelly villager can eat 2 but needs 3
        /// without a cook, so is never full; with a cook they need only 2. A glutton can eat 4 and
        /// is full at 4, or at 3 with a cook.
        /// </summary>
        private static int GetFullStomachQuantity(Villager villager, bool hasCook)
        {
            var fullNeeded = GameConstants.Instance.defaultMaxQuantityEaten;
            if (hasCook)
            {
                fullNeeded -= 1;
            }
            if (villager.HasTrait(Villager.Trait.Glutton))
            {
                fullNeeded += 1;
            }
            return fullNeeded;
        }

        /// <summary>
        /// Each modifier is kept at most once per villager. A duplicate is not added and only logs
        /// a warning.
        /// </summary>
        private static void AddModifier(Villager villager, VillagerModifier modifier)
        {
            if (!villager.modifiers.Contains(modifier))
            {
                villager.modifiers.Add(modifier);
            }
            else
            {
                Debug.LogWarning("Trying to add modifier that's already in the list of this character");
            }
        }

        /// <summary>
        /// For each villager, one modifier is applied for where they slept, and then the trait and
        /// roommate modifiers stack on top of it independently, so one villager can collect several
        /// in a turn.
        /// </summary>
        public static void Rest(Village village)
        {
            var villagers = village.Villagers;
            for (var i = 0 ; i < villagers.Count ; i++)
            {
                var quality = GetRestQuality(villagers[i], village);
                // Quality 0 means there is no dwelling or the dwelling has zero comfort. Only the
                // first matching trait in this chain applies, so WellClothed overrides
                // ColdSensitive, FragileHealth and Fearful.
                if (quality == 0)
                {
                    if (villagers[i].HasTrait(Villager.Trait.WellClothed))
                    {
                        AddModifier(villagers[i], GameConstants.Instance.wellClothedOutdoorSleepingModifier);
                    }
                    else if (villagers[i].HasTrait(Villager.Trait.ColdSensitive))
                    {
                        AddModifier(villagers[i], GameConstants.Instance.coldSensitiveOutdoorSleepingModifier);
                    }
                    else if (villagers[i].HasTrait(Villager.Trait.FragileHealth))
                    {
                        AddModifier(villagers[i], GameConstants.Instance.fragileHealthOutdoorSleepingModifier);
                    }
                    else if (villagers[i].HasTrait(Villager.Trait.Fearful))
                    {
                        AddModifier(villagers[i], GameConstants.Instance.fearfulOutdoorSleepingModifier);
                    }
                    else
                    {
                        AddModifier(villagers[i], GameConstants.Instance.outdoorSleepingModifier);
                    }

                    // The event is raised on the Village singleton, not on the village passed in,
                    // once per villager who sleeps outdoors.
                    if (Village.Instance.onSleepOutdoors != null)
                    {
                        Village.Instance.onSleepOutdoors();
                    }
                }

                else if (quality == 2)
                {
                    // Only comfort 2 earns this bonus; any other non-zero comfort adds no sleep
                    // modifier.
                    AddModifier(villagers[i], GameConstants.Instance.goodSleepModifier);
                }

                var cosleepers = FindCosleepers(village, villagers[i]);
                if (villagers[i].HasTrait(Villager.Trait.Insomniac))
                {
                    AddModifier(villagers[i], GameConstants.Instance.insomniacModifier);
                }
                // Noisy villagers are not bothered by noisy roommates. Asocial and Social below
                // react to any roommate at all, and a villager with both traits gets both
                // modifiers.
                if (!villagers[i].HasTrait(Villager.Trait.Noisy) && Utility.HasTrait(cosleepers, Villager.Trait.Noisy))
                {
                    AddModifier(villagers[i], GameConstants.Instance.sleepingWithNoisyVillagerModifier);
                }
                if (villagers[i].HasTrait(Villager.Trait.Asocial) && cosleepers.Count > 0)
                {
                    AddModifier(villagers[i], GameConstants.Instance.asocialModifier);
                }
                if (villagers[i].HasTrait(Villager.Trait.Social) && cosleepers.Count > 0)
                {
                    AddModifier(villagers[i], GameConstants.Instance.socialModifer);
                }
                if (villagers[i].HasTrait(Villager.Trait.LongSleeper))
                {
                    AddModifier(villagers[i], GameConstants.Instance.longSleeperModifier);
                }
            }
        }

        /// <summary>
        /// Returns the comfort of the villager's dwelling, or 0 when the village returns no
        /// dwelling for them.
        /// </summary>
        private static int GetRestQuality(Villager villager, Village village)
        {
            var dwelling = village.GetDwelling(villager);
            return dwelling == null ? 0 : dwelling.comfort;
        }

        /// <summary>
        /// Each villager's turn is recomputed from scratch: produced time restarts at the base
        /// value, and then every stored modifier adds its health and time deltas. The health-band
        /// check runs on the unclamped sum. Health is then clamped to 0..maxHealth, and time to
        /// 0..villagerMaxActionTimePerTurn, and actionTime gets the same clamped time. The report
        /// entry is looked up by the same index, so villagerReportDatas must line up with the
        /// villagers list.
        /// </summary>
        public static void ApplyModifiers(List<Villager> villagers, TurnReportData turnReportData)
        {
            for (var i = 0 ; i < villagers.Count ; i++)
            {
                var villager = villagers[i];
                villager.turnProducedTime = GameConstants.Instance.baseProducedTime;
                foreach (var modifier in villager.modifiers)
                {
                    ApplyModifier(villager, modifier);
                }
                AddAndApplyHealthModifiers(villager);
                villager.currentHealth = Mathf.Min(villager.maxHealth, Mathf.Max(0, villager.currentHealth));
                villager.actionTime
                    = villager.turnProducedTime
                    = Mathf.Min(GameConstants.Instance.villagerMaxActionTimePerTurn, Mathf.Max(0, villager.turnProducedTime));
                if (turnReportData != null)
                {
                    turnReportData.villagerReportDatas[i].producedTime = villagers[i].turnProducedTime;
                }
            }
        }

        private static void ApplyModifier(Villager villager, VillagerModifier modifier)
        {
            villager.currentHealth += modifier.healthModifier;
            villager.turnProducedTime += modifier.timeModifier;
        }

        /// <summary>
        /// The summed health is checked against the low threshold first, so low wins if both match.
        /// The chosen modifier is stored for later turns and also applied at once, so it counts
        /// this turn too.
        /// </summary>
        private static void AddAndApplyHealthModifiers(Villager villager)
        {
            VillagerModifier modifier = null;
            if (villager.currentHealth <= GameConstants.Instance.lowHealthThreshold)
            {
                modifier = GameConstants.Instance.lowHealthModifier;
            }
            else if (villager.currentHealth >= GameConstants.Instance.highHealthThreshold)
            {
                modifier = GameConstants.Instance.highHealthModifier;
            }
            if (modifier != null)
            {
                AddModifier(villager, modifier);
                ApplyModifier(villager, modifier);
            }
        }

        /// <summary>
        /// Collects the other residents of the same dwelling, skipping the villager itself and
        /// empty slots. The list is empty for a villager without a dwelling.
        /// </summary>
        private static List<Villager> FindCosleepers(Village village, Villager villager)
        {
            var cosleepers = new List<Villager>();
            var dwelling = village.GetDwelling(villager);
            if (dwelling != null)
            {
                foreach (var resident in dwelling.villagers)
                {
                    if (resident != villager && resident != null)
                    {
                        cosleepers.Add(resident);
                    }
                }
            }
            return cosleepers;
        }

        /// <summary>
        /// Builds the localized lines that explain a villager's food allowance: a base line of +2,
        /// +1 for Glutton, and -1 for either LittleBelly or a cook. Because LittleBelly takes the
        /// first branch, a LittleBelly villager in a village with a cook shows no cook line.
        /// Without a cook, that villager gets an extra warning text.
        /// </summary>
        public static List<string> GetEatExplanationTexts(Village village, Villager villager)
        {
            var texts = new List<string>();
            texts.Add(GetDetailString(2, "TimeVariationDetailsBase"));
            if (villager.HasTrait(Villager.Trait.Glutton))
            {
                texts.Add(GetDetailString(1, Villager.Trait.Glutton));
            }
            if (villager.HasTrait(Villager.Trait.LittleBelly))
            {
                texts.Add(GetDetailString(-1, Villager.Trait.LittleBelly));
                if (!HasCook(village))
                {
                    texts.Add(Localization.LocalizationManager.Instance.GetTranslation("LittleBellyRequiresCook"));
                }
            }
            else if (HasCook(village))
            {
                texts.Add(GetDetailString(-1, "CookInVillage"));
            }
            return texts;
        }

        /// <summary>
        /// Looks up the trait's name key in the TraitName category, then formats it like any other
        /// cause key.
        /// </summary>
        private static string GetDetailString(int qty, Villager.Trait trait)
        {
            return GetDetailString(qty, Localization.LocalizationManager.Instance.GetKey(trait.ToString(), Localization.LocalizationManager.TranslationCateg.TraitName));
        }

        /// <summary>
        /// %qty% gets an explicit plus sign for positive values; negatives keep their own minus and
        /// zero stays 0. %cause% gets the translation of causeKey.
        /// </summary>
        private static string GetDetailString(int qty, string causeKey)
        {
            return Localization.LocalizationManager.Instance.GetTranslation("HealthVariationDetail")
                .Replace("%qty%", (qty > 0 ? "+" : string.Empty) + qty)
                .Replace("%cause%", Localization.LocalizationManager.Instance.GetTranslation(causeKey));
        }

        /// <summary>
        /// Uses the same cap that ConsumeFood stops at: the smaller of the maximum and the
        /// full-stomach threshold. With a default of 3, this is 2 for a LittleBelly villager
        /// whether or not there is a cook.
        /// </summary>
        public static int GetFoodNeedsQuantity(Villager villager, Village village)
        {
            var foodConsumptionData = new FoodConsumptionData(villager, HasCook(village));
            return Mathf.Min(foodConsumptionData.maxQuantityEaten, foodConsumptionData.fullStomachThreshold);
        }


        /// <summary>
        /// Working state for one villager during ConsumeFood. Both limits are fixed at
        /// construction, and eatenQty counts up from zero.
        /// </summary>
        public class FoodConsumptionData
        {
            public int maxQuantityEaten;
            public int fullStomachThreshold;
            public int eatenQty;

            public FoodConsumptionData(Villager villager, bool villageHasCook)
            {
                maxQuantityEaten = EatAndRestUtil.GetMaxQuantityEaten(villager);
                fullStomachThreshold = EatAndRestUtil.GetFullStomachQuantity(villager, villageHasCook);
                eatenQty = 0;
            }
        }
    }
}
