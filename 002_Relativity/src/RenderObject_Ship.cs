/*
 * Renders a ship as a textured mesh with a solid sphere collider and a DiskHitListener tied to its
 * RelativityObject. Each Update widens the collider as the camera zooms out and orients the ship
 * from its gravity and forwards directions. It then raises the ship by 1.7 times its radius,
 * scales it to its radius and refreshes its glow.
 */
using UnityEngine;

/// <summary>
/// Creates the Render Object for ships given a mesh name (the 3d model to use).
/// </summary>
public class RenderObject_Ship : RenderObject_LoadedMesh
{
	public RenderObject_Ship(RelativityObject obj, string meshName) : base(obj, meshName)
	{
		lastScale = -1;
	}

	/// <summary>
	/// Every graphics level uses the same Tex shader.
	/// </summary>
	protected override Shader LoadShader()
	{
		switch (UserSettings.graphicsLOD)
		{
			case GraphicsLOD.HIGH:
			case GraphicsLOD.MED:
			case GraphicsLOD.LOW:
			default:

				return Resources.Load ("Shaders/Tex") as Shader;
		}
    }

    protected override string TextureName()
    {
        return relativityObject.TextureName;
    }

	public float lastColliderSize = 0f;

	public override void StartRendering()
	{
		NumParticleSystems = 4;
		base.StartRendering();

		SphereCollider sphereCollider = gameObject.AddComponent<SphereCollider>();
		lastColliderSize = 1.5f;
		sphereCollider.radius = lastColliderSize;
		sphereCollider.isTrigger = false;

		// The listener component is added by type name and handed this RelativityObject.
		DiskHitListener hitListener = gameObject.AddComponent("DiskHitListener") as DiskHitListener;
		hitListener.obj = relativityObject;

		lastScale = -1;
	}

	/// <summary>
	/// Picks a collider radius from the camera zoom: above 4 gives 3.0, above 2.5 gives 2.2, and
	/// anything else gives 1.5, so a zoom of 3 gives 2.2. The radius is in the collider's local
	/// space, so the ship's scale multiplies it.
	/// </summary>
	public void UpdateCollider()
	{
		var collider = (SphereCollider)gameObject.GetComponent("SphereCollider");

		var zoom = CameraPan.singleton.cameraZoom;

		var size = 1.5f;
		if (zoom > 4)
		{
			size = 3.0f;
		}
		else if (zoom > 2.5)
		{
			size = 2.2f;
		}

		// Only changes larger than 0.1 are written, and the possible sizes differ by at least 0.7,
		// so every real step gets through.
		if (Mathf.Abs (lastColliderSize - size) > .1f)
		{
			lastColliderSize = size;
			collider.radius = lastColliderSize;
		}
	}
	
	public override void Update()
	{
		base.Update();

		if (gameObject == null)
		{
			return;
		}

		UpdateCollider ();

        Vector3 up = new Vector3(relativityObject.GravityAccel.x, .7f, relativityObject.GravityAccel.y);
        up.Normalize();

        Vector3 forwards = new Vector3(relativityObject.ForwardsDirection.x, 1f, relativityObject.ForwardsDirection.y);
		forwards -= up*Vector3.Dot(forwards,up); forwards.Normalize();
		
		Vector3 right = -Vector3.Cross(forwards,up);right.Normalize();
        
		gameObject.transform.up=up;
        gameObject.transform.right=right;
        gameObject.transform.forward=forwards;
        
        gameObject.transform.position = gameObject.transform.position + new Vector3(0,relativityObject.Radius* 1.7f,0);

        // lastScale is reset to -1 in the constructor and in StartRendering, so the first Update
        // always applies the radius as a uniform scale.
        if (lastScale != relativityObject.Radius)
        {
        	gameObject.transform.localScale = new Vector3 (relativityObject.Radius, relativityObject.Radius, relativityObject.Radius);
			lastScale = relativityObject.Radius;
		}

     	// Owner GOD_ALIEN gets a larger glow, 1.75 against 1.25 for every other owner.
     	if (relativityObject.OwnerGod == God.GOD_ALIEN)
        {
		    UpdateGlow("Textures/Planets/glow_y", 1.75f);
		}
        else
        {
			UpdateGlow("Textures/Planets/glow_y", 1.25f);
		}   
       
	}
}
