using UnityEngine;
using System.IO;

/// <summary>
/// Takes a screenshot and reports the path of its PNG file once the engine has written it (at the
/// end of a frame), or a failure message when no file comes.
/// </summary>
public static class ScreenShotGrabber
{
	public delegate void ScreenshotReadyDelegate(string path);
	public delegate void ScreenshotFailedDelegate(string message);

	const string fileName = "screenshot.png";
	const float timeout = 5.0f;

	static string path;
	static float timeLeft;
	static ScreenshotReadyDelegate onReady;
	static ScreenshotFailedDelegate onFailed;

	public static void Go(ScreenshotReadyDelegate ready, ScreenshotFailedDelegate failed)
	{
		onReady = ready;
		onFailed = failed;

		// The engine writes a bare file name into the persistent data folder.
		path = Application.persistentDataPath + "/" + fileName;
		if(File.Exists(path))
		{
			File.Delete(path);
		}

		Application.CaptureScreenshot(fileName);
		timeLeft = timeout;
		Middleware.AddUpdateDelegate(Update);
	}

	static void Update()
	{
		if(File.Exists(path))
		{
			Middleware.RemoveUpdateDelegate(Update);
			onReady(path);
			return;
		}

		timeLeft -= Time.deltaTime;
		if(timeLeft <= 0)
		{
			Middleware.RemoveUpdateDelegate(Update);
			onFailed("no screenshot written to " + path);
		}
	}
}
