namespace Priralin
{
/// <summary>
/// 	An image: the sprite named by its info's spriteId (the description's _sprite).
/// </summary>
public class UIControl_Sprite : UIControl
{
}
}
