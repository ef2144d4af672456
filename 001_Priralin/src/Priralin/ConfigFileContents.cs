/*
 * Typed lookups over a string-to-string dictionary built by ConfigFileParser, with a default
 * returned when a key is missing. ParseString can add entries to the same dictionary when it is
 * passed an existing instance. GetString, GetInt, GetBool and GetFloat pass values through
 * PreprocessEntry, which expands %name% references to other entries; the _Override getters read
 * raw values.
 */
using System;
using System.Collections.Generic;

namespace Priralin
{
/// <summary>
/// A config file that's parsed from text, and that gives simple read-only access
/// to the various values downloaded from a server or stored in the app resources.
/// </summary>
public class ConfigFileContents
{
	public Dictionary<string, string> dictionary;
	
	public ConfigFileContents(Dictionary<string, string> d)
	{
		dictionary = d;
	}
	
	public bool ContainsKey(string key)
	{
		if(key != null && dictionary != null && dictionary.ContainsKey(key))
			return true;
		
		return false;
	}
	
	public int GetInt(string key, int defaultValue = 0)
	{
		int val = defaultValue;
		
		if(ContainsKey(key))
		{
			string s = PreprocessEntry(key);
			// TryParse writes 0 into val on failure, so a present but unparsable value gives 0
			// rather than defaultValue; GetBool and GetFloat do the same with false and 0.
			int.TryParse(s, out val);
		}
		return val;
	}
	
	public bool GetBool(string key, bool defaultValue = false)
	{
		bool val = defaultValue;
		
		if(ContainsKey(key))
		{
			string s = PreprocessEntry(key);
			bool.TryParse(s, out val);
		}
		
		return val;
	}
	
	public float GetFloat(string key, float defaultValue = 0.0f)
	{
		float val = defaultValue;
		
		if(ContainsKey(key))
		{
			string s = PreprocessEntry(key);
			float.TryParse(s, out val);
		}
		
		return val;
	}
	
	public float GetFloat_Override(string key, int over, float defaultValue = 0.0f)
	{
		float val = defaultValue;
		// For key "speed" and over 3, the entry "speed_3" wins over "speed", and neither value
		// gets % expansion.
		string over_key = key + "_" + over;
		
		if(ContainsKey(over_key))
		{
			float.TryParse(dictionary[over_key], out val);
		}
		else if(ContainsKey(key))
		{
			float.TryParse(dictionary[key], out val);
		}
		
		return val;
	}
	
	//same as above except for ints.
	public int GetInt_Override(string key, int over, int defaultValue = 0)
	{
		int val = defaultValue;
		string over_key = key + "_" + over;
		
		if(ContainsKey(over_key))
		{
			int.TryParse(dictionary[over_key], out val);
		}
		else if(ContainsKey(key))
		{
			int.TryParse(dictionary[key], out val);
		}
		
		return val;
	}
	
	public string GetString(string key, string defaultValue = "")
	{
		if(ContainsKey(key))
		{
			return PreprocessEntry(key);
		}
		
		return defaultValue;
	}
	
	public UnityEngine.Color GetColor(string key, UnityEngine.Color defaultColor)
	{
		if(ContainsKey(key))
		{
			string[] values = GetString(key, String.Empty).Split(',');
			// Components run 0 to 255: "255,128,0" gives (1, 0.502, 0, 1) since alpha defaults to
			// 255. Fewer than three parts or a non-number logs an error and returns defaultColor.
			if(values.Length >= 3)
			{
				float r,g,b;
				float a = 255.0f;
				
				if(float.TryParse(values[0], out r) && float.TryParse(values[1], out g) && float.TryParse(values[2], out b))
				{
					if((values.Length == 3) || (float.TryParse(values[3], out a)))
					{
						// valid color
						return new UnityEngine.Color(r/255.0f, g/255.0f, b/255.0f, a/255.0f);
					}
				}
			}
			UnityEngine.Debug.LogError("Invalid color: " + GetString(key, string.Empty) );
		}
		
		return defaultColor;
	}
	
	public int CountItems(string name)
	{
		int count = 0;
		// Counts consecutive numbered keys from 0: with item0, item1 and item3 present,
		// CountItems("item") returns 2.
		while(ContainsKey(name + count.ToString()))
		{
			count++;
		}
		return count;
	}
	
	private string PreprocessEntry(string key)
	{
		if(ContainsKey(key))
		{
			string remaining = dictionary[key];
			string expanded = String.Empty;
			
			// With base = "cdn" and url = "%base%/img", url reads as "cdn/img", and "50%%" reads
			// as "50%". A name that is not a key expands to an empty string.
			int xIndex = remaining.IndexOf('%');
			while(xIndex != -1)
			{
				expanded += remaining.Substring(0, xIndex);
				remaining = remaining.Substring(xIndex + 1);
				
				if(remaining.Length > 0 && remaining[0] == '%')  // special case => '%' character
				{
					expanded += '%';
					remaining = remaining.Substring(1);
				}
				else
				{
					int xLast = remaining.IndexOf('%');
					
					if(xLast == -1)
					{
						// A lone % is kept as a literal after the warning, and the text after it
						// is copied unchanged.
						UnityEngine.Debug.LogWarning("Invalid syntax in config file: " + dictionary[key] + ". Correct syntax for the % character is %%.");
						expanded += '%';
					}
					else
					{
						string temp = remaining.Substring(0, xLast);
						remaining = remaining.Substring(xLast + 1);
						// Goes through GetString, so the referenced entry is itself expanded
						// before it is inserted.
						temp = GetString(temp, String.Empty);
						expanded += temp;
					}
				}
				
				xIndex = remaining.IndexOf('%');
			}
			
			return expanded + remaining;
		}
		
		return null;
	}
}
}
