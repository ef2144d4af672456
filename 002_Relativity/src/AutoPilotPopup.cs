using UnityEngine;

/// <summary>
/// Autopilot menu for one docked ship, opened from the ship menu. Attack, land, colonise and defend
/// each open a list of the planets of that kind (enemy, own, settleable, own); the planet chosen
/// there becomes the ship's autopilot target, patrolled for defend, and the menus close.
/// </summary>
public class AutoPilotPopup : Popup
{
	private const int Mode_Attack = 1;
	private const int Mode_Colonise = 2;
	private const int Mode_Defend = 4;

	private Ship ship;
	private int mode;

	public AutoPilotPopup(Ship ship)
	{
		this.ship = ship;
	}

	public override GameObject GetPrefab()
	{
		return UIPrefabReference.Instance.AutoPilotMenu;
	}

	/// <summary>
	/// AutoPilotPopupController passes button 0 with the mode in place of the time: a mode opens
	/// the planet list, SQUADRON_INFO_BUTTONS.AUTO_BACK goes back to the ship menu.
	/// </summary>
	public override bool PassButtonPress(int button, float gameTime)
	{
		int pressed = (int)gameTime;
		if (button != 0)
		{
			return true;
		}

		if (pressed == (int)SQUADRON_INFO_BUTTONS.AUTO_BACK)
		{
			OnBackButtonPressed();
		}
		else if (game.CurrentFlowController.ActionAllowed(FlowController.Action_AutoPilotShip, FlowController.Area_AutoPilotMenu))
		{
			SoundManager.The().PlaySFX(SoundManager.SFX_OPEN);
			mode = pressed;

			int selectType = PlanetSelectionPopup.SelectType_Toodian;
			if (mode == Mode_Attack)
			{
				selectType = PlanetSelectionPopup.SelectType_Enemy;
			}
			else if (mode == Mode_Colonise)
			{
				selectType = PlanetSelectionPopup.SelectType_UnInhabited;
			}

			PlanetSelectionPopup popup = new PlanetSelectionPopup(PlanetSelectionPopupController.MAX_BUTTON_BUFFER, this, true);
			NextPopup = popup;
			popup.PreviousPopup = this;
			popup.Init(selectType, 0.2f);
			popup.SelectBestPlanet();
			game.CurrentFlowController.MenuOpened(popup);
		}
		else
		{
			SoundManager.The().PlaySFX(SoundManager.SFX_NEGATIVE);
		}
		return true;
	}

	/// <summary>
	/// Only the list's confirm, which passes Flag_Close, gives the order; picking a row or
	/// cancelling does not.
	/// </summary>
	public override void PlanetSelected(Planet target, int selFlags)
	{
		if (target != null && (selFlags & Flag_Close) != 0)
		{
			if (mode == Mode_Defend)
			{
				ship.SetPatrol(target);
			}
			else
			{
				ship.SetAutoPilot(target);
			}
			game.MainScreen.CentralWheelMenu = null;
		}
	}

	private void OnBackButtonPressed()
	{
		if (game.CurrentFlowController.ActionAllowed(FlowController.Action_CloseMenu, FlowController.Area_AutoPilotMenu))
		{
			SoundManager.The().PlaySFX(SoundManager.SFX_CLOSE);

			PreviousPopup.NextPopup = null;
			PreviousPopup.AddToScene();
		}
		else
		{
			SoundManager.The().PlaySFX(SoundManager.SFX_NEGATIVE);
		}
	}
}
