// Stands in for the Unity player: it creates the one GameObject holding the start class `game`, then
// runs frames, feeding it the pointer and key events of an input script, in a given data folder and
// screen size.
//
//   Player [--frames N] [--input FILE] [--data DIR] [--screen WxH]
//
// Input script: one event per line, "<frame> <event> [args]", '#' starts a comment:
//   <frame> move X Y        pointer to pixel X,Y (origin bottom-left)
//   <frame> press [B]       pointer button B (default 0) down
//   <frame> release [B]     pointer button B up
//   <frame> keydown KEY     a KeyCode name, e.g. Escape
//   <frame> keyup KEY
//   <frame> scroll D        mouse wheel turned by D for that frame
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		int frames = 600;
		string input = null;
		string data = Path.Combine(Path.GetTempPath(), "relativity-data");
		int width = 1024, height = 768;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
			case "--frames": frames = int.Parse(args[i + 1]); break;
			case "--input": input = args[i + 1]; break;
			case "--data": data = args[i + 1]; break;
			case "--screen":
				string[] wh = args[i + 1].Split('x');
				width = int.Parse(wh[0]);
				height = int.Parse(wh[1]);
				break;
			default:
				Console.Error.WriteLine("unknown option " + args[i]);
				return 1;
			}
		}

		List<string[]>[] events = new List<string[]>[frames];
		if (input != null)
		{
			foreach (string raw in File.ReadAllLines(input))
			{
				string line = raw.Split('#')[0].Trim();
				if (line.Length == 0) continue;
				string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				int frame = int.Parse(parts[0]);
				if (frame >= frames) continue;
				if (events[frame] == null) events[frame] = new List<string[]>();
				events[frame].Add(parts);
			}
		}

		Directory.CreateDirectory(data);
		Host.DataPath = data;
		Host.SetScreen(width, height);

		new GameObject("game").AddComponent<game>();

		for (int f = 0; f < frames; f++)
		{
			if (events[f] != null)
			{
				foreach (string[] e in events[f])
				{
					Apply(e);
				}
			}
			Host.Frame(1f / 60f);
		}
		return 0;
	}

	static void Apply(string[] e)
	{
		switch (e[1])
		{
		case "move": Host.SetMouse(float.Parse(e[2], CultureInfo.InvariantCulture), float.Parse(e[3], CultureInfo.InvariantCulture)); break;
		case "press": Host.SetMouseButton(e.Length > 2 ? int.Parse(e[2]) : 0, true); break;
		case "release": Host.SetMouseButton(e.Length > 2 ? int.Parse(e[2]) : 0, false); break;
		case "keydown": Host.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), e[2]), true); break;
		case "keyup": Host.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), e[2]), false); break;
		case "scroll": Host.SetScrollWheel(float.Parse(e[2], CultureInfo.InvariantCulture)); break;
		default: throw new FormatException("unknown event: " + string.Join(" ", e));
		}
	}
}
