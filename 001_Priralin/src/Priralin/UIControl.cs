using UnityEngine;

namespace Priralin
{
/// <summary>
/// 	A control of the UI tree. Its position is its top-left corner relative to its parent's, in screen
///     pixels with y growing downwards; position, width and height come from its description until
///     they are set.
/// </summary>
public class UIControl
{
	public UIControlInfo info { get; set; }
	
	public UIControl_Container parent { get; internal set; }
	
	public bool visible { get; set; }
	
	public bool enabled { get; set; }
	
	/// <summary>
	/// 	Set from the description's _handler; UI.Update runs it and drops it when it returns false.
	/// </summary>
	internal UIControlHandler handler;
	
	bool positionSet, widthSet, heightSet;
	Vector2 ownPosition;
	float ownWidth, ownHeight;
	
	public string id
	{
		get { return (info != null) ? info.id : null; }
	}
	
	public Vector2 position
	{
		get { return positionSet ? ownPosition : UISystem.ParsePair(Info("position")); }
		set { ownPosition = value; positionSet = true; }
	}
	
	public float width
	{
		get { return widthSet ? ownWidth : UISystem.ParseLength(Info("width"), Screen.width); }
		set { ownWidth = value; widthSet = true; }
	}
	
	public float height
	{
		get { return heightSet ? ownHeight : UISystem.ParseLength(Info("height"), Screen.height); }
		set { ownHeight = value; heightSet = true; }
	}
	
	/// <summary>
	/// 	The top-left corner on screen: the positions of this control and its parents added up.
	/// </summary>
	internal Vector2 screenPosition
	{
		get { return (parent != null) ? parent.screenPosition + position : position; }
	}
	
	internal string Info(string key)
	{
		return (info != null) ? info[key] : null;
	}
	
	/// <summary>
	/// 	Takes its state from the description; UISystem calls it once info is set.
	/// </summary>
	internal virtual void Init()
	{
		visible = UISystem.ParseBool(Info("visible"), true);
		enabled = UISystem.ParseBool(Info("enabled"), true);
	}
	
	/// <summary>
	/// 	Gives this control its own copy of the description, so that changing it (info.id, ...) leaves
	///     the other controls built from the same one as they are.
	/// </summary>
	public void MakeInfoUnique()
	{
		UIControlInfo unique = new UIControlInfo();
		unique.baseInfo = info;
		info = unique;
	}
	
	/// <summary>
	/// 	True when this control and all its parents are visible.
	/// </summary>
	public bool BranchVisible()
	{
		for(UIControl c = this; c != null; c = c.parent)
		{
			if(!c.visible)
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// 	The nearest parent that is a T, with the given id unless name is null.
	/// </summary>
	public T FindParent<T>(string name = null) where T : UIControl
	{
		for(UIControl_Container p = parent; p != null; p = p.parent)
		{
			T t = p as T;
			if(t != null && (name == null || p.id == name))
				return t;
		}
		return null;
	}
	
	/// <summary>
	/// 	Lays the control out again; grids place their children, containers pass it down.
	/// </summary>
	public virtual void Realign()
	{
	}
	
	public void RemoveFromTree()
	{
		if(parent != null)
			parent.Remove(this);
	}
	
	/// <summary>
	/// 	Called when the control leaves the tree, to let go of what it made outside it.
	/// </summary>
	internal virtual void Detached()
	{
	}
}
}
