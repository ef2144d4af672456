using UnityEngine;

/// <summary>
/// The project's additions to NGUI's UIImageButton: list buttons keep showing their pressed sprite
/// while their item is selected, and go back to their normal (or disabled) sprite when it is not.
/// </summary>
public static class UIImageButtonExtensions
{
	public static void SetPressed(this UIImageButton button)
	{
		if (button.target != null)
		{
			button.target.spriteName = button.pressedSprite;
		}
	}

	public static void SetUnpressed(this UIImageButton button)
	{
		if (button.target != null)
		{
			button.target.spriteName = button.isEnabled ? button.normalSprite : button.disabledSprite;
		}
	}
}
