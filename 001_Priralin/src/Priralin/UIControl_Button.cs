namespace Priralin
{
/// <summary>
/// 	A button: a press released over it, while it is enabled and its branch visible, is a click. A
///     click or press is reported from the UI.Update that saw it until the next one.
/// </summary>
public class UIControl_Button : UIControl_Container
{
	bool clicked, clickTaken;
	bool pressed, pressTaken;
	
	/// <summary>
	/// 	True for every call during the frame the button was clicked.
	/// </summary>
	public bool Clicked()
	{
		return clicked;
	}
	
	/// <summary>
	/// 	True for the first call only during the frame the button was clicked.
	/// </summary>
	public bool ClickedOnce()
	{
		if(clicked && !clickTaken)
		{
			clickTaken = true;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// 	True for the first call only during the frame the pointer went down over the button.
	/// </summary>
	public bool IsPressedOnce()
	{
		if(pressed && !pressTaken)
		{
			pressTaken = true;
			return true;
		}
		return false;
	}
	
	internal override bool pressable
	{
		get { return true; }
	}
	
	internal override void OnPress()
	{
		pressed = true;
		pressTaken = false;
	}
	
	internal override void OnClick(UI ui)
	{
		clicked = true;
		clickTaken = false;
	}
	
	internal override void ClearInput()
	{
		clicked = false;
		pressed = false;
	}
}
}
