using System.Linq;
using Jalmeria.Map;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalmeria.Example
{
    public static partial class Play
    {
        /// <summary>A key held down for that many frames, then released.</summary>
        public static void HoldKey(KeyCode key, int frames)
        {
            Input.SetKey(key, true);
            Engine.PlayFrames(frames);
            Input.SetKey(key, false);
            Engine.PlayFrame();
        }

        /// <summary>One step of the mouse wheel (positive away from the player), with Ctrl held or not; then frames while the zoom settles.</summary>
        public static void Wheel(float step, bool ctrl = false)
        {
            Input.SetKey(KeyCode.LeftControl, ctrl);
            Input.SetAxis("Mouse ScrollWheel", step);
            Engine.PlayFrame();
            Input.SetAxis("Mouse ScrollWheel", 0);
            Input.SetKey(KeyCode.LeftControl, false);
            Engine.PlayFrames(100);
        }

        /// <summary>
        /// A click of that button on the cell with the map's default tool (no tab open), then the
        /// frame in which the tab selector swaps its panel: the panel shown, or null.
        /// </summary>
        public static TabContent Inspect(Vector2I position, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            TabSelector selector = Scenes.Find<TabSelector>();
            selector.SelectedTabItem = null;
            Engine.PlayFrame();
            ClickCell(position, button);
            Leave(position);
            Engine.PlayFrames(2);
            return selector.AlternativeContent;
        }

        /// <summary>The dry cell nearest the island's centre with nothing on its centre (and, if given, where that holds).</summary>
        public static Vector2I FreeCell(System.Func<Vector2I, bool> where = null)
        {
            LevelMap map = Village.Village.Instance.levelMap;
            Vector2I centre = new Vector2I(map.size / 2, map.size / 2);
            return Enumerable.Range(0, map.size * map.size).Select(i => new Vector2I(i / map.size, i % map.size))
                .Where(p => MapUtility.GetWaterHeight(p, map) == 0 && MapUtility.GetEntityOccupyingCenter(map, p) == null && !map.GetCell(p).IsHoldForInteraction && (where == null || where(p)))
                .OrderBy(p => p.DistanceSquare(centre)).First();
        }

        /// <summary>
        /// An entity of that prefab laid, fading in, on the <see cref="FreeCell"/>, as a landing
        /// raft leaves its empty raft; frames until it shows. Its position.
        /// </summary>
        public static Vector2I PlaceOnMap(MapEntity prefab)
        {
            Vector2I position = FreeCell();
            MapUtility.AddMapEntityWithFadeIn(Object.Instantiate(prefab), Village.Village.Instance.levelMap, position, true, 0.5f);
            Engine.PlayFrames(60);
            return position;
        }
    }
}
