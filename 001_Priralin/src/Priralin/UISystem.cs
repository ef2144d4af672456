using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Priralin
{

/// <summary>
/// 	Builds UI controls from descriptions held in config files (the ConfigFileParser format).
/// </summary>
/// <remarks>
/// 	Description format. Every control is described under its id by keys "&lt;id&gt;_&lt;property&gt;":
///
/// 	<code>
/// 	$ a button built on another description, with a label child
/// 	pause_button_type      Button
/// 	pause_button_base      button
/// 	pause_button_position  90%,2%
/// 	pause_button_children  pause_button_label
/// 	</code>
///
/// 	<list type="bullet">
/// 	<item>_type: Container (the default), Button, ToggleButton, Label, Sprite, Grid, DrawCall or Prefab
/// 	      (the class UIControl_&lt;type&gt;).</item>
/// 	<item>_base: the id of another description; every property not given here is read from it
/// 	      (UIControlInfo.baseInfo).</item>
/// 	<item>_children: ids of the child descriptions, comma separated, built and added in this order
/// 	      (later children are drawn over, and take presses before, earlier ones).</item>
/// 	<item>_position: x,y of the control's top-left corner, relative to its parent's; _width, _height:
/// 	      its size. Screen pixels, from the top-left corner of the screen, y growing downwards. A value
/// 	      ending in % is that percentage of the screen width (x, width) or height (y, height).</item>
/// 	<item>_visible, _enabled: true or false (default true).</item>
/// 	<item>_text: a label's text. _sprite: a sprite's name (UIControlInfo.spriteId).</item>
/// 	<item>_group: toggle buttons of one group anywhere in the same UI tree are exclusive: clicking one
/// 	      selects it and clears the others. Without a group a click flips the toggle.</item>
/// 	<item>_columns (default 1), _cell (w,h): a grid's Realign places its children in cells of that size,
/// 	      left to right, then top to bottom.</item>
/// 	<item>_prefab: for a Prefab, the Resources path of the GameObject it instantiates.</item>
/// 	<item>_handler: the name of a UIControlHandler subclass (with its namespace, if any); one is
/// 	      created for the control, and the UI that holds the control calls its Update every frame
/// 	      until it returns false.</item>
/// 	</list>
///
/// 	Values are read as written, without the config format's %key% substitution. Later files override
/// 	earlier ones, key by key. At start: RegisterConfig each file (Settings/UIBase, Settings/UIInGame,
/// 	Settings/UIFrontEnd, Settings/UICampaignProgress), create the root with new UI(), and call its
/// 	Update() once a frame: it reads the pointer (mouse button 0) and runs the handlers. A press goes to
/// 	the button or toggle drawn on top under the pointer (none if that one is disabled); releasing it
/// 	over the same control clicks it.
/// </remarks>
public static class UISystem
{
	/// <summary>
	/// 	The description keys a control reads, each as "&lt;id&gt;_&lt;key&gt;".
	/// </summary>
	static readonly string[] keys = { "type", "children", "position", "width", "height", "visible", "enabled", "text", "sprite", "group", "columns", "cell", "prefab", "handler" };
	
	static ConfigFileContents descriptions = new ConfigFileContents(new Dictionary<string, string>());
	
	/// <summary>
	/// 	One info per id, shared by every control built from it (see UIControl.MakeInfoUnique).
	/// </summary>
	static Dictionary<string, UIControlInfo> infos = new Dictionary<string, UIControlInfo>();
	
	static Dictionary<string, Type> handlerTypes = new Dictionary<string, Type>();
	
	/// <summary>
	/// 	Adds the descriptions in a config TextAsset resource to those registered before.
	/// </summary>
	public static void RegisterConfig(string resourcePath)
	{
		ConfigFileParser.ParseTextResource(resourcePath, descriptions);
		// Infos built so far may read keys the new file overrides; controls already made keep theirs.
		infos.Clear();
	}
	
	/// <summary>
	/// 	Builds the control described under id, with its children. Null, with an error logged, when
	///     there is no such description or it is not a T.
	/// </summary>
	public static T CreateControl<T>(string id) where T : UIControl
	{
		UIControlInfo info = GetInfo(id);
		if(info == null)
		{
			Debug.LogError("UISystem: no description for control " + id);
			return null;
		}
		
		T control = Build(info) as T;
		if(control == null)
			Debug.LogError("UISystem: control " + id + " is not a " + typeof(T).Name);
		
		return control;
	}
	
	static UIControlInfo GetInfo(string id)
	{
		UIControlInfo info;
		if(infos.TryGetValue(id, out info))
			return info;
		
		string baseId = Entry(id + "_base");
		if(baseId != null)
		{
			info = new UIControlInfo();
			info.baseInfo = GetInfo(baseId);
		}
		
		foreach(string key in keys)
		{
			string val = Entry(id + "_" + key);
			if(val != null)
			{
				if(info == null)
					info = new UIControlInfo();
				info[key] = val;
			}
		}
		
		if(info != null)
		{
			info.id = id;
			infos[id] = info;
		}
		return info;
	}
	
	/// <summary>
	/// 	A description value as written: the config format's %key% substitution is not applied, so that
	///     % can mark a percentage.
	/// </summary>
	static string Entry(string key)
	{
		return descriptions.ContainsKey(key) ? descriptions.dictionary[key] : null;
	}
	
	static UIControl Build(UIControlInfo info)
	{
		UIControl control;
		switch(info["type"])
		{
		case "Button":			control = new UIControl_Button(); break;
		case "ToggleButton":	control = new UIControl_ToggleButton(); break;
		case "Label":			control = new UIControl_Label(); break;
		case "Sprite":			control = new UIControl_Sprite(); break;
		case "Grid":			control = new UIControl_Grid(); break;
		case "DrawCall":		control = new UIControl_DrawCall(); break;
		case "Prefab":			control = new UIControl_Prefab(); break;
		default:				control = new UIControl_Container(); break;
		}
		
		control.info = info;
		control.Init();
		
		string handlerName = info["handler"];
		if(handlerName != null)
		{
			Type t = FindHandlerType(handlerName);
			if(t != null)
			{
				control.handler = (UIControlHandler)Activator.CreateInstance(t);
				control.handler.owner = control;
			}
			else
			{
				Debug.LogError("UISystem: no UIControlHandler class " + handlerName + " for control " + info.id);
			}
		}
		
		string children = info["children"];
		UIControl_Container container = control as UIControl_Container;
		if(children != null && container != null)
		{
			foreach(string childId in children.Split(','))
			{
				UIControl child = CreateControl<UIControl>(childId.Trim());
				container.Add(child, false);
			}
		}
		
		return control;
	}
	
	static Type FindHandlerType(string name)
	{
		Type found;
		if(handlerTypes.TryGetValue(name, out found))
			return found;
		
		foreach(Assembly a in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type t = a.GetType(name);
			if(t != null && typeof(UIControlHandler).IsAssignableFrom(t))
			{
				found = t;
				break;
			}
		}
		
		handlerTypes[name] = found;
		return found;
	}
	
	/// <summary>
	/// 	A length from a description: pixels, or a percentage of screenSize when it ends in %. An
	///     absent or unreadable value is 0.
	/// </summary>
	internal static float ParseLength(string s, float screenSize)
	{
		float v = 0.0f;
		if(s == null)
			return v;
		
		s = s.Trim();
		if(s.EndsWith("%"))
		{
			float.TryParse(s.Substring(0, s.Length - 1), out v);
			return v * screenSize / 100.0f;
		}
		
		float.TryParse(s, out v);
		return v;
	}
	
	/// <summary>
	/// 	A pair "x,y" from a description, x against the screen width and y against its height.
	/// </summary>
	internal static Vector2 ParsePair(string s)
	{
		if(s == null)
			return Vector2.zero;
		
		string[] parts = s.Split(',');
		return new Vector2(ParseLength(parts[0], Screen.width), (parts.Length > 1) ? ParseLength(parts[1], Screen.height) : 0.0f);
	}
	
	internal static bool ParseBool(string s, bool defaultValue)
	{
		bool v;
		if(s != null && bool.TryParse(s.Trim(), out v))
			return v;
		return defaultValue;
	}
}
}
