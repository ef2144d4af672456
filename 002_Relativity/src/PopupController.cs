/*
 * Base for popup controllers; on Start it broadcasts Update to its whole hierarchy.
 */
using UnityEngine;

public abstract class PopupController : MonoBehaviour {

	public Popup owner;
	
	protected bool hasCalledOnStart = false;
	
	public abstract void OnStart();
	
	void Start() {
		BroadcastMessage("Update",SendMessageOptions.DontRequireReceiver);
	}
	
	void OnEnable() {
	}
}
