using System;
using System.IO;

// What the code writes to the log (stdout and stderr; Debug.Log goes to stdout) while an action runs.
static class Capture
{
	static StringWriter logged;

	// The log of the action; Logged() reads it so far.
	public static string Log(Action action)
	{
		TextWriter stdout = Console.Out, stderr = Console.Error;
		logged = new StringWriter();
		Console.SetOut(logged);
		Console.SetError(logged);
		try { action(); }
		finally { Console.SetOut(stdout); Console.SetError(stderr); }
		return logged.ToString();
	}

	public static string Logged() { return logged.ToString(); }
}
