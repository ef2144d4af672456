namespace Priralin
{
/// <summary>
/// One Facebook backend: FacebookPlugin_iOS calls the native SDK, FacebookPlugin_Editor emulates
/// it. Results come back as messages to Priralin.Facebook.
/// </summary>
public interface FacebookPlugin
{
	void OpenActiveSessionWithReadPermissions(string permissions, bool showLoginUI);
	bool IsSessionOpen();
	void SendRequest(string message, string friendList);
	void ShareImage(string imagePath, string message, string url);
	void ReauthorizeWithPublishPermissions(string permissions);
}
}
