using System;
using System.IO;
using System.Linq;
using Jalmeria.Example;
using Jalmeria.Map;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>
    /// Job 20: the developers' debug scripts, set on their own objects in the level scene of a
    /// survival game as a debug scene would hold them, run by their keys.
    /// </summary>
    public class DebugScriptTests
    {
        [Fact]
        public void ProcGenControlsRegenerateTheMapAtTheChosenSizeAndMoveAndZoomTheirCamera()
        {
            Setup.Survival("1234");
            Camera camera = new GameObject("Debug Camera").AddComponent<Camera>();
            ProcGenRuntimeControls controls = new GameObject("ProcGen Controls").AddComponent<ProcGenRuntimeControls>();
            controls.newMapKeyCodes = Enumerable.Range(0, 7).Select(i => KeyCode.Alpha0 + i).ToArray();
            controls.moveKeyCodes = new[] { KeyCode.I };
            controls.moveDirections = new[] { new Vector2I(0, 1) };
            controls.zoomKeyCodes = new[] { KeyCode.P };
            controls.zoomAmounts = new[] { 0.5f };
            controls.moveAmount = 0.1f;
            controls.mapGenerator = Content.MapGenerator;
            controls.mainCamera = camera;
            controls.stateText = new GameObject("State").AddComponent<Text>();
            LevelMap map = Village.Village.Instance.levelMap;
            string seed = Content.MapGenerator.seed;

            Assert.Empty(Setup.Errors(() =>
            {
                Play.PressKey(KeyCode.Alpha4);
                Engine.PlayFrames(40);
            }));
            Assert.Equal(16, map.size);
            Assert.True(map.gameObject.activeSelf);
            Assert.Equal(16 * 16, map.Cells.GetComponentsInChildren<MapCell>().Length);
            Assert.Contains(map.GetEntities(), e => e.GetComponent<Map.Terrain>() != null);
            Assert.All(map.GetEntities(), e => Assert.True(map.IsValidPosition(e.positionOnMap)));
            Assert.NotEqual(seed, Content.MapGenerator.seed);
            Assert.Equal((100, 4f), (Content.MapGenerator.altitudeAmplitude, Content.MapGenerator.globalSmoothFactor));
            Assert.Equal(Content.MapGenerator.state, controls.stateText.text);

            Play.PressKey(KeyCode.I);
            Play.PressKey(KeyCode.P);
            Assert.Equal((0f, 0.5f, 2.5f), (camera.transform.position.x, camera.transform.position.y, camera.orthographicSize));
        }

        [Fact]
        public void TheAKeyStartsTheWalkAcrossCellsAndThePathTweenAndBPutsTheSpriteBack()
        {
            Setup.Survival("1234");
            LevelMap map = Village.Village.Instance.levelMap;
            GameObject walker = new GameObject("Walker");
            walker.AddComponent<SpriteRenderer>();
            TestAnimMove move = walker.AddComponent<TestAnimMove>();
            move.levelMap = map;
            move.startCellCoords = new Vector2I(10, 10);
            move.directionInCell = new Vector2I(1, 0);
            move.speed = 0.5f;
            move.distBeforeCellChange = 5f;
            GameObject flyer = new GameObject("Flyer");
            flyer.transform.position = new Vector3(1f, 2f, 0f);
            SpriteRenderer sprite = flyer.AddComponent<SpriteRenderer>();
            sprite.color = new Color(1f, 1f, 1f, 0f);
            TestDOTween tween = flyer.AddComponent<TestDOTween>();
            tween.dest = new Vector2(11f, 2f);
            tween.dy = 4f;
            tween.duration = 0.2f;
            Engine.PlayFrames(5);
            Assert.Equal(Vector3.zero, walker.transform.position);
            Assert.Equal(map.GetCell(10, 10).GetCellLineIndex(), walker.GetComponent<SpriteRenderer>().sortingOrder);

            // Half the cell's diagonal (44, -22) a second, over 20 frames of 0.02 s, into the next cell.
            Play.PressKey(KeyCode.A);
            Engine.PlayFrames(19);
            float climb = map.GetCell(11, 10).Altitude - map.GetCell(10, 10).Altitude;
            AssertAt(new Vector3(8.8f, -4.4f + climb, 0f), walker.transform.position);
            Assert.Equal(map.GetCell(11, 10).GetCellLineIndex(), walker.GetComponent<SpriteRenderer>().sortingOrder);
            AssertAt(new Vector3(11f, 2f, 0f), flyer.transform.position);
            Assert.Equal(1f, sprite.color.a);

            Play.PressKey(KeyCode.B);
            Engine.PlayFrames(10);
            Assert.Equal(new Vector3(1f, 2f, 0f), flyer.transform.position);
            Assert.Equal(0f, sprite.color.a);
        }

        [Fact]
        public void KeyActionsRunOnceWhenTheirKeyGoesDownAndOnceWhenItComesUp()
        {
            Setup.Survival("1234");
            GameObject hud = Scenes.Find<UI.Tab.TabSelector>().gameObject;
            GameObject keys = new GameObject("Hold To Hide The HUD");
            ActionOnKeyPress press = keys.AddComponent<ActionOnKeyPress>();
            ActionOnKeyRelease release = keys.AddComponent<ActionOnKeyRelease>();
            press.key = release.key = KeyCode.X;
            int presses = 0, releases = 0;
            press.action = new UnityEngine.Events.UnityEvent();
            press.action.AddListener(() => { presses++; hud.SetActive(false); });
            release.action = new UnityEngine.Events.UnityEvent();
            release.action.AddListener(() => { releases++; hud.SetActive(true); });

            Input.SetKey(KeyCode.X, true);
            Engine.PlayFrames(10);
            Assert.Equal((1, 0, false), (presses, releases, hud.activeSelf));
            Input.SetKey(KeyCode.X, false);
            Engine.PlayFrames(10);
            Assert.Equal((1, 1, true), (presses, releases, hud.activeSelf));
        }

        private static void AssertAt(Vector3 expected, Vector3 actual)
        {
            Assert.Equal((expected.x, expected.y, expected.z), (MathF.Round(actual.x, 3), MathF.Round(actual.y, 3), MathF.Round(actual.z, 3)));
        }

    }
}
