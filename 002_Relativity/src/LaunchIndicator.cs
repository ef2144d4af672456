/*
 * A quad with the launcharrows texture, sized from the attached object's radius. Each update
 * copies that object's position and height and refreshes the render object; nothing happens once
 * attachedTo is null.
 */
using UnityEngine;

public class LaunchIndicator : RelativityObject {

	public RelativityObject attachedTo;

	// Use this for initialization
	public LaunchIndicator()
	{
	
	}
	
	override protected RenderObject CreateRenderObject()
	{
		return new RenderObject_Quad(this);
	}

	
	public void SetupAndAttach(RelativityObject attach, float sizeM, float sizeAdd)
	{
		TextureName = "launcharrows";
		attachedTo = attach;
		
		radius = attach.Radius * sizeM + sizeAdd;
		
		ForwardsDirection = new Vector2( 0, radius * 2.0f);
	}
	
	public void UpdateLaunchIndicator()
	{
		if (attachedTo == null)
			return;
		
		position = attachedTo.Position;
		height = attachedTo.Height;
		
		if (renderObj != null)
			renderObj.Update();
	}
}
