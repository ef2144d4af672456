using UnityEngine;

namespace Priralin
{
/// <summary>
/// 	A container drawn as one batch: its controls share the GameObject whose renderer's material
///     colour (its alpha, for fades) applies to them all.
/// </summary>
public class UIControl_DrawCall : UIControl_Container
{
	GameObject gameObject;
	
	/// <summary>
	/// 	The draw call's GameObject, with a MeshRenderer and its own material, made on first use and
	///     destroyed when the draw call leaves the tree.
	/// </summary>
	public GameObject GetGameObject()
	{
		if(gameObject == null)
		{
			gameObject = new GameObject(id);
			gameObject.AddComponent<MeshRenderer>();
			gameObject.renderer.material = new Material(Shader.Find("Unlit/Transparent Colored"));
		}
		return gameObject;
	}
	
	internal override void Detached()
	{
		if(gameObject != null)
		{
			Object.Destroy(gameObject);
			gameObject = null;
		}
		base.Detached();
	}
}
}
