/// <summary>
/// Kinds of particle effect: none, planet, sun, or one ship booster.
/// </summary>
public enum ParticleSystemType
{
	None,
	HabitablePlanet,
	Sun,
	ShipBackBooster,
	ShipFrontBooster,
	ShipSideBoosterLeft,
	ShipSideBoosterRight
}
