/*
 * Draws a flat plane mesh for a RelativityObject and orients it each frame from the object's
 * gravity and forwards directions. It is stretched to twice the object's radius across and to the
 * length of its forwards vector.
 */
using UnityEngine;

/// <summary>
/// The Render Object for the Quad Geometry.
/// </summary>
public class RenderObject_Quad : RenderObject_LoadedMesh
{
	private float lastLength;
	private float lastWidth;

	public RenderObject_Quad(RelativityObject obj) : base(obj, MeshName())
	{
		lastLength = -1;
		lastWidth = -1;
	}

	private static string MeshName()
	{
		return "Models/plane";
	}
	
	protected override Shader LoadShader()
	{
		switch (UserSettings.graphicsLOD)
        {
			case GraphicsLOD.HIGH:
			case GraphicsLOD.MED:
			case GraphicsLOD.LOW:
				
				break;
		}

		if ( relativityObject.Height < -50)
		{
			return Resources.Load("Shaders/TexAlphaColor2000") as Shader;
		}
        
        else
		{
			return Resources.Load("Shaders/TexAlphaColor") as Shader;
		}
	}

	public override void StartRendering()
	{
		meshName = MeshName();
		base.StartRendering();

		lastLength = -1;
		lastWidth = -1;
	}
	
	public override void Update()
	{
		base.Update();

		if (gameObject == null)
		{
			return;
		}

		Vector3 up = new Vector3(relativityObject.GravityAccel.x, .7f, relativityObject.GravityAccel.y); up.Normalize();
		Vector3 forwards = new Vector3(relativityObject.ForwardsDirection.x, 1f, relativityObject.ForwardsDirection.y); forwards -= up*Vector3.Dot(forwards,up); forwards.Normalize();
		Vector3 right = -Vector3.Cross(forwards, up); right.Normalize();

		// LookAt aims the quad's local z axis along up and uses forwards as its up hint, so the
		// local y axis, which carries the length scale, lies along the forwards direction.
		gameObject.transform.LookAt(gameObject.transform.position + up, forwards);

		// Set the width/length of the quad
		float length = relativityObject.ForwardsDirection.magnitude;
		// Both caches start at -1, so the first Update writes the scale. Example: Radius 3 and a
		// forwards vector of length 10 give a scale of (6, 10, 1).
		if (lastWidth != relativityObject.Radius || length != lastLength)
		{
			gameObject.transform.localScale = new Vector3(2*relativityObject.Radius, length, 1.0f);
			
			lastWidth = relativityObject.Radius;
			lastLength = length;
		}
	}
}
