/*
 * A gauge popup whose prefab comes from the shared UI prefab reference.
 */
using UnityEngine;

public class FuelGaugePopup : GaugePopup
{
    public FuelGaugePopup():base()
    {
    }


    public override GameObject	GetPrefab()
    {
        return UIPrefabReference.Instance.FuelGaugePopup;
    }
}
