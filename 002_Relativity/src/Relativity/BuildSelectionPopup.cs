/*
 * Drives the build menu for one planet. FillList asks ShouldAddBuild which builds to offer and
 * records their ids in display order. FillTime works out remaining time and a cost for each queue
 * slot, and both results are pushed to the BuildPopupController. While the menu is open it hides
 * the ship HUD and the map. Going back hands control to the previous popup.
 */
using UnityEngine;

namespace Relativity
{
    public class BuildSelectionPopup :	SelectionPopup
    {
        /// <summary>
        /// Divisor that turns remaining build seconds into a cost: each 45 seconds, or part of
        /// them, adds one unit.
        /// </summary>
        const float		SECS_PER_E = 45.0f;
        TextPopup infoPop;
        string[]		buildTimes;
        int[]			buildCosts;
	
        int[]			buildIds;
	
        bool			queueInControl;
	
        /// <summary>
        /// Length of the buildTimes and buildCosts arrays; FillTime only reallocates them when the
        /// queue grows past it.
        /// </summary>
        int				buildArrayLength;

        /// <summary>
        /// max sizes both the list lines and buildIds, so it must cover every build FillList can
        /// add. The ship HUD flag set here is cleared again only by OnBackButtonPressed.
        /// </summary>
        public BuildSelectionPopup(Planet plan, int max): base()
        {
            planet = plan;
            SetNumberOfLines(max);
            numSelections = 0;
            buildIds = new int[max];
            queueInControl = false;

            prefab = UIPrefabReference.Instance.BuildMenu;
		
            game.MainScreen.Flags |= RelativityScreen.Flag_DontRenderShipHUD;
        }

        public Planet			Planet
        {
            get
            {
                return planet;
            }
            set
            {
                planet = value;
            }
        }

        public bool				QueueInControl
        {
            get
            {
                return queueInControl;
            }
            set
            {
                queueInControl = value;
            }
        }

        public int[]			BuildIds
        {
            get
            {
                return buildIds;
            }
            set
            {
                buildIds = value;
            }
        }

        public override UnityEngine.GameObject	GetPrefab()
        {
            return UIPrefabReference.Instance.BuildMenu;
        }

        public override bool	PassButtonPress(int button, float gameTime)
        {
            return true;
        }

        public void FillInfo()
        {
        }

        public override bool	PassThumbStick(float X, float Y, bool bRight, float gameTime)
        {
            return true;
        }

        public override void SetCentreAndMargin(int xmargin, int ymargin)
        {
        }

        /// <summary>
        /// Returns false for a planet that has no player planet. Type 1 builds stay offered until
        /// bit 2 of their build flag is set. Type 0 builds are offered only while their flag is
        /// entirely zero. Builds 8, 9 and 10 of any other type need bit 1 of invention flag i+1.
        /// For example, build 9 shows when InventionFlags[10] has bit 1 set and BuildFlags[9] lacks
        /// bit 2. Bit 2 hides them regardless.
        /// </summary>
        public bool		ShouldAddBuild(int i)
        {
            PlayerPlanet	plyPlanet = planet.PlayerPlanet;
		
            if (plyPlanet == null)
            {
                return false;
            }
		
            bool		res = false;
		
            if (game.Builds[i].Type == 1)
            {
                if ((plyPlanet.BuildFlags[i] & 2) == 0)
                {
                    res = true;
                }
            }
            else if (game.Builds[i].Type == 0)
            {
                if (plyPlanet.BuildFlags[i] == 0)
                {
                    res = true;
                }
            }
            else
            {
                if (i == 8 && (game.CurrentFlowController.InventionFlags[9]&1) != 0)
                {
                    res = true;
                }
                if (i == 9 && (game.CurrentFlowController.InventionFlags[10]&1) != 0)
                {
                    res = true;
                }
                if (i == 10 && (game.CurrentFlowController.InventionFlags[11]&1) != 0)
                {
                    res = true;
                }
                if ((plyPlanet.BuildFlags[i] & 2) != 0)
                {
                    res = false;
                }
            }
            return res;
        }

        public void		FillList()
        {
            Title = "Available Builds";
            if (planet == null)
            {
                return;
            }
            numSelections = 0;

		
            int	        lp;

            PlayerPlanet	plyPlanet = planet.PlayerPlanet;
            if (plyPlanet == null)
            {
                return;
            }
		
            for (lp = 0; lp < numLines; lp++)
            {
                lines[lp] = null;				
            }
		
            // Display order is ids 0 and 1, then 3, then 10 down to 2, with 3 skipped so it is not
            // listed twice.
            for (lp = 0; lp < 2; lp++)
            {
               if (ShouldAddBuild(lp) == true)
                {
                    lines[numSelections] = game.Builds[lp].Name;
                    buildIds[numSelections++] = lp;
                }
            }

            if (ShouldAddBuild(3) == true)
            {
                lines[numSelections] = game.Builds[3].Name;
                buildIds[numSelections++] = 3;
            }

            for (lp = 10; lp > 1; lp--)
            {
               if (lp != 3 && ShouldAddBuild(lp) == true)
                {
                    lines[numSelections] = game.Builds[lp].Name;
                    buildIds[numSelections++] = lp;
                }
            }
		
            // An empty list sets queueInControl, and the clamp below then leaves currentSelected
            // at -1.
            if (numSelections == 0)
            {
                queueInControl = true;
            }
		
            if (currentSelected >= numSelections)
            {
                currentSelected = numSelections - 1;
            }
		
            FillTime();
            ((BuildPopupController)controller).SetBuilds(buildIds, numSelections);
			
            ((BuildPopupController)controller).SetBuildQueue(buildTimes, buildCosts, this.Planet.PlayerPlanet.NumBuildQueue);
		
        }

        public void		FillTime()
        {
            int	lp;
            PlayerPlanet	plyPlanet = this.Planet.PlayerPlanet;
            if (plyPlanet == null)
            {
                return;
            }
            if (buildArrayLength < plyPlanet.BuildQueue.Length)
            {
                buildTimes = new string[plyPlanet.BuildQueue.Length];
                buildCosts = new int[plyPlanet.BuildQueue.Length];
                buildArrayLength = plyPlanet.BuildQueue.Length;
            }
            // Slots past NumBuildQueue keep an empty time string and a cost of 1.
            for (lp = 0; lp < plyPlanet.BuildQueue.Length; lp++)
            {
                string	str = string.Empty;
                buildCosts[lp] = 1;
                if (lp < plyPlanet.NumBuildQueue)
                {
                    float	fullTime = game.Builds[plyPlanet.BuildQueue[lp]].TimeToBuild;
                    float	timeDone = plyPlanet.BuildWorkDone[plyPlanet.BuildQueue[lp]];
				
                    // For a repeatable build that is queued behind the first slot, work done is
                    // ignored, so the full build time is counted.
                    if (lp > 0 && game.Builds[plyPlanet.BuildQueue[lp]].IsRepeatable)
                    {
                        timeDone = 0;
                    }
				
                    // Population is capped at 8000, plus a base of 2000. The result is scaled by
                    // 0.8, by another 0.5 when bit 1 of build flag 1 is set, and by happiness. For
                    // example, a population of 5000 at a happiness adjust of 1 gives 7000 × 0.8 =
                    // 5600 work per second. A build of 112000 with nothing done then takes 20
                    // seconds and costs (int)(20/45)+1 = 1.
                    float	workPerSec = plyPlanet.Population;
                    if (workPerSec > 8000)
                    {
                        workPerSec = 8000;
                    }
                    workPerSec += 2000;
				
                    float	bonusFoactor = 0.8f;
                    if ((plyPlanet.BuildFlags[1] & 1) != 0)
                    {
                        bonusFoactor += 0.5f;
                    }
                    bonusFoactor *= plyPlanet.GetHappinessAdjust();
                    workPerSec *= bonusFoactor;
				
                    float	timeRemaining = (fullTime - timeDone) / workPerSec;
                    float	eCost = timeRemaining / SECS_PER_E;
				
                    buildCosts[lp] = (int)eCost + 1;
                    str += HelperFunctions.TimeToString(timeRemaining);
                }
                buildTimes[lp] = str;
            }
        }

        public override void AddToScene()
        {
            // The map is hidden while the menu is shown and turned back on when it is removed or
            // disabled. The controller gets its back reference after base.AddToScene has set it
            // up.
            game.MainScreen.Flags &= ~RelativityScreen.Flag_RenderMap;
            base.AddToScene();
            ((BuildPopupController)controller).popup = this;
        }

        public override void RemoveFromScene()
        {
            base.RemoveFromScene();
            game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
        }

        public override void DisableInScene()
        {
            base.DisableInScene();
            game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
        }

        /// <summary>
        /// Needs PreviousPopup set, as the central wheel does when it opens this menu. When the
        /// flow controller refuses, only the negative sound plays.
        /// </summary>
        public void OnBackButtonPressed()
        {
            if (game.CurrentFlowController.ActionAllowed(FlowController.Action_CloseMenu, FlowController.Area_BuildMenu) == true)
            {
                SoundManager.The().PlaySFX(SoundManager.SFX_CLOSE);

                PreviousPopup.NextPopup = null;
                PreviousPopup.AddToScene();
                game.MainScreen.Flags &= ~RelativityScreen.Flag_DontRenderShipHUD;
            }
            else
            {
                SoundManager.The().PlaySFX(SoundManager.SFX_NEGATIVE);
            }
        }

        /// <summary>
        /// Rebuilds the list and the queue times before the base refresh, so the base refresh works
        /// on current data.
        /// </summary>
        public override void UpdatePopupContents()
        {
            FillList();
            base.UpdatePopupContents();
        }
    }
}
