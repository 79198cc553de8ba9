/*
 * A building is built from child BuildingElementInstance objects, and most of its state comes from
 * the order of those children. SortElements puts first-floor site elements first and the rest in
 * drawing order. Build progress then shows the first elements in that order, and lost structure
 * marks the last damageable ones as damaged. OptimizeElementsPosition moves the elements so their
 * bounds start at the origin, and can rebuild the physics model and crop the constraint grid to
 * match. UpdateFloorCount fills the per-cell floor grid used for wind blocking. Recycling returns
 * a share of the materials, and DestroyBuilding throws the sprites off screen one by one before
 * removing the building from the map.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Jalmeria.UI;
using Jalmeria.Map;
using Jalmeria.Map.Renderer;
using Jalmeria.Map.Wind;
using Jalmeria.Recipe;
using Jalmeria.UI.MapUI;
using Jalmeria.Item;
using Jalmeria.Village;
using Jalmeria.Item.Material;
using Jalmeria.Attribute;
using Jalmeria.Map.Physics;

namespace Jalmeria.Building
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(PhysicsModel))]
    public class Building : MapEntity, IRecyclable, IAffectedByWind, IWindBlocker
    {
        public Building prefab;

        [FieldToSave]
        public int orientation;
        /// <summary>
        /// Build hours needed to finish. IsBeingBuilt, the displayed element count and the recycle
        /// share all compare or divide spentBuildTime against it, and a value of zero makes the
        /// building count as complete.
        /// </summary>
        public int requiredBuildTime;
        [FieldToSave]
        public int spentBuildTime;
        /// <summary>
        /// Number of first-floor site elements that SortElements moved to the front of the
        /// children. They stay visible during construction, and only SortElements resets and sets
        /// this count.
        /// </summary>
        public int usedInSiteElementCount;

        public Sprite icon;
        public ConstructiveProcess buildingProcess;
        public ConstructiveProcess machineryProcess;
        public ConstructiveProcess equipmentProcess;

        /// <summary>
        /// Chosen essence for each material requirement, indexed like the list from
        /// BuildingUtility.GetMaterialRequirements. An entry is only read for a requirement that
        /// has no reference item.
        /// </summary>
        [FieldToSave]
        public MaterialEssence[] buildingChosenEssences;

        public BuildingSiteUIOnMap siteUIOnMap;
        public DamagedBuildingUIOnMap damagedUIOnMap;

        [FieldToSave]
        public int maxThermic;
        [FieldToSave]
        public int maxStructure;

        /// <summary>
        /// Recycling flag, written by SetRecycled and read by IsRecycled.
        /// </summary>
        private bool recycled;

        public SkillRequirement unlockSkillReq;
        public WorkshopRequirement[] unlockWorkshopReqs;

        /// <summary>
        /// Horizontal speed of a flying sprite when wind destroys the building, before the random
        /// factor and the wind multiplier are applied.
        /// </summary>
        public float flyingBuildingSpeed = 1200;

        public enum AllowedRotation : int
        {
            ALL = 0,
            SW_SE = 1,
            NONE = 2
        }


        /// <summary>
        /// Constraint objects for each footprint cell, indexed [x][y]. OptimizeElementsPosition
        /// crops this grid to the element bounds.
        /// </summary>
        public GameObjectArray[] constraints;
        /// <summary>
        /// Highest floor for each footprint cell, indexed [x][y]. UpdateFloorCount rebuilds it and
        /// the wind-blocker methods read it.
        /// </summary>
        public IntArray[] floorCount;
        public AllowedRotation allowedRotation;

        /// <summary>
        /// Setting the structure recomputes which damageable elements use their damaged version,
        /// redraws the renderer, updates the damage stars, and shows the damage UI only while the
        /// structure is below maxStructure. Writing currentStructure directly skips all of this.
        /// </summary>
        [ExposeProperty]
        public int CurrentStructure
        {
            set
            {
                currentStructure = value;
                // The number of damaged elements grows linearly with lost structure over
                // maxStructure - 1 steps and is rounded up. Example: 6 damageable elements with
                // maxStructure 4 give ceil(6/3*2)=4 at structure 2, 0 at structure 4 and 6 at
                // structure 1. A maxStructure of 1 never damages any element.
                int destroyedElementsRelativeCount = maxStructure == 1 ? 0 : Mathf.CeilToInt((float)DamageableInstances.Count / (maxStructure - 1) * (maxStructure - currentStructure));
                for (int i = DamageableInstances.Count - 1; i >= 0; i--)
                {
                    // Elements are marked damaged from the end of the hierarchy order. A count
                    // larger than the list size marks every element.
                    DamageableInstances[i].damaged = i >= DamageableInstances.Count - destroyedElementsRelativeCount;
                }

                // The renderer is redrawn after the flags change, because each element's entity
                // depends on its damaged flag.
                BuildingRenderer renderer = GetComponent<BuildingRenderer>();
                if (renderer != null)
                    renderer.UpdateRenderer(GetComponentInParent<LevelMap>());

                if (damagedUIOnMap != null)
                {
                    damagedUIOnMap.UpdateStars();
                    damagedUIOnMap.gameObject.SetActive(currentStructure < maxStructure);
                }
            }
            get
            {
                return currentStructure;
            }
        }

        public int CurrentThermic
        {
            get
            {
                // Structure ratio times maxThermic, floored. Example: maxThermic 10, maxStructure
                // 4 and structure 3 give floor(7.5)=7. A maxStructure of zero gives 0.
                return maxStructure == 0 ? 0 : Mathf.FloorToInt(((float)maxThermic / maxStructure) * CurrentStructure);
            }
        }

        // Never store the result of this method as the definition of "damageable" may change if elements are updated with new damage states
        private List<BuildingElementInstance> DamageableInstances
        {
            get
            {
                // Inactive elements are included, so damage also applies to elements not yet
                // displayed. Only elements that have a damaged version are counted.
                List<BuildingElementInstance> damageableInstances = new List<BuildingElementInstance>();
                foreach (BuildingElementInstance instance in GetElementInstances(true))
                {
                    if (instance.IsDamageable())
                    {
                        damageableInstances.Add(instance);
                    }
                }
                return damageableInstances;
            }
        }

        /// <summary>
        /// A required time of zero never counts as under construction.
        /// </summary>
        public bool IsBeingBuilt()
        {
            return spentBuildTime < requiredBuildTime;
        }

        public PhysicsModel GetPhysicsModel()
        {
            return GetComponent<PhysicsModel>();
        }

        /// <summary>
        /// Children come back in hierarchy order, which SortElements sets. By default inactive
        /// elements, meaning those not yet displayed, are left out.
        /// </summary>
        public List<BuildingElementInstance> GetElementInstances(bool includeInactive = false)
        {
            List<BuildingElementInstance> instances = new List<BuildingElementInstance>();
            GetComponentsInChildren<BuildingElementInstance>(includeInactive, instances);
            return instances;
        }

        /// <summary>
        /// Only active elements are destroyed, because inactive ones are not requested.
        /// DestroyImmediate removes them at once rather than at the end of the frame.
        /// </summary>
        public void DestroyElements()
        {
            List<BuildingElementInstance> instances = GetElementInstances();
            foreach (BuildingElementInstance instance in instances)
            {
                DestroyImmediate(instance.gameObject);
            }
        }

        /// <summary>
        /// Rect is a value type, so the argument copy is widened and returned as the union.
        /// Example: (0,0,2,1) and (3,0,1,2) give xMin 0, xMax 4, yMin 0 and yMax 2.
        /// </summary>
        private Rect BoundsUnion(Rect bounds, Rect elementRect)
        {
            bounds.xMin = Mathf.Min(bounds.xMin, elementRect.xMin);
            bounds.xMax = Mathf.Max(bounds.xMax, elementRect.xMax);
            bounds.yMin = Mathf.Min(bounds.yMin, elementRect.yMin);
            bounds.yMax = Mathf.Max(bounds.yMax, elementRect.yMax);
            return bounds;
        }

        private Rect GetElementRect(BuildingElementInstance elementInstance)
        {
            // The size comes from the element's current non-snowy entity, so width and height
            // follow its orientation and damaged state.
            return new Rect(elementInstance.relativePosition.x, elementInstance.relativePosition.y, elementInstance.GetEntity(false).physicsModel.Width, elementInstance.GetEntity(false).physicsModel.Height);
        }

        /// <summary>
        /// Caution: PhysicsModel's sizes must match the elements' bounds, otherwise this method may throw an exception.
        /// </summary>
        public void UpdatePhysicsModel()
        {
            // Keeps the model's current size and only rebuilds what it contains.
            PhysicsModel physicsModel = GetPhysicsModel();
            UpdatePhysicsModel(physicsModel.Width, physicsModel.Height);
        }

        /// <summary>
        /// Caution: PhysicsModel's sizes must match the elements' bounds, otherwise this method may throw an exception.
        /// </summary>
        public void UpdatePhysicsModel(int width, int height)
        {
            PhysicsModel physicsModel = GetPhysicsModel();
            // Init resets the model to the given size before the element models are merged in.
            // Each element is placed at its relative position, with floor 1 mapped to level 0.
            physicsModel.Init(width, height);

            List<BuildingElementInstance> instances = GetElementInstances();
            foreach (BuildingElementInstance instance in instances)
            {
                Jalmeria.Map.Physics.Physics.AddModels(physicsModel, instance.GetEntity(false).physicsModel, instance.relativePosition, instance.floor - 1);
            }

            // After merging, every space with the Ground bit also gets the Center bit. Spaces that
            // already have it are left as they are.
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    PhysicalSpace[] spaces = physicsModel.GetSpacesAt(x, y);
                    for (int i = 0; i < spaces.Length; i++)
                    {
                        if ((spaces[i].part & Jalmeria.Map.Physics.Physics.FloorPartEnum.Ground) != 0 && (spaces[i].part & Jalmeria.Map.Physics.Physics.FloorPartEnum.Center) == 0)
                        {
                            spaces[i].part |= Jalmeria.Map.Physics.Physics.FloorPartEnum.Center;
                        }
                    }
                }
            }
        }

        public void OptimizeElementsPosition(bool updatePhysicsModel, bool updateConstraints)
        {
            // Only active elements are measured and moved, so hidden elements keep their
            // positions.
            List<BuildingElementInstance> instances = GetElementInstances();

            Rect bounds;
            // With no elements the bounds are empty and nothing moves. If updates are requested,
            // the model and the constraint grid shrink to size zero.
            if (instances.Count == 0)
                bounds = new Rect(0, 0, 0, 0);
            else
            {
                bounds = GetElementRect(instances[0]);
                for (int i = 1; i < instances.Count; i++)
                {
                    bounds = BoundsUnion(bounds, GetElementRect(instances[i]));
                }
            }

            // Each element is shifted so the bounds start at 0,0. Example: elements at (2,3) sized
            // 2x1 and at (5,3) sized 1x2 give bounds from x 2 to 6 and y 3 to 5, a shift of
            // (-2,-3) and a 4x2 footprint.
            foreach (BuildingElementInstance instance in instances)
            {
                instance.relativePosition.x -= (int)bounds.x;
                instance.relativePosition.y -= (int)bounds.y;
            }

            if (updatePhysicsModel)
            {
                // The physics model takes the size of the bounds, so it matches the moved
                // elements.
                UpdatePhysicsModel((int)bounds.width, (int)bounds.height);
            }

            if (updateConstraints)
            {
                // The old grid is cropped to the bounds window. The bounds still hold the old
                // origin, so the old array must cover that window. With bounds at (2,3) and size
                // 4x2, new cell [0][0] takes old cell [2][3].
                GameObjectArray[] newConstraints = new GameObjectArray[(int)bounds.width];
                for (int x = 0; x < newConstraints.Length; x++)
                {
                    newConstraints[x] = new GameObjectArray();
                    newConstraints[x].values = new GameObject[(int)bounds.height];
                    
                    for (int y = 0; y < newConstraints[x].Length; y++)
                    {
                        newConstraints[x][y] = constraints[x + (int)bounds.x][y + (int)bounds.y];
                    }
                }
                constraints = newConstraints;
            }
        }

        /// <summary>
        /// Stored value behind CurrentStructure, saved with the building. Writing it directly does
        /// not update element damage or the UI.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        [FieldToSave]
        public int currentStructure;

        /// <summary>
        /// Bubble-style sort over the direct children, repeated until a full pass changes nothing.
        /// Each child must carry a BuildingElementInstance. First-floor site elements are moved to
        /// the front and counted. The other elements are swapped in pairs by floor, then by the map
        /// line index of their far corner, then by that corner's x.
        /// </summary>
        public void SortElements()
        {
            usedInSiteElementCount = 0;
            bool sorted;
            do
            {
                sorted = true;
                for (int i = 0; i < transform.childCount; i++)
                {
                    BuildingElementInstance instance1 = transform.GetChild(i).GetComponent<BuildingElementInstance>();
                    if (instance1.buildingElement.usedInSite && instance1.floor == 1)
                    {
                        if (i >= usedInSiteElementCount)
                        {
                            // Moving a child to the front shifts only the earlier children up by
                            // one. Later indices in this pass stay the same, and the moved element
                            // lands inside the counted prefix.
                            instance1.transform.SetAsFirstSibling();
                            usedInSiteElementCount++;

                            sorted = false;
                        }
                    }
                    else if (i < transform.childCount - 1)
                    {
                        BuildingElementInstance instance2 = transform.GetChild(i + 1).GetComponent<BuildingElementInstance>();
                        // The far corner is the element's last covered cell: its position plus its
                        // size minus one on each axis.
                        Vector2I endpoint1 = instance1.relativePosition + new Vector2I(instance1.GetEntity(false).physicsModel.Width - 1, instance1.GetEntity(false).physicsModel.Height - 1);
                        Vector2I endpoint2 = instance2.relativePosition + new Vector2I(instance2.GetEntity(false).physicsModel.Width - 1, instance2.GetEntity(false).physicsModel.Height - 1);
                        int lineIndex1 = MapUtility.GetLineIndex(endpoint1);
                        int lineIndex2 = MapUtility.GetLineIndex(endpoint2);
                        // Lower floors come first. On the same floor, the smaller line index comes
                        // first, then the smaller x. Equal keys never swap, so the loop ends.
                        bool swap = instance1.floor > instance2.floor || (instance1.floor == instance2.floor && (lineIndex1 > lineIndex2 || (lineIndex1 == lineIndex2 && endpoint1.x > endpoint2.x)));
                        if (swap)
                        {
                            instance1.transform.SetSiblingIndex(i + 1);
                            sorted = false;
                        }
                    }
                }
            }
            while (!sorted);
        }

        /// <summary>
        /// Shows as many elements as the current build time allows. Because site elements are
        /// sorted first, they stay visible.
        /// </summary>
        public void UpdateDisplayedElements()
        {
            SetDisplayedElementCount(GetBuiltElementCount(spentBuildTime));
        }

        /// <summary>
        /// Activates the first displayedElementCount children in hierarchy order and hides the
        /// rest. Inactive children are included in the list, so the order stays fixed.
        /// </summary>
        public void SetDisplayedElementCount(int displayedElementCount)
        {
            List<BuildingElementInstance> instances = GetElementInstances(true);
            for (int i = 0; i < instances.Count; i++)
            {
                instances[i].gameObject.SetActive(i < displayedElementCount);
            }
        }

        public int GetBuiltElementCount(int buildTime)
        {
            // With no build time required, the sum reduces to the whole element count.
            if (requiredBuildTime == 0)
                return usedInSiteElementCount + GetElementInstances(true).Count - usedInSiteElementCount;
            // The site elements are always shown, and the rest grow in proportion to build time
            // using integer division. Example: 2 site elements and 10 others at time 3 of 4 gives
            // 2+30/4=9. A builder's doubled hours can pass the required time: all are then built.
            return usedInSiteElementCount + (GetElementInstances(true).Count - usedInSiteElementCount) * Mathf.Min(buildTime, requiredBuildTime) / requiredBuildTime;
        }

        /// <summary>
        /// State shared by DestroyBuilding and the DestroySprite chain: the sprites to throw, the
        /// index of the next one (counting down), and the wind multiplier that speeds everything
        /// up.
        /// </summary>
        int destroyIndex;
        List<SpriteRenderer> spriteRenderers;

        float windSpeedMultiplier;

        /// <summary>
        /// Plays the destruction sound, collects the building's sprites from the renderer and
        /// starts launching them, beginning with the last one.
        /// </summary>
        public void DestroyBuilding(float windSpeedMultiplier)
        {
            FMODUnity.RuntimeManager.PlayOneShot(buildingProcess.buildingDestroyedSound);
            this.windSpeedMultiplier = windSpeedMultiplier;
            BuildingRenderer buildingRenderer = GetComponent<BuildingRenderer>();
            spriteRenderers = buildingRenderer.GetSprites(Village.Village.Instance.levelMap);
            destroyIndex = spriteRenderers.Count - 1;
            DestroySprite();
        }

        private void DestroySprite()
        {
            SpriteRenderer spriteRenderer = spriteRenderers[destroyIndex];
            // Each sprite heads to a point past CameraLimits.X0 on the left, somewhat above its
            // starting height.
            Vector3 flyingTargetPos = new Vector3(CameraLimits.Instance.X0 - 88, spriteRenderer.transform.position.y + Random.Range(80, 125));
            // Horizontal flight time is the distance divided by flyingBuildingSpeed, varied by a
            // factor of 0.8 to 1.25 and divided by the wind multiplier. Example: 1200 units at
            // speed 1200, with factor 1 and multiplier 2, take 0.5 seconds.
            Tweener tweener = spriteRenderer.transform.DOMoveX(flyingTargetPos.x, (spriteRenderer.transform.position.x - flyingTargetPos.x) / flyingBuildingSpeed * Random.Range(0.8f, 1.25f) / windSpeedMultiplier).SetEase(Ease.Linear);
            spriteRenderer.transform.DOMoveY(flyingTargetPos.y, 0.75f / windSpeedMultiplier).SetEase(Ease.InSine);
            // The spin loops forever, so it keeps going after the sprite arrives.
            spriteRenderer.transform.DORotate(new Vector3(0.0f, 0.0f, 360.0f), 5f * Random.Range(0.8f, 1.25f) / windSpeedMultiplier, RotateMode.FastBeyond360).SetLoops(-1);
            destroyIndex--;
            // Launches are staggered through Invoke by method name, so the method must stay named
            // DestroySprite. The building is removed when the horizontal move of the last launched
            // sprite completes.
            if (destroyIndex >= 0)
            {
                Invoke("DestroySprite", UnityEngine.Random.Range(0.08f, 0.125f) / windSpeedMultiplier);
            }
            else
            {
                tweener.OnComplete(RemoveBuildingFromMap);
            }
        }

        private void RemoveBuildingFromMap()
        {
            BuildingUtility.RemoveBuildingFromMap(this, Village.Village.Instance.levelMap);
        }

        public Item.Item GetChosenMaterialItem(int i)
        {
            // i is the index into both the material requirement list and buildingChosenEssences.
            MaterialRequirement materialReq = BuildingUtility.GetMaterialRequirements(this)[i];
            if (materialReq.referenceItem)
            {
                return materialReq.item;
            }
            else
            {
                // Without a reference item, the material is looked up by the requirement's
                // category and the essence chosen for that slot.
                return Database.Instance.FindMaterial(materialReq.category, buildingChosenEssences[i], true).GetComponent<Item.Item>();
            }
        }

        public SkillRequirement GetRecycleSkillRequirement()
        {
            return GameConstants.Instance.recycleBuildingSkillRequirement;
        }

        public int GetRecycleTime()
        {
            // requiredBuildTime times the built share reduces to spentBuildTime. That is scaled by
            // the recycle factor, rounded up and kept at 1 or more. Example: 10 spent hours with
            // factor 0.5 give 5, and 0 spent hours give 1.
            return Mathf.Max(1, Mathf.CeilToInt(requiredBuildTime * ((float)spentBuildTime / requiredBuildTime) * GameConstants.Instance.RecycleBuildingTimeFactor));
        }

        public MapEntity GetEntityAfterRecycling()
        {
            // Returns null, so no entity is given to take the building's place after recycling.
            return null;
        }

        public HarvestProduct[] GetRecycleProducts()
        {
            List<MaterialRequirement> materialRequirements = BuildingUtility.GetMaterialRequirements(this);
            // The built share returns a base percentage plus a percentage scaled by remaining
            // structure; the unbuilt share is fully returned. Example: half built, 50% plus 30%,
            // structure 2/4 gives 0.5*(0.5+0.15)+0.5=0.825. A zero build time counts as built.
            float builtShare = requiredBuildTime == 0 ? 1f : (float)spentBuildTime / requiredBuildTime;
            float factor = builtShare *
                           (GameConstants.Instance.buildingAlwaysRecycledPercentage + GameConstants.Instance.buildingRecycledAccordingToStructPercentage * (maxStructure == 0 ? 1 : (float)currentStructure / maxStructure)) + /* used portion */
                           (1 - builtShare); /* wasted portion */

            List<HarvestProduct> recycledItems = new List<HarvestProduct>();
            for (int i = 0; i < materialRequirements.Count; i++)
            {
                // Quantities are rounded and zero results are dropped. Example: 4 units with
                // factor 0.825 give 3.3, which is returned as 3.
                int quantity = Mathf.RoundToInt(materialRequirements[i].quantity * factor);
                if (quantity > 0)
                {
                    HarvestProduct recycledItem = new HarvestProduct();
                    // The product is the map entity of the material chosen for the same
                    // requirement index.
                    recycledItem.itemEntity = GetChosenMaterialItem(i).mapEntity.GetComponent<ItemOnMap>();
                    recycledItem.quantity = quantity;
                    recycledItems.Add(recycledItem);
                }
            }

            return Utility.ListToArray(recycledItems);
        }

        public void SetRecycled(bool recycled)
        {
            this.recycled = recycled;
        }

        public bool IsRecycled()
        {
            return recycled;
        }

        public string GetRecycledSound()
        {
            return buildingProcess.buildingRecycledSound;
        }


        public int GetRecycleRequiredToolUses()
        {
            return 1;
        }

        public bool IsDamaged()
        {
            return currentStructure < maxStructure;
        }

        public void UpdateDamagedElements()
        {
            // Reassigning the property runs its setter again, so the damage flags, the renderer
            // and the damage UI are recomputed from the current element list.
            CurrentStructure = CurrentStructure;
        }

        //----------------------
        // floorCount handling
        //----------------------
        public void UpdateFloorCount()
        {
            // The grid is reset to zeros at the physics model's current size, and every element
            // footprint must fit inside it.
            floorCount = IntArray.RealArrayToFakeArray(Utility.InitArray<int>(physicsModel.Width, physicsModel.Height, 0));
            // assumes that all the floors below are constructed
            List<BuildingElementInstance> instances = GetElementInstances();
            // Only active elements count, and each cell keeps the highest floor of any element
            // covering it. Example: with firstFloor 1, elements on floors 1 and 2 over the same
            // cell leave 2.
            foreach (BuildingElementInstance instance in instances)
            {
                for (int x = 0; x < instance.GetEntity(false).physicsModel.Width; x++)
                {
                    for (int y = 0; y < instance.GetEntity(false).physicsModel.Height; y++)
                    {
                        // The offset firstFloor - 1 is added to the instance's floor only, as the
                        // values already written include it.
                        floorCount[instance.relativePosition.x + x][instance.relativePosition.y + y] = Mathf.Max(
                            instance.floor + firstFloor - 1,
                            floorCount[instance.relativePosition.x + x][instance.relativePosition.y + y]
                            );
                    }
                }
            }
        }
        //----------------------
        //----------------------



        // implementation of IWindBlocker
        public int GetResistance()
        {
            // Wind resistance comes from the building's constructive process.
            return buildingProcess.windResistance;
        }

        public int GetFloorCount(int x, int y)
        {
            return floorCount[x][y];
        }

        public bool[] GetBlockedFloors(int x, int y)
        {
            // Every floor up to the cell's floor count is reported as blocked. Example: a count of
            // 3 gives three true entries, and a count of 0 gives an empty array.
            return Utility.InitArray<bool>(floorCount[x][y], true);
        }

        public string GetName()
        {
            return gameObject.name;
        }

        public bool HasSurpriseContent()
        {
            return false;
        }

        public void GenerateSurpriseContent() {}
    }
}
