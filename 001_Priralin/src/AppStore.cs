/// <summary>
/// The store a build is made for; Middleware.GetAppStore answers it. None is a build for no
/// particular store (the desktop player), so no store-specific branch runs.
/// </summary>
public enum AppStore
{
	None = 0,
	GooglePlay,
	GooglePlayRussia,
	Amazon,
	AmazonUS,
	FaceBook,
}
