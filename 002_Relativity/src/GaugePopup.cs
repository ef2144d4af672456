using UnityEngine;

/// <summary>
/// Popup showing one level of the controlled ship (fuel, time or shield) as a tinted slider; the
/// subclasses only choose the prefab.
/// </summary>
public abstract class GaugePopup : Popup
{
	public string Title;
	/// <summary>
	/// Starts true so a gauge built with the screen stays out of the scene until a ship is taken
	/// under control and this is cleared.
	/// </summary>
	public bool startHidden = true;
	public float MaxLevel;
	public float CurrentLevel;
	public Color GaugeColor = Color.white;

	public override bool StartInactive()
	{
		return startHidden;
	}

	/// <summary>
	/// Pushes the level, as a fraction of MaxLevel, and the colour to the controller each update.
	/// </summary>
	public override void Update(float time)
	{
		GaugePopupController gpc = controller as GaugePopupController;
		if (gpc != null)
		{
			gpc.SetValue(CurrentLevel / MaxLevel);
			gpc.SetTint(GaugeColor);
		}
		base.Update(time);
	}
}
