using UnityEngine;

/// <summary>
/// The NGUI UI root that popups and HUD objects are parented to. The game sets it at boot; if
/// nothing has, the first use creates a "UI Root" object for it.
/// </summary>
public static class UIRootSingleton
{
	private static Transform root;

	public static Transform Root
	{
		get
		{
			if (root == null)
			{
				GameObject obj = new GameObject("UI Root");
				obj.AddComponent<UIRoot>();
				root = obj.transform;
			}
			return root;
		}
		set { root = value; }
	}
}
