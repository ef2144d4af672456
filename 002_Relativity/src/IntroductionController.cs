/*
 * Runs the game's introduction and tutorial as a numbered stage machine on top of FlowController.
 * Event overrides (button clicks, opened menus, queued or finished inventions, ship and planet
 * events) change the stage field and raise bChangeStage. Update first runs the per-frame checks
 * for the current stage, then calls ChangeState, which sets up the popup, screen flags, camera
 * pull and voice line for the new stage. Stages that show something clear bChangeStage;
 * pass-through stages leave it raised, so the following frame sets up the next number.
 * ActionAllowed and ForceMapClick restrict input by stage, and SaveData and LoadData keep the
 * stage and object links in one fixed line order.
 */
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// These are the stages of the tutorial. This controller decides what things can be done, and indeed how
/// the campaign is begun and ended.
/// </summary>
public class IntroductionController : FlowController
{
	// Use this for initialization
	public IntroductionController()
	{
		game.The.Reset();
		// Starting at stage 4 with bChangeStage raised makes the first Update call ChangeState
		// case 4, which shows the opening popup.
		stage = 4;
		bChangeStage = true;

		
		// Each link starts as an empty ObjectLink instead of null, so homePlanet.Object or
		// AsPlanet() can be read before any planet exists; OnDeactivate restores this same empty
		// state.
		homePlanet = new ObjectLink(null);
		habitablePlanet = new ObjectLink(null);
		habitablePlanet2 = new ObjectLink(null);
		squishianPlanet = new ObjectLink(null);
		targetPlanet = new ObjectLink(null);
		// All 25 junk slots start empty; during stages 43 and 44 the junk loop in Update treats an
		// empty slot as one to spawn a new alien ship into.
		for (int i = 0; i < NUM_SPACE_JUNK; i++)
		{
			spaceJunk[i] = new ObjectLink(null);
		}
		
		Type = FlowType_Intro;
		// Build speed factor is 1.0 in the free build and 6.5 otherwise, chosen by
		// GameSettings.isFree before any stage runs.
		game.BuildModifier = 1.0f;
		if (!GameSettings.isFree)
		{
			game.BuildModifier = 6.5f;
		}
		
		// False so the first ChangeState creates its world objects; only LoadData sets it true.
		bLoadedStage = false;
		// Stage 44 sets this again to 1 or 5 when it begins, so this starting value is replaced
		// before it is used for counting.
		junkToDestroy = 5;
		
		finishTimer = 10;
		// Both timers start negative; the countdowns in Update only tick while a timer is above
		// zero, so these two are inactive until a stage or a bomb arms them.
		completeTimer = -1.0f;
		completeGameTimer = -1.0f;
		
		bPlayed12 = false;
		
		SoundManager.The().PlayMusic(1, 1.0f, 0.4f);
		// Sets every entry from 0 to NumInventions-1 and 0 to NumBuilds-1 to true in the two
		// inherited arrays, marking each invention and build as done before.
		for (int i = 0; i < RelativityGame.NumInventions; i++)
		{
			inventionInventedBefore[i] = true;
		}
		for (int i = 0; i < RelativityGame.NumBuilds; i++)
		{
			buildingBuiltBefore[i] = true;
		}
	}

	/// <summary>
	/// Assigning any value, including null, first calls Destroy(true) on the popup already held, so
	/// a stage can write pop = new TextPopup() without cleaning up the previous popup first.
	/// </summary>
	public TextPopup pop
	{
		get {return popup;}
		set 
		{
			if (popup != null)
			{
				popup.Destroy(true);
			}
			popup = value;
		}
	}
	
	public int Stage { get { return stage; } }
	
	public override void CentralWheelOpened()
	{
		// In the five failure stages (150, 160, 170, 180, 190), opening the central wheel takes
		// down the current explanation popup and clears the pop reference.
		if (stage == 150 || stage == 160 || stage == 170 || stage == 180 || stage == 190)
		{
			if (pop != null)
			{
				pop.Destroy(true);
				pop = null;
			}
		}
	}

	public override void OnDeactivate()
	{
		// Removes the temporary light and swaps every link for an empty one; the linked planets
		// and ships are only unlinked here, not destroyed.
		DestroyTemporaryLight();
		homePlanet = new ObjectLink(null);
		habitablePlanet = new ObjectLink(null);
		habitablePlanet2 = new ObjectLink(null);
		squishianPlanet = new ObjectLink(null);
		targetPlanet = new ObjectLink(null);
		for (int i = 0; i < NUM_SPACE_JUNK; i++)
		{
			spaceJunk[i] = new ObjectLink(null);
		}
		
	}
	
	public override bool ForceMapClick()
	{
		// A map click is forced in stages 46 and 52 and across the whole 101 to 199 band, which
		// covers flight stage 140 and its failure stages 150 to 190.
		if (stage == 46 || stage == 52)
		{
			return true;
		}
		if (stage > 100 && stage < 200)
		{
			return true;
		}
		return false;
	}
	
	public override void SaveData(StringWriter sw)
	{	
		// Writes one value per line in a fixed order: stage, bChangeStage, the five planet link
		// indices, then the 25 junk indices, and after them the base class data. LoadData reads
		// back in exactly this order, so a field added here has to be added at the same position
		// there.
		HelperFunctions.Write(sw, stage);
		HelperFunctions.Write(sw, bChangeStage);
		HelperFunctions.Write(sw, homePlanet.Index);
		HelperFunctions.Write(sw, habitablePlanet.Index);
		HelperFunctions.Write(sw, habitablePlanet2.Index);
		HelperFunctions.Write(sw, squishianPlanet.Index);
		HelperFunctions.Write(sw, targetPlanet.Index);
		
		for (int i = 0; i < NUM_SPACE_JUNK; i++)
		{
			HelperFunctions.Write(sw, spaceJunk[i].Index);
		}
		// Base class for the rest
		base.SaveData(sw);
		
	}
	
	public override void LoadData(TextReader sr)
	{
		// Reads the 32 lines that SaveData wrote, in the same order, before passing the rest of
		// the reader to the base class. Only the link indices are restored here; FixLinks later
		// calls FixLink on these same links.
		string saveString = sr.ReadLine();

		stage = Convert.ToInt32(saveString);

		saveString = sr.ReadLine();
		bChangeStage = Convert.ToBoolean(saveString);
		saveString = sr.ReadLine();
		homePlanet.Index = Convert.ToInt32(saveString);
		saveString = sr.ReadLine();
		habitablePlanet.Index = Convert.ToInt32(saveString);
		saveString = sr.ReadLine();
		habitablePlanet2.Index = Convert.ToInt32(saveString);
		saveString = sr.ReadLine();
		squishianPlanet.Index = Convert.ToInt32(saveString);
		saveString = sr.ReadLine();
		targetPlanet.Index = Convert.ToInt32(saveString);
		
		for (int i = 0; i < NUM_SPACE_JUNK; i++)
		{
			saveString = sr.ReadLine();
			spaceJunk[i].Index = Convert.ToInt32(saveString);
		}
		base.LoadData(sr);
		
		// A save taken after a stage had finished its setup (bChangeStage false) gives
		// bLoadedStage true. The forced ChangeState on the next Update then rebuilds the popup,
		// flags and camera but skips creating the planets and ships the save already holds.
		// Example: a save made while settled at stage 45 does not build the alien system a second
		// time. A save made mid-transition runs its stage as if new.
		bLoadedStage = !bChangeStage;
		bChangeStage = true;
	}

	public override void RestartLevel()
	{
		// Restarting starts the introduction again through the game object instead of rewinding
		// the stage field.
		game.The.StartIntroduction();
	}
	
	public override void DoCloseInventPopup()
	{
		SoundManager.The().ResumeCommentry();
	}
	
	public override int GetFrom()
	{
		return PauseMenuPopup.FROM_INTRO_LEVEL;
	}

	public override string GetSaveInfo()
	{
		// Stages below 10 are labelled Introduction and stage 10 onward Tutorial in the save slot
		// text; both are followed by the formatted play time.
		if (stage < 10)
		{
		return "Introduction           Time Played: " + HelperFunctions.TimeToString(timePlayed);
		}
		return "Tutorial                  Time Played: " + HelperFunctions.TimeToString(timePlayed);
	}

	public override void FillContextHint(TextPopup infoPop)
	{
		infoPop.AddText("This is the introduction - just be good and do what your told and you should be fine", 0);
	}
	
	public override bool SayInventNext()
	{
		// Returning false means the tutorial does not ask for the next invention to be announced.
		return false;
	}
	
	/// <summary>
	/// Rules are checked in order and the first match wins. Stage 29 returns true for
	/// Action_CloseMenu before any later block rule can apply; anything not matched falls through to
	/// the base class.
	/// </summary>
	public override bool ActionAllowed(int action, int area)
	{
		// Voice playback is refused in every stage, before any other rule is checked.
		if (action == Action_PlayVoice)
		{
			return false;
		}
		// In stages 1, 12, 44, 46 and 52 the build, inventions and weapons menus cannot be opened;
		// other menus fall through to the later rules.
		if (stage == 52 || stage == 44 || stage == 46 || stage == 12 || stage == 1)
		{
			if (action == Action_OpenMenu)
			{
				if (area == Area_BuildMenu || area == Area_InventionsMenu || area == Area_WeaponsMenu)
				{
					return false;
				}
			}
		}
		// Autopilot is refused in stages 13, 14, 29, 44 and 46.
		if (stage == 13 || stage == 14 || stage == 46 || stage == 44 || stage == 29)
		{
			if (action == Action_AutoPilotShip)
			{
				return false;
			}
		}
		// MenuOpened moves stage 23 to 24 when any menu opens, so refusing every menu but the
		// inventions menu means only that menu can advance the stage.
		if (stage == 23 && action == Action_OpenMenu && area != Area_InventionsMenu)
		{
			return false;
		}
		if (stage == 29)
		{
			if (action == Action_CloseMenu)
			{
				return true;
			}
			// Stage 29 ends when a ship is taken under control (ShipUnderControl sends it to 140),
			// so the ships menu is the only menu allowed to open.
			if (action == Action_OpenMenu)
			{
				if (area != Area_ShipsMenu)
				{
					return false;
				}
			}
		}
		// In flight stage 140 and the failure stages up to 190, the autopilot menu and planet
		// select are refused for every action, only the ships menu and the central wheel can open,
		// and autopilot is off.
		if (stage >= 140 && stage <= 190)
		{
			if (area == Area_AutoPilotMenu || area == Area_PlanetSelect)
			{
				return false;
			}
			if (action == Action_OpenMenu)
			{
				if (area != Area_ShipsMenu && area != Area_CentralWheel)
				{
					return false;
				}
			}
			if (action == Action_AutoPilotShip)
			{
				return false;
			}
		}
		// While a ship is being controlled, planet select cannot be opened in any stage that
		// reaches this rule.
		if (game.MainScreen.ControlledShip != null && action == Action_OpenMenu && area == Area_PlanetSelect)
		{
			return false;
		}
		// Stage 42 refuses opening any menu; the stage moves on when the central wheel is closed
		// (Update case 42).
		if (stage == 42 && action == Action_OpenMenu)
		{
			return false;
		}
		// Planet select is unavailable before stage 41. At stage 41 opening it is the task: only
		// that menu may open, and PlanetSelectClosed moves the stage to 42.
		if (area == Area_PlanetSelect && stage < 41)
		{
			return false;
		}
		if (stage == 41)
		{
			if (action == Action_OpenMenu && area != Area_PlanetSelect)
			{
				return false;
			}
		}
		if (stage == 42 && completeTimer > 0.0f && action == Action_CloseMenu)
		{
			return false;
		}
		// Launching ships is refused from stage 51 through 58.
		if (stage > 50 && stage < 59 && action == Action_LaunchShip)
		{
			return false;
		}
		// Area_AutoPilotMenu is allowed only in stages 51 to 58 and from 240 upward.
		if (area == Area_AutoPilotMenu)
		{
			if (stage <= 50)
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
		string levelBrief = "Levels/IntroBrief";
		game.MainScreen.ShowLevelInfo(0, levelBrief, 1.0f);
	}
	
	public void UpdateAimIndicator()
	{
		// The guide arrow joins the controlled ship to targetPlanet. It is set up once, on the
		// first frame that a free-flying ship and a target both exist, and after that it is only
		// updated. Docking, losing control or clearing targetPlanet removes and detaches it, so
		// the next qualifying frame sets it up again.
		Ship s = game.MainScreen.ControlledShip;
		if (s != null && s.DockedWith == null && targetPlanet.Object != null)
		{
			if (guideIndicator.attachedTo == null)
			{
				guideIndicator.SetupAndAttach(s, targetPlanet.Object, 2.0f, 3.0f);
				guideIndicator.AddRenderObject();
			}
			guideIndicator.UpdateGuideIndicator();
		}
		else
		{
			guideIndicator.RemoveRenderObject();
			guideIndicator.attachedTo = null;
		}
	}
	
	public override void Update (float gameTime)
	{
		
		float elapsedTime = gameTime;
		
		// Flag_Paused is set when the level ends at stage 300, so all tutorial logic freezes once
		// the pause popup is showing.
		if ((game.MainScreen.Flags & RelativityScreen.Flag_Paused) != 0)
		{
			return;
		}
		
		// Stages below 4 are image stages. Holding the left mouse button skips the current image
		// once it has shown for more than 5 seconds (below stage 2) or more than 1 second (stages
		// 2 and 3). The image player is then shut down and the stage advances by one.
		if (stage < 4)
		{
			if (Input.GetMouseButton(0))
			{
				float timeGone = 5.0f;
				if (stage > 1) { timeGone = 1.0f; }
				
				if (imagePlayer != null && imagePlayer.timeGone > timeGone)
				{
					bChangeStage = true;
					stage ++;
					imagePlayer.Shutdown();
					imagePlayer = null;
				}
				
			}
		}
	
	if (stage == 61 && game.MainScreen.InventedPopup == null)
	{
		SoundManager.The().ResumeCommentry();
	}
	// bPlayed12 limits this voice call to once per controller instance; the flag is not saved, so
	// a game loaded at stage 12 plays it again.
	if (stage == 12 && !bPlayed12)
	{
		SoundManager.The().PlayIntro(12);
		bPlayed12 = true;
	}
	
	
	// BombExploded arms this end-game countdown at 15 seconds. It only ticks during stages 60 and
	// 61 or while the home planet still holds a space-time bomb, and when it drops below zero the
	// tutorial jumps to stage 62. Example: from 15.0, sixty frames of 0.25 seconds bring it to
	// 0.0, and the next frame takes it to -0.25, which triggers stage 62.
	if (completeGameTimer > 0.0f)
	{
		if (stage == 60 || stage == 61 || (homePlanet.AsPlanet() != null && homePlanet.AsPlanet().PlayerPlanet.NumSpaceTimeBombs > 0))
		{
			completeGameTimer -= elapsedTime;
			
			if (completeGameTimer < 0.0f)
			{
				bChangeStage = true;
				stage = 62;
			}
		}
	}
	
	// Stage 42's timer only counts down. While it is positive, ActionAllowed blocks
	// Action_CloseMenu for the first 3 seconds of the stage.
	if (completeTimer > 0.0f && stage == 42)
	{
		completeTimer -= elapsedTime;
	}
	
	// In stages 44, 46, 52 and 61, completeTimer is the lifetime of the current popup: it counts
	// down and the popup is removed once it passes zero. Stage 42 is counted by the block above
	// and is not in this list, so its timer is not reduced twice in one frame.
	if (completeTimer > 0.0f)
	{
		if (stage == 46  || stage == 44 || stage == 52 || stage == 61)
		{
			completeTimer -= elapsedTime;
			
			if (completeTimer < 0.0f)
			{
				pop.Destroy(true);
				pop = null;
			}
		}
	}
	
	
	base.Update(gameTime);
	switch (stage)
	{
	// Stage 10 advances once the accumulated camera drag is longer than 60 units, tested as
	// squared length over 3600. Example: drags totalling (50, 40) give 2500 + 1600 = 4100, which
	// advances.
	case 10:
		totalCameraMovement += CameraPan.singleton.DeltaDrag;
		if (totalCameraMovement.sqrMagnitude > 60 * 60)
		{
		bChangeStage = true;
		stage ++;
		}
		break;
	// Stage 12 advances when the screen is looking at the home planet with the look-at lock flag
	// set; ShipUnderControl sets that flag in several stages.
	case 12:
		if ((game.MainScreen.LookAtObject.Object == homePlanet.Object) && (game.MainScreen.Flags & RelativityScreen.Flag_LockLookAt) != 0)
		{
			bChangeStage = true;
			stage ++;
		}
		break;
	// While stage 27 waits for LifespanV1 to finish, closing the central wheel clears any popups
	// left on screen.
	case 27:
		if (game.MainScreen.CentralWheelMenu == null)
		{
		game.MainScreen.EmptyPopupList();
		}
		break;
	// Stage 41 hides its instruction popup as soon as planet select is open.
	case 41:
		if (game.CurrentPlanetSelect != null)
		{
			game.MainScreen.EmptyPopupList();
		}
		break;
	// Stage 42 moves to 43 once the central wheel is no longer open.
	case 42:
		if (game.MainScreen.CentralWheelMenu == null)
		{
			bChangeStage = true;
			stage ++;
		}
		break;
	case 44:
		// Stage 44 ends when junkToDestroy falls below 1. Otherwise the counter popup is rebuilt
		// whenever the popup list is empty. LaserDestroyedShip empties the list on each alien
		// kill, so the next frame shows the new count, for example 5 at first and then 4 after one
		// kill, each copy lasting 3 seconds.
		if (junkToDestroy < 1)
		{
		    bChangeStage = true;
			stage ++;
		}
		else
		{
		
		if (game.MainScreen.PopupListHead == null)
		{
			pop = new TextPopup();
			string text = "Use your ships lasers to destroy " + junkToDestroy + " enemy ships. ";
			pop.AddText(text);
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.None);
			completeTimer = 3.0f;
		}
		}
		break;
	case 52:
		// Stages 52 and 61 show their text whenever no popup and no central wheel are up, each
		// time with a 4 second lifetime that the timer block above counts down.
		if (game.MainScreen.PopupListHead == null && game.MainScreen.CentralWheelMenu == null)
		{
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction52", 0, 0, true);
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.None);
			completeTimer = 4.0f;
		}
		break;
	case 61:
		if (game.MainScreen.PopupListHead == null && game.MainScreen.CentralWheelMenu == null)
		{
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction61", 0, 0, true);
			// Unlike stage 52, stage 61 adds its popup without emptying the popup list first.
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.None);
			completeTimer = 4.0f;
		}
		break;
	default:
		break;
	}

	// ChangeState runs at most once per frame; pass-through stages leave bChangeStage set, so
	// their next stage is set up on the following frame.
	if (bChangeStage)
	{
		ChangeState();
	}

	// Each of the three player planets gets one AddNewShip call per frame while fewer than 3 ships
	// are docked there and it has a PlayerPlanet.
	if (homePlanet.Object != null && homePlanet.AsPlanet().CountDockedShips() < 3 && homePlanet.AsPlanet().PlayerPlanet != null)
	{
		homePlanet.AsPlanet().PlayerPlanet.AddNewShip();
	}

	if (habitablePlanet.Object != null && habitablePlanet.AsPlanet().CountDockedShips() < 3 && habitablePlanet.AsPlanet().PlayerPlanet != null)
	{
		habitablePlanet.AsPlanet().PlayerPlanet.AddNewShip();
	}

	if (habitablePlanet2.Object != null && habitablePlanet2.AsPlanet().CountDockedShips() < 3 && habitablePlanet2.AsPlanet().PlayerPlanet != null)
	{
		habitablePlanet2.AsPlanet().PlayerPlanet.AddNewShip();
	}

	// In stages 60, 61 and above 290, each of the four tutorial planets that has a PlayerPlanet
	// gains one space-time bomb per frame until it holds 2.
	if (stage == 60 || stage == 61 || stage > 290)
	{
		if (homePlanet.Object != null && homePlanet.AsPlanet().PlayerPlanet != null
			&& homePlanet.AsPlanet().PlayerPlanet.NumSpaceTimeBombs < 2)
		{
			homePlanet.AsPlanet().PlayerPlanet.NumSpaceTimeBombs ++;
		}
		if (habitablePlanet.Object != null && habitablePlanet.AsPlanet().PlayerPlanet != null
			&& habitablePlanet.AsPlanet().PlayerPlanet.NumSpaceTimeBombs < 2)
		{
			habitablePlanet.AsPlanet().PlayerPlanet.NumSpaceTimeBombs ++;
		}
		if (habitablePlanet2.Object != null && habitablePlanet2.AsPlanet().PlayerPlanet != null
			&& habitablePlanet2.AsPlanet().PlayerPlanet.NumSpaceTimeBombs < 2)
		{
			habitablePlanet2.AsPlanet().PlayerPlanet.NumSpaceTimeBombs ++;
		}
		if (squishianPlanet.Object != null && squishianPlanet.AsPlanet().PlayerPlanet != null
			&& squishianPlanet.AsPlanet().PlayerPlanet.NumSpaceTimeBombs < 2)
		{
			squishianPlanet.AsPlanet().PlayerPlanet.NumSpaceTimeBombs ++;
		}
		
	}
		
	UpdateAimIndicator();
	
	// Alien junk exists only in stages 43 and 44. Each slot that is empty, or holds a ship that
	// has begun fading out, gets a new alien ship. Live ships get a new random destination once
	// they come within 50 units of the current one. In every other stage the else branch removes
	// them.
	if (stage > 42 && stage < 45)
	{
	
	for (int i = 0; i < NUM_SPACE_JUNK; i++)
	{
		float X;
		float Y;
		bool spawn = false;
		if (spaceJunk[i].AsShip() == null)
		{
			spawn = true;
		}
		else
		{
		// A fading ship's slot is refilled at once; the fading ship is not destroyed here, only
		// the slot's link is replaced.
		if (spaceJunk[i].AsShip().FadeOutTime > 0.0f)
		{
			spawn = true;
		}
		}
		if (spawn)
		{
			Ship ss = new Ship();
	    	// This maps r in [0, 1) to [-Extents, +Extents), a random point inside the galaxy
	    	// rectangle. Example: with Extents.x 1000 and r 0.25, X is -1000 + 0.25 * 2000 = -500.
	    	X =-game.TheGalaxy.Extents.x + (float)game.GeneralRandom.NextDouble() * 2.0f * game.TheGalaxy.Extents.x;
			Y = -game.TheGalaxy.Extents.y + (float)game.GeneralRandom.NextDouble() * 2.0f * game.TheGalaxy.Extents.y;

			ss.Position = new Vector2(X, Y);
		    float speed = 4.0f;
			// Each velocity component is uniform in [-4, 4); for example r 0.75 gives -4 + 0.75 *
			// 8 = 2.
			X = -speed + (float)game.GeneralRandom.NextDouble() * 2.0f * speed;
			Y = -speed + (float)game.GeneralRandom.NextDouble() * 2.0f * speed;

			ss.Velocity = new Vector2(X, Y);
			// Alien stats: shield 1000, autopilot on, and fuel, capacity and time values of
			// 10,000,000 with zero fuel consumption per second.
			ss.TargetSpeed = 5.0f;
			ss.EnginesLevel = 1;
			ss.LaserPower = 150.0f;
			ss.TimeBetweenShots = 1.2f;
			ss.EnginePower = 120.0f;
			ss.MaxEntryVelocityPerPower = 0.0f;
			// Next(0, 5) excludes its upper bound, so one of model variants 0 to 4 is picked.
			ss.modelName = "Models/SquishianShips/Squishian" + game.GeneralRandom.Next(0,5);
            ss.TextureName = "Models/SquishianShips/Textures/alotech_elements_c";
            ss.isModel = true;
            ss.Radius = 2.5f;
            ss.CurrentShield = 1000.0f;
			ss.OwnerGod = God.GOD_ALIEN;
			ss.FuelCapacity = 10000000.0f;
			ss.Fuel = 10000000.0f;
			ss.FuelConsumptionPerSec = 0.0f;
			ss.TimeRemaining = 10000000.0f;
			ss.TimeSpan = 10000000.0f;
            ss.OnAutoPilot = true;
			ss.LoadRelativityContent();
			
            // Facing is a random unit vector: an angle in [0, 2π) turned into (cos, sin).
            double angle = game.GeneralRandom.NextDouble() * Math.PI * 2.0;
            float directionX = (float)Math.Cos(angle);
            float directionY = (float)Math.Sin(angle);
            ss.ForwardsDirection = new Vector2(directionX, directionY);

			game.TheGalaxy.AddHeavyObject(ss);
			ss.LoadRelativityContent();
			
			spaceJunk[i] = new ObjectLink(ss);
			X = -game.TheGalaxy.Extents.x + (float)game.GeneralRandom.NextDouble() * 2.0f * game.TheGalaxy.Extents.x;
			Y = -game.TheGalaxy.Extents.y + (float)game.GeneralRandom.NextDouble() * 2.0f * game.TheGalaxy.Extents.y;
			// The first destination is rolled the same way as the spawn point, as an independent
			// point anywhere in the galaxy rectangle.
			ss.TargetPos = new Vector2(X, Y);
		}
		else
		{
			Ship ss = spaceJunk[i].AsShip();
			
			Vector2 diff = ss.TargetPos - ss.Position;
			float distance = diff.magnitude;
			
			// Within 50 units of its destination a ship gets a fresh random one, so the junk keeps
			// roaming the galaxy rather than settling at a point.
			if (distance < 50.0f)
			{
			X = -game.TheGalaxy.Extents.x + (float)game.GeneralRandom.NextDouble() * 2.0f * game.TheGalaxy.Extents.x;
			Y = -game.TheGalaxy.Extents.y + (float)game.GeneralRandom.NextDouble() * 2.0f * game.TheGalaxy.Extents.y;
			ss.TargetPos = new Vector2(X, Y);
			}
			
		}
	}
	}
	else
	{
	// Outside stages 43 and 44, any junk ship that is not already fading is destroyed and its slot
	// emptied; ships that are fading keep their links.
	for (int i = 0; i < NUM_SPACE_JUNK; i++)
	{
		if (spaceJunk[i].AsShip() != null && spaceJunk[i].AsShip().FadeOutTime <= 0.0f)
		{
		    spaceJunk[i].AsShip().Destroy(true);
			spaceJunk[i] = new ObjectLink(null);
		}
	}
	}
	}
	private void CreateTemporaryLight()
	{
		// Creates at most one point light, at (100, 0, 50) with range 250 and intensity 3; a call
		// while one exists does nothing. Stage 4 creates it, and stage 11 and OnDeactivate remove
		// it.
		if (temporaryLight == null)
		{
			// Create a light and set its position
			temporaryLight = new GameObject();
			temporaryLight.transform.position = new Vector3(100.0f, 0.0f, 50.0f);
			Light lt = temporaryLight.AddComponent<Light>();
			if (lt != null)
			{
				lt.type = LightType.Point;
				lt.range = 250.0f;
				lt.intensity = 3.0f;
			}
		}
	}

	private void DestroyTemporaryLight()
	{
		if (temporaryLight != null)
		{
			// Destroys the light's GameObject and clears the field so that a later
			// CreateTemporaryLight call can make a new one.
			UnityEngine.Object.Destroy(temporaryLight);
			this.temporaryLight = null;
		}
	}
	
	public override void FixLinks()
	{
		
		// Calls FixLink on every link that SaveData writes: the five planet links and all 25 junk
		// links.
		homePlanet.FixLink();
		habitablePlanet.FixLink();
		habitablePlanet2.FixLink();
		squishianPlanet.FixLink();
		targetPlanet.FixLink();
		
		for (int i = 0; i < NUM_SPACE_JUNK; i++)
		{
			spaceJunk[i].FixLink();
		}
	}
	
	public override void MenuOpened(Popup newMenu)
	{
		// Opening any menu moves stage 13 to 14 and stage 23 to 24; in stages 14 to 19 it only
		// clears the popups. In each branch the pop's NextPopup is set to null first.
		if (stage == 13)
		{
			if (pop != null)
			{
				pop.NextPopup = null;
			}
			bChangeStage = true;
			stage ++;
		}
		else if (stage > 13 && stage < 20)
		{
			if (pop != null)
			{
				pop.NextPopup = null;
			}
			game.MainScreen.EmptyPopupList();
			pop = null;
		}
		else if (stage == 23)
		{
			if (pop != null)
			{
				pop.NextPopup = null;
			}
			bChangeStage = true;
			stage ++;
		}
	}
	public override void InventionQueued(int idx)
	{
		// Queuing LifespanV1 in stage 25 moves to 26, which ChangeState passes straight on to 27.
		if (stage == 25 && idx == RelativityGame.Invent_LifespanV1)
		{
			bChangeStage = true;
			stage ++;
		}
	}
	public override void InventionDeQueued(int idx)
	{
		// Taking LasersV2 off the queue during stage 26 also leads to 27.
		if (stage == 26 && idx == RelativityGame.Invent_LasersV2)
		{
			bChangeStage = true;
			stage ++;
		}
	}
	
	public override void InventionInvented(int idx)
	{
		// When LifespanV1 finishes in stage 26 or 27 the tutorial jumps straight to 28; the base
		// class is told about every invention regardless.
		if (stage == 26 || stage == 27)
		{
			if (idx == RelativityGame.Invent_LifespanV1)
			{
				bChangeStage = true;
				stage = 28;
			}
		}
		base.InventionInvented(idx);
	}
	
	public override void GotToNextLevel()
	{
		// Moving to the next level from the tutorial hands control to the campaign.
		game.The.MoveOnToCampaign();
	}
	
	public override void PlanetSelectClosed()
	{
		// Closing planet select moves 41 to 42, 43 to 44, 45 to 46, 60 to 61 and 50 to 51. No
		// target stage matches any later check, so at most one step happens per call.
		if (stage == 41)
		{
            bChangeStage = true;
            stage = 42;
		}
		if (stage == 43)
		{
            bChangeStage = true;
            stage = 44;
		}
		if (stage == 45)
		{
            bChangeStage = true;
            stage = 46;
		}
		if (stage == 60)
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
	public override void BombExploded(Ship bomb, SpaceTimeWave wave)
	{
		// Any bomb exploding during stages 60 or 61, or while the home planet holds bombs, sets
		// the countdown that Update uses to reach stage 62 back to 15 seconds, so each later
		// explosion restarts it.
		if (stage == 60 || stage == 61 || (homePlanet.AsPlanet() != null
			&& homePlanet.AsPlanet().PlayerPlanet.NumSpaceTimeBombs > 0))
		{
			completeGameTimer = 15.0f;
		}
	}
	
	public override void ShipUnderControl(Ship ship)
	{
		// Taking control of a ship in stage 21 locks the look-at. In stages 13, 14, 29 and 46, and
		// in the failure stages 150 to 190, it starts flight stage 140 and locks the look-at as
		// well.
		if (stage == 21)
		{
			game.MainScreen.Flags |= RelativityScreen.Flag_LockLookAt;
		}
		if (stage == 29 || stage == 13 || stage == 14 || stage == 46 || stage == 150 || stage == 160 || stage == 170 || stage == 180 || stage == 190)
		{
			bChangeStage = true;
		    stage = 140;
			game.MainScreen.Flags |= RelativityScreen.Flag_LockLookAt;
		}
	}
	
	public override void ShipDestroyed(Ship ship, bool controlled)
	{
		// Only the player's controlled ship counts here. Losing a bomb that still had time left
		// shows tip 6 and plays voice 61.
		if (!controlled) { return; }
		
		if (ship.ShipType == Ship.ShipType_Bomb)
		{
			if (ship.TimeRemaining > 0.0f)
			{
				game.MainScreen.Tip(6);
				SoundManager.The().PlayIntro(61);
			}
		}
		
		// A destroyed ship during flight or any failure stage sends the tutorial to 150 and pulls
		// the camera to the home planet within range 100; at stage 21 the same event moves to 22.
		if (stage == 140 || stage == 150 || stage == 160 || stage == 170 || stage == 180 || stage == 190)
		{
			bChangeStage = true;
			stage = 150;
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 100.0f;
		}
		if (stage == 21)
		{
			bChangeStage = true;
			stage = 22;
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 100.0f;
		}
	}
	
	public override void ShipOutOfFuel(Ship ship)
	{
		// Running out of fuel in the flight stages leads to 160, and at stage 21 to 22; unlike
		// ShipDestroyed there is no controlled-ship filter.
		if (stage == 140 || stage == 150 || stage == 160 || stage == 170 || stage == 180 || stage == 190)
		{
			bChangeStage = true;
			stage = 160;
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 100.0f;
		}
		if (stage == 21)
		{
			bChangeStage = true;
			stage = 22;
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 100.0f;
		}
	}
	
	public override void ShipOutOfTime(Ship ship)
	{
		// Running out of time in the flight stages leads to 180, and at stage 21 to 22.
		if (stage == 140 || stage == 150 || stage == 160 || stage == 170 || stage == 180 || stage == 190)
		{
			bChangeStage = true;
			stage = 180;
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 100.0f;
		}
		if (stage == 21)
		{
			bChangeStage = true;
			stage = 22;
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 100.0f;
		}
	}
	
	public override void ShipBurnedUp(Ship ship, Planet plan, bool control)
	{
		// Only the controlled ship counts; a bomb burning up with time left gives the same tip and
		// voice as a destroyed bomb.
		if (!control) { return; }
		
		if (ship.ShipType == Ship.ShipType_Bomb)
		{
			if (ship.TimeRemaining > 0.0f)
			{
				game.MainScreen.Tip(6);
				SoundManager.The().PlayIntro(61);
			}
		}
		
		if (stage == 140 || stage == 150 || stage == 160 || stage == 170 || stage == 180 || stage == 190)
		{
			bChangeStage = true;
			// Burning up on one of the three target planets gives 170; burning up on any other
			// planet, the home planet included, gives 150.
			if (plan == habitablePlanet.AsPlanet() || plan == habitablePlanet2.AsPlanet() || plan == squishianPlanet.AsPlanet() )
			{
				stage = 170;
			}
			else
			{
				stage = 150;
			}
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 100.0f;
		}
		if (stage == 21)
		{
			bChangeStage = true;
			stage = 22;
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 100.0f;
		}
	}
	
	public override void ShipLaunched(Ship ship)
	{
		// At stage 140, launching a ship takes the flight instruction popup off the screen.
		if (stage == 140)
		{
			game.MainScreen.RemovePopup(pop);
		}
		base.ShipLaunched(ship);
	}
	
	public override void LaserDestroyedShip(Ship deb, Projectile proj)
	{
		// Only laser kills of alien-owned ships in stage 44 count. Each kill lowers junkToDestroy
		// and empties the popup list, so Update rebuilds the counter text on the next frame.
		if (stage == 44 && deb.OwnerGod == God.GOD_ALIEN)
		{
			junkToDestroy --;
			game.MainScreen.EmptyPopupList();
		}
	}
	
	public override void ShipLandedOnOwnPlanet(Planet plan, Ship ship)
	{
		// Landing back on one's own planet during flight or failure stages gives 190.
		if (stage == 140 || stage == 150 || stage == 160 || stage == 170 || stage == 180 || stage == 190)
		{
			bChangeStage = true;
			stage = 190;
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 100.0f;
		}
	}
		
	public override void PlanetSettled(Planet plan, Ship ship)
	{
		// Settling the first habitable planet leads to 19 and the second to 40, with the camera
		// pulled to the settled planet; settling the alien planet jumps straight to 62.
		if (habitablePlanet != null && plan == habitablePlanet.AsPlanet())
		{
			bChangeStage = true;
			stage = 19;
			game.MainScreen.CameraPullObject = new ObjectLink(habitablePlanet.Object);
			game.MainScreen.CameraPullRange = 100.0f;
		}
		if (habitablePlanet2 != null && plan == habitablePlanet2.AsPlanet())
		{
			bChangeStage = true;
			stage = 40;
			game.MainScreen.CameraPullObject = new ObjectLink(habitablePlanet2.Object);
			game.MainScreen.CameraPullRange = 100.0f;
		}
		if (squishianPlanet != null && plan == squishianPlanet.AsPlanet())
		{
			bChangeStage = true;
			stage = 62;
		}
	}
	public override void PlanetAttacked(Planet plan, Ship ship)
	{
		// Attacking the alien planet in stage 46, or in any stage from 131 to 199, leads to 50
		// with the camera pulled to that planet within range 30.
		if (plan == squishianPlanet.Object)
		{
			if (stage == 46 || (stage > 130 && stage < 200))
			{
				bChangeStage = true;
				stage = 50;
				game.MainScreen.CameraPullObject = new ObjectLink(squishianPlanet.Object);
				game.MainScreen.CameraPullRange = 30.0f;
			}
		}
	}

	public override void ButtonClicked(int button, Messenger clicker)
	{
		switch (button)
		{
		case 0:
		{
			// Button 0 advances one stage unless a change is already pending. Stages 13, 14, 23,
			// 25, 29 and 61 only advance through their own game events, so there it just clears
			// the popups. Stage 62 plus one becomes 300, which ends the level.
			if (!bChangeStage)
			{
				if (stage != 13 && stage != 14 && stage != 23 && stage != 25 && stage != 29 && stage != 61)
				{
				bChangeStage = true;
				stage ++;
				if (stage == 63)
				{
					stage = 300;//EXIT LEVEL!
				}
				}
				else
				{
				game.MainScreen.EmptyPopupList();
				}
			}else
			{
					game.MainScreen.EmptyPopupList();
			}
			// Flag_SkipFrameAPress is set after every button 0 click, whichever branch ran.
			game.MainScreen.Flags |= RelativityScreen.Flag_SkipFrameAPress;
		}
			break;
		case 5:
			// Button 5 advances one stage and stops any image player; it is ignored while a change
			// is pending.
			if (!bChangeStage)
			{
				bChangeStage = true;
				stage ++;
				if (imagePlayer != null)
				{
					imagePlayer.Shutdown();
					imagePlayer = null;
				}
			}
			break;
		case 1:
			// Button 1 only acts in stage 10, moving it to 11.
			if (!bChangeStage && stage == 10)
			{
				bChangeStage = true;
				stage ++;
			}
			break;
		default:
			break;
		}
		base.ButtonClicked(button, clicker);
	}
	

	private void ChangeState()
	{
		// Every stage change resets the music volume to 0.4 and logs the stage number. Example of
		// the frame chain: button 0 at stage 4 gives 5; on that frame case 5 turns it into 7 and
		// keeps bChangeStage raised, and on the next frame case 7 creates the home planet and its
		// popup. Stage numbers without a case change nothing here.
		SoundManager.The().ChangeVolume(0.4f);
		game.Log("Intro_Stage_" + stage);
		switch(stage)
		{
		// Stages 1 to 3 pass on one step per frame while bChangeStage stays raised.
		case 1:
			stage ++;
			break;
		case 2:
		case 3:
			stage ++;
			break;
		case 4:
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction04", 0, 0, true);
			pop.MessageTo = this;
			pop.SetTimeUntilContinueButtonShows(2.0f);
			// Stage 4's text does not scroll by itself, and its continue button appears after 2
			// seconds.
			pop.SetTimeUntilTextScrolls(float.MaxValue);
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_BlockSelection;
			game.MainScreen.Flags |= RelativityScreen.Flag_BlockCameraMovement;
			bChangeStage = false;
			
			game.TheCamera.CameraLookAt = new Vector3(0, 0, 15);
			SoundManager.The().PlayIntro(4);
	
			CreateTemporaryLight();
			bChangeStage = false;
			break;
		case 5:
			// Stage 5 skips to 7.
			stage += 2;
			break;
		case 6:
			stage ++;
			break;
		case 7:
			// A fresh stage 7 creates the home planet at the origin. After a load it already
			// exists in the saved galaxy, so bLoadedStage skips creating it.
			if (!bLoadedStage)
			{
				Planet pp = new Planet();
				pp.Position = new Vector2(0.0f, 0.0f);
				pp.Mass = 4.0f;
				pp.Radius = 4.0f;
				pp.TextureName = "planet22";
				pp.Name = "Toodonia";
				homePlanet = new ObjectLink(pp);
				game.TheGalaxy.AddHeavyObject(pp);
				pp.LoadRelativityContent();
			}
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction07", 0, 0, true);
			pop.MessageTo = this;
			pop.SetTimeUntilContinueButtonShows(2.0f);
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			if (homePlanet.Object != null)
			{
				game.TheCamera.CameraLookAt = new Vector3(homePlanet.Object.Position.x, 0, homePlanet.Object.Position.y + 15);
			}

			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_BlockSelection;
			game.MainScreen.Flags |= RelativityScreen.Flag_BlockCameraMovement;
			bChangeStage = false;
			SoundManager.The().PlayIntro(7);

			break;
		case 8:
			
			
			// The home planet becomes the player's planet only on a fresh stage 8.
			if (!bLoadedStage && homePlanet.Object != null)
			{
				homePlanet.AsPlanet().SetPlayerPlanet();
			}
				pop = new TextPopup();
				pop.AddTextFrom("Introduction/introduction08", 0, 0, true);
				pop.MessageTo = this;
				pop.SetTimeUntilContinueButtonShows(2.0f);
				game.MainScreen.EmptyPopupList();
				game.MainScreen.AddPopup(pop);
				if (homePlanet.Object != null)
				{
					game.TheCamera.CameraLookAt = new Vector3(homePlanet.Object.Position.x, 0, homePlanet.Object.Position.y + 15);
				}
				game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
				game.MainScreen.Flags |= RelativityScreen.Flag_BlockSelection;
				game.MainScreen.Flags |= RelativityScreen.Flag_BlockCameraMovement;
				game.MainScreen.Flags |= RelativityScreen.Flag_BlockSelectPlanet;
				SoundManager.The().PlayIntro(8);

				bChangeStage = false;	
			break;
		case 9:
			// Stages 9 and 10 both lead to 11, setting bChangeStage so stage 11 is set up on the
			// next frame.
			stage += 2;
			bChangeStage = true;
			break;
		case 10:
			stage ++;
			bChangeStage = true;
			break;
		case 11:

			DestroyTemporaryLight();

			// A fresh stage 11 replaces the galaxy. The old home planet is made uninhabited, the
			// heavy object list is cleared, and CreatePlanetarySystem builds a system at (400,
			// 300) with argument 6. Three Next steps from the list head pick the fourth object as
			// the new home planet and the fifth as the habitable planet and first target, so this
			// depends on the order in which CreatePlanetarySystem adds objects.
			if (!bLoadedStage)
			{
				homePlanet.AsPlanet().SetUninhabitedPlanet();
				
				game.TheGalaxy.ClearHeavyObjectList();
				int squishiansNeeded = 0; //will just create the planets
				CreatePlanetarySystem(new Vector2(400, 300), 6, 0, ref squishiansNeeded);
				RelativityObject rr = game.TheGalaxy.HeavyObjectListHead;
				for (int i = 0; i < 3; i ++)
				{
					rr = rr.Next;
				}
				homePlanet = new ObjectLink(rr);
				rr = rr.Next;
				habitablePlanet = new ObjectLink(rr);
				targetPlanet = new ObjectLink(rr);
				homePlanet.AsPlanet().Mass = 4.0f;
				homePlanet.AsPlanet().Radius = 4.0f;
				homePlanet.AsPlanet().TextureName = "planet22";
				homePlanet.AsPlanet().AddInTime = 0.0f;
				homePlanet.AsPlanet().Name = "Toodonia";
				homePlanet.AsPlanet().LoadRelativityContent();
				homePlanet.AsPlanet().SetPlayerPlanet();
				// The render object is removed and added again after the new mass, radius and
				// texture are set; habitablePlanet does the same below.
				homePlanet.AsPlanet().RemoveRenderObject();
				homePlanet.AsPlanet().AddRenderObject();
				
				habitablePlanet.AsPlanet().Mass = 3.0f;
				habitablePlanet.AsPlanet().Radius = 4.0f;
				habitablePlanet.AsPlanet().TextureName = "planet26";
				habitablePlanet.AsPlanet().LoadRelativityContent();
				habitablePlanet.AsPlanet().HabitableLevel = 0;
				habitablePlanet.AsPlanet().RemoveRenderObject();
				habitablePlanet.AsPlanet().AddRenderObject();

		
				// The new home planet starts with the Dome, Amidium and Defence builds flagged as
				// built.
				homePlanet.AsPlanet().PlayerPlanet.BuildFlags[RelativityGame.Build_Dome] |= PlayerPlanet.BuildFlags_Built;
				homePlanet.AsPlanet().PlayerPlanet.BuildFlags[RelativityGame.Build_Amidium] |= PlayerPlanet.BuildFlags_Built;
				homePlanet.AsPlanet().PlayerPlanet.BuildFlags[RelativityGame.Build_Defence] |= PlayerPlanet.BuildFlags_Built;
			}
			game.TheCamera.CameraLookAt = new Vector3(homePlanet.Object.Position.x, 0, homePlanet.Object.Position.y + 15);
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction11", 0, 0, true);
			pop.MessageTo = this;
			pop.SetTimeUntilContinueButtonShows(2.0f);
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			
			// The camera is pulled toward the habitable planet within range 10, and camera
			// movement is unblocked for the first time.
			game.MainScreen.CameraPullObject = new ObjectLink(habitablePlanet.Object);
			game.MainScreen.CameraPullRange = 10.0f;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags |= RelativityScreen.Flag_BlockSelection;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockCameraMovement;
			bChangeStage = false;
			SoundManager.The().PlayIntro(11);

			break;
		case 12:
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction12", 0, 0, true);
			pop.MessageTo = this;
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.None);
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 10.0f;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelectPlanet;

			bChangeStage = false;	
			
			game.CurrentFlowController.BuildFinished(0);			
			SoundManager.The().PlayIntro(12);
			break;
		case 13:
			
			// Five ships are added to the home planet only on a fresh stage 13; after that,
			// Update's top-up adds ships only while fewer than 3 are docked.
			if (!bLoadedStage)
			{
				homePlanet.AsPlanet().PlayerPlanet.AddNewShip();
				homePlanet.AsPlanet().PlayerPlanet.AddNewShip();
				homePlanet.AsPlanet().PlayerPlanet.AddNewShip();
				homePlanet.AsPlanet().PlayerPlanet.AddNewShip();
				homePlanet.AsPlanet().PlayerPlanet.AddNewShip();
			}
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction13", 0, 0, true);
			pop.MessageTo = this;
			pop.SetTimeUntilContinueButtonShows(2.0f);
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Bottom, TextPopupButtonLayout.None);
			game.MainScreen.CameraPullObject = new ObjectLink(null);
			game.MainScreen.CameraPullRange = 30.0f;
			habitablePlanet.AsPlanet().HabitableLevel = 0;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			bChangeStage = false;	
			SoundManager.The().PlayIntro(13);
			// Sets CameraPan's forced target to 1.8 with max speed 0.03; stages 29, 44, 45 and 61
			// use 2.3, 2.8, 2.4 and 1.4 with the same speed.
			CameraPan.singleton.forceTarget = 1.8f;
			CameraPan.singleton.forceMaxSpeed = 0.03f;
			break;
		case 14:
			game.MainScreen.EmptyPopupList();
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_RenderMap;
			bChangeStage = false;	
			SoundManager.The().PlayIntro(14);
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			break;
		case 19:
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction19", 0, 0, true);
			pop.MessageTo = this;
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			game.MainScreen.CameraPullObject = new ObjectLink(null);
			game.MainScreen.CameraPullRange = 20.0f;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap | RelativityScreen.Flag_BlockSelection;
			game.MainScreen.Flags |= RelativityScreen.Flag_BlockSelectPlanet;
			bChangeStage = false;	
			SoundManager.The().PlayIntro(19);

			
			break;
		case 20:
			// A fresh stage 20 builds a second system at (-400, 200) with argument 3. Four Next
			// steps from the returned object pick the fifth as habitablePlanet2 and the new
			// target.
			if (!bLoadedStage)
			{
				int squishiansNeeded = 0;
				RelativityObject start = CreatePlanetarySystem(new Vector2(-400, 200), 3, 0, ref squishiansNeeded);
				for (int i = 0; i < 4; i ++)
				{
					start = start.Next;
				}
				habitablePlanet2 = new ObjectLink(start);
				targetPlanet = new ObjectLink(start);
				habitablePlanet2.AsPlanet().HabitableLevel = 0;
			}
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction20", 0, 0, true);
			pop.MessageTo = this;
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 20.0f;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			bChangeStage = false;
			SoundManager.The().PlayIntro(20);

			game.MainScreen.Flags |= RelativityScreen.Flag_BlockSelection;
			break;
		case 21:
			// Stages 21 and 22 each pass straight on, so 21 reaches 23's setup two frames later.
			stage ++;
			break;
		case 22:
			stage ++;
			break;
		case 23:
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction23", 0, 0, true);
			pop.MessageTo = this;
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.None);
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelectPlanet;
			bChangeStage = false;
			SoundManager.The().PlayIntro(23);

			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			game.MainScreen.CameraPullRange = 20.0f;
			break;
		case 24:
			stage ++;
			break;
		case 25:
			game.MainScreen.EmptyPopupList();
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_RenderMap;
			bChangeStage = false;
			SoundManager.The().PlayIntro(25);
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 30.0f;
			break;
		case 26:
			stage ++;
			break;
		case 27:
			game.MainScreen.EmptyPopupList();
			pop = new TextPopup();
			// The stage 27 text and voice differ by build: 27 in the free build and 26 otherwise.
			if (GameSettings.isFree)
			{
				pop.AddTextFrom("Introduction/introduction27", 0, 0, true);
				SoundManager.The().PlayIntro(27);
			}
			else
			{
				pop.AddTextFrom("Introduction/introduction26", 0, 0, true);
				SoundManager.The().PlayIntro(26);
			}
			
			pop.MessageTo = this;
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Center, TextPopupButtonLayout.None);
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			bChangeStage = false;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 100.0f;
			break;
		case 28:
			game.MainScreen.EmptyPopupList();
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction28", 0, 0, true);
			pop.MessageTo = this;
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.CenterOnly);
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			bChangeStage = false;
			SoundManager.The().PlayIntro(28);

			game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;
			game.MainScreen.Flags |= RelativityScreen.Flag_BlockSelection;
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 30.0f;
			// Any open central wheel is destroyed and its reference cleared before stage 28's
			// popup stays on screen.
			if (game.MainScreen.CentralWheelMenu != null)
			{
				game.MainScreen.CentralWheelMenu.Destroy(false);
			}
			game.MainScreen.CentralWheelMenu = null;
			break;
		case 29:
			game.MainScreen.EmptyPopupList();
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction29", 0, 0, true);
			pop.MessageTo = this;
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.CenterOnly);
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			bChangeStage = false;
			SoundManager.The().PlayIntro(29);

			game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 30.0f;
			game.MainScreen.CentralWheelMenu = null;
			CameraPan.singleton.forceTarget = 2.3f;
			CameraPan.singleton.forceMaxSpeed = 0.03f;
			break;
		case 40:
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction40", 0, 0, true);
			pop.MessageTo = this;
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.CenterOnly);
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags |= RelativityScreen.Flag_BlockSelection;
			bChangeStage = false;
			SoundManager.The().PlayIntro(40);

			break;
		case 41:
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction41", 0, 0, true);
			pop.MessageTo = this;
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.None);
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags |= RelativityScreen.Flag_BlockSelection;
			bChangeStage = false;
			SoundManager.The().PlayIntro(41);

			break;
		case 42:
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction42", 0, 0, true);
			pop.buttonType = ButtonType_B;
			pop.MessageTo = this;
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Bottom, TextPopupButtonLayout.None);
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			bChangeStage = false;
			SoundManager.The().PlayIntro(42);

			
			completeTimer = 3.0f;
			break;
		case 43:
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction43", 0, 0, true);
			pop.MessageTo = this;
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags |= RelativityScreen.Flag_BlockSelection;
			bChangeStage = false;
			SoundManager.The().PlayIntro(43);

			// Marks twelve inventions as invented on the current flow controller: three each in
			// the laser, engine, terraforming and lifespan lines.
			game.CurrentFlowController.InventionFlags[RelativityGame.Invent_LasersV3] |= InventionFlags_Invented;
			game.CurrentFlowController.InventionFlags[RelativityGame.Invent_EnginesV2] |= InventionFlags_Invented;
			game.CurrentFlowController.InventionFlags[RelativityGame.Invent_TerraformingV1] |= InventionFlags_Invented;
			game.CurrentFlowController.InventionFlags[RelativityGame.Invent_TerraformingV2] |= InventionFlags_Invented;
			game.CurrentFlowController.InventionFlags[RelativityGame.Invent_LasersV2] |= InventionFlags_Invented;
			game.CurrentFlowController.InventionFlags[RelativityGame.Invent_EnginesV3] |= InventionFlags_Invented;
			game.CurrentFlowController.InventionFlags[RelativityGame.Invent_TerraformingV3] |= InventionFlags_Invented;
			game.CurrentFlowController.InventionFlags[RelativityGame.Invent_LifespanV1] |= InventionFlags_Invented;
			game.CurrentFlowController.InventionFlags[RelativityGame.Invent_LasersV1] |= InventionFlags_Invented;
			game.CurrentFlowController.InventionFlags[RelativityGame.Invent_EngineV1] |= InventionFlags_Invented;
			game.CurrentFlowController.InventionFlags[RelativityGame.Invent_LifespanV2] |= InventionFlags_Invented;
			game.CurrentFlowController.InventionFlags[RelativityGame.Invent_LifespanV3] |= InventionFlags_Invented;
			game.MainScreen.CameraPullObject = new ObjectLink(null);
			// Clearing targetPlanet removes the guide arrow on the next frame.
			targetPlanet = new ObjectLink(null);
			break;
		case 44:
			// DEV_SETUP lowers the kill count for stage 44 from 5 to 1.
			if (game.DEV_SETUP)
			{
				junkToDestroy = 1;
			}
			else
			{
				junkToDestroy = 5;
			}
			game.MainScreen.EmptyPopupList();
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			bChangeStage = false;	
			game.MainScreen.CameraPullObject = new ObjectLink(null);
			CameraPan.singleton.forceTarget = 2.8f;
			CameraPan.singleton.forceMaxSpeed = 0.03f;

			break;
		case 45:
			pop = new TextPopup();
			pop.SetNumberOfLines(10);
			pop.SetCentreAndMargin(70, 45);
			pop.SetHeight(250);
			pop.AddTextFrom("Introduction/introduction45", 0, 0, true);
			pop.MessageTo = this;
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			// A fresh stage 45 builds the alien system at (200, -400) with argument 19. While
			// walking, the loop sets HabitableLevel 4 on the second to fifth objects; the fifth
			// becomes the alien planet with a 5000 population cap and 4000 population, and also
			// the new target. The cast assumes those four objects are planets.
			if (!bLoadedStage)
			{
				int squishiansNeeded = 0;
				RelativityObject start = CreatePlanetarySystem(new Vector2(200, -400), 19, 0, ref squishiansNeeded);
				for (int i = 0; i < 4; i ++)
				{
					start = start.Next;
					((Planet)start).HabitableLevel = 4;
				}
				squishianPlanet = new ObjectLink(start);
				squishianPlanet.AsPlanet().SetSquishianPlanet();
				

				squishianPlanet.AsPlanet().MaxPopulation = 5000.0f;
				squishianPlanet.AsPlanet().PlayerPlanet.Population = 4000.0f;
				targetPlanet = new ObjectLink(start);
			}
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelectPlanet;
			bChangeStage = false;	
			SoundManager.The().PlayIntro(45);

			// Control of any ship is released so the next stage starts from the map.
			game.MainScreen.ControlledShip = null;
			CameraPan.singleton.forceTarget = 2.4f;
			CameraPan.singleton.forceMaxSpeed = 0.03f;

			break;
		case 46:
			pop = new TextPopup();
			// Stage 46 reuses the 140b text, with a 5 second popup lifetime counted in Update.
			pop.AddTextFrom("Introduction/introduction140b", 0, 0, true);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.None);
			pop.MessageTo = this;
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			completeTimer = 5.0f;
			bChangeStage = false;	
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelectPlanet;
			game.MainScreen.CameraPullObject = new ObjectLink(null);
			break;
		case 50:
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction50", 0, 0, true);
			pop.MessageTo = this;
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			SoundManager.The().PlayIntro(50);

			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags |= RelativityScreen.Flag_BlockSelection;
			bChangeStage = false;
			game.MainScreen.ControlledShip = null;
			game.MainScreen.CameraPullObject = new ObjectLink(squishianPlanet.Object);
			break;
		case 51:
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction51", 0, 0, true);
			SoundManager.The().PlayIntro(51);

			pop.MessageTo = this;
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			bChangeStage = false;
			game.MainScreen.ControlledShip = null;
			game.MainScreen.CameraPullObject = new ObjectLink(null);
			break;
		case 52:
			game.MainScreen.EmptyPopupList();
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			bChangeStage = false;
			game.MainScreen.CameraPullObject = new ObjectLink(null);
			SoundManager.The().PlayIntro(52);

			break;
		case 60:
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction60", 0, 0, true);
			pop.MessageTo = this;
			// Stage 60 clears all menus, not just the popup list.
			game.MainScreen.ClearAllMenus();
			game.MainScreen.AddPopup(pop);
			SoundManager.The().PlayIntro(60);
	
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			bChangeStage = false;
			game.MainScreen.ControlledShip = null;
			game.MainScreen.CameraPullObject = new ObjectLink(null);
			// completeTimer 0 leaves the popup countdown idle here.
			completeTimer = 0.0f;
			targetPlanet = new ObjectLink(null);
			break;
		case 61:
			game.MainScreen.EmptyPopupList();
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			bChangeStage = false;
			game.MainScreen.CameraPullObject = new ObjectLink(null);
			SoundManager.The().PauseCommentry();
			game.MainScreen.FirstTimeBuilt(10);
			completeTimer = 0.0f;
			CameraPan.singleton.forceTarget = 1.4f;
			CameraPan.singleton.forceMaxSpeed = 0.03f;
			// Stage 61 pauses the narration while the build popup is shown; Update resumes it
			// once the popup is closed.
			break;
		case 62:
			pop = new TextPopup();
			pop.AddTextFrom("Introduction/introduction62", 0, 0, true);
			pop.MessageTo = this;
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Fullscreen, TextPopupButtonLayout.CenterOnly);
			SoundManager.The().PlayIntro(62);

			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			bChangeStage = false;
			game.MainScreen.ControlledShip = null;
			game.MainScreen.CameraPullObject = new ObjectLink(null);
			break;
		case 140:
			pop = new TextPopup();
			pop.MessageTo = this;
			
			// The flight stage text depends on whether the alien planet exists yet: the 140b text
			// with voice 80 if it does, and the 140 text with voice 74 if not.
			if (squishianPlanet != null && squishianPlanet.Object != null)
			{
				pop.AddTextFrom("Introduction/introduction140b", 0, 0, true);
				SoundManager.The().PlayIntro(80);
			}
			else
			{
				pop.AddTextFrom("Introduction/introduction140", 0, 0, true);
				SoundManager.The().PlayIntro(74);
			}
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.None);
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			bChangeStage = false;
			break;
		case 150:
			pop = new TextPopup();
			pop.MessageTo = this;
			pop.AddTextFrom("Introduction/introduction150", 0, 0, true);
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.None);
			SoundManager.The().PlayIntro(75);

			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 20.0f;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			bChangeStage = false;
			break;
		case 160:
			pop = new TextPopup();
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 20.0f;
			pop.AddTextFrom("Introduction/introduction160", 0, 0, true);
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.None);
			SoundManager.The().PlayIntro(76);

			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			bChangeStage = false;
			break;
		case 180:
			pop = new TextPopup();
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 20.0f;
			pop.AddTextFrom("Introduction/introduction180", 0, 0, true);
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.None);
			SoundManager.The().PlayIntro(78);

			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			bChangeStage = false;
			break;
		case 190:
			pop = new TextPopup();
			game.MainScreen.CameraPullObject = new ObjectLink(homePlanet.Object);
			game.MainScreen.CameraPullRange = 20.0f;
			pop.AddTextFrom("Introduction/introduction190", 0, 0, true);
			game.MainScreen.EmptyPopupList();
			game.MainScreen.AddPopup(pop);
			((TextPopupController)pop.PopupController).SetParams(TextPopupType.Top, TextPopupButtonLayout.None);
			SoundManager.The().PlayIntro(79);

			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			bChangeStage = false;
			break;
		case 300:
			game.MainScreen.EmptyPopupList();
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
			game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			bChangeStage = false;
			SoundManager.The().PlayLevelEndedMusic();
			// Stage 300 ends the level. It marks the level complete, opens the pause menu with the
			// controller's completion and failure state, and sets Flag_Paused.
			IsLevelComplete = true;
			game.MainScreen.CameraPullObject = new ObjectLink(null);
			game.MainScreen.PausePopup = new PauseMenuPopup(game.CurrentFlowController.IsLevelComplete,
				game.CurrentFlowController.IsLevelFailed, game.CurrentFlowController.GetFrom(), false);
			game.MainScreen.Flags |= RelativityScreen.Flag_Paused;
			break;
		default:
			break;
		}
		// Cleared after every setup, so only the first ChangeState after LoadData skips world
		// creation.
		bLoadedStage = false;
	}
	
	/// <summary>
	/// Number of alien junk slots used in stages 43 and 44; SaveData writes one index per slot, so
	/// changing this changes the save layout.
	/// </summary>
	private const int NUM_SPACE_JUNK = 25;

	
	/// <summary>
	/// Current tutorial stage; it does not only count up, jumping to values such as 140, 19, 40, 62
	/// and 300.
	/// </summary>
	int stage;
	/// <summary>
	/// Raised when the stage has changed and ChangeState still has to set it up.
	/// </summary>
	bool bChangeStage;
	/// <summary>
	/// True only between LoadData and the next ChangeState, while the stage's world objects already
	/// exist.
	/// </summary>
	bool bLoadedStage;
	/// <summary>
	/// Alien kills still needed to finish stage 44.
	/// </summary>
	int junkToDestroy;
	
	/// <summary>
	/// Popup lifetime in seconds for stages 44, 46, 52 and 61, and the close-menu hold in stage 42;
	/// inactive at zero or below.
	/// </summary>
	float completeTimer;
	/// <summary>
	/// End-game countdown toward stage 62; negative until a bomb explodes.
	/// </summary>
	float completeGameTimer;
	bool bPlayed12;
	protected float finishTimer;
	private ObjectLink homePlanet;
	private ObjectLink habitablePlanet;
	private ObjectLink habitablePlanet2;
	private ObjectLink squishianPlanet;
	private ObjectLink targetPlanet;
	/// <summary>
	/// Links to the spawned alien ships, one per slot; empty links mark free slots.
	/// </summary>
	private ObjectLink[] spaceJunk = new ObjectLink[NUM_SPACE_JUNK];
	/// <summary>
	/// Backing field of pop; assign through pop so that the old popup is destroyed.
	/// </summary>
	private TextPopup popup;
	private ImagePlayer imagePlayer;
	
	public GuideIndicator guideIndicator = new GuideIndicator();
	/// <summary>
	/// Camera drag summed while in stage 10; nothing in this class resets it.
	/// </summary>
	private Vector3 totalCameraMovement = Vector3.zero;
	private const float INTRO_FADE_TIME = 0.8f;
	private GameObject temporaryLight;
}
