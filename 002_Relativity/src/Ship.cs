using UnityEngine;
using System;
using System.Timers;
using System.IO;
using System.Globalization;

public class Ship : RelativityObject
{	
	//
	// Constants
	public const float BOOSTER_DESTROY_DELAY = 4.0f;
	/// <summary>
	/// The booster timers are set to BOOSTER_DESTROY_DELAY (4.0) and emit only while above this
	/// cutoff (3.996). For example, with a 0.016 s frame the first update emits at 4.0, the timer
	/// drops to 3.984 and emission stops. The slot then stays assigned for the rest of the 4
	/// seconds until the timer passes zero.
	/// </summary>
	public const float BOOSTER_CUTOFF = BOOSTER_DESTROY_DELAY - 0.004f;
	public const int ShipType_PlayerShip = 0, ShipType_Wave = 1, ShipType_Bomb = 2, ShipType_Wormhole = 3;				// Types of ship eligible for calculation
	public const float AUTOPILOT_FRAMETIME_CAP = 0.02f;


	//
	// Constructors
	public Ship ()
	{
		speedModifier = 1.0f;						// speed modifier is very important for the ship, because thats the 
													// main thing that the player feels when you give him more speed
		gravityModifier = 8f;
													// The gravity modifier determines how much impact each object will
		mass = 0.2f;								// have on this object, a Ship gives out very little gravity, so its
		radius = 3.0f;								// relatively high, that means that gravitational pull from the ship
													// itself is minimal
		Type = ObjectType_Ship;									
		dockedWith = null;							// What planet is the ship currently docked with

		// Some per ship settings

		enginePower = 30.0f;						// determines how much engine power we have 
		
		// One fifth of 0.075, which is 0.015 s between main booster particles.
		mainBoostParticleRate = 0.075f / 5.0f;

		otherBoostParticleRate = 0.03f;

		mainBoostParticleTimer = 0f;				// counts time since last needed to produce booster particle
		reverseBoostParticleTimer = 0f;
		sideBoostParticleTimer = 0f;

		// Combined with enginePower, this sets the landing speed limit in PlanetCollision.
		maxEntryVelocityPerPower = 0.4f;				// Base maximum entry velocity to another planet


		strictTimer = 0f;

		fuelCapacity = 80.0f;							// Fuel capacity also used for max
		fuel = 80.0f;									// amount of fuel we start with, and what is left after stops
		fuelConsumptionPerSec = 5f;						// Sets the rate that fuel is consumed per second from thrust (ie acceleration)

		timeRemaining = 35f;					// how much time in seconds you have left before it splits into a wormhole
		timeSpan = 35.0f;						// used for max and how long it starts of with (doesn't change)

		shootTimer = 0.0f;
		timeBetweenShots = 0.8f;

		// Uses the shared game random generator, so ship names follow the game's random sequence.
		name = game.The.NameGenerator.CreateShipName( game.GeneralRandom );
		enginesLevel = 0;
		lasersLevel = 0;
		shipShieldingLevel = 0;
		lifespanLevel = 0;

		laserPower = 0.0f;
		fullShield = 500.0f;
		currentShield = 500.0f;

		autoPilotAccelDist = 0.0f;
		
		voyages = 0;

		onAutoPilot = false;			// Not on autopilot to begin with

		autoPilotMenuOpen = false;

		targetPlanet = new ObjectLink();

		CreateInfoString();

		shipType = ShipType_PlayerShip;

		autoPlanetDir = new Vector2( 0f, 0f );

		updateAutoDirectionEvery = 0.1f;

		// Negative, so the autopilot works out a heading on its first update.
		updateAutoTimer = -1f;

		// A non-zero default, so the first direction to it is not a zero vector.
		targetPos = new Vector2( 0.1f, 0.1f );

		autoPilotAvoidingPlanet = false;

		wormholeStart = new ObjectLink();

		shipBoostTimer = -1f;

		bShipDestroyed = false;

	}

	//
	// Data
	private string name;												// Ships name
	private string info;												// Info string to display to the player

	// Navigation / docking
	private ObjectLink targetPlanet;									// The planet we're flying to on autopilot
	protected Vector2 targetPos;										// The position we're flying to on autopilot
	protected float targetSpeed;
	protected float strictTimer;
	protected Planet dockedWith;										// The planet we're docked with
	protected Ship nextDocked;
	protected Ship previousDocked;

	// Engines
	protected float enginePower;								// abstract Engine power level used for rate of acceleration

	// Render Data
	public bool isModel;
	public string modelName;

	// Boosters Data
	protected float mainBoostParticleRate;						// Number of seconds between boost particles
	protected float otherBoostParticleRate;
	protected float mainBoostParticleTimer;						// counts time since lastr needed to produce booster particle
	protected float reverseBoostParticleTimer;
	protected float sideBoostParticleTimer;
	protected float slowDownEffectRepeatTimer;

	// Fuel Data
	protected float fuelCapacity;								// How much fuel can be held at once
	protected float fuel;										// Current amount of fuel aboard
	protected float fuelConsumptionPerSec;						// Fuel consumption per second of full thrust

	// Universe proper time capsule data
	protected float timeSpan;									// How much 'universe time' this ship can take
	protected float timeRemaining;								// How much longer we have untill timeout

	// Solar system entry data
	protected float maxEntryVelocityPerPower;					// The maximum entry velocity per unit of engine power we have (see enginePower variable)

	// Weapons system data
	protected float shootTimer;
	protected float timeBetweenShots;
	protected float laserPower;									// Damage of our lasers
	public float fullShield;									// Total shield level - lose when ships being attacked
	protected float currentShield;								// Current shield level - a shield is gained if a ship is defended - and you win
	
	// Upgrade levels
	protected int enginesLevel, lasersLevel, shipShieldingLevel, lifespanLevel, voyages;

	// Autopilot data
	protected bool onAutoPilot;
	protected bool onPatrol;				// if we reach the planet go back out
	protected bool autoPilotMenuOpen;
	protected float autoPilotAccelDist;							// The distance that this planet should accelerate untill
	protected Vector2 launchedPos;								// The position the ship was launched at
	protected Vector2 autoPlanetDir;							// The direction it is trying to fly for the planet at the moment, we keep track so its smoothish
	protected float updateAutoDirectionEvery;					// Number of seconds untill we update automatic direction
	protected float updateAutoTimer;

	public bool isUsingBooster;									// True in any given frame if the ship is currently using a booster

	// Type
	protected int shipType;										// The ships type - 0 being the default player ship, see class constants for more info

	protected float shipBoostTimer;								// The time to check if a ship boost has been performed
	protected bool autoPilotAvoidingPlanet;						// True if steering around a nearby object on the way to a target
	protected ObjectLink wormholeStart;							// the wormhole we started laying

	// Timers for boosters to make them appear for 4 seconds
	public float frontBoosterTimer = -1f;
	public float backBoosterTimer = -1f;
	public float leftBoosterTimer = -1f;
	public float rightBoosterTimer = -1f;
	
	public float extraPowerMult = 1.0f;
	public bool bShipDestroyed;

	//
	// Interface
	public ObjectLink TargetPlanet
	{
		get
		{
			return targetPlanet;
		}
		set
		{
			targetPlanet = value;
		}
	}

	public Vector2 TargetPos
	{
		get
		{
			return targetPos;
		}
		set
		{
			targetPos = value;
		}
	}

	public Vector2 LaunchedPos
	{
		get
		{
			return launchedPos;
		}
		set
		{
			launchedPos = value;
		}
	}

	public int ShipType
	{
		get
		{
			return shipType;
		}
		set
		{
			shipType = value;
		}
	}

	public float TargetSpeed
	{
		get
		{
			return targetSpeed;
		}
		set
		{
			targetSpeed = value;
		}
	}

	public float LaserPower
	{
		get
		{
			return laserPower;
		}
		set
		{
			laserPower = value;
		}
	}

	public float TimeBetweenShots
	{
		get
		{
			return timeBetweenShots;
		}
		set
		{
			timeBetweenShots = value;
		}
	}

	public float MaxEntryVelocityPerPower
	{
		get
		{
			return maxEntryVelocityPerPower;
		}
		set
		{
			maxEntryVelocityPerPower = value;
		}
	}

	public bool OnAutoPilot
	{
		get
		{
			return onAutoPilot;
		}
		set
		{
			onAutoPilot = value;
		}
	}

	public bool AutoPilotMenuOpen
	{
		get
		{
			return autoPilotMenuOpen;
		}
		set
		{
			autoPilotMenuOpen = value;
		}
	}

	public float FuelCapacity
	{
		get
		{
			return fuelCapacity;
		}
		set
		{
			fuelCapacity = value;
		}
	}

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	public string Info
	{
		get
		{
			return info;
		}
		set
		{
			info = value;
		}
	}

	public float TimeSpan
	{
		get
		{
			return timeSpan;
		}
		set
		{
			timeSpan = value;
		}
	}
	public float TimeRemaining
	{
		get
		{
			return timeRemaining;
		}
		set
		{
			timeRemaining = value;
		}
	}

	public float Fuel
	{
		get
		{
			return fuel;
		}
		set
		{
			fuel = value;
		}
	}

	public float EnginePower
	{
		get
		{
			return enginePower;
		}
		set
		{
			enginePower = value;
		}
	}

	public float FuelConsumptionPerSec
	{
		get
		{
			return fuelConsumptionPerSec;
		}
		set
		{
			fuelConsumptionPerSec = value;
		}
	}

	public Planet DockedWith
	{
		get
		{
			return dockedWith;
		}
		set
		{
			dockedWith = value;
		}
	}

	public Ship NextDocked
	{
		get
		{
			return nextDocked;
		}
		set
		{
			nextDocked = value;
		}
	}

	public Ship PreviousDocked
	{
		get
		{
			return previousDocked;
		}
		set
		{
			previousDocked = value;
		}
	}

	public int EnginesLevel
	{
		get
		{
			return enginesLevel;
		}
		set
		{
			enginesLevel = value;
		}
	}
	public int LasersLevel
	{
		get
		{
			return lasersLevel;
		}
		set
		{
			lasersLevel = value;
		}
	}

	public int Voyages
	{
		get
		{
			return voyages;
		}
		set
		{
			voyages = value;
		}
	}

	public int ShipShieldingLevel
	{
		get
		{
			return shipShieldingLevel;
		}
		set
		{
			shipShieldingLevel = value;
		}
	}
	public int LifespanLevel
	{
		get
		{
			return lifespanLevel;
		}
		set
		{
			lifespanLevel = value;
		}
	}

	public float CurrentShield
	{
		get
		{
			return currentShield;
		}
		set
		{
			currentShield = value;
		}
	}

	//
	// Load / Save
	public override void SaveObjectData(StringWriter sw)
	{
		// The base object's data comes first. Every field after it must keep the order that
		// LoadObjectData reads.
		base.SaveObjectData(sw);
		HelperFunctions.Write( sw, name );
		HelperFunctions.Write( sw, launchedPos );
		HelperFunctions.Write( sw, enginePower );
		HelperFunctions.Write( sw, mainBoostParticleRate );
		HelperFunctions.Write( sw, otherBoostParticleRate );
		HelperFunctions.Write( sw, mainBoostParticleTimer );
		HelperFunctions.Write( sw, reverseBoostParticleTimer );
		HelperFunctions.Write( sw, sideBoostParticleTimer );

		HelperFunctions.Write( sw, fuelCapacity );
		HelperFunctions.Write( sw, fuel );
		HelperFunctions.Write( sw, fuelConsumptionPerSec );
		HelperFunctions.Write( sw, timeSpan );
		HelperFunctions.Write( sw, timeRemaining );

		HelperFunctions.Write( sw, maxEntryVelocityPerPower );

		HelperFunctions.Write( sw, enginesLevel );
		HelperFunctions.Write( sw, lasersLevel );
		HelperFunctions.Write( sw, shipShieldingLevel );
		HelperFunctions.Write( sw, lifespanLevel );
		HelperFunctions.Write( sw, laserPower );
		HelperFunctions.Write( sw, fullShield );
		HelperFunctions.Write( sw, currentShield );

		HelperFunctions.Write( sw, shipType );
		HelperFunctions.Write( sw, targetSpeed );

		HelperFunctions.Write( sw, targetPlanet.Index );
		
		HelperFunctions.Write( sw, onAutoPilot );
		HelperFunctions.Write( sw, onPatrol );

		HelperFunctions.Write( sw, autoPilotAccelDist );

		HelperFunctions.Write( sw, wormholeStart.Index );
		HelperFunctions.Write( sw, targetPos );

		HelperFunctions.Write( sw, isModel );
		HelperFunctions.Write( sw, modelName );
	}


	public override void LoadObjectData(TextReader sr)
	{
		// Fields are read line by line in exactly the order SaveObjectData writes them. Any added
		// or reordered field must change both methods together.
		base.LoadObjectData(sr);
		
		name = sr.ReadLine();
		launchedPos = HelperFunctions.ReadVector2(sr);

		string str = sr.ReadLine();
		// Floats are parsed with the invariant culture, so saves read the same on every locale.
		// Integers and booleans use the default conversion.
		enginePower = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		str = sr.ReadLine();
		mainBoostParticleRate = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		str = sr.ReadLine();
		otherBoostParticleRate = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		str = sr.ReadLine();
		mainBoostParticleTimer = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		str = sr.ReadLine();
		reverseBoostParticleTimer = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		str = sr.ReadLine();
		sideBoostParticleTimer = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );
		
		// 3 Fuel Data
		str = sr.ReadLine();
		fuelCapacity = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		str = sr.ReadLine();
		fuel = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		str = sr.ReadLine();
		fuelConsumptionPerSec = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );
		
		str = sr.ReadLine();
		timeSpan = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		str = sr.ReadLine();
		timeRemaining = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		// 4 Entry Data
		str = sr.ReadLine();
		maxEntryVelocityPerPower = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		// 5 Levels Data
		str = sr.ReadLine();
		enginesLevel = Convert.ToInt32(str);
		
		str = sr.ReadLine();
		lasersLevel = Convert.ToInt32(str);
		
		str = sr.ReadLine();
		shipShieldingLevel = Convert.ToInt32(str);
		
		str = sr.ReadLine();
		lifespanLevel = Convert.ToInt32(str);

		str = sr.ReadLine();
		laserPower = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		str = sr.ReadLine();
		fullShield = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		str = sr.ReadLine();
		currentShield = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		str = sr.ReadLine();
		shipType = Convert.ToInt32(str);

		str = sr.ReadLine();
		targetSpeed = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		str = sr.ReadLine();
		// Only the index is restored here. The object is resolved in FixLinks, after every object
		// has loaded.
		targetPlanet.Index = Convert.ToInt32(str);

		str = sr.ReadLine();
		onAutoPilot = Convert.ToBoolean(str);

		str = sr.ReadLine();
		onPatrol = Convert.ToBoolean(str);

		str = sr.ReadLine();
		autoPilotAccelDist = (float) Convert.ToDouble( str, CultureInfo.InvariantCulture.NumberFormat );

		// 7 WormHole Start And Target Pos Data
		str = sr.ReadLine();
		wormholeStart.Index = Convert.ToInt32(str);

		targetPos = HelperFunctions.ReadVector2(sr);

		// Restores the defence drone count. Counts are not saved, so a ship loaded on autopilot
		// with target index 0 re-registers itself, matching the decrement in
		// CheckRemovedDefenceDrone.
		if ( onAutoPilot && targetPlanet.Index == 0 )
		{
			game.Gods[ownerGod].NumDefenceDrones++;
		}

		// 8 Model Data
		str = sr.ReadLine();
		isModel = Convert.ToBoolean(str);
		modelName = sr.ReadLine();

		// Create our info string which is used to tell the player information about the ships capabilities
		CreateInfoString();
	}

	//
	// FixLinks
	//
	// Runs after each object has loaded all its own information, this fixes up any links the object has to
	// it doesn't know about like docked lists, you must get the object associated with the index and return it (to store)
	// index is used in load to get the object to store.
	public override void FixLinks()
	{
		// These resolve saved indices to objects, so this must run after all objects have loaded.
		targetPlanet.FixLink();
		wormholeStart.FixLink();

		base.FixLinks();
	}

	public void Launched()
	{
		if (IsVisible())
			SoundManager.The().PlaySFX(SoundManager.SFX_SHIP_DEPLOYED, -1);

		voyages++;
		int numSpeedsters = game.Gods[ownerGod].CountSpeedster();					// We're getting a speedster base power multiplier

		if ( numSpeedsters > 3 )										// Cap on speedster bonus
			numSpeedsters = 3;

		// Each speedster adds 20% engine power, capped at three, and extraPowerMult multiplies on
		// top. For example, two speedsters give 1.4, so level 0 manual flight gets 150 × 1.4 =
		// 210.
		float speedMult = 1f + 0.2f * numSpeedsters;					// New speedMult after speedsters bonus.
		speedMult *= extraPowerMult;
		switch(enginesLevel)											// The ships level in fuel capacity and engine power
		{
		case 0:															// upgrades
			fuelCapacity = 120.0f; 
			// At levels 0 and 1, autopilot gets less power than manual control. From level 2 both
			// get the same.
			if ( onAutoPilot == true )									// On autopilot we don't need as much power capability
				enginePower = 60f * speedMult;
			else														// But when flying manually we need more to accelerate quickly
				enginePower = 150f * speedMult;
			break;
		case 1:
			fuelCapacity = 180.0f;
			if ( onAutoPilot == true )
				enginePower = 120f * speedMult;
			else
				enginePower = 250.0f * speedMult;
			break;
		case 2:
			fuelCapacity = 250.0f;
			enginePower = 300.0f * speedMult;
			break;
		case 3:
			fuelCapacity = 100000f;
			enginePower = 300.0f * speedMult;
			break;
		// Level values outside 0 to 3 keep whatever stats the ship already has.
		default:
			break;
		}

		// An extra power multiplier above 2 gives a practically unlimited tank at any engine
		// level.
		if ( extraPowerMult > 2.0f )
			fuelCapacity = 100000f;

		switch(lifespanLevel)											// The ships level standard life
		{
		case 0: 
		case 1: 
			timeSpan = 55f;
			break;
		case 2:
			timeSpan = 100f;
			break;
		case 3:
			timeSpan = 10000.0f;
			break;
		default:
			break;
		}	

		switch(lasersLevel)												
		{
		case 0:
			laserPower = 0.0f;
			timeBetweenShots = 15f;
			break;
		case 1:
			laserPower = 300f;
			timeBetweenShots = 2.5f;
			break;
		case 2:
			laserPower = 400f;
			timeBetweenShots = 1.5f;
			break;
		case 3:
			laserPower = 500f;
			timeBetweenShots = 1f;
			break;
		default:
			break;
		}
		
		switch(shipShieldingLevel)												
		{
		case 0:
			fullShield = 500.0f;
			currentShield = 500.0f;
			break;
		case 1:
			fullShield = 700f;
			currentShield = 700f;
			break;
		case 2:
			fullShield = 1000f;
			currentShield = 1000f;
			break;
		case 3:
			fullShield = 1500f;
			currentShield = 1500f;
			break;
		default:
			break;
		}	
		
		// Runs after the capacity and lifespan have been set, so each launch starts with the
		// upgraded maximums full.
		fuel = fuelCapacity;							// Max Our fuel and time
		timeRemaining = timeSpan;
	}

	public override Color GetMapColor()
	{
		if ( ownerGod >= 0 )
			return game.Gods[ownerGod].MapColour;
		else
			return base.GetMapColor ();
	}

	public bool CheckForAutoPilotLaunch()
	{
		// If we haven't been invalidated destroyed or whatever check if we're actually docked with a planet, and on autopilot.
		// if this is the case we should launch, or there's something wrong with the false return.
		if ( dockedWith == null || dockedWith.PlayerPlanet == null || !onAutoPilot || fadeOutTime > 0f )
			return false;

		PlayerPlanet plrPlan = dockedWith.PlayerPlanet;		// plrPlan = planet we're docked with


		if ( plrPlan != null )
		{
			// Applies the planet's upgrades before Launched sets the stats from the levels.
			plrPlan.UpdateShipLevels(this);
			if ( ShipType == ShipType_PlayerShip )
			{
				Launched();
				if ( ownerGod == God.GOD_HUMAN )
					SoundManager.The().RequestVoice( SoundManager.VOICE_SHIPLAUNCHED );
			}
		}

		Vector2 dir = new Vector2(0f,0f);
		// A non-patrol target launches toward the target. A patrol launches opposite the target's
		// velocity. With no target the ship takes a random direction in the plane.
		if ( targetPlanet.Object != null && !this.onPatrol )
			dir = targetPlanet.Object.Position - dockedWith.Position;			// Get the direction from docked planet to target
		else if ( targetPlanet.Object != null )
			dir = -targetPlanet.Object.Velocity;
		else
		{
			Vector3 tmpDir = (Vector3) game.RandomDir();
			dir.x = tmpDir.x;
			dir.y = tmpDir.y;
		}

		// If the target shares the dock's position, the direction is zero and the ship launches
		// without an outward push.
		dir.Normalize();														// normalize it to create a directional vector

		Launch( dir, 1.0f );													// And launch in that general direction

		return true;															// Everything Went OK
	}

	public void Launch(Vector2 dir, float speed)											// Launch the ship from a planet in the direction given
	{
		if ( !onAutoPilot )
			onPatrol = false;

		velocity = dir * speed;												// set our starting velocity
																			// moves us away from the planet we're docked with
		position = dockedWith.Position + dir * 1.2f * (dockedWith.Radius + radius);		

		velocity += dockedWith.Velocity;									// add the planets velocity logic - move with the planet
		launchedPos = position;												// Reset our launch position

		game.TheGalaxy.AddHeavyObject( this );								// Add ourselves to the heavy objects list

		// Keeps the planet reference, since the checks below still need it after the ship leaves
		// the dock list.
		Planet planet = dockedWith;											// Get our dock
		dockedWith.RemoveDockedShip( this );								// Remove ourselves from the docked list
		// If leaving empties the defenders while attackers remain, the planet is told it lost its
		// last defender.
		if ( planet.DockedListHead == null && planet.AttackListHead != null )
			planet.RemovedLastDefender();

		// Runs after the ship joins the heavy object list, so its first acceleration uses the
		// current list.
		CalculateHeightAndAccel( game.TheGalaxy.HeavyObjectListHead );		// Calculate our accel untill the next tick
		game.CurrentFlowController.ShipLaunched( this );					// Tell everyone what happened
		slowDownEffectRepeatTimer = 1.5f;

	}

	public void UpdateAutoShoot( float gameTime )
	{
		if ( laserPower > 0f )
		{
			// The search radius is reset to 160 on every call. Squishian ships widen it to 240
			// above speed 16 and to 170 otherwise.
			checkRadius = 160f;

			float vel = Velocity.magnitude;

			if ( ownerGod == God.GOD_ALIEN )			// You'll be in big trouble if you fly too fast past a squishian ship
				if ( vel > 16f )
					checkRadius = 240f;
				else
					checkRadius = 170f;

			if (nearestEnemyObject == null)
			{
				return;
			}

			Vector2 dir = nearestEnemyObject.Position - this.position;
			dir.Normalize();

			// Above laser level 1 the shot leads the target, for a projectile speed of 40. Lower
			// levels fire at its current position.
			if ( lasersLevel > 1 )
				dir = HelperFunctions.CalculateProjectileDirection( nearestEnemyObject, position, 40f );

			ShootInDirection( dir );

			// Clears the stored enemy after firing, so the next scan starts fresh from a very
			// large distance.
			distToObject = 10000000f;
			nearestEnemyObject = null;
		}
	}

	public override bool ShouldUserFire()
	{
		if ( ownerGod == God.GOD_ALIEN )
			return true;

		return false;
	}

	public void UpdateAutoPilot( RelativityObject objectListHead, float gameTime )
	{
		float elapsed = gameTime;

		if ( fadeOutTime <= 0f )
		{
			float neededDist = 15.0f;		// Forwards velocity above which we brake
			float skidDist = 10.0f;			// Maximum velocity to allow for the intersection

			Vector2 directionToTarget = targetPos;
			bool stopBeingAnnoying = false;

			if ( targetPlanet.AsPlanet() != null )
			{
				// Increment/reset the timers on mission in the system
				if ( onPatrol )
				{
					float missionTimeEllapsed = this.timeSpan - this.timeRemaining;

					// The patrol ends when fuel or time falls under 10%, or after 60 s of mission
					// time. Fuel and time are then refilled in full, so the ship can make it home.
					if ( fuel < fuelCapacity * 0.1f || timeRemaining < timeSpan * 0.1f || missionTimeEllapsed > 60f )	// If either timers are low or mission time is up then come home, cancel mission timer
					{
						onPatrol = false;
						this.timeRemaining = timeSpan;
						this.fuel = fuelCapacity;
					}

					Vector2 distanceHome = this.Position - targetPos;
					if ( distanceHome.magnitude < 20f )							// If we're patrolling and we're near home, then find a point around home
					{
						Vector2 starPos = targetPlanet.AsPlanet().PlanetStar.AsStar().Position;
						Vector2 dir = game.RandomDir();

						// Picks a wander point 50 to 200 units from the target planet's star, in a
						// random direction.
						float distFromStar = 50f + 150f * (float) game.GeneralRandom.NextDouble();
						directionToTarget = starPos + dir * distFromStar;
						targetPos = directionToTarget;
					}

					if ( targetPlanet.AsPlanet().FadeOutTime > 0f )								// I Have no planet to return home to, so do the same thing above
						stopBeingAnnoying = true;


				}
				else
				{
					directionToTarget = targetPlanet.AsPlanet().Position;				// Get direction to target
					targetPos = directionToTarget;
				
					if ( targetPlanet.AsPlanet().FadeOutTime > 0f )
						stopBeingAnnoying = true;
				}
			}
			else if ( targetPlanet.Index > 0 )	// The target planet no longer exists
				stopBeingAnnoying = true;

			// Chooses a random planet owned by the same god as the new target. If that god owns no
			// planets, the old target and position stay as they are.
			if ( stopBeingAnnoying )			// get a random friendly planet
			{
				int godIndex = ownerGod;
				if ( game.Gods[ godIndex ].NumPlanets > 0 )
				{
					int newIndex = game.GeneralRandom.Next( 0, game.Gods[godIndex].NumPlanets );
					targetPlanet = new ObjectLink( game.Gods[ godIndex ].Planets[ newIndex ] );
					directionToTarget = targetPlanet.AsPlanet().Position;
					targetPos = directionToTarget;
				}
			}
			

			Vector2 direction = directionToTarget - position;				// Direction to target
			float distToTargetPlanet = direction.magnitude;					// Distance to target

			

			updateAutoTimer -= elapsed;

			// The heading and avoidance are recomputed only every updateAutoDirectionEvery
			// seconds, so the steering does not jitter every frame. updateAutoTimer starts at -1,
			// which forces a recompute on the first update.
			if ( updateAutoTimer < 0 )
			{
				autoPilotAvoidingPlanet = false;

				updateAutoTimer = updateAutoDirectionEvery;

				// Avoids normalizing a zero vector when the ship sits on the target. The fixed
				// fallback keeps autoPlanetDir non-zero.
				if ( distToTargetPlanet < 0.000001f )
					autoPlanetDir = new Vector2(0.1f, 0.1f);
				else
				{
					autoPlanetDir = direction;
					autoPlanetDir.Normalize();
				}

				// avoiding ghosts
				for ( RelativityObject obj = objectListHead; obj != null; obj = obj.Next )
				{
					bool bAvoid = false;
					float AVOID_DIST = 120f;		// distance at which we should start avoiding it
					float NEEDED_DIST = 50f;
						if ( obj.Type == OBJECT_TYPE.PATH_GHOST )
						{
							bAvoid = true;
						}
						if ( obj.Type == ObjectType_Wave )
						{
							bAvoid = true;
							AVOID_DIST = 1000f;
							NEEDED_DIST = 100f;
						}
						if ( obj.Type == ObjectType_Wormhole )
						{
							bAvoid = true;
							AVOID_DIST = 70f;
							NEEDED_DIST = 20f;
						}
						
						// With engines above level 1 the avoidance starts at twice the distance,
						// because those ships move faster. For example, 240 for ghosts and 2000
						// for waves.
						if ( enginesLevel > 1 )
							AVOID_DIST *= 2;


					if ( bAvoid )
					{		
						Vector2 dist2Obj = obj.Position - position;
						float mag = dist2Obj.magnitude;

						if ( mag < AVOID_DIST )
						{
							// Only obstacles nearer than the target are considered, or every
							// obstacle when flying to a bare position. One behind the target
							// cannot block the route.
							if ( mag < distToTargetPlanet || targetPlanet.Object == null )
							{
								// Close to a position target (under 30 units), the ship flees
								// straight away from the obstacle instead of skirting it. Only the
								// first obstacle in range sets this in each update.
								if ( targetPlanet.Object == null && distToTargetPlanet < 30.0f && !autoPilotAvoidingPlanet )
								{
									if ( mag < NEEDED_DIST )
									{
										autoPilotAvoidingPlanet = true;
										autoPlanetDir = -dist2Obj;
										autoPlanetDir.Normalize();

									}
								}
								else
								{
									float currentDot = Vector2.Dot( dist2Obj, autoPlanetDir );
									if ( currentDot > 0f )
									{
										// The obstacle's offset is split into a part along the
										// intended heading (currentDot) and a perpendicular
										// remainder. A positive currentDot means the obstacle is
										// ahead. The length of the remainder is how close the
										// straight course would pass it.
										Vector2 targetDistToPlanetVector = dist2Obj - autoPlanetDir * currentDot;
										float newDist = targetDistToPlanetVector.magnitude;
									

										if ( newDist < NEEDED_DIST )
										{
											autoPilotAvoidingPlanet = true;

											targetDistToPlanetVector.Normalize();
											// Aims at a point NEEDED_DIST from the obstacle on the
											// side the ship is already passing. For example, an
											// obstacle 80 ahead and 10 to the left, with
											// NEEDED_DIST 50, gives a heading toward the point 50
											// to the right of the obstacle.
											autoPlanetDir = obj.Position - targetDistToPlanetVector * NEEDED_DIST;
											autoPlanetDir -= position;
											autoPlanetDir.Normalize();
										}
									}
								}
							}
						}
					}
				}
			}

			Vector2 posToLaunchedPos = launchedPos - position;				// The direction backto the planet we left
			float distToLaunchedPos = posToLaunchedPos.magnitude;			// Distance from there

			float fuelRemaining = fuel / fuelCapacity;						// Full fuel percent

			bool fuelEfficient = false;										// Fuel efficient
			if ( fuelRemaining < 0.55f )									// If fuel is below reserve levels then coast the last little bit
				fuelEfficient = true;												// Takes us to the edge of the planet before we brake

			float warpDist = 20f;
			if ( enginesLevel > 0 )
				warpDist = 70f;

			// While the ship is still nearer to where it launched than to the target, allowing a
			// warpDist margin, the point at which braking starts keeps moving outward. This stops
			// happening once fuel drops below 55%, so a low-fuel ship starts coasting sooner.
			if ( distToLaunchedPos + warpDist < distToTargetPlanet && !fuelEfficient )
				autoPilotAccelDist = distToTargetPlanet;

			bool speedWorks = false;											// True if we're going too fast and must brake
			bool dirWorks = true;											// True if we may keep accelerating in our direction
			Vector2 rotateTowardsDir = autoPlanetDir;							// The dir we were told actualy wants to be travelling in
			Vector2 sidewaysVelocityVector = Velocity - autoPlanetDir * Vector2.Dot( autoPlanetDir, Velocity );	// Our current moving direction
			float ourForwardsVelocity = Vector2.Dot( Velocity, autoPlanetDir );				// Forwards velocity, compleing the direction (used for stopping dist analysis)

			// Distance decided stopping policies
			bool distMakesUsHurry = false;
			// Player ships with upgraded engines brake only within 120 units of the target. The
			// others brake once they have flown past autoPilotAccelDist.
			if ( (enginesLevel > 0) && ownerGod == God.GOD_HUMAN )						// leaving the last bit to the depatures class
			{
				if ( distToTargetPlanet < 120f )
					distMakesUsHurry = true;
			}
			else if ( distToLaunchedPos + warpDist > autoPilotAccelDist )		// if time to break, then break
				distMakesUsHurry = true;

			if ( this.onPatrol )
				distMakesUsHurry = true;

			if ( this.maxEntryVelocityPerPower < 0.01f )							// if we went to the tuotrial planet, and must leave it
				distMakesUsHurry = true;

			// Braking has two thresholds. Above skidDist (10) the ship stops accelerating forward.
			// Above neededDist (15) it actively brakes. Between 10 and 15 it only coasts.
			if ( distMakesUsHurry )											// time to stop accelerating
				if ( ourForwardsVelocity > skidDist )							// as long as we aren't already moving too fast!
				{
					dirWorks = false;											// no more accelerating forwards
					if ( ourForwardsVelocity > neededDist )						// too fast, so brake
						speedWorks = true;
				}

			float tooCloseToPlanet = 30f;		// This is how close we will let 'no planet ships' start circling a planets gravity
			bool tooClose = false;
			// strictTimer set means the ship recently held a heading near a position target. While
			// it runs, the "too close" radius shrinks from 30 to 6, so the ship does not
			// immediately flip back into stopping mode.
			if ( strictTimer > 0f )
			{
				tooCloseToPlanet *= 0.2f;
				strictTimer -= elapsed;
				tooClose = true;
			}

			// For a position target with no planet, the ship inside the radius either follows the
			// avoidance heading or thrusts against its velocity to halt. The halt stops once speed
			// drops below 0.5% of enginePower.
			if ( targetPlanet.Object == null && distToTargetPlanet < tooCloseToPlanet )
			{
				if ( autoPilotAvoidingPlanet )
				{
					strictTimer = 3f;
					Vector3 avoidDirection = new Vector3( autoPlanetDir.x, 0f, autoPlanetDir.y );
					avoidDirection.Normalize();
					AccelInDirection( avoidDirection, gameTime );
				}
				else if ( velocity.magnitude > enginePower * 0.005f )
				{
					Vector3 stopVelocityDirection = new Vector3( -velocity.x, 0f, -velocity.y );
					stopVelocityDirection.Normalize();
					AccelInDirection( stopVelocityDirection, gameTime );
				}
			
			}
			else
			{
				if ( !tooClose )
					strictTimer = 3f;

				// The order of this chain sets the priority for each frame. First it removes large
				// sideways drift (over 7). Then it brakes. Then it trims small drift (over 1,
				// engines below level 2 only). Then it accelerates. Otherwise it coasts. Only one
				// thrust is applied per update.
				if ( sidewaysVelocityVector.magnitude > 7f )								// Kill sideways velocity - everwhere but the immediate area around the planet
				{
					sidewaysVelocityVector.Normalize();
					Vector3 stopVelocityDirection = new Vector3( -sidewaysVelocityVector.x, 0f, -sidewaysVelocityVector.y );
					stopVelocityDirection.Normalize();
					AccelInDirection( stopVelocityDirection, gameTime );
				}
				else if ( speedWorks )														// If we're going too fast then brake
				{
					Vector3 brakeDirection = new Vector3( rotateTowardsDir.x, 0f, rotateTowardsDir.y );
					brakeDirection.Normalize();
					AccelInDirection( -brakeDirection, gameTime );
				}
				else if ( sidewaysVelocityVector.magnitude > 1.0f && enginesLevel < 2 )	// just want the velocity vector in direction without sideways crap then
				{
					sidewaysVelocityVector.Normalize();
					Vector3 stopVelocityDirection = new Vector3( -sidewaysVelocityVector.x, 0f, -sidewaysVelocityVector.y );
					stopVelocityDirection.Normalize();
					AccelInDirection( stopVelocityDirection, gameTime );
				}
				else if ( dirWorks && ( !fuelEfficient || ourForwardsVelocity < skidDist ) )	// if its already done its part and has stopped velocity needing work, then dont run this
				{
					Vector3 goDirection = new Vector3( rotateTowardsDir.x, 0f, rotateTowardsDir.y );
					goDirection.Normalize();
					AccelInDirection( goDirection, gameTime );
				}
				else																		// Otherwise just skid to a virtual stop
				{
					// A zero direction still goes through AccelInDirection. This marks the booster
					// as in use and burns no fuel, since fuel used scales with the magnitude of
					// the direction.
					Vector3 overrideAcccel = new Vector3( 0f, 0f, 0f );
					AccelInDirection( overrideAcccel, gameTime );
				}
			}
		}
	}

	public override void Update(RelativityObject objectListHead, float gameTime)
	{
		slowDownEffectRepeatTimer -= Time.deltaTime;

		if ( onAutoPilot )
			UpdateAutoPilot( objectListHead, gameTime );

		// Destroyed ships skip auto-fire, but the base update still runs for them.
		if( !bShipDestroyed )
		UpdateAutoShoot( gameTime );

		base.Update(objectListHead, gameTime);


		Vector2 forward = velocity;							// Normalize the physics based velocity vector and we have
		if ( forward.magnitude > 0.001f )					// the physics correct forwards direction for help when trying to accelerate
		{
			forward.Normalize();
			ForwardsDirection = forward;
		}
		
		float elapsed = gameTime;
	
		// Shooting cooldown and lifetime both tick in the ship's proper time.
		if ( shootTimer > 0f )								// Updates the shooting timer
			shootTimer -= elapsed / gamma;

		timeRemaining -= elapsed / gamma;			// Update the time remaining untill this ships time runs out

		UpdateBoosters( gameTime );
		// Cleared after the booster update. AccelInDirection sets it again during the next update,
		// so it is true only in frames where thrust was requested.
		isUsingBooster = false;

		// Proper time runs out by elapsed divided by gamma in each update. In DEV_SETUP every ship
		// type except bombs gets 10 s more instead of expiring.
		if ( timeRemaining < 0 && !bShipDestroyed )					// If we're out of time then we're in big trouble
		{
			if ( game.DEV_SETUP && shipType != ShipType_Bomb )
			{
				timeRemaining = 10f;
			}
			else
			{
				onAutoPilot = false;
				OutOfTime();
				return;
			}
		}

				
		if ( game.DEV_SETUP && this.renderObj != null )
		{
			if (Input.GetKeyUp(KeyCode.A))
			{
				Vector3 position3 = this.renderObj.gameObject.transform.position;
				Vector3 velocity3 = new Vector3( Velocity.x * speedModifier, 0f, Velocity.y * speedModifier);
				Explosion.Create(position3, velocity3, Explosion.Type.Small);
			}
			
			if (Input.GetKeyUp(KeyCode.B))
			{
				Vector3 position1 = this.renderObj.gameObject.transform.position;
				Vector3 velocity1 = new Vector3( Velocity.x * speedModifier, 0f, Velocity.y * speedModifier);
				Explosion.Create(position1, velocity1, Explosion.Type.Medium);
			}
			
			if (Input.GetKeyUp(KeyCode.C))
			{
				Vector3 position2 = this.renderObj.gameObject.transform.position;
				Vector3 velocity2 = new Vector3( Velocity.x * speedModifier, 0f, Velocity.y * speedModifier);
				Explosion.Create(position2, velocity2, Explosion.Type.Large);
			}
			
			if (Input.GetKeyUp(KeyCode.D))
			{
				Vector3 position3 = this.renderObj.gameObject.transform.position;
				Vector3 velocity3 = new Vector3( Velocity.x * speedModifier, 0f, Velocity.y * speedModifier);
				Explosion.Create(position3, velocity3, Explosion.Type.Slowdown);
			}
			
			if (Input.GetKeyUp(KeyCode.T))
			{
				Vector3 position4 = this.renderObj.gameObject.transform.position;
				Vector3 velocity4 = new Vector3( Velocity.x * speedModifier, 0f, Velocity.y * speedModifier);
				Explosion.Create(position4, velocity4, Explosion.Type.Tiny);
			}

			if (Input.GetKeyUp(KeyCode.Q))
			{
				Vector3 position5 = this.renderObj.gameObject.transform.position;
				Vector3 velocity5 = new Vector3( Velocity.x * speedModifier, 0f, Velocity.y * speedModifier);
				Explosion.Create(position5, velocity5, Explosion.Type.Tweak);
			}

			if ( Input.GetKeyUp( KeyCode.R ) )
				Explosion.ReloadPrefabs();
		}
	}


	public void UpdateOneBooster( float elapsed, ref float timer, int idx, ParticleSystemType type )
	{
		// Emission needs both a fresh timer and slowDownEffectRepeatTimer below 0.9. Launch sets
		// that timer to 1.5, so no booster emits for about the first 0.6 s after launching. The
		// slowdown effect sets it to 1.0, which suppresses emission for about 0.1 s.
		if ( timer > BOOSTER_CUTOFF && slowDownEffectRepeatTimer < 0.9f)
		{
			if (renderObj != null)
			{
				renderObj.SetParticleSystem(type, idx);
				renderObj.StartEmit(idx);
			}
			
			timer -= elapsed;
		}
		else if ( timer > 0f )
		{
			if (renderObj != null)
			{
				renderObj.SetParticleSystem(type, idx);
				renderObj.StopEmit(idx);
			}

			timer -= elapsed;
		}
		else
		{
			// Once the timer is at or below zero the slot is cleared every frame. A timer of -1 is
			// therefore the idle state.
			if ( renderObj != null )
				this.renderObj.SetParticleSystem( ParticleSystemType.None, idx );
		}

	}

	public void UpdateBoosters( float elapsed )
	{
		if ( shipType != ShipType_PlayerShip ) return;
		// At low graphics detail, autopilot ships skip booster particles. Patrolling ships show
		// them only at high detail.
		if ( onAutoPilot && UserSettings.graphicsLOD == GraphicsLOD.LOW ) return;
		if ( onPatrol && UserSettings.graphicsLOD != GraphicsLOD.HIGH ) return;

		UpdateOneBooster( elapsed, ref backBoosterTimer, 0, ParticleSystemType.ShipBackBooster );
		UpdateOneBooster( elapsed, ref frontBoosterTimer, 1, ParticleSystemType.ShipFrontBooster );
		UpdateOneBooster( elapsed, ref leftBoosterTimer, 2, ParticleSystemType.ShipSideBoosterLeft );
		UpdateOneBooster( elapsed, ref rightBoosterTimer, 3, ParticleSystemType.ShipSideBoosterRight );

	}
	

	//
	// Other
	public void CreateInfoString()
	{
		info = "The ";
		info += name;

		int randNo;

		// The text is picked at random on every call, so the same ship can read differently each
		// time. Voyages are grouped as 0, 1, 2 to 4, and 5 or more.
		if ( voyages == 0 )
		{
			randNo = game.GeneralRandom.Next( 0, 3 );

			if ( randNo == 0 )
				info += " is a new shiny ship.";
			else if ( randNo == 1 )
				info += " is fresh off the production line.";
			else
				info += " still has that new spaceship smell.";
		}
		else if ( voyages == 1 )
		{
			randNo = game.GeneralRandom.Next( 0, 3 );

			if ( randNo == 0 )
				info += " is just back from her maiden voyage.";
			else if ( randNo == 1 )
				info += " has made one trip so far.";
			else
				info += " has finally upped an left home.";
		}
		else if ( voyages < 5 )
		{
			randNo = game.GeneralRandom.Next( 0, 3 );

			if ( randNo == 0 )
				info += " is just about run in.";
			else if ( randNo == 1 )
				info += " has seen a few things.";
			else
				info += " has been around the block.";
		}
		else
		{
			randNo = game.GeneralRandom.Next( 0, 4 );

			if ( randNo == 0 )
				info += " is a seasoned space veteran.";
			else if ( randNo == 1 )
				info += " has landed in the seedier areas of the galaxy.";
			else if ( randNo == 2 )
				info += " has seen plenty of action.";
			else
				info += " has been around several blocks. ";
		}

		// Now some more detail
		if ( enginesLevel == 0 && shipShieldingLevel == 0 && lasersLevel == 0 )
		{
			randNo = game.GeneralRandom.Next( 0, 3 );

			if ( randNo == 0 )
				info += " There's not much else to say though, I hope no one shoots at you!";
			else if ( randNo == 1 )
				info += " She can fly to close by planets... and not much else.";
			else
				info += " You really need to start working on those upgrades! ";
		}
		else
		{


			// Only one upgrade is described: 0 for lasers, 1 for engines, 2 for shielding.
			randNo = game.GeneralRandom.Next( 0, 3 );

			if ( randNo == 0 )
			{
				if ( lasersLevel == 0 )
				{
					randNo = game.GeneralRandom.Next( 0, 3 );

					if ( randNo == 0 )
						info += " She is severely lacking in the weapons department";
					else if ( randNo == 1 )
						info += " You really need to get working on some weaponry.";
					else
						info += " If anyone shoots at you - RUN! You can't shoot back!";
				}
				else if ( lasersLevel == 1 )
				{
					randNo = game.GeneralRandom.Next( 0, 2 );

					if ( randNo == 0 )
						info +=" This ship does have *some* lasers attached to it. ";
					else
						info += " She has an entry level set of lasers.";
				}
				else if ( lasersLevel == 2 )
				{
					randNo = game.GeneralRandom.Next( 0, 2 );

					if ( randNo == 0 )
						info += " With a decent set of lasers fitted, careful where you fire them!";
					else
						info += " She has a nice set of lasers. ";
				}
				else
				{
					randNo = game.GeneralRandom.Next( 0, 3 );

					if ( randNo == 0 )
						info += " This ship has the biggest, beefiest set of lasers.";
					else if ( randNo == 1 )
						info += " The lasers on this ship will make other ships cringe.";
					else
						info += " She has an awesome set of lasers.";
				}

			}
			else if ( randNo == 1 )
			{
				if ( enginesLevel == 0 )
				{
					randNo = game.GeneralRandom.Next( 0, 3 );

					if ( randNo == 0 )
						info += " Running away in this ship might be difficult. ";
					else if ( randNo == 1 )
						info += " You really need to get working on some engine upgrades. ";
					else
						info += " This ships engines are the bare minimum needed.";
				}
				else if ( enginesLevel == 1 )
				{
					randNo = game.GeneralRandom.Next( 0, 2 );

					if ( randNo == 0 )
						info += " She has conventional engines.";
					else
						info += " You could beat some ships in a drag race.";
				}
				else if ( enginesLevel == 2 )
				{
					randNo = game.GeneralRandom.Next( 0, 2 );

					if ( randNo == 0 )
						info += " She has a quantum drive fitted, and can turn on a dime.";
					else
						info += " This ship can really shift. ";
				}
				else
				{
					randNo = game.GeneralRandom.Next( 0, 3 );

					if ( randNo == 0 )
						info += " This ships engines are the best available. ";
					else if ( randNo == 1 )
						info += " She can shift around the universe at high speeds for as long as you like. ";
					else
						info += " This ships engines are an awesome feat of technology. ";
				}
			}
			else
			{
				if ( shipShieldingLevel == 0 )
				{
					// Of the three values, both 1 and 2 give the second line.
					randNo = game.GeneralRandom.Next( 0, 3 );

					if ( randNo == 0 )
						info += " This ship isn't going to take many hits. ";
					else
						info += " She is severely low on shielding.";
				}
				else if ( shipShieldingLevel == 1 )
				{
					randNo = game.GeneralRandom.Next( 0, 2 );

					if ( randNo == 0 )
						info += " She has an entry level shield upgrade.";
					else
						info += " This ships shields could have done with more work.";
				}
				else if ( shipShieldingLevel == 2 )
				{
					randNo = game.GeneralRandom.Next( 0, 2 );

					if ( randNo == 0 )
						info += " This ship has a fairly tough outer shell.";
					else
						info += " The shields on this ship will take a good few hits. ";
				}
				else
				{
					randNo = game.GeneralRandom.Next( 0, 3 );

					if ( randNo == 0 )
						info += " This ship can take a pounding!";
					else if ( randNo == 1 )
						info += " The shields on this ship are awesome. ";
					else
						info += " This ships outer shell is really hard to penetrate. ";
				}

			}
		}
	}

	//
	// Events
	public virtual void PlanetCollision( Planet plan )		// overriden in upgrades derivative
	{
		if ( fadeOutTime > 0f )
			return;

		if ( timeRemaining < 0f )
		{
			BurnUp( plan );
			return;
		}

		// An entry allowance near zero makes every planet contact fatal.
		if ( maxEntryVelocityPerPower < 0.001f )											// No entry velocity allowed at all, so burn up
		{
			BurnUp( plan );
			return;
		}

		if ( shipType != ShipType_PlayerShip )
		{
			BurnUp (plan);
			return;
		}

		// Speed is measured relative to the planet, so a planet moving with the ship allows
		// landing at high absolute speed.
		Vector2 relativeVelocity = Velocity - plan.Velocity;											// Move the planet into the ships velocity vector
		float relativeSpeed = relativeVelocity.magnitude;													// relativeSpeed now holds our velocity relative to the planets speed, i.e. how fast in collision stats we are going

		if ( plan.OwnerGod == ownerGod )												// Its ours, so just land there anyway.
		{
			// Handle our planet collision IN OUR OWN PLANET
			if ( relativeSpeed > 30f + maxEntryVelocityPerPower * enginePower )	// If we're travelling to fast to be caught by the atmoshpere
			{
				BurnUp(plan);
				return;
			}
			else																		// otherwise land, and notify
			{
				// Notify handlers
				game.CurrentFlowController.ShipLandedOnOwnPlanet( plan, this );			// Notify flow controller we landed someplace
				plan.AddDockedShip( this );												// Then add it

				CheckRemovedDefenceDrone();
				
				if ( game.MainScreen.ControlledShip == this )								// If we're controling this ship set that pointer to nil so the controller no longer thinks the ship is in play
				{
					game.MainScreen.ControlledShip = null;
					// Clears the two main screen flag bits that mark a controlled ship. This is
					// repeated in every path that removes the controlled ship.
					game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;									// Stop having a controlled ship in the flags
					game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;
				}

				if ( autoPilotMenuOpen )													// If the autopilot menu was open then shut it, we don't need it anymore
				{
					game.MainScreen.EmptyPopupList();
					game.MainScreen.CameraPullObject = new ObjectLink();
					game.MainScreen.CameraPullRange = 100f;
					game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
					game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;
					game.MainScreen.CameraFadeInTime = 1f;
					autoPilotMenuOpen = false;
				}

				onAutoPilot = false;														// Remove us from autopilot, we're going to fade out to unlink our render path,
				// The landing ship fades out over 5 s and drops its render object now. The
				// fadeOutTime check at the top makes later collisions during the fade do nothing.
				currentFadeOutTime = 1f;

				fadeOutTime = 5f;
				RemoveRenderObject();														// the halo, re-rends it so we have to unlink it manually

				if ( game.MainScreen.LookAtObject.Object == this )							// Remove the ships ability to look at us
				{
					game.MainScreen.LookAtObject = new ObjectLink( );
					game.MainScreen.CentralWheelMenu = null;
				}
			}
		}
		else if ( plan.HabitableLevel <= game.Gods[ownerGod].TerraformLevel && plan.OwnerGod < 0 )	// If its a habitable planet and we have the tech to survive set colony flags
		{
			if ( relativeSpeed > 30f + maxEntryVelocityPerPower * enginePower )				// If we're travelling too fast to be caught by the atmosphere
			{
				BurnUp(plan);
				return;
			}
			else																		// otherwise land, and notify
			{
				// The human player gets the full service
				if ( ownerGod == God.GOD_HUMAN )
				{
					// Notify handlers
					game.CurrentFlowController.PlanetSettled( plan, this );					// Notify flow controller we landed someplace



					// Setup the players planet
					plan.SetPlayerPlanet();

					// Move the planet to the docked list
					plan.AddDockedShip( this );
					plan.PlayerPlanet.Population = 100;				// 100% start

					CheckRemovedDefenceDrone();
					
					if ( game.MainScreen.ControlledShip == this )								// If we're controling this ship set that pointer to nil so the controller no longer thinks the ship is in play
					{
						game.MainScreen.ControlledShip = null;
						game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;									// Stop having a controlled ship in the flags
						game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;
					}

					if ( autoPilotMenuOpen )													// If the autopilot menu was open then shut it, we don't need it anymore
					{
						game.MainScreen.EmptyPopupList();
						game.MainScreen.CameraPullObject = new ObjectLink();
						game.MainScreen.CameraPullRange = 100f;
						game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
						game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;
						autoPilotMenuOpen = false;
						game.MainScreen.CameraFadeInTime = 1f;
					}

					onAutoPilot = false;														// Remove us from autopilot, we're going to fade out to unlink our render path,
					currentFadeOutTime = 3f;
					RemoveRenderObject();														// the halo, re-rends it so we have to unlink it manually
					fadeOutTime = 3f;

					if ( game.MainScreen.LookAtObject.Object == this )									// Remove the ships ability to look at us
					{
						game.MainScreen.LookAtObject = new ObjectLink( );
						game.MainScreen.CentralWheelMenu = null;
					}

					game.Gods[ God.GOD_HUMAN ].AddTempHappinessAllPlanets( 110.0f, 200.0f );

					SoundManager.The().RequestVoice( SoundManager.VOICE_SETTLED );

					plan.CheckPlanetE();

					plan.mapFlashTimer = 5.0f;

				}
				else
				{
					// The squishians colonise the planet
					plan.SetSquishianPlanet();										// Create a squishian planet

					plan.PlayerPlanet.Population = 1;								// Start stating 1 peoples lived here ready to dilly dally
					// The colony's starting population is 1 plus the ship's remaining shield. For
					// example, 1 + 500 gives 501.
					plan.PlayerPlanet.Population += currentShield;					// Totally unfair, we colonise with a better ship

					// Now just remove ourselves
					onAutoPilot = false;
					currentFadeOutTime = 3f;
					fadeOutTime = 3f;
					RemoveRenderObject();
				}
			}
		}
		else if ( plan.OwnerGod >= 0 )							// Player or other friendlly faction
		{
			// The ship joins the planet's attack list rather than being destroyed. It still fades
			// out like a landing.
			game.CurrentFlowController.PlanetAttacked( plan, this );
			plan.AddAttackShip( this );

			CheckRemovedDefenceDrone();
			
			if ( game.MainScreen.ControlledShip == this )								// If we're controling this ship set that pointer to nil so the controller no longer thinks the ship is in play
			{
				game.MainScreen.ControlledShip = null;
				game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;									// Stop having a controlled ship in the flags
				game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;
			}

			if ( autoPilotMenuOpen )													// If the autopilot menu was open then shut it, we don't need it anymore
			{
				game.MainScreen.EmptyPopupList();
				game.MainScreen.CameraPullObject = new ObjectLink();
				game.MainScreen.CameraPullRange = 100f;
				game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
				game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;
				autoPilotMenuOpen = false;
				game.MainScreen.CameraFadeInTime = 1f;
			}

			currentFadeOutTime = 3f;
			RemoveRenderObject();
			fadeOutTime = 3f;

			onAutoPilot = false;														// Remove us from autopilot, we're going to fade out to unlink our render path,
			
			if ( game.MainScreen.LookAtObject.Object == this )							// Remove the ships ability to look at us
			{
				game.MainScreen.LookAtObject = new ObjectLink(  );
				game.MainScreen.CentralWheelMenu = null;
			}

			if ( ownerGod == God.GOD_HUMAN )
			{
				game.LogWithLevel( "Player_Ship_Attack" );
			}
		}
		else
		{
			BurnUp( plan );
		}
	}

	public void CheckRemovedDefenceDrone()
	{
		// Must run while onAutoPilot and the target are still set. Callers turn autopilot off only
		// afterwards, and it mirrors the increment in LoadObjectData.
		if ( onAutoPilot == true && targetPlanet.Object == null &&
		     game.Gods[ownerGod].NumDefenceDrones > 0 )
		{
			// Never goes below zero, because it decrements only when the count is positive.
			game.Gods[ownerGod].NumDefenceDrones--;
		}
	}

	public override void Cleanup()
	{
	}

	public override void Destroy( bool bAddParticles )
	{
		if ( shipType == ShipType_Wormhole && wormholeStart.AsWormhole() != null )
			wormholeStart.AsWormhole().Destroy( true );
		
		CheckRemovedDefenceDrone();

		if ( game.MainScreen.ControlledShip == this )								// If we're controling this ship set that pointer to nil so the controller no longer thinks the ship is in play
		{
			game.MainScreen.ControlledShip = null;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;									// Stop having a controlled ship in the flags
			game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;	
			game.CurrentFlowController.ShipDestroyed( this, true );
		}
		else if ( game.CurrentFlowController != null && bAddParticles )					// Otherwise still notify the flow controller, but we dont need to get our focus back
			game.CurrentFlowController.ShipDestroyed( this, false );

		if ( autoPilotMenuOpen )													// If the autopilot menu was open then shut it, we don't need it anymore
		{
			game.MainScreen.EmptyPopupList();
			game.MainScreen.CameraPullObject = new ObjectLink();
			game.MainScreen.CameraPullRange = 100f;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;
			autoPilotMenuOpen = false;
			game.MainScreen.CameraFadeInTime = 1f;
		}

		bShipDestroyed = true;
		base.Destroy( bAddParticles );
	}

	public void BurnUp( Planet plan )				// Called when we've reached a planet, realise we're travelling too fast to land
	{												// hit a planet or don't have enough fuel to get to the planet
		if ( shipType == ShipType_Wormhole && wormholeStart.AsWormhole() != null )
			wormholeStart.AsWormhole().Destroy( true );


		CheckRemovedDefenceDrone();
		
		if ( game.MainScreen.ControlledShip == this )							// If we're the controlled ship let the flow controller know we're dead and shut us off
		{
			game.MainScreen.ControlledShip = null;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;									// Stop having a controlled ship in the flags
			game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;
			game.CurrentFlowController.ShipBurnedUp( this, plan, true );
		}

		if ( autoPilotMenuOpen )													// If the autopilot menu was open then shut it, we don't need it anymore
		{
			game.MainScreen.EmptyPopupList();
			game.MainScreen.CameraPullObject = new ObjectLink();
			game.MainScreen.CameraPullRange = 100f;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;
			autoPilotMenuOpen = false;
			game.MainScreen.CameraFadeInTime = 1f;
		}
		
		bShipDestroyed = true;
		base.Destroy( true );											// Destroy the object - object cleanup functions and things will remove us from our parent planet
	}
	

	public void OutOfFuel()											// This occurs when we wish to 'brake' or cometh to a halt, there not being enough fuel
	{												// to perform the instruction.
		if ( shipType == ShipType_Wormhole && wormholeStart.AsWormhole() != null )
			wormholeStart.AsWormhole().Destroy( true );
		

		CheckRemovedDefenceDrone();
		
		if ( game.MainScreen.ControlledShip == this )							// If we're the controlled ship let the flow controller know we're dead and shut us off
		{
			game.MainScreen.ControlledShip = null;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;									// Stop having a controlled ship in the flags
			game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;	
			game.CurrentFlowController.ShipOutOfFuel( this );
			SoundManager.The().RequestVoice( SoundManager.VOICE_OUTOFFUEL );
		}

		if ( game.MainScreen.LookAtObject.Object == this )							// Remove the ships ability to look at us
		{
			game.MainScreen.LookAtObject = new ObjectLink(  );
			game.MainScreen.CentralWheelMenu = null;
		}
	}

	public void OutOfTime() // This occurs when the ship runs out of time
	{
		// Stays negative so that the next check in Update, and the burn-up test in
		// PlanetCollision, still see the ship as expired.
		timeRemaining = -1f;										// Set this flag so that the ship doesn't run out of time multiple times
		
		if ( shipType == ShipType_Bomb )
		{
			// Explode into a space time wave, destroy ourselves
			SpaceTimeWave wave = new SpaceTimeWave();
			wave.WaveType = SpaceTimeWave.WaveType_Outwards;							// its a bomb wave
			wave.Velocity = new Vector2( 0f, 0f );
			// The bomb wave is centred on the ship and stationary. The ship destroys itself before
			// the flow controller is told.
			wave.StrengthAtCentre = 34f;
			wave.Position = position;
			wave.Setup();
			wave.OwnerGod = God.GOD_HUMAN;

			game.TheGalaxy.AddHeavyObject ( wave );												// Add the wave to the system heavy objects list

			SoundManager.The().PlaySFX( SoundManager.SFX_BOMB );
			Destroy( true );
			game.CurrentFlowController.BombExploded( this, wave );
			

		}

		if ( shipType == ShipType_Wormhole )
		{
			// A wormhole ship that expires mid-lay still finishes the pair. Without a start, it
			// just disappears.
			if ( wormholeStart.Object != null )
				LayWormholeEnd();
			else
				Destroy( true );
			return;
		}

		CheckRemovedDefenceDrone();
		
		if ( game.MainScreen.ControlledShip == this )							// If we're the controlled ship let the flow controller know we're dead and shut us off
		{
			game.MainScreen.ControlledShip = null;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockSelection;									// Stop having a controlled ship in the flags
			game.MainScreen.Flags &= ~RelativityScreen.Flag_LockLookAt;	
			game.CurrentFlowController.ShipOutOfTime( this );
			SoundManager.The().RequestVoice( SoundManager.VOICE_OUTOFTIME );
		}

		if ( game.MainScreen.LookAtObject.Object == this )							// Remove the ships ability to look at us
		{
			game.MainScreen.LookAtObject = new ObjectLink(  );
			game.MainScreen.CentralWheelMenu = null;
		}
	}


	public void LayWormholeEnd()
	{
		Wormhole wh = new Wormhole();
		wh.OwnerGod = ownerGod;
		float forceGridSize = game.MainScreen.Continuum.GridSize;
		// Snaps the wormhole to the continuum grid. For example, grid 10 and x 23 give 20, and x
		// 25 rounds to the nearest even multiple under Mathf.Round.
		float xF = forceGridSize * Mathf.Round( position.x / forceGridSize );
		float yF = forceGridSize * Mathf.Round( position.y / forceGridSize );					// The forced x and y positons to the grid
		
		wh.Position = new Vector2( xF, yF );
		wh.IsFixed = true;
		wh.IsEnd = true;

		if ( wormholeStart.AsWormhole() != null )
		{
			wh.LinkedWormhole = new ObjectLink( wormholeStart.Object );
			
			wormholeStart.AsWormhole().LinkedWormhole = new ObjectLink( wh );
		}

		wh.TextureName = "Planets/Planet21";
		
		game.TheGalaxy.AddHeavyObject( wh );
		wh.LoadRelativityContent();			// I know this is cheaty, but its not meant to go into regular game

		velocity = new Vector2(0f, 0f);

		// wormholeStart is cleared before Destroy. Otherwise Destroy, which destroys a linked
		// start wormhole for wormhole ships, would remove the start that was just linked to this
		// end.
		wormholeStart = new ObjectLink();
		
		Destroy( true );
	}
	public override bool PassButtonPress(int button, float gameTime)			// Should pretty much always be merely setting keydown flags, not reacting immediately
	{
		// Button 0 on a wormhole device lays the start on the first press and the end on the
		// second. It only works in flight, with the autopilot menu closed.
		if (  ( ! this.autoPilotMenuOpen ) && button == 0 && this.shipType == ShipType_Wormhole && this.dockedWith == null )
		{
			if ( wormholeStart.Object == null )
			{
				Wormhole wh = new Wormhole();
				wh.OwnerGod = ownerGod;
				float forceGridSize = game.MainScreen.Continuum.GridSize;
				float xF = forceGridSize * Mathf.Round( position.x / forceGridSize );
				float yF = forceGridSize * Mathf.Round( position.y / forceGridSize );					// The forced x and y positons to the grid

				wh.Position = new Vector2( xF, yF );
				wh.IsFixed = true;
				
				game.TheGalaxy.AddHeavyObject( wh );
				wh.LoadRelativityContent();

				wormholeStart = new ObjectLink( wh );
			}
			else
			{
				LayWormholeEnd();
			}

			SoundManager.The().PlaySFX( SoundManager.SFX_WORMHOLE_DEPLOYED );
		}

		if ( ( ! this.autoPilotMenuOpen ) && button == 0 && this.shipType == ShipType_Bomb && this.dockedWith == null )
		{
			OutOfTime();
		}

		return false;		// never accept button press yet
	}

	public void SetAutoPilot( Planet plan )
	{
		this.onAutoPilot = true;
		this.onPatrol = false;
		this.targetPlanet = new ObjectLink( plan );
		this.targetPos = plan.Position;
		this.targetSpeed = 20f;

		if ( autoPilotMenuOpen )
		{
			game.MainScreen.EmptyPopupList();
		}

		game.MainScreen.CameraPullObject = new ObjectLink();
		game.MainScreen.CameraPullRange = 100f;
		game.MainScreen.CameraFadeInTime = 1f;
		autoPilotMenuOpen = false;
	}

	public void SetPatrol( Planet plan )
	{
		SetAutoPilot( plan );		

		onPatrol = true;
	}

	public void SetAutoPilot( Vector2 pos )
	{
		this.onAutoPilot = true;
		this.targetPlanet = new ObjectLink( null );
		this.targetPos = pos;
		this.targetSpeed = 20f;

		if ( autoPilotMenuOpen )
		{
			game.MainScreen.EmptyPopupList();
		}

		game.MainScreen.CameraPullObject = new ObjectLink();
		game.MainScreen.CameraPullRange = 100f;
		game.MainScreen.CameraFadeInTime = 1f;
		autoPilotMenuOpen = false;
	}

	public void SetManualControl()		// Shared with the buttons of the ship autopilot screen
	{
		CheckRemovedDefenceDrone();

		onAutoPilot = false;
		targetPlanet = new ObjectLink( null );				// This is empty planet
		
		if ( autoPilotMenuOpen )
		{
			game.MainScreen.EmptyPopupList();
		}
		
		game.MainScreen.CameraPullObject = new ObjectLink();
		game.MainScreen.CameraPullRange = 100f;
		game.MainScreen.ControlledShip = this;

		game.MainScreen.CameraFadeInTime = 1f;

		autoPilotMenuOpen = false;
	}
	
	public override void CreateExplosion()
	{
		Vector3 pos = new Vector3(position.x, height, position.y);
		Vector3 vel = new Vector3(Velocity.x * speedModifier, 0f, Velocity.y * speedModifier);
		
		if ( this.shipType == ShipType_Bomb )
			Explosion.Create(pos, vel, Explosion.Type.Large);
		else
			Explosion.Create(pos, vel, Explosion.Type.Small);
	}
	
	public override void HitByProjectile( Projectile proj )
	{
		if ( shipType == ShipType_Wave )					// Waves don't care about projectiles
			return;

		// Projectiles of the ship's own god do no damage.
		if ( proj.OwnerGod == ownerGod )					// Let them shoot themselves
			return;

		float shieldBefore = currentShield;

		currentShield -= proj.Damage;						// Subtract it, no sense keeping it simple!

		// The ship is destroyed only when the shield goes below zero. Exactly zero survives.
		if ( currentShield < 0 )						// If we're out of shields then destroy ourselves with a message that it was another projectile that was the killer
		{
			game.CurrentFlowController.LaserDestroyedShip( this, proj );
			Destroy( true );
		}
		else		// Show a small hit explosion
		{
			if ( IsVisible() && UserSettings.graphicsLOD == GraphicsLOD.HIGH )
			{
				float projX = proj.Position.x;
				float projY = proj.Height;
				float projZ = proj.Position.y;

				Vector3 pos = new Vector3(projX, projY, projZ);
								
				Vector3 vel3 = new Vector3(Velocity.x * speedModifier, 0f, Velocity.y * speedModifier);
				

                Explosion.Create( pos, vel3, Explosion.Type.Tiny );
			}
		}

		if (this.ownerGod == God.GOD_ALIEN)
		{	
			Vector3 point	= Camera.main.WorldToViewportPoint(Position3D);
			bool bOnScreen = (point.z > 0 && point.x > 0 && point.x < 1 && point.y > 0 && point.y < 1);
			
			// The popup shows the drop from shieldBefore to the new shield. It appears only when the
			// ship survived and is inside the camera viewport.
			if ( bOnScreen && currentShield >= 0 )
			{
				PopulationChangePopup popChange = new PopulationChangePopup(this, shieldBefore, currentShield, 1.0f);
				game.MainScreen.AddNewPopup( popChange );
			}
		}
	}

	public float GetShipCombatScore()
	{
		/////////////// FALL OVER CASES
		if ( ownerGod == God.GOD_ALIEN )	// The squishian value is the amount of shield they have left to display it correctly
		{
			float deductShield = currentShield;
			if ( deductShield < 500f )
				deductShield = 500f;
			
			return deductShield;
		}
		else
		{
			if ( lasersLevel == 0 )
				return 5f;	// Without lasers the ship can't take many people out
		}

		// Player ships score 750 plus 200 per laser level and per shield level. For example,
		// lasers 2 and shields 1 give 1350. Without lasers the score is 5.
		float combatScore = 0f;
		combatScore = 750;
		combatScore += 200f * lasersLevel;
		combatScore += 200f * shipShieldingLevel;

		return combatScore;
	}
	
	public float GetMaxPopulationToTakeOut()
	{
		return GetShipCombatScore();
	}

	protected void ShootInDirection( Vector2 dir )
	{
		// Input shorter than 0.5 is ignored, so a resting stick or a near-zero direction never
		// fires.
		if ( laserPower > 0f && dir.magnitude > 0.5f)
		{
			dir.Normalize();

			if (shootTimer <= 0.0f)
			{
				Color proColour = new Color(1f, 0f, 0f);

				if ( ownerGod == God.GOD_ALIEN )
					proColour = new Color(1f, 0f, 0f);
				else if ( lasersLevel == 1)
					proColour = new Color(0.1f, 0.1f, 1f);
				else if ( lasersLevel == 2 )
					proColour = new Color(0f, 1f, 1f);
				else if ( lasersLevel == 3 )
					proColour = new Color(0f, 1f, 0f);
					// Create the projectile
				Projectile p = new Projectile(proColour);
				p.OwnerGod = ownerGod;
				p.Position = position + dir * radius * 1.1f;
				p.Velocity = dir * 40.0f;
				p.Damage = laserPower;

				float magnitudeLocalisedVelocity = velocity.magnitude;

				if ( ownerGod == God.GOD_ALIEN )			// The squishian ships still have good range, they're like box cutters
					if ( magnitudeLocalisedVelocity > 16f )
						p.Range = 290f;
					else
						p.Range = 130f;

				Vector2 uniDirection = Velocity;
				// A stationary ship has a zero velocity, which stays zero after Normalize. That
				// gives ndot 0, frontA 1 and the base length of 2.
				uniDirection.Normalize();

				float ndot = Vector2.Dot( uniDirection, dir );
				float frontA = 1f;
				if ( ndot > 0f )
				{
					// The projectile is drawn shorter when fired along the direction of travel and
					// longer when fired against it. With gamma 2: firing straight ahead gives ndot
					// 1, frontA 2 and a length of 1. Firing straight back gives ndot -1, frontA
					// 0.5 and a length of 4. Firing sideways gives frontA 1 and a length of 2.
					frontA = ndot * gamma + 1f * (1f - ndot);
				}
				else
				{
					frontA = ( -ndot ) / gamma + 1f * ( 1f + ndot );
				}

				p.Length = 2f / frontA;

				// Caps the drawn length at 8, for the case of a small frontA when firing backwards
				// at high gamma.
				if ( p.Length > 8f)
					p.Length = 8f;

				game.MainScreen.CurrentGalaxy.AddProjectile( p );

				Vector2 drawMin = game.MainScreen.DrawMin();
				Vector2 drawMax = game.MainScreen.DrawMax();

				// If the attack is within viewing distance then play this sound
				if ( p.Position.x > drawMin.x &&
				    p.Position.x < drawMax.x &&
				    p.Position.y > drawMin.y &&
				    p.Position.y < drawMax.y )
				{
					SoundManager.The().PlaySFX( SoundManager.SFX_SHIPLASER );
				}

				// The cooldown is counted down in proper time, elapsed divided by gamma, in
				// Update. A fast ship with a large gamma therefore waits longer in game time
				// between shots.
				shootTimer = timeBetweenShots;

				// Just for the graphics really, shoot a bit longer if on autopilot
				if ( this.onAutoPilot )
					shootTimer += 0.7f;
			}
		}
	}
	protected void DoShooting( float X, float Y )
	{
		// Stick input is inverted to get the firing direction, with a dead zone of 0.7.
		Vector2 dir = new Vector2( -X, -Y );

		if ( dir.magnitude > 0.7f)
		{
			ShootInDirection( dir );
		}
	}

	public void DoShipBoostCalculations( Vector3 boostDir, float elapsedUncorrectedSecs )
	{
		float mag = boostDir.magnitude;


		
		// We use this as a directional vector
		boostDir.Normalize();

		// Check whether the ship is visible to the player
		Vector2 drawMin = game.MainScreen.DrawMin();
		Vector2 drawMax = game.MainScreen.DrawMax();
		
		bool bShipOnScreen = false;
		
		bool bCreateParticles = false;
		
		if ( position.x > drawMin.x && position.x < drawMax.x && 
		    position.y > drawMin.y && position.y < drawMax.y )
		{
			bShipOnScreen = true;
		}

		
		// Squishian ships don't show boost particles
		if ( ownerGod == God.GOD_ALIEN )
		{
			bShipOnScreen = false;
		}
		
		if ( bShipOnScreen )
		{
			shipBoostTimer = 0.2f;
		}

		Vector3 localFront = new Vector3( forwardsDirection.x, 0f, forwardsDirection.y );
		// boostDir is the exhaust direction. A dot below -0.1 with the facing means forward thrust
		// (back booster). A dot above 0.1 means braking (front booster).
		float dot = Vector3.Dot( boostDir, localFront );
		
		// The 38 and 36 limits compare against plain speed.
		float speed = velocity.magnitude;
		
		if ( dot < -0.1f )						// In our direction
		{
			if ( bShipOnScreen )
			{
				mainBoostParticleTimer += elapsedUncorrectedSecs;
				
				Vector3 boosterPosition = new Vector3( position.x, height, position.y );
				boosterPosition -= localFront * 0.7f * radius;


				backBoosterTimer = BOOSTER_DESTROY_DELAY;
				bCreateParticles = true;
			}
		}
		else if ( dot > 0.1f )							// In our opposite direction
		{
			if ( bShipOnScreen )
			{
				reverseBoostParticleTimer += elapsedUncorrectedSecs;
				
				Vector3 boosterPosition = new Vector3( position.x, height, position.y );
				boosterPosition += localFront * 0.7f * radius;
				

				frontBoosterTimer = BOOSTER_DESTROY_DELAY;
				bCreateParticles = true;
			}
			
			// Ships with engines at level 2 or higher are clamped to speed 38 when they brake hard
			// (dot above 0.5). The slowdown effect repeats at most once per second.
			if ( enginesLevel >= 2 && dot > 0.5f && speed > 38f )				// limited Speed
			{
				velocity.Normalize();
				speed = 38f;

				velocity *= speed;

				// This reads the render object's transform directly, so a render object must exist
				// when the speed clamp triggers.
				Vector3 position3 = renderObj.gameObject.transform.position;
				Vector3 velocity3 = new Vector3(Velocity.x * speedModifier, 0f, Velocity.y * speedModifier);

				// Slowdown explosion
				if ( IsVisible() && slowDownEffectRepeatTimer <= 0f )
				{
					Explosion.Create(position3, velocity3, Explosion.Type.Slowdown);
					SoundManager.The().PlaySFX( SoundManager.SFX_SLOWDOWN );
					slowDownEffectRepeatTimer = 1.0f;
				}
			}
		}

		if ( enginesLevel >= 2 ) {
			Vector2 normVelocity = velocity;
			normVelocity.Normalize();

			// For engines at level 2 or higher the heading turns toward the thrust without
			// changing speed. wt is 5% of the input magnitude. For example, a full stick turns the
			// velocity direction 5% toward the thrust in each call.
			float wt = 0.05f * mag;
			Vector2 newVelocity = ( 1 - wt ) * normVelocity + wt * new Vector2( -boostDir.x, -boostDir.z );
			newVelocity.Normalize();

			velocity = speed * newVelocity;
		}

		
		// Then to the side
		Vector3 dirToUse = boostDir - localFront * dot;
		float magToUse = dirToUse.magnitude;
		
		if ( magToUse > 0.4f )
		{
			if ( bShipOnScreen )
			{
				dirToUse.Normalize();
				sideBoostParticleTimer += elapsedUncorrectedSecs;
				
				Vector3 boosterPosition = new Vector3( position.x, height, position.y );
				boosterPosition += dirToUse * 0.7f * radius;


				// The sign of the cross product's y decides whether the side thrust fires the left
				// or the right booster.
				Vector3 cross = Vector3.Cross( dirToUse, localFront );
				if ( cross.y > 0f )
				{
					leftBoosterTimer = BOOSTER_DESTROY_DELAY;
				}
				else
				{
					rightBoosterTimer = BOOSTER_DESTROY_DELAY;
				}
				
				bCreateParticles = true;
			}
		}

		// Engine level 1 ships lose 1% of velocity per boosting call when moving above 36, while
		// particles are being shown.
		if ( enginesLevel == 1 && bCreateParticles && speed > 36f )
		{
			velocity *= 0.99f;
		}
		
		// Only player ships use the four booster particle slots. Any other type has its slots
		// cleared.
		if ( shipType != ShipType_PlayerShip )
		{
			StopParticleSystems();
		}
	}

	public void StopParticleSystems()
	{
		if ( renderObj != null && shipType == ShipType_PlayerShip )
		{
			this.renderObj.SetParticleSystem( ParticleSystemType.None, 0 );
			this.renderObj.SetParticleSystem( ParticleSystemType.None, 1 );
			this.renderObj.SetParticleSystem( ParticleSystemType.None, 2 );
			this.renderObj.SetParticleSystem( ParticleSystemType.None, 3 );
		}

		backBoosterTimer = -1f;
		frontBoosterTimer = -1f;
		leftBoosterTimer = -1f;
		rightBoosterTimer = -1f;
	}

	public void AccelInDirection( Vector3 dir, float gameTime )		// should be calced in accelInDir
	{
		isUsingBooster = true;
		
		float elapsed = gameTime;
        float correctedElapsed = elapsed  / gamma;
		
		
		// Get the amount of fuel we'd use
		float amount = dir.magnitude * correctedElapsed * fuelConsumptionPerSec;
		
		// The input is scaled by 1/(60·gamma) and later by enginePower. For example, with gamma 1,
		// full stick and enginePower 150, this adds 2.5 to externalAccel in one call.
		Vector3 remainingInputVector = dir * (1.0f / ( 60f * gamma ));
		Vector2 remainingInputVector2 = new Vector2( remainingInputVector.x, remainingInputVector.z );


		if ( !game.DEV_SETUP )// You don't run out of fuel in cheat land
			fuel -= amount;
		
		if ( remainingInputVector2.magnitude > 0.00000001f )
		{
			Vector2 deAcceling = new Vector2( -velocity.x, -velocity.y );

			remainingInputVector2.Normalize();				// normalize for count

			// Keeps only the part of the opposite-velocity vector that is perpendicular to the
			// thrust, then adds at most one unit of it. Each thrust therefore also damps sideways
			// drift.
			deAcceling -= Vector2.Dot( remainingInputVector2, deAcceling ) * remainingInputVector2;

			if ( deAcceling.magnitude > 1f )
			{
				deAcceling.Normalize();
			}



			// We've done our booster stab at it; now we'll try to combat a force normal to our intended force to stop it rewirldewirld
			remainingInputVector.x += ( 1.0f / ( 60f * gamma ) ) * deAcceling.x;
			remainingInputVector.z += ( 1.0f / ( 60f * gamma ) ) * deAcceling.y;	// 3d space
		}
	
		// Fuel is subtracted before this check, so the thrust that empties the tank ends autopilot
		// and applies no acceleration. In DEV_SETUP fuel never drops.
		if ( fuel < 0 ) // out of fuel
		{
			onAutoPilot = false;
			OutOfFuel();
			return;
		}
		
		remainingInputVector *= enginePower;

		externalAccel += new Vector2( remainingInputVector.x, remainingInputVector.z );

		// Trigger the booster things and sound effects
		if ( remainingInputVector.magnitude > 0.00001f )
			DoShipBoostCalculations( -dir, elapsed );

	}



	public int GetBoosterSoundEffect()
	{
		if ( shipType == ShipType_Wormhole )
			return SoundManager.SFX_BOOSTER_WORMHOLE;

		if ( shipType == ShipType_Bomb )
			return SoundManager.SFX_BOOSTER_BOMB;

		if ( shipType == ShipType_PlayerShip )
			return SoundManager.SFX_BOOSTER;

		return -1;
	}

	protected override RenderObject CreateRenderObject()
	{
		// A named model overrides the type-specific prefabs.
		if ( isModel )
		{
			return new RenderObject_Ship( this, modelName );
		}

		if ( shipType == ShipType_Wormhole )
			return new RenderObject_WormholeDevice( this, "Wormhole/DevicePrefab" );

		if ( shipType == ShipType_Bomb )
			return new RenderObject_WormholeDevice( this, "Wormhole/BombPrefab" );

		return base.CreateRenderObject();
	}

	public override bool PassThumbStick(float X, float Y, bool bRight, float gameTime)
	{
		if ( bRight )
		{
			if ( dockedWith == null )				// Not allowed to fire while there!
				DoShooting( X, Y );
			return false;
		}
		else
		{
			if ( dockedWith == null )
			{
				// Stick Y is negated to map to world forward. The left stick only thrusts in
				// flight.
				Vector3 Direction = new Vector3( X, 0f, -Y );
				
				AccelInDirection( Direction, gameTime );
			} else 
			{ 
				float magnitude = Mathf.Sqrt(X*X + Y*Y);

				// When docked, a stick beyond 0.2 launches at speed 10. Wave ships instead aim the
				// planet's guide with 1.3 times the input and need 0.95 to fire.
				float requirement = 0.2f;

				if ( shipType == ShipType_Wave )
				{
					dockedWith.guideDir = new Vector2( 1.3f * X, -1.3f * Y);
					requirement = 0.95f;
					height = dockedWith.Height;
				}
				if (magnitude > requirement) 
				{
					if ( shipType == ShipType_Wave )
					{
						this.Destroy( false );
						Vector2 unitX = new Vector2( X/magnitude, -Y/magnitude );
						// The wave starts 60 units out from the planet along the stick direction
						// and moves at 28.
						Vector2 newPos = this.dockedWith.Position + unitX * 60f;
						Vector2 newAccel = unitX * 28f;
						SpaceTimeWave wave = new SpaceTimeWave();
						wave.WaveType = SpaceTimeWave.WaveType_Forwards;							// its a heavy wave
						wave.Velocity = newAccel;
						wave.Position = newPos;
						wave.Setup();
						wave.OwnerGod = God.GOD_HUMAN;
						
						game.TheGalaxy.AddHeavyObject ( wave );
						SoundManager.The().PlaySFX( SoundManager.SFX_SPACE_TIME_WAVE );

						this.dockedWith.guideDir = Vector2.zero;
					}
					else
						Launch( new Vector2( X / magnitude, -Y / magnitude), 10.0f );

				} else
				{
					// Below the threshold a docked ship is held at the planet's centre.
					this.position = dockedWith.Position;
				}
			}
		}
		
		return true;
	}
	
}
