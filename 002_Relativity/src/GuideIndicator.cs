/*
 * A quad with the guidearrow texture that follows an attached object and points either at a target
 * object or along a fixed direction. The two setup methods set the arrow's size from the camera
 * zoom. Each call to UpdateGuideIndicator moves the arrow away from the attached object along that
 * direction, turns it to face the direction, and decays extraDist.
 */
using UnityEngine;

public class GuideIndicator : RelativityObject {

	public RelativityObject attachedTo;
	public RelativityObject aimAt;
	public Vector2 aimDirection;

	// Use this for initialization
	public GuideIndicator()
	{
	
	}
	
	override protected RenderObject CreateRenderObject()
	{
		RenderObject newObj = new RenderObject_Quad(this);
		// This grace distance starts at 100 when the render object is created; SetupAndAttachDir
		// sets it back to 0.
		extraDist = 100.0f;// use this for a grace period after a ship hops away
		return newObj;
	}

	
	public void SetupAndAttach(RelativityObject attach, RelativityObject aim, float sizeZoom, float sizeAdd)
	{
		TextureName = "guidearrow";
		attachedTo = attach;
		aimAt = aim;
		
		// For example, zoom 2, sizeZoom 3 and sizeAdd 1 give a radius of 7 and a forward vector of
		// length 14.
		radius = CameraPan.singleton.cameraZoom * sizeZoom + sizeAdd;
		
		ForwardsDirection = new Vector2( 0, radius * 2.0f);
	}

	public void SetupAndAttachDir(RelativityObject attach, float sizeZoom, float sizeAdd)
	{
		TextureName = "guidearrow";
		attachedTo = attach;
		aimAt = null;
		aimDirection = Vector2.zero;
		
		radius = CameraPan.singleton.cameraZoom * sizeZoom + sizeAdd;
		
		ForwardsDirection = new Vector2( 0, radius * 2.0f);
		
		extraDist = 0;
	}

	
	public void UpdateGuideIndicator()
	{
		if (attachedTo == null)
			return;
		
		float radDist = CameraPan.singleton.cameraZoom * 12.0f + 10.0f;
		Vector2 dir = aimDirection;
		
		if (aimAt != null)
		{
			dir = (aimAt.Position - attachedTo.Position);
			float distance = dir.magnitude;
			// Clamping to the distance to the target keeps the arrow from passing it before
			// extraDist is added.
			if (distance < radDist)
				radDist = distance;
			
			radDist = radDist + extraDist;
		}
		else
		{
			// Without a target, the distance scales with the length of aimDirection, so the zero
			// vector set by SetupAndAttachDir puts the arrow on the attached object.
			radDist *= dir.magnitude;
		}

		dir.Normalize();
		
		position = attachedTo.Position + dir * radDist;
		height = attachedTo.Height;
		
		ForwardsDirection = dir * radius * 2.0f;
		
		// The decay is per call rather than per second: after 100 calls, about 13% of the grace
		// distance remains.
		extraDist *= 0.98f;
		
		if (renderObj != null)
			renderObj.Update();
	}
}
