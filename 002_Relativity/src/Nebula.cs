/*
 * A nebula sprite drawn as a quad with a random position, size and height. SetupRandom takes each
 * random value from the game's shared generator: the position falls inside the min/max rectangle,
 * and the size and height fall within ranges from the graphical settings. UpdateNebula only
 * refreshes the render object.
 */
using UnityEngine;

public class Nebula : RelativityObject {

	// Use this for initialization
	public Nebula()
	{
	
	}
	
	override protected RenderObject CreateRenderObject()
	{
		return new RenderObject_Quad(this);
	}
	
	public void SetupRandom(Vector2 min, Vector2 max, int variety)
	{
		// variety is zero-based, so 0 selects the texture nebula1.
		TextureName = "nebula" + (variety + 1);
		
		float distx = min.x + (float)game.GeneralRandom.NextDouble() * (max.x - min.x);
		float distz = min.y + (float)game.GeneralRandom.NextDouble() * (max.y - min.y);
		
		position = new Vector2(distx, distz);
		float minHt = GameSettings.Graphical().nebulaMinHeight;
		float maxHt = GameSettings.Graphical().nebulaMaxHeight;
		float len = maxHt - minHt;
		
		float minSz = GameSettings.Graphical().nebulaMinSize;
		float maxSz = GameSettings.Graphical().nebulaMaxSize;
		float szlen = maxSz - minSz;

		float sizeVal = minSz + (float)game.GeneralRandom.NextDouble() * szlen;
		
		// The forward vector's length sets the quad's extent, which is twice sizeVal, the same
		// value stored as radius.
		ForwardsDirection = new Vector2( 0, sizeVal * 2.0f);
		
		radius = sizeVal;
		
		height = minHt + (float)game.GeneralRandom.NextDouble() * len;
	}
	
	public void UpdateNebula()
	{
		if (renderObj != null)
			renderObj.Update();
	}
}
