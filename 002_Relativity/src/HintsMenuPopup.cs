/*
 * Hints menu with five hint topics and a Back entry. Each topic opens a fullscreen text popup that
 * reports back to this menu, and that popup's button click rebuilds the menu through
 * ButtonClicked.
 */
using UnityEngine;

public class HintsMenuPopup : NewSelectionPopup {
	public const int OPTION_CONTEXT = 0;
	
	public const int OPTION_AUTOPILOT = 1;
	public const int OPTION_WORMHOLES = 2;
	public const int OPTION_SPACETIME = 3;
	public const int OPTION_HAPPINESS = 4;
	
	public const int OPTION_BACK = 5;

	private bool fromFront;
	
	public HintsMenuPopup()
	{	
		AddControls();
	}
	
	
	
	public override void AddControls()
	{
		title = "Hints";
		
		SetNumberOfLines(6);
		
		numSelections = 6;
		
		lines[0] = "What Next?";
		lines[1] = "Autopilot";
		lines[2] = "Wormholes";
		lines[3] = "Spacetime Attacks";
		lines[4] = "Happiness";
		lines[5] = "Back";

		
		base.AddControls();
	}

	
	public override void ButtonClicked(int button, Messenger clicker)
	{
		NextPopup = null;
		AddControls();
	}
	
	
	public void DoHint(int hintIdx)
	{
		RemoveControls();
		
		TextPopup tp = new TextPopup();
		((TextPopupController)tp.PopupController).SetParams(TextPopupType.Fullscreen, TextPopupButtonLayout.CenterOnly);
		tp.MessageTo = this;
		
		// The first topic gets its text from the current flow controller. With no flow controller,
		// the text popup is still shown, with nothing added to it here.
		if(hintIdx == OPTION_CONTEXT)
		{
			if(game.CurrentFlowController != null)
				game.CurrentFlowController.FillContextHint(tp);
		}
		else
		{
			
			// Other topics load by index with two-digit padding, so Autopilot (1) reads
			// Inventions/HintText01.
			string pregen = "Inventions/HintText0" + hintIdx;
			
			if(hintIdx > 9)
			{
				pregen = "Inventions/HintText" + hintIdx;
			}
			
			tp.AddTextFrom(pregen, 0, 1, true);
						
		}
		
		NextPopup = tp;	
	
	}
	
	public override void SelectionButtonPressed(int selectedMenuItem)
	{
		if(selectedMenuItem == OPTION_BACK)
		{
			// Back hides this menu, unlinks it from the parent and rebuilds the parent's controls.
			RemoveControls();
			
			if(PreviousPopup != null)
			{
				PreviousPopup.NextPopup = null;
				
				PreviousPopup.AddControls();
				
			}
			PreviousPopup = null;
			
			return;
		}
		else
		{
			DoHint(selectedMenuItem);
		}
	}

	
}
