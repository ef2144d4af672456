/*
 * Relays the OnClick message to buttonClicked with itself as sender, doing nothing when no
 * delegate is set.
 */
using UnityEngine;

public class ButtonPressedEventHandler : MonoBehaviour {
    public ActionDelegate buttonClicked;
    void OnClick()
    {
		if (buttonClicked != null)
			buttonClicked(this);
    }
    public GameObject GameObj
    {
        get { return this.gameObject; }
    }
}
