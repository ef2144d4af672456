using UnityEngine;

/// <summary>
/// On the wormhole device's prefab: its inner tube, which RenderObject_WormholeDevice turns to
/// the pull of space-time, and whether the carrying ship is firing its boosters.
/// </summary>
public class WormholeDeviceBehaviour : MonoBehaviour
{
	public GameObject innerTube;
	public bool boosterState;
}
