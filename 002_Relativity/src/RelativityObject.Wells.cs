using UnityEngine;

public abstract partial class RelativityObject
{
	/// <summary>
	/// Object types the ship autopilot steers around that have no ObjectType_* of their own. No
	/// body is made with PATH_GHOST, so it is the next free type id.
	/// </summary>
	public static class OBJECT_TYPE
	{
		public const int PATH_GHOST = ObjectType_RobotBase + 1;
	}

	/// <summary>
	/// This body's well at Pos: the height from GetHeightModifier, and in Gradient the pull toward
	/// the body, Gravity / distance^2 inside LinearRadius and none beyond it, as the pairwise pass
	/// CalculateHeightAndAccel2 applies it; none at the body's own centre, so a body asked about
	/// itself adds only its height. Gradient is always written: callers reuse the vector.
	/// </summary>
	public virtual float GetHeightandGradientModifier(Vector2 Pos, ref Vector2 Gradient, RelativityObject OtherObject = null)
	{
		Vector2 pair = position - Pos;
		float distance = pair.magnitude;

		Gradient = new Vector2(0.0f, 0.0f);

		if (distance > 0.0f && distance < linearRadius)
		{
			Gradient = (gravity / (distance * distance * distance)) * pair;
		}

		return GetHeightModifier(Pos);
	}

	/// <summary>
	/// The well as a projectile feels it. A projectile within the radius plus extraProjectileRadius
	/// of a live body has hit it: the body takes the hit and the projectile is used up.
	/// SpaceTimeWave overrides this, since waves are not hit.
	/// </summary>
	public virtual float GetProjectileHeightandGradientModifier(Vector2 Pos, ref Vector2 Gradient, Projectile OtherObject)
	{
		float height = GetHeightandGradientModifier(Pos, ref Gradient, OtherObject);

		if (fadeOutTime <= 0.0f && (Pos - position).magnitude < radius + extraProjectileRadius)
		{
			HitByProjectile(OtherObject);
			OtherObject.Galaxy.RemoveProjectile(OtherObject);
		}

		return height;
	}
}
