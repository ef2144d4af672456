/// <summary>
/// Yes/No popup asking whether to get more Einsteinium. Yes (item 0) opens the store from the game,
/// and No (item 1) clears the main screen's newPopup.
/// </summary>
public class BuyEinsteiniumPopup : NewSelectionPopup
{
    public BuyEinsteiniumPopup()
	{
        AddControls ();
	}
	
    public override void AddControls ()
	{
		title = "Get more Einsteinium?";

		SetNumberOfLines(2);

        numSelections = 2;
        lines[0] = "Yes";
        lines[1] = "No";

	    base.AddControls ();
	}

	public override void SelectionButtonPressed (int selectedMenuItem)
	{
        if (selectedMenuItem == 0)
        {
            game.The.OpenStoreFromGame();
        }
        else if (selectedMenuItem == 1)
        {
            game.MainScreen.newPopup = null;
        }
	}

}
