/*
 * Builds one large textured quad that spans the galaxy as a backdrop at planeHeight. InitGridMesh
 * must run after squareSize and additionalSize are set, because the texture scale and the mesh
 * corners both read them. It creates the object, assigns the material, builds the mesh and then
 * positions the object. The texture variant cycles with the level number, and Disable destroys the
 * object.
 */
using UnityEngine;

public class NebulaPlane
{
	public float	planeHeight;
	public GameObject gameObject;
	public float squareSize;
	public float additionalSize;

	public NebulaPlane()
	{
		planeHeight = -100;
	}
	
	public void InitGridMesh()
	{
		gameObject = new GameObject("Nebula");
		
		//we need to attach two components
		//mesh filter for our mesh
		gameObject.AddComponent("MeshFilter");
		
		//mesh renderer to do the rendering
		gameObject.AddComponent("MeshRenderer");
		
		gameObject.renderer.material = LoadMaterial();
		
		BuildMesh();
		
		gameObject.transform.position = new Vector3( 0, planeHeight, 0);
	}
	
	private string textureName
	{
		get
		{
			// The levels cycle through three textures: levels 0, 3 and 6 use nebula_0, and level 4
			// uses nebula_1.
			int variant = game.CurrentFlowController.GetLevel() % 3;
			return "Parallax/nebula_" + variant;
		}
	}

	protected Material LoadMaterial()
	{
		//first load the shader and texture
		Shader lowShader = Resources.Load("Shaders/ContinuumShaderLowSpec") as Shader;
		
		if (lowShader != null)
		{
			Material material = new Material(lowShader);
			Texture texture = (Texture)Resources.Load(textureName );
			
			// A missing texture returns null without the error log below.
			if (material != null && texture != null)
			{
				material.SetTexture("_LowGlow", texture );
				
				// The scale sets how often the texture repeats across the galaxy's x extent: a
				// width of 4000, an additionalSize of 500 and a squareSize of 1000 give 5.
				float scale = ( Mathf.Abs((game.TheGalaxy.BottomCorner - game.TheGalaxy.TopCorner).x ) + additionalSize * 2.0f)/squareSize;
				Matrix4x4 scaleMatrix = Matrix4x4.Scale(new Vector3(scale, scale, scale));
				material.SetMatrix("_TextureMatrix", scaleMatrix );
				
				return material;
			}
			else
				return null;
		}
		
		Debug.LogError("Error creating continuum material");
		return null;
	}
	
	protected void BuildMesh()
	{
		MeshFilter filter = gameObject.GetComponent<MeshFilter>();
		// When this check fails, the mesh stays empty, but InitGridMesh still places the object.
		if (filter == null || filter.mesh == null)
		{
			Debug.LogError("MeshFilter component not attached");
			return;
		}
			
		Vector2 gridstart = (game.TheGalaxy.BottomCorner);
		Vector2 gridend = game.TheGalaxy.TopCorner;
			
		// The corners are pulled inward by additionalSize on both axes.
		gridstart = gridstart + new Vector2(additionalSize, additionalSize);
		gridend = gridend - new Vector2(additionalSize, additionalSize);
			
		Vector3[] verts = new Vector3[4];
		verts[0] = new Vector3( gridstart.x, 0, gridstart.y);
		verts[1] = new Vector3( gridstart.x, 0, gridend.y);
		verts[2] = new Vector3( gridend.x, 0, gridstart.y);
		verts[3] = new Vector3( gridend.x, 0, gridend.y);
		
		Vector2[] uvs = new Vector2[4];
		// uvs[1] is (1,0) while verts[1] differs from verts[0] only in z, so u follows z and v
		// follows x.
		uvs[0] = new Vector2(0, 0);
		uvs[1] = new Vector2(1, 0);
		uvs[2] = new Vector2(0, 1);
		uvs[3] = new Vector2(1, 1);
		
		Color[] colors = new Color[4];
		for (int i = 0; i < 4; i++)
		{
			colors[i] = UnityEngine.Color.white;
		}
		
		// The two triangles share the diagonal from verts[1] to verts[2] and together cover the
		// rectangle.
		int[] triIndices = new int[6];
		triIndices[0] = 0;
		triIndices[1] = 1;
		triIndices[2] = 2;
		
		triIndices[3] = 2;
		triIndices[4] = 1;
		triIndices[5] = 3;
		
		Mesh mesh = filter.mesh;
		mesh.Clear();
		mesh.vertices = verts;
		mesh.uv = uvs;
		mesh.triangles = triIndices;
		mesh.colors = colors;
		mesh.RecalculateBounds();
	}
	
	
	public void Disable()
	{
		if (gameObject != null)
		{
			GameObject.Destroy(gameObject);
			gameObject = null;
		}
	}
}
