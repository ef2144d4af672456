// Stand-in for NGUI 2.x (Tasharen) UISlider: holds its value, kept within 0..1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	float rawValue = 1f;

	public float sliderValue
	{
		get { return rawValue; }
		set { rawValue = Mathf.Clamp01(value); }
	}
}
