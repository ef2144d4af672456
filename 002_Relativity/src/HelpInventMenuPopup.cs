/*
 * Lists inventions as a help menu: either the ones available from the start or, with
 * showUnlockables, the rest. AddControls picks the indices, records which invention each row shows
 * in inventIdxs, and appends Back. Picking a row opens a fullscreen text popup that reports back
 * to this menu, and its button click rebuilds the menu.
 */
using UnityEngine;

public class HelpInventMenuPopup : NewSelectionPopup {

	
	private const int max_size = 13;
	
	private bool unlocks;
	
	/// <summary>
	/// Maps a menu row to the invention index it shows, because rows skip the indices that are
	/// filtered out.
	/// </summary>
	private int[] inventIdxs;
	
	public HelpInventMenuPopup(bool showUnlockables)
	{	
		unlocks = showUnlockables;
		
		// Shorter rows let 13 entries fit: 0.06 × (13 + 3) gives a panel 0.96 of the screen
		// height.
		buttonHeight = 0.06f;
	
		inventIdxs = new int[max_size];
		
		AddControls();		
	}
	
	
	

	
	public override void AddControls()
	{
		SetNumberOfLines(max_size); // 20 inventions, less the unlockables
		
		
		if(unlocks)
		{
			title = "Unlockable Inventions";
		}
		else
		{
			title = "Availiable Inventions";
		}

		numSelections = 0;
		
		for (int j=0;j<max_size;j++)
		{
			lines [j] = null;
		}
		// Indices 0-8 and 12-14 count as available, 12 in all, which makes 13 rows with Back and
		// matches max_size. The unlockable view takes the other 8 of 0-19, which makes 9 rows.
		for (int j=0;j<20;j++)
		{
			bool valid = false;
			
			if(j <= 8 ) // ship invention ! - 
				valid = true;
			
			if(j >= 12 && j <= 14) // hull inventions
				valid = true;
		
			if(unlocks) // unless inverted.
			{
				valid = !valid;
			}
			
			if(valid)
			{
				lines[numSelections] = game.Inventions[j].ShortName;
				inventIdxs[numSelections] = j;
				numSelections++;
			}
	
		}
		
		lines[numSelections] = "Back";
		numSelections++;
		
		base.AddControls();
	}

	
	public override void ButtonClicked(int button, Messenger clicker)
	{
		NextPopup = null;
		AddControls();
	}
	
	
	public void DoInvent(int inventIdx)
	{
		// Controls are removed before tp is linked, because RemoveControls also tears down
		// whatever NextPopup holds.
		RemoveControls();
		
		TextPopup tp = new TextPopup();
		((TextPopupController)tp.PopupController).SetParams(TextPopupType.Fullscreen, TextPopupButtonLayout.CenterOnly);
		tp.MessageTo = this;
		
		// Pads to two digits: invention 5 reads Inventions/InventedText05, while 13 takes the
		// branch below and reads Inventions/InventedText13.
		string pregen = "Inventions/InventedText0" + inventIdxs[inventIdx];
		
		if(inventIdxs[inventIdx] > 9)
		{
			pregen = "Inventions/InventedText" + inventIdxs[inventIdx];
		}
		
		tp.AddTextFrom(pregen, 0, 3, true);	// i.e. 0 - 2
		
		
		
		NextPopup = tp;	
	
	}
	
	public override void SelectionButtonPressed(int selectedMenuItem)
	{
		// Back is always the last row, because it is appended after the filtered inventions.
		if(selectedMenuItem == numSelections-1)
		{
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
			DoInvent(selectedMenuItem);
		}
	}

	
}
