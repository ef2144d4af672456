// Stand-in for NGUI 2.x (Tasharen) UISlicedSprite: a nine-sliced UISprite; the slicing only mattered when drawn.
public class UISlicedSprite : UISprite
{
}
