// Stand-in for NGUI 2.x (Tasharen) UIButton (with its UIButtonColor base): tints the target widget while
// pressed or disabled; being disabled turns its collider off so that it takes no more clicks.
// Colours change at once rather than over a tween.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color pressed = new Color(0.72f, 0.72f, 0.72f, 1f);
	public Color disabledColor = Color.grey;

	Color mColor;
	bool mInitDone = false;

	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col && col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (!col) return;

			if (col.enabled != value)
			{
				col.enabled = value;
				if (!mInitDone) Init();
				SetColor(value ? mColor : disabledColor);
			}
		}
	}

	// Remembers the target widget's own colour, to go back to.
	void Init ()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null) mColor = widget.color;
	}

	void Start ()
	{
		if (!mInitDone) Init();
	}

	void OnPress (bool isPressed)
	{
		if (!mInitDone) Init();
		if (enabled && isEnabled) SetColor(isPressed ? pressed : mColor);
	}

	void SetColor (Color c)
	{
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null) widget.color = c;
	}
}
