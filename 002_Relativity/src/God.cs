using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One side of the game (the player or the Squishians), held in game.Gods: the planets it owns,
/// its terraform level, its defence drones and wormholes and its map colour. Planets report to
/// their owner each frame through UpdatePlanet.
/// </summary>
public class God
{
	// Indices into game.Gods.
	public const int GOD_HUMAN = 0;
	public const int GOD_ALIEN = 1;

	public const int GodType_Player = 0;
	public const int TYPE_SQUISHIAN = 1;

	// The Squishian tech level (from its AI file) at which it also spawns wormholes and waves.
	public const int SQUISHIANTECH_FULL_SPAWN = 2;

	protected List<Planet> planets = new List<Planet>();

	protected int type;
	protected Vector3 flagColour;

	public Color MapColour;

	// The highest HabitableLevel this god's ships can settle.
	public int TerraformLevel;

	public int NumDefenceDrones;
	public int NumDefenceWormholes;

	public List<Planet> Planets
	{
		get { return planets; }
	}

	public int NumPlanets
	{
		get { return planets.Count; }
	}

	/// <summary>
	/// The planet takes this god's index in game.Gods as its owner; callers give it its
	/// PlayerPlanet first.
	/// </summary>
	public virtual void AddPlanet(Planet plan)
	{
		planets.Add(plan);
		plan.OwnerGod = System.Array.IndexOf(game.Gods, this);
	}

	public void RemovePlanet(Planet plan)
	{
		planets.Remove(plan);
	}

	public virtual void Update(float gameTime)
	{
	}

	public virtual void UpdatePlanet(Planet plan, float gameTime)
	{
	}

	public float GetTotalPopulation()
	{
		float total = 0.0f;
		for (int i = 0; i < planets.Count; i++)
		{
			total += planets[i].PlayerPlanet.Population;
		}
		return total;
	}

	// Research labs, spacetime research and speedsters: no build in game.Builds makes one (the
	// eleven builds are ship, factory, the four happiness buildings, defence, armour plating and
	// the three spacetime items), so a god has none and the bonuses callers scale by them stay at
	// their base.
	public int CountResearch()
	{
		return 0;
	}

	public int CountSpacetimeResearch()
	{
		return 0;
	}

	public int CountSpeedster()
	{
		return 0;
	}

	/// <summary>
	/// Adds amount to every planet's temporary happiness, as Planet.AddAttackShip does for one
	/// planet: a rise only while it is below limit, a fall only while it is above -limit.
	/// </summary>
	public void AddTempHappinessAllPlanets(float amount, float limit)
	{
		for (int i = 0; i < planets.Count; i++)
		{
			PlayerPlanet pplan = planets[i].PlayerPlanet;

			if (amount > 0.0f ? pplan.TemporaryHappiness < limit : pplan.TemporaryHappiness > -limit)
			{
				pplan.TemporaryHappiness += amount;
			}
		}
	}
}
