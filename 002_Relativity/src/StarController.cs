using UnityEngine;

/// <summary>
/// On a star's prefab: the light RenderObject_Star sets up for it.
/// </summary>
public class StarController : MonoBehaviour
{
	public Light starLight;
}
