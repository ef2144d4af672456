using UnityEngine;
using Xunit;

// The in-level menus, driven by pointer input through the UI camera: popup, controller and view.
public class PopupTests
{
	static Planet home;

	// Level 1 of the campaign, its briefing shown long enough (2 s) for its continue button.
	static void StartLevel()
	{
		Play.Boot();
		game.The.StartNewCampaign(1);
		Play.Run(150);
		home = game.Gods[0].Planets[0];
	}

	// The level, briefing closed by its continue button, and the wheel of the home planet opened by a
	// tap on the planet.
	static Relativity.CentralWheelPopup OpenWheel()
	{
		StartLevel();
		Play.CloseBriefing();
		game.TheCamera.CameraLookAt = home.Position3D;
		Play.Run(30);
		Vector3 p = Camera.main.WorldToScreenPoint(home.renderObj.GetGameObject().transform.position);
		Play.Press(p.x, p.y);
		return (Relativity.CentralWheelPopup)game.MainScreen.CentralWheelMenu;
	}

	// The wheel's ship menu, a new ship docked at home.
	static Popup OpenShips()
	{
		Relativity.CentralWheelPopup wheel = OpenWheel();
		home.PlayerPlanet.AddNewShip();
		Popup ships = Choose(wheel, 0);
		Play.Run(2);
		return ships;
	}

	static Popup Choose(Relativity.CentralWheelPopup wheel, int button)
	{
		Play.Click(((CentralWheelPopupController)wheel.PopupController).buttonGameObjects[button]);
		return wheel.NextPopup;
	}

	[Fact]
	public void BriefingShowsItsTextAndContinueResumes()
	{
		StartLevel();
		TextPopup brief = (TextPopup)game.MainScreen.InventedPopup;
		TextPopupController tpc = (TextPopupController)brief.PopupController;
		Assert.NotEqual(0, game.MainScreen.Flags & RelativityScreen.Flag_Paused);
		Assert.NotEqual("", tpc.textScroller.GetText());

		Play.Click(tpc.ButtonsGO[1]);
		Assert.Null(game.MainScreen.InventedPopup);
		Assert.Equal(0, game.MainScreen.Flags & RelativityScreen.Flag_Paused);
	}

	[Fact]
	public void WheelButtonsOpenTheirMenus()
	{
		Relativity.CentralWheelPopup wheel = OpenWheel();
		Assert.NotNull(wheel);

		Assert.IsType<ShipSelectionPopup>(Choose(wheel, 0));
		Play.Click(((ShipSelectPopupController)wheel.NextPopup.PopupController).backEventHandler);
		Assert.IsType<Relativity.InventionSelectionPopup>(Choose(wheel, 1));
		Play.Click(((InventionPopupController)wheel.NextPopup.PopupController).backEventHandler);
		Assert.IsType<Relativity.BuildSelectionPopup>(Choose(wheel, 2));
		Play.Click(((BuildPopupController)wheel.NextPopup.PopupController).backEventHandler);
		Assert.IsType<Relativity.WeaponSelectionPopup>(Choose(wheel, 3));
		Play.Click(((WeaponsPopupController)wheel.NextPopup.PopupController).backEventHandler);

		Play.Click(((CentralWheelPopupController)wheel.PopupController).buttonGameObjects[4]);
		Assert.Null(game.MainScreen.CentralWheelMenu);
	}

	[Fact]
	public void ShipMenuLaunchesAShipAndShowsItsGauges()
	{
		ShipSelectPopupController ships = (ShipSelectPopupController)OpenShips().PopupController;

		Play.Click(ships.launchEventHandler);
		Ship ship = game.MainScreen.ControlledShip;
		Assert.NotNull(ship);
		Assert.Same(home, ship.DockedWith);
		Assert.Null(game.MainScreen.CentralWheelMenu);

		Play.Run(2);
		Assert.True(game.MainScreen.FuelGauge.IsActive());
		Assert.True(game.MainScreen.TimeGauge.IsActive());
		GaugePopupController fuel = (GaugePopupController)game.MainScreen.FuelGauge.PopupController;
		Assert.Equal(ship.Fuel / ship.FuelCapacity, fuel.slider.sliderValue, 3);
	}

	// The list rebuilt while a later row is chosen shows its first ship again, and Launch takes that one.
	[Fact]
	public void ShipMenuRebuiltWhileARowIsChosenLaunchesTheShipItShows()
	{
		ShipSelectPopupController ships = (ShipSelectPopupController)OpenShips().PopupController;
		Play.Click(Play.Row(ships.menuList, 1));
		home.PlayerPlanet.AddNewShip();
		Play.Run(2);

		Assert.Equal(0, ships.currentShipIndex);
		Play.Click(ships.launchEventHandler);
		Assert.Equal(ships.RightShipNameTitle.text, game.MainScreen.ControlledShip.Name);
	}

	// The first docked ship goes as another docks, at the same count: the first row names the new
	// first ship, and Launch takes it.
	[Fact]
	public void ShipMenuRelabelsItsRowsWhenADockedShipIsReplaced()
	{
		ShipSelectPopupController ships = (ShipSelectPopupController)OpenShips().PopupController;
		home.DockedListHead.Destroy(false);
		home.PlayerPlanet.AddNewShip();
		Play.Run(2);

		string shown = Play.Row(ships.menuList, 0).GetComponentInChildren<UILabel>().text;
		Play.Click(ships.launchEventHandler);
		Assert.Equal(shown, game.MainScreen.ControlledShip.Name);
	}

	[Fact]
	public void BuildIsQueuedAndRemoved()
	{
		Relativity.CentralWheelPopup wheel = OpenWheel();
		BuildPopupController build = (BuildPopupController)Choose(wheel, 2).PopupController;
		Play.Run(2);

		Play.Click(Play.Row(build.menuList, 0));
		Play.Click(Play.Row(build.menuList, 0));
		Assert.Equal(1, home.PlayerPlanet.NumBuildQueue);

		Play.Run(2);
		GameObject queued = Play.Row(build.inventingMenuList, 0).GetComponent<FreemiumButton>().itemButton;
		Play.Click(queued);
		Play.Click(queued);
		Assert.Equal(0, home.PlayerPlanet.NumBuildQueue);
	}

	[Fact]
	public void InventionIsQueuedAndRemoved()
	{
		Relativity.CentralWheelPopup wheel = OpenWheel();
		InventionPopupController invent = (InventionPopupController)Choose(wheel, 1).PopupController;
		Play.Run(2);

		Play.Click(Play.Row(invent.menuList, 0));
		Play.Click(Play.Row(invent.menuList, 0));
		Assert.Equal(1, game.CurrentFlowController.NumInventionQueue);

		Play.Run(2);
		GameObject queued = Play.Row(invent.inventingMenulist, 0).GetComponent<FreemiumButton>().itemButton;
		Play.Click(queued);
		Play.Click(queued);
		Assert.Equal(0, game.CurrentFlowController.NumInventionQueue);
	}

	// Engines V1 taken out of the queue as Lifespan V1 goes in: one invention on offer before and
	// after, but another. The row shows it and queues it.
	[Fact]
	public void InventionMenuRowFollowsTheInventionOnOfferAtTheSameCount()
	{
		Relativity.CentralWheelPopup wheel = OpenWheel();
		InventionPopupController invent = (InventionPopupController)Choose(wheel, 1).PopupController;
		FlowController flow = game.CurrentFlowController;
		flow.AddToInventionQueue(RelativityGame.Invent_EngineV1);
		Play.Run(2);

		flow.RemoveFromInventionQueue(RelativityGame.Invent_EngineV1);
		flow.AddToInventionQueue(RelativityGame.Invent_LifespanV1);
		Play.Run(2);
		GameObject row = Play.Row(invent.menuList, 0);
		string shown = row.GetComponentInChildren<UILabel>().text;
		Play.Click(row);
		Play.Click(row);
		Assert.Equal(shown, game.Inventions[flow.InventionQueue[1]].ShortName);
	}

	[Fact]
	public void WeaponMenuTakesOutAWave()
	{
		Relativity.CentralWheelPopup wheel = OpenWheel();
		home.PlayerPlanet.NumSpaceTimeWaves = 1;
		WeaponsPopupController weapons = (WeaponsPopupController)Choose(wheel, 3).PopupController;
		Play.Run(2);

		Play.Click(Play.Row(weapons.menuList, 0));
		Play.Click(weapons.buildEventHandler);
		Assert.Equal(Ship.ShipType_Wave, game.MainScreen.ControlledShip.ShipType);
		Assert.Same(home, game.MainScreen.ControlledShip.DockedWith);
		Assert.Equal(0, home.PlayerPlanet.NumSpaceTimeWaves);
	}

	[Fact]
	public void AutopilotOrderSendsTheShipToAPlanetToSettle()
	{
		Popup ships = OpenShips();
		Ship ship = home.DockedListHead;
		Play.Click(((ShipSelectPopupController)ships.PopupController).autoPilotEventHandler);
		AutoPilotPopupController orders = (AutoPilotPopupController)ships.NextPopup.PopupController;

		// The list opens with the best planet chosen; Select gives the order.
		Play.Click(orders.autoColonise);
		PlanetSelectionPopupController list = (PlanetSelectionPopupController)ships.NextPopup.NextPopup.PopupController;
		Play.Click(list.selectButton);

		Assert.True(ship.OnAutoPilot);
		Assert.True(ship.TargetPlanet.AsPlanet().OwnerGod < 0);
		Assert.Null(game.MainScreen.CentralWheelMenu);
	}

	[Fact]
	public void PlanetListAndGalaxyMapMoveTheCamera()
	{
		StartLevel();
		Play.CloseBriefing();
		Play.Run(10);

		// A press on the middle of the small map centres the camera on the middle of the galaxy.
		GalaxyMapController map = UIRootSingleton.Root.GetComponentsInChildren<GalaxyMapController>()[0];
		BoxCollider box = map.Background.GetComponent<BoxCollider>();
		Vector3 p = UICamera.mainCamera.WorldToScreenPoint(box.transform.TransformPoint(box.center));
		Play.Press(p.x, p.y);
		Galaxy g = game.TheGalaxy;
		Vector3 middle = new Vector3(g.TopCorner.x + g.Extents.x, 0, g.TopCorner.y + g.Extents.y);
		Assert.True((game.TheCamera.CameraLookAt - middle).magnitude < 0.01f);

		// The planet list opens with the best planet chosen; Select turns the camera to it (up to the
		// camera's slack).
		Vector2 start = Camera2D();
		game.MainScreen.OpenPlanetNavigateMenu();
		Play.Run(2);
		Play.Click(((PlanetSelectionPopupController)game.MainScreen.PlanetSelect.PopupController).selectButton);
		Assert.Null(game.MainScreen.PlanetSelect);
		Planet chosen = (Planet)game.MainScreen.LookAtObject.Object;
		Assert.Equal(0, chosen.OwnerGod);
		Play.Run(120);
		Assert.True((Camera2D() - chosen.Position).magnitude < (start - chosen.Position).magnitude / 2f);
	}

	static Vector2 Camera2D()
	{
		return new Vector2(game.TheCamera.CameraLookAt.x, game.TheCamera.CameraLookAt.z);
	}
}
