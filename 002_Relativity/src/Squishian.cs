/*
 * Drives the computer-controlled alien side from tiers of tuning values loaded by LoadAIInfo.
 * CheckCurrentAI picks the active tier, currentAIInfo, from the human population or the time
 * played, and every other method reads that tier. Update alternates between attack waves and
 * pauses on a countdown. UpdatePlanet breeds a planet's population and, once the planet is full
 * during an attack wave, spends population to launch a ship, a defence drone, a pair of wormholes
 * or a spacetime wave at a planet chosen by ChooseTargetPlanet. With no tiers loaded, planets
 * neither breed nor launch.
 */
using System;
using UnityEngine;
using System.IO;
using System.Globalization;

	
	
	public class Squishian:God
	{
		/// <summary>
		/// Tiers are kept in ascending UPPER_LIMIT order; CheckCurrentAI takes the first tier whose
		/// limit exceeds the tested value.
		/// </summary>
		protected SquishianAIInfo[] aIInfo;
		protected int numAIInfos;
		
		/// <summary>
		/// Copied to each planet in AddPlanet. Above 0 it allows defence drones and high-tech
		/// attack ships, and SQUISHIANTECH_FULL_SPAWN also allows wormholes and waves.
		/// </summary>
		protected int techLevel;
		
		protected int currentAIInfo;
		
		/// <summary>
		/// One of the PARAMETER_ values. Any other value leaves the tested value at 0, which
		/// selects the first tier whose limit is above 0, or else the last tier.
		/// </summary>
		protected int parameterToTestOn;
		
		
		/// <summary>
		/// Ship kinds are numbered below 3 because UpdatePlanet sends every spawnType &lt; 3 down
		/// the ship-building path, so any renumbering must keep that split.
		/// </summary>
		protected const int SPAWNTYPE_SPAWN = 0;
		protected const int SPAWNTYPE_ATTACK = 1;
		protected const int SPAWNTYPE_DEFENCE = 2;
		protected const int SPAWNTYPE_WORMHOLE = 3;
		protected const int SPAWNTYPE_WAVE = 4;
		
		protected const int PARAMETER_TOTALPOP = 0;
		protected const int PARAMETER_TIME = 1;
		
		
		/// <summary>
		/// Toggled by Update when attackWaveRemaining runs out; planets only launch while it is
		/// true. The first toggle comes after 10 seconds, or after TIME_BETWEEN_WAVES once
		/// LoadAIInfo has run.
		/// </summary>
		protected bool inAttackWave;
		
		protected float attackWaveRemaining;
		
		
		
		public Squishian()
		{
			// Squishian Colour is Magnta
			MapColour = new Color(1.0f, 0.0f, 1.0f, 1.0f);
			
			flagColour = new Vector3(0.6f, 0.0f, 0.6f);
			
			type = TYPE_SQUISHIAN;
			
			aIInfo = null;
			
			numAIInfos = 0;
			
			currentAIInfo = 0;
			
			parameterToTestOn = 0;
			
			techLevel = 0;
			
			TerraformLevel = Planet.NUM_PLANET_STAGES;
			
			inAttackWave = false;
			attackWaveRemaining = 10.0f;
		}
		
		public bool InAttackWave
		{
			get{return inAttackWave;}
			set{inAttackWave = value;}
		}
		
		public int NumAIInfos
		{
			get{return numAIInfos;}
			set{numAIInfos = value;}
		}
		
		public int TechLevel
		{
			get{return techLevel;}
			set{techLevel = value;}
		}
		
		public SquishianAIInfo[] AIInfo
		{
			get{return aIInfo;}
			set{aIInfo = value;}
		}
		
		public float AttackWaveRemaining
		{
			get{return attackWaveRemaining;}
			set{attackWaveRemaining = value;}
		}
		
		
		
		
		public override void AddPlanet(Planet plan)
		{
			base.AddPlanet(plan);
			
			// The defence level follows techLevel but is capped at 1, so techLevel 2 gives
			// SquishianTechLevel 2 and PlanetDefenceLevel 1.
			plan.PlayerPlanet.SquishianTechLevel = techLevel;
			plan.PlayerPlanet.PlanetDefenceLevel = techLevel;
			
			if(plan.PlayerPlanet.PlanetDefenceLevel > 1)
			{
				plan.PlayerPlanet.PlanetDefenceLevel = 1;
			}
			
			plan.CheckRadius = 160.0f;
		}
		
		public void SetNumberAIInfos(int no)
		{
			// Replaces any existing tiers with fresh ones holding default values.
			aIInfo = new SquishianAIInfo[no];
			for(int i=0;i<no;i++)
			{
				aIInfo[i] = new SquishianAIInfo();
			}
			
			numAIInfos = no;
		}
		
		public void CheckCurrentAI()
		{
			// Without a flow controller or with no tiers, currentAIInfo keeps its previous value.
			if(game.CurrentFlowController == null)
			{
				return;
			}
			
			if(numAIInfos < 1)
			{
				return;
			}
			
			int i;
			float currentValue = 0;
			
			switch(parameterToTestOn)
			{

				case PARAMETER_TOTALPOP:
				{
					currentValue = game.Gods[GOD_HUMAN].GetTotalPopulation();
					break;
				}
				case PARAMETER_TIME:
				{
					currentValue = game.CurrentFlowController.TimePlayed;
					break;
				}
				
				default:
					break;
			}
			
			// The last tier is the fallback, and its UPPER_LIMIT is never compared. With limits
			// 1000 and 5000 on the first two of three tiers, a population of 3000 picks tier 1 and
			// 7000 picks tier 2.
			currentAIInfo = numAIInfos-1;
			
			for(i=0;i<numAIInfos-1;i++)
			{
				if(currentValue < aIInfo[i].UPPER_LIMIT)
				{
					currentAIInfo = i;
					break;
				}
			}
			
		}
	
		public void LoadAIInfo(string fileName)
		{
			StreamReader sr = TextAssetStreamReader.Create(fileName);
			
			if(sr != null)
			{
				string curLine;
				
				int i;
				
				// The file is made of label/value pairs: each value follows one label line, except
				// UPPER_LIMIT, which follows two. The header gives the parameter to test, the tech
				// level and the tier count. Each tier then lists sixteen values in the order read
				// below, which differs from the field order of SquishianAIInfo.
				curLine = sr.ReadLine();// Start of parameter to test on
				curLine = sr.ReadLine();
				
				parameterToTestOn=Convert.ToInt32(curLine);
				
				curLine = sr.ReadLine();// Start of tec
				curLine = sr.ReadLine();
				
				techLevel = Convert.ToInt32(curLine);
				
				curLine = sr.ReadLine();// Start of number of AI infos
				curLine = sr.ReadLine();
				
				numAIInfos = Convert.ToInt32(curLine);
				
				// SetNumberAIInfos resets every tier to defaults before the loop overwrites them.
				SetNumberAIInfos(numAIInfos);
				
				for(i=0;i<numAIInfos;i++)
				{
					curLine = sr.ReadLine();// Start of upper limit
					
					curLine = sr.ReadLine();
					curLine = sr.ReadLine();
					
					aIInfo[i].UPPER_LIMIT = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
				
					curLine = sr.ReadLine();// Start of breed rate
					curLine = sr.ReadLine();
				
				
					aIInfo[i].BREED_RATE = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
				
				
					curLine = sr.ReadLine();// Start of max total breed rate
					curLine = sr.ReadLine();
				
					aIInfo[i].MAX_TOTAL_BREED_RATE = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
				
					curLine = sr.ReadLine();
					curLine = sr.ReadLine();
				
					aIInfo[i].SPAWN_SIZE = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
				
					curLine = sr.ReadLine();
					curLine = sr.ReadLine();
				
					aIInfo[i].MAX_DEFENCE_DRONES = Convert.ToInt32(curLine);
				
					curLine = sr.ReadLine();// Start of DroneSpawn
					curLine = sr.ReadLine();
				
				
					aIInfo[i].PERC_ATTACK = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
				
					curLine = sr.ReadLine();
					curLine = sr.ReadLine();
				
				
					aIInfo[i].PERC_HIGHESTPOP = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
				
				
					curLine = sr.ReadLine();
					curLine = sr.ReadLine();
				
				
					aIInfo[i].PERC_NEAREST = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
				
				
					curLine = sr.ReadLine();
					curLine = sr.ReadLine();
				
				
					aIInfo[i].PERC_DEFENCE = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
				
				
					curLine = sr.ReadLine();
					curLine = sr.ReadLine();
				
				
					aIInfo[i].PERC_HIGHTECH = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
					
					curLine = sr.ReadLine();
					curLine = sr.ReadLine();
				
				
					aIInfo[i].PERC_WORMHOLE = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
				
					curLine = sr.ReadLine();
					curLine = sr.ReadLine();
				
				
					aIInfo[i].PERC_WAVE = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
				
				
					curLine = sr.ReadLine();
					curLine = sr.ReadLine();
				
					aIInfo[i].MAX_DEFENCE_WORMHOLES = Convert.ToInt32(curLine);
					
					curLine = sr.ReadLine();
					curLine = sr.ReadLine();
				
					aIInfo[i].WAVE_MISS = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
					
					curLine = sr.ReadLine();
					curLine = sr.ReadLine();
				
					aIInfo[i].ATTACK_WAVE_TIME = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
					
					curLine = sr.ReadLine();
					curLine = sr.ReadLine();
				
					aIInfo[i].TIME_BETWEEN_WAVES = (float)Convert.ToDouble(curLine, CultureInfo.InvariantCulture);
				}
			}
			
			// Picks the tier first, so the pause timer below comes from the tier that applies now.
			CheckCurrentAI();
			
			// The god at GOD_ALIEN is cast to Squishian and its wave state reset to a pause. Then
			// the flow controller is told the tier data is ready.
			Squishian s = (Squishian)game.Gods[GOD_ALIEN];
			s.InAttackWave = false;
			s.AttackWaveRemaining = aIInfo[currentAIInfo].TIME_BETWEEN_WAVES;
			
			game.CurrentFlowController.AIInfoLoaded(s);
		}
		
		public Planet ChooseTargetPlanet(Planet fromPlanet)
		{
			// Each random draw is conditional on the one before. With PERC_ATTACK 0.8 and
			// PERC_HIGHESTPOP 0.5, 40% of calls target the most populous human planet. Draws fall
			// in [0,1), so 1.0 always passes and 0.0 never does.
			float rand = (float)game.GeneralRandom.NextDouble();
			
			Planet targetPlanet = null;
			
			if(rand < aIInfo[currentAIInfo].PERC_ATTACK)
			{
				// Attack Human Planets
				
				float rand2 = (float)game.GeneralRandom.NextDouble();
				
				if(rand2 < aIInfo[currentAIInfo].PERC_HIGHESTPOP)
				{
					// These branches index Planets[0] of GOD_HUMAN, so the human side must own at
					// least one planet.
					targetPlanet = game.Gods[GOD_HUMAN].Planets[0];
				
					// The strict comparison keeps the earliest planet on ties.
					for(int i=1;i<game.Gods[GOD_HUMAN].NumPlanets;i++)
					{
						if(game.Gods[GOD_HUMAN].Planets[i].PlayerPlanet.Population > targetPlanet.PlayerPlanet.Population)
						{
							targetPlanet = game.Gods[GOD_HUMAN].Planets[i];
						}
					}
				}
				else
				{
					float rand3 = (float)game.GeneralRandom.NextDouble();
					
					if(rand3 < aIInfo[currentAIInfo].PERC_NEAREST)
					{
						targetPlanet = game.Gods[GOD_HUMAN].Planets[0];
						
						float nearestDist = (targetPlanet.Position-fromPlanet.Position).magnitude;
					
						for(int i=1;i<game.Gods[GOD_HUMAN].NumPlanets;i++)
						{
							Planet plan = game.Gods[GOD_HUMAN].Planets[i];
							
							
							float distPlanet = (plan.Position-fromPlanet.Position).magnitude;
							
							if(distPlanet < nearestDist)
							{
								targetPlanet = plan;
								
								nearestDist = distPlanet;
							}
						}
					}
					else
					{
						// Next excludes its upper bound, so this picks any index from 0 to
						// NumPlanets - 1.
						int index = game.GeneralRandom.Next(0,game.Gods[GOD_HUMAN].NumPlanets);
						targetPlanet = game.Gods[GOD_HUMAN].Planets[index];
					}
				}
				
			}
			else
			{
				// Attack aliens, whatever happens they'll attack the nearest
				float distSqr = 1000000000.0f;
			
				// The search starts from a squared distance of 1e9, so only non-alien planets
				// within about 31623 units qualify. If none do, null is returned.
				for(RelativityObject obj = game.TheGalaxy.HeavyObjectListHead; obj != null; obj = obj.Next)
				{
					if(obj.Type == RelativityObject.ObjectType_Planet)
					{
						Planet plan = (Planet)obj;
					
						Vector2 sep = plan.Position - fromPlanet.Position;
						float distPlanet = sep.sqrMagnitude;
						
						if(plan.OwnerGod != GOD_ALIEN && distPlanet < distSqr)
						{
							distSqr = distPlanet;
							targetPlanet = plan;
						}
					}
				}
			}
			
				
			
			return targetPlanet;
		}
		

		public override void Update(float gameTime)
		{
			
			
			float dt = gameTime;
			
			// Time past zero is discarded when the timer reloads. Without tiers the timer keeps
			// falling and nothing toggles.
			attackWaveRemaining -= dt;
			if(attackWaveRemaining < 0.0f && numAIInfos > 0)
			{
				inAttackWave = !inAttackWave;
				if(inAttackWave)
				{
					attackWaveRemaining = aIInfo[currentAIInfo].ATTACK_WAVE_TIME;
				}
				else
				{
					attackWaveRemaining = aIInfo[currentAIInfo].TIME_BETWEEN_WAVES;
				}
			}
			
			
			
			// The tier is rechecked every frame, so a new tier's timings take effect at the next
			// toggle.
			CheckCurrentAI();
			
			base.Update(gameTime);
		}
		
		
		public override void UpdatePlanet(Planet plan, float gameTime)
		{
			if(numAIInfos < 1)
			{
				return;
			}
			
			PlayerPlanet playerPlan = plan.PlayerPlanet;
			
			
			float dt = gameTime;
			
			
			
			if(playerPlan.LaunchWait > 0.0f)
			{
				playerPlan.LaunchWait -= dt;
			}
			
			if(playerPlan != null)
			{
				// Breeds unless the planet is full, an attack wave is on and no launch wait
				// remains. The rate is the lesser of BREED_RATE and this planet's share of
				// MAX_TOTAL_BREED_RATE, both scaled by difficulty. With 20, 100 and 8 alien
				// planets the share of 12.5 wins; with 4 planets, BREED_RATE 20 wins. Population
				// is not clamped here, but it is reset to MaxPopulation before a launch.
				if(playerPlan.Population < plan.MaxPopulation || !inAttackWave || playerPlan.LaunchWait > 0.0f)
				{
					float breedRate = aIInfo[currentAIInfo].BREED_RATE;
				
					breedRate *= GameSettings.difficultyMod;
					
					float maxTotalBreedRate = aIInfo[currentAIInfo].MAX_TOTAL_BREED_RATE / game.Gods[GOD_ALIEN].NumPlanets;
					
					maxTotalBreedRate *= GameSettings.difficultyMod;
					
					if(maxTotalBreedRate < breedRate)
					{
						breedRate = maxTotalBreedRate;
					}
					
					playerPlan.Population += dt * breedRate;
					
				}
				else
				{
					
					int spawnType = SPAWNTYPE_SPAWN;
					
					// Only full-spawn tech can choose wormholes or waves. The wave draw comes
					// second, so it overrides a wormhole choice.
					if(techLevel == SQUISHIANTECH_FULL_SPAWN)
					{
						float rand = (float)game.GeneralRandom.NextDouble();
					
						if(game.Gods[GOD_ALIEN].NumDefenceWormholes < aIInfo[currentAIInfo].MAX_DEFENCE_WORMHOLES &&
							rand < aIInfo[currentAIInfo].PERC_WORMHOLE)
						{
							spawnType = SPAWNTYPE_WORMHOLE;
						}
					
						float rand2 = (float)game.GeneralRandom.NextDouble();
					
						if(rand2 < aIInfo[currentAIInfo].PERC_WAVE)
						{
							spawnType = SPAWNTYPE_WAVE;
						}
					}
				
				
					// Now work out if it should be normal or defensive spawn
					
					if(techLevel > 0 && spawnType == SPAWNTYPE_SPAWN)
					{
						float rand1 = (float)game.GeneralRandom.NextDouble();
					
						// Check if there are any humans close
						Planet humanPlan = game.Gods[GOD_HUMAN].Planets[0];
					
						float nearestHumanDist = (humanPlan.Position - plan.Position).magnitude;
					
						for(int i=1;i<game.Gods[GOD_HUMAN].NumPlanets;i++)
						{
							humanPlan = game.Gods[GOD_HUMAN].Planets[i];
							
							float distHuman = (humanPlan.Position - plan.Position).magnitude;
							
							if(distHuman < nearestHumanDist)
							{
								nearestHumanDist = distHuman;
							}
						}
							
						// A defence drone needs room under the drone cap, a passing PERC_DEFENCE
						// draw and no human planet within 160 units. Otherwise PERC_HIGHTECH
						// decides between an attack ship and a plain spawn.
						if(game.Gods[GOD_ALIEN].NumDefenceDrones < aIInfo[currentAIInfo].MAX_DEFENCE_DRONES &&
							rand1 < aIInfo[currentAIInfo].PERC_DEFENCE && nearestHumanDist > 160.0f)
						{
							spawnType = SPAWNTYPE_DEFENCE;
						}
						else
						{
							float rand2 = (float)game.GeneralRandom.NextDouble();
					
							if(rand2 < aIInfo[currentAIInfo].PERC_HIGHTECH)
							{
								spawnType = SPAWNTYPE_ATTACK;
							}
						}
					}
				
				
					// Spawn Something
					playerPlan.Population = plan.MaxPopulation;
				
					Planet targetPlanet = ChooseTargetPlanet(plan);
					
					// With no target the planet stays full and no LaunchWait is set, so it tries
					// again on the next update.
					if(targetPlanet == null)
					{
						return;
					}
				
					Vector2 shipDir = targetPlanet.Position - plan.Position;
					shipDir.Normalize();
				
				
					if(spawnType < 3)
					{
						float spawnSize = aIInfo[currentAIInfo].SPAWN_SIZE;
				
						Ship newShip = new Ship();
					
						newShip.TargetSpeed = 15.0f;
				
						newShip.EnginesLevel = 1;
						newShip.EnginePower = 100.0f;
				
						if(spawnType == SPAWNTYPE_ATTACK)
				
						{
							newShip.LaserPower = 240.0f;
							newShip.TimeBetweenShots = 1.2f;
							newShip.EnginePower = 120.0f;
						}
						else if(spawnType == SPAWNTYPE_DEFENCE)
						{
							newShip.LaserPower = 240.0f;
							newShip.TimeBetweenShots = 1.2f;
							newShip.EnginePower = 120.0f;
					
							// Defence drones carry a fixed 500 shield instead of SPAWN_SIZE and
							// count toward MAX_DEFENCE_DRONES.
							spawnSize = 500.0f;
					
							newShip.LasersLevel = 2;
						
							game.Gods[GOD_ALIEN].NumDefenceDrones ++;
						}
				
						newShip.MaxEntryVelocityPerPower = 10000.0f;
						
						// Next(0,5) picks one of five models, with suffixes 0 to 4.
						newShip.modelName = "Models/SquishianShips/Squishian" + game.GeneralRandom.Next(0,5);
						newShip.TextureName = "Models/SquishianShips/Textures/alotech_elements_c";
						newShip.isModel = true;
					
						newShip.Radius = 2.5f;
				
						newShip.CurrentShield = spawnSize;
				
						newShip.OwnerGod = plan.OwnerGod;
				
						newShip.FuelCapacity = 10000000.0f;
						newShip.Fuel = 10000000.0f;
						newShip.FuelConsumptionPerSec = 0.0f;
						newShip.TimeRemaining = 10000000.0f;
						newShip.TimeSpan = 10000000.0f;
				
						newShip.OnAutoPilot = true;
						
						newShip.LoadRelativityContent();
				
						if(spawnType == SPAWNTYPE_DEFENCE)
						{
							// Get direction from central star
							Vector2 offset = plan.Position-plan.PlanetStar.Object.Position;
							offset.Normalize();
					
							// The drone parks 5 to 20 units beyond the planet on the line out from
							// its star, with an empty target link.
							newShip.TargetPos = plan.Position + offset*(5.0f+(float)game.GeneralRandom.NextDouble()*15.0f);
							newShip.TargetPlanet = new ObjectLink(null);
						}
						else
						{
							newShip.TargetPlanet = new ObjectLink(targetPlanet);
						}
						
						newShip.Velocity = shipDir;
						// Starts just outside both bodies, at 1.2 times their combined radii from
						// the planet's centre; a planet of radius 5 and a ship of 2.5 give 9
						// units. Launch speed is 10 along shipDir plus the planet's own velocity.
						newShip.Position = plan.Position + newShip.Velocity*1.2f*(plan.Radius+newShip.Radius);
			
						newShip.LaunchedPos = newShip.Position;
						
						newShip.Velocity *= 10.0f;
						
						
				
						newShip.Velocity += plan.Velocity;
						
						game.TheGalaxy.AddHeavyObject(newShip);
				
						newShip.CalculateHeightAndAccel(game.TheGalaxy.HeavyObjectListHead);
				
						// Population drops by the shield given to the ship, and LaunchWait holds
						// the planet for 1.5 seconds before it can launch again.
						playerPlan.Population -= spawnSize;
						
						playerPlan.LaunchWait = 1.5f;
					}
					else if(spawnType == SPAWNTYPE_WORMHOLE)
					{
						
						// This god's count goes up, while the cap check above reads the god at
						// GOD_ALIEN.
						NumDefenceWormholes ++;
						
						
						int index = game.GeneralRandom.Next(0,game.Gods[GOD_HUMAN].NumPlanets);
						targetPlanet = game.Gods[GOD_HUMAN].Planets[index];
				
						
				
				
						shipDir = targetPlanet.Position - plan.Position;
						shipDir.Normalize();
				
						// Each component is jittered by up to ±1 before renormalising, so the
						// wormhole can sit well off the line to the target.
						shipDir.x += -1.0f + (float)game.GeneralRandom.NextDouble()*2.0f*1.0f;
						shipDir.y += -1.0f + (float)game.GeneralRandom.NextDouble()*2.0f*1.0f; 
						shipDir.Normalize();
				
						Star star = plan.PlanetStar.AsStar();
				
						
				
						// The first wormhole goes 10 to 40 units beyond the last planet in the
						// star's list, or beyond this planet if the list is empty, and is snapped
						// to the continuum grid.
						Planet maxRadiusPlan = plan;
						if(star.NumStarPlanets > 0)
						{
							int pIndex = star.NumStarPlanets - 1;
							maxRadiusPlan = star.StarPlanets[pIndex];
						}
						
						float radius = (maxRadiusPlan.Position - star.Position).magnitude;
						
						radius += 10.0f+(float)(game.GeneralRandom.NextDouble()*30.0f);
						
						Vector2 newPos = star.Position + radius * shipDir;
						
						Wormhole newWor = new Wormhole();
				
						newWor.OwnerGod = GOD_ALIEN;
				
						float gridSize = game.MainScreen.Continuum.GridSize;
				
				
						
						float x = gridSize*Mathf.Round(newPos.x/gridSize);
						float z = gridSize*Mathf.Round(newPos.y/gridSize);
				
				
				
						newWor.Position = new Vector2(x,z);
						
				
						newWor.IsFixed = true;
				
				
						game.TheGalaxy.AddHeavyObject(newWor);
						newWor.LoadRelativityContent();
						
						float theta = (float)game.GeneralRandom.NextDouble()*(float)Math.PI*2.0f;
						
						float x2 = (float)Math.Cos(theta);
						float z2 = (float)Math.Sin(theta);
						
						// The second wormhole is placed 20 to 40 units from the coordinate origin
						// at a random angle, snapped to the grid, and marked as the end of the
						// pair.
						newPos = new Vector2(x2,z2);
						
						float distance = 20.0f+(float)(game.GeneralRandom.NextDouble()*20.0f);
						
						newPos *= distance;
						
						
						Wormhole newWor2 = new Wormhole();
				
						newWor2.OwnerGod = GOD_ALIEN;
				
						gridSize = game.MainScreen.Continuum.GridSize;
				
				
						
						x = gridSize*Mathf.Round(newPos.x/gridSize);
						z = gridSize*Mathf.Round(newPos.y/gridSize);
				
				
				
						newWor2.Position = new Vector2(x,z);
						
						newWor2.IsFixed = true;
						
						newWor2.IsEnd = true;
						
						if(newWor != null)
						{
							// Each wormhole holds a link to the other.
							newWor2.LinkedWormhole = new ObjectLink(newWor);
							
							newWor.LinkedWormhole = new ObjectLink(newWor2);
						}
				
				
						newWor2.TextureName = "Planets/Planet21";
						
						game.TheGalaxy.AddHeavyObject(newWor2);
						newWor2.LoadRelativityContent();
				
				
						
						playerPlan.LaunchWait = 1.0f;
						playerPlan.Population -= 1000.0f;
					}
					else if(spawnType == SPAWNTYPE_WAVE)
					{
						playerPlan.LaunchWait = 2.0f;
						
						int index = game.GeneralRandom.Next(0,game.Gods[GOD_HUMAN].NumPlanets);
						targetPlanet = game.Gods[GOD_HUMAN].Planets[index];
				
						shipDir = targetPlanet.Position - plan.Position;
						shipDir.Normalize();
				
						// With WAVE_MISS 0.3 and a direction of (1,0), x lands in [0.7, 1.3] and y
						// in [-0.3, 0.3] before renormalising.
						shipDir.x += -aIInfo[currentAIInfo].WAVE_MISS + (float)game.GeneralRandom.NextDouble()*2.0f*aIInfo[currentAIInfo].WAVE_MISS;
						shipDir.y += -aIInfo[currentAIInfo].WAVE_MISS + (float)game.GeneralRandom.NextDouble()*2.0f*aIInfo[currentAIInfo].WAVE_MISS; 
						shipDir.Normalize();
				
						Vector2 normShipDir = shipDir;
						
						Vector2 centre = plan.Position + normShipDir * 60.0f;
						
						normShipDir *= 28.0f;
						
						SpaceTimeWave newWave = new SpaceTimeWave();
						newWave.WaveType = SpaceTimeWave.WaveType_Forwards;
						newWave.Velocity = normShipDir;
						// The wave starts 220 units from the planet along the aimed direction with
						// speed 28. Setup must come after Velocity and Position are set, since it
						// derives the wave's axes from them.
						newWave.Position = centre + 160.0f*shipDir;
						
						newWave.Setup();
						
						newWave.OwnerGod = GOD_ALIEN;
						
						game.TheGalaxy.AddHeavyObject(newWave);
						
						// A wave costs 2000 population and a 2 second launch wait.
						playerPlan.Population -= 2000.0f;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Tuning for one AI tier. PERC_ values are probabilities checked against draws in [0,1). The
	/// constructor's defaults apply until LoadAIInfo overwrites them, and PERC_DEFENCE and
	/// PERC_HIGHTECH default to 0, so those spawns never happen without a loaded value.
	/// </summary>
	public class SquishianAIInfo
	{
		public float UPPER_LIMIT;
		public float BREED_RATE;
		public float MAX_TOTAL_BREED_RATE;
		public float SPAWN_SIZE;
		public int MAX_DEFENCE_DRONES;
		public int MAX_DEFENCE_WORMHOLES;
		public float PERC_ATTACK;
		public float PERC_HIGHESTPOP;
		public float PERC_NEAREST;
		public float PERC_DEFENCE;
		public float PERC_HIGHTECH;
		public float PERC_WAVE;
		public float PERC_WORMHOLE;
		public float WAVE_MISS;
		public float ATTACK_WAVE_TIME;
		public float TIME_BETWEEN_WAVES;
		
		public SquishianAIInfo()
		{
			BREED_RATE = 20.0f; // People per sec per planet
			MAX_TOTAL_BREED_RATE = 100.0f; // People per sec in total
			UPPER_LIMIT = 0;// Lower limit is automatically set by code
			SPAWN_SIZE = 500.0f;
			MAX_DEFENCE_DRONES = 10;
			MAX_DEFENCE_WORMHOLES = 10;
			PERC_ATTACK = 1.0f;
			PERC_HIGHESTPOP = 1.0f;
			PERC_WAVE = 0.4f;
			PERC_WORMHOLE = 0.0f;
			WAVE_MISS = 0.3f;
			PERC_NEAREST = 0.0f;
			// By default an attack wave lasts 10000 seconds after a 1 second pause.
			ATTACK_WAVE_TIME = 10000.0f;
			TIME_BETWEEN_WAVES = 1.0f;
		}
	}
