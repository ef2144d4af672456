/*
 * Shows a ship list, built from a pool of buttons, beside a detail pane with a name, an info text
 * and four level sliders. InitWithShips relabels the pool only when the ships or their count
 * change, then shows the first ship. Clicking a ship shows its details. Clicking it again reports
 * 0 through buttonClicked, the same value as the launch button; autopilot reports 1 and back
 * reports 2. UpdateBars sets a target for each slider, and FixedUpdate eases the sliders toward
 * those targets.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class ShipSelectPopupController : PopupController {

	/// <summary>
	/// This is the pool size; the numberOfShips passed to InitWithShips must not exceed it.
	/// </summary>
	public int MAX_BUTTON_BUFFER = 20;
	public MenuList menuList;
	public UITextScroller TextScroller;
	public UILabel RightShipNameTitle;
	public GameObject buttonPrefab;
	public float buttonWidth;
	public float buttonHeight;
	public ButtonPressedEventHandler launchEventHandler;
	public ButtonPressedEventHandler autoPilotEventHandler;
	public ButtonPressedEventHandler backEventHandler;
	public UIImageButton launchButton;
	public UIImageButton autoPilotButton;
	public UIImageButton backButton;
	public UISlider[] sliders;
	
	public ButtonClickedDelegate buttonClicked;
	
	private List<GameObject> buttons = new List<GameObject>();
	/// <summary>
	/// Ship count from the last InitWithShips. The value -1 forces the next call to rebuild the
	/// list.
	/// </summary>
	public int lastNumberOfShips = -1;
	/// <summary>
	/// Index of the ship whose details are shown; each rebuild sets it back to 0.
	/// </summary>
	public int currentShipIndex;
	private Ship[] ships;
	private int lastSelectedIndex = -1;
	
	/// <summary>
	/// Holds one target per slider, in the order engines, lasers, shielding, lifespan. FixedUpdate
	/// indexes it by slider, so there must be no more than four sliders.
	/// </summary>
	private float[] targetProgressValues;
	
	public override void OnStart () {
		
		
		if (launchEventHandler.buttonClicked == null) {
			launchEventHandler.buttonClicked = ButtonClicked;
		}
		
		if (autoPilotEventHandler.buttonClicked == null) {
			autoPilotEventHandler.buttonClicked = ButtonClicked;
		}
		
		if (backEventHandler.buttonClicked == null) {
			backEventHandler.buttonClicked = ButtonClicked;
		}
		
		targetProgressValues = new float[4];
		ResetTargetValues();
				
			// Resetting the count makes the next InitWithShips rebuild the list even when the
			// ships are the same.
			lastNumberOfShips = -1;
			menuList.BeginAddItem();
			
			for (int i = buttons.Count; i < MAX_BUTTON_BUFFER; i++) {
				CreateButton("Some Name");
				buttons[i].GetComponent<UIObjectScaler>().Compute(true);
			}
			menuList.grid.cellHeight = buttonHeight * buttons[0].GetComponent<UIObjectScaler>().Compute(false).x;
			menuList.EndAddItem();
		// The launch, autopilot and back buttons are enabled or greyed only here, once per
		// OnStart.
		CheckButtonsActive();
		lastSelectedIndex = -1;
		
	}
	
	void FixedUpdate(){
		for(int i=0; i<sliders.Length; i++){
			// Each fixed step closes 10% of the remaining gap. Going from 0 toward 0.5, the slider
			// reads 0.05, then 0.095, then 0.1355, and so on.
			sliders[i].sliderValue += (targetProgressValues[i] - sliders[i].sliderValue) * 0.1f;
		}
	}
	
	private void ResetTargetValues() {
		for(int i=0; i<targetProgressValues.Length; i++){
			targetProgressValues[i] = 0f;
		}
	}
	
	public void InitWithShips(Ship[] ships, int numberOfShips) {
		// A rebuild happens only when the ships or their count change. A copy is kept, since the
		// popup refills the same array in place.
		if ((this.ships == null) || (this.ships != null && !this.ships.SequenceEqual(ships)) || numberOfShips != lastNumberOfShips) {
			this.ships = (Ship[])ships.Clone();
			
			menuList.BeginAddItem();
			
			for (int i = 0; i < numberOfShips; i++) {
				
				// Only the first numberOfShips slots are shown and labelled, so ships must hold at
				// least that many entries.
				if (!buttons[i].active) {
					NGUITools.SetActive(buttons[i], true);
				}
				UILabel label = buttons[i].GetComponentInChildren<UILabel>();
				label.text = ships[i].Name;
			}
			
			for (int i = numberOfShips; i < MAX_BUTTON_BUFFER; i++) {
				if (buttons[i].active) {
					NGUITools.SetActive(buttons[i], false);
				}
			}
			
			
			menuList.EndAddItem();
			
			
			currentShipIndex = 0;
			// When the first entry is missing, the pane shows a centred "NO SHIPS!" with a blank
			// title.
			if (ships.Length > 0 && ships[0] != null) {
				SetShipInfo(ships[0]);
			} else {
				RightShipNameTitle.text = string.Empty;
				TextScroller.SetText("NO SHIPS!");
				TextScroller.alignment = TextAlignment.Center;
			}
		}
		// The count is stored even when nothing was rebuilt.
		lastNumberOfShips = numberOfShips;
	}
	
	void CreateButton(string shipName) {
		GameObject newButton = NGUITools.AddChild(menuList.GridGameObject, buttonPrefab);
		newButton.AddComponent("UIDragPanelContents");
		BoxCollider coll = newButton.GetComponentInChildren<BoxCollider>();
		coll.size = new Vector3(buttonWidth, coll.size.y, coll.size.z);
		Transform trans = newButton.transform.GetChild(0);
		trans.localScale = new Vector3(buttonWidth, trans.localScale.y, trans.localScale.z);
		UILabel label = newButton.GetComponentInChildren<UILabel>();
		label.text = shipName;
		ButtonPressedEventHandler buttonEventHandler = newButton.GetComponent<ButtonPressedEventHandler>();
		buttonEventHandler.buttonClicked = ShipButtonPressed;
		NGUITools.SetActive(newButton, false);
		buttons.Add(newButton);
		
	}
	
	private void ShipButtonPressed(object sender) {
		ButtonPressedEventHandler buttonEventHandler = sender as ButtonPressedEventHandler;
		
		for (int i = 0; i < buttons.Count; i++) {
			UIImageButton imageButton = buttons[i].GetComponent<UIImageButton>();
			imageButton.SetUnpressed();
		}
		
		UIImageButton button = buttonEventHandler.GameObj.GetComponent<UIImageButton>();
		int index = buttons.IndexOf(button.gameObject);
		// currentShipIndex changes on every click, including a confirming second click.
		currentShipIndex = index;
		
		// A second click on the same ship reports 0 and clears the selection, so the next click
		// selects again.
		if (index == lastSelectedIndex) {
			buttonClicked.Invoke(0);
			
			lastSelectedIndex = -1;
		} else {
			button.SetPressed();
			SetShipInfo(ships[currentShipIndex]);
			lastSelectedIndex = index;
		}
	}
	
	private void SetShipInfo(Ship ship) {
		RightShipNameTitle.text = ship.Name;
		TextScroller.SetText(ship.Info);
		TextScroller.alignment = TextAlignment.Left;
		UpdateBars(ship);
	}
	
	private void UpdateBars(Ship ship) {
		if (targetProgressValues == null) {
			// This covers a call that arrives before OnStart has created the array.
			targetProgressValues = new float[4];
		}
		targetProgressValues[0] = ship.EnginesLevel;
		targetProgressValues[1] = ship.LasersLevel;
		targetProgressValues[2] = ship.ShipShieldingLevel;
		targetProgressValues[3] = ship.LifespanLevel;
		
		// Each level maps to (level + 1) / 4, so level 0 gives 0.25 and level 3 gives 1.0.
		for(int i=0;i<targetProgressValues.Length;i++){
			targetProgressValues[i]++;
			targetProgressValues[i] = targetProgressValues[i] / 4f;
		}
		for(int i=0;i<sliders.Length;i++){
			// The sliders drop to zero so that FixedUpdate visibly grows them toward the new
			// targets.
			sliders[i].sliderValue = 0f;
		}
	}	
	
	void CheckButtonsActive() {
		// Each button is greyed and disabled when the flow controller forbids its action in the
		// ships menu.
		if (!game.CurrentFlowController.ActionAllowed(FlowController.Action_LaunchShip, FlowController.Area_ShipsMenu)) {
			launchButton.isEnabled = false;
			
			launchButton.gameObject.GetComponentInChildren<UISprite>().color = (Color.gray);
		} else {
			launchButton.isEnabled = true;
			
			launchButton.gameObject.GetComponentInChildren<UISprite>().color = Color.white;
		}
		
		if (!game.CurrentFlowController.ActionAllowed(FlowController.Action_AutoPilotShip, FlowController.Area_ShipsMenu)) {
			autoPilotButton.isEnabled = false;
			
			autoPilotButton.gameObject.GetComponentInChildren<UISprite>().color = (Color.gray);
		} else {
			autoPilotButton.isEnabled = true;
			
			autoPilotButton.gameObject.GetComponentInChildren<UISprite>().color = Color.white;
		}
		
		if (!game.CurrentFlowController.ActionAllowed(FlowController.Action_CloseMenu, FlowController.Area_ShipsMenu)) {
			backButton.isEnabled = false;
			backButton.gameObject.GetComponentInChildren<UISprite>().color = Color.gray;
		} else {
			backButton.isEnabled = true;
			backButton.gameObject.GetComponentInChildren<UISprite>().color = Color.white;
		}
		
	}
	
	private void ButtonClicked(object sender) {
		// A sender that matches none of the three buttons is reported as 0.
		int index = 0;
		if (sender == launchEventHandler) {
			index = 0;
		} else if (sender == autoPilotEventHandler) {
			index =1;
		} else if(sender == backEventHandler) {
			index = 2;
		}
		
		if (buttonClicked != null) {
			buttonClicked.Invoke(index);
		}
	}
}
