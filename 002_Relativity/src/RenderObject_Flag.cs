/*
 * Renders a flag model through the loaded-mesh base. The texture depends on which god owns the
 * object and the shader on the graphics LOD. Each Update stands the flag upright, leaning toward
 * gravity, and scales it by the radius times flagScale.
 */
using UnityEngine;

public class RenderObject_Flag : RenderObject_LoadedMesh
{
	public Vector3 flagScale = new Vector3(0.8f, 0.8f, 0.8f);
	
	public RenderObject_Flag(RelativityObject obj) : base(obj, "Models/Flag") {
		lastScale = -1.0f;
	}
	
	protected override Shader LoadShader()
	{
		// MED uses DiffAmbTex; LOW and every other level, HIGH included, fall to the default Tex.
		switch (UserSettings.graphicsLOD)
		{
		case GraphicsLOD.MED: return Resources.Load("Shaders/DiffAmbTex") as Shader;
		case GraphicsLOD.LOW: default: return Resources.Load("Shaders/Tex") as Shader;
		}
	}
	
	public override void StartRendering()
	{
		meshName = "Models/Flag";
		base.StartRendering();
		
		// The restart creates a new GameObject, so resetting lastScale makes the next Update apply
		// the scale again.
		lastScale = -1.0f;
	}
	
	protected override string TextureName()
	{
		if (relativityObject.OwnerGod == God.GOD_ALIEN)
			return "Textures/squishflag";
		else
			return "Textures/toodflag";
	}
	
	public override void Update()
	{
		base.Update();
		
		if (gameObject == null)
			return;
		
		Vector3 objectPos = new Vector3(relativityObject.Position.x, relativityObject.Height+0.5f, relativityObject.Position.y);
		Vector3 up = new Vector3(relativityObject.GravityAccel.x, 0.7f, relativityObject.GravityAccel.y);
		up.Normalize();
		
		// Uses a fixed world +z, projected onto the plane perpendicular to up, so the flag ignores
		// the object's heading.
		Vector3 forward = new Vector3(0, 0, 1.0f);
		forward -= up*Vector3.Dot(forward,up);	// Make sure forward is orthogonal to up
		forward.Normalize();	// forward is no longer a normal, so renormalize
		
		Vector3 right = -Vector3.Cross(forward,up);
		right.Normalize();
		
		gameObject.transform.up = up;
		gameObject.transform.right = right;
		gameObject.transform.LookAt(gameObject.transform.position + forward, up);
		gameObject.transform.position = objectPos;
		
		if (lastScale != relativityObject.Radius)
		{
			// For example, radius 2 with the default flagScale gives 1.6 on each axis.
			gameObject.transform.localScale = new Vector3(flagScale.x*relativityObject.Radius, flagScale.y*relativityObject.Radius, flagScale.z*relativityObject.Radius);
			lastScale = relativityObject.Radius;			
		}
	}
}
