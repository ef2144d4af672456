/*
 * Lists planets as a pool of buttons in a scrolling menu beside a galaxy map, and keeps the list
 * selection and the map selection in step. OnStart builds the pool. InitWithGalaxy labels one
 * button per planet and routes map clicks into PlanetSelectedOnMap. A first click on a button or
 * map planet highlights it and reports its index through buttonClicked. A second click on the same
 * one, or the select button, sends 0 through menuButtonClicked, and the back button sends 1.
 * mapClickTimer serves both as the double-click window and, after Reset, as a short lock on map
 * clicks.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlanetSelectionPopupController : PopupController {
	
	/// <summary>
	/// This is the pool size. Button i shows planets[i], so a planets array must not be longer than
	/// this.
	/// </summary>
	public const int MAX_BUTTON_BUFFER = 32;
	/// <summary>
	/// Seconds after a selection during which a second map click on the same planet counts as a
	/// confirm.
	/// </summary>
	public const float DOUBLE_CLICK_CUTOFF = 0.7f;
	public MenuList menuList;
	public GameObject GalaxyMap;
	public GameObject Background;
	public UILabel title;
	public GalaxyMapController galaxyMapController;
	public ButtonClickedDelegate buttonClicked;
	public ButtonClickedDelegate menuButtonClicked;
	public GameObject buttonPrefab;
	public float buttonWidth;
	public float buttonHeight;
	public ButtonPressedEventHandler backButton;
	public ButtonPressedEventHandler selectButton;
	public LineRenderer lineRenderer;
	
	/// <summary>
	/// Planet count from the last InitWithGalaxy. The value -1 makes the next fill bracket itself
	/// with BeginAddItem and EndAddItem.
	/// </summary>
	private int previousPlanetNumber = -1;
	private bool needToSelectTopButton = false;
	private List<GameObject> buttons = new List<GameObject>();
	private Planet[] planets;
	/// <summary>
	/// Index of the pressed button, or -1 when none is pressed. A click on this index confirms
	/// instead of selecting.
	/// </summary>
	private int lastSelectedIndex = -1;
	/// <summary>
	/// Update counts this down. A value above 0 and below 100 is the double-click window. A value
	/// of 100 or more blocks map selection.
	/// </summary>
	public float mapClickTimer = 0.0f;
	public bool allowOverrideCam;
	
	public override void OnStart() {
		
		// A handler that was already assigned is kept; only empty ones get PlanetButtonPressed.
		if (backButton.buttonClicked == null) {
			backButton.buttonClicked = PlanetButtonPressed;
		}
		
		if (selectButton.buttonClicked == null) {
			selectButton.buttonClicked = PlanetButtonPressed;
		}
		
		previousPlanetNumber = -1;
		menuList.BeginAddItem();
		// The loop starts at buttons.Count, so a later OnStart only tops up the pool and never
		// duplicates it.
		for (int i = buttons.Count; i < MAX_BUTTON_BUFFER; i++) {
			CreateButton("Some Name");
			buttons[i].GetComponent<UIObjectScaler>().Compute(true);
		}
		// The row height uses the x scale factor reported by the first button's scaler, so rows
		// match the scaled buttons.
		menuList.grid.cellHeight = buttonHeight * buttons[0].GetComponent<UIObjectScaler>().Compute(false).x;
		menuList.EndAddItem();
	}
	
	void Update() {
		if (mapClickTimer > 0.0f) {
			mapClickTimer -= Time.deltaTime;
		}
		
		if (needToSelectTopButton) {
			needToSelectTopButton = false;;
		}
	}
	
	void CreateButton(string text) {
		GameObject newButton = NGUITools.AddChild(menuList.GridGameObject, buttonPrefab);
		// This lets a drag that starts on a button scroll the menu panel.
		newButton.AddComponent("UIDragPanelContents");
		BoxCollider coll = newButton.GetComponentInChildren<BoxCollider>();
		coll.size = new Vector3(buttonWidth, coll.size.y, coll.size.z);
		Transform trans = newButton.transform.GetChild(0);
		trans.localScale = new Vector3(buttonWidth, trans.localScale.y, trans.localScale.z);
		UILabel label = newButton.GetComponentInChildren<UILabel>();
		label.text = text;
		ButtonPressedEventHandler buttonEventHandler = newButton.GetComponent<ButtonPressedEventHandler>();
		buttonEventHandler.buttonClicked = PlanetButtonPressed;
		// Buttons start hidden; InitWithGalaxy shows those that have a planet.
		NGUITools.SetActive(newButton, false);
		buttons.Add(newButton);
		
	}
	
	private void PlanetButtonPressed(object sender) {
		ButtonPressedEventHandler buttonEventHandler = sender as ButtonPressedEventHandler;
		
		// The back and select buttons share this handler, so they are told apart by reference
		// before any list button is handled.
		if (buttonEventHandler == backButton) {
			menuButtonClicked.Invoke(1);
			return;
		} else if (buttonEventHandler == selectButton) {
			menuButtonClicked.Invoke(0);
			return;
		}
		
		
		for (int i = 0; i < buttons.Count; i++) {
			UIImageButton imageButton = buttons[i].GetComponent<UIImageButton>();
			imageButton.SetUnpressed();
		}
		
		UIImageButton button = buttonEventHandler.GameObj.GetComponent<UIImageButton>();
		// The pool position equals the planet index, because InitWithGalaxy fills button i from
		// planets[i].
		int index = buttons.IndexOf(button.gameObject);
		
		// A second click confirms and then clears the selection, so a third click selects again.
		if (index == lastSelectedIndex) {
			menuButtonClicked.Invoke(0);
			lastSelectedIndex = -1;
		} else {
			button.SetPressed();
			
			lastSelectedIndex = index;
			if (allowOverrideCam) {
				galaxyMapController.overrideCamObject = planets[index];
			}
			
			if (buttonClicked != null) {
				buttonClicked.Invoke(index);
			}
		}
	}
	
	public void SelectAndHighlight(int index) {
		// Negative values, such as the -1 that IndexOf returns for a planet not in the list, are
		// ignored.
		if (index < 0) {
			return;
		}
		buttonClicked.Invoke(index);
		
		ButtonPressedEventHandler buttonEventHandler = buttons[index].GetComponent<ButtonPressedEventHandler>();
		
		for (int i = 0; i < buttons.Count; i++) {
			UIImageButton imageButton = buttons[i].GetComponent<UIImageButton>();
			imageButton.SetUnpressed();
		}
		
		UIImageButton button = buttonEventHandler.GameObj.GetComponent<UIImageButton>();
		button.SetPressed();
		lastSelectedIndex = index;
		// Starting the window here lets a quick second map click on the same planet confirm.
		mapClickTimer = DOUBLE_CLICK_CUTOFF;
		
		menuList.ScrollToItem(index);
		
	}
	
	public void PlanetSelectedOnMap(object planet) {
		if (planet == null) {
			// A click on empty map space reports -1 and clears every highlight.
			buttonClicked.Invoke(-1);
			for (int i = 0; i < buttons.Count; i++) {
				UIImageButton imageButton = buttons[i].GetComponent<UIImageButton>();
				imageButton.SetUnpressed();
				lastSelectedIndex = -1;
			}
			
		} else {
			List<Planet> list = new List<Planet>(planets);
			int index = list.IndexOf((Planet)planet);
			
			
			// For example, after a selection the timer holds 0.7, so a repeat click 0.5 s later
			// confirms. A repeat click after 0.8 s instead falls through and selects the planet
			// again.
			if (index == lastSelectedIndex && mapClickTimer > 0.0f && mapClickTimer < 100.0f) {
				menuButtonClicked.Invoke(0);
				lastSelectedIndex = -1;
			} else if (mapClickTimer < 100.0f) {
				SelectAndHighlight(index);
			}
			
		}
	}
	
	public void Reset() {
		galaxyMapController.overrideCamObject = null;
		// 101 sits above the 100 ceiling used in PlanetSelectedOnMap, so map clicks are ignored
		// for about one second while Update counts the timer down.
		mapClickTimer = 101.0f;
	}
	
	public void InitWithGalaxy(Galaxy currentGalaxy, bool big, Planet[] planets, float maxRange, string titleString) {
		galaxyMapController.InitWithGalaxy(currentGalaxy, big, planets, maxRange);
		galaxyMapController.planetSelected = PlanetSelectedOnMap;
		galaxyMapController.lineRenderer = this.lineRenderer;
		
		this.planets = planets;
		
		// When the count is the same as last time, the buttons are only relabelled, with no add
		// bracket around the changes.
		if (previousPlanetNumber != this.planets.Length) {
			menuList.BeginAddItem();
		}
		
		for (int i = 0; i < planets.Length; i++) {
			if (planets[i] != null) {
				
				if (!buttons[i].active) {
					NGUITools.SetActive(buttons[i], true);
				}
				buttons[i].GetComponentInChildren<UILabel>().text = planets[i].Name;
				
				
			} else {
				// A null entry keeps its slot hidden, so button indices still line up with the
				// planet array.
				NGUITools.SetActive(buttons[i], false);
			}
		}
		
		
		// Slots past the end of the array are hidden so that no labels are left over from a longer
		// list.
		for (int i = planets.Length; i < MAX_BUTTON_BUFFER; i++) {
			if (buttons[i].active) {
				NGUITools.SetActive(buttons[i], false);
			}
		}
		
		
		title.text = titleString;
		
		needToSelectTopButton = true;
		
		if (previousPlanetNumber != this.planets.Length) {
			menuList.EndAddItem();
		}
		previousPlanetNumber = this.planets.Length;
	}
	
	public void UpdateGalaxy() {
		galaxyMapController.UpdateGalaxy();
	}
}
