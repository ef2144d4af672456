using UnityEngine;

/// <summary>
/// One NGUI sprite under the UI root, laid out like the screen-space HUD: position is the top-left
/// corner in fractions of the screen (x of its width, y of its height, down from the top), width and
/// height are "N%sh", N percent of the screen height.
/// </summary>
public class UISpriteHelper
{
	public Vector2 position;
	public string width = "0%sh";
	public string height = "0%sh";
	/// <summary>
	/// The sprite's object while the sprite is added; null otherwise.
	/// </summary>
	public object spriteDraw;

	private float depth;

	/// <summary>
	/// The atlas is the sprite's only one, so its name is not used; depth becomes the local z, so a
	/// lower depth is drawn in front.
	/// </summary>
	public void AddSprite(string spriteName, string atlasName, int depth)
	{
		GameObject obj = new GameObject(spriteName);
		obj.transform.parent = UIRootSingleton.Root;
		UISprite sprite = obj.AddComponent<UISprite>();
		sprite.spriteName = spriteName;
		this.depth = depth;
		spriteDraw = obj;
		UpdateSprite(0f);
	}

	public void RemoveSprite()
	{
		if (spriteDraw != null)
		{
			NGUITools.Destroy((GameObject)spriteDraw);
			spriteDraw = null;
		}
	}

	public void UpdateSprite(float elapsed)
	{
		if (spriteDraw == null)
		{
			return;
		}
		float w = ParseSize(width);
		float h = ParseSize(height);
		Transform t = ((GameObject)spriteDraw).transform;
		t.localScale = new Vector3(w, h, 1f);
		// The UI root's origin is the screen centre with y up, and the sprite's pivot is its centre.
		t.localPosition = new Vector3(position.x * Screen.width - Screen.width / 2f + w / 2f, Screen.height / 2f - position.y * Screen.height - h / 2f, depth);
	}

	private static float ParseSize(string size)
	{
		return float.Parse(size.Replace("%sh", ""), System.Globalization.CultureInfo.InvariantCulture) * Screen.height / 100f;
	}
}
