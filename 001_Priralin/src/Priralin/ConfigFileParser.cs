using System;
using System.Collections.Generic;

namespace Priralin
{
	
/// <summary>
/// 	Parser that generates a ConfigFileContents object from string or TextAsset data
/// </summary>
public class ConfigFileParser
{

	/// <summary>
	/// 	Parses the contents of one line of a ConfigFileContents, appending results to a dictionary.
	/// </summary>
	/// <param name='line'>
	/// 	The text to be parsed
	/// </param>
	/// <param name='dict'>
	/// 	Dictionary to which the result will be appended
	/// </param>
	static void ParseLine(string line, Dictionary<string,string> dict)
	{
		// trim leading whitespace
		line = line.Trim();
		
		string key = String.Empty;
		string val = String.Empty;
		
		int i = 0;
		// Lines beginning with $ are comments; this returns at once and never loops.
		while(line.Length == 0 || line[0] == '$')  // skip comments and blank lines
		{
			return;
		}

		for(i = 0; i < line.Length; i++)
		{
			// The first space or tab ends the key. A line with no whitespace has no value and adds
			// nothing.
			if(line[i] == ' ' || line[i] == '\t' || (i == line.Length - 1))
			{
				key = line.Substring(0, i);
				break;
			}
		}

		// val keeps the leading separator; Trim removes it below.
		if(i < line.Length - 1)
		{
			val = line.Substring(i, line.Length - i);
		}

		if(val.Length > 0)
		{
			for(int j = 0; j < val.Length; j++)
			{
				// Everything from a $ onward is a trailing comment; the loop stops because val
				// shrinks to j.
				if(val[j] == '$')
				{
					val = val.Substring(0, j);
				}
			}

			val = val.Trim();
			// A repeated key overwrites the earlier value, so later lines and later files win.
			dict[key] = val;
		}
	}
	
	/// <summary>
	/// 	Parses a ConfigFileContents stored in a string containing the text of one, and appends the
	///     results to an existing ConfigFileContents if provided.
	/// </summary>
	/// <returns>
	/// 	Contents of parsed text, or addTo with additional contents added
	/// </returns>
	/// <param name='text'>
	/// 	Text to be parsed
	/// </param>
	/// <param name='addTo'>
	/// 	A ConfigFileContents to which parsed results will be added
	/// </param>
	public static ConfigFileContents ParseString(string text, ConfigFileContents addTo = null)
	{
		Dictionary<string, string> dict = null;
		
		// Writes into addTo's dictionary in place, so callers layer several files onto one config.
		if(addTo != null)
			dict = addTo.dictionary;
		else
			dict = new Dictionary<string, string>();
		
		// step thru string
		if(text != null)
		{
			int first = 0;
			int count = 0;
			for(int i = 0; i<text.Length; i++)
			{
				// \r\n gives an empty line between the two characters, which ParseLine skips.
				if(text[i] == '\n' || text[i] == '\r' || (i == text.Length - 1))
				{
					string line = text.Substring(first, i - first + 1);
					
					ParseLine(line, dict);
					first = i + 1;
					count++;
				}
			}
		}
		
		if(addTo != null)
			return addTo;
		else
			return new ConfigFileContents(dict);
	}
	
	/// <summary>
	/// 	Parses a ConfigFileContents stored in a TextAsset, and appends the results to an existing
	///     ConfigFileContents if provided.
	/// </summary>
	/// <returns>
	/// 	Contents of parsed TextAsset, or addTo with additional contents added
	/// </returns>
	/// <param name='asset'>
	/// 	TextAsset containing the text
	/// </param>
	/// <param name='addTo'>
	/// 	A ConfigFileContents to which parsed results will be added
	/// </param>
	public static ConfigFileContents ParseTextAsset(UnityEngine.TextAsset asset, ConfigFileContents addTo = null)
	{
		string text = null;
		if(asset != null)
			text = asset.text;
		
		return ParseString(text, addTo);
	}
	
	/// <summary>
	/// 	Parses a ConfigFileContents stored as a TextAsset in a Unity resource, and apends the results
	///     to an existing ConfigFileContents if provided.
	/// </summary>
	/// <returns>
	/// 	Contents of parsed text, or addTo with additional contents added
	/// </returns>
	/// <param name='resourcePath'>
	/// 	Path to the config file (textasset) in Unity resources
	/// </param>
	/// <param name='addTo'>
	/// 	A ConfigFileContents to which parsed results will be added
	/// </param>
	public static ConfigFileContents ParseTextResource(string resourcePath, ConfigFileContents addTo = null)
	{
		// A missing resource gives null and then an empty config, or addTo unchanged.
		UnityEngine.TextAsset t = UnityEngine.Resources.Load(resourcePath) as UnityEngine.TextAsset;
		return ConfigFileParser.ParseTextAsset(t, addTo);
	}
}
}
