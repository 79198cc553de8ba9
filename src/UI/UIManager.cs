/*
 * Central singleton for the HUD. It holds references to tabs, windows and panels, opens windows
 * through rebindable shortcut keys, applies the saved UI scale to constant-pixel-size canvases,
 * sets the cursor, toggles the whole HUD, and provides a shake effect. Instance is assigned in the
 * constructor, so it is set before Awake runs.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Jalmeria.Building;
using Jalmeria.UI.Tab;
using Jalmeria.UI.Tab.Content;
using Jalmeria.UI.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Jalmeria.UI
{
	public class UIManager : MonoBehaviour
	{
		private static UIManager instance;

		public CanvasScaler[] constantPixelSizeCanvasScalers;

		public GameObject[] uiObjects;

		public Texture2D defaultCursor;

		public HouseTabContent houseTabContent;
		public CraftTabContent craftTabContent;
		public BuildTabContent buildTabContent;
		public DwellingDetails dwellingDetails;

		public TabSelector tabSelector;
		public TabItem craftTabItem;

		public HarvestTooltip harvestTooltip;
		public UnityEngine.Material defaultSpriteMaterial;

		public float flickerMaxValue;

		public FPSCount fpsCount;

		public InteractionBlocker defaultInteractionBlocker;
		
		/// <summary>
		/// Cleared in LateUpdate, so a value set during a frame's updates lasts only until the end
		/// of that frame.
		/// </summary>
		public bool cancelPressedThisFrame;

		/// <summary>
		/// Reference to the storage window
		/// </summary> 
		public StorageWindow storageWindow;
		/// <summary>
		/// Reference to the skills window
		/// </summary>
		public SkillsWindow skillsWindow;
		public ObjectivesWindow objectivesWindow;
		public Journal.JournalWindow journalWindow;
		public CharacterWindow characterWindow;
		public GameObject toggleObjectivesWindowButton;
		public EscMenu escMenu;

		public DwellingSlotVillagerList dwellingSlotVillagerList;
		public FoodStockPreview foodStockPreview;
		public HousingPreview housingPreview;

		public Button agriTabButton;

		public Button buildTabButton;

		public static UIManager Instance => instance;
		/// <summary>
		/// The getter reads the saved preference in tenths, so 12 becomes 1.2. The setter only
		/// changes the scalers and never writes the preference.
		/// </summary>
		public float UIScale
		{
			get
			{
				return PlayerPrefs.GetInt("UIScale") / 10f;
			}
			set
			{
				foreach (var canvasScaler in constantPixelSizeCanvasScalers)
				{
					canvasScaler.scaleFactor = value;
				}
			}
		}

		private TweenerCore<float, float, FloatOptions> brightFlickerTween;

		public UIManager() : base()
		{
			instance = this;
		}

		public void SetDefaultCursor()
		{
			Cursor.SetCursor(defaultCursor, Vector2.zero, CursorMode.Auto);
		}

		private void Awake()
		{
			SetDefaultCursor();

			// When no preference exists yet, 10 is stored, which gives a scale of 1.0.
			if (!PlayerPrefs.HasKey("UIScale"))
			{
				PlayerPrefs.SetInt("UIScale", 10);	// Force Create
			}
			UIScale = PlayerPrefs.GetInt("UIScale") / 10f;
		}

		private void Update()
		{
			// This is checked before the interaction gate, so the FPS counter toggles even while
			// UI interaction is blocked.
			if (RebindableInput.GetKeyDown("DebugInfo"))
			{
				fpsCount.gameObject.SetActive(!fpsCount.gameObject.activeSelf);
			}

			// While interaction is not permitted or any blocker is enabled, none of the window
			// shortcuts below are handled.
			if (InteractionManager.Instance == null // prevent some early invocation
				|| !InteractionManager.Instance.UIInteractionPermitted
				|| InteractionManager.Instance.EnabledInteractionBlockerCount > 0)
			{
				return;
			}

			if (RebindableInput.GetKeyDown("StorageWindow"))
			{ 
				storageWindow.gameObject.SetActive(true);
			}
			if (RebindableInput.GetKeyDown("SkillsWindow"))
			{ 
				skillsWindow.gameObject.SetActive(true);	
			}
			// The objectives shortcut works only while its toggle button is visible.
			if (toggleObjectivesWindowButton.activeSelf && RebindableInput.GetKeyDown("ObjectivesWindow"))
			{ 
				objectivesWindow.gameObject.SetActive(true);	
			}
			if (RebindableInput.GetKeyDown("JournalWindow"))
			{ 
				journalWindow.gameObject.SetActive(true);	
			}
		}

		private void LateUpdate()
		{
			cancelPressedThisFrame = false;
		}

		public void ToggleHUD()
		{
			// The first element's state decides the new state for all of them, so uiObjects needs
			// at least one entry.
			SetHUDEnabled(!uiObjects[0].activeSelf);
		}

		public void SetHUDEnabled(bool enabled)
		{
			foreach (var uiObject in uiObjects)
			{
				uiObject.SetActive(enabled);
			}
		}

		public static void Shake(GameObject uiObject)
		{
			// Skipping objects that are already tweening keeps repeated calls from stacking
			// shakes. The shake lasts 0.5 s with strength 10, vibrato 10 and randomness 90, and
			// fades out.
			if (!DOTween.IsTweening(uiObject.transform))
			{
				uiObject.transform.DOShakePosition(0.5f, 10f, 10, 90f, false, true);
			}
		}
	}
}
