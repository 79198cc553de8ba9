/*
 * Farming details panel used for mines, adding a public ore item type frame field; the farming,
 * messages and animation all come from FarmingBuildingDetails.
 */
using DG.Tweening;
using FMODUnity;
using Jalmeria.Audio;
using Jalmeria.Building;
using Jalmeria.Localization;
using Jalmeria.Map;
using Jalmeria.Save;
using Jalmeria.UI.Material;
using Jalmeria.UI.Time;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using UnityEngine;
using UnityEngine.UI;
using Utility = Jalmeria.Utility;

namespace Jalmeria.UI.Tab.Content
{
    public class MiningBuildingDetails : FarmingBuildingDetails
    {
        public ItemTypeFrame oreItemTypeFrame;
    }
}
