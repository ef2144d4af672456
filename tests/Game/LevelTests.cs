/*
 * Plays campaign levels through Play and asserts on the game's own state: win and fail rules with
 * their stored counters and popups, the HUD timer, camera pan and zoom from mouse, touch and
 * wheel, planet combat, growth and autopilot launches, and two weapons. Each test starts from
 * Play.Level, which boots a fresh data folder with a fixed seed, and the static helpers build
 * ships and settle planets as the game does. Play.Run steps 1/60 s, so 60 frames are one second.
 */
using UnityEngine;
using Xunit;

// Campaign levels played to their end, the camera, the planets' own life, spacetime waves.
public class LevelTests
{
	/// <summary>
	/// Picks the unowned planet (OwnerGod below zero) nearest pos; only a strictly smaller distance
	/// replaces the best, so on a tie the earlier planet in the list wins, and null comes back when
	/// no free planet is left.
	/// </summary>
	static Planet FreePlanetNear(Vector2 pos)
	{
		Planet best = null;
		for (RelativityObject o = game.TheGalaxy.HeavyObjectListHead; o != null; o = o.Next)
		{
			if (o.Type == RelativityObject.ObjectType_Planet && o.OwnerGod < 0
				&& (best == null || (o.Position - pos).magnitude < (best.Position - pos).magnitude))
			{
				best = (Planet)o;
			}
		}
		return best;
	}

	// As a ship settling a planet reports it (Ship.PlanetCollision).
	static void Settle(Planet p)
	{
		game.CurrentFlowController.PlanetSettled(p, null);
		p.SetPlayerPlanet();
	}

	// A Squishian ship as Squishian.UpdatePlanet makes one.
	static Ship Alien(Vector2 pos, Vector2 vel)
	{
		Ship s = new Ship();
		s.OwnerGod = God.GOD_ALIEN;
		s.CurrentShield = 600f;
		s.Radius = 2.5f;
		s.modelName = "Models/SquishianShips/Squishian0";
		s.isModel = true;
		s.LoadRelativityContent();
		s.Position = pos;
		s.Velocity = vel;
		game.TheGalaxy.AddHeavyObject(s);
		return s;
	}

	// A weapon ship of the given type docked at a planet, as the weapons menu makes one
	// (WeaponSelectionPopup.PassButtonPress) before it launches it.
	static Ship Docked(int shipType, Planet at)
	{
		Ship s = new Ship();
		s.ShipType = shipType;
		s.LoadRelativityContent();
		// The ship is not added to the galaxy; it only sits in the planet's docked list until a
		// test passes it to LaunchShip.
		at.AddDockedShip(s);
		return s;
	}

	[Fact]
	public void OwningTheLevelsPlanetsWinsItWithReward()
	{
		CampaignController c = Play.Level(3);
		// This pending gain is read back as 0 after the win, so completing the level clears it.
		PersistentData.SetInt("E_GAIN_THIS_LEVEL", 50);
		int e = game.ownedEinsteinium;
		// Four owned planets are not yet a win, as the check after five frames shows; one more
		// settled planet completes the level within two frames.
		while (game.Gods[0].NumPlanets < 4)
		{
			Settle(FreePlanetNear(Vector2.zero));
		}
		Play.Run(5);
		Assert.False(c.IsLevelComplete);

		Settle(FreePlanetNear(Vector2.zero));
		Play.Run(2);

		Assert.True(c.IsLevelComplete);
		Assert.Equal(3, PersistentData.GetInt("LevelsComplete", 0));
		Assert.Equal(4, PersistentData.GetInt("PlanetsSettled_3", 0));
		Assert.Equal(0, PersistentData.GetInt("E_GAIN_THIS_LEVEL", -1));
		Assert.Contains("Level Complete", game.MainScreen.PausePopup.title);

		// The free build's first win: the Einsteinium popup over the menu.
		Play.Click(((GainedEinsteiniumPopup)game.MainScreen.newPopup).buttons[0]);
		Play.Run(1);
		Assert.Null(game.MainScreen.newPopup);
		Assert.Equal(e + FinanceSettings.ePerWin, game.ownedEinsteinium);
		Play.Click(game.MainScreen.PausePopup.buttons[0]);
		Play.Run(2);
		Assert.Null(game.CurrentFlowController);
	}

	[Fact]
	public void SurvivalAndWipeOutLevelsWinByTheirOwnRules()
	{
		CampaignController c = Play.Level(6);
		// 30 frames take TimePlayed from 299 to 299.5, still short; 40 more bring it to about
		// 300.17, past the five minutes the HUD counts down from.
		c.TimePlayed = 299f;
		Play.Run(30);
		Assert.False(c.IsLevelComplete);
		Play.Run(40);
		Assert.True(c.IsLevelComplete);

		// A replayed level: no reward, the menu at once.
		c = Play.Level(2);
		// LevelsComplete past 2 marks the level as replayed, so its win shows no Einsteinium
		// popup; destroying the enemy's first planet is what wins it.
		PersistentData.SetInt("LevelsComplete", 5);
		game.Gods[1].Planets[0].Destroy(true);
		Play.Run(2);
		Assert.True(c.IsLevelComplete);
		Assert.Null(game.MainScreen.newPopup);
		Assert.Equal(1, PersistentData.GetInt("PlanetsDestroyed_2", 0));

		// Level 1's first goal starts its second phase instead: the Squishians arrive.
		c = Play.Level(1);
		// On level 1 three owned planets do not end the level; within two frames the enemy owns
		// three planets instead.
		while (game.Gods[0].NumPlanets < 3)
		{
			Settle(FreePlanetNear(Vector2.zero));
		}
		Play.Run(2);
		Assert.False(c.IsLevelComplete);
		Assert.Equal(3, game.Gods[1].NumPlanets);
	}

	[Fact]
	public void LosingTheWarshipFailsAShipLevel()
	{
		CampaignController c = Play.Level(5);
		Ship ship = game.Gods[0].Planets[0].DockedListHead;
		game.MainScreen.LaunchShip(ship);
		Play.Run(2);
		ship.Destroy(true);
		Play.Run(2);
		Assert.True(c.IsLevelFailed);
		Assert.Contains("Ship Lost", game.MainScreen.PausePopup.title);
	}

	[Fact]
	public void ASurvivalLevelCountsDownOnTheHud()
	{
		Play.Level(6);
		Play.Run(2);
		// After 2 frames the label reads 4:59; 120 more frames, two seconds, make it 4:57. Level 3
		// has no timer route.
		Priralin.UIControl_Label label = ((Priralin.UIControl_Container)game.MainScreen.timerRoute).FindControl<Priralin.UIControl_Label>(true);
		Assert.Equal("4:59", label.text);
		Play.Run(120);
		Assert.Equal("4:57", label.text);

		Play.Level(3);
		Assert.Null(game.MainScreen.timerRoute);
	}

	// The starfield steps after the camera; the rest of the frame still runs.
	[Fact]
	public void TheWorldRunsOnUnderTheStarfieldAsTheCameraPans()
	{
		Play.Level(3);
		Planet home = game.Gods[0].Planets[0];
		for (int i = 0; i < 4; i++)
		{
			Vector2 at = home.Position;
			// Each pan moves the look point 400 units in x, yet the home planet must still move in
			// the two frames after.
			game.TheCamera.CameraLookAt += new Vector3(400f, 0f, 0f);
			Play.Run(2);
			Assert.NotEqual(at, home.Position);
		}
	}

	[Fact]
	public void DraggingPansAndPinchingTheSliderOrTheWheelZoomsTheCamera()
	{
		Play.Level(3);
		Play.Run(5);
		Vector3 look = game.TheCamera.CameraLookAt;
		float camX = Camera.main.transform.position.x;
		// The mouse is held and moved 10 px right per frame for ten frames; the camera's x must
		// follow the look point's shift to two decimals.
		Host.SetMouse(600, 300);
		Host.SetMouseButton(0, true);
		for (int i = 1; i <= 10; i++)
		{
			Play.Run(1);
			Host.SetMouse(600 + 10 * i, 300);
		}
		Host.SetMouseButton(0, false);
		Play.Run(1);
		float moved = game.TheCamera.CameraLookAt.x - look.x;
		Assert.True(moved > 5f);
		Assert.Equal(camX + moved, Camera.main.transform.position.x, 2);

		look = game.TheCamera.CameraLookAt;
		float far = (Camera.main.transform.position - look).magnitude;
		// Two touches 200 px apart spread to 400 px, a pinch out; 30 frames later the camera must
		// be over 5 units closer to the look point.
		Host.SetTouches(new Touch { position = new Vector2(400, 400), phase = TouchPhase.Began }, new Touch { position = new Vector2(600, 400), phase = TouchPhase.Began });
		Play.Run(1);
		Host.SetTouches(new Touch { position = new Vector2(300, 400), phase = TouchPhase.Moved }, new Touch { position = new Vector2(700, 400), phase = TouchPhase.Moved });
		Play.Run(1);
		Host.SetTouches();
		Play.Run(30);
		Assert.True((Camera.main.transform.position - game.TheCamera.CameraLookAt).magnitude < far - 5f);

		// The slider's middle: zoom 2.75; a press at the left edge never pans.
		Play.Run(100);
		look = game.TheCamera.CameraLookAt;
		// Mouse y counts from the bottom: 768 − 0.55 × 768 = 345.6, 55% of the height down from
		// the top, at x = 40.
		Host.SetMouse(40, 768 - 0.55f * 768);
		Host.SetMouseButton(0, true);
		Play.Run(60);
		Host.SetMouseButton(0, false);
		Play.Run(1);
		Assert.Equal(2.75f, CameraPan.singleton.cameraZoom, 2);
		Assert.Equal(look.x, game.TheCamera.CameraLookAt.x, 2);

		// The mouse wheel turned forward zooms in.
		Host.SetScrollWheel(1f);
		Play.Run(30);
		Assert.True(CameraPan.singleton.cameraZoom < 2.7f);
	}

	[Fact]
	public void AnAttackerBeatsTheDockedShipsThenTakesTheLastPlanet()
	{
		CampaignController c = Play.Level(3);
		Planet home = game.Gods[0].Planets[0];
		float happiness = home.PlayerPlanet.TemporaryHappiness;
		// Starts 3 units off home's +x surface, moving 5 units/s in −x relative to it; within 10
		// frames it is on the attack list, happiness is down over 70 and both docked ships remain.
		Alien(home.Position + new Vector2(home.Radius + 3f, 0f), home.Velocity - new Vector2(5f, 0f));
		Play.Run(10);
		Assert.NotNull(home.AttackListHead);
		Assert.True(home.PlayerPlanet.TemporaryHappiness < happiness - 70f);
		Assert.Equal(2, home.CountDockedShips());

		// The player looks at the battle: its loop plays at the sfx volume set in the options, and
		// stops when sound is switched off.
		game.TheCamera.CameraLookAt = new Vector3(home.Position.x, 0f, home.Position.y + 15f);
		Play.Run(1);
		AudioSource battle = MenuTests.Playing("battleonplanet");
		Assert.NotNull(battle);
		// Zero sfx volume silences the loop within a frame; volume returns to 10, and the sound
		// switch is pressed twice, off then on again.
		UserSettings.sfxVolume = 0;
		Play.Run(1);
		Assert.Equal(0f, battle.volume);
		UserSettings.sfxVolume = 10;
		string text;
		SoundManager.DebugMenuOptionSoundOff(out text, true);
		Play.Run(1);
		Assert.Null(MenuTests.Playing("battleonplanet"));
		SoundManager.DebugMenuOptionSoundOff(out text, true);

		float pop = 0f;
		// At most 1200 frames, 20 s; pop keeps the last frame's population so the fall over the
		// next two seconds is measured from it.
		for (int i = 0; i < 60 * 20 && home.CountDockedShips() > 0; i++)
		{
			Play.Run(1);
			pop = home.PlayerPlanet.Population;
		}
		Assert.Equal(0, home.CountDockedShips());
		Play.Run(120);
		Assert.True(home.PlayerPlanet.Population < pop - 10f);

		// At 20 people the attacker takes the planet within a second; the fail menu's first button
		// then restarts the level with one planet.
		home.PlayerPlanet.Population = 20f;
		Play.Run(60);
		Assert.Equal(God.GOD_ALIEN, home.OwnerGod);
		Assert.True(c.IsLevelFailed);
		Assert.Contains("No Toodians left", game.MainScreen.PausePopup.title);

		Play.Click(game.MainScreen.PausePopup.buttons[0]);
		Play.Run(2);
		Assert.False(c.IsLevelFailed);
		Assert.Equal(1, game.Gods[0].NumPlanets);
	}

	// A destroyed planet takes every queued attacker with it, not just the first.
	[Fact]
	public void ADestroyedPlanetTakesAllItsAttackersWithIt()
	{
		Play.Level(3);
		Planet home = game.Gods[0].Planets[0];
		Ship first = Alien(home.Position + new Vector2(home.Radius + 3f, 0f), home.Velocity - new Vector2(5f, 0f));
		Ship second = Alien(home.Position - new Vector2(home.Radius + 3f, 0f), home.Velocity + new Vector2(5f, 0f));
		Play.Run(10);
		Assert.NotNull(home.AttackListHead.NextDocked);

		// Destroy clears the whole attack list: neither ship stays docked and both start fading
		// out.
		home.Destroy(true);
		Assert.Null(home.AttackListHead);
		Assert.Null(first.DockedWith);
		Assert.Null(second.DockedWith);
		Assert.True(first.FadeOutTime > 0f);
		Assert.True(second.FadeOutTime > 0f);
	}

	[Fact]
	public void PlanetsShootGrowAndLaunchTheirAutopilotShips()
	{
		Play.Level(3);
		Planet home = game.Gods[0].Planets[0];
		PlayerPlanet pp = home.PlayerPlanet;
		pp.BuildFlags[RelativityGame.Build_Defence] |= PlayerPlanet.BuildFlags_Built;
		// 60 units above home with its velocity, so the gap holds; after 90 frames the defence
		// must have taken exactly 210 shield.
		Ship enemy = Alien(home.Position + new Vector2(0f, 60f), home.Velocity);
		Play.Run(90);
		Assert.Equal(600f - 210f, enemy.CurrentShield);

		// Growth speeds up with happiness, and passing upsets fade.
		pp.Population = home.MaxPopulation * 0.3f;
		pp.TemporaryHappiness = -200f;
		Play.Run(60);
		float sad = pp.Population - home.MaxPopulation * 0.3f;
		Assert.True(pp.TemporaryHappiness > -200f);
		pp.Population = home.MaxPopulation * 0.3f;
		pp.TemporaryHappiness = 200f;
		Play.Run(60);
		Assert.True(pp.Population - home.MaxPopulation * 0.3f > sad * 1.5f);

		Planet target = FreePlanetNear(home.Position);
		// One ship leaves within 2 frames, the next only between 62 and 92 frames after the order.
		for (Ship s = home.DockedListHead; s != null; s = s.NextDocked)
		{
			s.SetAutoPilot(target);
		}
		Play.Run(2);
		Assert.Equal(1, home.CountDockedShips());
		Play.Run(60);
		Assert.Equal(1, home.CountDockedShips());
		Play.Run(30);
		Assert.Equal(0, home.CountDockedShips());
	}

	[Fact]
	public void ASpacetimeWaveLaunchedAtAnEnemyPlanetKillsItsPeople()
	{
		Play.Level(2);
		Planet enemy = game.Gods[1].Planets[0];
		Planet from = FreePlanetNear(enemy.Position);
		Settle(from);
		float pop = enemy.PlayerPlanet.Population;

		// As the weapons menu launches it, then steered at the enemy.
		Ship wave = Docked(Ship.ShipType_Wave, from);
		game.MainScreen.LaunchShip(wave);
		Vector2 dir = enemy.Position - from.Position;
		dir.Normalize();
		// Stick y is negated against the galaxy's y; after two seconds the enemy must have lost
		// over 1000 people.
		wave.PassThumbStick(dir.x, -dir.y, false, 0.02f);
		Play.Run(120);

		Assert.True(enemy.PlayerPlanet.Population < pop - 1000f);
	}

	[Fact]
	public void AWormholeDeviceAndTheWormholeItLaysShowTheirViews()
	{
		Play.Level(2);
		Planet home = game.Gods[0].Planets[0];
		Ship device = Docked(Ship.ShipType_Wormhole, home);

		string log = Capture.Log(() =>
		{
			game.MainScreen.LaunchShip(device);
			// Pushed right for a second, then button 0; the whole run's log must hold no exception
			// or prefab-load error.
			device.PassThumbStick(1f, 0f, false, 0.02f);
			Play.Run(60);
			device.PassButtonPress(0, 0f);
			Play.Run(60);
		});

		Assert.NotNull(device.renderObj.gameObject.GetComponent<WormholeDeviceBehaviour>());
		Assert.DoesNotContain("Exception", log);
		Assert.DoesNotContain("Error loading prefab", log);
	}

	[Fact]
	public void TheSquishiansAttackTimerStandsStillWhileTheLevelIsPaused()
	{
		Play.Level(1);
		Squishian squishians = (Squishian)game.Gods[God.GOD_ALIEN];
		Play.Click(Play.Find<Priralin.UIControl_Button>("pause_button"));
		Play.Run(1);
		Assert.NotNull(game.MainScreen.PausePopup);
		float left = squishians.AttackWaveRemaining;
		// Ten paused seconds leave AttackWaveRemaining unchanged; one unpaused second must take
		// over 0.5 off it.
		Play.Run(600);
		Assert.Equal(left, squishians.AttackWaveRemaining);
		Play.Escape();
		Play.Run(60);
		Assert.Null(game.MainScreen.PausePopup);
		Assert.True(squishians.AttackWaveRemaining < left - 0.5f);
	}
}
