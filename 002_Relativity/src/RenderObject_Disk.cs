/*
 * Draws an object as a procedurally built disk, a short cylinder with a top cap and sides, plus a
 * sphere collider and a DiskHitListener that points back at the object. StartRendering adds the
 * components, builds a material from the object's texture, and fills the mesh. Each Update tilts
 * the disk toward the object's gravity, turns it toward its forward direction, places it, and
 * rescales it when the radius changes. StopRendering also destroys the mesh and material it
 * created.
 */
using UnityEngine;

public class RenderObject_Disk : RenderObject
{
	/// <summary>
	/// With 20 ring points there are 40 vertices and 18 top-fan triangles plus 40 side triangles,
	/// 58 in all, giving 174 indices.
	/// </summary>
	protected const int NUM_CIRCLE_POINTS = 20;
	protected const int NUM_POINTS = NUM_CIRCLE_POINTS*2;
	protected const int NUM_TRIS = (NUM_CIRCLE_POINTS-2) + NUM_CIRCLE_POINTS*2;
	protected const int NUM_TRI_IDXS = NUM_TRIS*3;
	
	private Vector3[] vertices = new Vector3[NUM_POINTS];
	private Vector2[] uvs = new Vector2[NUM_POINTS];
	private int[] triIndices = new int[NUM_TRI_IDXS];
	
	private Material m_Material = null;
	private Mesh m_Mesh = null;
	private float lastScale;
	private float height = 0.2f;
	
	public RenderObject_Disk(RelativityObject obj, float height = 0.2f) : base(obj)
	{
		// Starting at -1 makes the first Update's comparison fail so the radius scale gets
		// applied.
		lastScale = -1.0f;
		this.height = height;
	}

	public override void StartRendering()
	{
		base.StartRendering();
		
		gameObject.name = "Disk";
		
		// The components are added by type name, and the casts below depend on these names
		// matching the types.
		gameObject.AddComponent("MeshFilter");
		gameObject.AddComponent("MeshRenderer");
		gameObject.AddComponent("SphereCollider");
		gameObject.AddComponent("DiskHitListener");
		
		MeshFilter meshFilter = (MeshFilter)gameObject.GetComponent("MeshFilter");
		MeshRenderer renderer = (MeshRenderer)gameObject.GetComponent("MeshRenderer");
		renderer.castShadows = false;
		renderer.receiveShadows = false;
		SphereCollider collider = (SphereCollider)gameObject.GetComponent("SphereCollider");
		DiskHitListener hitListener = (DiskHitListener)gameObject.GetComponent("DiskHitListener");
		hitListener.obj = relativityObject;
		
		string texName = "Textures/" + relativityObject.TextureName;
		LoadMaterial(texName);
		
		gameObject.renderer.material = m_Material;
		// Reading MeshFilter.mesh gives this object its own mesh instance, which StopRendering
		// destroys explicitly.
		m_Mesh = meshFilter.mesh;
		BuildMesh();
		
		collider.radius = 1.0f;
		collider.isTrigger = false;
	}
	
	private void LoadMaterial(string texName)
	{
		Shader zShader = (Shader)Resources.Load("Shaders/Tex");
		if (zShader != null)
		{
			Texture tex = (Texture)Resources.Load(texName);
			if (tex != null)
			{
				m_Material = new Material(zShader);
				m_Material.mainTexture = tex;
			}
			else
			{
				Debug.LogError("Error loading disk texture " + texName);
			}
		}
		else
		{
			Debug.LogError("Error loading HUDShader");
		}
	}
	
	public override void StopRendering()
	{
		base.StopRendering ();
		GameObject.Destroy(m_Mesh);
		GameObject.Destroy(m_Material);
		m_Mesh = null;
		m_Material = null;
	}
	
	public override void Update()
	{
		base.Update();
		
		if (gameObject == null)
			return;
		
		// The 2D position maps to world x and z, and world y is Height plus 0.5.
		Vector3 objectPos = new Vector3(relativityObject.Position.x, relativityObject.Height+0.5f, relativityObject.Position.y);
		// Up leans toward the gravity acceleration against a fixed vertical part of 0.7. For
		// example, acceleration (0.7, 0) gives up of about (0.707, 0.707, 0).
		Vector3 up = new Vector3(relativityObject.GravityAccel.x, 0.7f, relativityObject.GravityAccel.y);
		up.Normalize();
		
		Vector3 forward = new Vector3(relativityObject.ForwardsDirection.x, 1.0f, relativityObject.ForwardsDirection.y);
		forward -= up*Vector3.Dot(forward,up);	// Make sure forward is orthogonal to up
		forward.Normalize();	// forward is no longer a normal, so renormalize
		
		Vector3 right = -Vector3.Cross(forward,up);
		right.Normalize();
		
		gameObject.transform.up = up;
		gameObject.transform.right = right;
		// LookAt sets the final rotation from forward and up. It looks from the current position,
		// so setting the position afterward does not change the orientation.
		gameObject.transform.LookAt(gameObject.transform.position + forward, up);
		gameObject.transform.position = objectPos;
		
		if (lastScale != relativityObject.Radius)
		{
			gameObject.transform.localScale = new Vector3(relativityObject.Radius, relativityObject.Radius, relativityObject.Radius);
			lastScale = relativityObject.Radius;			
		}
	}

	private void BuildMesh()
	{
		// here is our UV coordinates
		for(int i = 0; i < NUM_CIRCLE_POINTS; i++)
		{
			// 6.28318 approximates 2π, so the points are spaced 18 degrees apart.
			float angle = 6.28318f*i/(float)NUM_CIRCLE_POINTS;
			float x = Mathf.Cos(angle);
			float z = Mathf.Sin(angle);
			
    	    vertices[i] = new Vector3(x*1.0f, height, z*1.0f); // top vertices
			vertices[i+NUM_CIRCLE_POINTS] = new Vector3(x*1.0f, -height, z*1.0f); // bottom vertices
			
      		// Maps the unit circle into the 0 to 1 texture square; the top and bottom rings share
      		// the same UVs.
      		uvs[i] = new Vector2(0.5f*x+0.5f, 0.5f*z+0.5f);
      		uvs[i+NUM_CIRCLE_POINTS] = new Vector2(0.5f*x+0.5f, 0.5f*z+0.5f);
		}
		
		//Triangle List
		// draw the top of the cylinder
		int tri = 0;
		// Fans from top vertex 0, giving (0,2,1), (0,3,2) and so on up to (0,19,18).
		for(int triNum = 0; triNum < NUM_CIRCLE_POINTS-2; triNum++) //two less for a triangle fan.
		{
			triIndices[tri] = 0;						tri++;
			triIndices[tri] = triNum + 2;				tri++;
			triIndices[tri] = triNum + 1;				tri++;
		}
		
		for(int triNum = 0; triNum < NUM_CIRCLE_POINTS; triNum++)
		{
			// Wraps the last ring point back to 0 so the side closes.
			int nextNum = triNum+1;
			if (nextNum >= NUM_CIRCLE_POINTS)
				nextNum = 0;
			
    	    //counter clockwise
    	    triIndices[tri] = triNum + NUM_CIRCLE_POINTS;		tri++;
    	    triIndices[tri] = triNum;							tri++;
    	    triIndices[tri] = nextNum + NUM_CIRCLE_POINTS;		tri++;

    	    triIndices[tri] = triNum;							tri++;
    	    triIndices[tri] = nextNum;							tri++;
    	    triIndices[tri] = nextNum + NUM_CIRCLE_POINTS;		tri++;
		}
		
		m_Mesh.Clear();
		m_Mesh.vertices = vertices;
		m_Mesh.uv = uvs;
		m_Mesh.triangles = triIndices;
		Color[] colors = new Color[NUM_POINTS];
		for (int idx = 0; idx < NUM_POINTS; ++idx)
			colors[idx] = Color.white;
		m_Mesh.colors = colors;
		// Bounds are recomputed after the vertices are replaced so culling uses the new shape.
		m_Mesh.RecalculateBounds();
	}
}
