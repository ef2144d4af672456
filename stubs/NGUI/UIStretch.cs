// Stand-in for NGUI 2.x (Tasharen) UIStretch: each frame scales its object to relativeSize of the screen.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
		BasedOnHeight,
	}

	public Style style = Style.None;
	public Vector2 relativeSize = Vector2.one;

	void Update ()
	{
		if (style == Style.None) return;

		// Uses the whole screen, where NGUI uses its UI camera's pixel rect.
		float rectWidth = Screen.width;
		float rectHeight = Screen.height;
		Vector3 localScale = transform.localScale;

		if (style == Style.BasedOnHeight)
		{
			localScale.x = relativeSize.x * rectHeight;
			localScale.y = relativeSize.y * rectHeight;
		}
		else
		{
			if (style == Style.Both || style == Style.Horizontal) localScale.x = relativeSize.x * rectWidth;
			if (style == Style.Both || style == Style.Vertical) localScale.y = relativeSize.y * rectHeight;
		}
		transform.localScale = localScale;
	}
}
