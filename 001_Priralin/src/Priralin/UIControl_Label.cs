namespace Priralin
{
/// <summary>
/// 	A text; it shows its description's _text until text is set.
/// </summary>
public class UIControl_Label : UIControl
{
	string ownText;
	
	public string text
	{
		get { return (ownText != null) ? ownText : Info("text"); }
		set { ownText = value; }
	}
}
}
