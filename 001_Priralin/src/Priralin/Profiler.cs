using System.Collections.Generic;
using System.Diagnostics;

namespace Priralin
{
/// <summary>
/// 	Times named sections of code. Sections nest; EndSection closes the last one started and adds its
///     time to that name's total.
/// </summary>
public static class Profiler
{
	static Stack<KeyValuePair<string, long>> open = new Stack<KeyValuePair<string, long>>();
	static Dictionary<string, long> totalTicks = new Dictionary<string, long>();
	
	public static void StartSection(string name)
	{
		open.Push(new KeyValuePair<string, long>(name, Stopwatch.GetTimestamp()));
	}
	
	public static void EndSection()
	{
		KeyValuePair<string, long> section = open.Pop();
		long total;
		totalTicks.TryGetValue(section.Key, out total);
		totalTicks[section.Key] = total + Stopwatch.GetTimestamp() - section.Value;
	}
}
}
