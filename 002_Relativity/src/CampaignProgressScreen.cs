/*
 * Runs the campaign level-select screen. OnActivate builds the ProgressMenuRoot controls, collects
 * the level buttons and starts music; it may also play the picture sequence and the unlock prompt,
 * and it sets the ad state. OnDeactivate removes all UI. Each Update delivers pending full-game
 * purchases, refreshes which level and wormhole buttons are enabled, handles the begin, wormhole
 * and Einsteinium buttons, and ticks any popup or picture player. Popups report back through
 * SureResult with a passParam code that picks the next step.
 */
using UnityEngine;
using Priralin;
using System.Collections.Generic;

public class CampaignProgressScreen : GameScreen
{
	private ImagePlayer imagePlayer = null;
	private Popup surePopUp = null;
	public List<UIControl_ToggleButton> galaxyButtons;
    private UIControl_Button goButton;
	
	public void AddControls()
	{
	    var menuRoot = UISystem.CreateControl<UIControl>("ProgressMenuRoot");
		game.ui.Add(menuRoot, true);
		int idx = 1;
		galaxyButtons = new List<UIControl_ToggleButton>();
		// Level buttons are found as level_1, level_2 and so on until the first missing id, so
		// list index i holds level i + 1.
		var levelButton = game.ui.FindControl<UIControl_ToggleButton>("level_" + idx, true);
		while (levelButton != null)
		{
			galaxyButtons.Add(levelButton);
			levelButton = game.ui.FindControl<UIControl_ToggleButton>("level_" + (++idx), true);
        }
        goButton = game.ui.FindControl<UIControl_Button>("beginbutton", true);
	}
	
	private void UpdateButtons()
	{
		// Free-build progress is capped at ten levels per wormhole entered. With 14 levels
		// complete and no wormholes, 15 is cut to 10, which enables buttons 0..9.
		int completed = PersistentData.GetInt("LevelsComplete", 0) + 1;
		int temp = PersistentData.GetInt("WormholesEntered", 0);
		if (!StoreScreen.HasUnlockedFullGame())
		{
			completed = Mathf.Min(10 * (temp + 1), completed);
		}
		if (game.DEV_SETUP)
		{
			completed = 1000;
		}
		for (int i=0; i < galaxyButtons.Count; i++)
		{
			if (galaxyButtons[i] != null)
			{	
				bool buttonState = (i < completed);
				galaxyButtons[i].enabled = buttonState;
			}
		}
		// In the free build, wormhole n is enabled once 10 * n levels are complete, so 14 complete
		// enables only wormhole_1. All wormholes are disabled after the full game is unlocked.
		int wormholeLimit = PersistentData.GetInt("LevelsComplete", 0) / 10;
		int idx = 1;
		while (game.ui.FindControl<UIControl>("wormhole_" + idx, true) != null)
		{
			UIControl_Button tmpBut = game.ui.FindControl<UIControl_Button>("wormhole_" + idx, true);
			if (!StoreScreen.HasUnlockedFullGame())
			{           tmpBut.enabled = idx <= wormholeLimit; }
			else { tmpBut.enabled = false; }
			idx++;
		}
    }
	
	public override void ButtonClicked(int button, Messenger clicker)
	{
		switch (button) {
		// Button 5 ends the picture sequence, records Complete_Shown so OnActivate does not replay
		// it, and restores the volume that was lowered to 0.2.
		case 5:
				if (imagePlayer != null)
				{
					imagePlayer.Shutdown();
					imagePlayer = null;
					PersistentData.SetInt("Complete_Shown", 1);
					SoundManager.The().ChangeVolume(1.0f);
				}
				break;
		}
	}
	
	public void RemoveControls()
	{	
		game.ui.RemoveAll();
	}

	public override void SureResult(bool bResult, int passParam) 
	{
		// The answered popup is dropped first, so a follow-up popup below can take its place.
		surePopUp.RemoveControls();
		surePopUp = null;
		if (bResult == true)
		{
			// Code 0 confirms a wormhole jump, charged at wormholeEfirst the first time and
			// wormholeE after that. Lacking funds opens a code 1 prompt, whose Yes opens the
			// store.
			if (passParam == 0)
			{
				int wEntered = PersistentData.GetInt("WormholesEntered", 0);
				int chargeE = FinanceSettings.wormholeEfirst;
				if (wEntered > 0)
				{
					chargeE = FinanceSettings.wormholeE;
				}
				if (game.ownedEinsteinium >= chargeE)
				{
					game.ownedEinsteinium -= chargeE * StoreScreen.eMultiplier;
					PersistentData.SetInt("WormholesEntered", PersistentData.GetInt("WormholesEntered", 0) + 1);
					UpdateButtons();
				}
				else
				{
					surePopUp = new SurePopup(this, 1, "You don't have enough\nEinsteinium. Would you\nlike to get more?");
				}
			}
			else if (passParam == 1)
			{
				game.The.OpenStore();
	    	}
			else if (passParam == 2 || passParam == 3)
			{
				StoreScreen.RequestPurchaseFullGame();
			}
		}
		else
		{
			if (passParam == 2)
			{
				surePopUp = new UnlockMorePopup(this, 3, "In the full version you get\n\n - 21 levels and growing!\n - Awesome Weapons\n - Big Explosions\n - No Adverts\n - A general feeling of wellbeing\n \n Unlock Now?");
			}
			else if (passParam == 3)
			{
				Adverts.ShowMoreApps();
			}
		}
	}
	
	private void TriggerWormholePopup()
	{
		if (surePopUp == null)
		{
			string message = string.Empty;
			int wEntered = PersistentData.GetInt("WormholesEntered", 0);
			int chargeE = FinanceSettings.wormholeEfirst;
			if (wEntered > 0)
			{
				chargeE = FinanceSettings.wormholeE;
			}
			// A negative charge is reported as Einsteinium found in the wormhole rather than
			// spent.
			if (chargeE > 0)
			{
				message = "Your reactors need extra energy\nto jump through the wormhole.\nUse " + chargeE + " Einsteinium?";
			}
			else
			{
				message = "Sire! Our sensors indicate there is\n" + (-chargeE) + " Einsteinium in this wormhole.\nShall we proceed and collect it?";
			}
			surePopUp = new SurePopup(this, 0, message);
		}
	}
	
	private void TriggerUnlockFullGamePopUp()
	{
		if (surePopUp == null)
		{
			string message = "Please unlock the full version\n   of the game to continue";
			surePopUp = new UnlockPopup(this, 2, message);
			SoundManager.The().PlayLevelVoice(0);
		}
	}
	
	public void CheckButtonPresses()
	{
		// No input is handled while the picture sequence plays or a store purchase is pending.
		if (imagePlayer != null || InAppPurchaseManager.Get().CountPendingTransactions() != 0)
		{
			return;
		}
		
		goButton.visible = (surePopUp == null && SimplePopup.numberOfActivePopUps == 0);
		
		if (SimplePopup.numberOfActivePopUps == 0 && goButton != null && goButton.Clicked())
		{
			for (int i = 0; i < galaxyButtons.Count; i++)
			{
				if (galaxyButtons[i].selected)
				{		
					// The button index maps back to level number i + 1.
					game.The.StartNewCampaign(i + 1);	
				}
			}
		}
		
		int wEntered = PersistentData.GetInt("WormholesEntered", 0);
		int idx = 1;
		var temp = game.ui.FindControl<UIControl_Button>("wormhole_" + idx, true);
		while (temp != null)
		{
			// Wormholes already entered are ignored: with one entered, wormhole_1 does nothing and
			// wormhole_2 opens the prompt.
			if (wEntered < idx && temp.Clicked())
			{
				TriggerWormholePopup();
			}
			temp = game.ui.FindControl<UIControl_Button>("wormhole_" + (++idx), true);
		}
	}
	
	private void UpdateEinsteinium()
	{
		UIControl_Button bButton = game.ui.FindControl<UIControl_Button>("e_button", true);
		if (GameSettings.isFree == true && bButton != null && bButton.Clicked())
		{
			game.The.OpenStore();
		}
	}
	
	public override void OnActivate()
	{	
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		AddControls();
		UpdateButtons();
		SoundManager.The().PlayMusic(6, 0.4f, 1.0f);
		int tmpLevels = PersistentData.GetInt("LevelsComplete", 0);
		int complete_shown = PersistentData.GetInt("Complete_Shown", 0);
		// The picture sequence plays once after 21 levels, with the volume lowered to 0.2.
		if ((tmpLevels >= 21) && (complete_shown == 0))
		{
			imagePlayer = new ImagePlayer("Introduction/IntroPics", this, 4);
			SoundManager.The().ChangeVolume(0.2f);
			SoundManager.The().PlayIntro(1);
		}
		// Free build: once levelToUpsellAt levels are complete, each visit asks to unlock the full
		// game until it is bought.
		if (GameSettings.isFree && tmpLevels >= FinanceSettings.levelToUpsellAt && !StoreScreen.HasUnlockedFullGame())
		{
			TriggerUnlockFullGamePopUp();
		}
		// Ads stay enabled only in the free build when nothing has been purchased.
		if (GameSettings.isFree == true && InAppPurchaseManager.Get().GetTotalNumberOfPurchasedItems () == 0)
		{
			Adverts.disableAds = false;
		}
		else
		{
			Adverts.disableAds = true;
		}
		Adverts.ShowFullscreen("Campaign");
	}
	
	public override void OnDeactivate()
	{
		RemoveControls();
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	public override void OnGUI()
	{
		if (imagePlayer != null)
		{
			// because there is nothing under this screen all of the time, i'll draw black here
			GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), game.BlackImage);
			imagePlayer.OnGUI();
		}
	}
	
	public override bool Update(float elapsed)
	{
		StoreScreen.UpdateDeliverUnlockFullGameIAP();
		UpdateButtons();
		CheckButtonPresses();
		UpdateEinsteinium();
		if (surePopUp != null)
		{
			surePopUp.Update(Time.deltaTime);
		}
		if (imagePlayer != null)
		{
			imagePlayer.Update(Time.deltaTime);
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			game.The.StartFrontEnd();
		}
		return true;
	}
}
