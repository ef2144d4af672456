using UnityEngine;

namespace Priralin
{
/// <summary>
/// 	A control showing an instance of the GameObject resource named by its description's _prefab,
///     made when the control is built and destroyed when it leaves the tree.
/// </summary>
public class UIControl_Prefab : UIControl
{
	public GameObject prefabInstance { get; set; }
	
	internal override void Init()
	{
		base.Init();
		
		string path = Info("prefab");
		GameObject prefab = (path != null) ? Resources.Load(path) as GameObject : null;
		if(prefab != null)
			prefabInstance = Object.Instantiate(prefab) as GameObject;
		else
			Debug.LogError("UISystem: no prefab " + path + " for control " + id);
	}
	
	internal override void Detached()
	{
		if(prefabInstance != null)
		{
			Object.Destroy(prefabInstance);
			prefabInstance = null;
		}
	}
}
}
