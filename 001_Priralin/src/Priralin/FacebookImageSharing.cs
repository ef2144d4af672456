/*
 * Drives sharing a screenshot to Facebook. Start records the text, URL and callback, begins a
 * screenshot capture, opens a read session if none is open, and registers Update with Middleware.
 * Update asks once for publish permission after the session opens. When a screenshot path exists
 * and permission has been granted, it shares the image and cleans up. A failed screenshot or a
 * denied permission also calls Cleanup, which unregisters Update. The caller's callback runs only
 * for the two success messages.
 */
using UnityEngine;

namespace Priralin {

public static class FacebookImageSharing {
	private static string screenshotPath;
	private static bool permissionRequested;
	private static bool permissionGranted;
	private static string defaultText;
	private static string defaultURL;
	private static SharingSucceededCallback completionCallback;
	private static bool facebookShareRequested = false;
	public delegate void SharingSucceededCallback();
	

	public static void Start(string defaultText, string defaultURL, SharingSucceededCallback cb) {

		// All three are required; if any is null, nothing starts and no state changes.
		if (defaultText == null || defaultURL == null || cb == null) {
			Debug.LogError("Invalid parameters to FacebookImageSharing.Start()");
			return;
		}

		FacebookImageSharing.defaultText = defaultText;
		FacebookImageSharing.defaultURL = defaultURL;
		
		completionCallback = cb;
		
		facebookShareRequested = true;
		permissionRequested = false;
		permissionGranted = false;

		screenshotPath = null;
		ScreenShotGrabber.Go(ScreenshotReady, ScreenshotFailed);

		if (!Facebook.IsSessionOpen()) {
			// Only the read permission is requested here; publish permission is requested later in
			// Update once the session is open.
			Facebook.OpenActiveSessionWithReadPermissions("email", true);
		}

		Middleware.AddUpdateDelegate(Update);
	}

	/// <summary>
	/// Resets the flags and path but not the callback, text or URL.
	/// </summary>
	static void Cleanup() {
		Middleware.RemoveUpdateDelegate(Update);
		facebookShareRequested = false;
		permissionRequested = false;
		permissionGranted = false;
		screenshotPath = null;
	}


	private static void ScreenshotReady(string path) {
		screenshotPath = path;
		Debug.Log("screenshotPath = " + screenshotPath);
	}
	
	private static void ScreenshotFailed(string message) {
		Debug.LogError("Failed taking screenshot" + message);
		Cleanup();
	}


	private static void FacebookPublishAuthorizationSucceeded(string message) {
		Debug.Log("Permission granted! " + message);
		permissionGranted = true;
	}

	private static void FacebookPublishAuthorizationFailed(string message) {
		Debug.Log("Permission denied! " + message);
		Cleanup();
	}

	private static void Update() {
		// permissionRequested makes this reauthorization happen only once per Start.
		if (facebookShareRequested && !permissionRequested && Facebook.IsSessionOpen()) {
			Facebook.reauthorizeWithPublishPermissionsSucceeded = FacebookPublishAuthorizationSucceeded;
			Facebook.reauthorizeWithPublishPermissionsFailed = FacebookPublishAuthorizationFailed;
			permissionRequested = true;
			permissionGranted = false;
			Facebook.ReauthorizeWithPublishPermissions("publish_actions");
		}

		if (facebookShareRequested && screenshotPath != null && screenshotPath.Length > 0 && permissionGranted && Facebook.IsSessionOpen()) {
			Facebook.imageSharingComplete = SharingCompleteCallback;
			Facebook.ShareImage(screenshotPath, defaultText, defaultURL);
			// Cleanup runs right after the share call, so the result arrives through
			// SharingCompleteCallback after Update has been unregistered. The completion callback
			// is not cleared and is still available at that point.
			Cleanup();
		}
	}

	private static void SharingCompleteCallback(string message) {
		// The editor plugin always answers "Native_Dialog_Success", so this branch runs there. Any
		// other message skips the callback.
		if (message == "Native_Dialog_Success" || message == "Just_Publish") {
			if (completionCallback != null) {
				completionCallback();
			}
		}

		Cleanup();
	}

	
}
}
