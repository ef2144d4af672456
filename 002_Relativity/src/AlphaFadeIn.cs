/*
 * Fades a UI branch in over a quarter second. The first Update that finds a container owner
 * collects its draw-call controls, adding the owner itself when it is one. Later Updates raise
 * each material's alpha from 0 toward 1. Update returns true while the fade runs or is paused, and
 * false once it has finished.
 */
using UnityEngine;
using System.Collections.Generic;
using Priralin;
public class AlphaFadeIn : UIControlHandler
{
	protected const float totalFadeTime = 0.25f;
	protected float fadeTimeLeft;
	protected bool firstUpdate = true;
	protected List<UIControl_DrawCall> allDrawCalls;
	
	public AlphaFadeIn ()
	{

	}
	
	public override bool Update ()
	{
		UpdateInit();
		return UpdateAlphaValues();
	}
	
	protected virtual bool UpdateAlphaValues()
	{
		// A hidden branch leaves the timer frozen, so the fade picks up where it stopped once the
		// branch is shown again.
		if (owner.BranchVisible() == false)	
		{
			return true;
		}
		if (fadeTimeLeft > 0.0f && allDrawCalls != null)
		{
			fadeTimeLeft -= Mathf.Max(Time.deltaTime, 0.0f);
			// Example: 0.1 s after the start, fadeTimeLeft is 0.15, so alpha = 1 - 0.15/0.25 =
			// 0.4. When the timer overshoots below zero, the Min caps alpha at 1.
			float alpha = Mathf.Min(1.0f - (fadeTimeLeft / totalFadeTime), 1.0f);
			foreach(UIControl_DrawCall uidc in allDrawCalls)
			{
				GameObject go = uidc.GetGameObject();
                if (go != null && go.renderer != null && go.renderer.material != null)
				{
					Color c = go.renderer.material.color;
					c.a = alpha;
					go.renderer.material.color = c;
				}
			}
		}
		else
		{
			return false;
		}
		return true;
	}
	
	protected virtual void UpdateInit()
	{
		if (firstUpdate)
		{
			if (owner is UIControl_Container)
			{
				UIControl_Container con = owner as UIControl_Container;
				allDrawCalls = con.FindControls<UIControl_DrawCall>();
				if (owner is UIControl_DrawCall)
				{
					allDrawCalls.Add(owner as UIControl_DrawCall);
				}
				fadeTimeLeft = totalFadeTime;
				firstUpdate = false;
			}
		}
	}
}
