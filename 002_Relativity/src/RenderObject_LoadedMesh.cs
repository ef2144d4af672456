/*
 * Renders an object by instantiating the Resources prefab named by meshName and giving its
 * MeshRenderer a new material. The material combines the overridable LoadShader, the overridable
 * TextureName and the base color. Shadows are on only at HIGH LOD, and Update moves the object to
 * its position each frame.
 */
using UnityEngine;

public class RenderObject_LoadedMesh : RenderObject
{
	protected float lastScale;

	public string meshName = null;
	
	public RenderObject_LoadedMesh(RelativityObject obj, string meshName) : base(obj)
	{
		// An empty or null name is only logged; construction still completes.
		if (meshName == null || meshName.Length == 0)
		{
			Debug.LogError("RenderObject_LoadedMesh: meshName is null");
		}
		this.meshName = meshName;
	}
	
	public override GameObject CreateGameObject()
	{
		return GameObject.Instantiate( Resources.Load(meshName)) as GameObject;
	}
	
	protected virtual string TextureName()
	{
		return "Textures/" + relativityObject.TextureName;
	}
	
	public override void StartRendering()
	{
		// Start rendering - make sure we load and apply our textures
		base.StartRendering();
		gameObject.name = meshName;
		
		// The prefab root must carry a MeshRenderer.
		MeshRenderer renderer = (MeshRenderer)gameObject.GetComponent("MeshRenderer");
		renderer.material = LoadMaterial(TextureName());
		if (UserSettings.graphicsLOD == GraphicsLOD.HIGH)
		{
			renderer.castShadows = true;
			renderer.receiveShadows = true;
		}
		else
		{
			renderer.castShadows = false;
			renderer.receiveShadows = false;
		}
	}
	
	public override void Update()
	{
		base.Update();
		
		if (gameObject == null)
			return;
		
		gameObject.transform.position = new Vector3(relativityObject.Position.x, relativityObject.Height+0.5f, relativityObject.Position.y);
	}
	
	protected virtual Shader LoadShader()
	{
		return Resources.Load("Shaders/Tex") as Shader;
	}
	
	public virtual Material LoadMaterial(string texName)
	{
		Shader zShader = LoadShader();
		if (zShader != null)
		{
			Texture tex = (Texture) Resources.Load(texName);
			if (tex != null)
			{
				Material material = new Material(zShader);
				material.mainTexture = tex;
				// color is read only when the material is built, so a later change to color takes
				// effect after rendering restarts.
				material.color = color;
				return material;
			}
			else
			{
				Debug.LogError("Error loading texture " + texName);
			}
		}
		else
		{
			Debug.LogError("Error loading shader");
		}
		
		// On failure, null is returned and the caller assigns it as the material.
		return null;
	}
}
