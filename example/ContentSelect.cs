using Jalmeria.Map;
using Jalmeria.Objectives;
using Jalmeria.UI;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using UnityEngine.UI;
using Part = Jalmeria.Map.Physics.Physics.FloorPartEnum;

namespace Jalmeria.Example
{
    /// <summary>
    /// Moving the map and inspecting it: the camera's limits around the island, the goals that
    /// watch the camera, a raft at anchor that a click inspects (it sails once the map has been
    /// looked over), and the details panels of a hand-sown seed and of such an entity.
    /// </summary>
    public static partial class Content
    {
        /// <summary>Goals of a level's objective list: move the map, then (revealed by it) zoom out.</summary>
        public static Objective MoveMapGoal, ZoomOutGoal;
        /// <summary>The two camera goals as a level's objective list.</summary>
        public static ObjectiveList CameraGoals;
        /// <summary>A special action entity: the raft at anchor, ready to sail once the map was moved.</summary>
        public static MapEntity AnchoredRaft;

        /// <summary>Centre and size of the camera's limits: the whole of a 32-cell island with a cell to spare.</summary>
        public const int LimitsY = -682, LimitsWidth = 2816, LimitsHeight = 1408;

        static partial void BuildSelection()
        {
            MoveMapGoal = Scenes.Prefab<MoveMapObjective>("Move the Map", o => o.textKey = "ObjectiveMoveMap");
            ZoomOutGoal = Scenes.Prefab<DezoomObjective>("Zoom Out", o =>
            {
                o.textKey = "ObjectiveZoomOut";
                o.requirements = new[] { MoveMapGoal };
            });
            CameraGoals = Scenes.Prefab<ObjectiveList>("Camera Goals", l => l.objectives = new[] { MoveMapGoal, ZoomOutGoal });
            AnchoredRaft = Entity<MapEntity>("Anchored Raft", 1, Part.Center, go =>
            {
                Simple(go);
                SpecialActionEntity entity = go.AddComponent<SpecialActionEntity>();
                entity.objectivesToBeCompleted = new[] { MoveMapGoal };
                entity.titleKey = "AnchoredRaftTitle";
                entity.description1Key = "AnchoredRaftWaiting";
                entity.description2Key = "AnchoredRaftReady";
                entity.actionButtonKey = "SetSail";
            });
        }

        /// <summary>The level's camera limits, centred below the island's top corner.</summary>
        public static void CameraLimits(CameraLimits limits)
        {
            limits.transform.position = new Vector3(0, LimitsY, 0);
            limits.width = LimitsWidth;
            limits.height = LimitsHeight;
        }

        /// <summary>The hand-sown seed's panel: its preview in a laid-out frame, and its own plant details whose lines' images name the next stage.</summary>
        public static void SeedDetails(HandSownSeedDetails details)
        {
            details.gameObject.AddComponent<RectTransform>();
            GameObject preview = new GameObject("Preview");
            preview.transform.SetParent(details.transform, false);
            preview.AddComponent<RectTransform>();
            preview.AddComponent<LayoutElement>();
            details.image = Scenes.Parts<Image>(preview.transform, 1)[0];
            details.plantDetails = PlantDetails(details, "Seed Details Line");
        }
    }
}
