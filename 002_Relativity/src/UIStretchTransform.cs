using UnityEngine;

/// <summary>
/// Places an object under the UI root at a position given in fractions of the screen: x of its
/// width, y of its height, from the centre. Applied every frame; z is left as it is.
/// </summary>
public class UIStretchTransform : MonoBehaviour
{
	public Vector2 relativeLocalPosition;

	void Update()
	{
		transform.localPosition = new Vector3(relativeLocalPosition.x * Screen.width, relativeLocalPosition.y * Screen.height, transform.localPosition.z);
	}
}
