/*
 * Each test loads campaign level 1 with Play.Level, changes the galaxy by adding or placing ships,
 * planets, wormholes or shots, advances it with Play.Run, and checks the state that results.
 * Launch and Approach set up ships. FreePlanet and HomeStar search the loaded galaxy, so they only
 * work after Play.Level has run. All tests share the game-wide state reached through game.
 */
using UnityEngine;
using Xunit;

// The world of a level frame by frame, on the galaxy the game's own CreateGalaxy builds for
// campaign level 1: gravity, settling, burning up, the Squishian, wormholes.
public class WorldTests
{
	// As an autopilot launch does: a new ship from the planet, launched at speed 10.
	static Ship Launch(Planet from, Vector2 dir)
	{
		Ship ship = from.PlayerPlanet.AddNewShip();
		from.PlayerPlanet.UpdateShipLevels(ship);
		ship.Launched();
		// Vector2 is a struct, so this normalizes the local copy only, and the launch speed is 10
		// whatever length the caller passed.
		dir.Normalize();
		ship.Launch(dir, 10f);
		return ship;
	}

	// Puts a flying ship just off target's rim on the side of dir, drifting onto it at speed 5.
	static void Approach(Ship ship, RelativityObject target, Vector2 dir)
	{
		dir.Normalize();
		// The centres end up R + r + 0.5 apart, leaving a 0.5 gap between rims. At a closing speed
		// of 5 relative to the target, that gap shuts in 0.1 time units.
		ship.Position = target.Position + dir * (target.Radius + ship.Radius + 0.5f);
		ship.Velocity = target.Velocity - dir * 5f;
	}

	static Planet FreePlanet()
	{
		// This walks the heavy-object list from its head and returns the first planet whose owner
		// is negative. If there is none it returns null, and callers then fail on the first member
		// access.
		for (RelativityObject o = game.TheGalaxy.HeavyObjectListHead; o != null; o = o.Next)
		{
			if (o.Type == RelativityObject.ObjectType_Planet && o.OwnerGod < 0)
			{
				return (Planet)o;
			}
		}
		return null;
	}

	static Star HomeStar()
	{
		// The home star is the star of god 0's first planet.
		return game.Gods[0].Planets[0].PlanetStar.AsStar();
	}

	[Fact]
	public void GravityPullsALaunchedShipBack()
	{
		Play.Level(1);
		Planet home = game.Gods[0].Planets[0];
		Vector2 outward = home.Position - HomeStar().Position;
		outward.Normalize();
		Ship ship = Launch(home, outward);

		// Only the outward part of the velocity is compared, so the check ignores any sideways
		// drift.
		float speedOut = Vector2.Dot(ship.Velocity, outward);
		Vector2 pullAtLaunch = ship.GravityAccel;
		Play.Run(60);

		// A fade-out time above zero marks a burning ship, as AShipThatHitsAStarBurnsUp shows, so
		// this checks the ship is still intact.
		Assert.True(ship.FadeOutTime <= 0f);
		Assert.True(Vector2.Dot(ship.Velocity, outward) < speedOut - 0.5f);
		// The pull is worked out again each frame, as the ship climbs out of the wells.
		Assert.True((ship.GravityAccel - pullAtLaunch).magnitude > 0.001f);
	}

	// With nothing to pull it (the tutorials clear the galaxy so), a ship at the speed cap coasts on
	// at its pace.
	[Fact]
	public void AShipAtTheSpeedCapCoastsOnWhereNothingPullsIt()
	{
		Play.Level(1);
		game.TheGalaxy.ClearHeavyObjectList();
		Ship ship = new Ship();
		ship.LoadRelativityContent();
		ship.Position = new Vector2(-600f, 0f);
		ship.Velocity = new Vector2(40f, 0f);
		game.TheGalaxy.AddHeavyObject(ship);

		Play.Run(30);

		Assert.Equal(1f, ship.Gamma);
		Assert.Equal(ship.Mass, ship.Gravity);
		// The ship moves from -600 to -580 at speed 40, which is 20 units in 30 frames. That makes
		// 30 frames half a time unit.
		Assert.Equal(-580f, ship.Position.x, 2);
	}

	[Fact]
	public void AShipSettlesTheFreePlanetItReaches()
	{
		Play.Level(1);
		Planet home = game.Gods[0].Planets[0];
		Planet free = FreePlanet();
		free.HabitableLevel = game.Gods[0].TerraformLevel;
		Ship ship = Launch(home, new Vector2(1f, 0f));
		Approach(ship, free, new Vector2(0f, 1f));

		Play.Run(30);

		Assert.Equal(0, free.OwnerGod);
		Assert.Contains(free, game.Gods[0].Planets);
		// The settling ship must be the head of the planet's docked list, not just somewhere in
		// it.
		Assert.Same(ship, free.DockedListHead);
	}

	[Fact]
	public void AShipThatHitsAStarBurnsUp()
	{
		Play.Level(1);
		Planet home = game.Gods[0].Planets[0];
		Ship ship = Launch(home, new Vector2(1f, 0f));
		Approach(ship, HomeStar(), new Vector2(0f, 1f));

		Play.Run(30);

		Assert.True(ship.FadeOutTime > 0f);
		Assert.True(HomeStar().FadeOutTime <= 0f);
	}

	[Fact]
	public void TheSquishianBreedsThenSendsAShipThatAttacks()
	{
		Play.Level(1);
		Squishian squishian = (Squishian)game.Gods[God.GOD_ALIEN];
		squishian.SetNumberAIInfos(1);
		squishian.TechLevel = 0;
		squishian.InAttackWave = false;
		squishian.AttackWaveRemaining = 1f;
		Planet nest = FreePlanet();
		nest.SetSquishianPlanet();
		nest.PlayerPlanet.Population = nest.MaxPopulation * 0.5f;

		Play.Run(30);
		// The population starts at half the maximum and must rise within 30 frames.
		Assert.True(nest.PlayerPlanet.Population > nest.MaxPopulation * 0.5f);

		nest.PlayerPlanet.Population = nest.MaxPopulation;
		Ship attacker = null;
		// This runs one frame at a time, up to 120, and rescans the list after each frame. It
		// stops at the first frame in which any alien-owned ship exists.
		for (int i = 0; i < 120 && attacker == null; i++)
		{
			Play.Run(1);
			for (RelativityObject o = game.TheGalaxy.HeavyObjectListHead; o != null; o = o.Next)
			{
				if (o.Type == RelativityObject.ObjectType_Ship && o.OwnerGod == God.GOD_ALIEN)
				{
					attacker = (Ship)o;
				}
			}
		}
		Assert.NotNull(attacker);
		Assert.True(squishian.InAttackWave);

		Planet target = attacker.TargetPlanet.AsPlanet();
		Assert.Equal(God.GOD_HUMAN, target.OwnerGod);
		// The attacker is placed to come at its target from the -x side.
		Approach(attacker, target, new Vector2(-1f, 0f));
		Play.Run(10);

		Assert.Same(attacker, target.AttackListHead);
	}

	[Fact]
	public void AWormholeCarriesAShipToItsOtherEnd()
	{
		Play.Level(1);
		// Near the black hole, where no star system reaches.
		Wormhole entry = new Wormhole();
		entry.OwnerGod = God.GOD_HUMAN;
		entry.Position = new Vector2(40f, 0f);
		entry.IsFixed = true;
		Wormhole exit = new Wormhole();
		exit.OwnerGod = God.GOD_HUMAN;
		exit.Position = new Vector2(-40f, 30f);
		exit.IsFixed = true;
		exit.IsEnd = true;
		entry.LinkedWormhole = new ObjectLink(exit);
		// Each end links to the other. Only the exit has IsEnd set.
		exit.LinkedWormhole = new ObjectLink(entry);
		game.TheGalaxy.AddHeavyObject(entry);
		game.TheGalaxy.AddHeavyObject(exit);

		Ship ship = Launch(game.Gods[0].Planets[0], new Vector2(1f, 0f));
		Approach(ship, entry, new Vector2(0f, -1f));
		// This steps one frame at a time, up to 30, and stops once the ship is inside the exit's
		// radius.
		for (int i = 0; i < 30 && (ship.Position - exit.Position).magnitude > exit.Radius; i++)
		{
			Play.Run(1);
		}

		Assert.True((ship.Position - exit.Position).magnitude < exit.Radius);
		Assert.True(ship.FadeOutTime <= 0f);
		// The ship must still not be fading ten frames after it arrives.
		Play.Run(10);
		Assert.True(ship.FadeOutTime <= 0f);
	}

	[Fact]
	public void ALaserShotHitsTheShipInItsPathAndIsUsedUp()
	{
		Play.Level(1);
		Ship ship = Launch(game.Gods[0].Planets[0], new Vector2(1f, 0f));
		ship.Velocity = new Vector2(0f, 0f);
		float shield = ship.CurrentShield;
		Projectile shot = new Projectile(new Color(1f, 0f, 0f));
		shot.OwnerGod = God.GOD_ALIEN;
		// The shot starts 8 units above the still ship and moves down at 40. It covers that gap in
		// 0.2 time units, well within the 30 frames (0.5 units) run below.
		shot.Position = ship.Position + new Vector2(0f, 8f);
		shot.Velocity = new Vector2(0f, -40f);
		shot.Damage = 100f;
		game.TheGalaxy.AddProjectile(shot);

		Play.Run(30);

		Assert.Equal(shield - 100f, ship.CurrentShield);
		// An empty projectile list shows the shot was removed once it hit.
		Assert.Null(game.TheGalaxy.ProjectileListHead);
	}
}
