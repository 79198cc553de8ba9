/*
 * Central switch for player input: it tracks whether map and UI interaction are allowed and
 * enables or disables the map raycaster and every UI GraphicRaycaster to match. The single
 * instance registers itself in Awake. Interaction blockers register while enabled; the first turns
 * map interaction off and removing the last turns it back on, while the Unstuck key forces both
 * map and UI interaction back on without clearing the blocker list.
 */
using UnityEngine;
using UnityEngine.UI;

using Jalmeria.UI;
using System.Collections.Generic;

namespace Jalmeria
{
	public class InteractionManager : MonoBehaviour
	{
		private static InteractionManager instance;
		public static InteractionManager Instance
		{
			get 
			{ 
				return instance; 
			}
		}

		private bool mapInteractionPermitted;
		public bool MapInteractionPermitted
		{
			get 
			{ 
				return mapInteractionPermitted;
			}
		}

		private bool uiInteractionPermitted;
		public bool UIInteractionPermitted
		{
			get 
			{ 
				return uiInteractionPermitted;
			}
		}

		public MapRaycaster mapRaycaster;
		public GraphicRaycaster[] uiRaycasters;

		private List<InteractionBlocker> enabledInteractionBlockers = new List<InteractionBlocker>();

		void Awake()
		{
			instance = this;
			mapInteractionPermitted = true;
			uiInteractionPermitted = true;
		}

		public void SetMapInteractionPermitted(bool permitted)
		{
			mapInteractionPermitted = permitted;
			mapRaycaster.enabled = permitted;
		}

		public void SetUIInteractionPermitted(bool permitted)
		{
			uiInteractionPermitted = permitted;
			foreach (GraphicRaycaster uiRaycaster in uiRaycasters)
			{
				uiRaycaster.enabled = permitted;
			}
		}

		public void SetAllInteractionsPermitted(bool permitted)
		{
			this.SetMapInteractionPermitted(permitted);
			this.SetUIInteractionPermitted(permitted);
		}

		public void SetInteractionPermitted(bool map, bool ui)
		{
			this.SetMapInteractionPermitted(map);
			this.SetUIInteractionPermitted(ui);
		}

		void Update()
		{
			if (RebindableInput.GetKeyDown("Unstuck"))
			{
				this.SetAllInteractionsPermitted(true);
			}
		}

		/// <summary>
		/// A blocker already listed is not added twice; map interaction is switched off whenever
		/// this is called while it is permitted.
		/// </summary>
		public void InteractionBlockerEnabled(InteractionBlocker interactionBlocker)
		{
			if (!enabledInteractionBlockers.Contains(interactionBlocker))
				enabledInteractionBlockers.Add(interactionBlocker);
			if (mapInteractionPermitted)
				this.SetMapInteractionPermitted(false);
		}

		/// <summary>
		/// Removing a blocker that is not listed changes nothing; map interaction returns only once
		/// no blockers remain and it is currently off.
		/// </summary>
		public void InteractionBlockerDisabled(InteractionBlocker interactionBlocker)
		{
			enabledInteractionBlockers.Remove(interactionBlocker);
			if (enabledInteractionBlockers.Count == 0 && !mapInteractionPermitted)
				this.SetMapInteractionPermitted(true);
		}

		public int EnabledInteractionBlockerCount
		{
			get
			{
				return enabledInteractionBlockers.Count;
			}
		}

		/// <summary>
		/// True when any enabled blocker's object IsAbove the given object.
		/// </summary>
		public bool IsBlocked(GameObject g)
		{
			foreach (InteractionBlocker interactionBlocker in enabledInteractionBlockers)
			{
				if (interactionBlocker.gameObject.IsAbove(g))
					return true;
			}
			return false;
		}
	}
}
