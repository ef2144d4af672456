/// <summary>
/// What happens when two heavy bodies touch. RelativityObject.CalculateHeightAndAccel2 calls
/// Collision once for each pair whose radii overlap, in list order, so each case is tried both
/// ways round. Pairs not named here pass through each other: waves act through the height of
/// space-time, and wormholes calm waves through SpaceTimeWave.InCheckRadius.
/// </summary>
public partial class game
{
	public static void Collision(RelativityObject a, RelativityObject b)
	{
		// A body fading out has already left play.
		if (a.FadeOutTime > 0.0f || b.FadeOutTime > 0.0f)
		{
			return;
		}

		if (!Hit(a, b))
		{
			Hit(b, a);
		}
	}

	/// <summary>
	/// obj meets other: a ship lands on, settles, attacks or burns up on a planet, and burns up in
	/// a star or the black hole; debris is destroyed on them; a wormhole carries a ship or debris to
	/// its other end. Returns false when obj has nothing to do with other.
	/// </summary>
	private static bool Hit(RelativityObject obj, RelativityObject other)
	{
		bool intoBody = other.Type == RelativityObject.ObjectType_Planet ||
			other.Type == RelativityObject.ObjectType_Star ||
			other.Type == RelativityObject.ObjectType_BlackHole;

		if (obj.Type == RelativityObject.ObjectType_Ship && intoBody)
		{
			if (other.Type == RelativityObject.ObjectType_Planet)
			{
				((Ship)obj).PlanetCollision((Planet)other);
			}
			else
			{
				((Ship)obj).BurnUp(null);
			}
			return true;
		}

		if (obj.Type == RelativityObject.ObjectType_Debris && intoBody)
		{
			obj.Destroy(true);
			return true;
		}

		if (obj.Type == RelativityObject.ObjectType_Wormhole &&
			(other.Type == RelativityObject.ObjectType_Ship || other.Type == RelativityObject.ObjectType_Debris))
		{
			((Wormhole)obj).HitObject(other);
			return true;
		}

		return false;
	}
}
