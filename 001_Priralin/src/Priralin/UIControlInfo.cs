using System.Collections.Generic;

namespace Priralin
{
/// <summary>
/// 	The description of a control (see UISystem for its keys). A property not set here is read from
///     baseInfo, so an info built on another changes only what it sets.
/// </summary>
public class UIControlInfo
{
	public UIControlInfo baseInfo { get; set; }
	
	Dictionary<string, string> values = new Dictionary<string, string>();
	
	public UIControlInfo()
	{
	}
	
	/// <summary>
	/// 	A description value by key ("position", "text", ...), or null when neither this info nor its
	///     bases give it.
	/// </summary>
	internal string this[string key]
	{
		get
		{
			string val;
			if(values.TryGetValue(key, out val))
				return val;
			if(baseInfo != null)
				return baseInfo[key];
			return null;
		}
		set
		{
			values[key] = value;
		}
	}
	
	public string id
	{
		get { return this["id"]; }
		set { this["id"] = value; }
	}
	
	/// <summary>
	/// 	Pixels, or a percentage of the screen height when it ends in %.
	/// </summary>
	public string height
	{
		get { return this["height"]; }
		set { this["height"] = value; }
	}
	
	public string spriteId
	{
		get { return this["sprite"]; }
		set { this["sprite"] = value; }
	}
}
}
