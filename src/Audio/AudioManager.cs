/*
 * Runs the game's FMOD Studio audio from one scene-wide component. Awake claims the static
 * instance, looks up four VCA buses, creates reusable event instances and restores saved volumes
 * from PlayerPrefs. Game code then calls in to switch day and night states, start the in-game
 * music once per day after a progress threshold, set the season and main-menu parameters, and
 * report camera zoom changes. A zoom change only sets a target; Update moves a smoothed value
 * toward it each frame and writes it to the ambient event's "Zoom" parameter.
 */
using UnityEngine;
using FMOD.Studio;
using Jalmeria.Village;
using Climate = Jalmeria.Climate;

namespace Jalmeria.Audio
{
    public class AudioManager : MonoBehaviour
    {
        private VCA masterVCA;
		private VCA musicVCA;
		private VCA sfxVCA;
		private VCA ambianceVCA;

        public static AudioManager Instance
        {
            get { return instance; }
        }
        private static AudioManager instance;

        private void Awake()
        {
            // Only the first copy initialises; any later copy destroys its own GameObject, so
            // Instance keeps pointing at the first.
            if (instance == null)
            {
                instance = this;

                masterVCA = FMODUnity.RuntimeManager.GetVCA("vca:/Master");
				musicVCA  = FMODUnity.RuntimeManager.GetVCA("vca:/Music");
				sfxVCA    = FMODUnity.RuntimeManager.GetVCA("vca:/SFX");
				ambianceVCA = FMODUnity.RuntimeManager.GetVCA("vca:/Ambiance");

                nightSnapshotInstance           = FMODUnity.RuntimeManager.CreateInstance(nightSnapshot);
                fallingTreeSoundInstance        = FMODUnity.RuntimeManager.CreateInstance(fallingTreeSound);
                calendarStartSoundInstance      = FMODUnity.RuntimeManager.CreateInstance(calendarStartSound);
                inGameMusicInstance             = FMODUnity.RuntimeManager.CreateInstance(inGameMusic);
                naturalAmbientSoundInstance     = FMODUnity.RuntimeManager.CreateInstance(naturalAmbientSound);

                // Each saved volume is applied only if its key exists, otherwise the VCA keeps its
                // FMOD default. MasterVolume goes through SetMasterVolume, so a stored 0.5 sets
                // the master VCA to 1.0.
                if (PlayerPrefs.HasKey("MasterVolume"))
                    SetMasterVolume(PlayerPrefs.GetFloat("MasterVolume"));
                if(PlayerPrefs.HasKey("MusicVolume"))
                    SetMusicVolume(PlayerPrefs.GetFloat("MusicVolume"));
                if(PlayerPrefs.HasKey("SFXVolume"))
                    SetSFXVolume(PlayerPrefs.GetFloat("SFXVolume"));
                if(PlayerPrefs.HasKey("AmbianceVolume"))
                    SetAmbianceVolume(PlayerPrefs.GetFloat("AmbianceVolume"));
            }
            else
            {
                // This removes the whole GameObject, not just this component.
                Destroy(gameObject);
            }
        }

        [FMODUnity.EventRef]
        public string naturalAmbientSound;
        private EventInstance naturalAmbientSoundInstance;

        [FMODUnity.EventRef]
        public string fallingTreeSound;
        private EventInstance fallingTreeSoundInstance;

        /// <summary>
        /// Paths with no matching EventInstance field get no instance in Awake.
        /// </summary>
        [FMODUnity.EventRef]
        public string dropToolSound;

        [FMODUnity.EventRef]
        public string calendarStartSound;
        private EventInstance calendarStartSoundInstance;

        [FMODUnity.EventRef]
        public string calendarStopSound;

        [FMODUnity.EventRef]
        public string selectRecipeSound;

        [FMODUnity.EventRef]
        public string notificationSound;

        [FMODUnity.EventRef]
        public string villagerDeadSound;

        [FMODUnity.EventRef]
        public string villagerSelectedSound;

        [FMODUnity.EventRef]
        public string elementHoveredSound;

        [FMODUnity.EventRef]
        public string actionDeniedSound;
        
        [FMODUnity.EventRef]
        public string flyingItemSound;
        
        [FMODUnity.EventRef]
        public string nightSnapshot;
        private EventInstance nightSnapshotInstance;

        [FMODUnity.EventRef]
        public string inGameMusic;
        private EventInstance inGameMusicInstance;
        /// <summary>
        /// Compared with Village day progress in OnTimeSpent: with 0.4, music starts on the first
        /// call where progress is 0.4 or more.
        /// </summary>
        public float inGameMusicThreshold = 0.4f;

        [FMODUnity.EventRef]
        public string mouseOverSound;

        [FMODUnity.EventRef]
        public string clickSound;

        [FMODUnity.EventRef]
        public string selectTabSound;

        [FMODUnity.EventRef]
        public string teamMemberSelectSound;

        [FMODUnity.EventRef]
        public string assignToDwellingSound;

        public float minStartMusicDelay = 0.5f;
        public float maxStartMusicDelay = 3f;

        /// <summary>
        /// Awake has already created the ambient instance by now, because Unity runs Awake before
        /// OnEnable.
        /// </summary>
        private void OnEnable()
        {
            naturalAmbientSoundInstance.start();
        }

        private void OnDisable()
        {
            naturalAmbientSoundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }

        /// <summary>
        /// Day stops the calendar loop, plays its stop one-shot and ends the night snapshot; night
        /// starts the snapshot and the calendar loop.
        /// </summary>
        public void SetDay(bool day)
        {
            if(day)
            {
                calendarStartSoundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                FMODUnity.RuntimeManager.PlayOneShot(calendarStopSound);
				nightSnapshotInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            }
            else
            {
				nightSnapshotInstance.start();
                calendarStartSoundInstance.start();
            }
        }

        public void TreeFall()
        {
            // A tree that falls while the sound is still playing does not restart it.
            if(!Utility.IsPlaying(fallingTreeSoundInstance))
                fallingTreeSoundInstance.start();
        }

		public void SetMasterVolume(float volume)
		{
			// The master bus gets twice the given value and GetMasterVolume halves it back, so
			// callers see the same number they set.
			masterVCA.setVolume(volume * 2);
		}

		public void SetMusicVolume(float volume)
		{
			musicVCA.setVolume(volume);
		}

		public void SetSFXVolume(float volume)
		{
			sfxVCA.setVolume(volume);
		}

		public void SetAmbianceVolume(float volume)
		{
			ambianceVCA.setVolume(volume);
		}

		public float GetMasterVolume()
		{
            return GetVolume(masterVCA) / 2;
		}

		public float GetMusicVolume()
        {
            return GetVolume(musicVCA);
        }

		public float GetSFXVolume()
        {
            return GetVolume(sfxVCA);
        }

        public float GetAmbianceVolume()
        {
            return GetVolume(ambianceVCA);
        }

		/// <summary>
		/// Keeps the first out value, the volume as set, and discards the second.
		/// </summary>
		private static float GetVolume(VCA vca)
		{
			float _, volume;
			vca.getVolume(out volume, out _);

			return volume;
        }

		/// <summary>
		/// Audio zoom
		/// </summary>
		public float zoomValueStep;
        /// <summary>
        /// The goal comes from the camera; the real value trails it and is what FMOD receives.
        /// </summary>
        private float currentZoomValueGoal;
        private float currentZoomValueReal;

        private float season;

        public void OnZoom()
        {
           currentZoomValueGoal = CameraZoomToAudioZoom(MainCamera.Instance.currentZoomLevelGoal);
        }

        float CameraZoomToAudioZoom(float zoom) { 
            // Maps camera zoom linearly onto 0 to 100. For example, with a minimum of 2 and a
            // maximum of 10, a zoom of 6 gives 50.
            return (zoom - MainCamera.Instance.minZoomLevel) / (MainCamera.Instance.maxZoomLevel - MainCamera.Instance.minZoomLevel) * 100;
        }

        public void SetSeason(Climate.Season season)
        {
            // Any season not listed below keeps 0; FALL, WINTER and SPRING map to 1, 2 and 3.
            float seasonValue = 0f;
			switch (season)
			{
				case Climate.Season.FALL:
					seasonValue = 1;
					break;
			    case Climate.Season.WINTER:
                    seasonValue = 2;
                    break;
			    case Climate.Season.SPRING:
                    seasonValue = 3;
                    break;
			}
            naturalAmbientSoundInstance.setParameterValue("Season", seasonValue);
        }
        
        void Update()
        {
            if (currentZoomValueReal != currentZoomValueGoal)
            {
                // Moves by zoomValueStep per second and snaps once the gap is at most
                // zoomValueStep. For example, with a step of 20, a real value of 0 and a goal of
                // 50, it creeps up until it passes 30, then jumps to 50.
                if (Mathf.Abs(currentZoomValueReal - currentZoomValueGoal) > zoomValueStep)
                {
                    if (currentZoomValueReal > currentZoomValueGoal)
                    {
                        currentZoomValueReal -= zoomValueStep * Time.deltaTime;
                    }
                    else
                    {
                        currentZoomValueReal += zoomValueStep * Time.deltaTime;
                    }
                }
                else
                {
                    currentZoomValueReal = currentZoomValueGoal;
                }

                // The parameter is sent only while the values differ, so nothing is written once
                // it settles.
                naturalAmbientSoundInstance.setParameterValue("Zoom", currentZoomValueReal);
            }
        }
        
        /// <summary>
        /// Only StopInGameMusic clears this flag; without it OnTimeSpent would restart the music on
        /// every call past the threshold.
        /// </summary>
        private bool musicPlayedThisTurn = false;

        public void OnTimeSpent()
        {
            if (!musicPlayedThisTurn && Village.Village.Instance.GetDayTimeProgress() >= inGameMusicThreshold)
            {
                StartMusic();
                musicPlayedThisTurn = true;
            }
        }

        void StartMusic()
        {
            inGameMusicInstance.start();
        }

        public void StopInGameMusic()
        {
            musicPlayedThisTurn = false;
            inGameMusicInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }

        public void SetMainMenuActive()
        {
            // Sets Zoom directly without touching the smoothing fields, so it stays 0 until the
            // camera goal changes again.
            naturalAmbientSoundInstance.setParameterValue("Zoom", 0);
            nightSnapshotInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

}
