/*
 * Two-button prompt that reports Unlock as true and More Games as false, together with passParam,
 * to messageTo through SureResult. It then removes itself and rebuilds the previous popup.
 */
using UnityEngine;

public class UnlockMorePopup : NewSelectionPopup {
	
	private int passParam;
	
	public UnlockMorePopup(Messenger mTo, int pass, string t)
	{
		title = t;
		// extraHeight 4 leaves a tall title area: two rows give a panel of 0.1 × (2 + 3 + 4) = 0.9
		// of the screen height.
		extraHeight = 4;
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
		lines[1] = "More Games";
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
