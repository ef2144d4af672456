using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

// Plays the game as the Unity-player stand-in does: boots `game` in a fresh data folder, runs frames,
// presses the pointer.
static class Play
{
	// A launch in a fresh data folder, or in that of an earlier launch.
	public static void Boot(string dataPath = null)
	{
		Host.Reset();
		Host.DataPath = dataPath ?? FreshPath();
		Directory.CreateDirectory(Host.DataPath);
		Host.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		Host.SetScreen(1024, 768);
		// The same game each time: the game's random numbers from a fixed seed.
		game.GeneralRandom = new System.Random(1);
		new GameObject("game").AddComponent<game>();
		Run(2);
	}

	// Launches the program itself (the Unity-player stand-in) on a fresh profile for the given frames
	// of an input script; returns its log (Debug.Log).
	public static string Launch(int frames, string input)
	{
		string script = FreshPath();
		File.WriteAllText(script + ".txt", input);
		ProcessStartInfo start = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--frames", "" + frames, "--input", script + ".txt", "--data", script });
		start.RedirectStandardOutput = true;
		using (Process player = Process.Start(start))
		{
			string log = player.StandardOutput.ReadToEnd();
			player.WaitForExit();
			return log;
		}
	}

	static string FreshPath()
	{
		return Path.Combine(Path.GetTempPath(), "relativity-tests-" + Guid.NewGuid().ToString("N"));
	}

	public static void Run(int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			Host.Frame(1f / 60f);
		}
	}

	public static void Press(float x, float y)
	{
		Host.SetMouse(x, y);
		Host.SetMouseButton(0, true);
		Run(1);
		Host.SetMouseButton(0, false);
		Run(1);
	}

	// Escape pressed for one frame and let go.
	public static void Escape()
	{
		Host.SetKey(KeyCode.Escape, true);
		Run(1);
		Host.SetKey(KeyCode.Escape, false);
	}

	// A pointer press and release on an NGUI button, through the UI camera.
	public static void Click(GameObject button)
	{
		Vector3 p = UICamera.mainCamera.WorldToScreenPoint(button.transform.position);
		Press(p.x, p.y);
	}

	public static void Click(Component c)
	{
		Click(c.gameObject);
	}

	// Closes the level's briefing by its continue button.
	public static void CloseBriefing()
	{
		Click(((TextPopupController)game.MainScreen.InventedPopup.PopupController).ButtonsGO[1]);
	}

	// Row i of a menu list.
	public static GameObject Row(MenuList list, int i)
	{
		return list.GridGameObject.transform.GetChild(i).gameObject;
	}

	public static T Find<T>(string id) where T : Priralin.UIControl
	{
		return game.ui.FindControl<T>(id, true);
	}

	// Level n past its mission brief, on a profile that has seen the tips (they pause the level).
	public static CampaignController Level(int n)
	{
		Boot();
		for (int i = 0; i <= CampaignController.NUM_TIPS; i++)
		{
			PersistentData.SetInt("TipShown_" + i, 1);
		}
		game.The.StartNewCampaign(n);
		Run(2);
		game.MainScreen.ButtonClicked(0, null);
		return (CampaignController)game.CurrentFlowController;
	}

	// A pointer press and release in the middle of a Priralin UI control (positions from the top-left).
	public static void Click(Priralin.UIControl control)
	{
		Vector2 p = new Vector2(control.width / 2, control.height / 2);
		for (Priralin.UIControl c = control; c != null; c = c.parent)
		{
			p += c.position;
		}
		Press(p.x, Screen.height - p.y);
	}
}
