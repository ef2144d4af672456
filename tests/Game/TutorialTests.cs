using System;
using System.IO;
using System.Linq;
using Priralin;
using UnityEngine;
using Xunit;
using assets.script.levels.tutoriallevels;

// The two tutorials played as a player plays them: each stage moved on by what it waits for, through
// the front end, the popups' buttons and the pointer; and the first-time screens and tips.
public class TutorialTests
{
	static IntroductionController Intro { get { return (IntroductionController)game.CurrentFlowController; } }

	static TextPopup Pop()
	{
		IntroductionController intro = game.CurrentFlowController as IntroductionController;
		return intro != null ? intro.pop : ((ScienceController)game.CurrentFlowController).pop;
	}

	// Waits for the tutorial popup's continue button and presses it.
	static bool Continue()
	{
		for (int i = 0; i < 600; i++)
		{
			Play.Run(1);
			if (Pop() != null && ((TextPopupController)Pop().PopupController).ButtonsGO[1].active)
			{
				Play.Click(((TextPopupController)Pop().PopupController).ButtonsGO[1]);
				Play.Run(2);
				return true;
			}
		}
		return false;
	}

	static void ContinueTo(int stage)
	{
		while (Intro.Stage < stage)
		{
			Assert.True(Continue(), "no continue at stage " + Intro.Stage);
		}
		Assert.Equal(stage, Intro.Stage);
	}

	static T Field<T>(string name)
	{
		return (T)typeof(IntroductionController).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Intro);
	}

	// A tap on a planet once the camera has brought it near the middle of the screen.
	static void Tap(Planet planet)
	{
		Vector3 p = Vector3.zero;
		for (int i = 0; i < 2000; i++)
		{
			Play.Run(1);
			p = Camera.main.WorldToScreenPoint(planet.renderObj.GetGameObject().transform.position);
			if (i > 120 && Mathf.Abs(p.x - Screen.width / 2) < Screen.width / 5 && Mathf.Abs(p.y - Screen.height / 2) < Screen.height / 5)
			{
				break;
			}
		}
		Play.Press(p.x, p.y);
		Play.Run(2);
	}

	static Popup Choose(int button)
	{
		Popup wheel = game.MainScreen.CentralWheelMenu;
		Play.Click(((CentralWheelPopupController)wheel.PopupController).buttonGameObjects[button]);
		Play.Run(2);
		return wheel.NextPopup;
	}

	static void ClickRow(MenuList list)
	{
		Play.Click(Play.Row(list, 0));
		Play.Run(2);
	}

	// The ship menu of the open wheel, or of the planet the planet list chooses (of home where the list
	// is shut): launches a ship, or with attack sends one on autopilot to the planet the list chooses.
	static void Launch(bool attack = false)
	{
		Play.Run(100);
		if (game.MainScreen.CentralWheelMenu == null && !game.CurrentFlowController.ActionAllowed(FlowController.Action_OpenMenu, FlowController.Area_PlanetSelect))
		{
			Tap(Field<ObjectLink>("homePlanet").AsPlanet());
		}
		if (game.MainScreen.CentralWheelMenu == null)
		{
			Play.Click(Play.Find<UIControl_Button>("plan_sel_button"));
			Play.Run(2);
			Play.Click(((PlanetSelectionPopupController)game.MainScreen.PlanetSelect.PopupController).selectButton);
			Play.Run(2);
		}
		Popup ships = game.MainScreen.CentralWheelMenu.NextPopup ?? Choose(0);
		ShipSelectPopupController menu = (ShipSelectPopupController)ships.PopupController;
		Play.Click(attack ? menu.autoPilotEventHandler : menu.launchEventHandler);
		Play.Run(2);
		if (attack)
		{
			Play.Click(((AutoPilotPopupController)ships.NextPopup.PopupController).autoAttack);
			Play.Run(2);
			Play.Click(((PlanetSelectionPopupController)ships.NextPopup.NextPopup.PopupController).selectButton);
			Play.Run(2);
		}
	}

	// Steers the flown ship as a player does, holding the pointer where it should thrust: to the
	// target (round the rim of a star on the way, clear of other planets), slowing to the target's
	// own speed as it comes near.
	static void Fly(RelativityObject target, Func<bool> done, int frames = 6000)
	{
		for (int i = 0; i < frames && !done() && game.MainScreen.ControlledShip != null; i++)
		{
			Ship s = game.MainScreen.ControlledShip;
			Vector2 goal = target.Position, goalVel = target.Velocity;
			Vector2 line = target.Position - s.Position;
			for (RelativityObject ob = game.TheGalaxy.HeavyObjectListHead; ob != null; ob = ob.Next)
			{
				float t = Vector2.Dot(ob.Position - s.Position, line) / line.sqrMagnitude;
				Vector2 off = s.Position + line * t - ob.Position;
				if (ob is Star && t > 0f && (1f - t) * line.magnitude > 120f && off.magnitude < 60f)
				{
					goal = ob.Position + (off.magnitude > 1f ? off : new Vector2(-line.y, line.x)) * (90f / Mathf.Max(off.magnitude, 1f));
					goalVel = Vector2.zero;
				}
			}
			Vector2 to = goal - s.Position;
			Vector2 steer = to * (Mathf.Min(25f, to.magnitude / 2f) / to.magnitude) + goalVel - s.Velocity;
			for (RelativityObject ob = game.TheGalaxy.HeavyObjectListHead; ob != null; ob = ob.Next)
			{
				Vector2 away = s.Position - ob.Position;
				if (ob is Planet && ob != target && away.magnitude < ob.Radius + 25f)
				{
					steer += away * (60f / away.magnitude);
				}
			}
			Vector2 aim = s.Position + steer * (5f / steer.magnitude);
			Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(aim.x, s.Height, aim.y));
			Host.SetMouse(p.x, p.y);
			Host.SetMouseButton(0, steer.magnitude > 0.5f || s.DockedWith != null);
			Play.Run(1);
		}
		Host.SetMouseButton(0, false);
		Play.Run(1);
	}

	[Fact]
	public void IntroductionPlaysThroughToTheCampaign()
	{
		Play.Boot();
		Play.Click(Play.Find<UIControl_Button>("frontend_introduction"));
		Play.Run(2);
		ContinueTo(12);
		Planet home = Field<ObjectLink>("homePlanet").AsPlanet();
		Tap(home);
		Assert.Equal(13, Intro.Stage);
		Choose(0);
		Assert.Equal(14, Intro.Stage);
		Planet habitable = Field<ObjectLink>("habitablePlanet").AsPlanet();
		for (int i = 0; i < 5 && Intro.Stage != 19; i++)
		{
			Launch();
			Fly(habitable, () => Intro.Stage == 19);
		}
		Assert.Equal(0, habitable.OwnerGod);

		// The inventions menu, Longer Lives queued and invented.
		ContinueTo(23);
		Tap(home);
		ClickRow(((InventionPopupController)Choose(1).PopupController).menuList);
		ClickRow(((InventionPopupController)game.MainScreen.CentralWheelMenu.NextPopup.PopupController).menuList);
		Assert.Equal(27, Intro.Stage);
		for (int i = 0; i < 100 && Intro.Stage == 27; i++)
		{
			Play.Run(60);
		}
		Assert.Equal(28, Intro.Stage);

		// The new star system, reached by hand.
		ContinueTo(29);
		for (int i = 0; i < 5 && Intro.Stage != 40; i++)
		{
			Launch();
			Fly(Field<ObjectLink>("habitablePlanet2").Object, () => Intro.Stage == 40);
		}
		Assert.Equal(40, Intro.Stage);

		// The planet list, then its wheel closed.
		ContinueTo(41);
		Play.Click(Play.Find<UIControl_Button>("plan_sel_button"));
		Play.Run(2);
		Play.Click(((PlanetSelectionPopupController)game.MainScreen.PlanetSelect.PopupController).selectButton);
		Play.Run(200);
		Assert.Equal(42, Intro.Stage);
		Choose(4);
		Assert.Equal(43, Intro.Stage);

		// Lasers against the roaming junk.
		ContinueTo(44);
		for (int i = 0; i < 20 && Intro.Stage == 44; i++)
		{
			if (game.MainScreen.ControlledShip == null)
			{
				Launch();
			}
			Ship s = game.MainScreen.ControlledShip;
			Ship prey = Field<ObjectLink[]>("spaceJunk").Select(l => l.AsShip()).Where(j => j != null && j.FadeOutTime <= 0f)
				.OrderBy(j => (j.Position - s.Position).magnitude).FirstOrDefault();
			int left = Field<int>("junkToDestroy");
			if (prey != null)
			{
				Fly(prey, () => Field<int>("junkToDestroy") < left || prey.FadeOutTime > 0f, 600);
			}
		}
		Assert.Equal(45, Intro.Stage);

		// The Squishian planet: attacked by hand, then taken by ships on autopilot.
		ContinueTo(46);
		Planet squishian = Field<ObjectLink>("squishianPlanet").AsPlanet();
		for (int i = 0; i < 5 && Intro.Stage != 50; i++)
		{
			Launch();
			Fly(squishian, () => Intro.Stage == 50);
		}
		ContinueTo(52);
		for (int i = 0; i < 40 && Intro.Stage == 52; i++)
		{
			Launch(true);
			Play.Run(200);
		}
		Assert.Equal(0, squishian.OwnerGod);

		ContinueTo(300);
		Assert.Equal("Move on to the Campaign", game.MainScreen.PausePopup.lines[0]);
		Play.Click(game.MainScreen.PausePopup.buttons[0]);
		Play.Run(2);
		Assert.Null(game.CurrentFlowController);
		Assert.NotNull(Play.Find<UIControl_Button>("beginbutton"));
	}

	// Escape, Quit and yes: the pause menu saves the level for Continue, then leaves it.
	static void Quit()
	{
		Play.Escape();
		PauseMenuPopup pause = game.MainScreen.PausePopup;
		Play.Click(pause.buttons[4]);
		Play.Run(1);
		Play.Click(((SurePopup)pause.NextPopup).buttons[0]);
		Play.Run(2);
	}

	static string Objects()
	{
		string ids = "";
		for (RelativityObject o = game.TheGalaxy.HeavyObjectListHead; o != null; o = o.Next)
		{
			ids += o.ObjIndex + " ";
		}
		return ids;
	}

	[Fact]
	public void ContinueGoesOnWithTheQuitTutorialInTheSameWorld()
	{
		Play.Boot();
		game.The.StartIntroduction();
		Play.Run(2);
		ContinueTo(11);
		string world = Objects();
		for (int i = 0; i < 2; i++)
		{
			Quit();
			Play.Click(Play.Find<UIControl_Button>("frontend_continue"));
			Play.Run(2);
			Assert.Equal(11, Intro.Stage);
			Assert.True(Pop().PopupController.gameObject.active);
			float played = Intro.TimePlayed;
			Play.Run(30);
			Assert.True(Intro.TimePlayed > played);
			Assert.Equal(world, Objects());
		}
		Assert.True(Continue());
		Assert.Equal(12, Intro.Stage);
	}

	[Fact]
	public void QuittingATutorialLeavesNoPopupOverTheFrontEnd()
	{
		Play.Boot();
		game.The.StartIntroduction();
		for (int i = 0; i < 600 && Pop() == null; i++)
		{
			Play.Run(1);
		}
		TextPopup popup = Pop();
		Quit();
		Assert.NotNull(Play.Find<UIControl_Button>("frontend_campaign"));
		Assert.Null(game.MainScreen.PopupListHead);
		Assert.False(popup.PopupController.gameObject.active);
	}

	[Fact]
	public void ScienceTutorialPlaysThroughToTheFrontEnd()
	{
		Play.Boot();
		PersistentData.SetString(game.AUTO_SAVE_KEY, "");
		Play.Click(Play.Find<UIControl_Button>("frontend_science"));
		Play.Run(2);
		// Stages 1 to 3 show their pictures, five seconds each.
		Play.Run(900);
		int last = 0;
		while (game.CurrentFlowController != null)
		{
			if (last != 16 && ((ScienceController)game.CurrentFlowController).Stage == 16)
			{
				// Continue after quitting at the time bombs goes on with the bombs of the save alone.
				string world = Objects();
				Quit();
				Play.Click(Play.Find<UIControl_Button>("frontend_continue"));
				Play.Run(2);
				Assert.Equal(world, Objects());
			}
			last = ((ScienceController)game.CurrentFlowController).Stage;
			Assert.True(Continue(), "no continue at stage " + last);
		}
		Assert.Equal(299, last);
		Assert.NotNull(Play.Find<UIControl_Button>("frontend_campaign"));
		Assert.False(PersistentData.HasKey(game.AUTO_SAVE_KEY));
	}

	static string Text(string resource)
	{
		return string.Join("\n", File.ReadAllText(Path.Combine(Host.ResourcesPath, resource + ".txt")).Split('\n').Skip(1));
	}

	static TextPopupController Shown()
	{
		return (TextPopupController)game.MainScreen.InventedPopup.PopupController;
	}

	// Campaign level 1 with its briefing closed.
	static void StartLevel()
	{
		Play.Boot();
		game.The.StartNewCampaign(1);
		Play.Run(150);
		Play.CloseBriefing();
	}

	[Fact]
	public void TimedTipPausesTheLevelAndShowsOnce()
	{
		StartLevel();
		for (int i = 0; i < 3000 && game.MainScreen.InventedPopup == null; i++)
		{
			Play.Run(1);
		}
		Assert.Equal(Text("Introduction/tip00"), Shown().textScroller.GetText());
		Assert.NotEqual(0, game.MainScreen.Flags & RelativityScreen.Flag_Paused);
		Play.Run(150);
		Play.Click(Shown().ButtonsGO[1]);
		Assert.Null(game.MainScreen.InventedPopup);
		Assert.Equal(0, game.MainScreen.Flags & RelativityScreen.Flag_Paused);

		// Once per device, except tips 3 and 9.
		game.MainScreen.Tip(0);
		Assert.Null(game.MainScreen.InventedPopup);
		game.MainScreen.Tip(3);
		game.MainScreen.ButtonClicked(0, null);
		game.MainScreen.Tip(3);
		Assert.NotNull(game.MainScreen.InventedPopup);
	}

	[Fact]
	public void FirstInventionShowsItsInfoScreen()
	{
		StartLevel();
		Planet home = game.Gods[0].Planets[0];
		game.TheCamera.CameraLookAt = home.Position3D;
		Tap(home);
		ClickRow(((InventionPopupController)Choose(1).PopupController).menuList);
		ClickRow(((InventionPopupController)game.MainScreen.CentralWheelMenu.NextPopup.PopupController).menuList);
		int idx = game.CurrentFlowController.InventionQueue[0];
		for (int i = 0; i < 6000 && game.MainScreen.InventedPopup == null; i++)
		{
			Play.Run(1);
		}
		Assert.Equal(Text("Inventions/InventedText" + idx.ToString("00")), Shown().textScroller.GetText());
		Assert.NotEqual(0, game.MainScreen.Flags & RelativityScreen.Flag_Paused);
		Assert.Equal(1, PersistentData.GetInt("FirstTimeInvented_" + idx, 0));
	}
}
