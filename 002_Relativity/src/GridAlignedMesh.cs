using UnityEngine;

/// <summary>
/// Camera-following grid mesh centred on the origin, spanning left/right/up/down square counts
/// around it; subclasses supply grid size, plane height and glow texture names.
/// </summary>
public class GridAlignedMesh
{
	protected float	planeHeight;
	protected Material m_Material;
	protected GameObject m_GameObject;
	protected Mesh m_Mesh0;
	protected Mesh m_Mesh1;
	protected float m_GridSize;
	protected int m_RowsToExclude;
	protected int m_RowsToFade;

	//these are all member variables we use to avoid recreating memory over and over
	protected int xsize;
	protected int zsize;
	protected int NUM_POINTS;
	protected int NUM_LINES;
	protected int NUM_LINE_IDXS;
	protected int NUM_TRIS;
	protected int NUM_TRI_IDXS;

	protected float[] heights;
	protected Vector3[] vertices;
	protected Vector2[] uvs;
	protected int[] triIndices;
	protected Color[] colors;

	protected int m_LeftGridSquares = 19;
	protected int m_RightGridSquares = 19;
	protected int m_UpGridSquares = 22;
	protected int m_DownGridSquares = 5;
	
	public string hiGlowTextureName;
	public string lowGlowTextureName;

	protected GridAlignedMesh()
	{
		planeHeight = 0;
	}

	public int GetLeftGridSquares()
	{
		return m_LeftGridSquares;
	}

	public int GetRightGridSquares()
	{
		return m_RightGridSquares;
	}

	public int GetUpGridSquares()
	{
		return m_UpGridSquares;
	}

	public int GetDownGridSquares()
	{
		return m_DownGridSquares;
	}


	public float GridSize
	{
		set
		{
			m_GridSize = value;
		} 
		get
		{
			return m_GridSize;
		}
	}

	public float PlaneHeight
	{
		set
		{
			planeHeight = value;
		}
		get
		{
			return planeHeight;
		}
	}

	public int Xsize
	{
		get
		{
			return xsize;
		}
	}

	public GameObject gameObject
	{
		get
		{
			return m_GameObject;
		}
	}

	public void InitGridMesh()
	{
		// Creates the GameObject and two meshes; LoadMaterial must run first, so the texture name
		// fields need setting before this call.
		m_GameObject = new GameObject("Continuum");
		
		//we need to attach two components
		//mesh filter for our mesh
		m_GameObject.AddComponent("MeshFilter");
		
		//mesh renderer to do the rendering
		m_GameObject.AddComponent("MeshRenderer");
		
		//lets setup x references and get direct pointers
		MeshFilter mf = (MeshFilter)m_GameObject.GetComponent("MeshFilter");
		MeshRenderer mr = (MeshRenderer)m_GameObject.GetComponent("MeshRenderer");
		
		//load the shader
		LoadMaterial();
		
		//assign the shader to the renderer component
		mr.renderer.material = m_Material;
		
		//get reference to the mesh, going direct for double-buffered
		m_Mesh0 = mf.mesh;
		// Second mesh is built with the same layout as the filter's mesh, but only m_Mesh0 is
		// attached to the renderer here.
		m_Mesh1 = new Mesh();
				
		ResetMesh();
	}
	
	//will resize the planeMesh to match the size settings, for spec changes
	protected void ResetMesh()
	{
		// record the values of width and length of the grid, and afterwards calculate the number of indices and vertices needed for a grid of that size
		// there is surely a faster way to do this but we want to do it once in initalization to make sure we don't waste memory and vertex count when not needed
		xsize = m_LeftGridSquares + m_RightGridSquares + 1;
		zsize = m_UpGridSquares + m_DownGridSquares + 1;
		NUM_POINTS = xsize * zsize; //one vertex for each intersection of line in grid.
		NUM_LINES = 2 * xsize * zsize - xsize - zsize; //each square has 2 lines down from vertex, 2 right, border squares are missing one.
		NUM_LINE_IDXS = 2 * NUM_LINES; //each line is two vertex indices
		NUM_TRIS = 2 * (xsize - 1) * (zsize - 1); //2 tris per square
		NUM_TRI_IDXS = 3 * NUM_TRIS; //each tri is 3 vertex indices
		 
		heights = new float[NUM_POINTS];
		vertices = new Vector3[NUM_POINTS];
		uvs = new Vector2[NUM_POINTS];
		triIndices = new int[NUM_TRI_IDXS];
		
		//lets create the first mesh
		BuildMesh(m_Mesh0);
		//now the second mesh
		BuildMesh(m_Mesh1);
	}
	
	public Transform GetTransform()
	{
		return m_GameObject.transform;
	}
	
	/// <summary>
	/// Projects the camera's top, centre and bottom view rays onto the y = 0 plane to find how many
	/// squares are needed to cover the view.
	/// </summary>
	private void ComputeRequiredGridSize(out int upSquares, out int downSquares, out int sideSquares)
	{
		Vector3 cameraWorldPos = Camera.main.transform.position;
		Quaternion cameraWorldRot = Camera.main.transform.rotation;
		float fovOver2 = Camera.main.fov/2.0f;
		
		Vector3 worldCornerFar = cameraWorldRot * Quaternion.AngleAxis( fovOver2, Vector3.right ) * Vector3.forward;
		// Scales the ray so its y equals minus the camera height, i.e. until it hits y = 0; this
		// needs the ray to point downward, otherwise y is zero or flips the sign.
		worldCornerFar *= (-cameraWorldPos.y/worldCornerFar.y);
		Vector3 worldCornerCentre = cameraWorldRot * Vector3.forward;
		worldCornerCentre *= (-cameraWorldPos.y/worldCornerCentre.y);
		
		Vector3 worldCornerNear = cameraWorldRot * Quaternion.AngleAxis( -fovOver2, Vector3.right ) * Vector3.forward;
		worldCornerNear *= (-cameraWorldPos.y/worldCornerNear.y);
		
		float hFov = Camera.main.fieldOfView * Mathf.Deg2Rad;
		// Converts the vertical field of view into the horizontal one using the aspect ratio.
		float wFOV = 2 * Mathf.Atan ( Mathf.Tan (hFov / 2) * Camera.main.aspect );
		float longHalfLegFOV = wFOV / 2;
		
		float bottomSize = worldCornerNear.magnitude;
		
		float longHalfLegLength = bottomSize / Mathf.Cos(-longHalfLegFOV);
		
		float sideLength = Mathf.Sqrt(longHalfLegLength*longHalfLegLength - bottomSize*bottomSize);
		
		sideSquares = Mathf.RoundToInt(sideLength / m_GridSize);
		
		upSquares = Mathf.RoundToInt(Mathf.Abs(worldCornerNear.z - worldCornerCentre.z) / m_GridSize);
		
		downSquares = Mathf.RoundToInt(Mathf.Abs(worldCornerFar.z - worldCornerCentre.z) / m_GridSize) ;
	}
	
	protected void UpdateLOD(int extraUp, int extraDown)
	{
		bool bDidUpdate = false;
		
		int iUp;
		int iDown;
		int iSide;
		ComputeRequiredGridSize(out iUp, out iDown, out iSide);
		iDown += extraDown;
		iUp += extraUp;
		// Left is always set equal to right, so only the right count is compared.
		if (iUp != m_UpGridSquares ||
		    iSide != m_RightGridSquares ||
		    iDown != m_DownGridSquares)
		{
			//do resize
			m_UpGridSquares = iUp;
			m_DownGridSquares = iDown;
			m_RightGridSquares = iSide;
			m_LeftGridSquares = iSide;
			bDidUpdate = true;
		}
		
		if (bDidUpdate)
		{
			ResetMesh();
		}
	}
	
	public void Disable()
	{
		if (m_GameObject != null)
		{
			GameObject.Destroy(m_GameObject);
			m_GameObject = null;
			m_Mesh0 = null;
			m_Mesh1 = null;
		}
		m_Material = null;
	}
	
	/// <summary>
	/// Triangles and vertices are fully rebuilt from xsize and zsize, so those must already match
	/// the square counts.
	/// </summary>
	protected void BuildMesh(Mesh mesh)
	{
		for (int i = 0; i < NUM_POINTS; i++)
		{
			vertices[i] = new Vector3(0,0,0);
		}
		
		int t = 0;
		int[] c = new int[4];
		for (int iz = 0; iz < zsize - 1; iz++)
		{
			for (int ix = 0; ix < xsize - 1; ix++)
			{
				c[0] = xsize * iz + ix;
				c[1] = xsize * iz + ix + 1;
				c[2] = xsize * (iz + 1) + ix;
				c[3] = xsize * (iz + 1) + ix + 1;
				
				// Two triangles per square: (c2, c1, c0) and (c2, c3, c1), both keeping the same
				// winding order.
				triIndices[t++] = c[2];
				triIndices[t++] = c[1];
				triIndices[t++] = c[0];
				
				triIndices[t++] = c[2];
				triIndices[t++] = c[3];
				triIndices[t++] = c[1];
			}
		}
		
		float u = 0f;
		float v = 1f;

		// Vertex index maps row iz in [-up, down] and column ix in [-left, right] onto 0-based
		// rows of xsize; for example ix = -left, iz = -up gives index 0.
		for (int iz = -m_UpGridSquares; iz <= m_DownGridSquares; iz++)
		{
			float vz = (float)iz * m_GridSize;
			
			for (int ix = -m_LeftGridSquares; ix <= m_RightGridSquares; ix++)
			{
				Vector3 pos = new Vector3((float)ix * m_GridSize, 0, vz );
				
				int idx = ix + m_LeftGridSquares + (iz + m_UpGridSquares) * xsize;
				vertices[idx] = pos;
				uvs[idx] = new Vector2(u, v);
				// UV toggles between 0 and 1 on every vertex and every row, so each square spans
				// the full texture once.
				if (v > 0.5f)
				{
					v = 0f;
				}
				else
				{
					v = 1f;
				}
			}
			
			if (u > 0.5f)
			{
				u = 0f;
			}
			else
			{
				u = 1f;
			}
			
			// Flipping v again at the end of a row keeps the pattern consistent when xsize is odd.
			if (v > 0.5f)
			{
				v = 0f;
			}
			else
			{
				v = 1f;
			}
		}
		
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.triangles = triIndices;
		
		colors = new Color[NUM_POINTS];
		for (int i = 0; i < NUM_POINTS; i++)
		{
			colors[i] = UnityEngine.Color.white;
		}
		
		mesh.colors = colors;
		mesh.RecalculateBounds();
	}
	
	/// <summary>
	/// Snaps the camera look-at to the nearest grid line; with grid size 350, x = 520 rounds to
	/// 1.49 -&gt; 1 -&gt; 350.
	/// </summary>
	protected void ComputeGridCentre(out float x, out float z)
	{
		x = game.TheCamera.CameraLookAt.x;
		x /= m_GridSize;
		x = Mathf.Round(x);
		x *= m_GridSize;
		
		z = game.TheCamera.CameraLookAt.z;
		z /= m_GridSize;
		z = Mathf.Round(z);
		z *= m_GridSize;
	}

	/* computes the difference between the gridlines and the camera lookat */
	protected void ComputeGridDiffs(out float diffx, out float diffz)
	{
		float x = game.TheCamera.CameraLookAt.x;
		x /= m_GridSize;
		float roundx = Mathf.Round(x);

		float z = game.TheCamera.CameraLookAt.z;
		z /= m_GridSize;
		float roundz = Mathf.Round(z);
		
		// Fractional offset from the nearest line, shifted into [0, 1]; for example x/size = 1.3
		// gives 0.3 + 0.5 = 0.8.
		diffx = x - roundx;
		diffx = diffx + 0.5f;

		diffz = z - roundz;
		diffz = diffz + 0.5f;
	}
	
	/// <summary>
	/// On any missing shader or texture, logs an error and leaves m_Material null, which then
	/// reaches the renderer.
	/// </summary>
	protected bool LoadMaterial()
	{
		//first load the shader and texture
		Shader lowShader = Resources.Load("Shaders/ContinuumShaderLowSpec") as Shader;
		
		if (lowShader != null)
		{
			m_Material = new Material(lowShader);			
			Texture lowTexture = (Texture)Resources.Load(lowGlowTextureName);
			Texture hiTexture = (Texture)Resources.Load(hiGlowTextureName);
			if (m_Material != null && lowTexture != null && hiTexture != null )
			{
				m_Material.SetTexture("_LowGlow", lowTexture );  
				m_Material.SetTexture("_HighGlow", hiTexture );
				return true;
			}
		}
		
		Debug.LogError("Error creating continuum material");
		m_Material = null;
		return false;
	}
}
