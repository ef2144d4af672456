// Stand-in for NGUI 2.x (Tasharen) UIImageButton: swaps its target sprite between the normal, pressed and
// disabled sprite names; being disabled turns its collider off so that it takes no more clicks.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string pressedSprite;
	public string disabledSprite;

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
				UpdateImage();
			}
		}
	}

	void Awake ()
	{
		if (target == null) target = gameObject.GetComponentInChildren<UISprite>();
	}

	void OnEnable ()
	{
		UpdateImage();
	}

	void UpdateImage ()
	{
		if (target != null) target.spriteName = isEnabled ? normalSprite : disabledSprite;
	}

	void OnPress (bool pressed)
	{
		if (pressed)
		{
			if (target != null) target.spriteName = pressedSprite;
		}
		else UpdateImage();
	}
}
