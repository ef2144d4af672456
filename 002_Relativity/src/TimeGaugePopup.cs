/*
 * A gauge popup drawn from the time gauge prefab loaded at startup.
 */
using UnityEngine;

public class TimeGaugePopup : GaugePopup
{
	public override GameObject GetPrefab()
	{
		// Needs UIPrefabReference to have woken first, since Instance is set then.
		return UIPrefabReference.Instance.TimeGaugePopup;
	}
}
