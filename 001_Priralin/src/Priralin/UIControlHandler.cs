namespace Priralin
{
/// <summary>
/// 	Behaviour of a control, named by its description's _handler. The UI holding the control calls
///     Update once a frame until it returns false.
/// </summary>
public class UIControlHandler
{
	public UIControl owner;
	
	public virtual bool Update()
	{
		return false;
	}
}
}
