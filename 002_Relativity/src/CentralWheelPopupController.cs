/*
 * Relays taps on the central wheel's buttons as an index to a single buttonClicked callback, and
 * greys out wheel buttons whose menus the current flow does not allow. OnStart collects the
 * ButtonPressedEventHandler of each entry in buttonGameObjects in array order and wires
 * ButtonClicked to those without a delegate, so the index passed on is the button's position in
 * that array.
 */
using UnityEngine;
using System.Collections.Generic;

public class CentralWheelPopupController : PopupController
{
	public GameObject[] buttonGameObjects;
	private List<ButtonPressedEventHandler> buttonEventHandlers;
	public ButtonClickedDelegate buttonClicked;
	
	public override void OnStart()
	{
		// The list is rebuilt on every start, while any handler that already has a delegate keeps
		// it.
		buttonEventHandlers = new List<ButtonPressedEventHandler>();
		
		for(int i = 0; i < buttonGameObjects.Length; ++i)
		{
			buttonEventHandlers.Add(buttonGameObjects[i].GetComponent<ButtonPressedEventHandler>());
		}
		
		for(int i = 0; i < buttonEventHandlers.Count; ++i)
		{
			if(buttonEventHandlers[i].buttonClicked == null)
				buttonEventHandlers[i].buttonClicked = ButtonClicked;
		}
		CheckIfButtonsShouldBeActive();
	}
	/// <summary>
	/// Enables or greys out the first four wheel buttons (ships, inventions, build, weapons) by
	/// whether the current flow lets their menus open. Fewer than four buttons skips all checks.
	/// </summary>
	public void CheckIfButtonsShouldBeActive()
	{
		if(buttonGameObjects.Length < 4) return;
		UIImageButton button;
		UISlicedSprite sprite;
		// SQUADRON_INFO_BUTTONS values serve here as array positions; each block pairs one of them
		// with a flow area: MOVE with ships, AUTO_POP with inventions, RENAME with build and
		// CHANGE_OWNER with weapons.
		button = buttonGameObjects[(int)SQUADRON_INFO_BUTTONS.MOVE].GetComponent<UIImageButton>();
		sprite = buttonGameObjects[(int)SQUADRON_INFO_BUTTONS.MOVE].GetComponentInChildren<UISlicedSprite>();
		
		if(!game.CurrentFlowController.ActionAllowed(
			FlowController.Action_OpenMenu, 
		    FlowController.Area_ShipsMenu))
		{
			// State and tint change only on a transition, so repeated calls leave a button that
			// already matches alone.
			if(button.isEnabled)
			{
				button.isEnabled = false;
				sprite.color = Color.grey;
			}
		}
		else if(!button.isEnabled)
		{
			button.isEnabled = true; 
			sprite.color = Color.white;
		}
		
		button = buttonGameObjects[(int)SQUADRON_INFO_BUTTONS.AUTO_POP].GetComponent<UIImageButton>();
		sprite = buttonGameObjects[(int)SQUADRON_INFO_BUTTONS.AUTO_POP].GetComponentInChildren<UISlicedSprite>();
		
		if(!game.CurrentFlowController.ActionAllowed(
			FlowController.Action_OpenMenu, 
		    FlowController.Area_InventionsMenu))
		{
			if(button.isEnabled)
			{
				button.isEnabled = false;
				sprite.color = Color.gray;
			}
		}
		else if(!button.isEnabled)
		{
			button.isEnabled = true; 
			sprite.color = Color.white;
		}
		
		button = buttonGameObjects[(int)SQUADRON_INFO_BUTTONS.RENAME].GetComponent<UIImageButton>();
		sprite = buttonGameObjects[(int)SQUADRON_INFO_BUTTONS.RENAME].GetComponentInChildren<UISlicedSprite>();
		
		if(!game.CurrentFlowController.ActionAllowed(
			FlowController.Action_OpenMenu, 
		    FlowController.Area_BuildMenu))
		{
			if(button.isEnabled)
			{
				button.isEnabled = false;
				sprite.color = Color.gray;
			}
		}
		else if(!button.isEnabled)
		{
			button.isEnabled = true; 
			sprite.color = Color.white;
		}
		
		button = buttonGameObjects[(int)SQUADRON_INFO_BUTTONS.CHANGE_OWNER].GetComponent<UIImageButton>();
		sprite = buttonGameObjects[(int)SQUADRON_INFO_BUTTONS.CHANGE_OWNER].GetComponentInChildren<UISlicedSprite>();
		
		if(!game.CurrentFlowController.ActionAllowed(
			FlowController.Action_OpenMenu, 
		    FlowController.Area_WeaponsMenu))
		{
			if(button.isEnabled)
			{
				button.isEnabled = false;
				sprite.color = Color.gray;
			}
		}
		else if(!button.isEnabled)
		{
			button.isEnabled = true; 
			sprite.color = Color.white;
		}
	}
	
	void ButtonClicked(object sender)
	{
		// A sender not in the list gives -1, which is still passed on.
		int index = buttonEventHandlers.IndexOf((ButtonPressedEventHandler)sender);
		if(buttonClicked != null)
			buttonClicked(index);
	}
}
