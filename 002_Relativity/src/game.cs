using UnityEngine;
using System;
using System.IO;
using Priralin;
using assets.script.levels.tutoriallevels;

/// <summary>
/// The start class: the one object the player creates. It boots the settings, services, world,
/// camera, UI root and screens, then drives each frame what nothing else calls. game.The is the
/// running instance; the statics are the game-wide state the rest of the code reads.
/// </summary>
public partial class game : MonoBehaviour
{
	public static game The;

	public static RelativityScreen MainScreen;
	public static FlowController CurrentFlowController;
	public static Galaxy TheGalaxy;
	public static God[] Gods;
	public static RelCamera TheCamera;
	public static System.Random GeneralRandom = new System.Random();
	public static UI ui;
	public static PlanetSelectionPopup CurrentPlanetSelect;
	public static float BuildModifier = 1.0f;

	public static bool DEV_SETUP = false;
	public static bool MOUSE_VERSION = true;
	public static bool QUICK_WIN = false;
	public static bool QUICK_DEATH = false;
	public static bool SOUND_OFF = false;
	public static float MUSIC_TOP_VOLUME = 0.8f;
	public static string AUTO_SAVE_KEY = "AutoSave";
	public static float AUTO_SAVE_TIMER = 60.0f;
	public static float PLANET_CAMERA_SLACK = 20.0f;
	public static Texture2D BlackImage;

	public string AIFileName;
	public NameCreator NameGenerator;

	private static int lastObjIndex = 0;

	/// <summary>
	/// The Einsteinium balance, kept in PersistentData so it outlives the run; a first run starts
	/// with FinanceSettings.startingE.
	/// </summary>
	public static int ownedEinsteinium
	{
		get { return PersistentData.GetInt("OwnedEinsteinium", FinanceSettings.startingE); }
		set { PersistentData.SetInt("OwnedEinsteinium", value); }
	}

	public static float GetRandFloat(float min, float max)
	{
		return min + (float)GeneralRandom.NextDouble() * (max - min);
	}

	public static Vector2 RandomDir()
	{
		float angle = (float)GeneralRandom.NextDouble() * Mathf.PI * 2.0f;
		return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
	}

	/// <summary>
	/// Indices start at 1: 0 is the null link.
	/// </summary>
	public static int AllocateObjIndex()
	{
		return ++lastObjIndex;
	}

	public static void Log(string eventName)
	{
		Analytics.LogEvent(eventName);
	}

	/// <summary>
	/// The level number is appended as the level events append it ("Level_Failed3").
	/// </summary>
	public static void LogWithLevel(string eventName)
	{
		Log(eventName + CurrentFlowController.GetLevel());
	}

	/// <summary>
	/// Home-planet texture per campaign level, cycling through the habitable planets' textures
	/// Planet21..Planet27 that FlowController.CreateGalaxy gives them.
	/// </summary>
	public static string GetPlanetTextureForLevel(int level)
	{
		return "Planet2" + ((level - 1) % 7 + 1);
	}

	/// <summary>
	/// Pointer position in 0..1 of the screen, y measured from the top as GUI space is.
	/// </summary>
	public static Vector2 GetMouseOrTouchPositionNormalised()
	{
		Vector2 pos = Input.mousePosition;
		if (Input.touchCount > 0)
		{
			pos = Input.GetTouch(0).position;
		}
		return new Vector2(pos.x / Screen.width, 1.0f - pos.y / Screen.height);
	}

	private GameScreen currentScreen;
	private FrontEndScreen frontEndScreen;
	private CampaignProgressScreen campaignProgressScreen;
	private StoreScreen storeScreen;
	private Camera mainCamera;

	// A switch asked for while a frame is being run waits for the end of that frame, so the code
	// that asked for it finishes on the screen and controller it started with.
	private bool inFrame;
	private System.Action pendingSwitch;

	void Awake()
	{
		The = this;

		// Touching GameSettings reads its config layers; the services and the economy read them.
		Middleware.Init(GameSettings.fileContents, GameSettings.appStore);
		FinanceSettings.Load();

		UISystem.RegisterConfig("Settings/UIBase");
		UISystem.RegisterConfig("Settings/UIInGame");
		UISystem.RegisterConfig("Settings/UIFrontEnd");
		UISystem.RegisterConfig("Settings/UICampaignProgress");
		ui = new UI();

		InAppPurchaseManager.Get();

		BlackImage = new Texture2D(1, 1);

		TheGalaxy = new Galaxy();
		TheCamera = new RelCamera();
		Gods = new God[] { new Player(), new Squishian() };
		NameGenerator = new NameCreator();

		// The 3D camera, panned and zoomed by CameraPan; made first, it is Camera.main.
		GameObject cameraObject = new GameObject("Main Camera");
		mainCamera = cameraObject.AddComponent<Camera>();
		CameraPan cameraPan = cameraObject.AddComponent<CameraPan>();

		// The NGUI root every popup prefab is parented to, and its UI camera.
		GameObject uiRoot = new GameObject("UI Root");
		uiRoot.AddComponent<UIRoot>();
		GameObject uiCameraObject = new GameObject("Camera");
		uiCameraObject.transform.parent = uiRoot.transform;
		// Away from the world, so neither camera's rays reach the other's colliders.
		uiRoot.transform.position = new Vector3(100000.0f, 0.0f, 0.0f);
		Camera uiCamera = uiCameraObject.AddComponent<Camera>();
		uiCameraObject.AddComponent<UICamera>();
		uiCameraObject.AddComponent<InputUICameraModifier>();
		cameraPan.nguiCamera = uiCamera;
		UIRootSingleton.Root = uiRoot.transform;

		gameObject.AddComponent<UIPrefabReference>();

		MainScreen = new RelativityScreen();
		MainScreen.Init();
		MainScreen.CurrentGalaxy = TheGalaxy;
		campaignProgressScreen = new CampaignProgressScreen();
		campaignProgressScreen.Init();
		storeScreen = new StoreScreen();
		storeScreen.Init();
		frontEndScreen = new FrontEndScreen();
		frontEndScreen.Init();
	}

	void Start()
	{
		StartFrontEnd();
	}

	void Update()
	{
		float dt = Time.deltaTime;
		inFrame = true;

		currentScreen.Update(dt);
		// The level runs only while its screen is shown; the store opened from a level holds it.
		if (CurrentFlowController != null && currentScreen == MainScreen)
		{
			CurrentFlowController.Update(dt);
			// The AI's timers stand still while the level is paused, as the world does.
			for (int i = 0; i < Gods.Length && (MainScreen.Flags & RelativityScreen.Flag_Paused) == 0; i++)
			{
				Gods[i].Update(dt);
			}
		}
		SoundManager.The().UpdateSoundManager(dt);
		ui.Update();
		DiskHitListener.UpdateRaycasts();
		Middleware.Update();

		EndFrameSwitch();
	}

	void LateUpdate()
	{
		// The logical camera onto the real one: it sits at the look-at point plus the configured
		// offset scaled by the zoom, as RelativityScreen's camera pull assumes.
		Vector2 zooms = CameraPan.singleton.GetZooms();
		Vector3 offset = new Vector3(GameSettings.cameraPosition.x * zooms.x, GameSettings.cameraPosition.y * zooms.y, GameSettings.cameraPosition.z * zooms.x);
		mainCamera.transform.position = TheCamera.CameraLookAt + offset;
		mainCamera.transform.LookAt(TheCamera.CameraLookAt);
	}

	void FixedUpdate()
	{
		inFrame = true;
		currentScreen.FixedUpdate();
		EndFrameSwitch();
	}

	void OnGUI()
	{
		inFrame = true;
		currentScreen.OnGUI();
		EndFrameSwitch();
	}

	private void EndFrameSwitch()
	{
		inFrame = false;
		while (pendingSwitch != null)
		{
			System.Action doSwitch = pendingSwitch;
			pendingSwitch = null;
			doSwitch();
		}
	}

	private void RequestSwitch(System.Action doSwitch)
	{
		if (inFrame)
		{
			pendingSwitch = doSwitch;
		}
		else
		{
			doSwitch();
		}
	}

	private void SwitchScreen(GameScreen screen)
	{
		if (currentScreen != null)
		{
			currentScreen.OnDeactivate();
		}
		currentScreen = screen;
		currentScreen.OnActivate();
		Debug.Log("Screen: " + screen.GetType().Name);
	}

	private void SwitchFlowController(FlowController controller)
	{
		if (CurrentFlowController != null)
		{
			CurrentFlowController.OnDeactivate();
		}
		CurrentFlowController = controller;
		if (controller != null)
		{
			controller.OnActivate();
		}
	}

	/// <summary>
	/// Ends the running level, if any: the world and its popups are cleared while its controller is
	/// still current, since objects report their end to it.
	/// </summary>
	private void LeaveLevel()
	{
		if (CurrentFlowController != null)
		{
			Reset();
			MainScreen.EmptyPopupList();
			SwitchFlowController(null);
		}
	}

	/// <summary>
	/// Shows the level screen first, then makes the new controller current; its constructor
	/// resets the world while the old one is still current.
	/// </summary>
	private void StartLevel(System.Func<FlowController> createController)
	{
		RequestSwitch(() =>
		{
			SwitchScreen(MainScreen);
			SwitchFlowController(createController());
			Debug.Log("Level started: " + CurrentFlowController.GetType().Name);
		});
	}

	public void StartFrontEnd()
	{
		RequestSwitch(() =>
		{
			LeaveLevel();
			SwitchScreen(frontEndScreen);
		});
	}

	public void StartNewCampaign(int level)
	{
		StartLevel(() => new CampaignController(level));
	}

	public void StartIntroduction()
	{
		StartLevel(() => new IntroductionController());
	}

	public void StartScience()
	{
		StartLevel(() => new ScienceController());
	}

	/// <summary>
	/// After the introduction the campaign goes on from its level select.
	/// </summary>
	public void MoveOnToCampaign()
	{
		OpenCampaignProgress();
	}

	public void OpenCampaignProgress()
	{
		RequestSwitch(() =>
		{
			LeaveLevel();
			SwitchScreen(campaignProgressScreen);
		});
	}

	public void OpenStore()
	{
		RequestSwitch(() =>
		{
			LeaveLevel();
			storeScreen.fromGame = false;
			SwitchScreen(storeScreen);
		});
	}

	/// <summary>
	/// The level stays as it is under the store, and ReturnToGame goes back to it.
	/// </summary>
	public void OpenStoreFromGame()
	{
		RequestSwitch(() =>
		{
			storeScreen.fromGame = true;
			SwitchScreen(storeScreen);
		});
	}

	public void ReturnToGame()
	{
		RequestSwitch(() =>
		{
			SwitchScreen(MainScreen);
			MainScreen.newPopup = null;
		});
	}

	/// <summary>
	/// Clears the world for a new level; the current controller stays.
	/// </summary>
	public void Reset()
	{
		lastObjIndex = 0;
		TheGalaxy.Empty();
		GraphicalSettings graphical = GameSettings.Graphical();
		TheGalaxy.SetupNebulae(GeneralRandom.Next(graphical.numNebulaMin, graphical.numNebulaMax + 1));
		Gods = new God[] { new Player(), new Squishian() };
		MainScreen.Reset();
		CurrentPlanetSelect = null;
	}

	/// <summary>
	/// One value per line: the controller type, the controller, the galaxy, the level screen, then
	/// the AI file and the camera look-at point, which nothing else saves.
	/// </summary>
	public void SaveGame(string key)
	{
		StringWriter sw = new StringWriter();
		HelperFunctions.Write(sw, CurrentFlowController.Type);
		CurrentFlowController.SaveData(sw);
		TheGalaxy.SaveData(sw);
		MainScreen.SaveData(sw);
		HelperFunctions.Write(sw, AIFileName);
		HelperFunctions.Write(sw, TheCamera.CameraLookAt);
		PersistentData.SetString(key, sw.ToString());
	}

	/// <summary>
	/// Resumes the level saved under key, reading it back in the order the loaders need.
	/// </summary>
	public void LoadGame(string key)
	{
		RequestSwitch(() =>
		{
			StringReader sr = new StringReader(PersistentData.GetString(key, string.Empty));
			int type = Convert.ToInt32(sr.ReadLine());

			SwitchScreen(MainScreen);
			FlowController controller;
			if (type == FlowController.FlowType_Intro)
			{
				controller = new IntroductionController();
			}
			else if (type == FlowController.FlowType_Science)
			{
				controller = new ScienceController();
			}
			else
			{
				controller = new CampaignController();
			}
			SwitchFlowController(controller);

			controller.LoadData(sr);
			TheGalaxy.LoadData(sr);
			for (RelativityObject obj = TheGalaxy.HeavyObjectListHead; obj != null; obj = obj.Next)
			{
				lastObjIndex = Math.Max(lastObjIndex, obj.ObjIndex);
			}
			TheGalaxy.FixLinks();
			controller.FixLinks();
			MainScreen.LoadData(sr);
			// Saves are taken under the pause menu, which is not rebuilt: the level runs on.
			MainScreen.Flags &= ~RelativityScreen.Flag_Paused;

			AIFileName = sr.ReadLine();
			// The AI tables are not saved: a campaign reads them again, unless it was saved before
			// its level was built and builds it afresh.
			if (type == FlowController.FlowType_Campaign && AIFileName != string.Empty)
			{
				((Squishian)Gods[God.GOD_ALIEN]).LoadAIInfo(AIFileName);
			}
			TheCamera.CameraLookAt = HelperFunctions.ReadVector3(sr);
			Debug.Log("Level resumed: " + controller.GetType().Name);
		});
	}

	public RelativityObject FindObject(int index)
	{
		return TheGalaxy.FindObject(index);
	}
}
