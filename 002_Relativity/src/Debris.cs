/// <summary>
/// Space junk: drifts with the well of space-time, is a target for ships' lasers
/// (RelativityObject.InCheckRadius) and is destroyed when it falls onto a planet or star
/// (game.Collision).
/// </summary>
public class Debris : RelativityObject
{
	public Debris()
	{
		Type = ObjectType_Debris;
	}
}
