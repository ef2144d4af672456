/*
 * Builds a rotating planet preview inside a level button. PlanetProxyInitialiser returns true on
 * each Update until its prefab instance exists under a toggle button whose id parses as a number
 * after "level_". It then calls CreatePlanetProxy and returns false. CreatePlanetProxy renders a
 * planet with that level's texture, sets its tint to the level number, and parents it at half
 * scale.
 */
using UnityEngine;
using Priralin;

public class PlanetProxyInitialiser : UIControlHandler
{
	public PlanetProxyInitialiser()
	{

	}
	
	public override bool Update ()
	{
		UIControl_ToggleButton button = owner.FindParent<UIControl_ToggleButton>();
		if (button != null && owner is UIControl_Prefab)
		{
			UIControl_Prefab uip = (owner as UIControl_Prefab);
			if (uip.prefabInstance != null)
			{
				string s = button.id;
				s = s.Substring("level_".Length);
				int level;
				if (int.TryParse(s, out level))
				{
					uip.prefabInstance.GetComponent<PlanetProxy>().CreatePlanetProxy(level);
					return false;
				}
			}
		}
		return true;
	}
}

public class PlanetProxy : MonoBehaviour 
{
	public int level = -1;
	
	void Start () 
	{
	}
	
	public void CreatePlanetProxy(int level)
    {
		RenderObject_Planet preview = new RenderObject_Planet(new Planet() { TextureName = game.GetPlanetTextureForLevel(level), forceTint = level });
		preview.StartRendering();
		GameObject go = preview.gameObject;
		go.AddComponent<RotatePlanet>();
		go.transform.parent = gameObject.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one * 0.5f;
	}
}
