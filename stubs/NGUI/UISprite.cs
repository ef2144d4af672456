// Stand-in for NGUI 2.x (Tasharen) UISprite: holds the name of the atlas sprite it shows.
using UnityEngine;

public class UISprite : UIWidget
{
	string mSpriteName;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}
