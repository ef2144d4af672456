namespace Priralin
{
/// <summary>
/// 	The studio's log: messages go to the engine's log.
/// </summary>
public static class Log
{
	public static void Print(string message)
	{
		UnityEngine.Debug.Log(message);
	}
}
}
