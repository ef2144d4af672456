/*
 * Turns clicks on the autopilot popup's buttons into owner.PassButtonPress calls with first
 * argument 0 and a code picked by which handler sent the click. OnStart hooks ButtonPressed only
 * onto handlers whose delegate is still empty, so a later start adds no second subscription;
 * autoLand and autoDefend are skipped when null.
 */
using UnityEngine;

public class AutoPilotPopupController : PopupController
{
	public ButtonPressedEventHandler autoAttack;
	public ButtonPressedEventHandler autoLand;
	public ButtonPressedEventHandler autoColonise;
	public ButtonPressedEventHandler autoDefend;
	public ButtonPressedEventHandler back;


	public override void OnStart()
	{
		if(autoAttack.buttonClicked == null)
			autoAttack.buttonClicked += ButtonPressed;
		if(autoLand != null && autoLand.buttonClicked == null)
			autoLand.buttonClicked += ButtonPressed;
		if(autoColonise.buttonClicked == null)
			autoColonise.buttonClicked += ButtonPressed;
		if(autoDefend != null && autoDefend.buttonClicked == null)
			autoDefend.buttonClicked += ButtonPressed;
		if(back.buttonClicked == null)
			back.buttonClicked += ButtonPressed;
	}

	private void ButtonPressed(object sender)
	{
		// Senders are matched by reference against the handler fields, so a click from any other
		// handler passes nothing on.
		if(sender == autoAttack)
		{
			owner.PassButtonPress(0, 1);
		}
		else if(sender == autoLand)
		{
			owner.PassButtonPress(0, 0);
		}
		else if(sender == autoColonise)
		{
			owner.PassButtonPress(0, 2);
		}
		else if(autoDefend != null && sender == autoDefend)
		{
			owner.PassButtonPress(0, 4);
		}
		else if(sender == back)
		{
			owner.PassButtonPress(0, (int)SQUADRON_INFO_BUTTONS.AUTO_BACK);
		}
	}
}
