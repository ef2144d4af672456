using System;
using Priralin;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TutorialTests
{
	ITestOutputHelper o;
	public TutorialTests(ITestOutputHelper o) { this.o = o; }

	static IntroductionController Intro { get { return (IntroductionController)game.CurrentFlowController; } }

	void Log(string s) { o.WriteLine("[" + Intro.Stage + "] " + s); }

	// Waits for the tutorial popup's continue button and presses it.
	bool Continue()
	{
		for (int i = 0; i < 600; i++)
		{
			Vector3 before = game.TheCamera.CameraLookAt;
			Play.Run(1);
			if ((game.TheCamera.CameraLookAt - before).magnitude > 10) Log("jump at " + i + " " + before + " -> " + game.TheCamera.CameraLookAt + " mouse " + Input.mousePosition + " " + Input.GetMouseButton(0));
			if (Intro.pop != null && Intro.pop.PopupController != null && ((TextPopupController)Intro.pop.PopupController).ButtonsGO[1].active)
			{
				Log("click at " + UICamera.mainCamera.WorldToScreenPoint(((TextPopupController)Intro.pop.PopupController).ButtonsGO[1].transform.position));
				Play.Click(((TextPopupController)Intro.pop.PopupController).ButtonsGO[1]);
				Log("after click look " + game.TheCamera.CameraLookAt);
				Play.Run(2);
				return true;
			}
		}
		return false;
	}

	static Vector3 Screen(RelativityObject ob)
	{
		return Camera.main.WorldToScreenPoint(ob.renderObj.GetGameObject().transform.position);
	}

	static void Tap(RelativityObject ob)
	{
		Vector3 p = Screen(ob);
		Play.Press(p.x, p.y);
	}

	// Steers the controlled ship as a player does, holding the pointer where it should thrust: toward
	// the target, slowing to the target's own speed as it comes close.
	static void Fly(RelativityObject target, Func<bool> done)
	{
		Ship last = null;
		for (int i = 0; i < 6000 && !done() && game.MainScreen.ControlledShip != null; i++)
		{
			Ship s = game.MainScreen.ControlledShip; last = s;
			// Heads for the target, or round the rim of a star that lies on the way.
			Vector2 goal = target.Position, goalVel = target.Velocity;
			for (RelativityObject ob = game.TheGalaxy.HeavyObjectListHead; ob != null; ob = ob.Next)
			{
				Vector2 line = target.Position - s.Position;
				float t = Vector2.Dot(ob.Position - s.Position, line) / line.sqrMagnitude;
				Vector2 off = s.Position + line * t - ob.Position;
				if (ob is Star && t > 0f && (1f - t) * line.magnitude > 120f && off.magnitude < 60f)
				{
					goal = ob.Position + (off.magnitude > 1f ? off : new Vector2(-line.y, line.x)) * (90f / Mathf.Max(off.magnitude, 1f));
					goalVel = Vector2.zero;
				}
			}
			Vector2 to = goal - s.Position;
			Vector2 steer = to * (Mathf.Min(40f, to.magnitude / 2f) / to.magnitude) + goalVel - s.Velocity;
			for (RelativityObject ob = game.TheGalaxy.HeavyObjectListHead; ob != null; ob = ob.Next)
			{
				Vector2 away = s.Position - ob.Position;
				if (ob is Planet && ob != target && away.magnitude < ob.Radius + 15f)
				{
					steer += away * (60f / away.magnitude);
				}
			}
			Vector2 aim = s.Position + steer * (5f / steer.magnitude);
			Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(aim.x, s.Height, aim.y));
			Host.SetMouse(p.x, p.y);
			Host.SetMouseButton(0, steer.magnitude > 0.5f || s.DockedWith != null);
			Play.Run(1);
			if (i % 20 == 0 && s.DockedWith == null) Console.WriteLine("FLY d " + to.magnitude + " pos " + s.Position + " vel " + s.Velocity + " goal " + goal + " rel " + (s.Velocity - target.Velocity).magnitude + " fuel " + s.Fuel + " time " + s.TimeRemaining + " entry " + s.MaxEntryVelocityPerPower + "*" + s.EnginePower);
		}
		Host.SetMouseButton(0, false);
		Play.Run(1);
		if (last != null) { Console.WriteLine("FLY END pos " + last.Position + " vel " + last.Velocity + " time " + last.TimeRemaining + " fuel " + last.Fuel);
		for (RelativityObject ob = game.TheGalaxy.HeavyObjectListHead; ob != null; ob = ob.Next) if ((ob.Position - last.Position).magnitude < 20) Console.WriteLine("  near " + ob + " " + ob.Position + " r " + ob.Radius + " owner " + ob.OwnerGod + " hab " + ((ob as Planet) != null ? ((Planet)ob).HabitableLevel : -9) + " vel " + ob.Velocity); }
	}

	static Popup Choose(int button)
	{
		Relativity.CentralWheelPopup wheel = (Relativity.CentralWheelPopup)game.MainScreen.CentralWheelMenu;
		Play.Click(((CentralWheelPopupController)wheel.PopupController).buttonGameObjects[button]);
		return wheel.NextPopup;
	}

	static T F<T>(string name) { return (T)typeof(IntroductionController).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Intro); }

	[Fact]
	public void Scratch()
	{
		Play.Boot();
		game.GeneralRandom = new System.Random(1);
		Play.Click(game.ui.FindControl<UIControl_Button>("frontend_introduction", true));
		Play.Run(2);
		while (Intro.Stage < 12 && Continue()) { Log("continued"); }
		Planet home = F<ObjectLink>("homePlanet").AsPlanet();
		Planet hab = F<ObjectLink>("habitablePlanet").AsPlanet();
		for (int k = 0; k < 6; k++) { Play.Run(20); Log("look " + game.TheCamera.CameraLookAt + " render " + home.renderObj.GetGameObject().transform.position + " scr " + Screen(home) + " pull " + game.MainScreen.CameraPullObject.Object + " zooms " + CameraPan.singleton.GetZooms() + " campos " + Camera.main.transform.position); }
		Log("home screen " + Screen(home) + " look " + game.TheCamera.CameraLookAt + " homepos " + home.Position + " flags " + game.MainScreen.Flags);
		Vector3 sp = Screen(home);
		Host.SetMouse(sp.x, sp.y);
		Host.SetMouseButton(0, true);
		Play.Run(1);
		Host.SetMouseButton(0, false);
		Play.Run(1);
		RaycastHit hit;
		Log("hit " + Physics.Raycast(Camera.main.ScreenPointToRay(new Vector2(sp.x, sp.y)), out hit) + " " + (hit.collider != null ? hit.transform.gameObject.name : "-") + " hovered " + UICamera.hoveredObject + " sel " + UICamera.selectedObject + " last " + UICamera.lastHit.collider);
		Play.Run(2);
		Log("after tap, wheel " + game.MainScreen.CentralWheelMenu);
		Popup ships = Choose(0);
		Play.Run(2);
		Log("ships " + ships);
		Play.Click(((ShipSelectPopupController)ships.PopupController).launchEventHandler.gameObject);
		Play.Run(2);
		Log("controlled " + game.MainScreen.ControlledShip);
		Fly(hab, () => Intro.Stage == 19);
		Log("flown; hab owner " + hab.OwnerGod);
		Log("look " + game.TheCamera.CameraLookAt);
		while (Intro.Stage < 23 && Continue()) { Log("continued; look " + game.TheCamera.CameraLookAt); }
		for (int k = 0; k < 6; k++) { Play.Run(40); Log("look " + game.TheCamera.CameraLookAt + " home " + home.Position + " scr " + Screen(home) + " pull " + game.MainScreen.CameraPullObject.Object + " " + game.MainScreen.CameraPullRange + " zooms " + CameraPan.singleton.GetZooms() + " campos " + Camera.main.transform.position); }
		Log("home scr " + Screen(home) + " flags " + game.MainScreen.Flags + " ctrl " + game.MainScreen.ControlledShip + " look " + game.MainScreen.LookAtObject.Object);
		Tap(home);
		Play.Run(2);
		Log("wheel " + game.MainScreen.CentralWheelMenu + " hovered " + UICamera.hoveredObject + " sel " + UICamera.selectedObject);
		Popup inv = Choose(1);
		Play.Run(2);
		Log("inv " + inv);
		InventionPopupController invent = (InventionPopupController)inv.PopupController;
		Play.Click(invent.menuList.GridGameObject.transform.GetChild(0).gameObject);
		Play.Click(invent.menuList.GridGameObject.transform.GetChild(0).gameObject);
		Play.Run(2);
		Log("queued " + game.CurrentFlowController.NumInventionQueue);
		for (int k = 0; k < 100 && Intro.Stage == 27; k++) Play.Run(60);
		Log("invented " + game.CurrentFlowController.InventionFlags[12] + " wheel " + game.MainScreen.CentralWheelMenu);
		while (Intro.Stage < 29 && Continue()) { Log("continued"); }
		Planet hab2 = F<ObjectLink>("habitablePlanet2").AsPlanet();
		Play.Run(240);
		Tap(home);
		Play.Run(2);
		Log("wheel " + game.MainScreen.CentralWheelMenu);
		Popup ships2 = Choose(0);
		Play.Run(2);
		Play.Click(((ShipSelectPopupController)ships2.PopupController).launchEventHandler.gameObject);
		Play.Run(2);
		Log("controlled " + game.MainScreen.ControlledShip);
		Fly(hab2, () => Intro.Stage == 40);
		Log("flown2 " + hab2.OwnerGod);
		while (Intro.Stage < 41 && Continue()) { Log("continued"); }
		Play.Run(30);
		Play.Click(game.ui.FindControl<UIControl_Button>("plan_sel_button", true));
		Play.Run(2);
		Log("planet select " + game.MainScreen.PlanetSelect);
		Play.Click(((PlanetSelectionPopupController)game.MainScreen.PlanetSelect.PopupController).selectButton);
		Play.Run(2);
		Log("selected; wheel " + game.MainScreen.CentralWheelMenu);
		Play.Run(200);
		if (game.MainScreen.CentralWheelMenu != null) Play.Click(((CentralWheelPopupController)game.MainScreen.CentralWheelMenu.PopupController).buttonGameObjects[4]);
		Play.Run(2);
		Log("wheel closed");
		while (Intro.Stage < 44 && Continue()) { Log("continued"); }
	}
}
