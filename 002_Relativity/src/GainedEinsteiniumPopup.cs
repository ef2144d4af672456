/*
 * One-button popup announcing an Einsteinium reward. The constructor blocks camera movement on the
 * main screen and builds the title plus an extra GainEinsteinium image, which RemoveControls takes
 * down together with the base controls. Pressing Collect clears the main screen's popup, credits
 * gained times StoreScreen.eMultiplier and lifts the camera block.
 */
using System;
using Priralin;

public class GainedEinsteiniumPopup : NewSelectionPopup
{
    private UIControl eImage;

    private string mainTitle;
	private int gained;

	public GainedEinsteiniumPopup (string tt, int g)
	{
        mainTitle = tt;
        extraHeight = 4.0f;
        widthPerc = 0.8f;

		gained = g;

        game.MainScreen.Flags |= RelativityScreen.Flag_BlockCameraMovement;
        
        AddControls ();
		
		game.Log ("Einsteinium_Gained");		
    }
	
	public override void AddControls ()
	{
		title = mainTitle + "\n\n Gained " + gained + " Einsteinium!!";

		SetNumberOfLines(1);

        numSelections = 1;
        lines[0] = "Collect!";

	    eImage = UISystem.CreateControl<UIControl>("GainEinsteinium");
	    game.ui.Add(eImage, true);

	    base.AddControls();
	}

    public override void RemoveControls()
    {
        game.ui.Remove(eImage);
        base.RemoveControls();
    }

    public override void SelectionButtonPressed (int selectedMenuItem)
	{
		game.MainScreen.newPopup = null;
		game.ownedEinsteinium += gained * StoreScreen.eMultiplier;
        game.MainScreen.Flags &= ~RelativityScreen.Flag_BlockCameraMovement;
	}
}
