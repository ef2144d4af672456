using System.Collections.Generic;

/// <summary>
/// Messaging source off the device: editor emulators (FacebookPlugin_Editor) queue the messages
/// that native code would send.
/// </summary>
public class MessagingPlugin_Editor : MessagingPlugin
{
	Queue<string[]> messages = new Queue<string[]>();

	public void AddMessage(string command, string argument)
	{
		messages.Enqueue(new string[] { command, argument });
	}

	public bool GetMessage(out string command, out string argument)
	{
		command = argument = null;
		if(messages.Count == 0)
		{
			return false;
		}

		string[] message = messages.Dequeue();
		command = message[0];
		argument = message[1];
		return true;
	}
}
