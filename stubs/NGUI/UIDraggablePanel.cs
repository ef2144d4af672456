// Stand-in for NGUI 2.x (Tasharen) UIDraggablePanel: moves the UIPanel on its object and that panel's
// clipping range over the bounds of the widgets under it. Dragging by pointer is not carried out.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public bool disableDragIfFits = false;
	public Vector3 scale = Vector3.one;

	UIPanel mPanel;

	UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	// Bounds of all active widgets under this object, in its local space.
	void CalculateBounds (out Vector3 min, out Vector3 max)
	{
		min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0)
		{
			min = max = Vector3.zero;
			return;
		}

		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			Vector2 size = w.relativeSize;
			Vector2 offset = w.pivotOffset;
			float x = (offset.x + 0.5f) * size.x;
			float y = (offset.y - 0.5f) * size.y;
			size *= 0.5f;

			for (int c = 0; c < 4; ++c)
			{
				Vector3 v = new Vector3((c & 1) == 0 ? x - size.x : x + size.x, (c & 2) == 0 ? y - size.y : y + size.y, 0f);
				v = transform.InverseTransformPoint(w.transform.TransformPoint(v));
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
		}
	}

	public void ResetPosition ()
	{
		// First move the position back to where it would be at the top-left, then the clipping area.
		SetDragAmount(0f, 0f, false);
		SetDragAmount(0f, 0f, true);
	}

	public void SetDragAmount (float x, float y, bool updateScrollbars)
	{
		Vector3 min, max;
		CalculateBounds(out min, out max);
		if (min.x == max.x || min.y == max.y) return;

		Vector4 cr = panel.clipRange;
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		float left = min.x + hx;
		float right = max.x - hx;
		float bottom = min.y + hy;
		float top = max.y - hy;

		// The offset for the amounts, 0 being the top-left of the content.
		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);

		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (scale.x != 0f) pos.x += cr.x - ox;
			if (scale.y != 0f) pos.y += cr.y - oy;
			transform.localPosition = pos;
		}

		cr.x = ox;
		cr.y = oy;
		panel.clipRange = cr;
	}

	public void MoveRelative (Vector3 relative)
	{
		transform.localPosition += relative;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
	}

	// Moves the content back inside the clipping range if it has left it; true if it had to move.
	public bool RestrictWithinBounds (bool instant)
	{
		Vector3 min, max;
		CalculateBounds(out min, out max);
		Vector4 cr = panel.clipRange;
		float hx = cr.z * 0.5f;
		float hy = cr.w * 0.5f;
		Vector2 minArea = new Vector2(cr.x - hx, cr.y - hy);
		Vector2 maxArea = new Vector2(cr.x + hx, cr.y + hy);

		// Content larger than the area may move within the difference.
		float contentX = max.x - min.x;
		float contentY = max.y - min.y;
		if (contentX > cr.z) { minArea.x -= contentX - cr.z; maxArea.x += contentX - cr.z; }
		if (contentY > cr.w) { minArea.y -= contentY - cr.w; maxArea.y += contentY - cr.w; }

		Vector3 constraint = Vector3.zero;
		if (min.x < minArea.x) constraint.x += minArea.x - min.x;
		if (max.x > maxArea.x) constraint.x -= max.x - maxArea.x;
		if (min.y < minArea.y) constraint.y += minArea.y - min.y;
		if (max.y > maxArea.y) constraint.y -= max.y - maxArea.y;

		if (constraint.magnitude > 0.001f)
		{
			MoveRelative(constraint);
			return true;
		}
		return false;
	}
}
