using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays one sequence of full-screen pictures, "folder/sequence_n" for n = 1, 2, ... while they
/// load, each for PICTURE_TIME seconds and faded in and out over MaxFadeTime, and then tells its
/// messenger with ButtonType_ImageTimer (5). Drawn in OnGUI; it has no prefab.
/// </summary>
public class ImagePlayer : Popup
{
	private const float PICTURE_TIME = 5f;

	public float MaxFadeTime = 1f;
	/// <summary>
	/// Seconds played so far.
	/// </summary>
	public float timeGone;

	private Texture2D[] pictures;
	private bool finished;

	public ImagePlayer(string imageFolder, Messenger messageTo, int sequence)
	{
		this.messageTo = messageTo;

		List<Texture2D> loaded = new List<Texture2D>();
		for (int n = 1; ; n++)
		{
			Texture2D picture = Resources.Load(imageFolder + "/" + sequence + "_" + n) as Texture2D;
			if (picture == null)
			{
				break;
			}
			loaded.Add(picture);
		}
		pictures = loaded.ToArray();
	}

	public override GameObject GetPrefab()
	{
		return null;
	}

	/// <summary>
	/// time is the time passed since the last update.
	/// </summary>
	public override void Update(float time)
	{
		if (!finished)
		{
			timeGone += time;
			if (timeGone >= pictures.Length * PICTURE_TIME)
			{
				finished = true;
				messageTo.ButtonClicked(ButtonType_ImageTimer, this);
			}
		}
		base.Update(time);
	}

	public override void OnGUI()
	{
		if (finished)
		{
			return;
		}
		int n = (int)(timeGone / PICTURE_TIME);
		if (n >= pictures.Length)
		{
			return;
		}
		// Fully shown except within MaxFadeTime of either end of its time.
		float shown = timeGone - n * PICTURE_TIME;
		float alpha = Mathf.Min(1f, Mathf.Min(shown, PICTURE_TIME - shown) / MaxFadeTime);
		GUI.color = new Color(1f, 1f, 1f, alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), pictures[n]);
	}

	/// <summary>
	/// Stops the pictures at once; the messenger is not told.
	/// </summary>
	public void Shutdown()
	{
		finished = true;
	}
}
