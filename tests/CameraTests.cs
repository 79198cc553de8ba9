using System.Linq;
using Jalmeria.Example;
using Jalmeria.Objectives;
using Jalmeria.UI;
using Jalmeria.UI.VillagerUI;
using UnityEngine;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>Job 3, move and zoom the map: the map keys and the mouse wheel, inside the camera's limits.</summary>
    public class CameraTests
    {
        /// <summary>
        /// Read anew on each use, so it always gives the camera of the scene that is currently
        /// loaded.
        /// </summary>
        private static MainCamera Main => MainCamera.Instance;

        /// <summary>
        /// The size the camera shows, as opposed to currentZoomLevelGoal, the size it is heading
        /// for; the zoom tests check both.
        /// </summary>
        private static float Zoom => Main.GetComponent<UnityEngine.Camera>().orthographicSize;

        [Fact]
        public void TheArrowKeysMoveTheMapAndTheWheelZoomsOutAsTheLevelsGoalsAsk()
        {
            Setup.Survival("1234");
            // The level's objectives: move the map, which reveals zoom out.
            ObjectiveManager goals = Village.Village.Instance.objectiveManager;
            goals.Init(Content.CameraGoals);
            // Taken after setup, so the moves below are measured from wherever this seed's game
            // starts the camera.
            Vector3 start = Main.transform.position;

            Play.HoldKey(KeyCode.RightArrow, 10);
            Play.HoldKey(KeyCode.DownArrow, 5);

            // Each frame moves two fifths of a screen height per second: 2 x 200 x 0.02 s.
            Assert.Equal(start.x + 80, Main.transform.position.x, 2);
            Assert.Equal(start.y - 40, Main.transform.position.y, 2);
            Assert.True(goals.IsCompleted(Content.MoveMapGoal));
            Assert.False(goals.IsCompleted(Content.ZoomOutGoal));

            // One step out takes the zoom goal from 200 to 250, a quarter more, which completes
            // the zoom-out objective.
            Play.Wheel(-0.1f);

            Assert.Equal(250, Main.currentZoomLevelGoal);
            Assert.Equal(250, Zoom, 1);
            Assert.True(goals.IsCompleted(Content.ZoomOutGoal));
        }

        [Fact]
        public void WhileTheEscapeMenuIsOpenTheMapKeysAndTheEndTurnKeyDoNothing()
        {
            Setup.Survival("1234");
            Vector3 start = Main.transform.position;
            int turn = Village.Village.Instance.levelMap.calendar.turn;
            Play.OpenEscMenu();

            Play.HoldKey(KeyCode.RightArrow, 10);
            Play.PressKey(KeyCode.Space);
            // Extra frames give any delayed effect of the keys time to show before nothing is
            // asserted to have changed.
            Engine.PlayFrames(300);

            Assert.Equal(start, Main.transform.position);
            Assert.False(UI.Dialog.DialogManager.Instance.confirmDialog.gameObject.activeSelf);
            Assert.Equal(turn, Village.Village.Instance.levelMap.calendar.turn);
        }

        [Fact]
        public void TheCameraStaysInsideItsLimits()
        {
            Setup.Survival("1234");
            CameraLimits limits = CameraLimits.Instance;
            // The map's borders as set up for seed "1234".
            Assert.Equal((-1408, -1386, 1408, 22), (limits.X0, limits.Y0, limits.X1, limits.Y1));

            // Zoomed out, a key held for four seconds crosses the whole island.
            Play.Wheel(-0.1f);
            // Three steps out take the zoom goal 200, 250, 312.5 to 390.625.
            Play.Wheel(-0.1f);
            Play.Wheel(-0.1f);
            Play.HoldKey(KeyCode.LeftArrow, 200);
            Play.HoldKey(KeyCode.UpArrow, 200);
            Assert.Equal(new Vector3(limits.X0, limits.Y1, 0), Main.transform.position);

            Play.HoldKey(KeyCode.RightArrow, 200);
            Play.HoldKey(KeyCode.DownArrow, 200);
            Assert.Equal(new Vector3(limits.X1, limits.Y0, 0), Main.transform.position);

            // A jump to a place outside stops at the border too.
            Main.Center(new Vector3(5000, -300, 0), 0);
            // Only x is past the border and is held at X1; y = -300 lies between Y0 and Y1, so it
            // is kept.
            Assert.Equal(new Vector3(limits.X1, -300, 0), Main.transform.position);
        }

        /// <summary>
        /// A positive count steps in, a negative one steps out. At 200, the closest view, stepping
        /// in changes nothing and nothing is heard. Going out from 200 by quarters, eight steps
        /// reach about 1192, the ninth is held at 1200, and the tenth changes nothing, so nine are
        /// heard.
        /// </summary>
        [Theory]
        [InlineData(1, 200, 0)]
        [InlineData(-1, 250, 1)]
        [InlineData(-2, 312.5f, 2)]
        [InlineData(-10, 1200, 9)]
        public void EachWheelStepZoomsByAQuarterWithinTheBoundsAndOnlyAChangeIsHeard(int steps, float zoom, int heard)
        {
            Setup.Survival("1234");
            int zooms = 0;
            Main.onZoom += () => zooms++;

            for (int i = 0; i < System.Math.Abs(steps); i++)
            {
                Play.Wheel(System.Math.Sign(steps) * 0.1f);
            }

            Assert.Equal(zoom, Main.currentZoomLevelGoal, 2);
            Assert.Equal(zoom, Zoom, 0);
            Assert.Equal(heard, zooms);
            // Back in, step by step, down to the closest view.
            for (int i = 0; i < 12; i++)
            {
                Play.Wheel(0.1f);
            }
            Assert.Equal(200, Main.currentZoomLevelGoal);
        }

        [Fact]
        public void TheWheelWithCtrlSelectsTheNextVillagerInsteadOfZooming()
        {
            Setup.Survival("1234");
            Play.Wheel(-0.1f, ctrl: true);
            Assert.Equal(200, Main.currentZoomLevelGoal);
            Assert.Equal(Village.Village.Instance.Villagers[1], VillagerSelector.Instance.SelectedVillager);
        }

        [Fact]
        public void TheCameraFollowsTheLandingRaftAndTheKeysWaitUntilItHasLanded()
        {
            // Starts from the title menu with three villagers recruited, so the game opens with
            // the landing raft the camera follows.
            Setup.Title();
            SurvivalMenu menu = Scenes.Find<SurvivalMenu>();
            menu.seedInput.text = "1234";
            foreach (Village.Villager villager in Content.Villagers.Take(3))
            {
                Scenes.Find<TeamSelectionPanel>().ToggleCharacterRecruited(villager);
            }
            menu.StartNewGame();
            Assert.True(Engine.PlayUntil(() => MainCamera.Instance != null && Main.FollowedMapEntity != null));
            Map.MapEntity raft = Main.FollowedMapEntity;
            Engine.PlayFrames(20);

            // The raft shows where its sprites stand, not at the map's origin where its object stays.
            Vector3 shown = MainCamera.GetEntityTransform(raft).position;
            Assert.NotEqual(Vector3.zero, shown);
            // While the camera follows the raft, the held key should not pull it away.
            Play.HoldKey(KeyCode.LeftArrow, 10);
            // The camera is where the raft was when the frame began: within a frame's drift of it.
            Assert.InRange(((Vector2)(MainCamera.GetEntityTransform(raft).position - Main.transform.position)).magnitude, 0, 5);

            Play.WaitForLevel();
            Vector3 landed = Main.transform.position;
            Assert.Null(Main.FollowedMapEntity);
            Assert.InRange(landed.y, CameraLimits.Instance.Y0, CameraLimits.Instance.Y1 - 100);
            Play.HoldKey(KeyCode.LeftArrow, 10);
            // After landing the keys move the camera again: 10 frames at zoom 200 give 80 units,
            // as in the first test.
            Assert.Equal(landed.x - 80, Main.transform.position.x, 2);
        }
    }
}
