/*
 * Builds the front-end menu, then on each Update polls its buttons in a fixed order so that at
 * most one click acts per frame. The first clicked button starts a mode, loads the autosave or
 * opens a screen. Options and more games remove the menu's controls and set popupOpen, which
 * freezes Update; PopupClosed, handed to the popup, rebuilds the controls when it closes.
 */
using UnityEngine;
using Priralin;

/// <summary>
/// Front end: the way into the introduction, the science tutorial, the campaign, the store, the
/// options, more games, and the autosaved level.
/// </summary>
public class FrontEndScreen : GameScreen
{
	private UIControl_Button introductionButton;
	private UIControl_Button scienceButton;
	private UIControl_Button campaignButton;
	private UIControl_Button storeButton;
	private UIControl_Button optionsButton;
	private UIControl_Button moreGamesButton;
	private UIControl_Button continueButton;
	/// <summary>
	/// While true, Update returns at once, because the button fields still point at controls that
	/// RemoveControls took away.
	/// </summary>
	private bool popupOpen = false;

	public void AddControls()
	{
		UIControl frontEndRoot = UISystem.CreateControl<UIControl>("frontend_root");
		game.ui.Add(frontEndRoot, true);
		introductionButton = game.ui.FindControl<UIControl_Button>("frontend_introduction", true);
		scienceButton = game.ui.FindControl<UIControl_Button>("frontend_science", true);
		campaignButton = game.ui.FindControl<UIControl_Button>("frontend_campaign", true);
		storeButton = game.ui.FindControl<UIControl_Button>("frontend_store", true);
		optionsButton = game.ui.FindControl<UIControl_Button>("frontend_options", true);
		moreGamesButton = game.ui.FindControl<UIControl_Button>("frontend_moregames", true);
		continueButton = game.ui.FindControl<UIControl_Button>("frontend_continue", true);

		moreGamesButton.visible = GameSettings.allowMoreGamesButton;
		// Continue shows only when an autosave is stored under game.AUTO_SAVE_KEY, the same key
		// LoadGame is given below.
		continueButton.visible = PersistentData.HasKey(game.AUTO_SAVE_KEY);
	}

	public void RemoveControls()
	{
		game.ui.RemoveAll();
	}

	/// <summary>
	/// The options and more games popups take the screen until their back button, which brings
	/// the front end back.
	/// </summary>
	private bool PopupClosed()
	{
		popupOpen = false;
		AddControls();
		return true;
	}

	public override void OnActivate()
	{
		AddControls();
		SoundManager.The().PlayMusic(6, 0.4f, 1.0f);
	}

	public override void OnDeactivate()
	{
		RemoveControls();
	}

	public override bool Update(float elapsed)
	{
		if (popupOpen)
		{
			return true;
		}
		if (introductionButton.Clicked())
		{
			game.The.StartIntroduction();
		}
		else if (scienceButton.Clicked())
		{
			game.The.StartScience();
		}
		else if (campaignButton.Clicked())
		{
			game.The.OpenCampaignProgress();
		}
		else if (storeButton.Clicked())
		{
			game.The.OpenStore();
		}
		else if (continueButton.visible && continueButton.Clicked())
		{
			game.The.LoadGame(game.AUTO_SAVE_KEY);
		}
		else if (optionsButton.Clicked())
		{
			// The flag is set before the controls go, so later frames skip the stale buttons until
			// PopupClosed.
			popupOpen = true;
			RemoveControls();
			OptionsMenuPopup.Show(PopupClosed);
		}
		else if (moreGamesButton.visible && moreGamesButton.Clicked())
		{
			popupOpen = true;
			RemoveControls();
			MoreGamesMenuPopup.Show(PopupClosed);
		}
		return true;
	}
}
