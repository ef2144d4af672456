/*
 * Boots the game and checks the front end, a new campaign level, and the auto-save that Continue
 * reads back. Galaxy turns every heavy object into one line, so two snapshots compare equal only
 * when each object's type, index, owner, exact position and, for planets, docked count match.
 */
using System.Text;
using Priralin;
using UnityEngine;
using Xunit;

public class StartTests
{
	/// <summary>
	/// Positions use the "R" format so a float that changes in its last bit still makes the strings
	/// differ.
	/// </summary>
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
		Play.Boot();
		Assert.NotNull(Play.Find<UIControl_Button>("frontend_campaign"));
		Assert.Null(game.CurrentFlowController);
	}

	[Fact]
	public void CampaignLevelStartsWithItsPlanets()
	{
		Play.Boot();
		game.The.StartNewCampaign(1);
		Play.Run(3);
		Assert.Equal(1, game.CurrentFlowController.GetLevel());
		Assert.True(game.Gods[0].NumPlanets > 0);
		Assert.NotNull(game.MainScreen.hudRoute);
	}

	[Fact]
	public void ContinueResumesTheSavedGalaxy()
	{
		Play.Boot();
		game.The.StartNewCampaign(1);
		Play.Run(30);
		game.The.SaveGame(game.AUTO_SAVE_KEY);
		string saved = Galaxy();
		int planets = game.Gods[0].NumPlanets;
		Assert.True(game.Gods[0].Planets[0].CountDockedShips() > 0);

		game.The.StartFrontEnd();
		// The front end empties the galaxy, so the equal snapshot after loading must come from the
		// save itself.
		Assert.Null(game.TheGalaxy.HeavyObjectListHead);
		game.The.LoadGame(game.AUTO_SAVE_KEY);

		Assert.Equal(1, game.CurrentFlowController.GetLevel());
		Assert.Equal(saved, Galaxy());
		Assert.Equal(planets, game.Gods[0].NumPlanets);
	}

	[Fact]
	public void ContinueFromASaveTakenBeforeTheLevelWasBuiltStartsIt()
	{
		Play.Boot();
		game.The.StartNewCampaign(3);
		Play.Run(1);
		// A second boot on the same data path, with level 3 left one frame after it started;
		// Continue must build the level rather than fail on it.
		Play.Boot(Host.DataPath);
		string log = Capture.Log(() =>
		{
			Play.Click(Play.Find<UIControl_Button>("frontend_continue"));
			Play.Run(3);
		});
		Assert.DoesNotContain("Exception", log);
		Assert.Contains("Level resumed", log);
		Assert.Equal(3, game.CurrentFlowController.GetLevel());
		Assert.True(game.Gods[0].NumPlanets > 0);
		Assert.NotNull(game.MainScreen.hudRoute);
	}
}
