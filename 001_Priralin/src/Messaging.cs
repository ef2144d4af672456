using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// Source of the messages native code sends to the game: a command "Class.Method" and one string
/// argument.
/// </summary>
public interface MessagingPlugin
{
	/// <summary>
	/// Takes the oldest waiting message; false when none waits.
	/// </summary>
	bool GetMessage(out string command, out string argument);
}

/// <summary>
/// Delivers native messages to their target: Update, once per frame, calls the static method
/// named by each waiting command with its argument.
/// </summary>
public static class Messaging
{
	public static MessagingPlugin plugin = new MessagingPlugin_Editor();

	public static void Update()
	{
		string command, argument;
		while(plugin.GetMessage(out command, out argument))
		{
			Dispatch(command, argument);
		}
	}

	static void Dispatch(string command, string argument)
	{
		// "Priralin.Facebook.DialogCompleteWithUrl" calls Priralin.Facebook.DialogCompleteWithUrl(argument).
		int dot = command.LastIndexOf('.');
		Type target = dot > 0 ? Type.GetType(command.Substring(0, dot)) : null;
		MethodInfo method = target != null ? target.GetMethod(command.Substring(dot + 1), BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(string) }, null) : null;
		if(method == null)
		{
			Debug.LogError("No target for message " + command);
			return;
		}

		method.Invoke(null, new object[] { argument });
	}
}
