/*
 * Top-level help menu opened from the pause menu, listing six entries whose rows match the OPTION_
 * constants 0 to 5. Continue and Mission Briefing resume play. The other entries hide this menu
 * and open a child popup whose PreviousPopup points back here, so that the child's Back can unlink
 * this menu and rebuild it.
 */
using System;
using UnityEngine;

public class HelpMenuPopup : NewSelectionPopup {
	
	public const int OPTION_CONTINUE = 0;
	public const int OPTION_MISSION = 1;
	
	public const int OPTION_HINTS = 2;
	public const int OPTION_BUILD = 3;
	public const int OPTION_STARTINVENTIONS = 4;
	public const int OPTION_UNLOCKINVENTIONS = 5;
	public const int OPTION_CONTROLS = 6;

	public HelpMenuPopup(bool front)
	{	
		AddControls();
	}

	public override void AddControls()
	{
		title = "Help Menu";
		
		SetNumberOfLines(6);
		
		numSelections = 6;
		
		lines[0] = "Continue Game";
		lines[1] = "Mission Briefing";
		lines[2] = "Hints";
		lines[3] = "Things to Build";
		lines[4] = "Availiable Inventions";
		lines[5] = "Unlockable Inventions";

		
		base.AddControls();
	}

	
	public override void SelectionButtonPressed(int selectedMenuItem)
	{
		switch(selectedMenuItem)
		{
		// Continue and Mission Briefing clear Flag_Paused (set by the pause menu) and drop the
		// pause popup, so the help menu closes along with it.
		case OPTION_CONTINUE:
			game.MainScreen.PausePopup = null;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_Paused;
			return;
						
		case OPTION_MISSION:
			game.MainScreen.PausePopup = null;
			game.MainScreen.Flags &= ~RelativityScreen.Flag_Paused;
			// After unpausing, the flow controller is asked to show the mission brief.
			game.CurrentFlowController.ShowMissionBrief();
			return; 
			
		case OPTION_HINTS:
			// Hiding this menu first matters, because RemoveControls also tears down any popup
			// linked as NextPopup. The child is therefore linked only afterwards.
			RemoveControls();
			HintsMenuPopup hm = new HintsMenuPopup();
			nextPopup = hm;
			hm.PreviousPopup = this;
			return;
			
		case OPTION_BUILD:
			RemoveControls();
			HelpBuildMenuPopup bm  = new HelpBuildMenuPopup();
			nextPopup = bm;
			bm.PreviousPopup = this;
			break;

		case OPTION_STARTINVENTIONS:
			RemoveControls();
			HelpInventMenuPopup im  = new HelpInventMenuPopup(false);
			nextPopup = im;
			im.PreviousPopup = this;
			break;
			
		case OPTION_UNLOCKINVENTIONS:
			RemoveControls();
			HelpInventMenuPopup ium = new HelpInventMenuPopup(true);
			nextPopup = ium;
			ium.PreviousPopup = this;
			break;
			
		default:
			break;
		}

	}
	
	

	
}
