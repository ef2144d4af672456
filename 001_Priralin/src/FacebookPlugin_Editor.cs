/*
 * Emulates the Facebook plugin inside the editor. Session state lives in a field and is mirrored
 * to a persistent flag, so a login survives restarts of play mode. Calls that would produce native
 * callbacks instead queue messages on the editor messaging plugin. Answer and SendRequest reach
 * that plugin only when Messaging.plugin is a MessagingPlugin_Editor; otherwise they only log.
 * SendRequest answers with one of five canned friend-request results picked at random.
 */
using UnityEngine;
using System;

// this _ mashup - breaking convention to produce
// better class names for the the platform being overridden
public class FacebookPlugin_Editor : Priralin.FacebookPlugin {
	
	/// <summary>
	/// The stored value is 1 while an emulated login is remembered and 0 after CloseSession.
	/// </summary>
	private static string prefsKey = "Priralin.FacebookPlugin_Editor.WasSessionOpen";

	bool sessionOpen = false;

	public void OpenActiveSessionWithReadPermissions(string permissions, bool showLoginUI) {
		Debug.Log("OpenActiveSessionWithReadPermissions(" + permissions + ", " + showLoginUI + ")");
		// A remembered login reopens without UI. Without one, the session opens only when
		// showLoginUI is true. With showLoginUI false and no flag, sessionOpen keeps whatever
		// value it already had.
		if (PersistentData.GetInt(prefsKey, 0) == 1) {
			sessionOpen = true;
		} else if (showLoginUI) {
			PersistentData.SetInt(prefsKey, 1);
			sessionOpen = true;
		}
	}
	
	/// <summary>
	/// Clears both the persisted flag and the field, so the next open call needs showLoginUI again.
	/// </summary>
	public void CloseSession() {
		PersistentData.SetInt(prefsKey, 0);
		sessionOpen = false;
	}

	public bool IsSessionOpen() {
		return sessionOpen;
	}
	public void ShareImage(string imagePath, string message, string url) {
		Debug.Log("ShareImage("+imagePath+", "+message+", "+url+")");
		// Always reports success, so callers see the same path as a completed native share dialog.
		Answer("Priralin.Facebook.ImageSharingComplete", "Native_Dialog_Success");
	}

	public void ReauthorizeWithPublishPermissions(string permissions) {
		Debug.Log("ReauthorizeWithPublishPermissions("+permissions+")");
		// Echoes the requested permissions back as the success argument.
		Answer("Priralin.Facebook.ReauthorizeWithPublishPermissionsSucceeded", permissions);
	}

	// emulate the native answer: the permission is granted, the image is posted
	static void Answer(string command, string argument) {
		MessagingPlugin_Editor messagingPlugin = Messaging.plugin as MessagingPlugin_Editor;
		if (messagingPlugin != null) {
			messagingPlugin.AddMessage(command, argument);
		}
	}

	public void SendRequest(string message, string friendList) {
		Debug.Log("SendRequest(" + message + ", " + friendList);

		if (!sessionOpen) {
			Debug.Log("(session is closed, nothing done)");
			return;
		}

		MessagingPlugin_Editor messagingPlugin = Messaging.plugin as MessagingPlugin_Editor;

		if (messagingPlugin != null) {
			string command = "Priralin.Facebook.DialogCompleteWithUrl";
	
	
			// emulate a selection
			int emulationIndex = UnityEngine.Random.Range(0, 5);
	
			switch (emulationIndex) {
			case 0:
				Debug.Log("Emulating three of the same users");
				// %5B and %5D are URL-encoded square brackets, so these parameters read to[0],
				// to[1] and to[2] once decoded.
				messagingPlugin.AddMessage(command, "fbconnect://success?request=135059623328608&to%5B0%5D=100000000000001&to%5B1%5D=100000000000002&to%5B2%5D=100000000000003");
				break;
			case 1:
				Debug.Log("Emulating no users selected");
				messagingPlugin.AddMessage(command, "fbconnect://success");
				break;
			case 2:
				Debug.Log("Emulating one new user");
				// The random id lies between int.MaxValue/2 and int.MaxValue - 1, so it never
				// equals the fixed 15-digit ids used in the other cases.
				messagingPlugin.AddMessage(command, "fbconnect://success?request=135059623328608&to%5B0%5D=" + UnityEngine.Random.Range(int.MaxValue/2, int.MaxValue));
				break;
			case 3:
				Debug.Log("Emulating one of the same user");
				messagingPlugin.AddMessage(command, "fbconnect://success?request=135059623328608&to%5B0%5D=100000000000001");
				break;
			case 4:
				Debug.Log("Emulating four new users");
				string requestsString = "fbconnect://success?request=135059623328608";
				for (int i = 0; i < 4; i++) {
					// Appends to[0] through to[3], each with its own random id.
					requestsString += "&to%5B" + i + "%5D=" + UnityEngine.Random.Range(int.MaxValue/2, int.MaxValue);
				}
				messagingPlugin.AddMessage(command, requestsString);
				break;
			}
		}
	}
}
