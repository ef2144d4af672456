/*
 * In-level menu that pauses the game and shows a layout chosen by how the level stands: completed
 * normal level, completed intro, completed campaign, failed, or plain pause. AddControls stores
 * the row of each action in an index field, using -1 or a number past the last row for actions the
 * layout lacks. SelectionButtonPressed then compares the pressed row against these fields in turn.
 * Help and confirmations are child popups linked through nextPopup and PreviousPopup, while
 * options is a separate object whose callback rebuilds this menu.
 */
using System;
using UnityEngine;

public class PauseMenuPopup : NewSelectionPopup {
	public const int FROM_NORMAL_LEVEL = 0;
	public const int FROM_LAST_LEVEL = 1;
	public const int FROM_INTRO_LEVEL = 2;
	
	private OptionsMenuPopup options;
	
	
	int helpIdx, exitIdx, nextIdx, continueIdx, restartIdx, moveOnIdx, optionsIdx;
	
	protected int fromLev;
	
	protected bool bFailed;
	
	public bool gameFinished;
	
	public bool shipLevel;
	
	public PauseMenuPopup(bool gameFin, bool gameFailed, int fromLevel, bool ship)
	{
		gameFinished = gameFin;
		shipLevel = ship;
		// moveOnIdx is set only here and in the intro layout, and 10 lies past every row, so
		// move-on stays unreachable in the other layouts.
		moveOnIdx = 10;
		
		bFailed = gameFailed;
		fromLev = fromLevel;
		// The constructor stops galaxy sounds, builds the menu, then writes the autosave.
		game.TheGalaxy.StopAllSounds();
		AddControls();
		game.The.SaveGame(game.AUTO_SAVE_KEY);
	}
	
	
	
	public override void RemoveControls()
	{
		// Unity's object test is false for a destroyed options object as well as for null.
		if(options)
		{
			options.Destroy();
			options = null;
		}
		base.RemoveControls();
	}
	
	
	public override void AddControls()
	{
		// The game is paused while the menu is up; every way out of the menu clears the flag.
		game.MainScreen.Flags |= RelativityScreen.Flag_Paused;
		
		
		// -1 matches no row, so an action is offered only if its layout assigns it.
		nextIdx = -1;
		continueIdx = -1;
		helpIdx = -1;
		exitIdx = -1;
		restartIdx = -1;
		optionsIdx = -1;
		
		if(gameFinished)
		{
			title = "  Congratulations! \nLevel Complete!";
			
			if(fromLev != FROM_NORMAL_LEVEL)
			{
				
				if(fromLev == FROM_INTRO_LEVEL)
				{
					title = "Congratulations! \nIntroduction Complete!";
					SetNumberOfLines(4);
					numSelections = 4;
					lines[0] = "Move on to the Campaign";
					lines[1] = "Continue playing this level";
					lines[2] = "Help";
					lines[3] = "Quit";
					// Indices 6 and 7 lie past the four rows, so next-level and restart are
					// unreachable here, and row 0 falls through to the moveOnIdx check.
					nextIdx = 7;
					moveOnIdx = 0;
					continueIdx = 1;
					helpIdx = 2;
					exitIdx = 3;
					restartIdx = 6;
				}
				else
				{
					title = "  Congratulations! \nCampaign Complete!";
					SetNumberOfLines(4);
					numSelections = 4;
					lines[0] = "Finish Campaign";
					lines[1] = "Continue playing this level";
					lines[2] = "Help";
					lines[3] = "Quit";
					nextIdx = 0;
					continueIdx = 1;
					helpIdx = 2;
					exitIdx = 3;
				}
			}	
			else
			{
				
				SetNumberOfLines(4);
				numSelections = 4;
				lines[0] = "Move on to the next level";
				lines[1] = "Continue playing this level";
				lines[2] = "Help";
				lines[3] = "Quit";
				nextIdx = 0;
				continueIdx = 1;
				helpIdx = 2;
				exitIdx = 3;
				restartIdx = 6;
			}
		}
		else
		{
			if(bFailed)
			{
				// mission failed
				
				title = "   Level Failed  \nNo Toodians left";
				
				if(shipLevel)
					title = "   Level Failed  \n   Ship Lost";
					
				SetNumberOfLines(3);
				numSelections = 3;
				lines[0] = "Restart Level";
				lines[1] = "Help";
				lines[2] = "Quit";
				restartIdx = 0;
				helpIdx = 1;
				exitIdx = 2;
				// Likewise, 5 and 6 lie past the three rows.
				nextIdx = 5;
				continueIdx = 6;
			}
			else
			{
				title = "Paused";
				SetNumberOfLines(5);
				numSelections = 5;
				lines[0] = "Continue Game";
				lines[1] = "Help";
				lines[2] = "Restart Level";
				lines[3] = "Options";
				lines[4] = "Quit";
				continueIdx = 0;
				helpIdx = 1;
				restartIdx = 2;
				optionsIdx = 3;			
				exitIdx = 4;
			}
			
		}
		
		base.AddControls();
	}
	
	
	
	
	public void OpenOptions()
	{
		// The callback rebuilds this menu, drops the reference and returns true, so the options
		// object destroys itself.
		options = OptionsMenuPopup.Show(() =>
		                    {
			// Resume options owner.
			AddControls();
			options = null;
			return true;
		});
	}
	
	
	
	
	public override void SureResult(bool bResult, int passParam)
	{
		if(bResult)
		{
			// passParam 1 comes from the quit confirmation and 2 from the restart confirmation
			// below; a No answer does nothing here.
			if(passParam == 1)// quit option
			{
				game.The.SaveGame(game.AUTO_SAVE_KEY);	
				game.Log("Game_Quit");
				
				game.The.StartFrontEnd();// will stop us from continuing any levels.
				                      
			}
			else if(passParam == 2)
			{
				PersistentData.DeleteKey(game.AUTO_SAVE_KEY);
				game.Log("Level_Restart");
				
				game.CurrentFlowController.RestartLevel();
							
				game.MainScreen.PausePopup = null;
				game.MainScreen.Flags &= ~RelativityScreen.Flag_Paused;
			}
		}
	}
	
	
	
	
	public override void SelectionButtonPressed(int selectedMenuItem)
	{
		// While a child popup is linked, presses on this menu are ignored.
		if(nextPopup != null)
			return;
		
		if(selectedMenuItem == helpIdx)
		{
			RemoveControls();
			HelpMenuPopup hm = new HelpMenuPopup(false);
			nextPopup = hm;
			hm.PreviousPopup = this;
			return; // give a help option
		}
		if(selectedMenuItem == optionsIdx)
		{
			RemoveControls();
			OpenOptions();
			return;
		}
		
		if(selectedMenuItem == nextIdx) // next level wanted
		{
			game.MainScreen.PausePopup = null;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_Paused;
			
			game.The.OpenCampaignProgress();

			return;
		}
		
		if(selectedMenuItem == restartIdx) // restart level
		{
		
			// Only the plain pause layout puts restart at row 2, so only it asks first; the failed
			// layout restarts at once.
			if(restartIdx == 2) // restart from the pause menu - ask first.
			{
				RemoveControls();
				SurePopup sp = new SurePopup(this, 2, "Restart Level - Are you sure?");
				nextPopup = sp;
				sp.PreviousPopup = this;
			}
			else
			{
				game.CurrentFlowController.RestartLevel();
							
				game.MainScreen.PausePopup = null;
				game.MainScreen.Flags &= ~RelativityScreen.Flag_Paused;
			}
				
			return; // restart level
		}
		
		
		if(selectedMenuItem == continueIdx)// not playing, but this lets us continue.
		{
			game.MainScreen.PausePopup = null;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_Paused; 
				
			return; // carry on
		}
		
		
		if(selectedMenuItem == exitIdx)// back to front screen
		{
			RemoveControls();
			bool reset = true;
			
			if(game.CurrentFlowController != null)
			{
				// A finished or failed level quits without confirmation.
				if( game.CurrentFlowController.IsLevelComplete || game.CurrentFlowController.IsLevelFailed)
				{
					reset = false;
				}
			}
			
			if(reset)
			{
				SurePopup sp = new SurePopup(this, 1, "Really Quit?");
				nextPopup = sp;
				sp.PreviousPopup = this;
			}
			else
			{
				game.Log("Game_Quit");
				game.The.StartFrontEnd();
			}
			return;
		}
		
		if(selectedMenuItem == moveOnIdx) // start campaign
		{
			game.The.MoveOnToCampaign();
			
			return; // start game
		}
		
		
	}
}
