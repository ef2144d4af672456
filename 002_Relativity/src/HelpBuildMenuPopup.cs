/// <summary>
/// Lists the short names of the first eleven builds, plus Back. Choosing a build removes the list
/// and sets NextPopup to a fullscreen text popup loaded from Inventions/BuildText with a two-digit
/// index, so 5 gives BuildText05 and 10 gives BuildText10. ButtonClicked clears NextPopup and
/// rebuilds the list. Back removes the list, clears PreviousPopup's NextPopup and re-adds
/// PreviousPopup's controls.
/// </summary>
public class HelpBuildMenuPopup : NewSelectionPopup
{
	public HelpBuildMenuPopup()
	{
		buttonHeight = 0.065f;
		AddControls ();
	}

	public override void AddControls ()
	{
		title = "Things to Build";
		
		SetNumberOfLines(12);
		for (int i = 0; i < 11; i++)
		{
			lines[i] = game.Builds[i].ShortName;
		}
		lines[11] = "Back";

		base.AddControls();
	}

	public override void ButtonClicked (int button, Messenger clicker)
	{
		NextPopup = null;
		AddControls();
	}
	
	public void DoBuild(int buildIdx)
	{
		RemoveControls ();
		
		TextPopup text = new TextPopup ();
		((TextPopupController)text.PopupController).SetParams (TextPopupType.Fullscreen, TextPopupButtonLayout.CenterOnly);
		text.MessageTo = this;
		string fileName = "Inventions/BuildText0" + buildIdx;
		if (buildIdx > 9)
		{
			fileName = "Inventions/BuildText" + buildIdx;
		}
		text.AddTextFrom (fileName, 0,3, true);
		
		NextPopup = text;
	}
	
	public override void SelectionButtonPressed (int selectedMenuItem)
	{
		if (selectedMenuItem == numSelections - 1)
		{
			RemoveControls ();
			if (PreviousPopup != null)
			{
				PreviousPopup.NextPopup = null;
				PreviousPopup.AddControls();
			}
			PreviousPopup = null;
		}
		else
		{
			DoBuild(selectedMenuItem);
		}
	}
}
