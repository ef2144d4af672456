using Priralin;
using UnityEngine;
using Xunit;

// Level select, wormholes, the store and Einsteinium, driven through their buttons. The desktop
// store grants a request after 5 s (300 frames); each test lets its requests finish.
public class EconomyTests
{
	const int Granted = 320;
	static Planet home;

	static void Click(string id)
	{
		Play.Click(Play.Find<UIControl>(id));
		Play.Run(2);
	}

	// Answer i of the level's popup, or else of the one selection popup shown (SurePopup, UnlockPopup...).
	static void Answer(int i)
	{
		NewSelectionPopup popup = game.MainScreen.newPopup as NewSelectionPopup;
		Play.Click(popup != null ? popup.buttons[i] : game.ui.FindControls<UIControl_Button>().FindAll(b => b.id == "select_button")[i]);
		Play.Run(2);
	}

	// Closes the message boxes shown (their count is static, so a box left open outlives the test).
	static void CloseMessages()
	{
		for (int i = 0; i < 5 && Play.Find<UIControl>("SimplePopup_button") != null; i++)
		{
			Click("SimplePopup_button");
		}
		Assert.Null(Play.Find<UIControl>("SimplePopup_button"));
	}

	static void OpenCampaign(int levelsComplete)
	{
		Play.Boot();
		PersistentData.SetInt("LevelsComplete", levelsComplete);
		game.The.OpenCampaignProgress();
		Play.Run(2);
	}

	// Level 1 with its briefing closed.
	static void StartLevel()
	{
		Play.Boot();
		game.The.StartNewCampaign(1);
		Play.Run(150);
		home = game.Gods[0].Planets[0];
		Play.CloseBriefing();
		game.TheCamera.CameraLookAt = home.Position3D;
		Play.Run(30);
	}

	// The home planet's wheel, then its button 2 (build) or 1 (invent); the first entry is queued by
	// two presses.
	static FreemiumButton QueueFirst(int wheelButton)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(home.renderObj.GetGameObject().transform.position);
		Play.Press(p.x, p.y);
		Popup wheel = game.MainScreen.CentralWheelMenu;
		Play.Click(((CentralWheelPopupController)wheel.PopupController).buttonGameObjects[wheelButton]);
		Play.Run(2);
		PopupController c = wheel.NextPopup.PopupController;
		MenuList list = wheelButton == 2 ? ((BuildPopupController)c).menuList : ((InventionPopupController)c).menuList;
		Play.Click(Play.Row(list, 0));
		Play.Click(Play.Row(list, 0));
		Play.Run(2);
		MenuList queue = wheelButton == 2 ? ((BuildPopupController)c).inventingMenuList : ((InventionPopupController)c).inventingMenulist;
		return Play.Row(queue, 0).GetComponent<FreemiumButton>();
	}

	[Fact]
	public void CampaignScreenOpensLevelsByProgressAndShowsTheirStats()
	{
		Play.Boot();
		PersistentData.SetInt("PlanetsSettled_1", 7);
		PersistentData.SetInt("EnemiesDestroyed_1", 12);
		game.The.OpenCampaignProgress();
		Play.Run(2);
		Assert.True(Play.Find<UIControl_ToggleButton>("level_1").enabled);
		Assert.False(Play.Find<UIControl_ToggleButton>("level_2").enabled);
		Assert.False(Play.Find<UIControl_Button>("wormhole_1").enabled);

		Click("level_1");
		Assert.Equal("07", Play.Find<UIControl_Label>("GridDisplay0").text);
		Assert.Equal("00", Play.Find<UIControl_Label>("GridDisplay1").text);
		Assert.Equal("12", Play.Find<UIControl_Label>("GridDisplay2").text);
	}

	[Fact]
	public void BeginStartsTheSelectedLevel()
	{
		OpenCampaign(0);
		Click("level_1");
		Click("beginbutton");
		Assert.IsType<CampaignController>(game.CurrentFlowController);
		Assert.Equal(1, game.CurrentFlowController.GetLevel());
	}

	// The free build opens ten levels per wormhole: the first is a gift of 30, the second costs 200
	// and, when short, offers the store.
	[Fact]
	public void WormholesOpenTenLevelsEachForEinsteinium()
	{
		OpenCampaign(15);
		// The upsell first: More Info, then More Games closes it.
		Answer(1);
		Answer(1);
		Assert.True(Play.Find<UIControl_ToggleButton>("level_10").enabled);
		Assert.False(Play.Find<UIControl_ToggleButton>("level_11").enabled);

		Click("wormhole_1");
		Answer(0);
		Assert.Equal(80, game.ownedEinsteinium);
		Assert.Equal(1, PersistentData.GetInt("WormholesEntered", 0));
		Assert.True(Play.Find<UIControl_ToggleButton>("level_11").enabled);
		Assert.False(Play.Find<UIControl_ToggleButton>("level_17").enabled);

		PersistentData.SetInt("LevelsComplete", 20);
		Play.Run(2);
		Click("wormhole_2");
		Answer(0);
		Assert.Equal(80, game.ownedEinsteinium);
		Assert.Equal(1, PersistentData.GetInt("WormholesEntered", 0));
		Answer(0);
		Assert.NotNull(Play.Find<UIControl>("store_root"));
	}

	// Unlocking lifts the cap of ten levels per wormhole, as in the paid build.
	[Fact]
	public void UpsellUnlocksTheFullGameOnce()
	{
		OpenCampaign(10);
		Assert.False(Play.Find<UIControl_Button>("beginbutton").visible);
		// More Info, then Unlock.
		Answer(1);
		Answer(0);
		Assert.Equal(1, InAppPurchaseManager.Get().CountPendingTransactions());
		Play.Run(Granted);
		Assert.True(StoreScreen.HasUnlockedFullGame());
		Assert.Equal(1, PersistentData.GetInt("UnlockedFullGame", 0));
		Assert.Equal("Thank you for unlocking the full game!", Play.Find<UIControl_Label>("SimplePopupText").text);
		CloseMessages();
		Assert.True(Play.Find<UIControl_ToggleButton>("level_11").enabled);
		Assert.False(Play.Find<UIControl_Button>("wormhole_1").enabled);

		game.The.OpenCampaignProgress();
		Play.Run(2);
		Assert.Empty(game.ui.FindControls<UIControl_Button>().FindAll(b => b.id == "select_button"));
	}

	[Fact]
	public void StoreSellsEinsteiniumPacks()
	{
		OpenCampaign(0);
		Click("e_button");
		Play.Run(900);
		UIControl_Container pack = Play.Find<UIControl_Container>("iapbutton_1");
		Assert.Equal("USD 2.99", pack.FindControl<UIControl_Label>("pricetag", true).text);
		Play.Click(pack.FindControl<UIControl_Button>(true));
		Play.Run(Granted);
		Assert.Equal(450, game.ownedEinsteinium);
		Assert.Null(Play.Find<UIControl>("store:removeads"));

		Click("store:back");
		Assert.NotNull(Play.Find<UIControl>("frontend_campaign"));
	}

	[Fact]
	public void DoublerAndUnlockAreBoughtOnceInTheStore()
	{
		Play.Boot();
		game.The.OpenStore();
		Play.Run(2);
		UIControl_Container doubler = Play.Find<UIControl_Container>("e_doubler");
		Play.Click(doubler.FindControl<UIControl_Button>(true));
		Play.Run(Granted);
		Assert.Equal(2, StoreScreen.eMultiplier);
		Assert.NotNull(doubler.FindControl<UIControl>("owned_badge", true));
		Play.Click(doubler.FindControl<UIControl_Button>(true));
		Assert.Equal(0, InAppPurchaseManager.Get().CountPendingTransactions());

		Play.Click(Play.Find<UIControl_Container>("store:unlock_full_game").FindControl<UIControl_Button>(true));
		Play.Run(Granted);
		Assert.Null(Play.Find<UIControl>("store:unlock_full_game"));
		Assert.Equal(1, PersistentData.GetInt("UnlockedFullGame", 0));
		CloseMessages();
	}

	[Fact]
	public void EveryThreeInvitedFriendsPayEinsteinium()
	{
		Facebook.newFriendsRecommendedDelegate = null;
		Play.Boot();
		game.The.OpenStore();
		Play.Run(2);
		Click("facebook_button");
		Click("facebook_button");
		Assert.True(Facebook.IsSessionOpen());

		// The dialog's answers: three new friends pay; one new and one invited before count one.
		int before = game.ownedEinsteinium;
		MessagingPlugin_Editor dialog = (MessagingPlugin_Editor)Messaging.plugin;
		dialog.AddMessage("Priralin.Facebook.DialogCompleteWithUrl", "fbconnect://success?request=1&to%5B0%5D=7&to%5B1%5D=8&to%5B2%5D=9");
		Play.Run(2);
		Assert.Equal(before + 25, game.ownedEinsteinium);
		Assert.Equal("Invite\n3 friends!", Play.Find<UIControl_Label>("numberoffriends").text);
		dialog.AddMessage("Priralin.Facebook.DialogCompleteWithUrl", "fbconnect://success?request=2&to%5B0%5D=7&to%5B1%5D=10");
		Play.Run(2);
		Assert.Equal(before + 25, game.ownedEinsteinium);
		Assert.Equal(2, PersistentData.GetInt("FacebookFriendsToRecommend", 0));
		CloseMessages();
	}

	// Each launch of the program draws other random numbers: the same invites from a fresh profile
	// emulate other friend selections.
	[Fact]
	public void EachLaunchEmulatesOtherInvitedFriends()
	{
		// The store, Invite (opens the session), then Invite eight times.
		string input = "10 move 512 276\n11 press\n12 release\n20 move 916 589\n";
		for (int f = 40; f < 490; f += 50)
		{
			input += f + " press\n" + (f + 1) + " release\n";
		}
		string[] first = Emulated(Play.Launch(500, input)), second = Emulated(Play.Launch(500, input));
		Assert.Equal(8, first.Length);
		Assert.Equal(8, second.Length);
		Assert.NotEqual(first, second);
	}

	static string[] Emulated(string log)
	{
		return System.Array.FindAll(log.Split('\n'), line => line.StartsWith("Emulating"));
	}

	[Fact]
	public void BuildIsFinishedNowForEinsteinium()
	{
		StartLevel();
		FreemiumButton row = QueueFirst(2);
		int ships = home.CountDockedShips();
		Play.Click(row.itemFinishNowButton);
		Assert.Equal(0, home.PlayerPlanet.NumBuildQueue);
		Assert.Equal(ships + 1, home.CountDockedShips());
		Assert.Equal(49, game.ownedEinsteinium);
	}

	// Left to the planet's own work, a queued build finishes and is no longer marked queued.
	[Fact]
	public void AQueuedBuildFinishesByThePlanetsWork()
	{
		StartLevel();
		QueueFirst(2);
		int build = home.PlayerPlanet.BuildQueue[0];
		int ships = home.CountDockedShips();
		for (int i = 0; i < 60 * 60 && home.PlayerPlanet.NumBuildQueue > 0; i++)
		{
			Play.Run(1);
		}
		Assert.Equal(0, home.PlayerPlanet.NumBuildQueue);
		Assert.Equal(ships + 1, home.CountDockedShips());
		Assert.Equal(PlayerPlanet.BuildFlags_Built, home.PlayerPlanet.BuildFlags[build]);
	}

	[Fact]
	public void InventionIsFinishedNowForEinsteinium()
	{
		StartLevel();
		FreemiumButton row = QueueFirst(1);
		int invention = game.CurrentFlowController.InventionQueue[0];
		Play.Click(row.itemFinishNowButton);
		Assert.Equal(0, game.CurrentFlowController.NumInventionQueue);
		Assert.NotEqual(0, game.CurrentFlowController.InventionFlags[invention] & FlowController.InventionFlags_Invented);
		Assert.Equal(49, game.ownedEinsteinium);
	}

	// Short of Einsteinium, a speed-up or the HUD's button offers the store, which goes back to the
	// level.
	[Fact]
	public void ShortOfEinsteiniumTheLevelOffersTheStore()
	{
		StartLevel();
		Click("e_button");
		Assert.IsType<BuyEinsteiniumPopup>(game.MainScreen.newPopup);
		Answer(1);
		Assert.Null(game.MainScreen.newPopup);

		FreemiumButton row = QueueFirst(2);
		game.ownedEinsteinium = 0;
		Assert.DoesNotContain("Exception", Capture.Log(() => Play.Click(row.itemFinishNowButton)));
		Assert.IsType<BuyEinsteiniumPopup>(game.MainScreen.newPopup);
		Assert.Equal(1, home.PlayerPlanet.NumBuildQueue);
		FlowController level = game.CurrentFlowController;
		Answer(0);
		Assert.NotNull(Play.Find<UIControl>("store_root"));
		Click("store:back");
		Assert.Same(level, game.CurrentFlowController);
		Assert.NotNull(Play.Find<UIControl>("e_button"));
	}

	// A settled planet may hold Einsteinium, up to the level's cap; the first win pays e_per_win.
	[Fact]
	public void SettlingAndWinningEarnEinsteinium()
	{
		Play.Level(2);
		game.GeneralRandom = new System.Random(3);
		game.Gods[0].Planets[0].CheckPlanetE();
		Assert.IsType<GainedEinsteiniumPopup>(game.MainScreen.newPopup);
		int gained = PersistentData.GetInt("E_GAIN_THIS_LEVEL", 0);
		Assert.InRange(gained, FinanceSettings.planetEMin, FinanceSettings.planetEMax);
		Answer(0);
		Assert.Equal(50 + gained, game.ownedEinsteinium);

		PersistentData.SetInt("E_GAIN_THIS_LEVEL", FinanceSettings.maxEPerLevel);
		game.GeneralRandom = new System.Random(3);
		game.Gods[0].Planets[0].CheckPlanetE();
		Assert.Null(game.MainScreen.newPopup);

		while (game.Gods[1].NumPlanets > 0)
		{
			game.Gods[1].Planets[0].Destroy(true);
		}
		Play.Run(3);
		Assert.IsType<GainedEinsteiniumPopup>(game.MainScreen.newPopup);
		Answer(0);
		Assert.Equal(50 + gained + FinanceSettings.ePerWin, game.ownedEinsteinium);
	}
}
