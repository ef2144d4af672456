/*
 * Drives a planet's build panel with two scrolling lists: build options the player can queue, and
 * the planet's current build queue. Both lists use pools of MAX_BUTTON_BUFFER buttons made in
 * OnStart and then shown, hidden and relabelled by SetBuilds and SetBuildQueue, which the owning
 * popup calls with fresh data. Tapping a row selects it and shows its description; tapping the
 * same row again, or the multi-purpose build button, queues the option or removes the queued item.
 * Each queue row also offers a speed-up that spends einsteinium.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BuildPopupController : PopupController
{
	/// <summary>
	/// Pool of build-option buttons; button i shows previousBuildIDs[i].
	/// </summary>
	private List<GameObject> buttons = new List<GameObject>();
	/// <summary>
	/// Pool of queue rows; row i shows the planet's BuildQueue[i].
	/// </summary>
	private List<FreemiumButton> buildingButtons = new List<FreemiumButton>();
    public MenuList menuList;
	public MenuList inventingMenuList;
    public GameObject buttonPrefab;
    public GameObject buildQueuePrefab;
	public UITextScroller TextScroller;
	public string startupText = string.Empty;
	
    public float buttonWidth;
    public float buttonHeight;
    public float buildingButtonWidth;
    public float buildingButtonHeight;

    public ButtonPressedEventHandler buildEventHandler;
    public ButtonPressedEventHandler backEventHandler;
	
	public UILabel multiButtonlabel;
	public UILabel indicatorLabel;
	
	public Relativity.BuildSelectionPopup popup;
	
	/// <summary>
	/// Pool size for both lists; SetBuilds and SetBuildQueue index the pools up to count, so count
	/// must not exceed it.
	/// </summary>
	public int MAX_BUTTON_BUFFER = 20;
	/// <summary>
	/// -1 means nothing shown yet, so the first SetBuilds call refreshes the buttons for any other
	/// count.
	/// </summary>
	private int previousBuildIDCount = -1;
	private int previousBuildScreenCount = -1;
    int[] previousBuildIDs;
	
	//Select top build button stuff
    int currentBuild;
	bool needToSelectTopButton = false;
	bool hasEverSelectedTopButton = false;

    /// <summary>
    /// Index of the selected option button, or -1; the tap handlers keep at most one of this and
    /// lastBuildingSelectedIndex set, and Update picks the multi-button caption from them.
    /// </summary>
    int lastSelectedIndex = -1;
	int lastBuildingSelectedIndex = -1;
	
	/// <summary>
	/// Speed-up prices per queue row, taken from the latest SetBuildQueue call and read again when
	/// a speed-up is pressed.
	/// </summary>
	public int[] buildCosts;
	
	bool hasSetStartupText = false;
	
    public override void OnStart()
	{
        // Handlers are assigned only when empty, so reopening the popup keeps the existing wiring.
        if (backEventHandler.buttonClicked == null)
        {
            backEventHandler.buttonClicked = ButtonClicked;
        }
        if (buildEventHandler.buttonClicked == null)
        {
            buildEventHandler.buttonClicked = ButtonClicked;
        }

		// Selection and change tracking are reset on every open, so the next SetBuilds and
		// SetBuildQueue calls rebuild both lists.
		previousBuildIDCount = -1;
		previousBuildScreenCount = -1;
		needToSelectTopButton = false;
		hasEverSelectedTopButton = false;
		currentBuild = 0;
        lastSelectedIndex = -1;
		lastBuildingSelectedIndex = -1;

		CheckButtonsActive();

		// The scroller's text at the first open becomes the default text, restored on later opens
		// and after each queue change.
		if(!hasSetStartupText)
		{
			startupText = TextScroller.GetText();
			hasSetStartupText = true;
		}
		else
			TextScroller.SetText(startupText);
		TextScroller.ForceUpdate();
		
		menuList.BeginAddItem();
		// The loop starts at the current pool size, so buttons are created only on the first open
		// and later opens create none.
		for(int i = buttons.Count; i < MAX_BUTTON_BUFFER; ++i)
		{
			CreateButton ("Some Name");
			buttons[i].GetComponent<UIObjectScaler>().Compute(true);
		}		
		// Row spacing is the configured button height times the x factor from the first button's
		// scaler; with buttonHeight 40 and a factor of 1.5 the cells are 60 apart.
		menuList.grid.cellHeight = buttonHeight * buttons[0].GetComponent<UIObjectScaler>().Compute(false).x;

		menuList.EndAddItem();

		//Building Queue

		inventingMenuList.BeginAddItem();
		for (int i = buildingButtons.Count; i < MAX_BUTTON_BUFFER; ++i)
		{
			CreateBuildingButton("Some Name");
			buildingButtons[i].ComputeAllObjectScalers(true);
		}
		// Queue rows use the y component of the item button's scaler instead.
		inventingMenuList.grid.cellHeight = buildingButtonHeight * buildingButtons[0].ComputeAllObjectScalers(false).y;
		
		inventingMenuList.EndAddItem();

		
	}
	
	void Update()
	{
		if(needToSelectTopButton && !hasEverSelectedTopButton)
		{
			needToSelectTopButton = false;
			hasEverSelectedTopButton = true;
		}
		
		// The caption follows the selection: "Build" for a chosen option, "Remove" for a chosen
		// queue row, "--" with neither.
		string labelString = "--";
		if(lastSelectedIndex >= 0)
			labelString = "Build";
		else if (lastBuildingSelectedIndex>=0)
			labelString = "Remove";
		
		// Labels are written only when the text differs, so an unchanged caption is not reassigned
		// every frame.
		if(multiButtonlabel.text != labelString)
			multiButtonlabel.text = labelString;
		
		labelString = string.Empty;
		// Shows queue length over capacity, e.g. "3/5" with three queued items and a maximum of 5.
		labelString = labelString + previousBuildScreenCount + "/" + PlayerPlanet.MaxBuildQueueSize;
				
		if(indicatorLabel.text != labelString)
			indicatorLabel.text = labelString;
	}
	
	/// <summary>
	/// Shows the first count entries of buildIDs; buttons are refreshed only when count or the IDs
	/// change, which also clears the selection.
	/// </summary>
	public void SetBuilds(int[] buildIDs, int count)
	{
		// Because previousBuildIDCount starts at -1, the first call passes on the count test alone
		// for any count other than -1, and SequenceEqual is not reached while previousBuildIDs is
		// still null.
		if(count != previousBuildIDCount || !buildIDs.SequenceEqual(previousBuildIDs))
		{
		    // Button indexes take on new meaning with new data, so the option selection is
		    // dropped.
		    lastSelectedIndex = -1;
				
			menuList.BeginAddItem();
			
			for(int i = 0; i < count; ++i)
			{
				// Buttons 0 to count-1 are shown and labelled with the short name of buildIDs[i];
				// with count 3, buttons 3 to MAX_BUTTON_BUFFER-1 are hidden below.
				if(!buttons[i].active)
					NGUITools.SetActive(buttons[i], true);

                UILabel label = buttons[i].GetComponentInChildren<UILabel>();
                
				label.text = game.Builds[buildIDs[i]].ShortName;
			}
			
			for(int i = count; i < MAX_BUTTON_BUFFER; ++i)
			{
				NGUITools.SetActive(buttons[i], false);
			}

			menuList.EndAddItem();
		}
		
		// Stored so a button index maps back to a build ID on press; a copy, since the popup
		// refills the same array in place.
		previousBuildIDs = (int[])buildIDs.Clone();

		previousBuildIDCount = count;
	}
	
	public void SetBuildQueue(string[] buildStrings, int[] costs, int count)
	{
		buildCosts = costs;
		// The list is laid out again only when the queue length changes; row text and prices are
		// still rewritten on every call, so they stay current while the length holds.
		if(count != previousBuildScreenCount)
		{
			lastBuildingSelectedIndex=-1;
			
			inventingMenuList.BeginAddItem();
		}

		// Read once so every row in this pass compares against the same balance.
		int einstein = game.ownedEinsteinium;
		
		for(int i = 0; i < count; ++i)
		{
			if(!buildingButtons[i].gameObject.active)
				NGUITools.SetActive(buildingButtons[i].gameObject, true);
			
			// The row's name comes from the planet's queue entry i, followed on a new line by
			// buildStrings[i].
			buildingButtons[i].SetItemButtonText(game.Builds[popup.Planet.PlayerPlanet.BuildQueue[i]].ShortName + "\n"
			                                     + buildStrings[i]);
			
			// With enough einsteinium or in free mode the price shows as cost/owned, with the
			// speed-up button and item button as in the template; otherwise the speed-up button is
			// hidden and the item button widened into its space.
			if(GameSettings.isFree || einstein >= buildCosts[i] )
			{
				buildingButtons[i].finishLabel.text = "    Speedup\n     " + buildCosts[i] + "/" + einstein; 
				// Width and position are copied back from the prefab whenever the speed-up button
				// goes from hidden to shown, undoing the widening done in the else branch.
				if(!buildingButtons[i].itemFinishNowButton.gameObject.active)
				{
					NGUITools.SetActive(buildingButtons[i].itemFinishNowButton.gameObject, true);
					FreemiumButton template = buildQueuePrefab.GetComponent<FreemiumButton>();
					buildingButtons[i].itemButton.GetComponent<UIObjectScaler>().ScaleAtBaseRes.x 
						= template.itemButton.GetComponent<UIObjectScaler>().ScaleAtBaseRes.x;
					buildingButtons[i].butTrans.relativeLocalPosition = template.butTrans.relativeLocalPosition;
				}
			}
			else
			{
				buildingButtons[i].finishLabel.text = string.Empty;    
				NGUITools.SetActive(buildingButtons[i].itemFinishNowButton.gameObject, false);
				UIObjectScaler scaler 
					= buildingButtons[i].itemButton.GetComponent<UIObjectScaler>();
				scaler.ScaleAtBaseRes.x = 0.82f;
				buildingButtons[i].butTrans.relativeLocalPosition 
					= new Vector2(-0.008f, 0);
			}
		}
		
		// Rows past the new length are hidden only when the length changed; the EndAddItem here
		// closes the BeginAddItem above.
		if(count != previousBuildScreenCount)
		{
			for(int i = count; i < MAX_BUTTON_BUFFER; ++i)
			{
				if(buildingButtons[i].gameObject.active)
					NGUITools.SetActive(buildingButtons[i].gameObject, false);
			}
			
			inventingMenuList.EndAddItem();
		}

		previousBuildScreenCount = count;
	}

    void CreateButton(string text)
	{
		// Each button becomes a child of the option grid; UIDragPanelContents lets a drag that
		// starts on the button scroll the panel.
		GameObject button = NGUITools.AddChild(menuList.GridGameObject, buttonPrefab);
		button.AddComponent("UIDragPanelContents");
		
		// Set button width
		BoxCollider collider = button.GetComponentInChildren<BoxCollider>();
		// The width goes to both the collider and the first child's scale, so the clickable area
		// matches the visible sprite.
		collider.size = new Vector3(buttonWidth, collider.size.y, collider.size.z);
		
		Transform sprite = button.transform.GetChild(0);
		sprite.localScale = new Vector3(buttonWidth, sprite.localScale.y, sprite.localScale.z);
		
		// Set button text
		UILabel label = button.GetComponentInChildren<UILabel>();
		label.text = text;
		
		// Setup event handlers
		ButtonPressedEventHandler buttonPressed = button.GetComponent<ButtonPressedEventHandler>();
		buttonPressed.buttonClicked = BuildPressed;
		
		// Buttons start hidden until SetBuilds shows them.
		NGUITools.SetActive(button, false);
		
		buttons.Add(button);
	}

	void CreateBuildingButton(string text)
	{
		// A queue row is built from buildQueuePrefab and reached through its FreemiumButton; its
		// item button is wired to BuildingButtonPressed and its speed-up button to
		// BuildingButtonFinishedPressed.
		GameObject row = NGUITools.AddChild(inventingMenuList.GridGameObject, buildQueuePrefab);
		FreemiumButton freemiumButton = row.GetComponent<FreemiumButton>();
		GameObject button = freemiumButton.itemButton;

		// Set button width
		BoxCollider collider = button.GetComponentInChildren<BoxCollider>();
		collider.size = new Vector3(buildingButtonWidth, collider.size.y, collider.size.z);
		
		Transform sprite = button.transform.GetChild(0);
		sprite.localScale = new Vector3(buildingButtonWidth, sprite.localScale.y, sprite.localScale.z);
		
		// Setup event handlers
		ButtonPressedEventHandler buttonPressed = button.GetComponent<ButtonPressedEventHandler>();
		buttonPressed.buttonClicked = BuildingButtonPressed;
		
		// Set button text
		button = freemiumButton.itemButtonLabel;
		freemiumButton.SetItemButtonText(text);
						
		// Setup event handlers
		button = freemiumButton.itemFinishNowButton;
		buttonPressed = button.GetComponent<ButtonPressedEventHandler>();
		buttonPressed.buttonClicked = BuildingButtonFinishedPressed;
		
		NGUITools.SetActive(freemiumButton.gameObject, false);
		
		buildingButtons.Add(freemiumButton);
	}
	
	void BuildPressed(object sender)
	{
		ButtonPressedEventHandler caller = sender as ButtonPressedEventHandler;

		// Choosing an option drops any queue selection and un-presses every button in both lists
		// before the tapped one is pressed.
		lastBuildingSelectedIndex = -1;

		for(int i = 0; i < buttons.Count; ++i)
		{
			UIImageButton b = buttons[i].GetComponent<UIImageButton>();
			b.SetUnpressed();
		}

		for(int i = 0; i < buildingButtons.Count; ++i)
		{
			UIImageButton b1 = buildingButtons[i].itemButton.GetComponent<UIImageButton>();
			b1.SetUnpressed();
		}
		
		UIImageButton button = caller.GameObj.GetComponent<UIImageButton>();

        int clickedButtonIndex = buttons.IndexOf(button.gameObject);
        // Tapping button 2 selects it and shows the description of previousBuildIDs[2]; tapping
        // button 2 again queues previousBuildIDs[2], refreshes the popup, restores the default
        // text and clears the selection.
        if(clickedButtonIndex == lastSelectedIndex)
        {
            PlayerPlanet planet = popup.Planet.PlayerPlanet;
            if(planet != null && currentBuild >= 0)
            {
                planet.AddToBuildQueue(previousBuildIDs[currentBuild]);
                popup.FillList();
				TextScroller.SetText(startupText);
				lastSelectedIndex = -1;
				return;
            }
        }
		
		button.SetPressed();
        lastSelectedIndex = buttons.IndexOf(button.gameObject);
        
        if(lastSelectedIndex != -1)
        {

            // GameObj returns the handler's own gameObject, so this is the same object as
            // button.gameObject and currentBuild equals lastSelectedIndex here.
            currentBuild = buttons.IndexOf(caller.gameObject);
            // Set the flavor text
			TextScroller.SetText(game.Builds[previousBuildIDs[currentBuild]].Description);
        }
	}

    /// <summary>
    /// Un-presses every button in both lists but resets only the option selection;
    /// lastBuildingSelectedIndex is kept so BuildingButtonPressed can still detect a second tap on
    /// the same row.
    /// </summary>
    void ClearButtonStates()
    {
        lastSelectedIndex = -1;
        for(int i = 0; i < buttons.Count; ++i)
		{
			UIImageButton b = buttons[i].GetComponent<UIImageButton>();
			b.SetUnpressed();
		}
		
		for(int i = 0; i < buildingButtons.Count; ++i)
		{
			UIImageButton b1 = buildingButtons[i].itemButton.GetComponent<UIImageButton>();
			b1.SetUnpressed();
		}
    }

	void BuildingButtonPressed(object sender)
	{
		ButtonPressedEventHandler caller = sender as ButtonPressedEventHandler;

        ClearButtonStates();
		
		UIImageButton button = caller.GameObj.GetComponent<UIImageButton>();
        
        // You clicked on ME twice!
        int clickedButtonIndex = buildingButtons.IndexOf(button.transform.parent.parent.GetComponent <FreemiumButton>());
        if(clickedButtonIndex == lastBuildingSelectedIndex)
        {
            PlayerPlanet planet = popup.Planet.PlayerPlanet;
            if(planet != null && currentBuild >= 0)
            {
                // A second tap removes queue entry clickedButtonIndex, passing its build ID as
                // well.
                planet.RemoveFromBuildQueue(clickedButtonIndex, popup.Planet.PlayerPlanet.BuildQueue[clickedButtonIndex]);
                popup.FillList();
				TextScroller.SetText(startupText);
				lastBuildingSelectedIndex=-1;
				return;
            }
            else
            {
                // Without a planet the selection is dropped, and the tap then counts as a fresh
                // selection below.
                lastBuildingSelectedIndex = -1;
            }
        }
		
		button.SetPressed();
        lastBuildingSelectedIndex = buildingButtons.IndexOf(button.transform.parent.parent.GetComponent <FreemiumButton>());
        
        if(lastBuildingSelectedIndex != -1)
        {
            currentBuild = buildingButtons.IndexOf(button.transform.parent.parent.GetComponent <FreemiumButton>());
            // Set the flavor text
			TextScroller.SetText(game.Builds[popup.Planet.PlayerPlanet.BuildQueue[clickedButtonIndex]].Description);
        }
	}

	void BuildingButtonFinishedPressed(object sender)
	{
		ButtonPressedEventHandler caller = sender as ButtonPressedEventHandler;
		
		UIImageButton button = caller.GameObj.GetComponent<UIImageButton>();
		
		// The price is read from buildCosts at the tapped row's index.
		int clickedButtonIndex = buildingButtons.IndexOf(
		    button.transform.parent.parent.GetComponent <FreemiumButton>());
		PlayerPlanet planet = popup.Planet.PlayerPlanet;
		if(planet != null && currentBuild >= 0)
		{
			int einstein = game.ownedEinsteinium;
			// With enough einsteinium the item is finished, its cost taken from the stored
			// balance, the spend logged and a sound played; otherwise the buy popup opens. A
			// balance of 50 and a cost of 20 leaves 30.
			if(buildCosts[clickedButtonIndex] <= einstein)
			{
				planet.FinishAndFromBuildQueue(clickedButtonIndex, 
								popup.Planet.PlayerPlanet.BuildQueue[clickedButtonIndex]);
				einstein -= buildCosts[clickedButtonIndex];
				
				//save it!
				game.ownedEinsteinium = einstein;
				
				game.Log("Einsteinium_Spent");
				
				SoundManager.The().PlaySFX(SoundManager.SFX_USED_E);
				
				popup.FillList();
				TextScroller.SetText(startupText);
			}
			else
			{
				game.MainScreen.ShowBuyPopup();
			}
		}
	}

	void CheckButtonsActive()
	{
		// Disables the back button when the current flow does not allow leaving the build panel,
		// and enables it again when it does.
		if(!game.CurrentFlowController.ActionAllowed(FlowController.Action_CloseMenu,
										             FlowController.Area_BuildMenu))
		{
			UIButton button = backEventHandler.GameObj.GetComponent<UIButton>();
			button.isEnabled = false;
		}
		else
		{
			UIButton button = backEventHandler.GameObj.GetComponent<UIButton>();
			button.isEnabled = true;
		}
	}
	
	void ButtonClicked(object sender)
	{
		// The build button acts on whichever list has a selection: an option selection queues
		// previousBuildIDs[currentBuild], and a queue selection removes that entry if it is still
		// within the queue's length.
		if(sender == buildEventHandler)
		{
			PlayerPlanet planet = popup.Planet.PlayerPlanet;
			if(planet != null && lastSelectedIndex >= 0 && currentBuild >= 0)
			{
				planet.AddToBuildQueue(previousBuildIDs[currentBuild]);
				popup.FillList();
			}
			else if(planet != null  && lastBuildingSelectedIndex >=0 && popup.Planet.PlayerPlanet.BuildQueue.Length > lastBuildingSelectedIndex)
			{
				planet.RemoveFromBuildQueue(lastBuildingSelectedIndex, popup.Planet.PlayerPlanet.BuildQueue[lastBuildingSelectedIndex]);
				popup.FillList();
				ClearButtonStates();
			}
		}
		else if(sender == backEventHandler)
		{
			popup.OnBackButtonPressed();
		}
	}
}
