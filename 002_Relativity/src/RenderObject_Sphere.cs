/*
 * Renders a planet as a sphere mesh and shader chosen by the graphics level, from a high-detail
 * mesh with specular lighting down to a low-detail mesh with a plain texture. Each Update rebuilds
 * its orientation from the gravity and forwards directions, facing opposite to forwards, and adds
 * an optional fixed random tilt. It then raises the sphere by 0.7 of its radius and scales it to
 * twice its radius.
 */
using UnityEngine;

/// <summary>
/// Creates the Render Object for planets as a sphere mesh chosen by the graphics quality.
/// </summary>
public class RenderObject_Sphere : RenderObject_LoadedMesh
{
	/// <summary>
	/// Axis and angle of a per-planet tilt; both stay zero, and no tilt is applied, until
	/// SetupRandomRotationOffset is called.
	/// </summary>
	public Vector3 rotationalOffsetAxis = new Vector3(0f,0f,0f);
	public float rotationalOffsetAmount = 0f;

	public RenderObject_Sphere(RelativityObject obj) : base(obj, SphereMeshName())
	{
		lastScale = -1f;

		rotationalOffsetAxis = new Vector3(0f,0f,0f);
		rotationalOffsetAmount = 0f;
	}

	private static string SphereMeshName()
	{
		switch (UserSettings.graphicsLOD)
		{
			case GraphicsLOD.HIGH:
				return "Models/SphereHigh";

			case GraphicsLOD.MED:
				return "Models/SphereMed";

			case GraphicsLOD.LOW:
			default:
				return "Models/SphereLow";
		}
	}
	
	protected override Shader LoadShader()
	{
		switch (UserSettings.graphicsLOD)
		{
			case GraphicsLOD.HIGH:
				return Resources.Load ("Shaders/DiffAmbSpecTex") as Shader;

			case GraphicsLOD.MED:
				return Resources.Load ("Shaders/DiffAmbTex") as Shader;
				
			case GraphicsLOD.LOW:
				return Resources.Load ("Shaders/Tex") as Shader;
				
			default:
				return Resources.Load ("Shaders/Tex") as Shader;
				
		}
	}
	
	/// <summary>
	/// Draws an angle uniformly from [0, 2π) to build a horizontal unit axis (cos, 0, sin), then a
	/// tilt amount in [0, π), both from the game's general random source.
	/// </summary>
	public void SetupRandomRotationOffset() {
		var angle = (float)game.GeneralRandom.NextDouble()*Mathf.PI*2f;

		var offsetX = Mathf.Cos (angle);
		var offsetZ = Mathf.Sin (angle);
		rotationalOffsetAxis = new Vector3 (offsetX, 0f, offsetZ);

		rotationalOffsetAmount = (float)game.GeneralRandom.NextDouble()*Mathf.PI;
	}

	public override void StartRendering()
	{
		// The mesh name is chosen again here so that a change of graphics level since construction
		// is picked up when rendering restarts.
		meshName = SphereMeshName();
		base.StartRendering();
		lastScale = -1;
	}
	
	public override void Update()
	{
		base.Update();

		if (gameObject == null)
		{
			return;
		}
		
		Vector3 position = new Vector3(relativityObject.Position.x, relativityObject.Height + .5f, relativityObject.Position.y);
		
		// Set up the rotation so that the sphere is facing along the disk, and is rotated in the right place.
		
        Vector3 up = new Vector3(relativityObject.GravityAccel.x, .7f, relativityObject.GravityAccel.y);
        
        up.Normalize();
        
		Vector3 forwards = new Vector3(relativityObject.ForwardsDirection.x, 1f, relativityObject.ForwardsDirection.y);

		forwards -= up*Vector3.Dot(forwards,up);

		forwards.Normalize();

		Vector3 right = -Vector3.Cross(forwards,up);
        
        right.Normalize();

		gameObject.transform.up = up;
        
        gameObject.transform.right = right;
        
        gameObject.transform.forward = -forwards;

		// random offset
		if (rotationalOffsetAmount > .01f) {
			gameObject.transform.RotateAround (rotationalOffsetAxis, rotationalOffsetAmount);
		}

        gameObject.transform.position = position + new Vector3(0,relativityObject.Radius*.7f,0);

        // Example: Radius 1.5 gives a scale of 3 on each axis and, above, a lift of 1.05.
        if (lastScale != relativityObject.Radius)
        {
            gameObject.transform.localScale = new Vector3 (2*relativityObject.Radius, 2*relativityObject.Radius, 2*relativityObject.Radius);
            
            lastScale = relativityObject.Radius;
        }
	}
}
