/*
 * Drives the night animation between turns and the season wheel dial. StartAnimation stores the
 * storm data, disables the turn button and starts several DOTween animations that run in parallel:
 * the sun button spin, the moon, the wheel step and a timing sequence. That sequence either
 * performs the next turn and then re-enables the button, or declares the game lost for a missed
 * deadline. An optional sequence starts the storm. The tweens in tweenList share one time scale,
 * which StartStorm lowers and the storm's completion callback restores.
 */
using DG.Tweening;
using Jalmeria.Building;
using Jalmeria.Storm;
using Jalmeria.UI.VillagerUI;
using Jalmeria.Village;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalmeria.Journal;

namespace Jalmeria.UI
{
    public class TurnComponent : MonoBehaviour
    {
        /// <summary>
        /// Singleton; the instance that ran Awake last wins.
        /// </summary>
        private static TurnComponent instance;

        public Button button;
        public Text turnCountText;
        public Image moon;
        public Transform seasonWheelRotationTransform;
        public Transform stormWarningsParent;
        public StormWarning stormWarningPrefab;

		/// <summary>
		/// Durations are in seconds and the rotation fields in degrees.
		/// </summary>
		public float nightDuration = 5;
        public float sunButtonFirstMoveDuration = 1;
		public float sunButtonFirstMoveDurationBis = 1;
        public float sunButtonPauseDuration = 1;
        public float moonButtonMoveDuration = 4;
        public float moonButtonMoveDurationBis = 3;
        public float timeBeforeNextTurn = 4.75f;
        public float sunButtonRotationT0 = 0;
        public float sunButtonRotationT1 = 90;
        public float sunButtonRotationT2 = 360;
        public float bigWheelRotationT0 = 0;
        public float bigWheelRotationT1 = 180;
        public float smallWheelRotationT0 = 360;
        public float smallWheelRotationT1 = 0;
        public float moonRotationT0 = 90;
        public float moonRotationT1 = 450;
        public float moonRotationT1Bis = 270;
        public float stormStartTime = 5.3f;
        public float missedDeadlineWheelRotationFactor = 0.6f;
        public float missedDeadlineWheelRotationDuration = 3;
        public float timeBeforeGameOverMissedDeadline = 3;
        public float timeScaleTweenDuration = 3;

        private float OneDaySeasonRotation
        {
            // 22.5 degrees per day means one full wheel turn covers 16 days.
            get { return 22.5f; }
        }

        private float timeScale = 1;
        private List<Tween> tweenList;
        private AbstractStorm storm;
        private List<Sprite> damagedBuildingIcons;
        private List<Building.Building> destroyedBuildingPrefabs;

        public static TurnComponent Instance
        {
            get { return instance; }
        }

        void Awake()
        {
            instance = this;
        }

        public void UpdateSeasonWheelRotation()
        {
            // The wheel turns negatively: day 4 gives -90 degrees.
            seasonWheelRotationTransform.localRotation = Quaternion.Euler(0, 0, -Jalmeria.Village.Village.Instance.levelMap.calendar.DayOfYear * OneDaySeasonRotation);
        }

        public void UpdateStormIndicators()
        {
            Utility.RemoveAllChildren(stormWarningsParent);

            var plannedStormsDistance = LevelController.Instance.PlannedStormsDistance;

            foreach(int distance in plannedStormsDistance)
            {
                // Only storms from 3 days ago up to 8 days ahead get a warning.
                if(distance > -4 && distance <= 8)
                {
                    var stormWarning = Instantiate(stormWarningPrefab, stormWarningsParent, false);
                    // Example: turn 10 and distance 2 give (10 + 1 + 2 - 0.5) * 22.5 = 281.25
                    // degrees.
                    stormWarning.transform.localEulerAngles = new Vector3(0, 0, (Jalmeria.Village.Village.Instance.levelMap.calendar.turn + 1 + distance - 0.5f) * OneDaySeasonRotation);
                    // Only the storm at distance 0 flickers.
                    stormWarning.SetFlickering(distance == 0);
                }
            }
        }

        public void StartAnimation(AbstractStorm storm, List<Sprite> damagedBuildingIcons, List<Building.Building> destroyedBuildingPrefabs, bool missedDeadline)
        {
            this.storm = storm;
            this.damagedBuildingIcons = damagedBuildingIcons;
            this.destroyedBuildingPrefabs = destroyedBuildingPrefabs;

            tweenList = new List<Tween>();
            MainCamera.Instance.StartNight();
            button.enabled = false;

            // With the defaults 5 - 1 - 1 leaves 3 seconds for the second spin, so the sun
            // sequence spans the whole 5-second night.
            float remainingTime = nightDuration - sunButtonFirstMoveDuration - sunButtonPauseDuration;

            var sequence = DOTween.Sequence();
            // The first spin goes from T0 to T1 (0 to 90 by default); after a missed deadline it
            // uses the Bis duration and the sequence ends there.
            sequence.Append(button.transform.DOLocalRotate(new Vector3(0, 0, sunButtonRotationT1), missedDeadline ? sunButtonFirstMoveDurationBis : sunButtonFirstMoveDuration, RotateMode.FastBeyond360).ChangeStartValue(new Vector3(0, 0, sunButtonRotationT0)).SetEase(Ease.Linear));
            if(!missedDeadline)
            {
                // The counter shows the next turn after the first spin, before PerformNextTurn
                // actually runs.
                sequence.AppendCallback(UpdateTurnCountTextInAdvance);
                sequence.AppendInterval(sunButtonPauseDuration);
                sequence.Append(button.transform.DOLocalRotate(new Vector3(0, 0, sunButtonRotationT2), remainingTime, RotateMode.FastBeyond360).SetEase(Ease.Linear));
                // An ease on the whole sequence reshapes its timeline on top of the linear parts.
                sequence.SetEase(Ease.InOutSine);
            }
            tweenList.Add(sequence);

            if(missedDeadline)
            {
                tweenList.Add(moon.transform.DOLocalRotate(new Vector3(0, 0, moonRotationT1Bis), moonButtonMoveDurationBis, RotateMode.FastBeyond360).ChangeStartValue(new Vector3(0, 0, moonRotationT0)).SetEase(Ease.InOutSine));
            }
            else
            {
                tweenList.Add(moon.transform.DOLocalRotate(new Vector3(0, 0, moonRotationT1), moonButtonMoveDuration, RotateMode.FastBeyond360).ChangeStartValue(new Vector3(0, 0, moonRotationT0)).SetEase(Ease.InOutSine));
            }
            // Adds one day of rotation relative to the current angle, or 0.6 of a day (13.5
            // degrees) over 3 seconds after a missed deadline. When the calendar is stuck on the
            // same day, the storm warnings turn instead of the wheel.
            tweenList.Add((Jalmeria.Village.Village.Instance.levelMap.calendar.stuckOnSameDay ? stormWarningsParent : seasonWheelRotationTransform).DOLocalRotate(new Vector3(0, 0, -OneDaySeasonRotation * (missedDeadline ? missedDeadlineWheelRotationFactor : 1f)), missedDeadline ? missedDeadlineWheelRotationDuration : nightDuration, RotateMode.LocalAxisAdd).SetEase(Ease.InOutSine));

            var nextTurnSequence = DOTween.Sequence();
            if (missedDeadline)
            {
                nextTurnSequence.AppendInterval(timeBeforeGameOverMissedDeadline);
                nextTurnSequence.AppendCallback(ShowGameOverMissedDeadline);
            }
            else
            {
                // With the defaults the turn is performed at 4.75 s and the button comes back at 5
                // s.
                nextTurnSequence.AppendInterval(timeBeforeNextTurn);
                nextTurnSequence.AppendCallback(PerformNextTurn);
                nextTurnSequence.AppendInterval(nightDuration - timeBeforeNextTurn);
                nextTurnSequence.AppendCallback(AnimationEnded);
            }
            tweenList.Add(nextTurnSequence);

            // This sequence is not in tweenList, so TimeScale does not affect it. With the
            // defaults it fires at 5.3 s, after the 5-second night.
            if (storm != null)
            {
                var stormSequence = DOTween.Sequence();
                stormSequence.AppendInterval(stormStartTime);
                stormSequence.AppendCallback(StartStorm);
            }
        }

        private void StartStorm()
        {
            if (storm != null)
            {
                // Slows the tweenList animations to 3% over timeScaleTweenDuration; Execute
                // receives ResumeNormalTimeScale to bring them back to 1.
                TweenTimeScale(0.03f, timeScaleTweenDuration);
                storm.Execute(ResumeNormalTimeScale, damagedBuildingIcons, destroyedBuildingPrefabs);

                Jalmeria.Village.Village.Instance.stormManager.GenerateCrates(storm);

                // The report carries the storm type key, its strength and the destroyed building
                // prefabs to the village.
                var stormReportData = new StormReportData();
                stormReportData.stormTypeLangKey = storm.GetStormTypeLangKey();
                stormReportData.stormStrength = storm.GetStrength();
                stormReportData.destroyedBuildings = destroyedBuildingPrefabs;

                Village.Village.Instance.SetStormReportData(stormReportData);
            }
        }

        private void TogglePause()
        {
            foreach (var tween in tweenList)
            {
                tween.TogglePause();
            }
        }

        private float TimeScale
        {
            get { return timeScale; }
            set
            {
                // Every assignment, including each step of TweenTimeScale, is pushed to all tweens
                // in tweenList.
                timeScale = value;
                foreach (var tween in tweenList)
                {
                    tween.timeScale = timeScale;
                }
            }
        }

        private void TweenTimeScale(float endValue, float duration)
        {
            // DOTween.To drives the property through its getter and setter, so each step reaches
            // the tweens.
            DOTween.To(() => TimeScale, x => TimeScale = x, endValue, duration).SetEase(Ease.InOutQuad);
        }

        private void ResumeNormalTimeScale()
        {
            TweenTimeScale(1, timeScaleTweenDuration);
        }

        private void PerformNextTurn()
        {
            Jalmeria.Village.Village.Instance.PerformNextTurn();
        }

        private void AnimationEnded()
        {
            button.enabled = true;
        }

        public void UpdateTurnCountText(int turnOffset = 0)
        {
            // DisplayTurn is shown one-based; turnOffset = 1 shows the next turn ahead of time,
            // during the night.
            turnCountText.text = (Jalmeria.Village.Village.Instance.levelMap.calendar.DisplayTurn + 1 + turnOffset).ToString();
        }

        private void UpdateTurnCountTextInAdvance()
        {
            UpdateTurnCountText(1);
        }

        private void ShowGameOverMissedDeadline()
        {
            // The game is lost with the MissedDeadline cause and null as the second argument.
            Village.Village.Instance.GameLost(GameOver.GameOverCause.MissedDeadline, null);
        }
    }
}
