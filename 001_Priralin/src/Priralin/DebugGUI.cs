namespace Priralin
{
/// <summary>
/// 	Debug text drawn on screen from OnGUI code.
/// </summary>
public static class DebugGUI
{
	public static void Label(UnityEngine.Rect position, object text)
	{
		UnityEngine.GUI.Label(position, "" + text);
	}
}
}
