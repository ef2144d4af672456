/*
 * Every frame, including in the editor, fits the UILabel on this object to clipPanel's clip width
 * and pins it to the clip area's top-left, top-centre or top-right with a matching pivot.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIChildOfClipLabelStretch : MonoBehaviour {
	
	public UIPanel clipPanel;
	public TextAlignment alignment;
	
	// Use this for initialization
	void Start () {
	}
	
	void Update ()
	{
		UILabel lab = GetComponent<UILabel>();
		if (lab != null)
		{
			//use the parents clipping range.
			lab.lineWidth = (int)clipPanel.clipRange.z;
			
			float posX = 0f;
			float posY = 0f;
			
			//check position based on desired alignment.
			switch (alignment)
			{
			// clipRange z and w hold the clip width and height.
			case TextAlignment.Left:
				posX = clipPanel.clipRange.z / -2f;
				posY = clipPanel.clipRange.w / 2f;
				lab.pivot = UIWidget.Pivot.TopLeft;
			break;
			case TextAlignment.Center:
				Vector2 labelSize = lab.relativeSize * transform.localScale.x;
				posY = labelSize.y/2f;
				posY -= clipPanel.clipRange.w / 2f;
				// posY becomes w/2 minus half the label height; with w=100 and a height of 20 it
				// is 40.
				posY *= -1f;
				lab.pivot = UIWidget.Pivot.Center;
			break;
			case TextAlignment.Right:
				posX = clipPanel.clipRange.z / 2f;
				posY = clipPanel.clipRange.w / 2f;
				lab.pivot = UIWidget.Pivot.TopRight;
			break;
			}
			
			// The current z is kept.
			lab.transform.localPosition = new Vector3(posX, posY, lab.transform.localPosition.z);
		}
	}
}
