using UnityEngine;

/// <summary>
/// Popup listing the ships docked at the player's planet: launch takes the chosen ship under the
/// player's control, autopilot opens the autopilot menu for it, back returns to the wheel.
/// </summary>
public class ShipSelectionPopup : WheelMenuPopup
{
	private Ship[] ships;

	public ShipSelectionPopup(Planet plan, int max) : base(plan, max, FlowController.Area_ShipsMenu)
	{
		ships = new Ship[max];
	}

	public override GameObject GetPrefab()
	{
		return UIPrefabReference.Instance.ShipMenu;
	}

	/// <summary>
	/// Lists the docked ships that count as ships for the planet (Planet.CountDockedShips): weapons
	/// and fading ships are left out. Slots past the count are cleared, so an empty list shows "NO
	/// SHIPS!".
	/// </summary>
	public override void FillList()
	{
		numSelections = 0;
		for (int i = 0; i < numLines; i++)
		{
			lines[i] = null;
			ships[i] = null;
		}

		for (Ship s = planet.DockedListHead; s != null && numSelections < numLines; s = s.NextDocked)
		{
			if (s.FadeOutTime <= 0 && s.ShipType == Ship.ShipType_PlayerShip)
			{
				lines[numSelections] = s.Name;
				ships[numSelections++] = s;
			}
		}

		((ShipSelectPopupController)controller).InitWithShips(ships, numSelections);
	}

	public override void AddToScene()
	{
		base.AddToScene();
		((ShipSelectPopupController)controller).buttonClicked = new ButtonClickedDelegate(ButtonPressed);
	}

	/// <summary>
	/// 0 launches, 1 opens the autopilot menu, 2 goes back; 0 and 1 act on the ship the controller
	/// shows, and each only when the flow controller allows it.
	/// </summary>
	void ButtonPressed(int index)
	{
		Ship ship = ships[((ShipSelectPopupController)controller).currentShipIndex];

		switch (index)
		{
		case 0:
			if (ship != null && game.CurrentFlowController.ActionAllowed(FlowController.Action_LaunchShip, FlowController.Area_ShipsMenu))
			{
				game.MainScreen.LaunchShip(ship);
			}
			break;
		case 1:
			if (ship != null && game.CurrentFlowController.ActionAllowed(FlowController.Action_OpenMenu, FlowController.Area_AutoPilotMenu))
			{
				SoundManager.The().PlaySFX(SoundManager.SFX_OPEN);

				AutoPilotPopup popup = new AutoPilotPopup(ship);
				NextPopup = popup;
				popup.PreviousPopup = this;
				game.CurrentFlowController.MenuOpened(popup);
			}
			break;
		case 2:
			OnBackButtonPressed();
			break;
		}
	}
}
