/*
 * Two-button prompt that reports Unlock as true and More Info as false, together with passParam,
 * to messageTo through SureResult. It then removes itself and rebuilds the previous popup.
 */
using UnityEngine;

public class UnlockPopup : NewSelectionPopup {
	
	private int passParam;
	
	public UnlockPopup(Messenger mTo, int pass, string t)
	{
		title = t;
		// extraHeight 1 gives two rows a panel of 0.1 × (2 + 3 + 1) = 0.6 of the screen height,
		// centred from 0.2 to 0.8.
		extraHeight = 1;
		widthPerc = 0.8f;
		messageTo = mTo;
		passParam = pass;
		AddControls();
		
		SoundManager.The().PlaySFX(SoundManager.SFX_POP_UP, -1f);
	}

	public override void AddControls()
	{
		SetNumberOfLines(2);
		numSelections = 2;
		
		lines[0] = "Unlock";
		lines[1] = "More Info";
		base.AddControls();
	}

	
	public override void SelectionButtonPressed(int selectedMenuItem)
	{
		if(selectedMenuItem == 0)
		{
			messageTo.SureResult(true, passParam);
			
			RemoveControls();
			
			if(PreviousPopup != null)
			{
				PreviousPopup.NextPopup = null;
				
				PreviousPopup.AddControls();
				
			}
			PreviousPopup = null;
		}
		else if(selectedMenuItem == 1)
		{
			messageTo.SureResult(false, passParam);
			
			RemoveControls();
			
			if(PreviousPopup != null)
			{
				PreviousPopup.NextPopup = null;
				
				PreviousPopup.AddControls();
				
			}
			PreviousPopup = null;
			PreviousPopup = null;
		}

	}

}
