namespace Priralin
{
/// <summary>
/// 	A button that stays selected. A click selects a toggle of a _group and clears the other toggles
///     of that group in the same UI; a toggle with no group flips.
/// </summary>
public class UIControl_ToggleButton : UIControl_Container
{
	public bool selected { get; set; }
	
	internal override bool pressable
	{
		get { return true; }
	}
	
	internal override void OnClick(UI ui)
	{
		string group = Info("group");
		if(group == null)
		{
			selected = !selected;
			return;
		}
		
		foreach(UIControl_ToggleButton t in ui.FindControls<UIControl_ToggleButton>())
		{
			if(t.Info("group") == group)
				t.selected = (t == this);
		}
	}
}
}
