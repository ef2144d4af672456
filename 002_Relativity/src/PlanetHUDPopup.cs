/*
 * Keeps a planet status indicator in the game UI while this popup is in the scene, and refreshes
 * it every frame from the owning player's planet. AddToScene creates the indicator once and adds
 * it to game.ui. RemoveFromScene and DisableInScene both drop it and null the field, so the next
 * AddToScene builds a fresh one. Update recalculates the planet's levels, writes six of them into
 * the bars "progress_bar_0" to "progress_bar_5", and toggles the sprites "status_0" to "status_5"
 * from the build flags.
 */
using UnityEngine;
using Priralin;

public class PlanetHUDPopup : Popup
{
	private UIControl_Container planetProgress = null;
	public static bool startInactive = false;
	
	public PlanetHUDPopup(Planet own) : base()
	{
		planet = own;
	}
	

	public override GameObject GetPrefab()
	{
		return (GameObject) Resources.Load("PopUpPrefabs/PlanetHUD");
	}
	
	public UIControl_Container CreatePlanetProgress()
	{
		return UISystem.CreateControl<UIControl_Container>("StatusIndicator");
	}

	/// <summary>
	/// Splits the bar item's height between its "top" and "bottom" children and stacks bottom
	/// directly under top. For example, height 60 and progress 0.25 give top 15 and bottom 45, with
	/// bottom starting at top.y + 15. A null indicator or a missing child makes this do nothing.
	/// </summary>
	public void SetProgress(UIControl_Container planetProgressIndicator, int item, float progress)
	{
		if (planetProgressIndicator != null)
		{
			UIControl_Container progress_item = planetProgressIndicator.FindControl<UIControl_Container>("progress_bar_" + item , true);
			if (progress_item != null)
			{
				UIControl top = progress_item.FindControl<UIControl>("top", true);
				UIControl bottom = progress_item.FindControl<UIControl>("bottom", true);
				if (top != null && bottom != null)
				{
					top.height = progress_item.height*progress;
					bottom.height = progress_item.height*(1.0f - progress);
					bottom.position = top.position + new Vector2(0,top.height);
					progress_item.DrawCallChanged();
				}
			}
		}
	}

	public void SetBuildingOnOff(int idx, bool on)
	{
		if (planetProgress != null)
		{
			UIControl_Sprite statusSprite = planetProgress.FindControl<UIControl_Sprite>("status_" + idx, true);
			// Assigns visibility only when it differs from the current value.
			if (statusSprite != null && statusSprite.visible != on)
				statusSprite.visible = on;
		}
	}

	public void RemovePlanetProgress()
	{
		if (planetProgress != null)
		{
			((UIControl_Container)game.ui).Remove(planetProgress);
			planetProgress = null;
		}
	}
	
	public override void AddToScene()
	{
		base.AddToScene();
		
		// The guard keeps a second indicator from being added if AddToScene runs again before a
		// removal.
		if (planetProgress == null)
		{
			planetProgress = CreatePlanetProgress();
			((UIControl_Container)game.ui).Add(planetProgress, true, -1);
		}
	}

	public override void RemoveFromScene()
	{
		RemovePlanetProgress();
		base.RemoveFromScene ();
	}
	
	public override void DisableInScene()
	{
		RemovePlanetProgress();
		base.DisableInScene ();
	}

	public void SetProgressFromInt(int idx, int level)
	{
		// Maps a level onto the top part, inverted: level 0 gives 1.0, level 1 gives about 0.667,
		// and level 3 gives 0.
		float val = level / 3.0f;
		val = (1.0f-val);
		SetProgress(planetProgress, idx, val);
	}

	public override void Update(float time)
	{
		if (planet != null && planet.PlayerPlanet != null)
		{
			PlayerPlanet plyPlanet = planet.PlayerPlanet;
			plyPlanet.RecalculateLevels();
			SetProgressFromInt(0, plyPlanet.EnginesLevel);
			SetProgressFromInt(1, plyPlanet.LasersLevel);
			SetProgressFromInt(2, plyPlanet.PlanetDefenceLevel);
			SetProgressFromInt(3, plyPlanet.ShipShieldingLevel);
			SetProgressFromInt(4, plyPlanet.LifespanLevel);
			SetProgressFromInt(5, plyPlanet.ZenLevel);
			// BuildFlags entries 1 to 6 drive sprites 0 to 5, and only bit 0 of each entry is
			// tested.
			SetBuildingOnOff (0, ((plyPlanet.BuildFlags [1] & 1) != 0));
			SetBuildingOnOff (1, ((plyPlanet.BuildFlags [2] & 1) != 0));
			SetBuildingOnOff (2, ((plyPlanet.BuildFlags [3] & 1) != 0));
			SetBuildingOnOff (3, ((plyPlanet.BuildFlags [4] & 1) != 0));
			SetBuildingOnOff (4, ((plyPlanet.BuildFlags [5] & 1) != 0));
			SetBuildingOnOff (5, ((plyPlanet.BuildFlags [6] & 1) != 0));
		}
		base.Update(time);
	}
}
