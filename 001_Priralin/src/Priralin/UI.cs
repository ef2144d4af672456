using System.Collections.Generic;
using UnityEngine;

namespace Priralin
{
/// <summary>
/// 	The root of a UI tree, at the screen's top-left corner. Update, once a frame, turns the pointer
///     (mouse button 0) into presses and clicks on its buttons and runs its controls' handlers.
/// </summary>
public class UI : UIControl_Container
{
	/// <summary>
	/// 	The control the pointer went down over; a release over it clicks it.
	/// </summary>
	UIControl_Container pressedControl;
	
	/// <summary>
	/// 	Controls given a press or click by the last Update; the next one clears them.
	/// </summary>
	List<UIControl_Container> reported = new List<UIControl_Container>();
	
	public UI()
	{
		info = new UIControlInfo();
		info.id = "UI";
		Init();
	}
	
	public void Update()
	{
		foreach(UIControl_Container c in reported)
			c.ClearInput();
		reported.Clear();
		
		List<UIControl> all = FindControls<UIControl>();
		
		// Input has its origin at the bottom-left, controls at the top-left.
		Vector2 point = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		if(Input.GetMouseButtonDown(0))
		{
			pressedControl = ControlAt(all, point);
			if(pressedControl != null)
			{
				pressedControl.OnPress();
				reported.Add(pressedControl);
			}
		}
		if(Input.GetMouseButtonUp(0))
		{
			if(pressedControl != null && ControlAt(all, point) == pressedControl)
			{
				pressedControl.OnClick(this);
				reported.Add(pressedControl);
			}
			pressedControl = null;
		}
		
		foreach(UIControl c in all)
		{
			if(c.handler != null && !c.handler.Update())
				c.handler = null;
		}
	}
	
	/// <summary>
	/// 	The button or toggle drawn on top at point, among those whose branch is visible; null when
	///     there is none or it is disabled.
	/// </summary>
	UIControl_Container ControlAt(List<UIControl> all, Vector2 point)
	{
		UIControl_Container top = null;
		foreach(UIControl c in all)
		{
			UIControl_Container cc = c as UIControl_Container;
			if(cc != null && cc.pressable && cc.BranchVisible() && cc.Collides(point))
				top = cc;
		}
		return (top != null && top.enabled) ? top : null;
	}
}
}
