using UnityEngine;

/// <summary>
/// The NGUI UI root that popups and HUD objects are parented to; the game sets it at boot.
/// </summary>
public static class UIRootSingleton
{
	public static Transform Root;
}
