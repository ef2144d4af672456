/*
 * Runs the main play screen. Each frame it advances the galaxy's objects and projectiles, pulls
 * and clamps the camera, keeps the HUD controls and gauges in step with the controlled ship, and
 * drives the popups, the galaxy map and the parallax background. State is shared through the int
 * bit set `flags`, which other code reads and writes through Flags and game.MainScreen. Popups
 * live in two doubly linked lists plus single slots for the wheel menu, pause menu, planet
 * selection, invented text and buy popup. Reset calls OnDeactivate to tear everything down and
 * then restores defaults; the ControlledShip setter switches the screen between free camera and
 * ship control.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using assets.script.levels.tutoriallevels;

/// <summary>
/// Each Flag_ constant below is a single bit, so several can be held in `flags` together and tested
/// with `&amp;`, set with `|=` and cleared with `&amp;= ~`.
/// </summary>
public class RelativityScreen : GameScreen
{	
	//2^0
	public const int Flag_RenderContinuum = 1;
	//2^1
	public const int Flag_Paused = 2;
	// In here for compatibility
	public const int Flag_NoLookDisk = 256;
	//2^2
	public const int Flag_PopupTakingInput = 4;
	//2^3
	public const int Flag_LockLookAt = 8;
	//2^4
	public const int Flag_BlockSelection = 16;
	//2^5
	public const int Flag_RenderMap = 32;
	
	//2^6
	public const int Flag_BlockSelectedPull = 64;
	//2^7
	public const int Flag_BlockCameraMovement = 128;
	//2^8
	public const int Flag_SkipFrameAPress	= 256;
	//2^9 Turn off the HUD as a central wheel menu is up
	public const int Flag_DontRenderShipHUD = 512;
	//2^10
	public const int Flag_BlockSelectPlanet = 1024;

    //2^11
    public const int Flag_PlanetSelectOpen = 2048;

    // 2^12 to 2^22: flags the flow controllers set for themselves (the campaign's and the science
    // tutorial's); RelativityScreen does not read them.
    public const int Flag_BarriersAutomatic = 4096;
    /// <summary>
    /// These bits sit above the screen's own ones. Code elsewhere can therefore store them in the
    /// same `flags` field without colliding with the bits Update and UpdateHUD test.
    /// </summary>
    public const int Flag_LockTipMessaging = 8192;
    public const int Flag_LockLeftButtons = 16384;
    public const int Flag_StopSystems = 32768;
    public const int Flag_ForceOldBuildings = 65536;
    public const int Flag_NoPlanetsNeededToCont = 131072;
    public const int Flag_ControlPan = 262144;
    public const int Flag_ForceShipsIntoOrbit = 524288;
    public const int Flag_DisableInputHack = 1048576;
    public const int Flag_AllowInput = 2097152;
    /// <summary>
    /// The values keep doubling up to 4194304, which is 2^22, so every flag fits in a positive
    /// 32-bit int.
    /// </summary>
    public const int Flag_CentralInfoWheelUpdate = 4194304;

    /// <summary>
    /// Seconds of continuous touch after which steering reaches full strength in
    /// UpdateScreenTouchShip. For example, after 0.25 s held, the steering factor is 0.25.
    /// </summary>
    public const float SCREEN_TOUCH_FULL_TIME = 1f;	// 1f = full touch

    /// <summary>
    /// The gauges are created with the screen. The ControlledShip setter adds them to the scene
    /// when a ship is taken and destroys them when control ends, and Update refreshes their levels
    /// on each unpaused frame.
    /// </summary>
    protected GaugePopup fuelGauge = new FuelGaugePopup();
    protected GaugePopup timeGauge = new TimeGaugePopup();
    protected GaugePopup shieldGauge = new ShieldGaugePopup();

	/// <summary>
	/// UpdateLaunchIndicator keeps at most one of these two indicators attached, always to the
	/// planet the controlled ship is docked with.
	/// </summary>
	public LaunchIndicator launchIndicator = new LaunchIndicator();
	public GuideIndicator waveLaunchIndicator = new GuideIndicator();

	/// <summary>
	/// Created on the first Update frame while it is still null. Later frames add it to the scene
	/// or destroy it according to Flag_RenderMap and the pause popup.
	/// </summary>
	protected GalaxyMap			galaxyMap;
	
    /// <summary>
    /// Unless Flag_LockLookAt is set, UpdateUserInput replaces this each frame with the selectable
    /// object nearest the view line. PlanetSelected sets it to the chosen planet and sets that
    /// lock.
    /// </summary>
    protected ObjectLink lookAtObject;
    /// <summary>
    /// The object whose position Update pulls the camera look-at point toward whenever no wheel
    /// menu is focusing a look-at object. It holds the controlled ship, or nothing.
    /// </summary>
    protected ObjectLink cameraPullObject;
    /// <summary>
    /// How far the look-at point may trail the pull object before Update moves it. It is 100 after
    /// Reset and 0 while a ship is controlled, so the camera then chases the ship at any distance.
    /// </summary>
    protected float cameraPullRange;

    //Popup Linked List related
	protected Popup				popupListHead;
	/// <summary>
	/// Head and tail of a doubly linked list chained through NextPopup and PreviousPopup. This
	/// screen calls Update, UpdatePopupContents and OnGUI only on the head.
	/// </summary>
	protected Popup				popupListTail;

	//Central wheel menu pop up
	protected Popup centralWheelMenu;

	/// <summary>
	/// A second list with the same structure, managed by AddNewPopup and RemoveNewPopup, and
	/// emptied whenever EmptyPopupList runs.
	/// </summary>
	public	Popup newListHead;
	public	Popup newListTail;
	//Pop up to take all input when paused
	protected PauseMenuPopup pausePopup;
	//Popup to select a planet
	protected PlanetSelectionPopup planetSelect;	//also includes buildings, but hey

	/// <summary>
	/// Root controls of UI trees created by name. Each is null while its tree is absent, and the
	/// Add methods and UpdateHUD use that null as the signal to create the tree.
	/// </summary>
	public Priralin.UIControl hudRoute;
	public Priralin.UIControl selectRoute;
	public Priralin.UIControl timerRoute;

	/// <summary>
	/// Buttons looked up by name after their tree is added. They are nulled when the tree is
	/// removed, so UpdateHUD checks each one for null before reading clicks.
	/// </summary>
	public Priralin.UIControl_Button pauseButton;
    public Priralin.UIControl_Button eButton;
	public Priralin.UIControl_Button campaignButton;
	public Priralin.UIControl_Button wormholeHUDbutton;
	public Priralin.UIControl_Button planetSelButton;
    /// <summary>
    /// Only Init creates it, and only on the mouse build, so every use checks for null.
    /// </summary>
    public ZoomSlider zoomSlider;

    /// <summary>
    /// The shared instance from Continuum.The(). Update advances it first each frame, and
    /// OnDeactivate disables it.
    /// </summary>
    private Continuum continuum;
    /// <summary>
    /// Seconds of continuous touch so far, capped at SCREEN_TOUCH_FULL_TIME and reset to 0 on any
    /// frame without a qualifying touch.
    /// </summary>
    private float currentTouchTime;

	//Game Status
    protected ObjectLink controlledShip;

	//Misc
    protected Popup inventedPopup;
	protected bool inventedrenderPop;
	/// <summary>
	/// When true, Update runs one full simulation step even while Flag_Paused is set, then clears
	/// it. Reset sets it false.
	/// </summary>
	protected bool oneUpdate;
    /// <summary>
    /// Scale between 0 and 1, raised toward 1 by the fade logic in Update.
    /// </summary>
    protected float cameraMovement;
    /// <summary>
    /// Length in seconds of the camera fade. Any value of 0 or below, such as the -1 used here,
    /// means no fade is running.
    /// </summary>
    protected float cameraFadeInTime;
    protected float cameraCurrentFadeInTime;
    /// <summary>
    /// Drops by 0.4 per second while Flag_RenderContinuum is set, until it reaches 0 or below. For
    /// example, from 1 it takes 2.5 s.
    /// </summary>
    protected float backgroundfadeLevel;
    /// <summary>
    /// The bit set of Flag_ values. Other code changes it through Flags, often via game.MainScreen,
    /// so the same field is touched both inside and outside this class.
    /// </summary>
    protected int flags;
    protected Galaxy currentGalaxy;

    private ImagePlayer fadeImagePlayer;
    /// <summary>
    /// The planet currently drawing its selected-object HUD. lingeringHUD keeps the last such
    /// planet after it stops, so FixedUpdate can keep calling its fixed UI update.
    /// </summary>
    private Planet planetRenderingHUD;
    private Planet lingeringHUD;

    /// <summary>
    /// Arrays sized exactly to the plane counts read from config. The count fields bound every loop
    /// and are set to 0 by RemoveParallax.
    /// </summary>
    private ParallaxPlane[] parallaxPlanes;
    private int numParallaxPlanes;

    private NebulaPlane[] nebulaPlanes;
    private int numNebulaPlanes;

	/// <summary>
	/// Counted down by frame time in UpdateAutoSave. When it drops below zero a save is attempted
	/// and the timer restarts at game.AUTO_SAVE_TIMER.
	/// </summary>
	public float autoSaveTimer;
	/// <summary>
	/// Delay before the planet select button returns after ship control ends. It is held at 1.5 s
	/// while a ship is controlled and counted down in UpdateHUD afterwards. Reset sets it to -1, so
	/// the button can appear at once.
	/// </summary>
	public float pressSelTimer;
	
    public RelativityScreen()
    {
        // Must be assigned before Reset, because Reset calls OnDeactivate, which calls
        // continuum.Disable().
        continuum = Continuum.The();
        backgroundfadeLevel = 0f;

		Reset();
    }

    public ObjectLink LookAtObject
    {
        get { return lookAtObject; }
        set { lookAtObject = value; }
    }
    public Popup InventedPopup
    {
        get { return inventedPopup; }
		set
        {
			if (inventedPopup != value)
            {
				if (inventedPopup != null)
                {
					inventedPopup.Destroy(true);
                }
            }

            inventedPopup = value;
        }
    }
    public ObjectLink CameraPullObject
    {
        get { return cameraPullObject; }
        set { cameraPullObject = value; }
    }
    public float CameraPullRange
    {
        get { return cameraPullRange; }
        set { cameraPullRange = value; }
    }
    public float BackgroundfadeLevel
    {
        get { return backgroundfadeLevel; }
        set { backgroundfadeLevel = value; }
    }
    public Continuum Continuum
    {
        get { return continuum; }
        set { continuum = value; }
    }
    public float CameraMovement
    {
        get { return cameraMovement; }
        set { cameraMovement = value; }
    }
    public float CameraFadeInTime
    {
        get { return cameraFadeInTime; }
        set { cameraFadeInTime = value; }
    }

    public float CameraCurrentFadeInTime
    {
        get { return cameraCurrentFadeInTime; }
        set { cameraCurrentFadeInTime = value; }
    }

	/// <summary>
	/// The getter returns null only while the link field itself is null; otherwise it returns the
	/// link's AsShip result.
	/// </summary>
	public Ship ControlledShip 
	{
		get 
		{ 
			if (controlledShip == null) 
				return null; 
			return controlledShip.AsShip();
		}
		set
		{
			Ship oldShip = null;
			if (controlledShip != null)
				oldShip = controlledShip.AsShip();
		
			// controlledShip is always replaced with a new link, even for null, so callers can
			// read .Object without a null check. Bomb and wormhole ships start or stop the bomb
			// loop sound as they gain or lose control.
			controlledShip = new ObjectLink(value);
			
			// Control is ending here. The camera stops following, the three gauges are destroyed,
			// camera movement drops to 0 and fades back to full over 3 seconds, and planet
			// selection is unblocked.
			if (controlledShip.Object == null)
			{
				cameraPullObject = new ObjectLink(null);
                if (fuelGauge != null) fuelGauge.Destroy(true);
                if (timeGauge != null) timeGauge.Destroy(true);
                if (shieldGauge != null) shieldGauge.Destroy(true);

                cameraMovement = 0;
                cameraFadeInTime = 3f;
				flags &= ~Flag_BlockSelectPlanet;
                if (galaxyMap != null && galaxyMap.IsActive())
                {
                    // If the map is showing, it returns to the bottom right corner; Update moves
                    // it to the top left while a ship is controlled.
                    galaxyMap.MoveToBottomRightCorner();
                }
				if (oldShip != null)
				{
					if (oldShip.ShipType == Ship.ShipType_Bomb || oldShip.ShipType == Ship.ShipType_Wormhole)
					{
						SoundManager.The().StopSpaceTimeBombLoop();
					}
				}
			}
			else
			{
				// Both zoom values on the newly controlled ship are set to 1000 each time control
				// is taken.
				value.maxEffectZoom = 1000;
				value.falloffZoom = 1000;
				cameraPullObject = new ObjectLink(value);
                // With zero range, Update moves the camera toward the ship whenever it is any
                // distance away.
                cameraPullRange = 0;
                // While this bit is set, PlanetSelected ignores a selection unless the controlled
                // ship is still docked.
                Flags |= Flag_BlockSelectPlanet;
                
				//we dont want them to pop up, they just are flying.
				fuelGauge.startHidden = false;
				timeGauge.startHidden = false;
				shieldGauge.startHidden = false;
				fuelGauge.Title = "Fuel";
				if (!fuelGauge.addedToScene)
				{
					fuelGauge.AddToScene();
				}
				timeGauge.Title = "Time";
				if (!timeGauge.addedToScene)
				{
					timeGauge.AddToScene();
				}
				shieldGauge.Title = "Shield";
				if (!shieldGauge.addedToScene)
				{
					shieldGauge.AddToScene();
				}
				if ((value != null) && (value.ShipType == Ship.ShipType_Bomb || value.ShipType == Ship.ShipType_Wormhole))
				{
					SoundManager.The().StartSpaceTimeBombLoop();
				}
			}
		}
	}
    public Galaxy CurrentGalaxy
    {
        get { return currentGalaxy; }
        set { currentGalaxy = value; }
    }
    
    public int Flags
    {
        get { return flags; }
        set { flags = value; }
    }
    public Popup PopupListHead
    {
        get { return popupListHead; }
        set { popupListHead = value;}
    }
    public Popup PopupListTail
    {
        get { return popupListTail; }
        set { popupListTail = value;}
    }
    public Popup CentralWheelMenu
    {
        get
        {
            return centralWheelMenu;
        }
        set
        {
			// Closing an open wheel menu tells the flow controller the invention popup is shut and
			// restores map rendering, free look-at and selection. These flags are written through
			// game.MainScreen.
			if ((value == null) && (centralWheelMenu != null) && game.CurrentFlowController != null)
            {
				game.CurrentFlowController.InventionPopOpen = false;
				game.MainScreen.Flags |= Flag_RenderMap;
				game.MainScreen.Flags &= ~Flag_LockLookAt;
				game.MainScreen.Flags &= ~Flag_BlockSelection;
            }
            // Only clearing destroys the old menu. Callers such as PlanetSelected and
            // OpenPlanetNavigateMenu therefore set this to null before assigning a new menu.
            if (value == null && centralWheelMenu != null)
            {
                centralWheelMenu.Destroy(false);
            }
            
            centralWheelMenu = value;
        }
	}

    public PauseMenuPopup PausePopup
    {
        get
        {
            return pausePopup;
        }
        set
        {
            // Replacing or clearing the pause popup removes its controls and restores the head
            // popup's widgets to full alpha.
            if (pausePopup != null && pausePopup != value){
				pausePopup.RemoveControls();
				if(game.MainScreen.PopupListHead!=null)
				{
					game.MainScreen.PopupListHead.SetUIWidgetsAlpha(1f);
				}
			}
			// Opening a pause popup closes the wheel menu and planet selection. It also fades the
			// head popup's widgets to alpha 0.001 while they stay in place.
			if (value != null){
				CentralWheelMenu = null;
				PlanetSelect = null;
				if(game.MainScreen.PopupListHead!=null)
				{
					game.MainScreen.PopupListHead.SetUIWidgetsAlpha(0.001f);
				}
			}
            pausePopup = value;
        }
    }
    
	public Popup newPopup
	{
		get
		{
			return _newPopup;
		}
		set
		{
			// Replacing a popup removes the old one's controls. Any non-null assignment also
			// closes the wheel menu. Update calls Update on whatever is held here every frame.
			if (_newPopup != null && _newPopup != value){
				CentralWheelMenu = null;
				_newPopup.RemoveControls();
			}
			if (value != null){
				CentralWheelMenu = null;
			}
			_newPopup = value;
		}
	}
	
	Popup _newPopup;
	
    public PlanetSelectionPopup PlanetSelect
    {
        get
        {
            return planetSelect;
        }
        set
        {
            // Clearing destroys the old popup and turns map rendering back on. Assigning any popup
            // turns the map off, so the map and planet selection never render together through
            // this setter.
            if (value == null)
            {
                if (planetSelect != null)
                {
                    planetSelect.Destroy(false);
                }
				flags |= Flag_RenderMap;
            }
			else
			{
				flags &= ~Flag_RenderMap;
			}
            
            planetSelect = value;
        }
    }

    public GaugePopup FuelGauge { get { return fuelGauge; } set { fuelGauge = value; } }
    public GaugePopup TimeGauge { get { return timeGauge; } set { timeGauge = value; } }

    public void Reset()
    {
        // Runs first so the UI trees, popup slots, parallax and map are torn down before flags and
        // links are reset.
        OnDeactivate();

        flags = 0;
        cameraPullRange = 100f;
        LookAtObject = new ObjectLink(null);
        cameraPullObject = new ObjectLink(null);
        // Going through the setter destroys the gauges and starts a 3-second camera fade. The next
        // three lines then override that with full movement and no fade.
        ControlledShip = null;
        cameraMovement = 1;
        cameraFadeInTime = -1;
        cameraCurrentFadeInTime = 0;
        // Going through the setter destroys any open invented popup.
        InventedPopup = null;
		SoundManager.The().ResumeCommentry();
		inventedrenderPop = false;
        oneUpdate = false;
        currentTouchTime = 0;
        // OnDeactivate has already cleared it, so the setter just stores null again here.
        PausePopup = null;
        pauseButton = null;
		game.ui.RemoveAll();

		SoundManager.The().Reset();
		
		pressSelTimer = -1;
    }

    /// <summary>
    /// Writes four values in the order LoadData reads them back, one ReadLine each: flags, then the
    /// look-at, camera pull and controlled ship indices. All three links must exist, which the
    /// constructor's Reset ensures.
    /// </summary>
    public void SaveData(StringWriter sw)
    {
        HelperFunctions.Write(sw, flags);
        HelperFunctions.Write(sw, lookAtObject.Index);
        HelperFunctions.Write(sw, cameraPullObject.Index);
        HelperFunctions.Write(sw, controlledShip.Index);
    }
    
	/// <summary>
	/// Writes into the existing links and does not create new ones, so it needs the state left by
	/// Reset. A non-numeric line makes Convert.ToInt32 throw FormatException, and a missing line
	/// (null) converts to 0.
	/// </summary>
	public void LoadData(TextReader sr)
	{
		#region with text
		string returnedString;
		returnedString=sr.ReadLine();
		flags=System.Convert.ToInt32(returnedString);

		returnedString=sr.ReadLine();
		lookAtObject.Index = System.Convert.ToInt32(returnedString);
		lookAtObject.FixLink();
		
		returnedString=sr.ReadLine();
		cameraPullObject.Index = System.Convert.ToInt32(returnedString);
		cameraPullObject.FixLink();
		returnedString=sr.ReadLine();
		controlledShip.Index = System.Convert.ToInt32(returnedString);
		controlledShip.FixLink();
		
		
		// Reassigning through the setter re-runs the take-control steps (gauges, camera pull, bomb
		// loop sound). It runs after flags were loaded, so it adds Flag_BlockSelectPlanet on top
		// of the saved bits.
		if (controlledShip.Object != null)
		{
			ControlledShip = controlledShip.AsShip();
		}
		else
		{
			// With no ship restored, the look-at lock and selection block are dropped whatever the
			// save held.
			flags &= ~Flag_LockLookAt;
			flags &= ~Flag_BlockSelection;
		}

		EmptyPopupList();
		CentralWheelMenu = null;
		#endregion
	
	}

public void AddPlanetSelect()
{
    // Called from UpdateHUD whenever selectRoute is null and no ship is controlled. The button is
    // then found by name once the tree is in the UI.
    selectRoute = Priralin.UISystem.CreateControl<Priralin.UIControl>("PlanetSelectButton");

    game.ui.Add<Priralin.UIControl>(selectRoute, true, -1);
	
	planetSelButton = game.ui.FindControl<Priralin.UIControl_Button>("plan_sel_button", true);
}

/// <summary>
/// The tree is removed from the UI only while it is visible, but the references are dropped either
/// way. The next AddPlanetSelect therefore builds a new control.
/// </summary>
public void RemovePlanetSelect()
{
	if (selectRoute != null)
	{
		if (selectRoute.visible)
        {
			game.ui.Remove(selectRoute);
		}
		selectRoute = null;
		planetSelButton = null;
	}
}

public void AddLevelTimer()
{
	// UpdateHUD calls this every frame the timer should show, so only the first call creates the
	// control.
	if (timerRoute != null)
	{
		//we already got a timer
		return;
	}
	timerRoute = Priralin.UISystem.CreateControl<Priralin.UIControl>("LevelTimer");
	
	game.ui.Add<Priralin.UIControl>(timerRoute, true, -1);
}

public void RemoveLevelTimer()
{
	if(timerRoute!=null)
	{
		game.ui.Remove(timerRoute);
		timerRoute = null;
	}
}

public void AddHUDControls()
{
    // UpdateHUD calls this whenever pauseButton is null, so pauseButton doubles as the marker that
    // the HUD tree is present.
    hudRoute = Priralin.UISystem.CreateControl<Priralin.UIControl>("HUDRoot");
    game.ui.Add<Priralin.UIControl>(hudRoute, true, -1);

    pauseButton = game.ui.FindControl<Priralin.UIControl_Button>("pause_button", true);
    eButton = game.ui.FindControl<Priralin.UIControl_Button>("e_button", true);

    if (zoomSlider != null)
    {
        zoomSlider.AddControls();
    }
}

public void RemoveHUDControls()
{
    if (hudRoute != null)
	{
		game.ui.Remove(hudRoute);

        pauseButton = null;
        eButton = null;
		hudRoute = null;
    }

	// The zoom slider's controls are removed even when no HUD tree was present.
	if(zoomSlider != null){
	    zoomSlider.RemoveControls();
    }
}

public void AddWormholeHUD()
{
	wormholeHUDbutton = Priralin.UISystem.CreateControl<Priralin.UIControl_Button>("wormhole_button");
    game.ui.Add<Priralin.UIControl_Button>(wormholeHUDbutton, true, -1);
}

public void RemoveWormholeHUD()
{
	// UpdateHUD calls this only while wormholeHUDbutton is non-null.
	game.ui.Remove(wormholeHUDbutton);
	wormholeHUDbutton = null;
}

public override void OnActivate()
{
	// Each activation frees unloaded assets and forces a full garbage collection before play.
	Resources.UnloadUnusedAssets();
	System.GC.Collect();
}

public void UpdateHUD()
{
		// Called from Update every frame, paused or not. While a wheel menu is open it removes the
		// HUD tree and returns early, so pause toggling, the buy popup and the wormhole button are
		// not handled then.
		if(zoomSlider!=null){
			zoomSlider.Update(Time.deltaTime);
		}

		if (game.MainScreen.ControlledShip == null)
		{
			// fix it so it doesn't pop back up straight away e.g. LaunchShip calls this
			if (centralWheelMenu != null && (flags & Flag_DontRenderShipHUD) != 0)
			{
				RemovePlanetSelect();
			}
			else
			{
				// Example: while flying, the timer is held at 1.5 s. After control ends it counts
				// down, and the button is added once it reaches 0 or below, about 1.5 s of frame
				// time later.
				if(pressSelTimer > 0){
					pressSelTimer -= Time.deltaTime;
				}else{
				if (selectRoute == null)
					AddPlanetSelect();
				}
			}
		}
		else
		{
			RemovePlanetSelect();
			pressSelTimer = 1.5f;
		}

		// A negative value means the level has no timer. The timer shows only with no wheel menu
		// and no controlled ship, and its label text is rewritten every frame.
		int timeLeft = game.CurrentFlowController.TimerSeconds();
		
		if (timeLeft >= 0 && game.MainScreen.CentralWheelMenu == null && game.MainScreen.ControlledShip == null)
		{
			AddLevelTimer();
			((Priralin.UIControl_Container)timerRoute).SetTextInChildLabels(HelperFunctions.TimeToString(timeLeft));
		}else{
			RemoveLevelTimer();
		}
		
		// Acts as a toggle only with no controlled ship and no pause. An open selection
		// (game.CurrentPlanetSelect) is closed together with the wheel menu; otherwise the
		// navigate menu opens. If there is no flow controller, or it forbids the menu, only the
		// negative sound plays.
		if (planetSelButton!=null && planetSelButton.Clicked())
		{
			if(game.MainScreen.ControlledShip==null&&(game.MainScreen.Flags&Flag_Paused)==0)
			{
				//open closed?
				if(game.CurrentFlowController!=null && game.CurrentFlowController.ActionAllowed(FlowController.Action_OpenMenu,FlowController.Area_PlanetSelect))
				{
					if(game.CurrentPlanetSelect!=null)
					{
						SoundManager.The().PlaySFX(SoundManager.SFX_CLOSE);
						
						PlanetSelect=null;
						game.MainScreen.CentralWheelMenu=null;
					}
					else
					{
						SoundManager.The().PlaySFX(SoundManager.SFX_OPEN);
						game.MainScreen.OpenPlanetNavigateMenu();
					}
				}
				else
				{
					SoundManager.The().PlaySFX(SoundManager.SFX_NEGATIVE);
				}
			}
		}

		if (game.MainScreen.CentralWheelMenu != null)
		{
			RemoveHUDControls();
            return;
		}

        // in case the HUD buttons are disabled
		if (pauseButton == null)
		{
			AddHUDControls();
		}

		// see if we should create the pause popup
		if (pauseButton != null)
		{
			// The Escape key acts like the pause button. A second press while the pause popup is
			// up closes it and clears Flag_Paused.
			if ( pauseButton.Clicked() || Input.GetKeyDown(KeyCode.Escape) )
			{
				// Don't allow the pause button to be pressed if there is a central menu visible - this may
				// cause problems where touches put up two menus
				if (game.MainScreen.CentralWheelMenu == null)
				{
					if (pausePopup == null)
                    {
						bool levelComplete = false;
						bool levelFailed = false;
						
						if(game.CurrentFlowController !=null)
						{
							levelComplete = game.CurrentFlowController.IsLevelComplete;
							levelFailed = game.CurrentFlowController.IsLevelFailed;
						}
						
						game.MainScreen.PausePopup = new PauseMenuPopup(levelComplete,levelFailed,0,false);
						game.MainScreen.Flags |= Flag_Paused;
					}
					else
                    {
						game.MainScreen.PausePopup = null;
						game.MainScreen.Flags &= ~Flag_Paused;
                    }
				}
			}
        }
        // show the info about one-time-in-app-purchase link if eButton clicked
        if (eButton != null && GameSettings.isFree && eButton.Clicked() && game.MainScreen.CentralWheelMenu == null && newPopup == null)
        {
            ShowBuyPopup();
        }
        
        // bomber ships get the wormhole button
        if (ControlledShip!=null && (ControlledShip.ShipType == Ship.ShipType_Wormhole || ControlledShip.ShipType == Ship.ShipType_Bomb))
        {
		
			// The wormhole button exists only while a bomb or wormhole ship is controlled. Each
			// press forwards PassButtonPress(0, 0) to that ship.
			if (wormholeHUDbutton==null)
			{
				AddWormholeHUD();
			}
			
			if (wormholeHUDbutton!=null && wormholeHUDbutton.IsPressedOnce())
			{
				ControlledShip.PassButtonPress(0, 0);
			}
        }
		else
		{
			if (wormholeHUDbutton!=null)
			{
				RemoveWormholeHUD();
			}
		}
}


/*
 * ===========================================================================
 * parallax setup
 * ===========================================================================
 */


    public void RemoveParallax()
    {
        // Disables and drops every plane. Both arrays become null, which UpdateParallax treats as
        // the cue to call LoadParallaxInfo.
        for (int i = 0; i < numParallaxPlanes; i++)
        {
            parallaxPlanes[i].Disable();
            parallaxPlanes[i] = null;
        }
        numParallaxPlanes = 0;
        parallaxPlanes = null;

        for (int j = 0; j < numNebulaPlanes; j++)
        {
            nebulaPlanes[j].Disable();
            nebulaPlanes[j] = null;
        }
        numNebulaPlanes = 0;
        nebulaPlanes = null;
    }


    /// <summary>
    /// Initialises the parallax and nebula planes.
    /// </summary>
    public void LoadParallaxInfo()
    {
        // Clears any old planes first, so calling this again rebuilds rather than adding to them.
        RemoveParallax();
        // Leaves no planes when the starfield is disabled in persistent data or graphics are set
        // to low.
        if (PersistentData.GetInt("StarfieldDisabled", 0) == 1 || UserSettings.graphicsLOD==GraphicsLOD.LOW)
        {
            return;
        }
        
        // read information about parallax
        Priralin.ConfigFileContents input = Priralin.ConfigFileParser.ParseTextResource("Parallax/ParallaxSetup");

		numParallaxPlanes = 0;

        // Planes are counted from consecutive numbered keys starting at 0. For example, if
        // grid_size_0 to grid_size_2 exist and grid_size_3 does not, three planes are built; a gap
        // ends the count.
        while (input.ContainsKey("grid_size_" + numParallaxPlanes))
            numParallaxPlanes++;

        parallaxPlanes = new ParallaxPlane[numParallaxPlanes];

        for (int i = 0; i < numParallaxPlanes; i++)
        {
            ParallaxPlane tmpPP = new ParallaxPlane();

            //get parallax grid size and height
            tmpPP.GridSize = input.GetFloat("grid_size_" + i,6);
            // Keys missing for a counted plane fall back to these defaults, such as height -100 or
            // empty texture names.
            tmpPP.PlaneHeight = input.GetFloat("plane_height_" + i,-100);
            //get parallax texture names
            tmpPP.lowGlowTextureName = input.GetString("low_glow_texture_" + i, string.Empty);
            tmpPP.hiGlowTextureName = input.GetString("high_glow_texture_" + i, string.Empty);
            //initalize parallax planes
            tmpPP.InitGridMesh();
            parallaxPlanes[i] = tmpPP;
        }

        //nebula setup
        numNebulaPlanes = 0;
        // Nebula planes are counted the same way, from consecutive nebula_height_N keys.
        while (input.ContainsKey("nebula_height_" + numNebulaPlanes))
            numNebulaPlanes++;

        nebulaPlanes = new NebulaPlane[numNebulaPlanes];

        for (int i = 0; i < numNebulaPlanes; i++)
        {
            NebulaPlane tmpNP = new NebulaPlane();

            //get nebula height and sizes
            tmpNP.planeHeight = input.GetFloat("nebula_height_" + i, -100);
            tmpNP.additionalSize = input.GetFloat("nebula_addsize_"+i,200);
            tmpNP.squareSize = input.GetFloat("nebula_size_"+i,100);
            //initalize nebula planes
            tmpNP.InitGridMesh();
            nebulaPlanes[i] = tmpNP;
        }
    }


/*
 * ===========================================================================
 * misc
 * ===========================================================================
 */

    public Vector2 DrawMin()
    {
        // Gives the bounds of the drawing area around the camera look-at point in the x/z plane.
        // The continuum's grid square counts are scaled by 1.1 sideways, 1.3 on the min z side and
        // 1.2 on the max z side. For example, 10 left squares of size 5 gives look-at x minus 55.
        return new Vector2(
                    game.TheCamera.CameraLookAt.x - continuum.GetLeftGridSquares() * continuum.GridSize * 1.1f,
                    game.TheCamera.CameraLookAt.z - continuum.GetUpGridSquares() * continuum.GridSize * 1.3f);
    }

    public Vector2 DrawMax()
    {
        return new Vector2(
                    game.TheCamera.CameraLookAt.x + continuum.GetRightGridSquares() * continuum.GridSize * 1.1f,
                    game.TheCamera.CameraLookAt.z + continuum.GetDownGridSquares() * continuum.GridSize * 1.2f);
    }

   
	public override void Init(){
        // zoomSlider stays null outside the mouse build, which every zoomSlider use checks.
        if (game.MOUSE_VERSION){
				zoomSlider = new ZoomSlider();
		}
	}
#region Popup Linked List Functions
    public void AddPopup(Popup newPop)
    {
        // Appends at the tail. newPop's own NextPopup is left as it is, so it should not already
        // be in a list.
        if (popupListHead == null)
        {
            popupListHead = newPop;
            popupListTail = newPop;
        }
        else
        {
            popupListTail.NextPopup = newPop;
            newPop.PreviousPopup = popupListTail;
            popupListTail = newPop;
        }
    }

    public void RemovePopup(Popup remPop)
    {
        // Destroys the popup, then unlinks it: head or tail moves past it and its neighbours are
        // joined. Its own NextPopup and PreviousPopup stay set.
        if (remPop != null)
        {
            remPop.Destroy(false);
        }

        if (popupListHead == remPop)
        {
            popupListHead = remPop.NextPopup;
        }
        if (popupListTail == remPop)
        {
            popupListTail = remPop.PreviousPopup;
        }
        
        if (remPop.NextPopup != null)
        {
            remPop.NextPopup.PreviousPopup = remPop.PreviousPopup;
        }

        if (remPop.PreviousPopup != null)
        {
            remPop.PreviousPopup.NextPopup = remPop.NextPopup;
        }
    }
#endregion
    
#region newPopup Linked List Functions
    public void AddNewPopup(Popup newPop)
    {
        // Same append as AddPopup, but on the second list.
        if (newListHead == null)
        {
            newListHead = newPop;
            newListTail = newPop;
        }
        else
        {
            newListTail.NextPopup = newPop;
            newPop.PreviousPopup = newListTail;
            newListTail = newPop;
        }
    }

    public void RemoveNewPopup(Popup remPop)
    {
        // Same unlinking as RemovePopup, but on the second list.
        if (remPop != null)
        {
            remPop.Destroy(false);
        }

        if (newListHead == remPop)
        {
            newListHead = remPop.NextPopup;
        }
        if (newListTail == remPop)
        {
            newListTail = remPop.PreviousPopup;
        }
        
        if (remPop.NextPopup != null)
        {
            remPop.NextPopup.PreviousPopup = remPop.PreviousPopup;
        }

        if (remPop.PreviousPopup != null)
        {
            remPop.PreviousPopup.NextPopup = remPop.NextPopup;
        }
    }
#endregion

	public void ClearAllMenus()
	{
		// Empties both lists, closes the wheel menu and frees look-at and selection. Planet
		// selection and the pause popup are left as they are.
		EmptyPopupList();
		CentralWheelMenu = null;
		flags &= ~Flag_LockLookAt;
		flags &= ~Flag_BlockSelection;
	}
    public void EmptyPopupList()
    {
        Popup nextPop;
        // NextPopup is read after Destroy but before the links are cleared, so the walk can
        // continue while it unhooks each node.
        for (Popup tempPop = popupListHead; tempPop != null; tempPop = nextPop)
        {
            tempPop.Destroy(false);
            nextPop = tempPop.NextPopup;
            tempPop.PreviousPopup = null;
            tempPop.NextPopup = null;
        }

        if(popupListHead != null)popupListHead.Destroy(false);
        if(popupListTail!=null)popupListTail.Destroy(false);

        PopupListHead = null;
        PopupListTail = null;

        // Emptying the main list always empties the second list as well.
        EmptyNewPopupList();
    }

    public void EmptyNewPopupList()
    {
        Popup nextPop;
        for (Popup tempPop = newListHead; tempPop != null; tempPop = nextPop)
        {
            tempPop.Destroy(false);
            nextPop = tempPop.NextPopup;
            tempPop.PreviousPopup = null;
            tempPop.NextPopup = null;
        }

        if(newListHead != null)newListHead.Destroy(false);
        if(newListTail!=null)newListTail.Destroy(false);

        newListHead = null;
        newListTail = null;
    }

    public void LaunchShip(Ship ship)
    {
        // Expects a docked ship. The ship starts at the docked planet's position, and that
        // planet's PlayerPlanet updates its levels before Launched is called.
        if (ship == null)
            return;

        PlayerPlanet pp = ship.DockedWith.PlayerPlanet;
        ship.Position = ship.DockedWith.Position;

        pp.UpdateShipLevels(ship);
        ship.Launched();
		// The order is to close the wheel menu, take control through the setter, block selection,
		// and then tell the flow controller the ship is under control.
		CentralWheelMenu = null;

		ControlledShip = ship;
        game.MainScreen.Flags |= Flag_BlockSelection;
		
		game.CurrentFlowController.ShipUnderControl(ship);
    }

	public override void LoadRelativityContent() {}

    public override void ButtonClicked(int button, Messenger clicker)
    {
        // Handles any button from a popup that messages this screen. An open invented popup is
        // closed, returning to the front end when no level is running; otherwise both popup lists
        // are emptied. Either way, pause ends.
        if (inventedPopup != null)
        {
            InventedPopup = null;
            if (game.CurrentFlowController == null)
            {
                game.The.StartFrontEnd();
            }
            else
            {
                game.CurrentFlowController.DoCloseInventPopup();
            }
        }
        else
        {
			game.MainScreen.EmptyPopupList();
        }
        flags &= ~Flag_Paused;
    }

    public void Tip(int tipNumber)
    {
        int shown = PersistentData.GetInt("TipShown_" + tipNumber.ToString(), 0);
        // Each tip shows once, tracked under the PersistentData key TipShown_N, except tips 9 and
        // 3, which show every time.
        if (shown > 0 && tipNumber != 9 && tipNumber != 3)
        {
            // we've shown this before, just quit
            return;
        }

        PersistentData.SetInt("TipShown_" + tipNumber.ToString(), 1);
        TextPopup tmpPop = new TextPopup();
        ((TextPopupController)tmpPop.PopupController).SetParams(TextPopupType.Fullscreen, TextPopupButtonLayout.CenterOnly);
        tmpPop.MessageTo = this;
        // One-digit numbers are zero-padded: tip 4 reads Introduction/tip04 and tip 12 reads
        // Introduction/tip12.
        string filename = "Introduction/tip0" + tipNumber.ToString();
        if (tipNumber > 9)
        {
            filename = "Introduction/tip" + tipNumber.ToString();
        }
        float timeTillContinue = 1;
		using (StreamReader config = TextAssetStreamReader.Create(filename)){
			string s_time = config.ReadLine();
			// The first line of the text asset gives the seconds before the continue button
			// appears. It is parsed with the invariant culture, so "1.5" reads the same on every
			// locale.
			timeTillContinue = (float)System.Convert.ToDouble(s_time, System.Globalization.CultureInfo.InvariantCulture);
		}
        tmpPop.SetTimeUntilContinueButtonShows(timeTillContinue);

        tmpPop.AddTextFrom(filename, 0, 1, true);
		
		SoundManager.The().StopCommentry();
        // The setter destroys any invented popup already open before this one takes its place.
        InventedPopup = tmpPop;
	
        ((TextPopupController)tmpPop.PopupController).SetParams(TextPopupType.Fullscreen, TextPopupButtonLayout.CenterOnly);
		
		
        // Setting pause stops object simulation until ButtonClicked clears the bit.
        flags |= Flag_Paused;
    }

    public void FirstTimeInvented(int idx)
    {
        TextPopup tmpPop = new TextPopup();
        ((TextPopupController)tmpPop.PopupController).SetParams(TextPopupType.Fullscreen, TextPopupButtonLayout.CenterOnly);
        tmpPop.MessageTo = this;
        // Follows the same steps as Tip but without the once-only check. The delay comes from the
        // first line of Inventions/InventedText0N, or InventedTextN for N above 9.
        string filename = "Inventions/InventedText0" + idx.ToString();
        if (idx > 9)
        {
            filename = "Inventions/InventedText" + idx.ToString();
        }
        float timeTillContinue = 1;
		using (StreamReader config = TextAssetStreamReader.Create(filename)){
			string s_time = config.ReadLine();
			timeTillContinue = (float)System.Convert.ToDouble(s_time, System.Globalization.CultureInfo.InvariantCulture);
		}
		
        tmpPop.SetTimeUntilContinueButtonShows(timeTillContinue);
        tmpPop.AddTextFrom(filename, 0, 1, true);
		
		SoundManager.The().StopCommentry();
        InventedPopup = tmpPop;
	
        ((TextPopupController)tmpPop.PopupController).SetParams(TextPopupType.Fullscreen, TextPopupButtonLayout.CenterOnly);
		
		
        flags |= Flag_Paused;
    }

    public void ShowLevelInfo(int level, string levelName, float timeToShow)
    {
        TextPopup tmpPop = new TextPopup();
        ((TextPopupController)tmpPop.PopupController).SetParams(TextPopupType.Fullscreen, TextPopupButtonLayout.CenterOnly);
        tmpPop.MessageTo = this;
        // The delay is given by the caller instead of being read from the text file.
        tmpPop.SetTimeUntilContinueButtonShows(timeToShow);
		
		tmpPop.AddTextFrom(levelName,0,56,true);
		
		SoundManager.The().StopCommentry();
        InventedPopup = tmpPop;
	
        ((TextPopupController)tmpPop.PopupController).SetParams(TextPopupType.Fullscreen, TextPopupButtonLayout.CenterOnly);
		
		
        flags |= Flag_Paused;
    }

    public void AddInfoPausePopup(string st, int xmargin, int ymargin, float delay, bool inv)
    {
    }

    public void FirstTimeBuilt(int idx)
    {
        TextPopup tmpPop = new TextPopup();
        ((TextPopupController)tmpPop.PopupController).SetParams(TextPopupType.Fullscreen, TextPopupButtonLayout.CenterOnly);
        tmpPop.MessageTo = this;
        // Follows the same steps as FirstTimeInvented, using the Inventions/BuildText files.
        string filename = "Inventions/BuildText0" + idx.ToString();

        if (idx > 9)
        {
            filename = "Inventions/BuildText" + idx.ToString();
        }
        float timeTillContinue = 1;
		using (StreamReader config = TextAssetStreamReader.Create(filename)){
			string s_time = config.ReadLine();
			timeTillContinue = (float)System.Convert.ToDouble(s_time, System.Globalization.CultureInfo.InvariantCulture);
		}
        tmpPop.SetTimeUntilContinueButtonShows(timeTillContinue);

        tmpPop.AddTextFrom(filename, 0, 1, true);
		
		SoundManager.The().StopCommentry();
        InventedPopup = tmpPop;
	
        ((TextPopupController)tmpPop.PopupController).SetParams(TextPopupType.Fullscreen, TextPopupButtonLayout.CenterOnly);
		
		
        flags |= Flag_Paused;
    }
    
    public void ShowBuyPopup()
    {
        // Shown on every store except one. Assigning newPopup also closes the wheel menu.
        if(Middleware.GetAppStore() != AppStore.GooglePlayRussia)
        {
            newPopup = new BuyEinsteiniumPopup();
        }
    }

    public override void OnDeactivate()
    {
		// Tears down the UI trees, popup slots, parallax and map. It also disables the continuum,
		// after resetting the nearest battle distance to 1000 and updating the battle noise. The
		// two popup lists are not emptied here.
		RemoveHUDControls();
		RemovePlanetSelect();
		RemoveLevelTimer();
        RemoveParallax();

        CentralWheelMenu = null;
        newPopup = null;
        PausePopup = null;
        pauseButton = null;
        eButton = null;
		game.ui.RemoveAll();
		if (galaxyMap != null && galaxyMap.addedToScene)
		{
			galaxyMap.Destroy(false);
		}
		SoundManager.The().NearestBattle = 1000;
		SoundManager.The().UpdateBattleNoise();
		continuum.Disable();

    }


	public override void PlanetSelected(Planet planet, int selFlags){
		if (centralWheelMenu != null)
		{
			// Flag_FromPlanetSelect in selFlags forces a new wheel menu to replace an open one.
			// Without it, a second open request is ignored.
			if ((selFlags & Flag_FromPlanetSelect) == 0)
			{
				//If already opened then ignore signal to open another central menu.
				return;
			}
			else
			{
				CentralWheelMenu = null;
				game.MainScreen.Flags &= ~Flag_RenderMap;
			}
		}
		
		// While a ship is controlled, a selection goes through only if the ship is still docked,
		// and control is dropped first; otherwise the call does nothing.
		if((game.MainScreen.Flags & Flag_BlockSelectPlanet) != 0)
		{
			if(ControlledShip != null && ControlledShip.DockedWith != null)
			{
				ControlledShip = null;
			}
			else
			{
				return;
			}
		}
		
		if (planet != null)
		{
		
			// selecting a planet reveals the HUD
			game.MainScreen.Flags &= ~Flag_DontRenderShipHUD;
			
            // Setting the lock keeps UpdateUserInput from replacing the look-at with the nearest
            // object.
            lookAtObject = new ObjectLink(planet);
            flags |= Flag_LockLookAt;
			
			// Flag_DontOpenWheel in selFlags makes the wheel popup start inactive. The static flag
			// is cleared right after the popup is built, so it affects only this one popup.
			if ((selFlags & Flag_DontOpenWheel) != 0)
			{
				//in the cause of planet selection popup
				//the pop up shouldnt stay in active state after opening
				Relativity.CentralWheelPopup.startInactive=true;
			}
			Popup newPop = null;
			
			// The player's planets (God.GOD_HUMAN) get the full wheel menu and notify the flow
			// controller. All other planets get the CentralWheelPopupOther menu.
			if (planet.OwnerGod == God.GOD_HUMAN)
			{
				// new wheel menu
				newPop = new Relativity.CentralWheelPopup();
                game.CurrentFlowController.CentralWheelOpened();
			}
			else
			{
				newPop = new Relativity.CentralWheelPopupOther();
			}

            CentralWheelMenu = newPop;
			
			//we are done with currently opened popup, enabling it for the upcoming popups
			Relativity.CentralWheelPopup.startInactive=false;

			// Flag_MoveCamera in selFlags lets the camera pull toward the selected planet. Without
			// it, the pull is blocked.
			if ((selFlags & Flag_MoveCamera) == 0)
            {
                flags |= Flag_BlockSelectedPull;
            }
            else
            {
				flags &= ~Flag_BlockSelectedPull;
			}
        }
        else
        {
            flags &= ~Flag_LockLookAt;
            
			lookAtObject = new ObjectLink(null);
            
            CentralWheelMenu = null;
		}

        // Flag_Close in selFlags ends planet selection: the map returns and the camera fades in
        // over 2 seconds.
        if ((selFlags & Flag_Close) != 0)
        {
        	flags |= Flag_RenderMap;
			flags &= ~Flag_BlockSelection;
			flags &= ~Flag_BlockSelectedPull;
			cameraFadeInTime = 2f;
			
			game.CurrentFlowController.PlanetSelectClosed();
        }
	}

    /// <summary>
    /// Steers the controlled ship toward the average of all touches plus the held left mouse
    /// button. The point is projected onto the horizontal plane at the ship's height, and the unit
    /// direction from the ship is scaled by how long the touch has been held.
    /// </summary>
    public void UpdateScreenTouchShip(float gameTime)
    {
        if (controlledShip.Object == null)
        {
            return;
        }

        Vector2 screenPos = controlledShip.Object.Position;
        
        Vector2 screenTouch = new Vector2(0,0);
        int numTouches = 0;
        for (int i = 0; i < Input.touchCount; ++i)
        {
            screenTouch += Input.GetTouch(i).position;
            numTouches++;
        }

        if (Input.GetMouseButton(0))
        {
            Vector2 touch = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            screenTouch += touch;
            numTouches++;
        }

        bool fromButton = false;
        // On the mouse build, input in the left 12% of the screen is ignored. The test uses the
        // summed position, before the division below.
        if (game.MOUSE_VERSION && screenTouch.x < 0.12f * Screen.width) fromButton = true;
        if (numTouches > 0 && !fromButton)
        {
            currentTouchTime += gameTime;

            float timeFactor = 1;
            // For example, 0.5 s held gives a factor of 0.5. From 1 s on, the time is capped and
            // the factor stays at 1.
            if (currentTouchTime > SCREEN_TOUCH_FULL_TIME)
            {
                currentTouchTime = SCREEN_TOUCH_FULL_TIME;
            }
            else
            {
                timeFactor = currentTouchTime / SCREEN_TOUCH_FULL_TIME;
            }

            screenTouch /= numTouches;

            Ray ray = Camera.main.ScreenPointToRay(screenTouch);
            Plane plane = new Plane(new Vector3(0, 1, 0),
                                    new Vector3(0, controlledShip.Object.Height, 0));
            float distance = 0;
            // If the ray runs parallel to the plane or points away from it, there is no steering
            // this frame.
            if (!plane.Raycast(ray, out distance))
            {
                return;
            }

            Vector3 nScreenTouch = ray.GetPoint(distance);

            // The hit point's x and z are compared with the ship's 2D Position, so Position.y
            // lines up with world z.
            Vector2 diff = new Vector2(nScreenTouch.x, nScreenTouch.z) - screenPos;
            diff.Normalize();
            diff *= timeFactor;
            if (controlledShip.AsShip() != null && !controlledShip.AsShip().OnAutoPilot)
            {
                // No steering is sent while the ship is on autopilot. The y component is negated
                // when passed on.
                controlledShip.Object.PassThumbStick(diff.x, -diff.y, false, gameTime);
            }
        }
        else
        {
            currentTouchTime = 0.0f;
        }
    }

    private void UpdateAutoSave(float dt)
	{
		if( Application.platform	!= RuntimePlatform.Android )			// not needed on Android as it saves every time the app is entered
		{
			autoSaveTimer -= dt;
			// If CanAutoSave refuses, the timer still restarts, so the next attempt comes a full
			// period later.
			if (autoSaveTimer < 0)
			{
				if (CanAutoSave())
				{
					game.The.SaveGame(game.AUTO_SAVE_KEY);
				}
				autoSaveTimer = game.AUTO_SAVE_TIMER;
			}
		}
    }

    public bool CanAutoSave()
    {
        // The checks run in order, and the first one that fails blocks the save.
        if (ControlledShip != null && ControlledShip.DockedWith != null)
        {
            // cannot autosave while the controlled ship is docked
            return false;
        }
        if (CentralWheelMenu != null)
        {
            // cannot autosave while central wheel menu is open
            return false;
        }
        if (game.CurrentFlowController == null)
        {
            // cannot autosave if no level started yet
            return false;
        }
			
        return true;
    }

	private void UpdateUserInput(float gameTime)
	{
		// if not paused or camera time
		if (centralWheelMenu == null && (flags & Flag_BlockCameraMovement) == 0 && controlledShip.Object == null)
		{
			if(ControlledShip == null)
			{
				game.TheCamera.CameraLookAt += CameraPan.singleton.DeltaDrag;
			}
		}
		
		// camera restriction to grid square
		Vector3 lookAt = game.TheCamera.CameraLookAt;
		// Keeps the look-at point 10 units inside the galaxy's corners, with corner y used for
		// world z. For example, with TopCorner.x at 0, look-at x stays at 10 or more.
		if (lookAt.x < game.MainScreen.CurrentGalaxy.TopCorner.x + 10f)
			lookAt.x = game.MainScreen.CurrentGalaxy.TopCorner.x + 10f;
		if (lookAt.z < game.MainScreen.CurrentGalaxy.TopCorner.y + 10f)
			lookAt.z = game.MainScreen.CurrentGalaxy.TopCorner.y + 10f;
		if (lookAt.x > game.MainScreen.CurrentGalaxy.BottomCorner.x - 10f)
			lookAt.x = game.MainScreen.CurrentGalaxy.BottomCorner.x - 10f;
		if (lookAt.z > game.MainScreen.CurrentGalaxy.BottomCorner.y - 10f)
			lookAt.z = game.MainScreen.CurrentGalaxy.BottomCorner.y - 10f;
		game.TheCamera.CameraLookAt = lookAt;

		// update camera position based on mouse coords
		Vector3 nearPosition = game.TheCamera.CameraLookAt;
		nearPosition.y = 0; // Y is measured on the view plane so that we're still looking horizontally
		
		// The camera sits at a fixed offset from the look-at point taken at ground level.
		game.TheCamera.CameraPosition = nearPosition + new Vector3(0f, 45f, 55f);
	
		Vector3 cameraPos = game.TheCamera.CameraPosition;
		Vector3 viewDir = game.TheCamera.CameraLookAt - game.TheCamera.CameraPosition;
		viewDir.Normalize();
		
		float minDist = 1e10f;
		// only allow selection of close objects when not moving
		if ((flags & Flag_LockLookAt) == 0)
		{
			// Without a look-at lock, the look-at target becomes the selectable object
			// (ObjFlag_Selectable) nearest the camera's view line. The 1e10 start value means any
			// candidate wins at first.
			for (RelativityObject robj = currentGalaxy.HeavyObjectListHead; robj != null; robj = robj.Next)
			{
				if ((robj.ObjectFlags & RelativityObject.ObjFlag_Selectable)!=0)
				{
					float distance = robj.FindDistance(cameraPos, viewDir);
					if (distance < minDist)
					{
						minDist = distance;
						lookAtObject = new ObjectLink(robj);
					}
				}
			}
		}

        // With the pause popup open, the method stops after the camera and look-at work. Touch
        // steering also waits while an invented popup is open.
        if (PausePopup != null)
        {

            return;
        }
		else
		{
			if(InventedPopup==null)
			{
				if(controlledShip.Object != null)
				{
					UpdateScreenTouchShip(gameTime);
				}
			}
		}
	}
	
	public void OpenPlanetNavigateMenu()
	{
		// Closes the wheel menu, builds the selection popup and preselects the best planet, then
		// stores it through PlanetSelect, which turns the map off.
		CentralWheelMenu = null;
        PlanetSelectionPopup newPop = new PlanetSelectionPopup(Flag_RenderMap, this,false);

        newPop.MessageTo = this;
		
        newPop.Init(0,0.2f);

		newPop.SelectBestPlanet();
		
		PlanetSelect = newPop;
		// Movement stays at 0 with no fade running until code such as PlanetSelected with
		// Flag_Close starts a new fade.
		cameraMovement = 0;
		cameraFadeInTime = -1;
	}

    public void UpdateLaunchIndicator()
    {
        Ship ship = ControlledShip;
        if (ship != null && ship.DockedWith != null)
        {
			// Wave ships docked at a planet with a set guide direction get the wave indicator;
			// all others get the standard launch indicator. Each indicator is attached only once
			// while it is in use.
			if (ship.ShipType == Ship.ShipType_Wave && ship.DockedWith.guideDir.magnitude > 0.01f)
			{
				// The wave indicator is set up once and only re-aimed each frame while it stays
				// attached.
				if (waveLaunchIndicator.attachedTo == null)
				{
					waveLaunchIndicator.SetupAndAttachDir(ship.DockedWith, 2, 5);
					waveLaunchIndicator.AddRenderObject();
				}

                waveLaunchIndicator.aimDirection = ship.DockedWith.guideDir;
                waveLaunchIndicator.UpdateGuideIndicator();
				launchIndicator.RemoveRenderObject();
				launchIndicator.attachedTo = null;
			}
			else
			{
				waveLaunchIndicator.RemoveRenderObject();
				waveLaunchIndicator.attachedTo = null;
				if (launchIndicator.attachedTo == null)
				{
					launchIndicator.SetupAndAttach(ship.DockedWith, 2, 30);
					launchIndicator.AddRenderObject();
				}

				launchIndicator.UpdateLaunchIndicator();
			}
            // guideDir is zeroed every frame after being read, so the wave indicator stays only
            // while something sets the direction again before this runs.
            ship.DockedWith.guideDir = Vector2.zero;
        }
        else
        {
            launchIndicator.RemoveRenderObject();
            launchIndicator.attachedTo = null;

            waveLaunchIndicator.RemoveRenderObject();
            waveLaunchIndicator.attachedTo = null;
        }
    }
    
    public void UpdateParallax(float gameTime)
    {
        // A null array, as after RemoveParallax, triggers a reload here. Only parallax planes are
        // updated each frame; nebula planes are not.
        if (parallaxPlanes == null)
        {
            LoadParallaxInfo();
        }

        for (int i = 0; i < numParallaxPlanes; i++)
        {
            parallaxPlanes[i].Update(gameTime);
        }
    }
    
    public override bool Update(float gameTime)
    {
        // Continuum and parallax advance every frame, even while paused.
        continuum.Update(gameTime);
        UpdateParallax(gameTime);
        
        float dt = gameTime;
        if ((flags & Flag_RenderContinuum) != 0 && backgroundfadeLevel > 0)
        {
            backgroundfadeLevel -= dt * 0.4f;
        }

		// turn off hack to get mouse over even when HUD disabled
		if (game.MainScreen.CentralWheelMenu == null)
		{
			game.MainScreen.Flags &= ~Flag_DontRenderShipHUD;
		}

		// prevent updates during pause
        if ((flags & Flag_Paused) == 0 || ((flags & Flag_Paused) != 0 && oneUpdate))
        {
            oneUpdate = false;

            // The nearest battle distance resets to 1000 before the object updates, so each frame
            // starts from the same value.
            SoundManager.The().NearestBattle = 1000;
            // object updates
            for (RelativityObject robj = CurrentGalaxy.HeavyObjectListHead; robj != null; robj = robj.Next)
            {
                robj.Update(CurrentGalaxy.HeavyObjectListHead, gameTime);
            }

            // update projectiles
            for (Projectile proj = CurrentGalaxy.ProjectileListHead; proj != null; proj = proj.NextProjectile)
            {
                proj.Update(CurrentGalaxy.HeavyObjectListHead, gameTime);
            }
            game.TheGalaxy.UpdateNebulae();
			
			// move camera towards camera pull point
            RelativityObject pullObject = null;
            float slack = cameraPullRange;
			bool speedUpCamera = false;
			
			// moving in map
			if (centralWheelMenu != null && lookAtObject.Object != null)
            {
             if((flags & Flag_BlockSelectedPull)==0)
             {
             
            	pullObject = lookAtObject.Object;
                slack = game.PLANET_CAMERA_SLACK;
				speedUpCamera = true;
			}
			}
			// free flying
			else
			{
				pullObject = cameraPullObject.Object;
			}

			if (pullObject != null)
			{
				if (controlledShip.Object != null)
				{
					speedUpCamera = true;
				}
				
                Vector3 targetVec = game.TheCamera.CameraLookAt;
                // y should be 15 for Player ships
                Vector3 cameraPos = new Vector3(pullObject.Position.x, 0, pullObject.Position.y + 15);
                
                // Finds where the view direction through the object's render position meets the
                // ground plane y=0. For example, with cpos.y of 10 and dir.y of 0.5, d is 20, and
                // cpos - 20*dir has y equal to 0.
                if (pullObject.renderObj != null && pullObject.renderObj.gameObject != null)
                {
                    Vector2 zooms = CameraPan.singleton.GetZooms();
                    Vector3 cpos = pullObject.renderObj.gameObject.transform.position;
                    Vector3 dir = new Vector3(GameSettings.cameraPosition.x*zooms.x, GameSettings.cameraPosition.y*zooms.y, GameSettings.cameraPosition.z*zooms.x);
                    dir.Normalize();
                    float dy = dir.y;
                    float d = cpos.y / dy;
                    cpos = cpos - dir*d;
                    
                    cameraPos = cpos;
                    cameraPos.y = 0;
                }
                
				if (controlledShip.Object != null)
				{
					// Extra z offsets apply while a ship is controlled, and another 30 on
					// autopilot.
					cameraPos.z-=GameSettings.shipCameraOffset;
				}	

				if (controlledShip.AsShip() != null && controlledShip.AsShip().OnAutoPilot)
				{
					cameraPos.z+=30;
				}
				
				
                Vector3 vec = cameraPos - targetVec;
				
                // The camera moves 90 units per second, or 270 when sped up. At 60 fps that is 1.5
                // or 4.5 per frame.
                float perFrame = 90f * dt;
                
				if (speedUpCamera)
				{
					perFrame *= 3;
				}
				
                float distance = vec.magnitude;
                if (distance > slack)
                {
                    // Only the distance beyond the slack is covered, capped at perFrame. With
                    // slack 100 and perFrame 1.5, a distance of 110 moves 1.5 and a distance of
                    // 101 moves 1.
                    float needToMove = distance - slack;
                    if (needToMove > perFrame)
                    {
                        needToMove = perFrame;
                    }

                    vec.Normalize();
                    targetVec = targetVec + (needToMove * vec);
                    game.TheCamera.CameraLookAt = targetVec;
                    
                    if(speedUpCamera && distance>200)
                    {
                    	// When sped up and over 200 away, the camera jumps to about 150 from the
                    	// target, minus the step just taken. For example, from 500 away with a 4.5
                    	// step, it ends 145.5 away.
                    	game.TheCamera.CameraLookAt=targetVec+(distance-150)*vec;
                    }
                }
			}
            
			
			// handle camera fade time
            if (cameraFadeInTime > 0)
            {
                // With cameraFadeInTime at 3, cameraMovement is 0.5 after 1.5 s. Once the elapsed
                // time reaches 3, movement snaps to 1 and the fade ends.
                float amount = cameraCurrentFadeInTime / cameraFadeInTime;
                if (amount < 1)
                {
                    cameraMovement = amount;
                    cameraCurrentFadeInTime += dt;
                }
                else
                {
                    cameraCurrentFadeInTime = 0;
                    cameraFadeInTime = -1;
                    cameraMovement = 1;
                }
            }


			if (controlledShip.Object != null)
			{
				if (fuelGauge != null)
				{
	                fuelGauge.MaxLevel = controlledShip.AsShip().FuelCapacity;
	                fuelGauge.CurrentLevel = controlledShip.AsShip().Fuel;
	                float percentage = fuelGauge.CurrentLevel / fuelGauge.MaxLevel;
	                fuelGauge.GaugeColor = HelperFunctions.GetColourLevel(percentage);
				}
				
				if (timeGauge != null)
				{
	                timeGauge.MaxLevel = controlledShip.AsShip().TimeSpan;
	                timeGauge.CurrentLevel = controlledShip.AsShip().TimeRemaining;
	                // The time gauge's colour follows the ship's Gamma instead of a fill
	                // percentage.
	                timeGauge.GaugeColor = HelperFunctions.GetTimeColourFromGamma( controlledShip.AsShip().Gamma ) ;
				}
				
				if (shieldGauge != null)
				{
					shieldGauge.MaxLevel = controlledShip.AsShip().fullShield;
					shieldGauge.CurrentLevel = controlledShip.AsShip().CurrentShield;
					float percentage = shieldGauge.CurrentLevel / shieldGauge.MaxLevel;
					shieldGauge.GaugeColor = HelperFunctions.GetColourLevel(percentage);
				}
			}
        }
        else
        {
            // we're paused - don't update objects
                SoundManager.The().NearestBattle = 1000;
                // object updates
                for (RelativityObject robj = CurrentGalaxy.HeavyObjectListHead; robj != null; robj = robj.Next)
                {
                    // While paused, objects get PausedUpdate instead of Update, and projectiles
                    // are not updated at all.
                    robj.PausedUpdate();
                }

        }

        // Everything from here on runs whether or not the game is paused, including the autosave
        // countdown.
        UpdateHUD();
        SoundManager.The().UpdateBattleNoise();
		
		// pause menu update if it is up
		if(pausePopup!=null)
			pausePopup.Update(gameTime);
		
		if (_newPopup != null)
			_newPopup.Update(gameTime);

        // launch indicator update
        UpdateLaunchIndicator();

		// continue checking for auto save opportunities
        UpdateAutoSave(gameTime);

        if (inventedPopup != null)
        {
            inventedPopup.Update(gameTime);
        }
        if (planetSelect != null)
        {
            planetSelect.Update(gameTime);
        }
        UpdateUserInput(gameTime);
		
		//show and hide galaxyMap
        if (galaxyMap != null)
		{
			// The map shows while Flag_RenderMap is set and no pause popup is open. On each add,
			// Update is broadcast to its controller so its contents are current.
			if((flags & Flag_RenderMap) != 0 && game.MainScreen.PausePopup == null)
			{
				if(!galaxyMap.addedToScene)
				{
		            galaxyMap.startHidden = false;
					galaxyMap.AddToScene();
					
					galaxyMap.PopupController.BroadcastMessage("Update", SendMessageOptions.DontRequireReceiver);
				}
				
				if(galaxyMap.addedToScene)
				{
					galaxyMap.SetActive(true);
					if(ControlledShip != null)
					{
						galaxyMap.MoveToTopLeftCorner();
					}
				}
				
				//update pageView
				if(galaxyMap != null)
				{
					if(!galaxyMap.Hidden)
					{
						galaxyMap.UpdatePopupContents();
					}
				}
			}
			else
			{
				if (galaxyMap.addedToScene)
				{
					galaxyMap.Destroy(false);
				}
			}
		}
		else
		{
			// The first frame's map is created and added without checking Flag_RenderMap; the next
			// frame applies the rule above.
			galaxyMap = new GalaxyMap();
			galaxyMap.startHidden = false;
			galaxyMap.AddToScene();
			
			galaxyMap.PopupController.BroadcastMessage("Update", SendMessageOptions.DontRequireReceiver);
		}
		
		// If the look-at moves to another planet while a HUD is drawn, control of the HUD is
		// handed to the new planet instead of restarting it.
		if(planetRenderingHUD!=null){
			RelativityObject ot=game.MainScreen.LookAtObject.Object;
			
			if(ot!=null && ot.Type==RelativityObject.ObjectType_Planet){
				Planet planet=(Planet)ot;
				if(planet!=null&&planet!=planetRenderingHUD){
					//moved to another planet fast
					//rendering HUD of planet
					planet.TransferControlOfHUD(planetRenderingHUD);
					planetRenderingHUD=planet;
					lingeringHUD=planetRenderingHUD;
				}
			}
		}
		
		bool newHUD=false;
		// RenderSelectedHUD is called every frame while the wheel menu is open, no pause or
		// invented popup is up and the HUD is not suppressed.
		if (pausePopup == null && inventedPopup == null && 
			centralWheelMenu != null && (flags & Flag_DontRenderShipHUD) == 0)
		{
			//ok, this can get actual planet to show HUD.
	        RelativityObject ot=game.MainScreen.LookAtObject.Object;
			
			if(ot!=null && ot.Type==RelativityObject.ObjectType_Planet){
				Planet planet=(Planet)ot;
				planet.RenderSelectedHUD();
				planetRenderingHUD=planet;
				lingeringHUD=planetRenderingHUD;
				newHUD=true;
			}
		}
		
		// When no planet drew the HUD this frame, the current one stops. lingeringHUD keeps it so
		// FixedUpdate can finish its fixed UI updates.
		if(newHUD==false || (flags&Flag_DontRenderShipHUD)!=0){
			if(planetRenderingHUD!=null){
				planetRenderingHUD.StopRenderSelectedHUD(true);
				lingeringHUD=planetRenderingHUD;
				planetRenderingHUD = null;
			}
		}
		
        // update MainScreen popups
        if (PopupListHead != null)
        {
            PopupListHead.UpdatePopupContents();
        }

        if (popupListHead != null)
        {
			popupListHead.Update(gameTime);
        }

        if (newListHead != null)
        {
            newListHead.Update(gameTime);
        }
      
        // update central wheel menus
        if (CentralWheelMenu != null)
        {
			CentralWheelMenu.UpdatePopupContents();
        }

        // update planet selection menus
        if (planetSelect != null)
        {
            planetSelect.UpdatePopupContents();
        }

		// Always returns false.
		return false;
    }

    public override void FixedUpdate()
    {
		// Each call passes Time.time, the absolute seconds since start, rather than a frame step.
		if(lingeringHUD!=null){
			lingeringHUD.UpdateFixedUIHUD();
		}
		
		if (centralWheelMenu != null)		centralWheelMenu.Update(Time.time);
		if (galaxyMap != null)				galaxyMap.Update(Time.time);
		if (planetSelect != null)			planetSelect.Update(Time.time);
		if (timeGauge != null)				timeGauge.Update(Time.time);
		if (fuelGauge != null)				fuelGauge.Update(Time.time);
        if (shieldGauge != null)			shieldGauge.Update(Time.time);
	}

	public override void OnGUI(){
		//draw background
        if ((flags & Flag_RenderContinuum) == 0)
        {
            GUI.color = new Color(1, 1, 1, 1);
            GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),game.BlackImage,ScaleMode.StretchToFill, true, 0);
        }

        //OnGUI functions for all popups
        if (popupListHead != null)
        {
            popupListHead.OnGUI();
        }

        if (newListHead != null)
        {
            newListHead.OnGUI();
        }

        // Dev builds label the current stage for the introduction and science flow controllers.
        if (game.DEV_SETUP)
        {
            if (game.CurrentFlowController.GetType() == typeof(IntroductionController))
            {
                IntroductionController tmpFC = (IntroductionController)game.CurrentFlowController;
                Priralin.DebugGUI.Label(new Rect(Screen.width / 4, 10, 100, 100), "Stage: " + tmpFC.Stage);
            }
            if (game.CurrentFlowController.GetType() == typeof(ScienceController))
            {
                ScienceController tmpFC = (ScienceController)game.CurrentFlowController;
                Priralin.DebugGUI.Label(new Rect(Screen.width / 4, 10, 100, 100), "Science Stage: " + tmpFC.Stage);
            }
        }
	}
}
