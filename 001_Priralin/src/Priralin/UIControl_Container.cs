using System;
using System.Collections.Generic;
using UnityEngine;

namespace Priralin
{
/// <summary>
/// 	A control holding others. Children are drawn in order, each over the ones before it.
/// </summary>
public class UIControl_Container : UIControl
{
	internal List<UIControl> children = new List<UIControl>();
	
	/// <summary>
	/// 	Replaces DefaultCollideFunc when deciding whether a point on screen is over this control.
	/// </summary>
	public Func<UIControl, Vector2, bool> customCollideFunc;
	
	/// <summary>
	/// 	True when the point (screen pixels, y downwards) is inside the control's rectangle.
	/// </summary>
	public static bool DefaultCollideFunc(UIControl control, Vector2 point)
	{
		if(control == null)
			return false;
		
		Vector2 p = control.screenPosition;
		return point.x >= p.x && point.x < p.x + control.width && point.y >= p.y && point.y < p.y + control.height;
	}
	
	/// <summary>
	/// 	Adds control as a child, at index (-1: last, so drawn over the others), taking it from its
	///     previous parent; realign lays this container out again.
	/// </summary>
	public void Add<T>(T control, bool realign = true, int index = -1) where T : UIControl
	{
		if(control == null)
			return;
		
		if(control.parent != null)
			control.parent.children.Remove(control);
		
		if(index < 0 || index > children.Count)
			children.Add(control);
		else
			children.Insert(index, control);
		control.parent = this;
		
		if(realign)
			Realign();
	}
	
	public void Remove(UIControl control)
	{
		if(control != null && children.Remove(control))
		{
			control.parent = null;
			control.Detached();
		}
	}
	
	public void RemoveAll()
	{
		List<UIControl> old = children;
		children = new List<UIControl>();
		foreach(UIControl c in old)
		{
			c.parent = null;
			c.Detached();
		}
	}
	
	/// <summary>
	/// 	True when control is a child of this container.
	/// </summary>
	public bool Contains(UIControl control)
	{
		return children.Contains(control);
	}
	
	/// <summary>
	/// 	The first child that is a T.
	/// </summary>
	public T FindControl<T>() where T : UIControl
	{
		return FindControl<T>(null, false);
	}
	
	/// <summary>
	/// 	The first child that is a T, searching the children's children too when recursive.
	/// </summary>
	public T FindControl<T>(bool recursive) where T : UIControl
	{
		return FindControl<T>(null, recursive);
	}
	
	/// <summary>
	/// 	The first child with this id that is a T (any T when name is null), depth first when recursive.
	/// </summary>
	public T FindControl<T>(string name, bool recursive = false) where T : UIControl
	{
		foreach(UIControl c in children)
		{
			T t = c as T;
			if(t != null && (name == null || c.id == name))
				return t;
			
			UIControl_Container cc = c as UIControl_Container;
			if(recursive && cc != null)
			{
				t = cc.FindControl<T>(name, true);
				if(t != null)
					return t;
			}
		}
		return null;
	}
	
	/// <summary>
	/// 	Every control under this one that is a T, in drawing order.
	/// </summary>
	public List<T> FindControls<T>() where T : UIControl
	{
		List<T> result = new List<T>();
		foreach(UIControl c in children)
		{
			T t = c as T;
			if(t != null)
				result.Add(t);
			
			UIControl_Container cc = c as UIControl_Container;
			if(cc != null)
				result.AddRange(cc.FindControls<T>());
		}
		return result;
	}
	
	/// <summary>
	/// 	Sets the text of every label under this control.
	/// </summary>
	public void SetTextInChildLabels(string text)
	{
		foreach(UIControl_Label label in FindControls<UIControl_Label>())
			label.text = text;
	}
	
	/// <summary>
	/// 	Tells the draw call holding these controls that they changed. The draw call is rebuilt from
	///     the controls' state whenever it is drawn, and nothing is drawn here, so nothing is kept.
	/// </summary>
	public void DrawCallChanged()
	{
	}
	
	public override void Realign()
	{
		foreach(UIControl c in children)
			c.Realign();
	}
	
	internal override void Detached()
	{
		foreach(UIControl c in children)
			c.Detached();
	}
	
	/// <summary>
	/// 	Whether UI.Update presses and clicks this control (buttons and toggles).
	/// </summary>
	internal virtual bool pressable
	{
		get { return false; }
	}
	
	internal bool Collides(Vector2 point)
	{
		return (customCollideFunc != null) ? customCollideFunc(this, point) : DefaultCollideFunc(this, point);
	}
	
	/// <summary>
	/// 	The pointer went down over this control.
	/// </summary>
	internal virtual void OnPress()
	{
	}
	
	/// <summary>
	/// 	The pointer went up over this control, having gone down over it.
	/// </summary>
	internal virtual void OnClick(UI ui)
	{
	}
	
	/// <summary>
	/// 	The frame that OnPress or OnClick reported is over.
	/// </summary>
	internal virtual void ClearInput()
	{
	}
}
}
