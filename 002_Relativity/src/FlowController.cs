/*
 * Acts as the base controller for one game mode. It holds the research state (per-invention bit
 * flags, accumulated work, and a fixed-size queue), the level result flags and the play timer, and
 * it gives virtual hooks for game events that modes override. SaveData and LoadData write and read
 * that state in one fixed order. CreateGalaxy builds a seeded random galaxy of stars and planets
 * and hands out starting planets. Update advances research on the head of the queue each frame, or
 * looks for a newly possible invention when the queue is empty. Event notifications go through
 * game.CurrentFlowController, which need not be this instance.
 */
using UnityEngine;
using System;
using System.IO;
using System.Globalization;

public class FlowController : Messenger {
	public const int MaxInventionQueueSize = 15;
	public const int FlowType_Base = 0;
	public const int FlowType_Intro = 1;
	public const int FlowType_Campaign = 2;
	public const int FlowType_Science = 3;
	public const int MAX_STARS = 6;
	public const int MIN_STARS = 4;
	public const float MIN_STAR_RADIUS = 180f;
	/// <summary>
	/// These are bit values OR-ed together in each inventionFlags entry. An entry of exactly 0
	/// means available, not queued and not invented, and Update treats only that value as a
	/// candidate to suggest.
	/// </summary>
	public const int InventionFlags_Invented = 1;
	public const int InventionFlags_UnAvailiable = 2;
	public const int InventionFlags_Queued = 4;

	/// <summary>
	/// The action and area codes are the arguments of ActionAllowed, which allows every pair in
	/// this base class.
	/// </summary>
	public const int Action_OpenMenu = 1;
	public const int Action_CloseMenu = 2;
	public const int Action_LaunchShip = 3;
	public const int Action_AutoPilotShip = 4;
	public const int Action_PlayVoice = 5;
	public const int Area_CentralWheel = 1;
	public const int Area_ShipsMenu = 2;
	public const int Area_WeaponsMenu = 3;
	public const int Area_InventionsMenu = 4;
	public const int Area_BuildMenu = 5;
	public const int Area_AutoPilotMenu = 6;
	public const int Area_PlanetSelect = 7;
	public const int Area_Commentary = 8;			// quick voices (SoundManager.RequestVoice)
	
	private int type;
	
	protected float timePlayed;
	
	protected int numInventionQueue;

	/// <summary>
	/// CreateGalaxy replaces this with an instance seeded from its randSeed, so the same seed
	/// reproduces the same layout as long as the order of draws is unchanged.
	/// </summary>
	System.Random galaxyRandom = new System.Random();
	/// <summary>
	/// CreateGalaxy fills the first numStars slots, and the later placement and ownership steps
	/// read only those slots.
	/// </summary>
	protected Star[] galaxyStars = new Star[MAX_STARS];
	private bool isLevelComplete, isLevelFailed;

	protected bool bChangeLevel;
	protected bool inventionPopOpen;
	
	protected bool[] inventionInventedBefore = new bool[RelativityGame.NumInventions];
	protected bool[] buildingBuiltBefore = new bool[RelativityGame.NumBuilds];

	protected int[] inventionFlags = new int[RelativityGame.NumInventions];
	protected float[] inventionWorkDone = new float[RelativityGame.NumInventions];
	/// <summary>
	/// Only the first numInventionQueue entries are live, in research order, and entry 0 is the one
	/// Update works on; slots past the count may hold stale ids.
	/// </summary>
	protected int[] inventionQueue = new int[MaxInventionQueueSize];

	public FlowController () {
		type = FlowType_Base;
		for (int i = 0; i < RelativityGame.NumInventions; i++) {
			inventionInventedBefore[i] = false;
		}

		for (int i = 0; i < RelativityGame.NumInventions; i++) {
			inventionWorkDone[i] = 0f;
		}

		for (int i = 0; i < RelativityGame.NumBuilds; i++) {
			buildingBuiltBefore[i] = false;
		}
		
		for (int i = 0; i < MaxInventionQueueSize; i++) {
			inventionQueue[i] = -1;
		}
		
		// This virtual call runs a subclass override before the subclass constructor body has run,
		// so an override can rely only on fields set by initializers.
		GetStartInventionFlags(inventionFlags);
		numInventionQueue = 0;
		
		isLevelComplete = false;
		isLevelFailed = false;
		bChangeLevel = true;
		inventionPopOpen = false;
		
		timePlayed = 0;
	}

	public int Type {
		get {return type;}
		set {type = value;}
	}

	public bool IsLevelComplete {
		get { return isLevelComplete; }
		set { isLevelComplete = value; }
	}

	public bool InventionPopOpen {
		get { return inventionPopOpen; }
		set { inventionPopOpen = value; }
	}

	public bool IsLevelFailed {
		get { return isLevelFailed; }
		set { isLevelFailed = value; }
	}

	public System.Random GalaxyRandom {
		get { return galaxyRandom; }
		set { galaxyRandom = value; }
	}

	public int[] InventionFlags {
		get {return inventionFlags;}
		set {inventionFlags = value;}
	}

	public int[] InventionQueue {
		get {return inventionQueue;}
		set {inventionQueue = value;} 
	}
	
	public float[] InventionWorkDone {
		get {return inventionWorkDone;}
		set {inventionWorkDone = value;} 
	}
	
	public int NumInventionQueue {
		get {return numInventionQueue;}
		set {numInventionQueue = value;} 
	}
	
	public float TimePlayed {
		get {return timePlayed;}
		set {timePlayed = value;} 
	}

	public bool[] InventionInventedBefore {
		get {return inventionInventedBefore;}
		set {inventionInventedBefore = value;} 
	}

	public bool[] BuildingBuiltBefore {
		get {return buildingBuiltBefore;}
		set {buildingBuiltBefore = value;} 
	}

	public virtual int GetFrom() { 
		return FlowType_Base;
	}

	/// <summary>
	/// Called when controller makes game the CurrentFlowController. Perform
	/// Flow initialisation here.
	/// </summary>
	public virtual void OnActivate() {
		// Frees Unity assets no longer referenced and forces a garbage collection when a mode
		// becomes active; an override that skips base loses this.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public virtual void OnDeactivate() {
		// Perform Flow Clean-up here.
	}
	
	public virtual int GetLevel() {
		return 0;
	}
	
	public virtual void ShowMissionBrief() {
	}
	
	public virtual bool PauseCommentaryOnPop() {
		return true;
	}
	
	/// <summary>
	/// Reads one value per line in exactly the order SaveData writes, so adding, removing or
	/// reordering a field on one side shifts every later field on the other. Floats are parsed with
	/// the invariant culture; at end of stream ReadLine returns null, which Convert turns into 0 or
	/// false.
	/// </summary>
	public virtual void LoadData(TextReader sr) {
		string line;
		
		for (int i = 0; i < RelativityGame.NumInventions; i++) {
			line = sr.ReadLine();	inventionFlags[i] = Convert.ToInt32(line);
			line = sr.ReadLine();	inventionWorkDone[i] = (float)Convert.ToDouble (line, CultureInfo.InvariantCulture); 
		}
		
		for (int i = 0; i < MaxInventionQueueSize; i ++) {
			line = sr.ReadLine();	inventionQueue[i] = Convert.ToInt32(line);
		}
		
		line = sr.ReadLine();	numInventionQueue = Convert.ToInt32(line);

		for (int i = 0; i < RelativityGame.NumInventions; i++) {
			line = sr.ReadLine();	inventionInventedBefore[i] = Convert.ToBoolean(line);
		}

		for (int i = 0; i < RelativityGame.NumBuilds; i++) {
			line = sr.ReadLine();	buildingBuiltBefore[i] = Convert.ToBoolean(line);
		}

		line = sr.ReadLine();	isLevelComplete = Convert.ToBoolean(line);
		line = sr.ReadLine();	isLevelFailed = Convert.ToBoolean(line);

		line = sr.ReadLine();	bChangeLevel = Convert.ToBoolean(line);

		line = sr.ReadLine();	timePlayed = (float)Convert.ToDouble (line, CultureInfo.InvariantCulture); 
	}
	
	/// <summary>
	/// Keep this order identical to LoadData; subclasses that add data must append it consistently
	/// on both sides.
	/// </summary>
	public virtual void SaveData(StringWriter sw) {
		for (int i = 0; i < RelativityGame.NumInventions; i++) {
			HelperFunctions.Write (sw, inventionFlags[i]);
			HelperFunctions.Write (sw, inventionWorkDone[i]);
		}
		
		for (int i = 0; i < MaxInventionQueueSize; i++) {
			HelperFunctions.Write (sw, inventionQueue[i]);
		}
		
		HelperFunctions.Write (sw, numInventionQueue);

		for (int i = 0; i < RelativityGame.NumInventions; i++) {
			HelperFunctions.Write (sw, inventionInventedBefore[i]);
		}

		for (int i = 0; i < RelativityGame.NumBuilds; i++) {
			HelperFunctions.Write (sw, buildingBuiltBefore[i]);
		}

		HelperFunctions.Write (sw, isLevelComplete);
		HelperFunctions.Write (sw, isLevelFailed);

		HelperFunctions.Write (sw, bChangeLevel);

		HelperFunctions.Write (sw, timePlayed);
	}
	
	public virtual void FillContextHint (TextPopup infoPop) {
	}
	
	// Determine if this action is allowed from this area
	public virtual bool ActionAllowed(int action, int area) {
		return true;
	}

	/// <summary>
	/// Appends idx at the tail, sets its Queued bit and notifies the current controller. It returns
	/// false without any change once 15 entries are queued, and it does not check idx for range or
	/// for an existing entry.
	/// </summary>
	public bool AddToInventionQueue(int idx) {
		if (numInventionQueue >= MaxInventionQueueSize) {
			return false;
		}
		inventionQueue[numInventionQueue] = idx;
		inventionFlags[idx] |= InventionFlags_Queued;
		game.CurrentFlowController.InventionQueued (idx);
		++numInventionQueue;
		SoundManager.The ().PlaySFX (SoundManager.SFX_ADD_TO_QUEUE, -1f);
		return true;
	}

	/// <summary>
	/// Completes idx wherever it sits in the queue, not only at the head: it swaps the Queued bit
	/// for Invented, notifies the current controller and raises human happiness, then closes the
	/// gap. It returns false when idx is not among the live entries.
	/// </summary>
	public bool FinishAndFromInventionQueue(int idx) {
		for (int i = 0; i < numInventionQueue; i++) {
			if (inventionQueue[i] == idx) {
				// Add to invented
				inventionFlags[idx] &= ~InventionFlags_Queued;
				inventionFlags[idx] |= InventionFlags_Invented;
				game.CurrentFlowController.InventionInvented (idx);
				game.Gods[God.GOD_HUMAN].AddTempHappinessAllPlanets (100, 150);

				// Shifts later entries one slot left. For example, queue [4,7,9] with count 3,
				// finishing 7, gives [4,9,9] with count 2; the repeated last slot is ignored
				// because only the count is trusted.
				for (int queueIdx = i; queueIdx < numInventionQueue - 1; ++queueIdx) {
					inventionQueue[queueIdx] = inventionQueue[queueIdx + 1];
				}

				--numInventionQueue;

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Dequeues idx without inventing it. inventionWorkDone[idx] is left as is, so queuing the
	/// invention again resumes from its earlier progress.
	/// </summary>
	public bool RemoveFromInventionQueue(int idx) {
		for (int i = 0; i < numInventionQueue; i++) {
			if (inventionQueue[i] == idx) {
				inventionFlags[idx] &= ~InventionFlags_Queued;
				game.CurrentFlowController.InventionDeQueued (idx);
				
				for (int queueIdx = i; queueIdx < numInventionQueue - 1; ++queueIdx) {
					inventionQueue[queueIdx] = inventionQueue[queueIdx + 1];
				}
				
				--numInventionQueue;
				
				return true;
			}
		}
		
		return false;
	}
	
	public virtual void MenuOpened (Popup newMenu) {
		
	}
	
	public virtual void ShipLaunched (Ship ship) {
	}

	public virtual void ShipUnderControl (Ship ship) {
	}

	public virtual void ShipDestroyed (Ship ship, bool controlled) {
	}

	public virtual void ShipOutOfFuel (Ship ship) {
	}

	public virtual void ShipOutOfTime (Ship ship) {
	}

	public virtual void ShipBurnedUp (Ship ship, Planet plan, bool control) {
	}

	public virtual void PlanetSettled (Planet plan, Ship ship) {
		
	}
	
	public virtual void PlanetAttacked (Planet plan, Ship ship) {
		
	}
	
	public virtual void ShipLandedOnOwnPlanet (Planet plan, Ship ship) {
		
	}
	
	public virtual void DoCloseInventPopup () {
		
	}
	
	public virtual bool ForceMapClick () {
		return false;
	}
	
	public virtual bool CanPlayRandom() {
		return false;
	}
	
	public virtual void BombExploded(Ship bomb, SpaceTimeWave wave) {
		
	}
	
	public virtual void LaserDestroyedShip(Ship deb, Projectile proj) {}

	/// <summary>
	/// These are no-op hooks that AddToInventionQueue and RemoveFromInventionQueue call on the
	/// current controller.
	/// </summary>
	public virtual void InventionQueued(int idx) {}
	public virtual void InventionDeQueued(int idx) {}

	public virtual void CentralWheelOpened() {
	}

	public virtual void PlanetSelectClosed() {
	}

	public virtual void AIInfoLoaded(Squishian squish) {
	
	}
	
	public virtual void PlanetDestroyed(Planet plan) {
		
	}

	public virtual bool CanSkip() {
		return false;
	}
	
	public virtual int TimerSeconds() {
		return -1;
	}
	
	/// <summary>
	/// Besides the sounds, the first-time screen appears only when both the in-memory flag and the
	/// persistent key "FirstTimeInvented_&lt;idx&gt;" are still unset. Because the key is then set
	/// to 1, the screen does not appear again even in a new game that reads the same persistent
	/// data.
	/// </summary>
	public virtual void InventionInvented(int idx) {
		SoundManager.The ().RequestVoice (SoundManager.VOICE_INVENTED);

		int firstTime = PersistentData.GetInt ("FirstTimeInvented_" + idx, 0);

		if (!inventionInventedBefore[idx] && firstTime == 0) {
			game.MainScreen.FirstTimeInvented (idx);			
			inventionInventedBefore[idx] = true;
			PersistentData.SetInt("FirstTimeInvented_" + idx, 1);
		}
		SoundManager.The ().PlaySFX (SoundManager.SFX_INVENTION_COMPLETE, -1f);
	}

	/// <summary>
	/// Only builds whose Type is 0 get the completion voice and sound. The first-time screen
	/// follows the same two-flag rule as InventionInvented, using the key
	/// "FirstTimeBuilt_&lt;idx&gt;".
	/// </summary>
	public virtual void BuildFinished(int idx) {
		if (game.Builds [idx].Type == 0) {
			SoundManager.The ().RequestVoice (SoundManager.VOICE_BUILDING);
			SoundManager.The ().PlaySFX (SoundManager.SFX_BUILDING_COMPLETE, -1f);
		}

		int firstTime = PersistentData.GetInt ("FirstTimeBuilt_" + idx, 0);
		if (!buildingBuiltBefore[idx] && firstTime == 0) {
			game.MainScreen.FirstTimeBuilt (idx);			
			buildingBuiltBefore[idx] = true;
			PersistentData.SetInt("FirstTimeBuilt_" + idx, 1);
		}
	}
	
	/// <summary>
	/// The B button goes to the top popup and also to the central wheel unless selection is
	/// blocked, so both can react to one press before base handling runs.
	/// </summary>
	public override void ButtonClicked (int button, Messenger clicker) {
		if (button == ButtonType_B) {
			if (game.MainScreen.PopupListHead != null) {
				game.MainScreen.PopupListHead.PassButtonPress (ButtonType_B, 0);
			}
			
			if (game.MainScreen.CentralWheelMenu != null && (game.MainScreen.Flags & RelativityScreen.Flag_BlockSelection) == 0) {
				game.MainScreen.CentralWheelMenu.PassButtonPress (ButtonType_B, 0);
			}
		}
		
		base.ButtonClicked(button, clicker);
	}
	
	public virtual string GetSaveInfo() {
		return "Invaild Save Info";
	}
	
	public virtual void GotToNextLevel() {
		
	}
	
	public virtual void RestartLevel() {
		
	}

	/// <summary>
	/// Every building starts flagged unavailable except type 0, which starts at 0.
	/// </summary>
	public virtual void GetStartBuildFlags(int[] buildFlags) {
		for (int i = 0; i < RelativityGame.NumBuilds; i++) {
			buildFlags[i] = PlayerPlanet.BuildFlags_UnAvailiable;
		}
		
		buildFlags[0] = 0;
	}

	/// <summary>
	/// Marks every invention unavailable except Invent_LifespanV1, which starts at 0 and is
	/// therefore the only one Update can suggest at first. Modes override this to open other
	/// starting research.
	/// </summary>
	public virtual void GetStartInventionFlags(int[] inventionFlags) {
		for (int i = 0; i < RelativityGame.NumInventions; i++) {
			inventionFlags[i] = InventionFlags_UnAvailiable;
		}
		
		inventionFlags[RelativityGame.Invent_LifespanV1] = 0;
	}
	
	/// <summary>
	/// Puts a black hole at the origin, places 4 to 6 stars (capped by limitStars) by rejection
	/// sampling, then assigns user and Squishian planets. It returns false if any phase runs out of
	/// attempts. Each star gets its own seed drawn from galaxyRandom, and restrictHabitable is
	/// passed by ref so its cap is shared across all systems.
	/// </summary>
	public bool CreateGalaxy(int randSeed, int galax, int userPlanets, int squishyPlanets, int axis, int restrictHabitable, int limitStars) {
		bool success = true;
		int i, j;
		int failsafe = 0;
		BlackHole blackHole = new BlackHole();
		blackHole.Position = new Vector2 (0f, 0f);
		
		game.TheGalaxy.AddHeavyObject(blackHole);
		blackHole.LoadRelativityContent();
		
		galaxyRandom = new System.Random(randSeed);
		
		int numStars = galaxyRandom.Next (MIN_STARS, MAX_STARS + 1);
		if (numStars > limitStars) {
			numStars = limitStars;
		}
		
		Vector2 position = new Vector2(0f, 0f);
		
		for (i = 0; i < numStars; i++) {
			
			bool valid = false;
			while (!valid) {
				// With the default centre 0 and extents 700, TopCorner.x is -700 and x = -520 +
				// r*1040, so x spans [-520, 520); y is formed the same way and x is then negated.
				float x = game.TheGalaxy.TopCorner.x + MIN_STAR_RADIUS + (float)galaxyRandom.NextDouble() * (game.TheGalaxy.Extents.x - MIN_STAR_RADIUS) * 2;
				float y = game.TheGalaxy.TopCorner.y + MIN_STAR_RADIUS + (float)galaxyRandom.NextDouble() * (game.TheGalaxy.Extents.y - MIN_STAR_RADIUS) * 2;
				
				position = new Vector2 (-x, y);
				valid = true;
				// A candidate is rejected when it lies within 360 units of the black hole or of
				// any star already placed.
				if (position.magnitude < MIN_STAR_RADIUS * 2f) {
					valid = false;
				}
				
				for (j = 0; j < i; j++) {
					Vector2 diff = galaxyStars[j].Position - position;
					float dist = diff.magnitude;
					if (dist < MIN_STAR_RADIUS * 2f) {
						valid = false;
					}
				}
				
				// failsafe is not reset between stars, so 1000 attempts are shared by the whole
				// star phase. After a failure each remaining star is still created, after a single
				// attempt, before false is returned.
				if (failsafe++ > 1000) {
					success = false;
					break;
				}
			}
			
			galaxyStars[i] = CreatePlanetarySystem (position, galaxyRandom.Next(), galax, ref restrictHabitable);
		}
		
		if (!success) {
			return false;
		}
		
		failsafe = 0;
		while (userPlanets > 0) {
			int starIdx = galaxyRandom.Next(0, numStars);
			// User planets are drawn only from a star's habitable range [FirstHabitable,
			// FirstHabitable + NumHabitable).
			int planetIdx = galaxyRandom.Next (galaxyStars[starIdx].FirstHabitable, galaxyStars[starIdx].FirstHabitable + galaxyStars[starIdx].NumHabitable);
			Planet plan = galaxyStars[starIdx].StarPlanets[planetIdx];

			bool correctDirection = false;
			// The axis value picks a side: 0 accepts any planet, 1 needs x > 0, 3 needs x < 0 and
			// 2 needs y > 0. Any other value accepts nothing, so the loop ends only through
			// failsafe.
			if (axis == 0) { correctDirection = true; }
			if (axis == 1) { if (plan.Position.x > 0) { correctDirection = true; } }
			if (axis == 3) { if (plan.Position.x < 0) { correctDirection = true; } }
			if (axis == 2) { if (plan.Position.y > 0) { correctDirection = true; } }

			if (plan.OwnerGod < 0 && correctDirection) {
				plan.SetPlayerPlanet();
				--userPlanets;
			}
			
			// Every draw counts toward failsafe, including draws that hit an owned planet or the
			// wrong side.
			if (failsafe++ > 1000) {
				success = false;
				break;
			}
		}
		
		if (!success) {
			return false;
		}
		
		failsafe = 0;
		// Squishian planets may be any planet of a star and must lie on the side opposite the
		// user. When this phase fails, the render flags are still set and false is returned.
		while (squishyPlanets > 0) {
			int starIdx = galaxyRandom.Next (0, numStars);
			int planetIdx = galaxyRandom.Next (0, galaxyStars[starIdx].NumStarPlanets);
			Planet plan = galaxyStars[starIdx].StarPlanets[planetIdx];

			bool correctDirection = false;
			if (axis == 0) { correctDirection = true; }
			if (axis == 1) { if (plan.Position.x < 0) { correctDirection = true; } }
			if (axis == 3) { if (plan.Position.x > 0) { correctDirection = true; } }
			if (axis == 2) { if (plan.Position.y < 0) { correctDirection = true; } }

			if (plan.OwnerGod < 0 && correctDirection) {
				plan.SetSquishianPlanet();
				--squishyPlanets;
			}
			
			if (failsafe++ > 1000) {
				success = false;
				break;
			}
		}
		
		
		game.MainScreen.Flags |= RelativityScreen.Flag_RenderContinuum;
		game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
		
		return success;
	}
	
	/// <summary>
	/// Builds one star and its planets from a private Random seeded by randSeed. Changing the
	/// number or order of draws here changes every later value for the same seed. Orbit radius
	/// grows outward: each planet adds a gap of 10 to 15 plus its own radius to reach its centre,
	/// then adds its radius again so the next planet clears it. For example, a star of radius 10, a
	/// gap of 12 and a planet of radius 3 give an orbit of 25, and the next gap starts from 28.
	/// </summary>
	public Star CreatePlanetarySystem (Vector2 position, int randSeed, int galax, ref int restrictHabitable) {
		int i;
		float orbitMin = 10f, orbitSpread = 5f;
		System.Random random = new System.Random(randSeed);
		
		Star star = new Star();
		star.Position = new Vector2 (0f, 0f) + position;
		star.Mass = 40f + (float)random.NextDouble () * 40f;
		star.Radius = 7f + (float)random.NextDouble () * 5f;
		float radius = star.Radius;
		
		float starOr = (float)random.NextDouble ();
		int numStarTextures = 3;
		float starP = 1f / numStarTextures;
		int starTexNum = 0;
		// This counts how many steps of 1/3 it takes to bring the draw to 0 or below. For example,
		// r = 0.5 takes two steps and gives "sun2"; results are 1 to 3, or 0 if NextDouble returns
		// exactly 0.
		while (starOr > 0) {
			++starTexNum;
			starOr -= starP;
		}
		
		star.TextureName = "sun" + (char)('0' + starTexNum);
		
		game.TheGalaxy.AddHeavyObject (star);
		star.LoadRelativityContent ();
		
		// The system has 1 to 3 inner rocky planets of radius [2.5, 3.5), each with a 20% chance
		// of HabitableLevel 3.
		int numInnerRocky = random.Next(1, 4);
		for (i = 0; i < numInnerRocky; i++) {
			Planet planet = new Planet();
			star.AddPlanet(planet);
			
			planet.Radius = 2.5f + (float)random.NextDouble () * 1f;
			radius += orbitMin + (float)random.NextDouble () * orbitSpread;
			radius += planet.Radius;
			
			float angle = (float)random.NextDouble () * 2f * Mathf.PI;
			Vector2 direction = new Vector2(Mathf.Cos (angle), Mathf.Sin (angle));
			direction.Normalize();
			
			planet.Position = new Vector2 (0f, 0f) + position + direction * radius;
			// Mass is the planet radius times 0.4 times a factor in [1, 1.2), and MaxPopulation
			// for rocky planets is the radius times [2000, 3000).
			planet.Mass = planet.Radius * (0.4f * (1f + (float)random.NextDouble () * 0.2f));
			// The speed for a circular orbit comes from the same 12 * Gravity term passed to
			// SetOrbitHold. The velocity is the direction rotated 90 degrees, which makes every
			// orbit run counter-clockwise.
			float velocity = Mathf.Sqrt(12f * star.Gravity / radius);
			planet.MaxPopulation = planet.Radius * 2000f + (float)random.NextDouble () * planet.Radius * 1000f;
			
			planet.SetOrbitHold (star, radius, 0.04f, 2f, 12f * star.Gravity);
			planet.Velocity = new Vector2(-direction.y*velocity, direction.x*velocity);
			
			float habitable = (float)random.NextDouble ();
			if (habitable < 0.2f) { planet.HabitableLevel = 3; }
			
			float pO = (float)random.NextDouble ();
			int numTextures = 4;
			float pP = 1.0f / numTextures;
			int pTexNum = 0;
			while (pO > 0) {
				++pTexNum;
				pO -= pP;
			}

			planet.TextureName = "Planet1" + (char)('0' + pTexNum);

			game.TheGalaxy.AddHeavyObject (planet);
			planet.LoadRelativityContent ();
			
			radius += planet.Radius;
		}
		
		// Then come 2 or 3 habitable planets. FirstHabitable records the index the first of them
		// will get, before any is added.
		int numHabitableRocky = random.Next (2, 4);
		star.FirstHabitable = star.NumStarPlanets;
		star.NumHabitable = numHabitableRocky;
		
		for (i = 0; i < numHabitableRocky; i++) {
			Planet planet = new Planet();
			star.AddPlanet(planet);
			
			planet.Radius = 3.5f + (float)random.NextDouble () * 2f;
			radius += orbitMin + (float)random.NextDouble () * orbitSpread;
			radius += planet.Radius;
			
			float angle = (float)random.NextDouble () * 2f * Mathf.PI;
			Vector2 direction = new Vector2(Mathf.Cos (angle), Mathf.Sin (angle));
			direction.Normalize();
			
			planet.Position = new Vector2 (0f, 0f) + position + direction * radius;
			planet.Mass = planet.Radius * (0.4f * (1f + (float)random.NextDouble () * 0.2f));
			float velocity = Mathf.Sqrt(12f * star.Gravity / radius);
			planet.MaxPopulation = planet.Radius * 2000f + (float)random.NextDouble () * planet.Radius * 1000f;
			
			planet.SetOrbitHold (star, radius, 0.04f, 2f, 12f * star.Gravity);
			planet.Velocity = new Vector2(-direction.y*velocity, direction.x*velocity);
			
			float habitable = (float)random.NextDouble ();
			// While the shared restrictHabitable count lasts, each planet has a 40% chance of
			// level 0 and uses up one unit of the count; otherwise it gets level 1 or 2.
			if(habitable < 0.4f && restrictHabitable > 0){
				planet.HabitableLevel = 0;
				restrictHabitable--;
			}else{
				planet.HabitableLevel = random.Next(1, 3);
			}
			
			float pO = (float)random.NextDouble ();
			int numTextures = 8;
			numTextures += 3;// random extra textures, check less
			float pP = 1.0f / numTextures;
			int pTexNum = 0;
			while (pO > 0) {
				++pTexNum;
				pO -= pP;
			}
			// The draw gives 1 to 11. Values 9 to 11 map to 5 to 7, so those textures come up
			// about twice as often as 1 to 4 and 8.
			if(pTexNum > 8){ //Start using 'normal' planets for now.
				pTexNum -= 4;
			}
			
			planet.TextureName = "Planet2" + (char)('0' + pTexNum);
			
			game.TheGalaxy.AddHeavyObject (planet);
			planet.LoadRelativityContent ();
			
			radius += planet.Radius;
		}
		
		// Then come 1 to 3 outer planets of radius [3.5, 7.5), with MaxPopulation of the radius
		// times [1500, 2000).
		int numGaseous = random.Next (1, 4);
		for (i = 0; i < numGaseous; i++) {
			Planet planet = new Planet();
			star.AddPlanet(planet);
			
			planet.Radius = 3.5f + (float)random.NextDouble () * 4f;
			radius += orbitMin + (float)random.NextDouble () * orbitSpread;
			radius += planet.Radius;
			
			float angle = (float)random.NextDouble () * 2f * Mathf.PI;
			Vector2 direction = new Vector2(Mathf.Cos (angle), Mathf.Sin (angle));
			direction.Normalize();
			
			planet.Position = new Vector2 (0f, 0f) + position + direction * radius;
			planet.Mass = planet.Radius * (0.4f * (1f + (float)random.NextDouble () * 0.2f));
			float velocity = Mathf.Sqrt(12f * star.Gravity / radius);
			planet.MaxPopulation = planet.Radius * 1500f + (float)random.NextDouble () * planet.Radius * 500f;
			
			planet.SetOrbitHold (star, radius, 0.04f, 2f, 12f * star.Gravity);
			planet.Velocity = new Vector2(-direction.y*velocity, direction.x*velocity);
			
			float habitable = (float)random.NextDouble ();
			if (habitable < 0.2f) { planet.HabitableLevel = 3; }
			
			float pO = (float)random.NextDouble ();
			int numTextures = 4;
			numTextures += 1;// random extra textures, never get last...
			float pP = 1.0f / numTextures;
			int pTexNum = 0;
			while (pO > 0) {
				++pTexNum;
				pO -= pP;
			}
			// The draw gives 1 to 5, and 5 maps to 1, so texture 1 comes up about twice as often
			// as the others.
			if(pTexNum > 4){ //Start using 'normal' planets for now.
				pTexNum = 1;
			}
			
			planet.TextureName = "Planet3" + (char)('0' + pTexNum);
			
			game.TheGalaxy.AddHeavyObject (planet);
			planet.LoadRelativityContent ();
			
			radius += planet.Radius;
		}
		
		return star;
	}
	
	public virtual void FixLinks() {}
	public virtual bool SayInventNext() {return true;}

	/// <summary>
	/// Each frame is capped at 0.1 seconds of time, so a long hitch cannot advance the timer or
	/// research by more than that.
	/// </summary>
	public virtual void Update(float gameTime) {
		int i, j, k;
		float delta = gameTime;
		if (delta > 0.1f) {
			delta = 0.1f;
		}

		// Flag_Paused freezes the play timer and research.
		if ((game.MainScreen.Flags & RelativityScreen.Flag_Paused) != 0) {
			return;
		}
		
		timePlayed += delta;

		if (numInventionQueue > 0) {
	
			int idx = inventionQueue[0];
			
			// Research speed follows the most populous human planet, counted only up to 8000.
			float biggestPop = 0;
			for(i = 0; i < game.Gods[God.GOD_HUMAN].NumPlanets; i++){
				if(game.Gods [God.GOD_HUMAN].Planets[i].PlayerPlanet != null && game.Gods [God.GOD_HUMAN].Planets[i].PlayerPlanet.Population > biggestPop) biggestPop = game.Gods [God.GOD_HUMAN].Planets[i].PlayerPlanet.Population;
			}
			float invPlanetPop = biggestPop;
			if(invPlanetPop > 8000) invPlanetPop = 8000;
			
			int numResLabs = game.Gods[God.GOD_HUMAN].CountResearch();
			if(numResLabs > 3) numResLabs = 3;
			// resMod is 0.75 with no research labs and rises by 0.3 per lab up to 3 labs, reaching
			// 1.65.
			float resMod = 0.75f + 0.3f * numResLabs;

			// For example, a population of 5000, 2 labs, a BuildModifier of 1 and a delta of 0.1
			// give 1.35 * 0.1 * 7000 = 945 work. The +2000 keeps research moving with no
			// population at all.
			float invetionWork = resMod * game.BuildModifier * delta * (invPlanetPop + 2000f);
			
			inventionWorkDone[idx] += invetionWork;
			
			// When the work passes the cost, the head is removed the same way
			// FinishAndFromInventionQueue does it. Any surplus stays in inventionWorkDone[idx] and
			// is not carried to the next item.
			if (inventionWorkDone[idx] > game.Inventions[idx].TimeToInvent) {
				for (i = 1; i < numInventionQueue; ++i) {
					inventionQueue[i - 1] = inventionQueue[i];
				}

				numInventionQueue--;
				inventionFlags[idx] &= ~InventionFlags_Queued;
				inventionFlags[idx] |= InventionFlags_Invented;
				
				game.CurrentFlowController.InventionInvented (idx);
				game.Gods[God.GOD_HUMAN].AddTempHappinessAllPlanets (100, 150);
			}
		}
		else {
			bool possible = false;
			// With the queue empty, this looks for any invention with flags exactly 0 whose
			// prerequisites are all met, and stops at the first one found.
			for (i = 0; i < RelativityGame.NumInventions; i++) { // Add invention if all re-quisites are met.
				if (game.CurrentFlowController.InventionFlags[i] == 0) {
					bool thisPossible = true;
					for (j = 0; j < game.Inventions[i].NumRequisites; j++) {
						int prereq = game.Inventions[i].PreRequisiteIds[j];
						// A prerequisite below 1000 is an invention id, and it counts as met when
						// that invention is invented or unavailable.
						if (prereq < 1000) {
							if ((game.CurrentFlowController.InventionFlags[prereq] & InventionFlags_Invented) == 0 && (game.CurrentFlowController.InventionFlags[prereq] & InventionFlags_UnAvailiable) == 0) {
								thisPossible = false;
							}
						}
						else {
							// A prerequisite of 1000 or more is a building type plus 1000. It
							// counts as met when any human planet has that building built or
							// flagged unavailable.
							prereq -= 1000; // convert to building type
							bool foundBuilding = false;
							
							
							for (k = 0; k < game.Gods[God.GOD_HUMAN].NumPlanets; k++) {
								if ((game.Gods[God.GOD_HUMAN].Planets[k].PlayerPlanet.BuildFlags[prereq] & PlayerPlanet.BuildFlags_Built) != 0 ||
								    (game.Gods[God.GOD_HUMAN].Planets[k].PlayerPlanet.BuildFlags[prereq] & PlayerPlanet.BuildFlags_UnAvailiable) != 0) {
									foundBuilding = true;
								}
							}
							
							if (!foundBuilding) {
								thisPossible = false;
							}
						}
					}
					
					if (thisPossible) {
						possible = true;
						break;
					}
				}
			}
			
			if (possible && SayInventNext ()) {
				SoundManager.The ().RequestVoice (SoundManager.VOICE_INVENTNEXT);
			}
		}
	}
}
