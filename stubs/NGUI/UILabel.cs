// Stand-in for NGUI 2.x (Tasharen) UILabel: holds its text and line width. No font is loaded, so its
// relative size is NGUI's no-font answer, one unit.
using UnityEngine;

public class UILabel : UIWidget
{
	string mText = "";
	int mMaxLineWidth = 0;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int lineWidth
	{
		get { return mMaxLineWidth; }
		set { mMaxLineWidth = value; }
	}
}
