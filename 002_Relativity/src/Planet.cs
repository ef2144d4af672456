/*
 * Models one planet in the simulation: who owns it, the ships docked at it, the ships attacking
 * it, and the siege that plays out between them. Ownership is held in ownerGod and in a
 * PlayerPlanet object that the Set*Planet methods create or drop. Docked defenders and queued
 * attackers are two doubly linked lists threaded through each Ship's NextDocked and PreviousDocked
 * fields, so a ship can sit in only one list at a time. Each frame, Update runs the owner's god
 * logic, the attack rounds, wave and edge damage, the placement and auto-launch of docked ships,
 * rotation and the HUD. SaveObjectData and LoadObjectData must read and write fields in exactly
 * the same order.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class Planet : RelativityObject
{
	/// <summary>
	/// Range in seconds for one ship-versus-ship round in UpdateAttack; the actual length is drawn
	/// at random from this range.
	/// </summary>
	public const float MIN_TIME_BETWEEN_SHIPATTACKS = 4f;
	public const float MAX_TIME_BETWEEN_SHIPATTACKS = 7f;
	/// <summary>
	/// Range in seconds for one raid on population when no defending ship remains.
	/// </summary>
	public const float MIN_TIME_BETWEEN_POPATTACKS = 7f;
	public const float MAX_TIME_BETWEEN_POPATTACKS = 14f;
	/// <summary>
	/// rotationSpeed is drawn from the range [-MAX_ROTATE_SPEED, MAX_ROTATE_SPEED), so a planet can
	/// spin either way.
	/// </summary>
	public const float MAX_ROTATE_SPEED = 0.3f;
	/// <summary>
	/// Minimum gap in game time between two auto-pilot launches from this planet's docked list.
	/// </summary>
	public const float TIME_BETWEEN_LAUNCHES = 1.3f;
	public const int NO_PLANETS = 10;				// one more than the 3+3+3 planets CreatePlanetarySystem can give a star
	public const int NUM_PLANET_STAGES = 4;			// habitable levels 0-3: a god at this terraform level can settle any planet
	/// <summary>
	/// Created by SetPlayerPlanet or SetSquishianPlanet and cleared by SetUninhabitedPlanet; most
	/// of the methods below treat null as an unowned planet and skip their work.
	/// </summary>
	protected PlayerPlanet playerPlanet;
	protected ObjectLink	planetStar;
	protected RenderObject	flag;
	private   string	name;
	protected float		maxPopulation;
	/// <summary>
	/// Head and tail of the docked-ship list; both are null when the list is empty and both point
	/// at the same ship when it holds one.
	/// </summary>
	protected Ship	dockedListHead;
	protected Ship	dockedListTail;
	/// <summary>
	/// The attack queue uses the same NextDocked/PreviousDocked fields as the docked list; only its
	/// head fights, one round at a time.
	/// </summary>
	protected Ship attackListHead;
	protected Ship attackListTail;
	/// <summary>
	/// True while a round is pending; its result is stored in bAttackerWins at the start of the
	/// round and applied when attackTimer expires.
	/// </summary>
	private bool  bInAttack;
	private bool  bAttackerWins;
	/// <summary>
	/// Population drained per second during a raid; it is set to 0 for rounds fought between ships.
	/// </summary>
	private float popLossPerSec;
	/// <summary>
	/// Starts at -1, so the first UpdateAttack call opens a round at once.
	/// </summary>
	private float attackTimer;
	/// <summary>
	/// Wave and edge damage is applied in ticks 0.5 seconds apart; this counts down to the next
	/// tick.
	/// </summary>
	private float waveDamageTimer;
	public bool hasAddedHUDToScene = false;
	private float		autoLaunchTimer = 0f;
	private bool		isRenderingBattleInfo;
	private GameObject	battleInfoObj;
	/// <summary>
	/// The planet can be settled once the human god's TerraformLevel is at least this value.
	/// </summary>
	protected int		habitableLevel;
	/// <summary>
	/// Kept between -PI and PI by UpdateRotation.
	/// </summary>
	public float rotationAngle;
	public float rotationSpeed;
	private GameObject planetHUD;
	public PlanetInfoHUDController hudController;
	private Popup hudPopup = null;

	public int forceTint = -1;
	public Vector2 guideDir = new Vector2(0.0f, 0.0f);							// direction the guide must move in to get closer to this planet

	public Ship DockedListHead		{ get { return dockedListHead; }
		set { dockedListHead = value; }	}
	public Ship AttackListHead		{ get { return attackListHead; }
		set { attackListHead = value; }	}

	public ObjectLink PlanetStar	{ get { return planetStar; }
		set { planetStar = value; }	}

	public PlayerPlanet PlayerPlanet	{ get { return playerPlanet; }
		set { playerPlanet = value; }
	}

	public Ship DockedListTail		{ get { return dockedListTail; }
		set { dockedListTail = value; }	}

	public float MaxPopulation				{ get { return maxPopulation; }
		set { maxPopulation = value; }	}

	public float OrbitalDist		{ get { return orbitalDist; }
		set { orbitalDist = value; }	}

	public int HabitableLevel		{ get { return habitableLevel; }
		set { habitableLevel = value; }	}

	public string Name				{ get { return name; }
		set { name = value; }	}

	public Planet() : base()
	{
		speedModifier = 1.0f;
		mass		= 5.0f;
		Type		= ObjectType_Planet;
		maxPopulation = 10000.0f;
		// The name is generated only when the game singleton exists.
		if(game.The)
			name = game.The.NameGenerator.CreatePlanetName(game.GeneralRandom);
		extraProjectileRadius = 1.0f;
		// Level 4 is one past the stages 0-3, so a new planet cannot be settled until something
		// lowers this value.
		habitableLevel = 4;
		planetStar = new ObjectLink(null);
		dockedListHead = dockedListTail = null;
		attackListHead = attackListTail = null;
		bInAttack = false;
		bAttackerWins = false;
		popLossPerSec = 0f;
		// A negative timer means the first siege round starts without delay.
		attackTimer = -1f;
		waveDamageTimer = 0.0f;
		// Example: NextDouble() = 0.25 gives -0.3 + 0.25 * 0.6 = -0.15.
		rotationSpeed = -MAX_ROTATE_SPEED + (float)game.GeneralRandom.NextDouble() * (2 * MAX_ROTATE_SPEED);
		maxEffectZoom = 3.0f;			// default value
		falloffZoom = 2.0f;				// default value
		autoLaunchTimer = 0f;

		forceTint = -1;
	}
	
	~Planet()
	{
		speedModifier = 1.0f;
	}

	/// <summary>
	/// Hands the planet to GOD_HUMAN. It is first removed from any previous god, so it never sits
	/// in two gods' lists. Population starts at 80% of the maximum, e.g. 8000 of 10000, and
	/// LoadObjectData overwrites it afterwards.
	/// </summary>
	public void SetPlayerPlanet()
	{
		RemoveFlag();
		if(ownerGod >= 0)
			game.Gods[ownerGod].RemovePlanet(this);
		ObjectFlags |= ObjFlag_Selectable;
		playerPlanet = new PlayerPlanet();
		playerPlanet.Owner = this;
		game.Gods[God.GOD_HUMAN].AddPlanet(this);
		playerPlanet.RecalculateLevels();
		playerPlanet.Population = (maxPopulation * 0.8f);
	}

	/// <summary>
	/// The flag and the battle-info UI are separate objects, so they are removed along with the
	/// planet's own render object.
	/// </summary>
	public override void RemoveRenderObject()
	{
		RemoveFlag();
		StopReneringBattleInfo();
		base.RemoveRenderObject();
	}

	public override void Destroy(bool bAddParticles)
	{
		// A planet already fading out has been destroyed before; a second call does nothing.
		if(fadeOutTime > 0)
			return;
		RemoveFlag();
		// Each pass destroys the head ship and then unlinks it; RemoveDockedShip moves the head
		// forward, which is what ends the loop.
		while(dockedListHead != null)
		{
			dockedListHead.Destroy(false);
			RemoveDockedShip(dockedListHead);
		}
		// Every queued attacker goes with the planet, unlinked the same way.
		while(attackListHead != null)
		{
			attackListHead.Destroy(false);
			RemoveAttackShip(attackListHead);
		}
		// Only an owned planet reports its loss. The voice depends on who lost it, and the planet
		// is made uninhabited before the base class destroys it.
		if (ownerGod >= 0)
		{
			if (bAddParticles)
			{
				game.CurrentFlowController.PlanetDestroyed(this);
				if(ownerGod == God.GOD_HUMAN)
					SoundManager.The().RequestVoice(SoundManager.VOICE_TAKENOVER);
				else
					SoundManager.The().RequestVoice(SoundManager.VOICE_SQUISHIANSTAKEN);
			}
			SetUninhabitedPlanet();
		}
		base.Destroy(bAddParticles);

	}

	protected override RenderObject CreateRenderObject()
	{
		return new RenderObject_Planet(this);

	}

	/// <summary>
	/// The flag is created on first use and then updated every call.
	/// </summary>
	public void UpdateFlag()
	{
		if(flag == null)
		{
			flag = new RenderObject_Flag(this);
			flag.StartRendering();
		}
		flag.Update();
	}

	/// <summary>
	/// Safe to call repeatedly; it returns early once no flag is left.
	/// </summary>
	public void RemoveFlag()
	{
		if(flag == null)
			return;
		flag.StopRendering();
		flag = null;
	}

	public void SetUninhabitedPlanet()
	{
		RemoveFlag();
		// If the camera or the wheel menu targets this planet, they are cleared so nothing keeps
		// pointing at a planet that can no longer be selected.
		if(game.MainScreen.LookAtObject.Object == this)
		{
			game.MainScreen.LookAtObject = new ObjectLink(null);
			game.MainScreen.CentralWheelMenu = null;
		}
		if(ownerGod >= 0)
			game.Gods[ownerGod].RemovePlanet(this);
		ObjectFlags &= ~ObjFlag_Selectable;
		playerPlanet.Owner = null;
		playerPlanet = null;
		// Cleared after RemovePlanet, which still needs to know which god to remove the planet
		// from.
		ownerGod = -1;
	}

	/// <summary>
	/// Like SetPlayerPlanet but for GOD_ALIEN: population starts at 90% of the maximum, and
	/// RecalculateLevels is not called.
	/// </summary>
	public void SetSquishianPlanet()
	{
		RemoveFlag();
		if(ownerGod >= 0)
			game.Gods[ownerGod].RemovePlanet(this);
		ObjectFlags |= ObjFlag_Selectable;
		playerPlanet = new PlayerPlanet();
		playerPlanet.Owner = this;
		game.Gods[God.GOD_ALIEN].AddPlanet(this);
		playerPlanet.Population = (maxPopulation * 0.9f);
	}

	/// <summary>
	/// Owned planets use their god's colour, planets humans can settle show green, and all others
	/// show a faint blue-grey.
	/// </summary>
	public override Color GetMapColor()
	{
		Color c;
		if(ownerGod >= 0)
			c = game.Gods[ownerGod].MapColour;
		else if(habitableLevel <= game.Gods[God.GOD_HUMAN].TerraformLevel)
			c = new Color(0f, 1f, 0f, 1f);
		else
			c = new Color(0.3f, 0.3f, 0.5f, 0.3f);
		if(mapFlashTimer > 0.0f)
		{
			// A colour whose red channel is above 200/255 is halved before flashing; for example,
			// red 0.9 becomes 0.45.
			if(c.r > 200f / 255f)
			{
				c *= 0.5f;
			}
			c = GetMapFlashColor(c);
		}
		return c;
	}
	/// <summary>
	/// Field order here must match LoadObjectData: base data, scalars, the docked count and ships,
	/// the attacker count and ships, a 0/1 marker plus PlayerPlanet data, and the star index.
	/// </summary>
	public override void SaveObjectData(StringWriter sw)
	{
		base.SaveObjectData(sw);
		HelperFunctions.Write(sw, name);
		HelperFunctions.Write(sw, maxPopulation);
		HelperFunctions.Write(sw, habitableLevel);
		HelperFunctions.Write(sw, bInAttack);
		HelperFunctions.Write(sw, bAttackerWins);
		HelperFunctions.Write(sw, popLossPerSec);
		HelperFunctions.Write(sw, attackTimer);

		// Ships are counted in a first pass because the count has to be written before the ships
		// themselves.
		int count = 0;
		for(Ship dsp = dockedListHead; dsp != null; dsp = dsp.NextDocked)
		{
			count++;
		}
		HelperFunctions.Write(sw, count);
		for(Ship dsp = dockedListHead; dsp != null; dsp = dsp.NextDocked)
		{
			dsp.SaveObjectData(sw);
		}

		count = 0;
		Ship asp;
		for(asp = attackListHead; asp != null; asp = asp.NextDocked)
		{
			count++;
		}
		HelperFunctions.Write(sw, count);
		for(asp = attackListHead; asp != null; asp = asp.NextDocked)
		{
			asp.SaveObjectData(sw);
		}
		if(playerPlanet == null)
		{
			HelperFunctions.Write(sw, 0);
		}
		else
		{
			HelperFunctions.Write(sw, 1);
			playerPlanet.SaveData(sw);
		}
		HelperFunctions.Write(sw, planetStar.Index);
	}

	/// <summary>
	/// Reads the stream in the same order SaveObjectData wrote it. Floats are parsed with the
	/// invariant culture; ints and bools use Convert's defaults.
	/// </summary>
	public override void LoadObjectData(TextReader sr)
	{
		base.LoadObjectData(sr);

		name = sr.ReadLine();
		string str;
		int count;
		str = sr.ReadLine();
		maxPopulation = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
		str = sr.ReadLine();
		habitableLevel = Convert.ToInt32(str);
		str = sr.ReadLine();
		bInAttack = Convert.ToBoolean(str);
		str = sr.ReadLine();
		bAttackerWins = Convert.ToBoolean(str);
		str = sr.ReadLine();
		popLossPerSec = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
		str = sr.ReadLine();
		attackTimer = (float)Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);

		str = sr.ReadLine();
		count = Convert.ToInt32(str);
		for(int i = 0; i < count; i++)
		{
			Ship s = new Ship();
			s.LoadObjectData(sr);
			s.LoadRelativityContent();
			// AddDockedShip copies this planet's current OwnerGod into each restored ship.
			AddDockedShip(s);
		}
		str = sr.ReadLine();
		count = Convert.ToInt32(str);
		for(int i = 0; i < count; i++)
		{
			Ship s = new Ship();
			s.LoadObjectData(sr);
			s.LoadRelativityContent();
			AddAttackShip(s);
		}
		str = sr.ReadLine();
		int flags = Convert.ToInt32(str);
		// The ownerGod value present after the base load decides which setter runs. Its default
		// population is then replaced by PlayerPlanet.LoadData.
		if(flags == 1)
		{
			if(ownerGod == God.GOD_ALIEN)
				SetSquishianPlanet();
			else
				SetPlayerPlanet();
			playerPlanet.LoadData(sr);
		}
		str = sr.ReadLine();
		// Only the index is stored here; FixLinks resolves it to the star later.
		planetStar.Index = Convert.ToInt32(str);
	}
	/// <summary>
	/// In free mode only, and while this level's Einsteinium total is below its cap, finding
	/// resources is rolled with probability planetEChance.
	/// </summary>
	public void CheckPlanetE()
	{
		if (!GameSettings.isFree)
			return;
		
		int earned = PersistentData.GetInt("E_GAIN_THIS_LEVEL", 0);

		if (earned >= FinanceSettings.maxEPerLevel)
			return;

		float chance = FinanceSettings.planetEChance;
		float rand = (float)game.GeneralRandom.NextDouble();
		
		if (rand < chance)
		{
			string message = "You Found Einsteinium on this Planet!";
			
			// Random.Next excludes its upper bound, hence the +1. For example, a minimum of 1 and
			// a maximum of 3 give Next(1, 4), which returns 1 to 3.
			int amountToGain = game.GeneralRandom.Next(FinanceSettings.planetEMin, FinanceSettings.planetEMax + 1);
			
			game.MainScreen.newPopup = new GainedEinsteiniumPopup(message, amountToGain);
			// The game is autosaved before the per-level counter is raised.
			game.The.SaveGame(game.AUTO_SAVE_KEY);
			
			earned += amountToGain;
			PersistentData.SetInt("E_GAIN_THIS_LEVEL", earned);
		}
	}

	public override void CreateExplosion()
	{
		// The 2D position (x, y) maps to world (x, z), with height as the world y.
		Vector3 pos = new Vector3(position.x, height, position.y);
		Vector3 vel = new Vector3(Velocity.x * speedModifier, 0.0f, Velocity.y * speedModifier);
		if (radius > 5.0f)
			Explosion.Create(pos, vel, Explosion.Type.Large);
		else
			Explosion.Create(pos, vel, Explosion.Type.Medium);
	}

	/// <summary>
	/// The star link is resolved first so the planet can register with its star before the base
	/// links are fixed.
	/// </summary>
	public override void FixLinks()
	{
		planetStar.FixLink();
		if(planetStar.AsStar() != null)
		{
			planetStar.AsStar().AddPlanet(this);
		}
		base.FixLinks();
	}
	
	/// <summary>
	/// Example: 2 player ships, 1 bomb and 3 queued builds give 2 + 1 - 3 = 0.
	/// </summary>
	public float GetSelectScore()
	{
		float score = CountDockedShips();
		if(playerPlanet != null)
		{
			score += playerPlanet.NumSpaceTimeBombs;
			score += playerPlanet.NumSpaceTimeWaves;
			score += playerPlanet.NumWormholes;
			score -= playerPlanet.NumBuildQueue;
		}
		return score;
	}
	
	/// <summary>
	/// Only player ships that are not fading out are counted; wormholes, bombs and waves are left
	/// out.
	/// </summary>
	public int CountDockedShips()
	{
		int sum = 0;
		for(Ship it = dockedListHead; it != null; it = it.NextDocked)
		{
			if(it.FadeOutTime <= 0 && it.ShipType == Ship.ShipType_PlayerShip)
				sum++;
		}
		return sum;
	}

	/// <summary>
	/// Appends at the tail. The ship's own NextDocked must already be null, because it is not
	/// cleared here; RemoveAttackShip and RemoveDockedShip both leave it null. The ship also takes
	/// on the planet's owner.
	/// </summary>
	public void AddDockedShip(Ship newobj)
	{
		newobj.StopParticleSystems();
		if(dockedListHead == null)
		{
			dockedListHead = newobj;
			dockedListTail = newobj;
		}
		else
		{
			dockedListTail.NextDocked = newobj;
			newobj.PreviousDocked = dockedListTail;
			dockedListTail = newobj;
		}
		newobj.DockedWith = this;
		newobj.OwnerGod = this.OwnerGod;
		newobj.CreateInfoString();
	}

	/// <summary>
	/// Head and tail are fixed first, then the neighbours are linked to each other, and finally the
	/// ship's own links are cleared so it can join another list.
	/// </summary>
	public void RemoveDockedShip(Ship Ship)
	{
		if(dockedListHead == Ship)
			dockedListHead = Ship.NextDocked;
		if(dockedListTail == Ship)
			dockedListTail = Ship.PreviousDocked;
		if(Ship.NextDocked != null)
			Ship.NextDocked.PreviousDocked = Ship.PreviousDocked;
		if(Ship.PreviousDocked != null)
			Ship.PreviousDocked.NextDocked = Ship.NextDocked;
		Ship.PreviousDocked = null;
		Ship.NextDocked = null;
		Ship.DockedWith = null;
	}

	/// <summary>
	/// Appends to the attack queue. On a human planet each new attacker lowers temporary happiness
	/// by 80 while it is above -120 (for example, -100 becomes -180, but -130 stays as it is) and
	/// flashes the map for 15 seconds.
	/// </summary>
	public void AddAttackShip(Ship newobj)
	{
		if(attackListHead == null)
		{
			attackListHead = newobj;
			attackListTail = newobj;
		}
		else
		{
			attackListTail.NextDocked = newobj;
			newobj.PreviousDocked = attackListTail;
			attackListTail = newobj;
		}
		if(ownerGod == God.GOD_HUMAN)
		{
			if(playerPlanet != null)
			{
				if(playerPlanet.TemporaryHappiness > -120f)
					playerPlanet.TemporaryHappiness -= 80f;
				SoundManager.The().RequestVoice(SoundManager.VOICE_UNDERATTACK);
				playerPlanet.Owner.mapFlashTimer = 15f;
			}
		}
	}

	/// <summary>
	/// Mirrors RemoveDockedShip, but for the attack queue.
	/// </summary>
	public void RemoveAttackShip(Ship Ship)
	{
		if(attackListHead == Ship)
			attackListHead = Ship.NextDocked;
		if(attackListTail == Ship)
			attackListTail = Ship.PreviousDocked;
		if(Ship.NextDocked != null)
			Ship.NextDocked.PreviousDocked = Ship.PreviousDocked;
		if(Ship.PreviousDocked != null)
			Ship.PreviousDocked.NextDocked = Ship.NextDocked;
		Ship.PreviousDocked = null;
		Ship.NextDocked = null;
		Ship.DockedWith = null;
	}

	/// <summary>
	/// Expects at least one queued attacker. The next second drains twice that attacker's take-out
	/// value; for example, 50 gives a drain of 100 per second.
	/// </summary>
	public void RemovedLastDefender()
	{
		float pop = attackListHead.GetMaxPopulationToTakeOut();
		attackTimer = 1f;
		pop *= 2f;
		popLossPerSec = pop / attackTimer;
		bAttackerWins = false;
	}

	/// <summary>
	/// Called when population drops below zero. If no attacker is queued, the loss came from waves
	/// or the map edge, so only the loss is announced.
	/// </summary>
	public void PopulationDestroyed()
	{
		bInAttack = false;
		if(attackListHead == null)
		{
			if(ownerGod == God.GOD_HUMAN)
			{
				SoundManager.The().RequestVoice(SoundManager.VOICE_TAKENOVER);
				mapFlashTimer = 5f;
			}
			else if(ownerGod == God.GOD_ALIEN)
			{
				SoundManager.The().RequestVoice(SoundManager.VOICE_SQUISHIANSTAKEN);
				mapFlashTimer = 5f;
			}
		}
		SetUninhabitedPlanet();
		while(dockedListHead != null)
		{
			dockedListHead.Destroy(false);
			RemoveDockedShip(dockedListHead);
		}
		// When attackers are present, the head attacker's owner takes the planet.
		if(attackListHead != null)
		{
			if(attackListHead.OwnerGod == God.GOD_HUMAN)
			{
				game.CurrentFlowController.PlanetSettled(this, attackListHead);
				SetPlayerPlanet();
				playerPlanet.Population = 100f;
				// Attackers are unlinked before docking, because AddDockedShip expects a ship with
				// no links.
				while(attackListHead != null)
				{
					Ship s = attackListHead;
					RemoveAttackShip(s);
					AddDockedShip(s);
				}
				game.Gods[God.GOD_HUMAN].AddTempHappinessAllPlanets(100f, 150f);
				game.Gods[God.GOD_ALIEN].AddTempHappinessAllPlanets(-100f, 150f);
				SoundManager.The().RequestVoice(SoundManager.VOICE_SETTLED);
				playerPlanet.Owner.mapFlashTimer = 3f;
				CheckPlanetE();
			}
			else if(attackListHead.OwnerGod == God.GOD_ALIEN)
			{
				SetSquishianPlanet();
				playerPlanet.Population = 1f;
				// Alien attackers are absorbed: population becomes 1 plus each attacker's
				// CurrentShield, and the ships are unlinked without being docked.
				while(attackListHead != null)
				{
					playerPlanet.Population += attackListHead.CurrentShield;
					RemoveAttackShip(attackListHead);
				}
				game.Gods[God.GOD_HUMAN].AddTempHappinessAllPlanets(-100f, 150f);
				game.Gods[God.GOD_ALIEN].AddTempHappinessAllPlanets(100f, 150f);
				SoundManager.The().RequestVoice(SoundManager.VOICE_SQUISHIANSTAKEN);
			}
		}
	}

	/// <summary>
	/// Runs the siege. Each time the timer expires, the pending round is settled and a new one
	/// begins. With a defender present, the round is ship against ship. With no defender, it is a
	/// raid on population.
	/// </summary>
	public void UpdateAttack(float elapsedSecs)
	{
		if(playerPlanet == null)
			return;
		if(attackListHead == null)
			return;
		if(mapFlashTimer < 0f)
			mapFlashTimer = 10f;
		// The camera's distance to this battle lowers SoundManager.NearestBattle, which holds the
		// smallest distance reported.
		Vector3 pos3D = game.TheCamera.CameraLookAt - new Vector3(Position.x, 0.0f, Position.y + 15.0f);
		float distToCam = pos3D.magnitude;
		if(distToCam < SoundManager.The().NearestBattle)
			SoundManager.The().NearestBattle = distToCam;
		attackTimer -= elapsedSecs;
		if(attackTimer < 0.0f)
		{
			Ship s;
			if(bInAttack)
			{
				// The defender is the first docked ship that is not a wormhole, bomb or wave.
				s = dockedListHead;
				while((s != null) && ((s.ShipType == Ship.ShipType_Wormhole) || (s.ShipType == Ship.ShipType_Bomb) || (s.ShipType == Ship.ShipType_Wave)))
					s = s.NextDocked;
				// When the attacker lost, the head attacker is unlinked. A raid round also ends
				// this way, because it sets bAttackerWins to false, so each raid uses up one
				// attacker. If none remain, the siege stops.
				if(!bAttackerWins)
				{
					game.CurrentFlowController.ShipDestroyed(attackListHead, false);
					RemoveAttackShip(attackListHead);
					if(attackListHead == null)
					{
						bInAttack = false;
						return;
					}
				}
				else if(s != null)
				{
					game.CurrentFlowController.ShipDestroyed(s, false);
					RemoveDockedShip(s);
					s.Destroy(false);
				}
			}
			s = dockedListHead;
			while((s != null) && ((s.ShipType == Ship.ShipType_Wormhole) || (s.ShipType == Ship.ShipType_Bomb) || (s.ShipType == Ship.ShipType_Wave)))
				   s = s.NextDocked;
			if(s != null)
			{
				float attackScore = attackListHead.GetShipCombatScore();
				float defendScore = s.GetShipCombatScore();
				// The attacker wins with probability attackScore / (attackScore + defendScore);
				// for example, scores of 3 and 1 give 75%.
				float roll = (float)(game.GeneralRandom.NextDouble() * (attackScore + defendScore));
				if(roll < attackScore)
				{
					bAttackerWins = true;
				}
				else
				{
					bAttackerWins = false;
				}
				popLossPerSec = 0f;
				attackTimer = game.GetRandFloat(MIN_TIME_BETWEEN_SHIPATTACKS, MAX_TIME_BETWEEN_SHIPATTACKS);
			}
			else
			{
				bAttackerWins = false;
				// Raid loss is the take-out value times a factor between 0.5 and 1.5, times 0.6
				// with armor plating, divided by the happiness adjustment, and spread over the
				// timer. Example: 100 × 1.0 × 0.6 / 1.5 = 40, and over 10 seconds that is 4 per
				// second.
				float pop = attackListHead.GetMaxPopulationToTakeOut();
				float randomFactor = 0.5f + (float)game.GeneralRandom.NextDouble();
				attackTimer = game.GetRandFloat(MIN_TIME_BETWEEN_POPATTACKS, MAX_TIME_BETWEEN_POPATTACKS);
				pop *= randomFactor;
				if((playerPlanet.BuildFlags[RelativityGame.Build_ArmorPlating] & PlayerPlanet.BuildFlags_Built) != 0)
				{
					pop *= 0.6f;
				}
				pop /= playerPlanet.GetHappinessAdjust();
				popLossPerSec = pop / attackTimer;
			}
			bInAttack = true;
		}
		else
		{
			Ship s = dockedListHead;
			while(s != null && ((s.ShipType == Ship.ShipType_Wormhole) || (s.ShipType == Ship.ShipType_Bomb) || (s.ShipType == Ship.ShipType_Wave)))
				s = s.NextDocked;
			// Between round ends, population drains only during a raid, that is, while no defender
			// remains.
			if(bInAttack && s == null)
			{
				playerPlanet.Population -= elapsedSecs * popLossPerSec;
				if(playerPlanet.Population < 0.0f)
					PopulationDestroyed();
			}
		}
	}

	/// <summary>
	/// The angle is wrapped to within -PI to PI whichever way the planet turns.
	/// </summary>
	public void UpdateRotation(float time)
    {
		rotationAngle += rotationSpeed * time;
		while(rotationAngle > Mathf.PI)
			rotationAngle -= 2 * Mathf.PI;
		while(rotationAngle < -Mathf.PI)
			rotationAngle += 2 * Mathf.PI;
		float c = Mathf.Cos(rotationAngle);
		float s = Mathf.Sin(rotationAngle);
		// The heading is the unit vector at rotationAngle. For example, an angle of 3.3 wraps to
		// 3.3 - 2π ≈ -2.98.
		ForwardsDirection = new Vector2(c, s);
    }
	
	/// <summary>
	/// The battle-info UI is hidden while the game is paused and rebuilt by RenderBattleInfo
	/// afterwards.
	/// </summary>
	public override void PausedUpdate()
	{
		StopReneringBattleInfo();
	}
	
	public override void Update(RelativityObject objectListHead, float gameTime)
	{
		float elapsedSecs = gameTime;
		// Owned planets are updated by their god. Settleable, unowned planets inside the drawn
		// area advance habitableParticleTimer, which is stepped down by habitableParticleRate
		// until it reaches zero or below.
		if(ownerGod >= 0)
			game.Gods[ownerGod].UpdatePlanet(this, gameTime);
		else if(habitableLevel <= game.Gods[God.GOD_HUMAN].TerraformLevel)
		{
			Vector2 boundMin = game.MainScreen.DrawMin();
			Vector2 boundMax = game.MainScreen.DrawMax();
			if((position.x > boundMin.x) && (position.x < boundMax.x) &&
				(position.y > boundMin.y) && (position.y < boundMax.y))
			{
				habitableParticleTimer += elapsedSecs;
				while(habitableParticleTimer > 0)
				{
					habitableParticleTimer -= habitableParticleRate;
				}
			}
		}
		if(attackListHead != null && fadeOutTime <= 0)
		{
			UpdateAttack(gameTime);
			RenderBattleInfo();
		}
		else
		{
			if(isRenderingBattleInfo)
				StopReneringBattleInfo();
		}
		// The distance is measured from the object this planet orbits; a planet with nothing to
		// orbit counts as distance 0.
		float distFromCenter = 0.0f;
		if(orbits.Object != null)
		{
			Vector2 centerOffset = orbits.Object.Position - this.position;
			distFromCenter = centerOffset.magnitude;
		}
		// Damage applies when the wave is higher than 0.5, when the planet is more than 250 from
		// its orbit centre, or under the quick win/death settings.
		if(waveHeight > 0.5f || distFromCenter > 250.0f || (game.QUICK_WIN && ownerGod == God.GOD_ALIEN) || (game.QUICK_DEATH && ownerGod == God.GOD_HUMAN))
		{
			if(playerPlanet != null)
			{
				if(waveDamageTimer > 0.0f)
				{
					waveDamageTimer -= elapsedSecs;
				}
				else
				{
					waveDamageTimer = 0.5f;
					float lastPop = playerPlanet.Population;
					if(this.waveHeight > 0.5f)
					{
						// Example: a wave height of 3 removes (3 - 0.5) × 40 = 100 per tick.
						// Without a wave, a flat 40 is removed.
						playerPlanet.Population -= (waveHeight - 0.5f) * 40;
					}
					else
					{
						playerPlanet.Population -= 40f;
					}
					if(game.QUICK_WIN && ownerGod == God.GOD_ALIEN)
						playerPlanet.Population -= 200.0f;
					if(game.QUICK_DEATH && ownerGod == God.GOD_HUMAN)
						playerPlanet.Population -= 5.0f;
					if(distFromCenter > 250.0f)
					{
						float overEdgeDist = distFromCenter - 250;
						// Uses only this frame's elapsed time. Example: 10 units past the edge at
						// 0.016 seconds removes 0.016 × (200 + 100) = 4.8.
						playerPlanet.Population -= elapsedSecs * (200 + overEdgeDist * overEdgeDist);
						if(playerPlanet.Population < 0.0f)
						{
							this.Destroy(true);
							return;
						}
					}
					Vector3 screenPos = Camera.main.WorldToViewportPoint(this.Position3D);
					// The population popup is shown only when the planet lies in front of the
					// camera and inside the viewport.
					bool onScreen = screenPos.z > 0 && screenPos.x > 0 && screenPos.x < 1 && screenPos.y > 0 && screenPos.y < 1;
					if(onScreen)
					{
						PopulationChangePopup newPopup = new PopulationChangePopup(this, lastPop, playerPlanet.Population, 0.5f);
						game.MainScreen.AddNewPopup(newPopup);
					}
					if(playerPlanet.Population < 0)
						PopulationDestroyed();
					if(ownerGod == God.GOD_HUMAN && waveHeight > 5f)
					{
						SoundManager.The().RequestVoice(SoundManager.VOICE_WAVE);
						mapFlashTimer = 3f;
					}
				}
			}
		}
		// Once one docked ship reports a launch, the timer resets. The && then skips the check for
		// the remaining ships until 1.3 seconds have passed.
		if(autoLaunchTimer >= 0)
			autoLaunchTimer -= gameTime;
		if(dockedListHead != null)
		{
			for(Ship s = dockedListHead; s != null; s = s.NextDocked)
			{
				// Docked ships ride along with the planet, offset by its radius.
				s.Position = this.Position + new Vector2(0, radius);
				if(autoLaunchTimer <= 0 && s.CheckForAutoPilotLaunch())
				{
					autoLaunchTimer = TIME_BETWEEN_LAUNCHES;
				}
			}
		}

		// Runs after the docked ships are placed, and before the auto-defences act.
		base.Update(objectListHead, gameTime);
		if(playerPlanet != null)
		{
			playerPlanet.UpdateAutoDefences(gameTime);
		}
		bool terraformInProgress = false;
		// The habitable particle effect shows only for unowned, settleable planets within 250 of
		// the camera's look-at point.
		if(ownerGod < 0 && habitableLevel <= game.Gods[God.GOD_HUMAN].TerraformLevel)
		{
			Vector2 lookAt = new Vector2(game.TheCamera.CameraLookAt.x, game.TheCamera.CameraLookAt.z);
			if((lookAt - position).magnitude < 250f)
				terraformInProgress = true;
		}
		if(renderObj != null)
		{
			GameObject particleObj = renderObj.SetParticleSystem(terraformInProgress ? ParticleSystemType.HabitablePlanet : ParticleSystemType.None, 0);
			if(particleObj != null)
			{
				// 2·√(r²/2) equals r·√2; for example, a radius of 10 gives a diameter of about
				// 14.14 and a scale of 1.414.
				float diamCurrent = 2.0f * Mathf.Sqrt(Radius * Radius / 2.0f);
				float scale = diamCurrent / 10.0f;
				particleObj.transform.localScale = new Vector3(scale, scale, scale);
			}
		}

		UpdateRotation(gameTime);

		if (this.hudController != null)
        {
			UpdateHUD();
        }

		if (this.hudPopup != null)
        {
			this.hudPopup.planet = this;
        }
	}

    public void UpdateHUD()
    {
		// Thresholds are checked from highest to lowest with a strict >, and the first one
		// exceeded sets the indicator. Unowned planets keep population 0 and leave the sidebar
		// unchanged.
		int happinessIndicator = 0;
		float happiness = 300f;
		int population = 0;
		if (this.playerPlanet != null)
		{
			happiness = this.playerPlanet.Happiness;
			population = (int)this.playerPlanet.Population;
			this.hudController.SetSidebarValues(this.CountDockedShips(), this.playerPlanet.NumSpaceTimeBombs, this.playerPlanet.NumSpaceTimeWaves, this.playerPlanet.NumWormholes, this.playerPlanet.NumBuildQueue);
		}

		// A GOD_ALIEN planet always shows the top indicator regardless of happiness. Unowned
		// planets default to happiness 300, which shows indicator 2.
		if (this.OwnerGod == God.GOD_ALIEN)
		{
			happinessIndicator = 5;
		} else if (happiness > PlayerPlanet.HAPPINESS_LEVEL_HIGH)
        {
			happinessIndicator = 4;
        } else if (happiness > PlayerPlanet.HAPPINESS_LEVEL_MEDHIGH)
        {
			happinessIndicator = 3;
        } else if (happiness > PlayerPlanet.HAPPINESS_LEVEL_MED)
        {
			happinessIndicator = 2;
        } else if (happiness > PlayerPlanet.HAPPINESS_LEVEL_MEDLOW)
        {
			happinessIndicator = 1;
        } else
        {
			happinessIndicator = 0;
        }

		this.hudController.SetHappiness(happinessIndicator);
		this.hudController.SetName(this.Name);
		this.hudController.SetPopulation(population);
		this.hudController.SetExtraInfo(this);
	}

	/// <summary>
	/// Moves the popup and controller to this planet and clears them on the source planet, so only
	/// one planet holds them at a time.
	/// </summary>
	public void TransferControlOfHUD(Planet fromPlanet)
    {
		this.hasAddedHUDToScene = true;
		this.hudPopup = fromPlanet.hudPopup;
		this.hudController = fromPlanet.hudController;
		fromPlanet.hudPopup = null;
		fromPlanet.hudController = null;
    }
	
	public void RenderBattleInfo()
	{
		// The UI is removed whenever the planet is unowned, has no attackers, or a wheel menu or a
		// screen flag hides the HUD.
		if(playerPlanet == null || attackListHead == null || (game.MainScreen.CentralWheelMenu != null) || (game.MainScreen.Flags & RelativityScreen.Flag_DontRenderShipHUD) != 0)
		{
			StopReneringBattleInfo();
			return;
		}
		// The prefab is instantiated under the UI root only while no battle-info UI is active.
		if(!isRenderingBattleInfo)
		{
			GameObject obj = UnityEngine.Object.Instantiate(UIPrefabReference.Instance.BattleInfo) as GameObject;
			if(obj != null)
			{
				obj.transform.parent = UIRootSingleton.Root;
				battleInfoObj = obj;
				BattleInfoController dc = obj.GetComponent<BattleInfoController>();
				if(dc != null)
				{
					dc.SetPlanet(renderObj);
					isRenderingBattleInfo = true;
				}
			}
		}
		bool defender = false;
		bool defenderWins = false;
		bool attackerWins = false;
		Ship s = dockedListHead;
		while((s != null) && ((s.ShipType == Ship.ShipType_Wormhole) || (s.ShipType == Ship.ShipType_Bomb) || (s.ShipType == Ship.ShipType_Wave)))
			s = s.NextDocked;

		if(s != null)
		{
			defender = true;
			// When the round about to end (less than 2 seconds left) is an attacker win, the
			// defender's right-hand slot shows an explosion.
			if(attackTimer < 2 && bInAttack && bAttackerWins)
				defenderWins = true;
		}
		// When the round about to end is an attacker loss, the attacker's left-hand slot shows an
		// explosion.
		if(attackTimer < 2 && bInAttack && !bAttackerWins)
			attackerWins = true;
		bool squishian = false;
		if(ownerGod == God.GOD_ALIEN)
		   squishian = true;
		if(battleInfoObj != null)
		{
			BattleInfoController dc = battleInfoObj.GetComponent<BattleInfoController>();
			if(dc != null)
			{
				if(defenderWins)
				{
					dc.SetRightImage("explosion_battle_icon", false);
				}
				else if(defender)
				{
					if(squishian)
						dc.SetRightImage("squishian_battle_icon", false);
					else
						dc.SetRightImage("ship_battle_icon", false);
				}
				else
				{
					// With no defender left, the right-hand slot shows the planet's population as
					// text instead of an icon.
					dc.SetRightImage("" + (int)playerPlanet.Population , true);
				}
				if(attackerWins)
				{
					dc.SetLeftImage("explosion_battle_icon");
				}
				else
				{
					// On an alien planet the attackers are shown with the ship icon; on any other
					// planet they get the squishian icon.
					if(squishian)
						dc.SetLeftImage("ship_battle_icon");
					else
						dc.SetLeftImage("squishian_battle_icon");
				}
			}
		}
	}
	
    public void UpdateFixedUIHUD()
    {
        if (hudPopup != null)
        {
            hudPopup.Update(Time.time);			
        }
	}
	
	public void RenderSelectedHUD()
	{
		// The popup type depends on whether GOD_HUMAN holds the planet. It is created once and
		// reused until StopRenderSelectedHUD removes it.
		if(hudPopup == null)
		{
			if(OwnerGod == God.GOD_HUMAN)
				hudPopup = new PlanetHUDPopup(this);
			else
				hudPopup = new OtherPlanetHUDPopup(this);

			// The controller comes from the new popup; UpdateHUD relies on it not being null.
			hudController = this.hudPopup.PopupController as PlanetInfoHUDController;
			hasAddedHUDToScene = true;
			UpdateHUD();
		}
		
		// Re-adds a popup that is still held but has been marked as not in the scene.
		if(!hasAddedHUDToScene)
		{
			hudPopup.AddToScene();
			hasAddedHUDToScene = true;
			UpdateHUD();
		}
	}

	public void StopRenderSelectedHUD(bool fullRemoval)
	{
		// Tear-down happens only when the popup is active and has been added; otherwise the
		// references are kept.
		if(hudPopup != null && hudPopup.IsActive() && hasAddedHUDToScene)
		{
			hudPopup.Destroy(false);
			hudPopup = null;
			hudController = null;
			hasAddedHUDToScene = false;
		}
	}

	private void StopReneringBattleInfo()
	{
		if(battleInfoObj != null)
		{
		
			UnityEngine.Object.Destroy(battleInfoObj);
		}
		// Clearing the flag makes the next RenderBattleInfo call instantiate a fresh UI object.
		isRenderingBattleInfo = false;
	}

}
