using UnityEngine;
using Priralin;
namespace Relativity {
	/// <summary>
	/// A popup meant to select an Invention to build, with additional
	/// subwindows for Invention info and queue info.
	/// </summary>
	public class InventionSelectionPopup : SelectionPopup
	{
		/// <summary>The singleton instance of the invention popup.</summary>
		public static InventionSelectionPopup inventionSelectionPopup = null;
		
		/// <summary>The information popup displayed for an invention on the right side of the screen.</summary>
		private TextPopup infoPop;
		
		// As the queue updates, the times and costs for "add to queue"
		// for each invention are computed here for display.
		/// <summary> Cost in build points to add each invention to the build queue </summary>
		private int[] invCosts;
		/// <summary>Ids of the inventions currently listed for selection</summary>
		private int[] inventionIds;
		/// <summary>The time estimate to complete each invention</summary>
		private string[] inventionTimes;
		
		/// <summary>If there are no inventions available on the selected planet, this flag will place control in the queue box</summary>
		private bool queueInControl;
		
		/// <summary>
		/// Seconds of research that one unit of cost pays for; used to turn time estimates into
		/// costs.
		/// </summary>
		private const float SECS_PER_E = 25.0f;
		private int invArrayLength;
		
		public InventionSelectionPopup(Planet plan, int max)
		{
			invArrayLength = 0;
			
			this.planet = plan;
			SetNumberOfLines( max );
			numSelections = 0;
			
			inventionIds = new int[max];
			queueInControl = false;
			
			game.MainScreen.Flags |= RelativityScreen.Flag_DontRenderShipHUD; // marks the invention popup as open
		}
		
		public Planet Planet
		{
			get { return planet; }
			set { planet = value; }
		}
		
		public bool QueueInControl
		{
			get { return queueInControl; }
			set { queueInControl = value; }
		}
		
		public int[] InventionIds
		{
			get { return inventionIds; }
			set { inventionIds = value; }
		}
		
		public override GameObject GetPrefab ()
		{
		    return UIPrefabReference.Instance.InventionMenu;
		}
		
		public override bool PassButtonPress (int button, float gameTime)
		{
			return true;
		}
		
		public void FillInfo()
		{
		}
		
		public override bool PassThumbStick (float X, float Y, bool bRight, float gameTime)
		{
			return true;
		}
		
		public override void SetCentreAndMargin (int xmargin, int ymargin)
		{
		}
		
		/// <summary>Fill the selection list with available inventions, refresh time estimate/costs and send everything to the controller</summary>
		public void FillList()
		{
			this.Title = "Available Inventions";
			if (planet == null) return;
			PlayerPlanet p = planet.PlayerPlanet;
			if (p == null) return;

			numSelections = 0;
			
			int i;
			for (i = 0; i < numLines; i++)
			{
				lines[i] = null;
			}
			// Only the first 20 inventions are scanned, matching the invention id range 0-19.
			for (i = 0; i < 20; i++)
			{
				// Only inventions whose flag is zero are offered; an invention prerequisite counts
				// as met if bit 1 or bit 2 is set in its flag.
				if (game.CurrentFlowController.InventionFlags[i] == 0)
				{
					// factor in pre-reqs
					bool canBuild = true;
					int j;
					for (j = 0; j < game.Inventions[i].NumRequisites; j++)
					{
						// get the id of the requisite
						int requisiteId = game.Inventions[i].PreRequisiteIds[j];
						// is it an invention or a build?
						if (requisiteId < Invention.BUILD_ID_START)
						{
							// invention ids are 0-19, build ids are 1000+
							if ((game.CurrentFlowController.InventionFlags[requisiteId] & 1) == 0 && 
								(game.CurrentFlowController.InventionFlags[requisiteId] & 2) == 0)
								canBuild = false;
						}
						else
						{
							//adjust requisite id
							requisiteId -= Invention.BUILD_ID_START;
							// search all my planets to see if one of ours has this item
							bool havePrereq = false;
							int k;
							// A build prerequisite is met if any planet of Gods[0] has bit 1 or
							// bit 2 set for that build id.
							for (k = 0; k < game.Gods[0].NumPlanets; k++)
							{
								if ((game.Gods[0].Planets[k].PlayerPlanet.BuildFlags[requisiteId] & 1) != 0 ||
									(game.Gods[0].Planets[k].PlayerPlanet.BuildFlags[requisiteId] & 2) != 0)
								{
									havePrereq = true;
								}
							}
							if (!havePrereq) canBuild = false;
						}
					}
					if (canBuild)
					{
						lines[numSelections] = game.Inventions[i].Name;
						inventionIds[numSelections] = i;
						numSelections++;
					}
				}					
			}
			
			// if no inventions are available, hand control to the queue
			if (numSelections == 0)
			{
				queueInControl = true;
			}

			// cant have more invention controls than selection items
			if (currentSelected >= numSelections)
			{
				// With no selections this sets currentSelected to -1.
				currentSelected = numSelections - 1;
			}

			// times & costs
			FillTime();
			// send to popup
			((InventionPopupController)controller).SetInventions( inventionIds, numSelections );
			((InventionPopupController)controller).SetInventionQueue( inventionTimes, invCosts, game.CurrentFlowController.NumInventionQueue );
			
		}
		
		/// <summary>Calculate timing estimate strings and costs for adding each invention to queue to send to the controller</summary>
		public void FillTime()
		{
			int i;
			PlayerPlanet p = this.Planet.PlayerPlanet;
			if (p == null) return;

			// Arrays only grow, and only when the queue becomes longer, so they are reused between
			// refreshes.
			if (invArrayLength < game.CurrentFlowController.InventionQueue.Length)
			{
				inventionTimes = new string[game.CurrentFlowController.InventionQueue.Length];
				invCosts = new int[game.CurrentFlowController.InventionQueue.Length];
				invArrayLength = game.CurrentFlowController.InventionQueue.Length;
			}

			for (i = 0; i < game.CurrentFlowController.InventionQueue.Length; i++)
			{
				string s = string.Empty;
				// Slots past the queued count keep an empty time string and an old cost value.
				if (i < game.CurrentFlowController.NumInventionQueue)
				{
					float total = game.Inventions[game.CurrentFlowController.InventionQueue[i]].TimeToInvent;
					float done = game.CurrentFlowController.InventionWorkDone[game.CurrentFlowController.InventionQueue[i]];
					float pop = 0.0f;
					int j;
					for (j = 0; j < game.Gods[0].NumPlanets; j++)
					{
						if (game.Gods[0].Planets[j].PlayerPlanet != null && game.Gods[0].Planets[j].PlayerPlanet.Population > pop)
							pop = game.Gods[0].Planets[j].PlayerPlanet.Population;
					}
					// Rate is the largest planet population capped at 8000, plus 2000, then scaled
					// by 0.75 + 0.15 per research item up to five; for example pop 5000 with 3
					// research gives 7000 * 1.2 = 8400.
					float contribution = pop;
					if (contribution > 8000.0f) contribution = 8000.0f;
					contribution += 2000.0f;
					int numRes = game.Gods[0].CountResearch();
					if (numRes > 5) numRes = 5;
					float scaling = 0.75f + ((float)numRes * 0.15f);
					contribution *= scaling;
					
					float estimatedSecs = (total - done) / contribution;
					float estimatedCosts = estimatedSecs / SECS_PER_E;
					// Cost is the whole number of SECS_PER_E periods plus one, so it is always at
					// least 1; for 100 seconds that is 4 + 1 = 5.
					invCosts[i] = (int)estimatedCosts + 1;
					s += HelperFunctions.TimeToString( estimatedSecs );
				}
				inventionTimes[i] = s;
			}
		}

		/// <summary>Display the invention popup and fade its widgets in.</summary>
		public override void AddToScene()
		{
			// The static instance is set before the base method runs, so it exists while the popup
			// is being shown.
			game.MainScreen.Flags &= ~RelativityScreen.Flag_RenderMap; // this hides the galaxy map when a popup is there
			inventionSelectionPopup = this;
			base.AddToScene();
			SetUIWidgetsAlphaOverTime( 1.0f, -1.0f );
			
			((InventionPopupController)controller).popup = this;
		}
		
		/// <summary>Done with the popup - remove from scene</summary>
		public override void RemoveFromScene()
		{
			inventionSelectionPopup = null;
			base.RemoveFromScene();
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap; // this shows the galaxy map again since there is no popups
		}
		
		/// <summary>Disable the popup in the scene</summary>
		public override void DisableInScene()
		{
			inventionSelectionPopup = null;
			base.DisableInScene();
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap; // this shows the galaxy map again since there is no popups
		}

		/// <summary>Go back to the previous popup screen</summary>
		public void OnBackButtonPressed()
		{
			if (game.CurrentFlowController.ActionAllowed(FlowController.Action_CloseMenu, FlowController.Area_InventionsMenu))
			{
				SoundManager.The().PlaySFX(SoundManager.SFX_CLOSE, -1.0f);
				PreviousPopup.NextPopup = null;
				PreviousPopup.AddToScene();
				game.CurrentFlowController.InventionPopOpen = false;
				// Only the back button clears flag 512; RemoveFromScene and DisableInScene leave
				// it set.
				game.MainScreen.Flags &= ~RelativityScreen.Flag_DontRenderShipHUD; // this updates that the invention popup is gone to enable the research visuals update again
			}
			else
			{
				SoundManager.The().PlaySFX(SoundManager.SFX_NEGATIVE, -1.0f);
			}
		}
		
		public override void UpdatePopupContents ()
		{
			FillList();
			
			// This is redundant, since we have FillList() as a dedicated update function,
			// but not worth the time and effort to cut down
			base.UpdatePopupContents ();
		}
	}
}
