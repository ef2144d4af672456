/*
 * A popup bound to a planet that takes its layout from the OtherPlanetHUD prefab. The scene
 * methods only defer to Popup, and CreatePlanetProgress makes a new StatusIndicator container
 * through UISystem.
 */
using UnityEngine;
using Priralin;

public class OtherPlanetHUDPopup : Popup 
{
	// Use this for initialization
	public OtherPlanetHUDPopup( Planet own )
	{	
		this.planet = own;
	}
	
	public static bool startInactive = false;

	public override GameObject GetPrefab()
	{
		return Resources.Load("PopUpPrefabs/OtherPlanetHUD") as GameObject;
	}
	
	public UIControl_Container CreatePlanetProgress()
	{
        return UISystem.CreateControl<UIControl_Container>("StatusIndicator");
    }
	
	public override void AddToScene ()
	{
		base.AddToScene();
	}
	
	public override void RemoveFromScene ()
	{
		base.RemoveFromScene();
	}
	
	public override void DisableInScene ()
	{
		base.DisableInScene();
	}
	
	public override void Update (float time)
	{
		base.Update(time);
	}
}
