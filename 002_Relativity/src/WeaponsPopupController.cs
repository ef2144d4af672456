/*
 * Lists build options from a pool of buttons, with a picture and a description of the chosen one.
 * SetWeapons relabels the pool only when the lines change, and keeps the matching indices into the
 * build list. A first click on an option shows its picture and description. A second click, or the
 * build button, writes the selection into the owner popup's CurrentSelected and calls
 * PassButtonPress(0, 0.0f). The back button goes to popup.OnBackButtonPressed. The scroller's
 * first text is saved once and put back on each later OnStart.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponsPopupController : PopupController {
	
	public int MAX_BUTTON_BUFFER = 20;
	public MenuList menuList;
	
	public UISprite sprite;
	public GameObject buttonPrefab;
	public float buttonWidth;
	public float buttonHeight;
	public UITextScroller TextScroller;
	/// <summary>
	/// The last lines shown. previousWeaponIdxs maps each button index to its entry in game.Builds.
	/// </summary>
	private string[] previousText;
	private int[] previousWeaponIdxs;
	public Relativity.WeaponSelectionPopup popup;
	public ButtonPressedEventHandler buildEventHandler;
	public ButtonPressedEventHandler backEventHandler;
	
	private List<GameObject> buttons = new List<GameObject>();
	private int previousLength = -1;
	private int lastSelectedIndex = -1;
	/// <summary>
	/// The scroller text captured at the first OnStart. It is put back on each later OnStart and on
	/// a first fill with an empty list.
	/// </summary>
	private string startingText = string.Empty;
	private bool hasSetStartupText = false;
	
	public override void OnStart () {
		
		if (backEventHandler.buttonClicked == null) {
			backEventHandler.buttonClicked = ButtonClicked;
		}
		
		if (buildEventHandler.buttonClicked == null) {
			buildEventHandler.buttonClicked = ButtonClicked;
		}
		
		
		// Clearing these fields makes the next SetWeapons rebuild the list.
		this.previousText = null;
		this.previousWeaponIdxs = null;
		this.previousLength = -1;
		this.lastSelectedIndex = -1;
		
		if (!hasSetStartupText) {
			startingText = TextScroller.GetText();
			hasSetStartupText = true;
		} else {
			TextScroller.SetText(startingText);
		}
		
		TextScroller.ForceUpdate();
		// The picture stays hidden until an option is chosen.
		NGUITools.SetActive(sprite.gameObject, false);
		
			menuList.BeginAddItem();
			
			for (int i = buttons.Count; i < MAX_BUTTON_BUFFER; i++) {
				CreateButton("Some Name");
				buttons[i].GetComponent<UIObjectScaler>().Compute(true);
			}
			menuList.grid.cellHeight = buttonHeight * buttons[0].GetComponent<UIObjectScaler>().Compute(false).x;
			menuList.EndAddItem();
	}
	
	
	
	void CreateButton(string text) {
		GameObject newButton = NGUITools.AddChild(menuList.GridGameObject, buttonPrefab);
		newButton.AddComponent("UIDragPanelContents");
		BoxCollider coll = newButton.GetComponentInChildren<BoxCollider>();
		coll.size = new Vector3(buttonWidth, coll.size.y, coll.size.z);
		Transform trans = newButton.transform.GetChild(0);
		trans.localScale = new Vector3(buttonWidth, trans.localScale.y, trans.localScale.z);
		UILabel label = newButton.GetComponentInChildren<UILabel>();
		label.text = text;
		ButtonPressedEventHandler buttonEventHandler = newButton.GetComponent<ButtonPressedEventHandler>();
		buttonEventHandler.buttonClicked = BuildPressed;
		NGUITools.SetActive(newButton, false);
		buttons.Add(newButton);
		
	}
	
	private void BuildPressed(object sender) {
		ButtonPressedEventHandler buttonEventHandler = sender as ButtonPressedEventHandler;
		
		
		
		for (int i = 0; i < buttons.Count; i++) {
			UIImageButton imageButton = buttons[i].GetComponent<UIImageButton>();
			imageButton.SetUnpressed();
		}
		
		UIImageButton button = buttonEventHandler.GameObj.GetComponent<UIImageButton>();
		int index = buttons.IndexOf(button.gameObject);
		
		
		
		if (index == lastSelectedIndex) {
			// A confirm goes through only when the owner's planet has a PlayerPlanet; otherwise
			// the selection is just cleared.
			PlayerPlanet p = ((Relativity.WeaponSelectionPopup)owner).Planet.PlayerPlanet;
			if (p != null) {
				((Relativity.WeaponSelectionPopup)owner).CurrentSelected = index;
				owner.PassButtonPress(0, 0.0f);
			}
			lastSelectedIndex = -1;
		} else {
			UILabel label = button.gameObject.GetComponentInChildren<UILabel>();
			SetWeaponsTexture(label.text);
			button.SetPressed();
			lastSelectedIndex = buttons.IndexOf(button.gameObject);
		}
		
		// After a confirm the index is -1, so the description text is left as it was.
		if (lastSelectedIndex != -1) {
			TextScroller.SetText(game.Builds[previousWeaponIdxs[lastSelectedIndex]].Description);
		}
		
	}
	
	public void SetWeapons(int numSelections, string[] lines, int[] weaponIdxs) {
		if (CheckLinesChanged(lines, numSelections)) {
			
			// An empty list hides the picture.
			if (numSelections == 0) {
				NGUITools.SetActive(sprite.gameObject, false);
			}
			
			menuList.BeginAddItem();
			// The saved starting text comes back only on a first fill with no options.
			if (previousText == null && numSelections == 0) {
				TextScroller.SetText(startingText);
			}
			
			for (int i = 0; i < numSelections; i++) {
				if (!buttons[i].active) {
					NGUITools.SetActive(buttons[i], true);
				}
				UILabel label = buttons[i].GetComponentInChildren<UILabel>();
				label.text = lines[i];
			}
			
			for (int i = numSelections; i < MAX_BUTTON_BUFFER; i++) {
				// Every spare slot is hidden, whether or not it is currently shown.
				NGUITools.SetActive(buttons[i], false);
			}
			previousLength = numSelections;
			
			previousWeaponIdxs = weaponIdxs;
			previousText = lines;
			menuList.EndAddItem();
		}
	}
	
	private void SetWeaponsTexture(string text) {
		// Matches are tried in the order Wave, Bomb, Wormhole. For example, a label "Spacetime
		// Bomb" shows the bomb picture, and a label matching none of them keeps the previous
		// picture.
		if (text.Contains("Wave")) {
			NGUITools.SetActive(sprite.gameObject, true);
			sprite.spriteName = "spacetime_wave_big";
		} else if (text.Contains("Bomb")) {
			NGUITools.SetActive(sprite.gameObject, true);
			sprite.spriteName = "spacetime_bomb_big";
		} else if (text.Contains("Wormhole")) {
			NGUITools.SetActive(sprite.gameObject, true);
			sprite.spriteName = "wormhole_big";
		}
	}
	
	private bool CheckLinesChanged(string[] newLines, int length) {
		// Null lines count as unchanged, so the list is left as it is.
		if (newLines == null) {
			return false;
		}
		
		if(previousText == null) {
			return true;
		}
		
		if (previousLength != length) {
			return true;
		}
		// This walks the whole previous array and compares the strings by value, so newLines must
		// be at least as long as that array.
		for (int i = 0; i < previousText.Length; i++) {
			if (previousText[i] != newLines[i]) {
				return true;
			}
		}
		return false;
	}
	
	private void ButtonClicked(object sender) {
		if (sender == buildEventHandler) {
			((Relativity.WeaponSelectionPopup)owner).CurrentSelected = lastSelectedIndex;
			owner.PassButtonPress(0, 0.0f);
		} else if (sender == backEventHandler) {
			popup.OnBackButtonPressed();
				
		}
	}
	
}
