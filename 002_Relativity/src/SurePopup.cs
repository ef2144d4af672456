/*
 * Yes/No confirmation that reports the answer, together with passParam, to messageTo through
 * SureResult. It then removes itself and rebuilds the previous popup.
 */
using UnityEngine;

public class SurePopup : NewSelectionPopup {
	
	private int passParam;
	
	public SurePopup(Messenger mTo, int pass, string t)
	{
		title = t;
		// extraHeight 1 leaves room for the title: two rows give a panel of 0.1 × (2 + 3 + 1) =
		// 0.6 of the screen height.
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
		
		lines[0] = "Yes";
		lines[1] = "No";
		base.AddControls();
	}

	
	public override void SelectionButtonPressed(int selectedMenuItem)
	{
		if(selectedMenuItem == 0)
		{
			// The answer is delivered before teardown, so messageTo acts while this popup is still
			// linked.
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
