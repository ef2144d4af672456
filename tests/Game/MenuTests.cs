/*
 * Drives the menus by pointer input through Play and asserts on popups, UserSettings, log text and
 * sound sources. Each test boots a fresh data folder, and StartLevel reseeds GeneralRandom so
 * level 1 plays the same each time. Clicks wait the frame a control needs to react, and Playing is
 * shared with LevelTests.
 */
using Priralin;
using UnityEngine;
using Xunit;
using static Capture;

// The menus: pause and end of level, help, options, more games, the sound switch and voices, ads and analytics
// events, driven by pointer input on their buttons.
public class MenuTests
{
	// A click on a studio UI control is read by its owner on the next frame.
	static void Click(UIControl control)
	{
		// Without the extra frame the owner has not yet read the click, so the following asserts
		// would see the old state.
		Play.Click(control);
		Play.Run(1);
	}

	// Campaign level 1 with its briefing closed.
	static void StartLevel()
	{
		game.GeneralRandom = new System.Random(1);
		game.The.StartNewCampaign(1);
		Play.Run(150);
		Play.CloseBriefing();
		Play.Run(2);
	}

	// The level, paused by the HUD's pause button.
	static PauseMenuPopup Pause()
	{
		Play.Boot();
		StartLevel();
		Click(Play.Find<UIControl_Button>("pause_button"));
		return game.MainScreen.PausePopup;
	}

	// The text a help row opens, then its continue button (shown after two seconds).
	static string ReadAndClose(NewSelectionPopup menu, int row)
	{
		Click(menu.buttons[row]);
		// 150 frames, 2.5 s, is past the two-second delay; ButtonsGO[1] is continue, and the popup
		// must be gone a frame later.
		Play.Run(150);
		TextPopupController text = (TextPopupController)menu.NextPopup.PopupController;
		string shown = text.textScroller.GetText();
		Play.Click(text.ButtonsGO[1]);
		Play.Run(1);
		Assert.Null(menu.NextPopup);
		return shown;
	}

	// Row i of the selection prompt on screen.
	static UIControl_Button SelectRow(int i)
	{
		// Indexes every select_button control in FindControls' order; an index past the count
		// throws.
		return game.ui.FindControls<UIControl_Button>().FindAll(b => b.id == "select_button")[i];
	}

	[Fact]
	public void PauseOptionsSetTheMusicVolumeAndBackReturnsToThePause()
	{
		PauseMenuPopup pause = Pause();
		Assert.NotEqual(0, game.MainScreen.Flags & RelativityScreen.Flag_Paused);

		// buttons[3] opens the options; music starts at 10, so one minus gives 9 in the setting
		// and the label.
		Click(pause.buttons[3]);
		UIControl_Container music = Play.Find<UIControl_Container>("OptionButton1");
		Click(music.FindControl<UIControl_Button>("opt_minus_button"));
		Assert.Equal(9, UserSettings.musicVolume);
		Assert.Equal("9", music.FindControl<UIControl_Label>("Option:value").text);

		Click(Play.Find<UIControl_Button>("opt_back_button"));
		Assert.Null(Play.Find<UIControl>("OptionsMenu"));
		Click(pause.buttons[0]);
		Assert.Null(game.MainScreen.PausePopup);
		Assert.Equal(0, game.MainScreen.Flags & RelativityScreen.Flag_Paused);
	}

	[Fact]
	public void EscapeClosesTheOptionsAndThePauseMenu()
	{
		PauseMenuPopup pause = Pause();
		Click(pause.buttons[3]);
		// A single Escape closes the options and the pause menu together and unpauses.
		Play.Escape();
		Play.Run(1);

		Assert.Null(Play.Find<UIControl>("OptionsMenu"));
		Assert.Null(game.MainScreen.PausePopup);
		Assert.Null(Play.Find<UIControl>("select_button"));
		Assert.Equal(0, game.MainScreen.Flags & RelativityScreen.Flag_Paused);
	}

	[Fact]
	public void FrontEndOptionsStepTheGraphicsDetailWithinItsRange()
	{
		Play.Boot();
		Click(Play.Find<UIControl_Button>("frontend_options"));
		Assert.Null(Play.Find<UIControl>("frontend_campaign"));
		UIControl_Container detail = Play.Find<UIControl_Container>("OptionButton0");
		// On a fresh profile detail is already HIGH, so plus leaves it there; three minus presses
		// end at LOW.
		Click(detail.FindControl<UIControl_Button>("opt_plus_button"));
		Assert.Equal(GraphicsLOD.HIGH, UserSettings.graphicsLOD);
		for (int i = 0; i < 3; i++)
		{
			Click(detail.FindControl<UIControl_Button>("opt_minus_button"));
		}
		Assert.Equal(GraphicsLOD.LOW, UserSettings.graphicsLOD);
		Assert.Equal("LOW", detail.FindControl<UIControl_Label>("Option:value").text);

		Click(Play.Find<UIControl_Button>("opt_back_button"));
		Assert.NotNull(Play.Find<UIControl>("frontend_campaign"));
	}

	[Fact]
	public void RestartAsksFirstAndQuitSavesAndLogsForContinue()
	{
		PauseMenuPopup pause = Pause();
		// Restart needs the SurePopup's confirm; three frames later the briefing is up again.
		Click(pause.buttons[2]);
		Click(((SurePopup)pause.NextPopup).buttons[0]);
		Assert.Null(game.MainScreen.PausePopup);
		Play.Run(3);
		Assert.NotNull(game.MainScreen.InventedPopup);

		StartLevel();
		Click(Play.Find<UIControl_Button>("pause_button"));
		pause = game.MainScreen.PausePopup;
		// Quit's confirm logs Game_Quit, ends the flow controller and leaves the continue button
		// visible.
		Click(pause.buttons[4]);
		string log = Log(() => Click(((SurePopup)pause.NextPopup).buttons[0]));
		Assert.Contains("Analytics.LogEvent(Game_Quit", log);
		Assert.Null(game.CurrentFlowController);
		Assert.True(Play.Find<UIControl_Button>("frontend_continue").visible);
	}

	[Fact]
	public void LevelCompleteMovesOnWithAdvertsAndLevelFailedRestartsAtOnce()
	{
		Play.Boot();
		StartLevel();
		// With LevelsComplete at 1 the menu offers to move on; that click logs a Campaign advert
		// request.
		PersistentData.SetInt("LevelsComplete", 1);
		((CampaignController)game.CurrentFlowController).LevelComplete();
		PauseMenuPopup complete = game.MainScreen.PausePopup;
		Assert.Equal("Move on to the next level", complete.lines[0]);
		string log = Log(() => Click(complete.buttons[0]));
		Assert.NotNull(Play.Find<UIControl>("beginbutton"));
		Assert.False(Adverts.disableAds);
		Assert.Contains("ChartBoost.ShowAdvert(\"Campaign\")", log);

		// The free build's unlock prompt: More Info, then More Games shows the ad network's more apps.
		Click(SelectRow(1));
		log = Log(() => Click(SelectRow(1)));
		Assert.Contains("more apps", log);

		StartLevel();
		// Loops on Planets[0], as each destroy takes the planet off the list; the fail menu's
		// restart acts at once, with no SurePopup.
		while (game.Gods[0].NumPlanets > 0)
		{
			game.Gods[0].Planets[0].Destroy(true);
		}
		Play.Run(2);
		PauseMenuPopup failed = game.MainScreen.PausePopup;
		Assert.Equal("Restart Level", failed.lines[0]);
		Click(failed.buttons[0]);
		Assert.Null(failed.NextPopup);
		Play.Run(3);
		Assert.False(game.CurrentFlowController.IsLevelFailed);
		Assert.True(game.Gods[0].NumPlanets > 0);
	}

	[Fact]
	public void HelpShowsHintsBuildsInventionsAndTheBriefing()
	{
		PauseMenuPopup pause = Pause();
		Click(pause.buttons[1]);
		HelpMenuPopup help = (HelpMenuPopup)pause.NextPopup;

		Click(help.buttons[2]);
		HintsMenuPopup hints = (HintsMenuPopup)help.NextPopup;
		Assert.Contains("Autopilot", ReadAndClose(hints, 1));
		Assert.NotEqual("", ReadAndClose(hints, 0));
		Click(hints.buttons[5]);
		Assert.Null(help.NextPopup);

		Click(help.buttons[3]);
		HelpBuildMenuPopup builds = (HelpBuildMenuPopup)help.NextPopup;
		// Build rows follow game.Builds by index with buttons[11] as back; inventions list from
		// Inventions[9], the last button being back.
		Assert.Equal(game.Builds[10].ShortName, builds.lines[10]);
		Assert.Contains("blast", ReadAndClose(builds, 10));
		Click(builds.buttons[11]);

		Click(help.buttons[5]);
		HelpInventMenuPopup unlockable = (HelpInventMenuPopup)help.NextPopup;
		Assert.Equal(game.Inventions[9].ShortName, unlockable.lines[0]);
		Assert.Contains("wormholes", ReadAndClose(unlockable, 0));
		Click(unlockable.buttons[unlockable.numSelections - 1]);

		Click(help.buttons[1]);
		Assert.Null(game.MainScreen.PausePopup);
		Assert.NotNull(game.MainScreen.InventedPopup);
	}

	[Fact]
	public void MoreGamesOpensTheStudioLinksAndBackReturnsToTheFrontEnd()
	{
		Play.Boot();
		Assert.True(Play.Find<UIControl_Button>("frontend_moregames").visible);
		Click(Play.Find<UIControl_Button>("frontend_moregames"));
		string log = Log(() => Click(Play.Find<UIControl_Button>("mg_rel_button")));
		Assert.Contains("OpenURL: https://", log);

		Click(Play.Find<UIControl_Button>("mg_back_button"));
		Assert.Null(Play.Find<UIControl>("mg_back_button"));
		Assert.NotNull(Play.Find<UIControl>("frontend_campaign"));
	}

	[Fact]
	public void SoundSwitchIsStoredAndTakesEffectOnTheNextFrame()
	{
		Play.Boot();
		string text;
		SoundManager.DebugMenuOptionSoundOff(out text, true);
		// The text names the option the next press gives; SOUND_OFF changes only a frame later.
		Assert.Equal("SOUND ON", text);
		Play.Run(1);
		Assert.True(game.SOUND_OFF);

		SoundManager.DebugMenuOptionSoundOff(out text, true);
		Assert.Equal("SOUND OFF", text);
		Play.Run(1);
		Assert.False(game.SOUND_OFF);
	}

	// The game's sound source playing the named clip, or null.
	internal static AudioSource Playing(string clip)
	{
		// Returns the first playing AudioSource on SoundManager's object with that clip name, or
		// null.
		foreach (AudioSource source in SoundManager.The().GetComponents(typeof(AudioSource)))
		{
			if (source.isPlaying && source.clip != null && source.clip.name == clip)
			{
				return source;
			}
		}
		return null;
	}

	[Fact]
	public void AVoiceQueuedBehindAnotherPlaysAfterItEnds()
	{
		Play.Level(1);
		SoundManager.The().RequestVoice(SoundManager.VOICE_SETTLED);
		SoundManager.The().RequestVoice(SoundManager.VOICE_DESTROYED);
		Play.Run(1);
		// The first voice plays at once while the second waits; 31 frames later neither sounds,
		// and the second gets up to 600 frames to start.
		Assert.NotNull(Playing("voice9settled"));
		Assert.Null(Playing("voice8destroyed"));

		Play.Run(30);
		Assert.Null(Playing("voice9settled"));
		Assert.Null(Playing("voice8destroyed"));
		for (int i = 0; i < 600 && Playing("voice8destroyed") == null; i++)
		{
			Play.Run(1);
		}
		Assert.NotNull(Playing("voice8destroyed"));
	}
}
