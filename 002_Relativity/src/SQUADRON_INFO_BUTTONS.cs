/// <summary>
/// Button ids: MOVE to CHANGE_OWNER index the first four central wheel buttons (ships,
/// inventions, build, weapons; CentralWheelPopupController.buttonGameObjects); AUTO_BACK is the
/// autopilot menu's back button, passed beside the autopilot modes 0, 1, 2 and 4.
/// </summary>
public enum SQUADRON_INFO_BUTTONS
{
	MOVE,
	AUTO_POP,
	RENAME,
	CHANGE_OWNER,
	AUTO_BACK = 5
}
