/// <summary>
/// A list menu opened from a planet's central wheel, as the build and invention menus are: the
/// galaxy map hides while it shows (Flag_RenderMap), Flag_DontRenderShipHUD stays set until back
/// is pressed, and back, where the flow controller allows it, returns to the wheel.
/// </summary>
public abstract class WheelMenuPopup : SelectionPopup
{
	private int backArea;

	protected WheelMenuPopup(Planet plan, int max, int area)
	{
		planet = plan;
		backArea = area;
		SetNumberOfLines(max);
		game.MainScreen.Flags |= RelativityScreen.Flag_DontRenderShipHUD;
	}

	public abstract void FillList();

	public override void AddToScene()
	{
		game.MainScreen.Flags &= ~RelativityScreen.Flag_RenderMap;
		base.AddToScene();
	}

	public override void RemoveFromScene()
	{
		base.RemoveFromScene();
		game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
	}

	public override void DisableInScene()
	{
		base.DisableInScene();
		game.MainScreen.Flags |= RelativityScreen.Flag_RenderMap;
	}

	public void OnBackButtonPressed()
	{
		if (game.CurrentFlowController.ActionAllowed(FlowController.Action_CloseMenu, backArea))
		{
			SoundManager.The().PlaySFX(SoundManager.SFX_CLOSE);

			PreviousPopup.NextPopup = null;
			PreviousPopup.AddToScene();
			game.MainScreen.Flags &= ~RelativityScreen.Flag_DontRenderShipHUD;
		}
		else
		{
			SoundManager.The().PlaySFX(SoundManager.SFX_NEGATIVE);
		}
	}

	public override void UpdatePopupContents()
	{
		FillList();
		base.UpdatePopupContents();
	}
}
