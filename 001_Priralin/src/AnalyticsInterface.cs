/// <summary>
/// One analytics backend; Analytics picks one for the platform and forwards every call to it.
/// </summary>
public interface AnalyticsInterface
{
	void Init(string apiKey);
	void LogEvent(string eventName, string withParams, bool timed);
	void EndTimedEvent(string eventName, string withParams);
	void SetUserId(string userId);
	void Shutdown();
}
