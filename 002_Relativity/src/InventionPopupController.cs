/*
 * Runs the inventions popup as two scrolling lists built from fixed pools of MAX_BUTTON_BUFFER
 * rows: one for inventions that can be started and one for the current invention queue. The owning
 * InventionSelectionPopup pushes data in through SetInventions and SetInventionQueue, which show,
 * hide and relabel pooled rows rather than creating or destroying them. Selection works by
 * pressing a row twice: the first press highlights it and shows its description, and the second
 * adds it to or removes it from the flow controller's queue, after which the popup refills. The
 * shared invent button does the same for whichever row is selected, and Update relabels it to
 * match.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class InventionPopupController : PopupController 
{
	public MenuList menuList;
    public MenuList inventingMenulist;

	public GameObject buttonPrefab;
    public GameObject inventionQueuePrefab;

    public UITextScroller TextScroller;

	public float buttonWidth;
	public float buttonHeight;

    public float inventingButtonWidth;
    public float inventingButtonHeight;

	/// <summary>
	/// Pool size for both lists; SetInventions and SetInventionQueue index rows up to count, so
	/// count must not exceed it.
	/// </summary>
	public int MAX_BUTTON_BUFFER = 20;
	List<GameObject> buttons = new List<GameObject>();
	List<FreemiumButton> inventingButtons = new List<FreemiumButton>();

	/// <summary>
	/// Last list given to SetInventions, used to skip rebuilds and to look up the ID of a pressed
	/// row; -1 makes the first call rebuild.
	/// </summary>
	private int previousInventionIDCount = -1;
	private int[] previousInventionIDs;

    /// <summary>
    /// Selected row in each list, or -1; at most one list has a selection, since pressing a row in
    /// one list clears the other's index.
    /// </summary>
    private int lastInventionSelectedIndex = -1;
    private int lastInventingSelectedIndex = -1;

    private int currentInvention = 0;

    private int previousInventionScreenCount = -1;

	public ButtonPressedEventHandler inventEventHandler;
    public ButtonPressedEventHandler backEventHandler;

    public UILabel multiButtonlabel;

    private string startupText = string.Empty;

    /// <summary>
    /// Costs from the last SetInventionQueue call, indexed like the queue rows.
    /// </summary>
    public int[] inventCosts;

    private bool needToSelectTopButton = false;
    private bool hasEverSelectedTopButton = false;

    public Relativity.InventionSelectionPopup popup;

    private bool hasSetStartupText = false;

    public override void OnStart()
    {
        // Handlers are assigned only when empty, so running OnStart again does not replace them.
        if (backEventHandler.buttonClicked == null)
        {
            backEventHandler.buttonClicked = new ActionDelegate(ButtonClicked);
        }
		if (inventEventHandler.buttonClicked == null)
		{
			inventEventHandler.buttonClicked = new ActionDelegate(ButtonClicked);
		}

        // Reset the selection and change tracking, so the first SetInventions and
        // SetInventionQueue calls after opening rebuild both lists.
        lastInventionSelectedIndex = -1;
        lastInventingSelectedIndex = -1;

        previousInventionIDCount = -1;
        previousInventionScreenCount = -1;

        currentInvention = 0;

        needToSelectTopButton = false;
        hasEverSelectedTopButton = false;

		CheckButtonsActive();

        // The scroller's first text is captured once and restored on later openings, which clears
        // any description left from a previous visit.
        if (!hasSetStartupText)
        {
            startupText = TextScroller.GetText();
            hasSetStartupText = true;
        }
        else
        {
            TextScroller.SetText(startupText);
        }

		menuList.BeginAddItem();
		// Fills the pool from its current size up to MAX_BUTTON_BUFFER, so reopening creates no
		// new rows.
		for (int i = buttons.Count; i < MAX_BUTTON_BUFFER; ++i)
		{
			CreateButton("Some Name");
            buttons[i].GetComponent<UIObjectScaler>().Compute(true);
		}
        // Cell height follows the scaled button height read from the first row's UIObjectScaler,
        // so the pool must hold at least one row.
        menuList.grid.cellHeight = buttonHeight * buttons[0].GetComponent<UIObjectScaler>().Compute().x;

		menuList.EndAddItem();

        inventingMenulist.BeginAddItem();
        for (int i = inventingButtons.Count; i < MAX_BUTTON_BUFFER; ++i)
        {
            CreateInventingButton("Some Name");
            inventingButtons[i].ComputeAllObjectScalers(true);
        }
        inventingMenulist.grid.cellHeight = inventingButtonHeight * inventingButtons[0].ComputeAllObjectScalers(false).y;

        inventingMenulist.EndAddItem();
	}
	
    private void Update()
    {
        // The flag is consumed only once; hasEverSelectedTopButton then stays true until OnStart
        // resets it.
        if (needToSelectTopButton && !hasEverSelectedTopButton)
        {
            needToSelectTopButton = false;
            hasEverSelectedTopButton = true;
        }

        string multiButtonlabelText = "--";

        // Invent applies when an available invention is selected, Remove when a queue row is; the
        // label is only written when it changes.
        if (lastInventionSelectedIndex >= 0)
        {
            multiButtonlabelText = "Invent";
        }
        else if (lastInventingSelectedIndex >= 0)
        {
            multiButtonlabelText = "Remove";
        }
        if (multiButtonlabel.text != multiButtonlabelText)
        {
            multiButtonlabel.text = multiButtonlabelText;
        }
    }

	/// <summary>
	/// count must be at most MAX_BUTTON_BUFFER and at most inventionIDs.Length.
	/// </summary>
	public void SetInventions(int[] inventionIDs, int count)
	{	
		// Rebuild visibility and labels only when the count or the IDs change.
		if(count != previousInventionIDCount || !inventionIDs.SequenceEqual(previousInventionIDs))
		{
            // A rebuild drops the selection, since row indices may now refer to other inventions.
            lastInventionSelectedIndex = -1;

			menuList.BeginAddItem();
			for(int i = 0; i < count; ++i)
			{
                if (!buttons[i].active)
                {
                    NGUITools.SetActive(buttons[i], true);
                }
				UILabel label = buttons[i].GetComponentInChildren<UILabel>();
				label.text = game.Inventions[inventionIDs[i]].ShortName;
			}
			
			for(int i = count; i < MAX_BUTTON_BUFFER; ++i)
			{
                if (buttons[i].active)
                {
                    NGUITools.SetActive(buttons[i], false);
                }
			}
						
			
			menuList.EndAddItem();
		}
		
		// A copy, since the popup refills the same array in place.
		previousInventionIDs = (int[])inventionIDs.Clone();
		
		previousInventionIDCount = count;
        needToSelectTopButton = true;
	}

    /// <summary>
    /// Relabels every queued row on each call, but shows, hides and re-lays out the list only when
    /// the count changes. Row names come from the flow controller's InventionQueue, so
    /// inventionStrings and costs must follow the same order.
    /// </summary>
    public void SetInventionQueue(string[] inventionStrings, int[] costs, int count)
    {
        inventCosts = costs;

        if (count != previousInventionScreenCount)
        {
            lastInventingSelectedIndex = -1;
            inventingMenulist.BeginAddItem();
        }

		int currentEinstienium = game.ownedEinsteinium;
        for (int i = 0; i < count; ++i)
        {
            if (!inventingButtons[i].gameObject.active)
            {
                NGUITools.SetActive(inventingButtons[i].gameObject, true);
            }
            inventingButtons[i].SetItemButtonText(game.Inventions[game.CurrentFlowController.InventionQueue[i]].ShortName + "\n" + inventionStrings[i]);

            // Affordable rows show the cost against current Einsteinium, with the speed-up button
            // and item button as in the template; the rest hide the speed-up button and widen the
            // item button into its space.
            if (GameSettings.isFree || currentEinstienium >= inventCosts[i])
            {
                // For a cost of 30 with 50 Einsteinium owned, the label reads Speedup above 30/50,
                // padded with spaces.
                inventingButtons[i].finishLabel.text = "    Speedup\n     " + inventCosts[i] + "/" + currentEinstienium;
                // The template layout is restored only when the speed-up button was hidden,
                // undoing the widened layout set below.
                if (!inventingButtons[i].itemFinishNowButton.gameObject.active)
                {
                    NGUITools.SetActive(inventingButtons[i].itemFinishNowButton.gameObject, true);

                    FreemiumButton template = inventionQueuePrefab.GetComponent<FreemiumButton>();
                    inventingButtons[i].itemButton.GetComponent<UIObjectScaler>().ScaleAtBaseRes.x = template.itemButton.GetComponent<UIObjectScaler>().ScaleAtBaseRes.x;
                    inventingButtons[i].butTrans.relativeLocalPosition = template.butTrans.relativeLocalPosition;
                }
            }
            else
            {
                inventingButtons[i].finishLabel.text = string.Empty;
                NGUITools.SetActive(inventingButtons[i].itemFinishNowButton.gameObject, false);

                UIObjectScaler itemButtonScaler = inventingButtons[i].itemButton.GetComponent<UIObjectScaler>();
                itemButtonScaler.ScaleAtBaseRes.x = 0.87f;
                inventingButtons[i].butTrans.relativeLocalPosition = new Vector2(-0.007f, 0f);
            }
        }

        if (count != previousInventionScreenCount)
        {
            for (int i = count; i < MAX_BUTTON_BUFFER; ++i)
            {
                if (inventingButtons[i].gameObject.active)
                {
                    NGUITools.SetActive(inventingButtons[i].gameObject, false);
                }
            }

            inventingMenulist.EndAddItem();
        }

        previousInventionScreenCount = count;
    }

	/// <summary>
	/// Adds a hidden row to the inventions grid, widens its collider and first child to
	/// buttonWidth, and routes its clicks to InventionPressed.
	/// </summary>
	private void CreateButton(string text)
	{
		GameObject button = NGUITools.AddChild(menuList.GridGameObject, buttonPrefab);
		button.AddComponent("UIDragPanelContents");
		
		BoxCollider boxcollider = button.GetComponentInChildren<BoxCollider>();
		boxcollider.size = new Vector3(buttonWidth, boxcollider.size.y, boxcollider.size.z);
        Transform bg = button.transform.GetChild(0);
        bg.localScale = new Vector3(buttonWidth, bg.localScale.y, bg.localScale.z);
		
		UILabel label = button.GetComponentInChildren<UILabel>();
		label.text = text;
		
		ButtonPressedEventHandler listener = button.GetComponent<ButtonPressedEventHandler>();
		listener.buttonClicked = new ActionDelegate(InventionPressed);
		
		NGUITools.SetActive(button, false);
		buttons.Add(button);
	}

    /// <summary>
    /// Builds a hidden queue row from inventionQueuePrefab: the item button gets
    /// inventingButtonWidth and routes to InventingButtonPressed, and the finish-now button routes
    /// to InventingFinishNowButton.
    /// </summary>
    private void CreateInventingButton(string text)
    {
        GameObject row = NGUITools.AddChild(inventingMenulist.GridGameObject, inventionQueuePrefab);
        FreemiumButton freemiumButton = row.GetComponent<FreemiumButton>();

        GameObject itemButton = freemiumButton.itemButton;
        BoxCollider boxcollider = itemButton.GetComponentInChildren<BoxCollider>();
        boxcollider.size = new Vector3(inventingButtonWidth, boxcollider.size.y, boxcollider.size.z);
        Transform bg = itemButton.transform.GetChild(0);
        bg.localScale = new Vector3(inventingButtonWidth, bg.localScale.y, bg.localScale.z);

        ButtonPressedEventHandler listener = itemButton.GetComponent<ButtonPressedEventHandler>();
        listener.buttonClicked = new ActionDelegate(InventingButtonPressed);

        itemButton = freemiumButton.itemButtonLabel;
        freemiumButton.SetItemButtonText(text);

        itemButton = freemiumButton.itemFinishNowButton;
        listener = itemButton.GetComponent<ButtonPressedEventHandler>();
        listener.buttonClicked = new ActionDelegate(InventingFinishNowButton);

        NGUITools.SetActive(freemiumButton.gameObject, false);
        inventingButtons.Add(freemiumButton);
    }
	
	private void InventionPressed(object sender) 
	{
		ButtonPressedEventHandler listener = sender as ButtonPressedEventHandler;

        // Selecting an available invention drops any queue selection and unpresses every row in
        // both lists.
        lastInventingSelectedIndex = -1;
       	
		UIImageButton button;
        for (int i = 0; i < buttons.Count; ++i)
        {
            button = buttons[i].GetComponent<UIImageButton>();
            button.SetUnpressed();
        }
        for (int i = 0; i < inventingButtons.Count; ++i)
        {
            button = inventingButtons[i].itemButton.GetComponent<UIImageButton>();
            button.SetUnpressed();
        }
        button = listener.GameObj.GetComponent<UIImageButton>();
		int currentSelection = buttons.IndexOf(button.gameObject);
		// Pressing the row that is already selected confirms it: the ID is looked up by the row
		// index stored on the first press, queued, and the popup refills.
		if(currentSelection == lastInventionSelectedIndex)
		{
			game.CurrentFlowController.AddToInventionQueue(previousInventionIDs[currentInvention]);
            popup.FillList();
			
			// clear the text
            TextScroller.SetText(startupText);
            lastInventionSelectedIndex = -1;
			return;
		}
		button.SetPressed();
    	lastInventionSelectedIndex = currentSelection;
		
        if (lastInventionSelectedIndex != -1)
        {
			// currentInvention holds the row index; the description is shown only while it is
			// below game.Inventions.Length - 1.
			currentInvention = buttons.IndexOf(listener.gameObject);
            if(currentInvention < game.Inventions.Length - 1)
            {
    			TextScroller.SetText(game.Inventions[previousInventionIDs[currentInvention]].Description);
            }
        }
    }	
	
    /// <summary>
    /// Clears only the inventions-list index and unpresses every row; the queue index is kept,
    /// which InventingButtonPressed needs in order to detect a second press.
    /// </summary>
    private void ClearButtonStates()
    {
        lastInventionSelectedIndex = -1;

        UIImageButton button;
        for (int i = 0; i < buttons.Count; ++i)
        {
            button = buttons[i].GetComponent<UIImageButton>();
            button.SetUnpressed();
        }
        for (int i = 0; i < inventingButtons.Count; ++i)
        {
            button = inventingButtons[i].itemButton.GetComponent<UIImageButton>();
            button.SetUnpressed();
        }
    }

    private void InventingButtonPressed(object sender)
    {
        ButtonPressedEventHandler listener = sender as ButtonPressedEventHandler;

        ClearButtonStates();
        
        UIImageButton button = listener.GameObj.GetComponent<UIImageButton>();
        // The row's FreemiumButton sits two levels above the pressed button, and its place in the
        // pool is the queue index.
        int currentSelection = inventingButtons.IndexOf(button.transform.parent.parent.GetComponent<FreemiumButton>());
        // A second press on the selected queue row removes that entry from the flow controller's
        // queue and refreshes the popup.
        if (currentSelection == lastInventingSelectedIndex)
        {
            game.CurrentFlowController.RemoveFromInventionQueue(game.CurrentFlowController.InventionQueue[currentSelection]);
            popup.FillList();
            
            // clear the text
            TextScroller.SetText(startupText);
            lastInventingSelectedIndex = -1;
			return;
        }
        button.SetPressed();
        lastInventingSelectedIndex = currentSelection;

        if (lastInventingSelectedIndex != -1)
        {
            currentInvention = inventingButtons.IndexOf(button.transform.parent.parent.GetComponent<FreemiumButton>());
            if (currentInvention < game.Inventions.Length - 1)
            {
                TextScroller.SetText(game.Inventions[game.CurrentFlowController.InventionQueue[currentInvention]].Description);
            }
        }
    }

    /// <summary>
    /// Finishes a queued invention at once when its cost is covered, deducting the cost from
    /// game.ownedEinsteinium (50 owned and a cost of 30 leaves 20); otherwise it opens the buy
    /// popup.
    /// </summary>
    private void InventingFinishNowButton(object sender)
    {
        ButtonPressedEventHandler listener = sender as ButtonPressedEventHandler;

        UIImageButton button = listener.GameObj.GetComponent<UIImageButton>();
        int currentSelection = inventingButtons.IndexOf(button.transform.parent.parent.GetComponent<FreemiumButton>());
        int currentEinstienium = game.ownedEinsteinium;
        if (inventCosts[currentSelection] <= currentEinstienium)
        {
            game.CurrentFlowController.FinishAndFromInventionQueue(game.CurrentFlowController.InventionQueue[currentSelection]);

            currentEinstienium -= inventCosts[currentSelection];
            game.ownedEinsteinium = currentEinstienium;

            popup.FillList();

            // clear the text
            TextScroller.SetText(startupText);
            lastInventingSelectedIndex = -1;
            game.Log("Einsteinium_Spent");
            SoundManager.The().PlaySFX(SoundManager.SFX_USED_E, -1.0f);
        }
        else
        {
            game.MainScreen.ShowBuyPopup();
        }
    }

	private void CheckButtonsActive()
	{
		// Each start resets the back button's pressed look.
		UIImageButton button = backEventHandler.GameObj.GetComponent<UIImageButton>();
		button.SetUnpressed();
		
        // The back button is disabled unless the flow allows closing the inventions menu.
        if (!game.CurrentFlowController.ActionAllowed(FlowController.Action_CloseMenu, FlowController.Area_InventionsMenu))
		{
			button.isEnabled = false;
		}
		else
		{
			button.isEnabled = true;
		}
	}
	
   /// <summary>
   /// The invent button acts only when the popup's planet has a PlayerPlanet: it queues the
   /// selected available invention or removes the selected queue entry, and the popup list is
   /// refilled whether or not anything changed. The back button hands control to the popup.
   /// </summary>
   private void ButtonClicked(object sender) 
	{
        if(sender == inventEventHandler)
        {
            PlayerPlanet planet = popup.Planet.PlayerPlanet;
            if (planet != null && lastInventionSelectedIndex >= 0)
            {
                game.CurrentFlowController.AddToInventionQueue(previousInventionIDs[lastInventionSelectedIndex]);
                ClearButtonStates();
                popup.FillList();
            }
            else if (planet != null && lastInventingSelectedIndex >= 0)
            {
                game.CurrentFlowController.RemoveFromInventionQueue(game.CurrentFlowController.InventionQueue[lastInventingSelectedIndex]);
                ClearButtonStates();
            }

            popup.FillList();
        }
		else if(sender == backEventHandler)
		{
            popup.OnBackButtonPressed();
		}
	}
}
