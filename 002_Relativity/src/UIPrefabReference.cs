using UnityEngine;

/// <summary>
/// Holds the popup prefabs the game instantiates. Each is loaded from Resources/PopUpPrefabs when
/// the holder wakes, as PlanetHUDPopup loads its own; Instance is set then, so the holder must be
/// created before any popup is built.
/// </summary>
public class UIPrefabReference : MonoBehaviour
{
	public static UIPrefabReference Instance { get; set; }

	public GameObject TextPopup;
	public GameObject CentralWheelMenu;
	public GameObject CentralPopup_NonePlayer;
	public GameObject BuildMenu;
	public GameObject InventionMenu;
	public GameObject ShipMenu;
	public GameObject WeaponMenu;
	public GameObject AutoPilotMenu;
	public GameObject PlanetSelectionMenu;
	public GameObject GalaxyMap;
	public GameObject GalaxyMapDot;
	public GameObject GalaxyMapCamera;
	public GameObject BattleInfo;
	public GameObject FuelGaugePopup;
	public GameObject TimeGaugePopup;
	public GameObject ShieldGaugePopup;

	void Awake()
	{
		Instance = this;

		TextPopup = Load("TextPopup");
		CentralWheelMenu = Load("CentralWheelMenu");
		CentralPopup_NonePlayer = Load("CentralPopup_NonePlayer");
		BuildMenu = Load("BuildMenu");
		InventionMenu = Load("InventionMenu");
		ShipMenu = Load("ShipMenu");
		WeaponMenu = Load("WeaponMenu");
		AutoPilotMenu = Load("AutoPilotMenu");
		PlanetSelectionMenu = Load("PlanetSelectionMenu");
		GalaxyMap = Load("GalaxyMap");
		GalaxyMapDot = Load("GalaxyMapDot");
		GalaxyMapCamera = Load("GalaxyMapCamera");
		BattleInfo = Load("BattleInfo");
		FuelGaugePopup = Load("FuelGaugePopup");
		TimeGaugePopup = Load("TimeGaugePopup");
		ShieldGaugePopup = Load("ShieldGaugePopup");
	}

	private static GameObject Load(string name)
	{
		return (GameObject)Resources.Load("PopUpPrefabs/" + name);
	}
}
