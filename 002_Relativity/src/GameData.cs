/// <summary>
/// Static build item data: what game.Builds holds. TimeToBuild is in the same work units as
/// PlayerPlanet.BuildWorkDone.
/// </summary>
public class Build
{
	/// <summary>
	/// Plain fields behind the properties below; the table in game sets them through object
	/// initialisers, and any an entry leaves out keep their defaults, such as false for
	/// isRepeatable.
	/// </summary>
	protected int type;
	protected string name;
	/// <summary>
	/// A compact label beside the full name, e.g. "ESC" for "Entertainment Sports Complex" or
	/// "Factory" for "Robot Factory".
	/// </summary>
	protected string shortName;
	protected string description;
	/// <summary>
	/// Work needed to finish one item, counted against PlayerPlanet.BuildWorkDone. At about 2400
	/// work a second, the 60000 ship takes 25 seconds, the 150000 factory about 62 seconds and the
	/// 200000 defence lasers about 83 seconds.
	/// </summary>
	protected float timeToBuild;
	/// <summary>
	/// True only for the ship and the three spacetime items, which a planet can build again and
	/// again. Every one-off building (Type 0) leaves it out of its initialiser, so it stays false.
	/// </summary>
	protected bool isRepeatable;

	// 0 a one-off building, RelativityGame.BuildType_Ship or RelativityGame.BuildType_Items.
	public int Type
	{
		get { return type; }
		set { type = value; }
	}

	public string Name
	{
		get { return name; }
		set { name = value; }
	}

	public string ShortName
	{
		get { return shortName; }
		set { shortName = value; }
	}

	/// <summary>
	/// Player-facing text only; figures it quotes, such as the two-fifths cut from Armour Plating,
	/// are not read from here.
	/// </summary>
	public string Description
	{
		get { return description; }
		set { description = value; }
	}

	public float TimeToBuild
	{
		get { return timeToBuild; }
		set { timeToBuild = value; }
	}

	public bool IsRepeatable
	{
		get { return isRepeatable; }
		set { isRepeatable = value; }
	}
}

/// <summary>
/// The build and invention tables, indexed by the RelativityGame build and invention ids. Work
/// goes at about 2400 a second on a new planet of 1000 people (PlayerPlanet.Update) and research
/// at about 2250 (FlowController.Update), so a ship takes some 25 seconds and a first invention
/// some 45.
/// </summary>
public partial class game
{
	/// <summary>
	/// Each entry's position is its build id, so the order must follow the RelativityGame build
	/// constants. Moving or inserting an entry shifts every later id, including Build_Defence,
	/// which Planet Defence in Inventions names as a prerequisite. God's CountResearch and its two
	/// siblings return 0 because no entry here makes such a building, so adding one of that kind
	/// needs those counts changed too.
	/// </summary>
	public static Build[] Builds = new Build[]
	{
		new Build { Type = RelativityGame.BuildType_Ship, IsRepeatable = true, TimeToBuild = 60000.0f,
			Name = "Starship", ShortName = "Ship",
			Description = "A starship to fly to other planets, to settle them or to invade them. It gets the engines, lasers, shields and lifespan this planet has invented." },
		new Build { Type = 0, TimeToBuild = 150000.0f,
			Name = "Robot Factory", ShortName = "Factory",
			Description = "Robots that speed up everything this planet builds." },
		new Build { Type = 0, TimeToBuild = 120000.0f,
			Name = "Entertainment Sports Complex", ShortName = "ESC",
			Description = "Games and sport keep the people of this planet happier. Happy planets grow, build and fight better." },
		new Build { Type = 0, TimeToBuild = 180000.0f,
			Name = "Space Tavern", ShortName = "Tavern",
			Description = "The best loved place on the planet: a big lift to its people's happiness." },
		new Build { Type = 0, TimeToBuild = 140000.0f,
			Name = "Leisure Dome", ShortName = "Dome",
			Description = "A dome of parks and lakes that makes the people of this planet happier." },
		new Build { Type = 0, TimeToBuild = 160000.0f,
			Name = "Amidium Spa", ShortName = "Amidium",
			Description = "Soothing Amidium baths that make the people of this planet a good deal happier." },
		new Build { Type = 0, TimeToBuild = 200000.0f,
			Name = "Defence Lasers", ShortName = "Defence",
			Description = "Lasers that shoot at enemy ships coming near this planet. Planet Defence inventions make them stronger." },
		new Build { Type = 0, TimeToBuild = 170000.0f,
			Name = "Armour Plating", ShortName = "Armour",
			Description = "Shelters that cut the people lost to invaders by two fifths." },
		new Build { Type = RelativityGame.BuildType_Items, IsRepeatable = true, TimeToBuild = 80000.0f,
			Name = "Wormhole", ShortName = "Wormhole",
			Description = "A wormhole device: launch it, then open a wormhole where it stops to link two places in space." },
		new Build { Type = RelativityGame.BuildType_Items, IsRepeatable = true, TimeToBuild = 100000.0f,
			Name = "Spacetime Wave", ShortName = "Wave",
			Description = "A wave in spacetime launched from this planet that sweeps ships and planets out of its way." },
		new Build { Type = RelativityGame.BuildType_Items, IsRepeatable = true, TimeToBuild = 130000.0f,
			Name = "Spacetime Bomb", ShortName = "Bomb",
			Description = "Fly it to the enemy and set it off: its blast wave wrecks ships and planets around it." },
	};

	/// <summary>
	/// Each entry carries its own Id, and each V2 or V3 lists only the tier before it, so every
	/// line is researched in order. NumRequisites equals the length of PreRequisiteIds in every
	/// entry, and entries with none leave the array unset, so the two must change together. Planet
	/// Defence needs a building instead: its prerequisite is Invention.BUILD_ID_START plus the
	/// build id. At about 2250 research a second, a 100000 first tier takes some 44 seconds and a
	/// 350000 final tier about 156.
	/// </summary>
	public static Invention[] Inventions = new Invention[]
	{
		new Invention { Id = RelativityGame.Invent_LasersV1, TimeToInvent = 100000.0f, NumRequisites = 0,
			Name = "Starship Lasers", ShortName = "Lasers V1",
			Description = "Lasers for your ships, to shoot enemy ships and defence drones." },
		new Invention { Id = RelativityGame.Invent_LasersV2, TimeToInvent = 200000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { RelativityGame.Invent_LasersV1 },
			Name = "Aimed Lasers", ShortName = "Lasers V2",
			Description = "Stronger ship lasers that aim ahead of a moving target." },
		new Invention { Id = RelativityGame.Invent_LasersV3, TimeToInvent = 300000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { RelativityGame.Invent_LasersV2 },
			Name = "Heavy Lasers", ShortName = "Lasers V3",
			Description = "The strongest ship lasers." },
		new Invention { Id = RelativityGame.Invent_Shields, TimeToInvent = 100000.0f, NumRequisites = 0,
			Name = "Shields", ShortName = "Shields",
			Description = "Shields that let your ships take more laser fire." },
		new Invention { Id = RelativityGame.Invent_ImprovedShields, TimeToInvent = 200000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { RelativityGame.Invent_Shields },
			Name = "Improved Shields", ShortName = "Shields V2",
			Description = "Stronger ship shields." },
		new Invention { Id = RelativityGame.Invent_IndUShields, TimeToInvent = 300000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { RelativityGame.Invent_ImprovedShields },
			Name = "IndU Shields", ShortName = "Shields V3",
			Description = "The strongest ship shields." },
		new Invention { Id = RelativityGame.Invent_EngineV1, TimeToInvent = 100000.0f, NumRequisites = 0,
			Name = "Engines", ShortName = "Engines V1",
			Description = "More powerful ship engines, for faster and longer flights." },
		new Invention { Id = RelativityGame.Invent_EnginesV2, TimeToInvent = 200000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { RelativityGame.Invent_EngineV1 },
			Name = "Improved Engines", ShortName = "Engines V2",
			Description = "Even more powerful ship engines." },
		new Invention { Id = RelativityGame.Invent_EnginesV3, TimeToInvent = 300000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { RelativityGame.Invent_EnginesV2 },
			Name = "Relativistic Engines", ShortName = "Engines V3",
			Description = "The most powerful ship engines." },
		new Invention { Id = RelativityGame.Invent_SpaceZenV1, TimeToInvent = 150000.0f, NumRequisites = 0,
			Name = "Space Zen", ShortName = "Space Zen V1",
			Description = "Harmony with spacetime: your planets can build wormholes." },
		new Invention { Id = RelativityGame.Invent_SpaceZenV2, TimeToInvent = 250000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { RelativityGame.Invent_SpaceZenV1 },
			Name = "Deeper Space Zen", ShortName = "Space Zen V2",
			Description = "Your planets can build spacetime waves." },
		new Invention { Id = RelativityGame.Invent_SpaceZenV3, TimeToInvent = 350000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { RelativityGame.Invent_SpaceZenV2 },
			Name = "Total Space Zen", ShortName = "Space Zen V3",
			Description = "Your planets can build spacetime bombs." },
		new Invention { Id = RelativityGame.Invent_LifespanV1, TimeToInvent = 100000.0f, NumRequisites = 0,
			Name = "Longer Lives", ShortName = "Lifespan V1",
			Description = "Your ships' crews live longer, so ships can fly further before their time runs out." },
		new Invention { Id = RelativityGame.Invent_LifespanV2, TimeToInvent = 200000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { RelativityGame.Invent_LifespanV1 },
			Name = "Much Longer Lives", ShortName = "Lifespan V2",
			Description = "Longer lives still; planets' populations also grow faster." },
		new Invention { Id = RelativityGame.Invent_LifespanV3, TimeToInvent = 300000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { RelativityGame.Invent_LifespanV2 },
			Name = "Near Immortality", ShortName = "Lifespan V3",
			Description = "The longest lives; planets' populations grow twice as fast." },
		new Invention { Id = RelativityGame.Invent_TerraformingV1, TimeToInvent = 150000.0f, NumRequisites = 0,
			Name = "Terraforming", ShortName = "Terraform V1",
			Description = "Your ships can settle harsher planets." },
		new Invention { Id = RelativityGame.Invent_TerraformingV2, TimeToInvent = 250000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { RelativityGame.Invent_TerraformingV1 },
			Name = "Improved Terraforming", ShortName = "Terraform V2",
			Description = "Your ships can settle harsher planets still." },
		new Invention { Id = RelativityGame.Invent_TerraformingV3, TimeToInvent = 350000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { RelativityGame.Invent_TerraformingV2 },
			Name = "Total Terraforming", ShortName = "Terraform V3",
			Description = "Your ships can settle any planet." },
		new Invention { Id = RelativityGame.Invent_PlanetDefence1, TimeToInvent = 200000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { Invention.BUILD_ID_START + RelativityGame.Build_Defence },
			Name = "Planet Defence", ShortName = "Defence V1",
			Description = "Defence lasers that aim ahead of their target and hit harder." },
		new Invention { Id = RelativityGame.Invent_PlanetDefence2, TimeToInvent = 300000.0f, NumRequisites = 1, PreRequisiteIds = new int[] { RelativityGame.Invent_PlanetDefence1 },
			Name = "Advanced Planet Defence", ShortName = "Defence V2",
			Description = "The fastest, strongest defence lasers." },
	};
}
