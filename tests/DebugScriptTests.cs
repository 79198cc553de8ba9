/*
 * Exercises the debug scripts in scene 2. Each test loads the title first, then the scene, finds
 * the script objects with Scenes.Find, presses or holds keys, and checks the map, camera, sprites
 * or animator those scripts drive. The procedural-generation controls are tested against their
 * generator's map and camera, and the walker and the tweened sprite against their positions and
 * sort order. Space is shared by two scripts here: the map regeneration and the camera animation
 * both respond to it.
 */
using System;
using Jalmeria.Example;
using Jalmeria.Map;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 20: the developers' debug scripts in the start program's debug scene (2), run by their keys.</summary>
    public class DebugScriptTests
    {
        /// <summary>The debug scene, loaded from the title as the others are.</summary>
        private static void LoadDebugScene()
        {
            Setup.Title();
            // Unity finishes a LoadScene call on a later frame, so frames are played before any of
            // the scene's objects are looked up.
            SceneManager.LoadScene(2);
            Engine.PlayFrames(5);
        }

        [Fact]
        public void ProcGenControlsRegenerateTheMapAtTheChosenSizeAndMoveAndZoomTheirCamera()
        {
            LoadDebugScene();
            ProcGenRuntimeControls controls = Scenes.Find<ProcGenRuntimeControls>();
            ProcGen.MapGenerator generator = controls.mapGenerator;
            LevelMap map = generator.levelMap;
            string seed = generator.seed;
            Camera camera = controls.mainCamera;

            Assert.Empty(Setup.Errors(() =>
            {
                // Alpha5 picks the 32-cell size; the check below expects 32 × 32 = 1024 cells.
                Play.PressKey(KeyCode.Alpha5);
                Engine.PlayFrames(40);
            }));
            Assert.Equal(32, map.size);
            Assert.True(map.gameObject.activeSelf);
            Assert.Equal(32 * 32, map.Cells.GetComponentsInChildren<MapCell>().Length);
            Assert.Contains(map.GetEntities(), e => e.GetComponent<Map.Terrain>() != null);
            Assert.All(map.GetEntities(), e => Assert.True(map.IsValidPosition(e.positionOnMap)));
            // The regenerated map gets a new seed, while the amplitude and smoothing keep the
            // values asserted here.
            Assert.NotEqual(seed, generator.seed);
            Assert.Equal((200, 2f), (generator.altitudeAmplitude, generator.globalSmoothFactor));
            Assert.Equal(generator.state, controls.stateText.text);

            Play.PressKey(KeyCode.UpArrow);
            Play.PressKey(KeyCode.Z);
            // One up press and one zoom press leave the camera at (0, 0.5) with an orthographic
            // size of 2.5.
            Assert.Equal((0f, 0.5f, 2.5f), (camera.transform.position.x, camera.transform.position.y, camera.orthographicSize));

            // The same map again: what the old one held stops with it.
            Assert.Empty(Setup.Errors(() =>
            {
                Play.PressKey(KeyCode.Space);
                Engine.PlayFrames(40);
            }));
        }

        [Fact]
        public void TheAKeyStartsTheWalkAcrossCellsAndThePathTweenAndBPutsTheSpriteBack()
        {
            LoadDebugScene();
            TestAnimMove move = Scenes.Find<TestAnimMove>();
            GameObject walker = move.gameObject;
            GameObject flyer = Scenes.Find<TestDOTween>().gameObject;
            SpriteRenderer sprite = flyer.GetComponent<SpriteRenderer>();
            Assert.Equal(Vector3.zero, walker.transform.position);
            // The walker's sort order follows the line index of the cell it stands on, starting at
            // (8, 8).
            Assert.Equal(move.levelMap.GetCell(8, 8).GetCellLineIndex(), walker.GetComponent<SpriteRenderer>().sortingOrder);

            // Half the cell's diagonal (44, -22) a second, over 20 frames of 0.02 s, into the next cell of the flat map.
            Play.PressKey(KeyCode.A);
            Engine.PlayFrames(19);
            // Worked example: 20 frames × 0.02 s = 0.4 s, and 0.4 × (22, −11) gives (8.8, −4.4).
            AssertAt(new Vector3(8.8f, -4.4f, 0f), walker.transform.position);
            // By then the walker has crossed into cell (9, 8), so its sort order has changed.
            Assert.Equal(move.levelMap.GetCell(9, 8).GetCellLineIndex(), walker.GetComponent<SpriteRenderer>().sortingOrder);
            AssertAt(new Vector3(11f, 2f, 0f), flyer.transform.position);
            // Meanwhile the tweened sprite has reached (11, 2) and is fully opaque.
            Assert.Equal(1f, sprite.color.a);

            Play.PressKey(KeyCode.B);
            Engine.PlayFrames(10);
            // Ten frames after B, the sprite is back at (1, 2) and fully transparent.
            Assert.Equal(new Vector3(1f, 2f, 0f), flyer.transform.position);
            Assert.Equal(0f, sprite.color.a);
        }

        [Fact]
        public void HoldingTheActionKeyHidesTheGeneratorsStateAndReleasingItShowsItAgain()
        {
            LoadDebugScene();
            GameObject state = Scenes.Find<ProcGenRuntimeControls>().stateText.gameObject;

            // The key stays down across all ten frames, and the text is hidden only while it is
            // held.
            Input.SetKey(KeyCode.H, true);
            Engine.PlayFrames(10);
            Assert.False(state.activeSelf);
            Input.SetKey(KeyCode.H, false);
            Engine.PlayFrames(10);
            Assert.True(state.activeSelf);
        }

        [Fact]
        public void SpaceTriggersTheCameraTravellingAnimation()
        {
            LoadDebugScene();
            Animator animator = Scenes.Find<Camera>().GetComponent<Animator>();
            Assert.False(animator.GetBool("TriggerMotion"));

            Play.PressKey(KeyCode.Space);
            // The bool is already set by the frames the key press plays.
            Assert.True(animator.GetBool("TriggerMotion"));
        }

        private static void AssertAt(Vector3 expected, Vector3 actual)
        {
            // Rounding to 3 decimals absorbs float error in the tweened positions. Comparing as
            // tuples reports all three axes on a failure.
            Assert.Equal((expected.x, expected.y, expected.z), (MathF.Round(actual.x, 3), MathF.Round(actual.y, 3), MathF.Round(actual.z, 3)));
        }

    }
}
