// Stand-in for NGUI 2.x (Tasharen) UIRoot, pixel-perfect: scales its object by 2 / Screen.height, so that
// one unit under it is one screen pixel to the orthographic UI camera (size 1) beneath it.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	void Awake ()
	{
		Update();
	}

	void Update ()
	{
		float size = 2f / Mathf.Max(2, Screen.height);
		transform.localScale = new Vector3(size, size, size);
	}
}
