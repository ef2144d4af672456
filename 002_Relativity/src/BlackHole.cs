/// <summary>
/// The black hole CreateGalaxy puts at the centre of every galaxy. It keeps its place; ships that
/// reach it burn up (game.Collision).
/// </summary>
public class BlackHole : RelativityObject
{
	public BlackHole()
	{
		Type = ObjectType_BlackHole;
		IsFixed = true;
	}
}
