using System;
using System.IO;
using System.Text;
using Priralin;
using UnityEngine;
using Xunit;

public class StartTests
{
	static void Boot()
	{
		Host.Reset();
		Host.DataPath = Path.Combine(Path.GetTempPath(), "relativity-start-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Host.DataPath);
		Host.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		Host.SetScreen(1024, 768);
		new GameObject("game").AddComponent<game>();
		Run(2);
	}

	static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Host.Frame(1f / 60f);
		}
	}

	static string Galaxy()
	{
		StringBuilder sb = new StringBuilder();
		for (RelativityObject o = game.TheGalaxy.HeavyObjectListHead; o != null; o = o.Next)
		{
			Planet planet = o as Planet;
			sb.AppendLine(o.Type + " " + o.ObjIndex + " " + o.OwnerGod + " " + o.Position.x.ToString("R") + " " + o.Position.y.ToString("R")
				+ (planet != null ? " docked " + planet.CountDockedShips() : ""));
		}
		return sb.ToString();
	}

	[Fact]
	public void BootShowsTheFrontEnd()
	{
		Boot();
		Assert.NotNull(game.ui.FindControl<UIControl_Button>("frontend_campaign", true));
		Assert.Null(game.CurrentFlowController);
	}

	[Fact]
	public void CampaignLevelStartsWithItsPlanets()
	{
		Boot();
		game.The.StartNewCampaign(1);
		Run(3);
		Assert.Equal(1, game.CurrentFlowController.GetLevel());
		Assert.True(game.Gods[0].NumPlanets > 0);
		Assert.NotNull(game.MainScreen.hudRoute);
	}

	[Fact]
	public void ContinueResumesTheSavedGalaxy()
	{
		Boot();
		game.The.StartNewCampaign(1);
		Run(30);
		game.The.SaveGame(game.AUTO_SAVE_KEY);
		string saved = Galaxy();
		int planets = game.Gods[0].NumPlanets;
		Assert.True(game.Gods[0].Planets[0].CountDockedShips() > 0);

		game.The.StartFrontEnd();
		Assert.Null(game.TheGalaxy.HeavyObjectListHead);
		game.The.LoadGame(game.AUTO_SAVE_KEY);

		Assert.Equal(1, game.CurrentFlowController.GetLevel());
		Assert.Equal(saved, Galaxy());
		Assert.Equal(planets, game.Gods[0].NumPlanets);
	}
}
