/// <summary>
/// Debug switches. enableMap turns the galaxy map on (GalaxyMap); it is on in every build.
/// </summary>
public static class GameDebug
{
	public static bool enableMap = true;
}
