using UnityEngine;

/// <summary>
/// Keeps an object's size in proportion to the screen: ScaleAtBaseRes is its scale at a screen
/// BASE_HEIGHT pixels high, and the scale is applied again every frame, so a changed
/// ScaleAtBaseRes shows on the next one.
/// </summary>
public class UIObjectScaler : MonoBehaviour
{
	private const float BASE_HEIGHT = 768f;

	public Vector2 ScaleAtBaseRes = Vector2.one;

	/// <summary>
	/// Returns the scale for the current screen height, and sets it on the object when apply is
	/// true; z is left as it is.
	/// </summary>
	public Vector2 Compute(bool apply = false)
	{
		Vector2 scale = ScaleAtBaseRes * (Screen.height / BASE_HEIGHT);
		if (apply)
		{
			transform.localScale = new Vector3(scale.x, scale.y, transform.localScale.z);
		}
		return scale;
	}

	void Update()
	{
		Compute(true);
	}
}
