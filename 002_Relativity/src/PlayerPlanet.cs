/*
 * Tracks one planet's player-side economy: its build queue, population, happiness, tech levels and
 * counts of wave, bomb and wormhole items. Update is the per-tick driver. It advances only the
 * head of the build queue, steps population in 0.1 slices, rebuilds levels from buildings and
 * inventions, and moves happiness. GetHappinessAdjust turns happiness into a multiplier on build
 * speed, population growth and laser cooldown. SaveData and LoadData share one field order, and
 * owner must be set before LoadData or Update runs.
 */
using System;
using System.IO;
using System.Globalization;
using UnityEngine;

public class PlayerPlanet
{
	/// <summary>
	/// AddToBuildQueue refuses to add once the queue holds this many build indexes.
	/// </summary>
	public const int MaxBuildQueueSize = 8;
	
	/// <summary>
	/// Bit values that are OR-ed into each buildFlags entry.
	/// </summary>
	public const int BuildFlags_Built = 1;
	public const int BuildFlags_UnAvailiable = 2;
	public const int BuildFlags_Queued = 4;
	
	public const float POP_GROWTH_PERTIME = 0.0005f;
	public const float POP_GROWTH_POPOFFSET = 100.0f;
	public const float POP_MAXGROWTH_PERTIME = 1.0f;
	public const float POP_GROWTH_DROPOFF_START = 0.5f;

	public const float HAPPINESS_CHANGE_PERTIME = 1.0f;
	
	/// <summary>
	/// Thresholds on Happiness that GetHappinessAdjust maps to multipliers from 0.7 up to 1.4.
	/// </summary>
	public const float HAPPINESS_LEVEL_MEDLOW = 100.0f;
	public const float HAPPINESS_LEVEL_MED = 200.0f;
	public const float HAPPINESS_LEVEL_MEDHIGH = 300.0f;
	public const float HAPPINESS_LEVEL_HIGH = 400.0f;
	
	protected Planet owner;
	
	public int numBuildQueue;
	/// <summary>
	/// Only the first numBuildQueue entries are live; later slots hold -1 or leftover indexes.
	/// </summary>
	protected int[] buildQueue = new int[MaxBuildQueueSize];
	/// <summary>
	/// Both arrays are indexed by build number, and buildWorkDone accumulates progress toward that
	/// build's TimeToBuild.
	/// </summary>
	protected int[] buildFlags = new int[RelativityGame.NumBuilds];
	protected float[] buildWorkDone = new float[RelativityGame.NumBuilds];

	protected float population;
	protected float perminantHappiness;
	protected float temporaryHappiness;
	/// <summary>
	/// Update counts this down, and each time it drops below zero one population step runs.
	/// </summary>
	protected float populationTimer;
	
	protected float timeTillNextLazerShot;
	
	protected int enginesLevel;
	protected int lasersLevel;
	protected int planetDefenceLevel;
	protected int shipShieldingLevel;
	protected int lifespanLevel;
	protected int zenLevel;
	
	public int numSpaceTimeWaves;
	public int numSpaceTimeBombs;
	public int numWormholes;
	
	protected float launchWait;
	
	protected int squishianTechLevel;
	
	/// <summary>
	/// Empty queue slots are marked -1. temporaryHappiness starts at 120 (the medium level minus
	/// 80) and decays toward zero in UpdateHappiness.
	/// </summary>
	public PlayerPlanet ()
	{
		for (int i = 0; i < MaxBuildQueueSize; i++) {
			buildQueue [i] = -1;
		}
		
		game.CurrentFlowController.GetStartBuildFlags(buildFlags);
		
		population = 1000.0f;
		temporaryHappiness = (HAPPINESS_LEVEL_MED-80.0f);
		perminantHappiness = 0.0f;
		populationTimer = 1.0f;
		
		planetDefenceLevel = 0;
		timeTillNextLazerShot = 0.0f;
		
		numSpaceTimeBombs = 0;
		numSpaceTimeWaves = 0;
		
		squishianTechLevel = 0;
		
		launchWait = -1.0f;
	}
	
	public Planet Owner {
		get
		{
			return owner;
		}
		
		set
		{
			owner = value;
		}
	}
	
	public int NumSpaceTimeWaves {
		get
		{
			return numSpaceTimeWaves;
		}
		set
		{
			numSpaceTimeWaves = value;
		}
	}
	
	public int SquishianTechLevel {
		get
		{
			return squishianTechLevel;
		}
		set
		{
			squishianTechLevel = value;
		}
	}
	
	public int NumSpaceTimeBombs {
		get
		{
			return numSpaceTimeBombs;
		}
		set
		{
			numSpaceTimeBombs = value;
		}
	}
	
	public int NumWormholes {
		get
		{
			return numWormholes;
		}
		set
		{
			numWormholes = value;
		}
	}
	
	public int PlanetDefenceLevel {
		get
		{
			return planetDefenceLevel;
		}
		set
		{
			planetDefenceLevel = value;
		}
	}
	
	public int[] BuildQueue {
		get
		{
			return buildQueue;
		}
		set
		{
			buildQueue = value;
		}
	}
	
	public int[] BuildFlags {
		get
		{
			return buildFlags;
		}
		set
		{
			buildFlags = value;
		}
	}
	
	public float[] BuildWorkDone {
		get
		{
			return buildWorkDone;
		}
		set
		{
			buildWorkDone = value;
		}
	}
	
	public int NumBuildQueue {
		get
		{
			return numBuildQueue;
		}
		set
		{
			numBuildQueue = value;
		}
	}
	
	public float Population {
		get
		{
			return population;
		}
		set
		{
			population = value;
		}
	}
	
	public float TemporaryHappiness {
		get
		{
			return temporaryHappiness;
		}
		set
		{
			temporaryHappiness = value;
		}
	}
	
	public float PerminantHappiness {
		get
		{
			return perminantHappiness;
		}
		set
		{
			perminantHappiness = value;
		}
	}
	
	/// <summary>
	/// Every happiness threshold is checked against this sum. The temporary part decays over time,
	/// and the permanent part is recomputed on each update.
	/// </summary>
	public float Happiness {
		get
		{
			return (temporaryHappiness + perminantHappiness);
		}
	}
	
	public int EnginesLevel {
		get
		{
			return enginesLevel;
		}
		set
		{
			enginesLevel = value;
		}
	}
    
	public int LasersLevel {
		get
		{
			return lasersLevel;
		}
		set
		{
			lasersLevel = value;
		}
	}
	
	public int ShipShieldingLevel {
		get
		{
			return shipShieldingLevel;
		}
		set
		{
			shipShieldingLevel = value;
		}
	}
	
	public int LifespanLevel {
		get
		{
			return lifespanLevel;
		}
		set
		{
			lifespanLevel = value;
		}
	}
	
	public int ZenLevel {
		get
		{
			return zenLevel;
		}
		set
		{
			zenLevel = value;
		}
	}

	public float LaunchWait {
		get
		{
			return launchWait;
		}
		set
		{
			launchWait = value;
		}
	}
	
	/// <summary>
	/// Writes one value per call in a fixed order that LoadData reads back line by line, so any new
	/// field must go at the same position in both.
	/// </summary>
	public void SaveData( StringWriter sw )
	{
		// Build Stuff
		for (int i = 0; i < RelativityGame.NumBuilds; i++) {
			HelperFunctions.Write (sw, buildFlags [i]);
			HelperFunctions.Write (sw, buildWorkDone [i]);
		}
		
		for (int i = 0; i < MaxBuildQueueSize; i++) {
			HelperFunctions.Write (sw, buildQueue [i]);
		}
		
		HelperFunctions.Write (sw, numBuildQueue);
		
		HelperFunctions.Write (sw, enginesLevel );
		HelperFunctions.Write (sw, lasersLevel );
		HelperFunctions.Write (sw, planetDefenceLevel );
		HelperFunctions.Write (sw, shipShieldingLevel );
		HelperFunctions.Write (sw, lifespanLevel );
		HelperFunctions.Write (sw, zenLevel );
		
		HelperFunctions.Write (sw, numSpaceTimeWaves );
		HelperFunctions.Write (sw, numSpaceTimeBombs );
		HelperFunctions.Write (sw, numWormholes );

		HelperFunctions.Write (sw, temporaryHappiness );
		HelperFunctions.Write (sw, perminantHappiness );
		HelperFunctions.Write (sw, population );

		HelperFunctions.Write (sw, squishianTechLevel );
		HelperFunctions.Write (sw, launchWait);
	}
	
	public void LoadData( TextReader sr )
	{
		// Build Stuff
		string s;
		for (int i = 0; i < RelativityGame.NumBuilds; i++) {
			s = sr.ReadLine ();
			buildFlags [i] = Convert.ToInt32 (s);
			s = sr.ReadLine ();
			buildWorkDone [i] = (float)Convert.ToDouble ( s, CultureInfo.InvariantCulture);
		}
		
		for (int i = 0; i < MaxBuildQueueSize; i++) {
			s = sr.ReadLine ();
			buildQueue [i] = Convert.ToInt32 (s);
		}
		
		s = sr.ReadLine ();
		numBuildQueue = Convert.ToInt32 (s);
		
		s = sr.ReadLine ();
		enginesLevel = Convert.ToInt32 (s);
		s = sr.ReadLine ();
		lasersLevel = Convert.ToInt32 (s);
		s = sr.ReadLine ();
		planetDefenceLevel = Convert.ToInt32 (s);
		s = sr.ReadLine ();
		shipShieldingLevel = Convert.ToInt32 (s);
		s = sr.ReadLine ();
		lifespanLevel = Convert.ToInt32 (s);
		s = sr.ReadLine ();
		zenLevel = Convert.ToInt32 (s);
		
		s = sr.ReadLine ();
		numSpaceTimeWaves = Convert.ToInt32 (s);
		s = sr.ReadLine ();
		numSpaceTimeBombs = Convert.ToInt32 (s);
		
		// Dev setups get five extra waves and five extra bombs on every load.
		if(game.DEV_SETUP)
		{
			numSpaceTimeBombs+=5;
			numSpaceTimeWaves+=5;
		}
		
		s = sr.ReadLine ();
		numWormholes = Convert.ToInt32 (s);

		s = sr.ReadLine ();
		temporaryHappiness = (float)Convert.ToDouble (s, CultureInfo.InvariantCulture);
		s = sr.ReadLine ();
		perminantHappiness = (float)Convert.ToDouble (s, CultureInfo.InvariantCulture);
		s = sr.ReadLine ();
		population = (float)Convert.ToDouble (s, CultureInfo.InvariantCulture);
		
		s = sr.ReadLine ();
		squishianTechLevel = Convert.ToInt32 (s);
		
		s = sr.ReadLine ();
		launchWait = (float)Convert.ToDouble (s, CultureInfo.InvariantCulture);

		// Rebuilds the level fields from buildFlags and inventions, which overwrites the loaded
		// levels unless the owner is alien.
		RecalculateLevels ();
	}
	
	/// <summary>
	/// The base term falls linearly as the planet fills. At population 1000 of a 4000 maximum, d is
	/// 0.75 and the base is 400 × 0.75 + 50 = 350, before any building bonuses.
	/// </summary>
	public void CalculatePerminantHappiness ()
	{
		float d = 1.0f - population / owner.MaxPopulation;
		
		perminantHappiness = HAPPINESS_LEVEL_HIGH * d + 50.0f;
		
		// Each finished building adds a fixed bonus.
		if ((buildFlags [RelativityGame.Build_ESC] & BuildFlags_Built) != 0) {
			perminantHappiness += 105.0f;
		}
		
		if ((buildFlags [RelativityGame.Build_Tavern] & BuildFlags_Built) != 0) {
			perminantHappiness += 200.0f;
		}
		
		if ((buildFlags [RelativityGame.Build_Dome] & BuildFlags_Built) != 0) {
			perminantHappiness += 120.0f;
		}
		
		if ((buildFlags [RelativityGame.Build_Amidium] & BuildFlags_Built) != 0) {
			perminantHappiness += 150.0f;
		}
	}
	
	public void UpdateHappiness (float gameTime )
	{
		float dtime = gameTime;
		
		CalculatePerminantHappiness ();

		// Moves temporary happiness toward zero by at most 1 per unit of time. At 120 with
		// gameTime 0.5 it becomes 119.5.
		float delta = -temporaryHappiness;
		
		float maxChange = HAPPINESS_CHANGE_PERTIME * dtime;
		
		if (delta > maxChange) {
			delta = maxChange;
		}
		if (delta < -maxChange) {
			delta = -maxChange;
		}
		
		temporaryHappiness += delta;
	}
	
	public void UpdateAutoDefences (float gameTime)
	{
		// Without a defence level or a target nothing happens, and the target fields are left as
		// they are.
		if(planetDefenceLevel == 0 || owner.NearestEnemyObject == null)
			return;
		
		Owner.CheckRadius = 160.0f;
			
		float dtime = gameTime;
		
		if (timeTillNextLazerShot > 0.0f) {
			timeTillNextLazerShot -= dtime;
		} else {
			
			Color c = new Color (1.0f, 0.0f, 0.0f);
			
			if (owner.OwnerGod == God.GOD_ALIEN)
				c = new Color (1.0f, 0.0f, 0.0f);
			else if (planetDefenceLevel == 1)
				c = new Color (0.1f, 0.1f, 1.0f);
			else if (planetDefenceLevel == 2)
				c = new Color (0.0f, 1.0f, 1.0f);
			else if (planetDefenceLevel == 3)
				c = new Color (0.0f, 1.0f, 0.0f);
			
			Projectile p = new Projectile (c);
			
			p.OwnerGod = owner.OwnerGod;
			
			Vector2 toTarg = owner.NearestEnemyObject.Position - Owner.Position;
			toTarg.Normalize ();
			
			// The shot spawns 5% beyond the planet's radius plus its extra projectile radius, so
			// it starts outside the planet.
			p.Position = Owner.Position + toTarg * (Owner.Radius + Owner.ExtraProjectileRadius) * 1.05f;

			// Levels 2 and 3 aim along the direction CalculateProjectileDirection returns for the
			// target and laser speed, instead of straight at the target.
			if(planetDefenceLevel > 1)
			{
				toTarg = HelperFunctions.CalculateProjectileDirection(owner.NearestEnemyObject, p.Position, RelativityGame.PlanetLaserSpeed );
			}
				
			p.Velocity = toTarg * RelativityGame.PlanetLaserSpeed * 1.01f;
			p.Length = 2.0f;
			
			game.MainScreen.CurrentGalaxy.AddProjectile (p);
			
			Vector2 pmin = game.MainScreen.DrawMin();
			Vector2 pmax = game.MainScreen.DrawMax();
			
			// The sound plays only when the shot spawns inside the draw area.
			if(p.Position.x > pmin.x && p.Position.x < pmax.x && p.Position.y > pmin.y && p.Position.y < pmax.y) // If it's on screen
				SoundManager.The().PlaySFX (SoundManager.SFX_DEFLASERSHOT, -1.0f);
			
			// Cooldown and damage depend on the level: level 1 gives 2.5 and 210, level 2 gives
			// 2.0 and 300, level 3 gives 1.4 and 310. Alien planets wait 1.4 times as long, and
			// the result is divided by the happiness multiplier. For example, level 2 with
			// happiness above 300 waits 2.0 / 1.2 ≈ 1.67.
			timeTillNextLazerShot = 1.0f;
			
			switch (planetDefenceLevel) {
			case 1:
				{
					timeTillNextLazerShot = 2.5f;
					p.Damage = 210.0f;
					break;
				}
			case 2:
				{
					timeTillNextLazerShot = 2.0f;
					p.Damage = 300.0f;
					break;
				}
			case 3:
				{
					timeTillNextLazerShot = 1.4f;
					p.Damage = 310.0f;
					break;
				}
			}
			
			if (owner.OwnerGod == God.GOD_ALIEN) {
				timeTillNextLazerShot *= 1.4f;
			}
			
			timeTillNextLazerShot /= GetHappinessAdjust();
		}
		
		// The target is cleared on every call past the early return, so the next shot uses only a
		// target set after this call.
		owner.DistToObject = 10000000.0f;
		owner.NearestEnemyObject = null;
	}
	
	/// <summary>
	/// Alien-owned planets keep their levels. Otherwise every level restarts at zero and is
	/// rebuilt. The defence building gives level 1, and the two planet-defence inventions raise it
	/// to 2 or 3 only when that building exists. For lasers, shields, engines and lifespan, the
	/// last invented entry in index order sets the level. Zen counts the invented zen entries, and
	/// terraforming only ever raises the god's level.
	/// </summary>
	public void RecalculateLevels ()
	{		
		int god = owner.OwnerGod;
		
		if (god == God.GOD_ALIEN)
			return;
		
		enginesLevel = 0;
		lasersLevel = 0;
		planetDefenceLevel = 0;
		shipShieldingLevel = 0;
		lifespanLevel = 0;
		zenLevel = 0;
		
		// Defences
		if ((buildFlags [RelativityGame.Build_Defence] & BuildFlags_Built) != 0) {
			planetDefenceLevel = 1;
			Owner.CheckRadius = 160.0f;
		}
		
		for (int i = 0; i < RelativityGame.NumInventions; i++) {
			if ((game.CurrentFlowController.InventionFlags [i] & FlowController.InventionFlags_Invented) != 0) {
				switch (i) {
				case RelativityGame.Invent_LasersV1:
					{
						lasersLevel = 1;
						break;
					}
				case RelativityGame.Invent_LasersV2:
					{
						lasersLevel = 2;
						break;
					}
				case RelativityGame.Invent_LasersV3:
					{
						lasersLevel = 3;
						break;
					}
				case RelativityGame.Invent_TerraformingV1:
					{
						if (game.Gods [god].TerraformLevel < 1) {
							game.Gods [god].TerraformLevel = 1;
						}
						
						break;
					}
				case RelativityGame.Invent_TerraformingV2:
					{
						if (game.Gods [god].TerraformLevel < 2) {
							game.Gods [god].TerraformLevel = 2;
						}
						
						break;
					}
				case RelativityGame.Invent_TerraformingV3:
					{
						if (game.Gods [god].TerraformLevel < 3) {
							game.Gods [god].TerraformLevel = 3;
						}
						
						break;
					}
				case RelativityGame.Invent_Shields:
					{
						shipShieldingLevel = 1;
						break;
					}
				case RelativityGame.Invent_ImprovedShields:
					{
						shipShieldingLevel = 2;
						break;
					}
				case RelativityGame.Invent_IndUShields:
					{
						shipShieldingLevel = 3;
						break;
					}
				case RelativityGame.Invent_SpaceZenV1:
					{
						zenLevel++;
						break;
					}
				case RelativityGame.Invent_SpaceZenV2:
					{
						zenLevel++;
						break;
					}
				case RelativityGame.Invent_SpaceZenV3:
					{
						zenLevel++;
						break;
					}
				case RelativityGame.Invent_EngineV1:
					{
						enginesLevel = 1;
						break;
					}
				case RelativityGame.Invent_EnginesV2:
					{
						enginesLevel = 2;
						break;
					}
				case RelativityGame.Invent_EnginesV3:
					{
						enginesLevel = 3;
						break;
					}
				case RelativityGame.Invent_LifespanV1:
					{
						lifespanLevel = 1;
						break;
					}
				case RelativityGame.Invent_LifespanV2:
					{
						lifespanLevel = 2;
						break;
					}
				case RelativityGame.Invent_LifespanV3:
					{
						lifespanLevel = 3;
						break;
					}
				case RelativityGame.Invent_PlanetDefence1:
					{
						if (planetDefenceLevel > 0) {
							planetDefenceLevel = 2;
						}
							
						break;
					}
				case RelativityGame.Invent_PlanetDefence2:
					{
						if (planetDefenceLevel > 0) {
							planetDefenceLevel = 3;
						}
						
						break;
					}
					
				default:
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Appends without checking for duplicates, and returns false when all eight slots are used.
	/// </summary>
	public bool AddToBuildQueue (int idx )
	{
		if (numBuildQueue >= MaxBuildQueueSize)
			return false;
		
		buildQueue [numBuildQueue] = idx;
		buildFlags [idx] |= BuildFlags_Queued;
		numBuildQueue++;
		
		SoundManager.The().PlaySFX( SoundManager.SFX_ADD_TO_QUEUE, -1.0f );
		
		return true;
	}
	
	/// <summary>
	/// buildIdx is taken as given and is not checked against the queue entry at listIdx. Later
	/// entries shift left by one, and the old last slot keeps its value.
	/// </summary>
	public bool RemoveFromBuildQueue (int listIdx, int buildIdx )
	{
		if (listIdx >= numBuildQueue)
			return false;
		
		buildFlags [buildIdx] &= ~BuildFlags_Queued;
		buildFlags [buildIdx] &= ~BuildFlags_Queued;
		
		for (int i = listIdx; i < numBuildQueue - 1; i++) {
			buildQueue [i] = buildQueue [i + 1];
		}
		
		numBuildQueue--;
		
		return true;
	}
	
	/// <summary>
	/// Like RemoveFromBuildQueue, but it marks the build as built, clears its progress and runs
	/// BuildFinished before the queue shifts.
	/// </summary>
	public bool FinishAndFromBuildQueue (int listIdx, int buildIdx )
	{
		if (listIdx >= numBuildQueue)
			return false;
		
		buildFlags [buildIdx] &= ~BuildFlags_Queued;
		buildFlags [buildIdx] |= BuildFlags_Built;
		buildWorkDone [buildIdx] = 0.0f;
		
		BuildFinished (buildIdx);
		
		for (int i = listIdx; i < numBuildQueue - 1; i++) {
			buildQueue [i] = buildQueue [i + 1];
		}
		
		numBuildQueue--;
		
		return true;
	}
	
	public void UpdateShipLevels (Ship ship )
	{
		// Only a difference from the planet's levels sets changed; the override below does not, so
		// CreateInfoString runs only in that case.
		bool changed = false;
		
		if (ship.EnginesLevel != enginesLevel) {
			changed = true;
			ship.EnginesLevel = enginesLevel;
		}
		
		if (ship.ShipShieldingLevel != shipShieldingLevel) {
			changed = true;
			ship.ShipShieldingLevel = shipShieldingLevel;
		}
		
		if (ship.LasersLevel != lasersLevel) {
			changed = true;
			ship.LasersLevel = lasersLevel;
		}
		
		if (ship.LifespanLevel != LifespanLevel) {
			changed = true;
			ship.LifespanLevel = LifespanLevel;
		}
		
		// Ships other than player ships are kept at engines and shields 1 and lasers of at most 1,
		// overriding the planet levels.
		if (ship.ShipType != Ship.ShipType_PlayerShip) {
			ship.EnginesLevel = 1;
			ship.ShipShieldingLevel = 1;
			
			if (ship.LasersLevel > 1) {
				ship.LasersLevel = 1;
			}
		}
		
		if (changed)
			ship.CreateInfoString ();
	}
	
	/// <summary>
	/// A new ship takes the planet's engine, shield and laser levels and a Toodian model name
	/// picked with GeneralRandom. It is then docked at the owner planet.
	/// </summary>
	public Ship AddNewShip ()
	{
		Ship ret = new Ship ();

		ret.EnginesLevel = enginesLevel;
		ret.ShipShieldingLevel = shipShieldingLevel;
		ret.LasersLevel = lasersLevel;
		
		ret.isModel = true;
		ret.TextureName = "Models/SquishianShips/Textures/alotech_elements_c";
		ret.modelName = "Models/ToodianShips/Toodian" + game.GeneralRandom.Next(0,5);
		ret.LoadRelativityContent ();
		ret.ObjectFlags |= RelativityObject.ObjFlag_Selectable;
		
		owner.AddDockedShip (ret);

		return ret;
	}
	
	public void AddNewWormhole ()
	{
		numWormholes++;
	}

	/// <summary>
	/// A ship build spawns a docked ship, and an item build adds to the wave, bomb or wormhole
	/// count. For every finished build the flow controller is told and the levels are rebuilt.
	/// </summary>
	public void BuildFinished (int idx )
	{
		if (game.Builds [idx].Type == RelativityGame.BuildType_Ship)
		{
			AddNewShip ();
		}
			
		if (game.Builds [idx].Type == RelativityGame.BuildType_Items) {
			if(idx == RelativityGame.Build_SpaceTimeWave1) // Wave
			{
				numSpaceTimeWaves++;	
			}else if(idx ==RelativityGame.Build_Superwormhole1)
			{
				numSpaceTimeBombs++;	
			} else if(idx == RelativityGame.Build_Wormhole)
			{
				numWormholes++;
			}
		}
		
		game.CurrentFlowController.BuildFinished(idx);
		
		RecalculateLevels ();
	}
	
	/// <summary>
	/// Below half the maximum (after adding a 100 offset), growth is proportional and capped at 1
	/// per step; above it, growth falls linearly to zero at the maximum. With a maximum of 4000,
	/// population 1000 grows by 1100 × 0.0005 = 0.55, and population 3000 grows by 1000 / 2000 =
	/// 0.5. Lifespan levels 2 and 3 multiply growth by 1.5 and 2, and happiness then scales it.
	/// </summary>
	public void UpdatePopulation ()
	{
		float maxPop = owner.MaxPopulation;
		float middlePop = owner.MaxPopulation * POP_GROWTH_DROPOFF_START;
		float delta = 0.0f;
		
		float t = population + POP_GROWTH_POPOFFSET;
		
		if (t > middlePop) {
			delta = POP_MAXGROWTH_PERTIME * (maxPop - population) / (maxPop - middlePop);
		} else {
			delta = t * POP_GROWTH_PERTIME;
			if (delta > POP_MAXGROWTH_PERTIME) {
				delta = POP_MAXGROWTH_PERTIME;
			}
		}
		
		if (lifespanLevel == 2) {
			delta *= 1.5f;
		} else if (lifespanLevel == 3) {
			delta *= 2.0f;
		}
		
		delta *= GetHappinessAdjust();
		
		population += delta;
		
		if (population > maxPop) {
			population = maxPop;
		}
	}
	
	/// <summary>
	/// Uses strict greater-than: above 400 gives 1.4, above 300 gives 1.2, above 200 gives 1.0,
	/// above 100 gives 0.85, and anything else gives 0.7.
	/// </summary>
	public float GetHappinessAdjust ()
	{
		float happ = 0.7f;
		
		if (Happiness > HAPPINESS_LEVEL_HIGH) {
			happ = 1.4f;
		} else if (Happiness > HAPPINESS_LEVEL_MEDHIGH) {
			happ = 1.2f;
		} else if (Happiness > HAPPINESS_LEVEL_MED) {
			happ = 1.0f;
		} else if (Happiness > HAPPINESS_LEVEL_MEDLOW) {
			happ = 0.85f;
		}
		
		return happ;
	}
	
	public void Update (float gameTime )
	{
		float dtime = gameTime;
		
		// Building and population use the clamped time, but UpdateHappiness below still gets the
		// unclamped gameTime.
		if (dtime > 0.1f) {
			dtime = 0.1f;
		}
		
		if (numBuildQueue > 0) {
			int buildIdx = buildQueue[0];
			
			// Population counts toward build speed only up to Build_BigPopLimit, and
			// Build_SmallPopOffset is added to that capped value in the work formula.
			float tpop = population;
			
			if (tpop > RelativityGame.Build_BigPopLimit) {
				tpop = RelativityGame.Build_BigPopLimit;
			}
			
			float BUILD_SPEED = RelativityGame.Build_PerMillisecond;
			
			if(!GameSettings.isFree)
				BUILD_SPEED =RelativityGame.Build_PerMillisecondPaid;
			
			// A built factory (build 1) adds a flat 0.4 to build speed.
			if ((buildFlags [1] & BuildFlags_Built) != 0) {
				BUILD_SPEED += 0.4f;
			}
			
			BUILD_SPEED *= GetHappinessAdjust();
				
			float amount = BUILD_SPEED * game.BuildModifier * dtime * (tpop + RelativityGame.Build_SmallPopOffset);
			
			buildWorkDone [buildIdx] += amount;
			
			// Any work past TimeToBuild is dropped, because progress resets to zero when the head
			// build finishes.
			if (buildWorkDone [buildIdx] > game.Builds [buildIdx].TimeToBuild) {
				
				for(int i=1; i<numBuildQueue; i++)
				{
					buildQueue[i-1] = buildQueue[i];
				}
				
				numBuildQueue--;
				
				buildFlags [buildIdx] &= ~BuildFlags_Queued;
				buildFlags [buildIdx] |= BuildFlags_Built;
				buildWorkDone [buildIdx] = 0.0f;

				BuildFinished (buildIdx);
			}
		}
		
		populationTimer -= dtime;
		
		// Since dtime is at most 0.1 and the timer is never negative before the subtraction, this
		// loop runs at most once per call. That gives one population step per 0.1 of game time.
		while (populationTimer < 0.0f) {
			UpdatePopulation ();
			populationTimer += 0.1f;
		}

		RecalculateLevels ();
		
		UpdateHappiness (gameTime);
	}
}
