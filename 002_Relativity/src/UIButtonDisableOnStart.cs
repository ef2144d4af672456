/*
 * Disables the UIButton on the same object at start, if one exists.
 */
using UnityEngine;

public class UIButtonDisableOnStart : MonoBehaviour {

	// Use this for initialization
	void Start () {
		UIButton button = gameObject.GetComponent<UIButton>();
		
		if (button != null) {
			button.isEnabled = false;
		}
	}
}
