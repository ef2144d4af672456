/*
 * Shows a population number near a target's on-screen position, eased from a start value to an end
 * value over a fixed time, then asks the main screen to remove the popup. The label is created
 * lazily while the target is in view and removed when the target leaves the view or the popup
 * leaves or is disabled in the scene.
 */
using UnityEngine;
using Priralin;

public class PopulationChangePopup : Popup
{
	public UIControl_Container label = null;
	public static bool startInactive = false;
	RelativityObject target = null;
	float startPop;
	float endPop;
	float totalTime;
	float time;
	
	public PopulationChangePopup(RelativityObject target, float start, float end, float t) : base()
	{
		startPop = start;
		endPop = end;
		time = t;
		totalTime = t;
		this.target = target;
	}
	
	public override GameObject GetPrefab()
	{
		return null;
	}
	
	private void AddLabel()
	{
		if (label == null)
		{
			label = UISystem.CreateControl<UIControl_Container>("population_change_container");
			((UIControl_Container)game.ui).Add(label, true, -1);
			label.SetTextInChildLabels("Temp");
		}
	}
	
	private void RemoveLabel()
	{
		if (label != null)
		{
			((UIControl_Container)game.ui).Remove(label);
			label = null;
		}
	}

	public override void RemoveFromScene()
	{
		RemoveLabel();
		base.RemoveFromScene ();
	}
	
	public override void DisableInScene()
	{
		RemoveLabel();
		base.DisableInScene ();
	}

	public override void Update(float elapsed)
	{
		base.Update(elapsed);
		if (target == null)
			return;
		Vector3 viewPos = Camera.main.WorldToViewportPoint(target.Position3D);
        // A positive z means the point is in front of the camera; x and y must lie strictly inside
        // the 0 to 1 viewport range.
        bool isInView = viewPos.z > 0 && viewPos.x > 0.0f && viewPos.x < 1.0f && viewPos.y > 0.0f && viewPos.y < 1.0f;
		if (isInView)
		{
			AddLabel();
			// pct falls from 1 to 0 as time runs down, so the shown value moves from startPop to
			// endPop. For example, with start 100, end 200, total 2 and time 0.5, pct is 0.25 and
			// the value is 175.
			float pct = time / totalTime;
			float curPop = pct*startPop + (1.0f-pct)*endPop;
			string popStr = "" + (int)curPop;
			
			if (label != null)
			{
				// Flips viewport y, which grows upward, and lifts the label by a further 10% of
				// the screen height.
				label.position = new Vector2(viewPos.x*Screen.width, (1.0f-viewPos.y-0.1f)*Screen.height);
				label.SetTextInChildLabels(popStr);
			}
		}
		else
		{
			RemoveLabel();
		}
		// The countdown runs even while the label is hidden off-screen.
		time -= elapsed;
		if (time <= 0)
		{
			game.MainScreen.RemoveNewPopup(this);
		}
	}
}
