/// <summary>
/// Game data constants: build and invention ids (indices into game.Builds and game.Inventions),
/// build types and the build speed numbers PlayerPlanet works with.
/// </summary>
public static class RelativityGame
{
	public const int NumBuilds = 11;
	public const int NumInventions = 20;

	// game.Builds[i].Type: 0 is a one-off building, a ship can be built again and again, items
	// are the spacetime weapons counted on the planet.
	public const int BuildType_Ship = 1;
	public const int BuildType_Items = 2;

	// Build ids. 0 is the ship, 1 the factory (BuildFlags[1] speeds building up), 2-5 the
	// happiness buildings.
	public const int Build_ESC = 2;
	public const int Build_Tavern = 3;
	public const int Build_Dome = 4;
	public const int Build_Amidium = 5;
	public const int Build_Defence = 6;
	public const int Build_ArmorPlating = 7;
	public const int Build_Wormhole = 8;
	public const int Build_SpaceTimeWave1 = 9;
	public const int Build_Superwormhole1 = 10;

	// Work per second per head of population (capped at Build_BigPopLimit, plus
	// Build_SmallPopOffset), as BuildSelectionPopup.FillTime estimates it: 0.8 normally.
	public const float Build_PerMillisecond = 0.8f;
	public const float Build_PerMillisecondPaid = 1.2f;
	public const float Build_BigPopLimit = 8000.0f;
	public const float Build_SmallPopOffset = 2000.0f;

	// Speed of a planet defence laser shot, as fast as a ship's laser (Ship.ShootInDirection).
	public const float PlanetLaserSpeed = 40.0f;

	// Invention ids. 0-8 are the ship inventions, 9-11 unlock builds 8-10, 12 is the first one
	// available.
	public const int Invent_LasersV1 = 0;
	public const int Invent_LasersV2 = 1;
	public const int Invent_LasersV3 = 2;
	public const int Invent_Shields = 3;
	public const int Invent_ImprovedShields = 4;
	public const int Invent_IndUShields = 5;
	public const int Invent_EngineV1 = 6;
	public const int Invent_EnginesV2 = 7;
	public const int Invent_EnginesV3 = 8;
	public const int Invent_SpaceZenV1 = 9;
	public const int Invent_SpaceZenV2 = 10;
	public const int Invent_SpaceZenV3 = 11;
	public const int Invent_LifespanV1 = 12;
	public const int Invent_LifespanV2 = 13;
	public const int Invent_LifespanV3 = 14;
	public const int Invent_TerraformingV1 = 15;
	public const int Invent_TerraformingV2 = 16;
	public const int Invent_TerraformingV3 = 17;
	public const int Invent_PlanetDefence1 = 18;
	public const int Invent_PlanetDefence2 = 19;
}
