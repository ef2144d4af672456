using UnityEngine;

/// <summary>
/// Delegates used by popups to report actions and pressed buttons.
/// </summary>
public delegate void ActionDelegate(object sender);

public delegate void ButtonClickedDelegate(int buttonIndex);

// the purpose of this enum is to coordinate textpopup
// prefabs with the terminology used in the TipEngine
// for tip types.  there should be only one single place
// to change these values if there is a problem or specification
// change in the tip engine.
public enum TextPopupType
{
	Top, //equivalent to the 'persistent' tip type
	Center, // equivalent to the popup tip type
	Bottom, // equivalent to the 'regular' tip type
	Fullscreen //equivalent to the 'interruptor' tip type
}

/// <summary>
/// Which buttons a text popup prefab shows.
/// </summary>
public enum TextPopupButtonLayout {
	None,
	CenterOnly,
	LeftAndRight,
	AllThree
}
