/*
 * Binds the Facebook plugin calls to native functions linked into the iOS app. Each public method
 * forwards its arguments unchanged. Results of asynchronous operations come back from the native
 * side, not from these calls; only IsSessionOpen returns a value directly.
 */
using System.Runtime.InteropServices;

// this _ mashup - breaking convention to produce
// better class names for the the platform being overridden
public class FacebookPlugin_iOS : Priralin.FacebookPlugin {
	
	/// <summary>
	/// "__Internal" resolves the symbol inside the app binary itself, so each extern name must
	/// match an exported native function exactly.
	/// </summary>
	[DllImport ("__Internal")]
	public static extern void _Facebook_OpenActiveSessionWithReadPermissions (string permissions, bool showLoginUI);

	[DllImport ("__Internal")]
	public static extern void _Facebook_CloseSession ();

	[DllImport ("__Internal")]
	public static extern bool _Facebook_IsSessionOpen ();

	[DllImport ("__Internal")]
	public static extern void _Facebook_SendRequest (string message, string friendList);

	[DllImport ("__Internal")]
	public static extern void _Facebook_ShareImage (string imagePath, string message, string url);

	[DllImport ("__Internal")]
	public static extern void _Facebook_ReauthorizeWithPublishPermissions (string permissions);



	public void OpenActiveSessionWithReadPermissions(string permissions, bool showLoginUI) {
		_Facebook_OpenActiveSessionWithReadPermissions(permissions, showLoginUI);
	}
	
	public void CloseSession() {
		_Facebook_CloseSession();
	}

	public bool IsSessionOpen() {
		return _Facebook_IsSessionOpen();
	}

	public void SendRequest(string message, string friendList) {
		_Facebook_SendRequest(message, friendList);
	} 

	public void ShareImage(string imagePath, string message, string url) {
		_Facebook_ShareImage(imagePath, message, url);
	}
	
	public void ReauthorizeWithPublishPermissions(string permissions) {
		_Facebook_ReauthorizeWithPublishPermissions(permissions);
	}
}
