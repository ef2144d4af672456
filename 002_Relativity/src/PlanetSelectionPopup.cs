/*
 * Lists planets for a selection popup and passes the chosen one to a Messenger. FillListNoInfo
 * fills the planets array according to selectType: human-owned planets, alien-owned planets, or
 * unowned planets the human side can terraform. Init and UpdatePopupContents then hand that array,
 * a title and the range to the PlanetSelectionPopupController. The controller calls back into
 * ButtonPressed, which previews a planet and stores it, and MenuButtonPressed, which confirms that
 * planet or cancels the popup.
 */
using System;
using UnityEngine;

public class PlanetSelectionPopup : SelectionPopup
{
	/// <summary>
	/// Values for selectType, which FillListNoInfo and GetTitle branch on. Any other value yields
	/// an empty list and an empty title.
	/// </summary>
	public const int SelectType_Toodian = 0;
	public const int SelectType_Enemy = 1;
	public const int SelectType_UnInhabited = 2;

	/// <summary>
	/// Null entries are empty slots, and SelectNearestPlanet and SelectBestPlanet skip them.
	/// </summary>
	private Planet[] planets;
	private int maxPlanet;
	private Planet currentPlanet;
	private int selectType;
	private float maxRange;
	public bool autoPilot;

	public PlanetSelectionPopup (int max, Messenger to, bool auto)
		: base ()
	{
		SetNumberOfLines (max);
		numSelections = 0;
		currentPlanet = null;
		messageTo = to;
		selectType = SelectType_Toodian;
		maxPlanet = max;
		planets = new Planet[max];
		autoPilot = auto;
	}
	
	public Planet[] Planets {
		get
		{
			return planets;
		}
		set
		{
			planets = value;
		}
	}
	
	public int SelectType {
		get
		{
			return selectType;
		}
		set
		{
			selectType = value;
		}
	}
		
	public override GameObject GetPrefab ()
	{
		return UIPrefabReference.Instance.PlanetSelectionMenu;
	}
	
	public override bool PassButtonPress (int button, float gameTime )
	{		
		return base.PassButtonPress (button, gameTime );
	}
	
	/// <summary>
	/// When the left stick is used and there is at least one entry, a push past half deflection
	/// moves the highlight one step. It then waits 0.2 of game time before the next step, and the
	/// index wraps at both ends. Pushing up (positive Y) moves to the previous entry. This branch
	/// returns false; other input goes to nextPopup, and true is returned only when that popup does
	/// not take it.
	/// </summary>
	public override bool PassThumbStick (float X, float Y, bool bRight, float gameTime )
	{
		if (bRight == false && numSelections > 0) {
			if (moveTimer > 0.0f) {
				moveTimer -= gameTime;
			} else {
				float absY = Mathf.Abs (Y);
						
				if (absY > 0.5f) {
					if (Y > 0) {
						currentSelected--;
						moveTimer = 0.2f;
						if (currentSelected < 0)
							currentSelected = numSelections - 1;
					} else {
						currentSelected++;
						moveTimer = 0.2f;
						if (currentSelected >= numSelections)
							currentSelected = 0;
					}
				}
			}
			return false;
		}
		else if (nextPopup != null && nextPopup.PassThumbStick (X, Y, bRight, gameTime) == false) {
			return false;
		}
		
		return true;
	}
	
	public void FillList ()
	{
		FillListNoInfo ();
	}
	
	/// <summary>
	/// Keeps lines, planets and dists sorted by ascending distance from the camera look-at point in
	/// the x/z plane. The first slot with a larger distance is opened by shifting the later entries
	/// down one place, which drops the last one. With dists [5, 9, 1e11], a planet at distance 7
	/// lands at index 1, giving [5, 7, 9]. Empty slots in dists must hold a large value for this to
	/// work.
	/// </summary>
	public void InsertSorted (Planet plan, float[] dists)
	{
		Vector2 center = new Vector2 (game.TheCamera.CameraLookAt.x, game.TheCamera.CameraLookAt.z);
		float dist = (plan.Position - center).magnitude;
		
		if (numSelections < numLines) {
			numSelections++;	
		}
		
		for (int i = 0; i < numLines; i++) {
			if (dist < dists [i]) {
				for (int j = numLines - 2; j >= i; j--) {
					lines [j + 1] = lines [j];
					planets [j + 1] = planets [j];
					dists [j + 1] = dists [j];
				}
				
				lines [i] = plan.Name;
				planets [i] = plan;
				dists [i] = dist;
				break;
			}
		}
	}
	
	public void FillListNoInfo ()
	{
		// Only planets is filled here; lines stay null and numSelections stays zero.
		numSelections = 0;
 			
		int i;
		float[] dists = new float[numLines];
		
		for (i = 0; i < numLines; i++) {
			lines [i] = null;
			dists [i] = 100000000000.0f;
			planets [i] = null;
		}
		
		switch (selectType) {
		case SelectType_Toodian:
			int count = 0;
			
			for (i = 0; i < game.Gods[God.GOD_HUMAN].NumPlanets; i++) {
				if (i >= maxPlanet)
					break;

				Planet plan = game.Gods[God.GOD_HUMAN].Planets [i];
				
				// With autopilot on and the central wheel open, the planet the camera is looking
				// at is left out. count keeps the remaining entries packed from index 0, while the
				// maxPlanet check counts source indexes rather than kept entries.
				if (autoPilot && game.MainScreen.CentralWheelMenu != null 
					&& game.MainScreen.LookAtObject.Object != null && game.MainScreen.LookAtObject.Object == plan) {
					continue;
				}
				
				planets [count] = game.Gods[God.GOD_HUMAN].Planets [i];
				count++;
			}
			break;
		case SelectType_Enemy:
			for (i = 0; i < game.Gods[God.GOD_ALIEN].NumPlanets; i++) {
				if (i >= maxPlanet)
					break;
				
				planets [i] = game.Gods[God.GOD_ALIEN].Planets [i];
			}
			break;
		case SelectType_UnInhabited:
			
			// Walks the galaxy's linked list of heavy objects. It keeps planets with a negative
			// owner whose HabitableLevel is within the human TerraformLevel, and stops once
			// maxPlanet have been found.
			RelativityObject heavyObject = game.TheGalaxy.HeavyObjectListHead;
			int listIdx = 0;
			
			while (heavyObject != null) {
				
				if (heavyObject.Type == RelativityObject.ObjectType_Planet) {
					Planet plan = (Planet)heavyObject;
					
					if (plan.OwnerGod < 0 && plan.HabitableLevel <= game.Gods[God.GOD_HUMAN].TerraformLevel) {
						planets [listIdx] = plan;
						listIdx++;
						
						if (listIdx >= maxPlanet) {
							break;
						}
					}
				}
				
				heavyObject = heavyObject.Next;
			}
			
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Compares squared distances, which give the same order as true distances. With no entries,
	/// idx stays -1 and is still passed to the controller.
	/// </summary>
	public void SelectNearestPlanet ()
	{
		int idx = -1;
		float bestDist = 1000000000000.0f;
		
		for (int i=0; i<numLines; i++) {
			if (planets [i] == null)
				continue;
			
			float dist = (planets [i].Position - new Vector2 (game.TheCamera.CameraLookAt.x, game.TheCamera.CameraLookAt.z)).sqrMagnitude;
			
			if (dist < bestDist) {
				bestDist = dist;
				idx = i;
			}
		}
		
		if(controller != null)
		{
			((PlanetSelectionPopupController)controller).SelectAndHighlight(idx);
			((PlanetSelectionPopupController)controller).mapClickTimer = 101;
		}
		
	}
	
	public void SelectBestPlanet ()
	{
		int idx = -1;
		float bestScore = -1000000000000.0f;
		
		for (int i=0; i<numLines; i++) {
			if (planets [i] == null)
				continue;
			
			float score = planets[i].GetSelectScore();
			
			if (score > bestScore) {
				bestScore = score;
				idx = i;
			}
		}
		
		if(controller != null)
		{
			((PlanetSelectionPopupController)controller).SelectAndHighlight(idx);
			((PlanetSelectionPopupController)controller).mapClickTimer = 101;
		}
	}
	
	/// <summary>
	/// A negative index clears the preview. Otherwise the planet is sent with camera-move flags and
	/// without opening the wheel, and it is kept for the confirm button.
	/// </summary>
	public void ButtonPressed (int index )
	{
		int messageFlags = Flag_MoveCamera;
			
		messageFlags |= Flag_DontOpenWheel;
		messageFlags |= Flag_FromPlanetSelect;
			
		if (index < 0) {
			messageTo.PlanetSelected (null, messageFlags);
			currentPlanet = null;
		} else {
			messageTo.PlanetSelected (planets [index], messageFlags);
			currentPlanet = planets [index];
		}
	}
	
	/// <summary>
	/// Index 0 confirms the stored planet and closes the popup. Index 1 cancels, sending null, but
	/// only when the flow controller allows closing.
	/// </summary>
	public void MenuButtonPressed (int index )
	{
		if (index == 0 && currentPlanet != null) {
			int messageFlags = 0;
			messageFlags |= Flag_Close;
			messageFlags |= Flag_FromPlanetSelect;
			messageFlags |= Flag_MoveCamera;
			
			game.MainScreen.Flags |= RelativityScreen.Flag_CentralInfoWheelUpdate;
				
			messageTo.PlanetSelected (currentPlanet, messageFlags);
			if (game.MainScreen.PlanetSelect == this)
				game.MainScreen.PlanetSelect = null;
		} else if (index == 1 && game.CurrentFlowController.ActionAllowed (FlowController.Action_CloseMenu, FlowController.Area_PlanetSelect)) {
			
			int messageFlags = 0;
			messageFlags |= Flag_FromPlanetSelect;
			messageFlags |= Flag_MoveCamera;
			
			messageTo.PlanetSelected (null, messageFlags);
			
			SoundManager.The().PlaySFX( SoundManager.SFX_CLOSE, -1.0f );
				
			if (game.MainScreen.PlanetSelect == this)
				game.MainScreen.PlanetSelect = null;
				
			// When this popup is stacked over another, it is destroyed and unlinked before the
			// previous popup is re-added. Otherwise it is removed from the main screen.
			if (PreviousPopup != null) {
				Destroy (false);
				PreviousPopup.NextPopup = null;
				PreviousPopup.AddToScene ();
			} else {
				game.MainScreen.RemovePopup (this);
				game.MainScreen.Flags |= RelativityScreen.Flag_CentralInfoWheelUpdate;
			}
		}
	}
	
	/// <summary>
	/// The scene hooks point game.CurrentPlanetSelect at this popup on add and clear it on remove
	/// or disable.
	/// </summary>
	public override void AddToScene ()
	{
		game.CurrentPlanetSelect = this;
		base.AddToScene ();
	}
	
	/// <summary>
	/// prefabInstance and controller must already exist. The list is filled before the controller
	/// is reset and given the planets, and the delegates are wired last.
	/// </summary>
	public void Init (int selectionType, float maxRange )
	{
		prefabInstance.BroadcastMessage ("Update", SendMessageOptions.DontRequireReceiver);
		
		selectType = selectionType;
		this.maxRange = maxRange;
		
		FillListNoInfo ();
		
		string title =  GetTitle ();
		
		((PlanetSelectionPopupController)controller).Reset();
		((PlanetSelectionPopupController)controller).InitWithGalaxy ( game.MainScreen.CurrentGalaxy, true, planets, maxRange, title);
		((PlanetSelectionPopupController)controller).allowOverrideCam = autoPilot;
		((PlanetSelectionPopupController)controller).buttonClicked = new ButtonClickedDelegate (ButtonPressed);
		((PlanetSelectionPopupController)controller).menuButtonClicked = new ButtonClickedDelegate (MenuButtonPressed);
	}
	
	private string GetTitle ()
	{
		string title = string.Empty;
		
		if (selectType == SelectType_Toodian) {
			title = "Navigate Toodian \nPlanets";
		} else if (selectType == SelectType_Enemy) {
			title = "Navigate Enemy \nPlanets";
		} else if (selectType == SelectType_UnInhabited) {
			title = "Navigate \nUninhabited Planets";
		}
		
		return title;
	}
	
	public override void RemoveFromScene ()
	{
		game.CurrentPlanetSelect = null;
		base.RemoveFromScene ();
	}
	
	public override void DisableInScene ()
	{
		game.CurrentPlanetSelect = null;
		base.DisableInScene ();
	}
	
	/// <summary>
	/// Refreshes the list and the controller data without calling Reset or rewiring the delegates
	/// that Init set.
	/// </summary>
	public override void UpdatePopupContents ()
	{
		FillListNoInfo ();
		
		string title =  GetTitle ();
		
		((PlanetSelectionPopupController)controller).InitWithGalaxy ( game.MainScreen.CurrentGalaxy, true, planets, maxRange, title);
		
		base.UpdatePopupContents ();
	}
}
