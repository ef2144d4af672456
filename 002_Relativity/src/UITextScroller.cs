using UnityEngine;

/// <summary>
/// Shows a text in its label inside an area given in fractions of the screen (ScreenPercentage).
/// With enableAutoScroll on, the label moves up SCROLL_SPEED pixels a second until its last line is
/// in the area, and then scrolledToBottom is called once per text; a press on the scroller's
/// collider calls forceStopScrolling.
/// </summary>
public class UITextScroller : MonoBehaviour
{
	private const float SCROLL_SPEED = 20f;

	public UILabel label;
	public TextAlignment alignment = TextAlignment.Left;
	public bool enableAutoScroll;
	public Vector2 ScreenPercentage;
	public ActionDelegate scrolledToBottom;
	public ActionDelegate forceStopScrolling;

	private float scrollOffset;
	private bool reachedBottom;

	/// <summary>
	/// A new text starts again at its top.
	/// </summary>
	public void SetText(string text)
	{
		label.text = text;
		scrollOffset = 0f;
		reachedBottom = false;
	}

	public string GetText()
	{
		return label.text;
	}

	public void ForceUpdate()
	{
		Update();
	}

	void Update()
	{
		float width = ScreenPercentage.x * Screen.width;
		float height = ScreenPercentage.y * Screen.height;
		// The label's scale is its font size, so each line of the text is that high; lines the
		// label wraps itself are not counted.
		float textHeight = label.text.Split('\n').Length * label.transform.localScale.y;

		if (enableAutoScroll && !reachedBottom)
		{
			if (scrollOffset + height < textHeight)
			{
				scrollOffset += SCROLL_SPEED * Time.deltaTime;
			}
			else
			{
				reachedBottom = true;
				if (scrolledToBottom != null)
				{
					scrolledToBottom(this);
				}
			}
		}

		// The label hangs from the top edge of the area, at the side the alignment names.
		float x = 0f;
		switch (alignment)
		{
		case TextAlignment.Left:
			label.pivot = UIWidget.Pivot.TopLeft;
			x = width / -2f;
			break;
		case TextAlignment.Center:
			label.pivot = UIWidget.Pivot.Top;
			break;
		case TextAlignment.Right:
			label.pivot = UIWidget.Pivot.TopRight;
			x = width / 2f;
			break;
		}
		label.lineWidth = (int)width;
		label.transform.localPosition = new Vector3(x, height / 2f + scrollOffset, label.transform.localPosition.z);

		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			box.size = new Vector3(width, height, box.size.z);
		}
	}

	void OnPress(bool pressed)
	{
		if (pressed && forceStopScrolling != null)
		{
			forceStopScrolling(this);
		}
	}
}
