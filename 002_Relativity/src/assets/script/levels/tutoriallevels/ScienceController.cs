/*
 * Drives a scripted introduction level as a numbered stage machine. Game callbacks (button clicks,
 * menus, inventions, ship and planet events) only check the current stage, set a new stage number
 * and raise bChangeStage. Update then calls ChangeState, which builds the popup, objects, camera
 * and screen flags for the new stage and clears the flag, unless the stage hands straight on to
 * another. ActionAllowed gates player actions by stage. SaveData and LoadData write and read the
 * stage and five object links in one fixed order, and bLoadedStage lets the first rerun after a
 * load skip creating objects the save already holds.
 */
using System;
using UnityEngine;

namespace assets.script.levels.tutoriallevels
{
	//--------------------------------------------------------------------------

	public class ScienceController : FlowController
	{
		/// <summary>
		/// Fade time given to each ImagePlayer in stages 1 to 3.
		/// </summary>
		private const float INTRO_FADE_TIME = 0.8f;

		//--------------------------------------------------------------

		public ScienceController()
		{
			game.The.Reset();
			// Starts at stage 1 with a change already pending, so the first Update runs
			// ChangeState and opens the first image page.
			stage       = 1;
            bChangeStage = true;
            // Every link starts as an empty ObjectLink rather than null, because SaveData,
            // LoadData and FixLinks call into all five without checks.
            homePlanet   = new ObjectLink( null );
            starLink     = new ObjectLink( null );
            habitablePlanet2 = new ObjectLink( null );
            squishianPlanet  = new ObjectLink( null );
			testShip         = new ObjectLink( null );

            Type         = FlowController.FlowType_Science;
			game.BuildModifier = 1.0f;

            // No save has been loaded yet, so the stages build their own objects.
            bLoadedStage = false;
            finishTimer = 10.0f; // just so if anything goes wrong the game will still end in 10 seconds (and no-one will die)

            // A negative timer counts as idle: Update only counts a timer down while it is above
            // zero.
            this.completeTimer = -1.0f;
            this.completeGameTimer = -1.0f;
            this.bPlayed12 = false;

			SoundManager.The().PlayMusic(1, 1.0f, 0.2f);

			// Fills every entry of both inherited arrays with true, for all NumInventions
			// inventions and NumBuilds buildings.
			for (int i = 0; i < RelativityGame.NumInventions; i++)
			    this.inventionInventedBefore[i] = true;

			for (int i = 0; i < RelativityGame.NumBuilds; i++)
				this.buildingBuiltBefore[i] = true;

		}

		/// <summary>
		/// Assigning a popup destroys the one it replaces first, so each stage's new TextPopup
		/// removes the previous stage's text. Assigning null just destroys the current one.
		/// </summary>
		public TextPopup pop
		{
			set 
			{
				if (popup != null)
				{
					popup.Destroy(true);
				}
						popup = value;
			}
			get { return popup; }
		}

		/// <summary>
		/// Current step of the script. ChangeState handles 1 to 17, then 299 and 300 for the
		/// ending. Callbacks and ActionAllowed also test stages from 21 to 62 and the review stages
		/// 140 to 190.
		/// </summary>
		public int Stage
		{
			get { return stage; }
		}

		//--------------------------------------------------------------

		private	int         stage;
        /// <summary>
        /// True when the stage has just changed. Update calls ChangeState every frame while it
        /// stays true, and most cases clear it once their setup is done.
        /// </summary>
        private bool        bChangeStage;
        /// <summary>
        /// True only between LoadData and the next ChangeState. It tells the stage setup to skip
        /// building objects the loaded galaxy already contains.
        /// </summary>
        private bool        bLoadedStage;
        /// <summary>
        /// Counted down only in stages 42, 44, 52 and 61. In 44, 52 and 61, running out also
        /// destroys the current popup.
        /// </summary>
        private float 		completeTimer;
        /// <summary>
        /// Counted down while in stage 60 or 61, or while the home planet holds space-time bombs.
        /// Dropping below zero moves the level to stage 62.
        /// </summary>
        private float 		completeGameTimer;
        /// <summary>
        /// Makes the stage 12 intro sound start only once, although Update checks for stage 12
        /// every frame.
        /// </summary>
        private bool		bPlayed12;

		protected float finishTimer;

        // who needs an overloaded destructor when you have OnDeactivate??
        override public void OnDeactivate()
		{
            // The temporary light is a scene GameObject, so it is destroyed here before the links
            // and popups are dropped.
            DestroyTemporaryLight();

            homePlanet = new ObjectLink(null);
            starLink = null;
            habitablePlanet2 = null;
            squishianPlanet = null;
            testShip = new ObjectLink(null);
			popup = null;
			imagePlayer = null;
		}

		// put all 'saved in save game' vars in here, so they can be used in the save game and respawn
		override public void SaveData(System.IO.StringWriter sw)
		{
			// The order is shared with LoadData: stage, pending-change flag, then the home planet,
			// star, second habitable planet, squish planet and test ship indices, with the base
			// data last. A new field must go in at the same place in both methods.
			HelperFunctions.Write(sw,stage);
			HelperFunctions.Write(sw,bChangeStage);
            HelperFunctions.Write(sw,homePlanet.Index);
           	HelperFunctions.Write(sw,starLink.Index);
			HelperFunctions.Write(sw,habitablePlanet2.Index);
			HelperFunctions.Write(sw,squishianPlanet.Index);
            HelperFunctions.Write(sw, testShip.Index);

			base.SaveData(sw);
		}

		
		// all the vars saved in save/respawn game are read here
		override public void LoadData(System.IO.TextReader sr)
		{
            // Reads one line per value in SaveData's order. Convert throws a FormatException on a
            // line that doesn't parse, and a null line at end of input gives 0 or false.
            string line = sr.ReadLine();
            stage = Convert.ToInt32(line);
            line = sr.ReadLine();
            bChangeStage = Convert.ToBoolean(line);
            line = sr.ReadLine();
            homePlanet.Index = Convert.ToInt32(line);
            line = sr.ReadLine();
            starLink.Index = Convert.ToInt32(line);
            line = sr.ReadLine();
            habitablePlanet2.Index = Convert.ToInt32(line);
            line = sr.ReadLine();
            squishianPlanet.Index = Convert.ToInt32(line);
			line = sr.ReadLine();
			testShip.Index = Convert.ToInt32(line);

			base.LoadData(sr);

            // If the save was taken mid-stage (no change pending), that stage's objects are
            // already in the save. bLoadedStage makes the rerun skip creating them, and
            // bChangeStage is forced so the next Update rebuilds the stage's popup, camera and
            // flags. Example: a save at stage 16 after the bombs were placed has bChangeStage
            // false, so bLoadedStage becomes true and stage 16 reruns without adding four more
            // bombs.
            bLoadedStage = !bChangeStage;
            bChangeStage = true;
		}

		public override void RestartLevel()
		{
			game.The.StartScience();
		}
		
		public override void DoCloseInventPopup()
		{
			SoundManager.The().ResumeCommentry();
		}

		public override int GetFrom()
		{
			return 2;
		}

		// return the string to show in the saved games list
		public override string GetSaveInfo()
		{
			// Stages below 10 are labelled as the introduction and later ones as the tutorial. A
			// save at stage 9 reads "Introduction", one at stage 10 "Tutorial".
			if (stage < 10)
			{
				return "Introduction           Time Played: " + HelperFunctions.TimeToString( this.timePlayed );
			}

			return "Tutorial                  Time Played: " + HelperFunctions.TimeToString( this.timePlayed );
		}

		public override void FillContextHint(TextPopup infoPop)
		{
			infoPop.AddText("This is the introduction - just be good and do what your told and you should be fine", 0);
		}

		public override bool SayInventNext()
		{
			return false;
		}

        /// <summary>
        /// Checks run top to bottom and the first matching rule decides, so their order matters.
        /// Action 5 is refused in every stage. Stage 29's action 2 returns true before the later
        /// rules or the base class are consulted. Anything no rule catches goes to the base class.
        /// </summary>
        public override bool ActionAllowed(int action, int area)
        {			
			// you're never allowed to pause
            if (action == 5)
            {
                return false;
            }
			
            // don't let the player access the galaxy view menu when planning the second mission

            if (stage == 52 || stage == 44 || stage == 46 || stage == 12 || stage == 1)
            {
                // In these five stages action 1 is blocked in areas 3, 4 and 5.
                if (action == 1)
                {
                    if (area == 5 || area == 4 || area == 3)
                    {
                        return false;
                    }
                }
            }

            // lock the invents menu until stage 25

            if (stage == 13 || stage == 14 || stage == 46 || stage == 44 || stage == 29)
            {
                if (action == 4)
                {
                    return false;
                }
            }

            // lock the warp out of system button unless its pressed in the warped out of system menu (stage 23) but in the case that they click on a star they should still 
            // be able to open the system menu

            if (stage == 23 && action == 1 && area != 4)
            {
                // In stage 23 action 1 works only in area 4.
                return false;
            }

            // right at the end view everything

            if (stage == 29)
            {
                if (action == 2)
                {
                    return true;
                }

                // Apart from action 2, stage 29 allows action 1 only in area 2.
                if (action == 1 && area != 2)
                {
                    return false;
                }
            }

            // in the review dialog don't let the player do anything (because there doesn't seem to be a good way of doing it without crashing the game at the moment)

            if (stage >= 140 && stage <= 190)
            {
                // Stages 140 to 190 inclusive cover every review stage.
                if (area == 6 || area == 7)
                {
                    return false;
                }

                // if they're in the planet menu they can't send any ship away until they've destroyed their ship

				// also makes it such that view squish ownedp lanet is never seen

                if (action == 1 && area != 2 && area != 1)
                {
                    // During review, action 1 works only in areas 1 and 2.
                    return false;
                }

                if (action == 4)
                {
                    return false;
                }
            }

            // While a ship is under direct control, action 1 in area 7 is refused in every stage.
            if (game.MainScreen.ControlledShip != null && action == 1 && area == 7)
            {
                return false;
            }

			if (stage == 42 && action == 1) // just after the squish planet is sucked in can't open system menu
            {
                return false;
            }

			// Area 7 stays closed until stage 41. At stage 41 it becomes the only area where
			// action 1 works.
			if (area == 7 && stage < 41)
			{
				return false;
			}
			
			if (stage == 41)
			{
				if (action == 1 && area != 7)
				{
					return false;
				}
			}
		
			// Once stage 42's completeTimer is running, action 2 is held back until the timer runs
			// out.
			if (stage == 42 && completeTimer > 0.0f && action == 2)
			{
				return false;
			}

            if (stage > 50 && stage < 59 && action == 3)
            {
                return false;
            }

			// Area 6 is open only in stages 51 to 58 and from 240 up. For example, stages 50 and
			// 59 are refused, while stage 55 goes on to the base check.
			if (area == 6)
			{
				if (stage <= 50)  // galaxy menu unlocked at 50
				{
					return false;
				}

				if (stage >= 59 && stage < 240)
				{
					return false;
				}
			}

            return base.ActionAllowed(action, area);
        }

        public override void ShowMissionBrief()
        {
            string	missionBrief = "Levels/IntroBrief";
			
			game.MainScreen.ShowLevelInfo(0, missionBrief, 1.0f);
        }

        /// <summary>
        /// Stage 1 can be skipped only after its image player has run for more than five seconds.
        /// Stages 2 and 3 can be skipped at once, and no stage from 4 on can. Stage 1 reads
        /// imagePlayer directly, so it depends on ChangeState having built it.
        /// </summary>
        public override bool CanSkip()
        {
            if (stage == 1)
            {
                float delay = 5.0f;
                if (imagePlayer.timeGone > delay)
                {
                    return true;
                }
            }
            else if (stage < 4)
            {
                return true;
            }

            return false;
        }

        // update the level

        public override void	Update( float gameTime )
        {
            float	dT = gameTime;

            // While the screen's AllowInput flag is set the whole update is skipped, including the
            // timers, the base update and any pending stage change.
            if ((game.MainScreen.Flags & RelativityScreen.Flag_AllowInput) != 0)
                return;

			// keep the test ship running between the edges of the galaxy

            // if the testship go outsie the galaxy tell it to come back (done in such a way the player can still mess with it to a certain extent

			if (testShip.AsShip() != null)
			{
				// With Extents.x = 1000, once the ship passes x = 950 its target flips to (-1000,
				// 0), and past x = -950 it flips back to (1000, 0). LaunchedPos is reset to the
				// turning point each time.
				Ship testS = testShip.AsShip();

                if (testS.Position.x > (game.TheGalaxy.Extents.x * 0.95f)) // if get too close to the edge chage the target
				{
                    testS.TargetPos = new Vector2(0.0f - game.TheGalaxy.Extents.x, 0.0f);
                    testS.LaunchedPos = testS.Position;
				}

                if (testS.Position.x < (0.0f - game.TheGalaxy.Extents.x * 0.95f)) // if get too close to the edge chage the target
				{
                    testS.TargetPos = new Vector2(game.TheGalaxy.Extents.x, 0.0f);
                    testS.LaunchedPos = testS.Position;
				}
            }

            // Holding the left mouse button during the intro images jumps straight to stage 4 once
            // CanSkip allows it. The image player is shut down and dropped first so its pages end.
            if (stage < 4 && Input.GetMouseButton(0) && imagePlayer != null && this.CanSkip() == true)
            {
                bChangeStage = true;
                stage = 4;
                imagePlayer.Shutdown();
                imagePlayer = null;
            }

            if (stage == 12 && this.bPlayed12 == false)
            {
                SoundManager.The().PlayIntro(12);
                this.bPlayed12 = true;
            }

            if (completeGameTimer > 0.0f)
            {
                // The || short-circuits, so the home planet is looked up only outside stages 60
                // and 61.
                if (stage == 60 || stage == 61 || homePlanet.AsPlanet().PlayerPlanet.NumSpaceTimeBombs > 0)
                {
                    this.completeGameTimer -= dT;

                    if (this.completeGameTimer < 0.0f)
                    {
                        bChangeStage = true;
                        stage = 62;
                    }
                }
            }

			// Stage 42 only counts its timer down. The stages checked next also close the popup
			// when their time runs out.
			if (completeTimer > 0.0f && stage == 42)
			{
				completeTimer -= dT;
			}
			
			if (completeTimer > 0.0f)
            {
				if (stage == 44 || stage == 52 || stage == 61)
				{
                	 completeTimer -= dT;
				
                	 if (completeTimer < 0.0f)
                	 {
                    	// Destroy is called directly, then the pop setter runs with null.
                    	pop.Destroy(true);
                    	pop = null;
                	 }
				}
            }

            // The base update runs before ChangeState, so a stage change raised during the base
            // update is handled in the same frame.
            base.Update( gameTime );
            
            if (bChangeStage)
            {
                ChangeState();
            }
        }

        /// <summary>
        /// Builds at most one point light, and does nothing if one already exists. The light sits
        /// at (100, 0, 50) with range 250 and intensity 3. Stage 4 creates it and stage 9 removes
        /// it.
        /// </summary>
        private void CreateTemporaryLight()
        {
            if (this.temporaryLight == null)
            {
                temporaryLight = new GameObject();

                temporaryLight.transform.position = new Vector3(100.0f, 0.0f, 50.0f);

                Light newLight = temporaryLight.AddComponent<Light>();

                if (newLight != null)
                {
                    newLight.type = LightType.Point;
                    newLight.range = 250.0f;
                    newLight.intensity = 3.0f;
                }
            }
        }

        /// <summary>
        /// Nulling the field lets a later CreateTemporaryLight build a new light. The call does
        /// nothing when no light exists.
        /// </summary>
        private void DestroyTemporaryLight()
        {
            if (this.temporaryLight != null)
            {
                MonoBehaviour.Destroy(this.temporaryLight);
                this.temporaryLight = null;
            }
        }

        /// <summary>
        /// Resolves the same five links whose indices SaveData writes and LoadData restores.
        /// </summary>
        override public void FixLinks()
        {
            homePlanet.FixLink();
            starLink.FixLink();
            habitablePlanet2.FixLink();
            squishianPlanet.FixLink();
			testShip.FixLink();
        }

		/// <summary>
		/// Opening a menu at stage 13 or 23 counts as the step the text asked for and advances one
		/// stage. During stages 14 to 19 it only clears the on-screen text and leaves the stage
		/// unchanged. Cutting NextPopup first detaches any text chained after the current popup.
		/// </summary>
		public override void MenuOpened( Popup newMenu )
		{
            if (stage == 13) // check the user has clicked on the invent core in the menu
			{
				// shut down whatever text was (is) on screen and move on one
				if (this.pop != null)
				{
					pop.NextPopup = null;
				}

				bChangeStage = true;
				this.stage++;
            }
            else if (stage > 13 && stage < 20)
			{
				// shut down whatever text was (is) on screen
				if (this.pop != null)
				{
					pop.NextPopup = null;
				}

				game.MainScreen.EmptyPopupList();
				pop = null;
            }
            else if (stage == 23)
            {
				// shut down whatever text was (is) on screen and move on one
				if (this.pop != null)
				{
					pop.NextPopup = null;
				}

				bChangeStage = true;
                this.stage++;
            }
		}

		/// <summary>
		/// Stage 25 waits for the LifespanV1 invention to be queued, then moves to 26.
		/// </summary>
		public override void InventionQueued( int idx )
		{
			if ( this.stage == 25 && idx == RelativityGame.Invent_LifespanV1 )
			{
				bChangeStage = true;
				stage++;				
			}
			
		}

		/// <summary>
		/// Stage 26 moves on to 27 when LasersV2 is taken off the queue.
		/// </summary>
		public override void InventionDeQueued( int idx )
		{

			if ( stage == 26 && idx == RelativityGame.Invent_LasersV2 )
			{
				bChangeStage = true;
				stage++;				
			}
			
		}
		
		/// <summary>
		/// Finishing LifespanV1 during stage 26 or 27 jumps to 28, whichever of the two the player
		/// had reached.
		/// </summary>
		public override void InventionInvented( int idx )
		{
			if ( stage == 26 || stage == 27 )
			{
				if ( idx == RelativityGame.Invent_LifespanV1 )
				{
					bChangeStage = true;
					stage = 28;
				}
				
			}

            base.InventionInvented(idx); // updates stored information (used for inventions I already have our newly discovered stuff)
		}

		
		/// <summary>
		/// Clears the auto-save before returning to the front end, the same steps stage 300 takes.
		/// </summary>
		public override void GotToNextLevel()
		{
			PersistentData.DeleteKey( game.AUTO_SAVE_KEY );
            game.The.StartFrontEnd();
		}

		/// <summary>
		/// Moves stages 41, 43, 45, 50 and 60 each to the next stage. No target stage matches a
		/// later check, so one call moves at most one stage.
		/// </summary>
		public override void PlanetSelectClosed()
		{		
			if ( stage == 41 )
			{
				bChangeStage = true;
				stage = 42;
			}

			if ( stage == 43 )
			{
				bChangeStage = true;
				stage = 44;
			}

			if ( stage == 45 )
			{
				bChangeStage = true;
				stage = 46;
			}

			if ( stage == 60 )
			{
				bChangeStage = true;
				stage = 61;
			}

            if (stage == 50)
            {
                bChangeStage = true;
                stage = 51;
            }
			base.PlanetSelectClosed();
		}
		
		
		/// <summary>
		/// Taking control of a ship in stage 21 forces ships into orbit without changing stage. In
		/// the listed stages, including every review result stage, it restarts the review at 140.
		/// </summary>
		public override void ShipUnderControl( Ship ship )
		{
            if (stage == 21)
            {
                game.MainScreen.Flags |= RelativityScreen.Flag_ForceShipsIntoOrbit;
            }
			
			if ( stage == 29 || stage == 13 || stage == 14 || stage == 46 || stage == 150 || stage == 160 || stage == 170 || stage == 180 || stage == 190 )
			{
				bChangeStage = true;
				stage = 140; // this is a special review stage
				game.MainScreen.Flags |= RelativityScreen.Flag_ForceShipsIntoOrbit;
			}
		}

		/// <summary>
		/// Each ship-ending callback maps any review stage to its own result stage: destroyed or
		/// burned up gives 150, out of fuel 160, out of time 180, landed home 190. In stage 21 they
		/// all move to 22. Each one also pulls the camera back to the home planet at range 100.
		/// </summary>
		public override void ShipDestroyed( Ship ship, bool controlled )
		{
			if ( stage == 140 || stage == 150 || stage == 160 || stage == 170 || stage == 180 || stage == 190 )
			{
				bChangeStage = true;
				stage = 150;

                game.MainScreen.CameraPullObject = new ObjectLink(this.homePlanet.Object);
                game.MainScreen.CameraPullRange = 100.0f;
			}
			
			if ( stage == 21 )
			{
				bChangeStage = true;
				stage = 22;
				
                game.MainScreen.CameraPullObject = new ObjectLink(this.homePlanet.Object);
                game.MainScreen.CameraPullRange = 100.0f;
			}
		}

		public override void ShipOutOfFuel( Ship ship )
		{			
			if ( stage == 140 || stage == 150 || stage == 160 || stage == 170 || stage == 180 || stage == 190 )
			{
				bChangeStage = true;
				stage = 160;
				
                game.MainScreen.CameraPullObject = new ObjectLink(this.homePlanet.Object);
                game.MainScreen.CameraPullRange = 100.0f;
			}

			if ( stage == 21 )
			{
				bChangeStage = true;
				stage = 22;
				
                game.MainScreen.CameraPullObject = new ObjectLink(this.homePlanet.Object);
                game.MainScreen.CameraPullRange = 100.0f;
			}
		}

		public override void ShipOutOfTime( Ship ship )
		{
			if ( stage == 140 || stage == 150 || stage == 160 || stage == 170 || stage == 180 || stage == 190 )
			{
				bChangeStage = true;
				stage = 180;
				
                game.MainScreen.CameraPullObject = new ObjectLink(this.homePlanet.Object);
                game.MainScreen.CameraPullRange = 100.0f;
			}
			
			if ( stage == 21 )
			{
				bChangeStage = true;
				stage = 22;
				
                game.MainScreen.CameraPullObject = new ObjectLink(this.homePlanet.Object);
                game.MainScreen.CameraPullRange = 100.0f;
			}
		}

		/// <summary>
		/// Burning up gives the same result stage, 150, as a destroyed ship.
		/// </summary>
		public override void ShipBurnedUp( Ship ship, Planet plan, bool control)
		{
			if ( stage == 140 || stage == 150 || stage == 160 || stage == 170 || stage == 180 || stage == 190 )
			{
				bChangeStage = true;
				stage = 150;
				
                game.MainScreen.CameraPullObject = new ObjectLink(this.homePlanet.Object);
                game.MainScreen.CameraPullRange = 100.0f;
			}
			
			if ( stage == 21 )
			{
				bChangeStage = true;
				stage = 22;
				
                game.MainScreen.CameraPullObject = new ObjectLink(this.homePlanet.Object);
                game.MainScreen.CameraPullRange = 100.0f;
			}
		}

        /// <summary>
        /// Launching a ship in the review start stage removes its popup.
        /// </summary>
        public override void ShipLaunched(Ship ship)
        {
            if(stage == 140)
            {
                game.MainScreen.RemovePopup( this.pop );
            }

            base.ShipLaunched(ship);
        }

		public override void ShipLandedOnOwnPlanet(Planet plan, Ship ship)
		{
			// done if got home!   
			
			if ( stage == 140 || stage == 150 || stage == 160 || stage == 170 || stage == 180 || stage == 190 )
			{
				// Landing home ends the review from any review stage with 190.
				bChangeStage = true;
				stage = 190;
				
                game.MainScreen.CameraPullObject = new ObjectLink(this.homePlanet.Object);
                game.MainScreen.CameraPullRange = 100.0f;
			}

		}

		public override void PlanetSettled(Planet plan, Ship ship)
		{
			// dont need to use this, keep it just in case though
		}

		/// <summary>
		/// Only an attack on the squish planet counts, in stage 46 or any stage from 131 to 199,
		/// which covers the review stages. It moves the level to 50 and pulls the camera in closer,
		/// to range 30.
		/// </summary>
		public override void PlanetAttacked(Planet plan, Ship ship)
		{
			if ( plan == squishianPlanet.Object 
				&& ( stage == 46 || (stage > 130 && stage < 200) ) ) // were in REVIEW!!
			{
				bChangeStage = true;
				stage = 50;
				
                game.MainScreen.CameraPullObject = new ObjectLink(this.squishianPlanet.Object);
                game.MainScreen.CameraPullRange = 30.0f;
			}
		}
		
		/// <summary>
		/// ButtonType_A advances one stage unless a change is already pending; then the click only
		/// empties the popup list. A second click before ChangeState runs therefore cannot skip a
		/// stage. Reaching 63 jumps to the ending stage 300.
		/// </summary>
		public override void ButtonClicked( int button, Messenger clicker )
		{
			switch (button)
			{
                case ButtonType_A:  // standard, next stage on click
                    if (!bChangeStage)
                    {
                        bChangeStage = true;
                        stage++;

                        if (stage == 63)
                        {
                            stage = 300; // ending
                        }
                    }
                    else
                    {
                        game.MainScreen.EmptyPopupList();
                    }

                    game.MainScreen.Flags |= RelativityScreen.Flag_DisableInputHack;

                    break;

                // The image timer advances like A but also shuts the image player down, and it
                // does not set the input flag.
                case ButtonType_ImageTimer:
                    if (!bChangeStage)
                    {
                        bChangeStage = true;
                        stage++;

                        if (imagePlayer != null)
                        {
                            imagePlayer.Shutdown();
                            imagePlayer = null;
                        }
                    }
                    break;

                // Button 1 counts only at stage 10, moving the level to 11.
                case 1: // intro player accept new login
                    if (!bChangeStage)
                    {
                        if (stage == 10)
                        {
                            bChangeStage = true;
                            stage++;
                        }
                    }
                    break;

                default:
                    break;
			}

			base.ButtonClicked(button, clicker);
		}
		
        //----------------------------------------------------------------------

        private void ChangeState()
        {
            // Runs the setup for the current stage. Most cases build a TextPopup from a text asset
            // with this controller as MessageTo, set screen flags and the camera, and clear
            // bChangeStage. Cases 7, 8 and 17 leave bChangeStage true and only redirect the stage,
            // so the next Update runs ChangeState again for the new stage. Volume is 0.2 through
            // stage 3 and 0.4 from stage 4 on.
            if ( stage < 4 )
            {
                SoundManager.The().ChangeVolume(0.2f);
            }
            else
            {
                SoundManager.The().ChangeVolume(0.4f);
            }

            game.Log("Science_Stage_" + stage);

            int	i;

            switch (stage)
            {
                // Stages 1 to 3 each show one numbered page of the intro image set. A click, a
                // skip or the image timer moves them on.
                case 1:
                    imagePlayer = new ImagePlayer("Introduction/IntroPics", this, 1);
                    imagePlayer.MaxFadeTime = INTRO_FADE_TIME;
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(imagePlayer);
                    bChangeStage = false;
                    game.MainScreen.Flags &= ~RelativityScreen.Flag_StopSystems;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    SoundManager.The().PlayScienceIntro(1);
                    break;

                case 2:
                    imagePlayer = new ImagePlayer("Introduction/IntroPics", this, 2);
                    imagePlayer.MaxFadeTime = INTRO_FADE_TIME;
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(imagePlayer);
                    bChangeStage = false;
                    game.MainScreen.Flags &= ~RelativityScreen.Flag_StopSystems;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    SoundManager.The().PlayScienceIntro(2);
                    break;

                case 3:
                    imagePlayer = new ImagePlayer("Introduction/IntroPics", this, 3);
                    imagePlayer.MaxFadeTime = INTRO_FADE_TIME;
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(imagePlayer);
                    bChangeStage = false;
                    game.MainScreen.Flags &= ~RelativityScreen.Flag_StopSystems;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    SoundManager.The().PlayScienceIntro(3);
                    break;

                case 4:
                    this.pop = new TextPopup();
                    this.pop.AddTextFrom("Science/science04", HelperFunctions.TEXT_COLOUR_WHITE);
                    this.pop.MessageTo = this;
                    this.pop.SetTimeUntilContinueButtonShows(2.0f);
                    // Pushing the scroll time to float.MaxValue means the text never scrolls by
                    // itself.
                    this.pop.SetTimeUntilTextScrolls(float.MaxValue);
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(this.pop);
                    game.MainScreen.Flags |= RelativityScreen.Flag_ControlPan;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    bChangeStage = false;
                    game.TheCamera.CameraLookAt = new Vector3(0.0f, 0.0f, 15.0f);
                    SoundManager.The().PlayIntro(4);
                    CreateTemporaryLight();
                    bChangeStage = false;
                    SoundManager.The().PlayScienceIntro(4);
                    break;

                case 5:
                    this.pop = new TextPopup();
                    this.pop.AddTextFrom("Science/science05", HelperFunctions.TEXT_COLOUR_WHITE);
                    this.pop.MessageTo = this;
                    this.pop.SetTimeUntilContinueButtonShows(2.0f);
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(this.pop);

                    // Creates the single home planet at the origin. After a load it already
                    // exists, and homePlanet was restored from the save.
                    if (!bLoadedStage)
                    {
                        Planet homePlanetPlanet = new Planet();
                        homePlanetPlanet.Position = new Vector2(0f, 0f);
                        homePlanetPlanet.Mass = 4.0f;
                        homePlanetPlanet.Radius = 4.0f;

                        homePlanetPlanet.TextureName = "planet14";

                        homePlanet = new ObjectLink(homePlanetPlanet);

                        game.TheGalaxy.AddHeavyObject(homePlanetPlanet);
                        homePlanetPlanet.LoadRelativityContent();
                    }

                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ControlPan;
                    game.TheCamera.CameraLookAt = new Vector3(0.0f, 0.0f, 15.0f);
                    bChangeStage = false;
                    SoundManager.The().PlayScienceIntro(5);
                    break;

                case 6:
                    this.pop = new TextPopup();
                    this.pop.AddText("Poor petunias....");
                    this.pop.MessageTo = this;
                    this.pop.SetTimeUntilContinueButtonShows(5.0f);
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(this.pop);

                    if (!bLoadedStage)
                    {
                        Debris junk = new Debris();
                        // The debris starts 17 units left of the stage 5 home planet at the
                        // origin.
                        junk.Position = new Vector2(-17.0f, 0f);
                        junk.Mass = 0.001f;
                        junk.SpeedModifier = 2.5f;
                        junk.Radius = 2.0f;

                        junk.TextureName = "SpaceJunk/Junk1";

                        game.TheGalaxy.AddHeavyObject(junk);
                        junk.LoadRelativityContent();
                    }

                    game.TheCamera.CameraLookAt = new Vector3(0.0f, 0.0f, 15.0f);
                    game.MainScreen.Flags |= RelativityScreen.Flag_ControlPan;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    bChangeStage = false;
                    SoundManager.The().PlayScienceIntro(6);
                    break;
 
                // Jumps straight to 9 with the change still pending. bLoadedStage is cleared at
                // the end of this call, so stage 9 rebuilds its objects even when the load
                // happened at stage 7.
                case 7:
                    stage += 2;
                    bChangeStage = true;
                    break;

                // Stage 8 also leads to 9.
                case 8:
                    stage++;
                    bChangeStage = true;
                    break;


                /////////////////////////////////////////////////////////////////


                case 9:
                    // The stage 4 light is removed once the full system is built.
                    DestroyTemporaryLight();

                    // make some new planets here
                    if (!bLoadedStage)
                    {
                        // Clears every heavy object, including the stage 5 planet and the stage 6
                        // debris, before building the system at (400, 300).
                        game.TheGalaxy.ClearHeavyObjectList();

                        int restrictHabitable = 0;

                        this.CreatePlanetarySystem(new Vector2(400.0f, 300.0f), 6, 0, ref restrictHabitable);


                        // find my planet, texture and resize it
                        RelativityObject listObject = game.TheGalaxy.HeavyObjectListHead;
                        // Walks three links from the head, so the fourth object in the list
                        // becomes the home planet. This depends on the order in which
                        // CreatePlanetarySystem adds objects.
                        for (i = 0; i < 3; i++)
                        {
                            listObject = listObject.Next;
                        }

                        homePlanet = new ObjectLink(listObject);
                        homePlanet.AsPlanet().Mass = 4.0f;
                        homePlanet.AsPlanet().Radius = 4.0f;
                        homePlanet.AsPlanet().TextureName = "planet14";
                        homePlanet.AsPlanet().AddInTime = 0f;
                        homePlanet.AsPlanet().LoadRelativityContent();
                        homePlanet.AsPlanet().RemoveRenderObject();
                        homePlanet.AsPlanet().AddRenderObject();
                    }



                    this.pop = new TextPopup();
                    this.pop.AddTextFrom("Science/science09", HelperFunctions.TEXT_COLOUR_WHITE);
                    this.pop.MessageTo = this;
                    this.pop.SetTimeUntilContinueButtonShows(2.0f);
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(this.pop);
                    // The planet's 2D y becomes world z, and the camera looks at a point 15 units
                    // beyond it on that axis.
                    game.TheCamera.CameraLookAt = new Vector3(homePlanet.Object.Position.x, 0.0f, homePlanet.Object.Position.y + 15.0f);
                    game.MainScreen.CameraPullRange = 100.0f;
                    game.MainScreen.CameraPullObject = new ObjectLink(this.homePlanet.Object);

                    game.MainScreen.Flags |= RelativityScreen.Flag_ControlPan;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    bChangeStage = false;
                    SoundManager.The().PlayScienceIntro(9);
                    break;

                case 10: // first fly around
                    // After a load the player planet, ship and star link already exist, so only
                    // the popup and flags are rebuilt.
                    if (!bLoadedStage)
                    {
                        // Makes the home planet the player's, then gives it an autopilot ship
                        // aimed at the galaxy's left edge. Update then turns the ship back and
                        // forth between the edges.
                        homePlanet.AsPlanet().SetPlayerPlanet();

                        // set up the sciene ship
                        Ship testS = homePlanet.AsPlanet().PlayerPlanet.AddNewShip();

                        testS.extraPowerMult = 4.0f;
                        testS.modelName = "Models/ToodianShips/Toodian3";
                        game.MainScreen.ControlledShip = testS;
                        testS.OnAutoPilot = true;
                        testS.TargetPos = new Vector2(0.0f - game.TheGalaxy.Extents.x, 0.0f);

                        testShip = new ObjectLink(testS);

                        // The star is taken from the home planet so that stage 16 can place the
                        // bombs around it.
                        starLink = homePlanet.AsPlanet().PlanetStar;
                    }

                    this.pop = new TextPopup();
                    this.pop.AddTextFrom("Science/science10", HelperFunctions.TEXT_COLOUR_WHITE);
                    this.pop.MessageTo = this;
                    this.pop.SetTimeUntilContinueButtonShows(2.0f);
                    this.pop.SetTimeUntilTextScrolls(float.MaxValue);
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(this.pop);
                    game.MainScreen.Flags |= RelativityScreen.Flag_ControlPan;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    bChangeStage = false;
                    SoundManager.The().PlayScienceIntro(10);
                    break;

                case 11:
                    this.pop = new TextPopup();
                    this.pop.AddTextFrom("Science/science11", HelperFunctions.TEXT_COLOUR_WHITE);
                    this.pop.MessageTo = this;
                    this.pop.SetTimeUntilContinueButtonShows(3.0f);
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(this.pop);
                    game.MainScreen.Flags |= RelativityScreen.Flag_ControlPan;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    bChangeStage = false;
                    SoundManager.The().PlayScienceIntro(11);
                    break;

                case 12:
                    this.pop = new TextPopup();
                    this.pop.AddTextFrom("Science/science12", HelperFunctions.TEXT_COLOUR_WHITE);
                    this.pop.MessageTo = this;
                    this.pop.SetTimeUntilContinueButtonShows(2.0f);
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(this.pop);
                    game.MainScreen.Flags |= RelativityScreen.Flag_ControlPan;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    bChangeStage = false;
                    SoundManager.The().PlayScienceIntro(12);
                    break;

                case 13:
                    this.pop = new TextPopup();
                    this.pop.AddTextFrom("Science/science13", HelperFunctions.TEXT_COLOUR_WHITE);
                    this.pop.MessageTo = this;
                    this.pop.SetTimeUntilContinueButtonShows(2.0f);
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(this.pop);
                    game.MainScreen.Flags |= RelativityScreen.Flag_ControlPan;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    bChangeStage = false;
                    CameraPan.singleton.forceTarget = 0.6f; // enough that the select bar can still be seen
                    CameraPan.singleton.forceMaxSpeed = 0.03f;
                    SoundManager.The().PlayScienceIntro(13);
                    break;

                case 14:
                    if (!bLoadedStage)
                    {
                        // The test ship is destroyed and control cleared before the wave is added.
                        // Resetting testShip stops Update from steering it.
                        if (testShip.AsShip() != null)
                        {
                            testShip.AsShip().Destroy(true);
                            game.MainScreen.ControlledShip = null;
                            testShip = new ObjectLink(null);
                        }

                        SpaceTimeWave stw = new SpaceTimeWave();
                        stw.WaveType = SpaceTimeWave.WaveType_Forwards;
                        // (1, 1) normalized is about (0.707, 0.707). The wave starts about 353.6
                        // units back from the home planet on each axis, 500 away, and moves toward
                        // it at speed 28, reaching it in about 17.9 time units if nothing changes
                        // its course.
                        Vector2 dir = new Vector2(1.0f, 1.0f);
                        dir.Normalize();

                        Vector2 newPos = homePlanet.AsPlanet().Position - dir * 500.0f;
                        dir *= 28f;

                        stw.Velocity = dir;
                        stw.StrengthAtCentre = 34.0f;

                        stw.Position = newPos;

                        stw.Setup();

                        stw.OwnerGod = God.GOD_HUMAN;
                        game.TheGalaxy.AddHeavyObject(stw);

                        // The camera follows the wave instead of the planet.
                        game.MainScreen.CameraPullObject = new ObjectLink(stw);
                    }

                    this.pop = new TextPopup();
                    this.pop.AddTextFrom("Science/science14", HelperFunctions.TEXT_COLOUR_WHITE);
                    this.pop.MessageTo = this;
                    this.pop.SetTimeUntilContinueButtonShows(2.0f);
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(this.pop);
                    game.MainScreen.Flags |= RelativityScreen.Flag_ControlPan;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    bChangeStage = false;
                    CameraPan.singleton.forceTarget = 1.6f; // enough that the select bar can still be seen
                    CameraPan.singleton.forceMaxSpeed = 0.03f;
                    SoundManager.The().PlayScienceIntro(14);
                    break;

                case 15:
                    this.pop = new TextPopup();
                    this.pop.AddTextFrom("Science/science15", HelperFunctions.TEXT_COLOUR_WHITE);
                    this.pop.MessageTo = this;
                    this.pop.SetTimeUntilContinueButtonShows(2.0f);
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(this.pop);
                    game.MainScreen.Flags |= RelativityScreen.Flag_ControlPan;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    bChangeStage = false;
                    SoundManager.The().PlayScienceIntro(15);
                    break;

                case 16:
                    // set up time bombs

                    Star starL = starLink.AsStar();

                    // Skipped after a load because the saved galaxy already holds the bombs.
                    if (!bLoadedStage)
                    {
                        for (i = 0; i < 4; i++)
                        {
                            Ship newBomb = new Ship();
                            newBomb.TextureName = "ships/bomb1";
                            newBomb.LoadRelativityContent();

                            newBomb.ShipType = Ship.ShipType_Bomb;

                            newBomb.EnginePower = 100.0f;

                            newBomb.FuelCapacity = 100000.0f;
                            newBomb.Fuel = 100000.0f;
                            newBomb.TimeSpan = 13;
                            // Bombs are staggered: remaining times are 6, 7.5, 9 and 10.5 for i =
                            // 0 to 3.
                            newBomb.TimeRemaining = 6 + 1.5f * i;
                            newBomb.Name = "Space/Time Bomb!";
                            newBomb.LifespanLevel = 0;

                            newBomb.OnAutoPilot = true;

                            // Bomb 0 sits at +x, 1 at -x, 2 at -y and 3 at +y, each 80 units from
                            // the star. Each target equals its start point, so the bombs hold
                            // position.
                            Vector2 bombOffset = new Vector2(80.0f, 0.0f);
                            if (i == 1) 
                            {
                                bombOffset = new Vector2(-80.0f, 0.0f);
                            }
                            else if (i == 2)
                            {
                                bombOffset = new Vector2(0.0f, -80.0f);
                            }
                            else if (i == 3)
                            {
                                bombOffset = new Vector2(0.0f, 80.0f);
                            }

                            newBomb.Position = starL.Position + bombOffset;
                            newBomb.TargetPos = starL.Position + bombOffset;

                            newBomb.OwnerGod = God.GOD_HUMAN;
                            game.TheGalaxy.AddHeavyObject(newBomb);

                        }
                    }

                    // starL comes from starLink, set in stage 10 or restored by LoadData, so the
                    // camera uses it even when bomb creation was skipped.
                    game.MainScreen.CameraPullObject = new ObjectLink(starL);

                    this.pop = new TextPopup();
                    this.pop.AddTextFrom("Science/science16", HelperFunctions.TEXT_COLOUR_WHITE);
                    this.pop.MessageTo = this;
                    this.pop.SetTimeUntilContinueButtonShows(2.0f);
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(this.pop);
                    game.MainScreen.Flags |= RelativityScreen.Flag_ControlPan;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    bChangeStage = false;
                    CameraPan.singleton.forceTarget = 3.0f;
                    CameraPan.singleton.forceMaxSpeed = 0.03f;
                    SoundManager.The().PlayScienceIntro(16);
                    break;

                case 17:
                    // Goes straight to the closing text at 299.
                    this.stage = 299;
                    bChangeStage = true;
                    break;

               // Clicking A on this popup moves the stage to 300.
               case 299:
                    this.pop = new TextPopup();
                    this.pop.AddTextFrom("Science/science299", HelperFunctions.TEXT_COLOUR_WHITE);
                    this.pop.MessageTo = this;
                    this.pop.SetTimeUntilContinueButtonShows(2.0f);
                    this.pop.SetTimeUntilTextScrolls(float.MaxValue);
                    game.MainScreen.EmptyPopupList();
                    game.MainScreen.AddPopup(this.pop);
                    game.MainScreen.Flags |= RelativityScreen.Flag_ControlPan;
                    game.MainScreen.Flags |= RelativityScreen.Flag_ForceOldBuildings;
                    game.MainScreen.Flags |= RelativityScreen.Flag_NoPlanetsNeededToCont;
                    bChangeStage = false;
                    SoundManager.The().PlayScienceIntro(17);
                    break;

                // Ends the level the same way as GotToNextLevel.
                case 300:
					PersistentData.DeleteKey( game.AUTO_SAVE_KEY );
                    game.The.StartFrontEnd();
                    break;

                default:
                    break;
            }

            // Load skipping covers only the first stage run after LoadData.
            this.bLoadedStage = false;
        }

		/// <summary>
		/// Backing field for pop. Writing through pop destroys the old popup first.
		/// </summary>
		private TextPopup popup;
		/// <summary>
		/// Plays the intro image pages in stages 1 to 3, and is nulled once shut down.
		/// </summary>
		private ImagePlayer imagePlayer;

		// science stuff
		private	ObjectLink		homePlanet;
		/// <summary>
		/// These are links rather than direct references, so they can be saved as indices and
		/// resolved again by FixLinks.
		/// </summary>
		private	ObjectLink		starLink;

		private ObjectLink habitablePlanet2;
		private ObjectLink squishianPlanet;
		private ObjectLink testShip;
		/// <summary>
		/// Point light built in stage 4 and destroyed in stage 9 or on deactivate.
		/// </summary>
		private GameObject temporaryLight;
    }
}
