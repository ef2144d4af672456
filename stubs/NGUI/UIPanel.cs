// Stand-in for NGUI 2.x (Tasharen) UIPanel: holds its clipping range (centre x, y, width, height).
// Nothing is drawn or clipped.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	Vector4 mClipRange;

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}
}
