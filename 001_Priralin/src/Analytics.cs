/*
 * Wraps an AnalyticsInterface backend, chosen by platform, behind static calls and keeps the
 * analytics user id and A/B test group in PersistentData. Init picks the API key from config by
 * store and platform, assigns or clears the test group, makes sure a user id is stored, then
 * initialises the backend. LogEvent and EndTimedEvent add the current test group suffix to each
 * event name. The disabled flag turns Init, LogEvent and EndTimedEvent into no-ops, but SetUserId
 * and Shutdown still reach the backend.
 */
using System;
using Priralin;
using UnityEngine;


public class Analytics
{
	#region Analytics Wrapper stuff
    private static AnalyticsInterface _analytics = null;
    /// <summary>
    /// Creates the backend on first use and reuses it afterwards: iOS and Android each get their
    /// own backend, and every other platform gets the editor backend.
    /// </summary>
    private static AnalyticsInterface GetAnalytics()
    {
        if(_analytics == null)
        {
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _analytics = new Analytics_iOS();
            }
            else if(Application.platform == RuntimePlatform.Android)
            {
                _analytics = new Analytics_Android();
            }
            else
            {
                _analytics = new Analytics_Editor();
            }
        }
        return _analytics;
    }

	public static bool disabled = false;
	public static void Init(ConfigFileContents config, AppStore store)
	{
        if(disabled)
            return;
        
		if(config == null)
		{
			Debug.LogError("config is null");
		}

		AnalyticsInterface analytics = GetAnalytics();
        string apiKey = null;

        // On Android with a store other than GooglePlay or Amazon, and on non-mobile platforms,
        // apiKey stays null; a missing config key gives an empty string instead.
        if(store == AppStore.GooglePlay && Application.platform == RuntimePlatform.Android)
        {
            apiKey = config.GetString("flurry_googleplay", String.Empty);
        }
        else if(store == AppStore.Amazon && Application.platform == RuntimePlatform.Android)
        {
            apiKey = config.GetString("flurry_amazon", String.Empty);
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            apiKey = config.GetString("flurry_ios", String.Empty);
        }

        if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
    		if(apiKey == null)
    		{
    			Debug.LogWarning("Analytics key not configured properly.");
    		}
        }

		// While ab_test_enable is "true" the group is drawn once and kept across sessions; turning
		// the flag off deletes it, so event names lose their suffix.
		if(config.ContainsKey("ab_test_enable") && config.GetString("ab_test_enable", String.Empty) == "true")
		{
			if(!PersistentData.HasKey("FGC_Analytics_ABTestGroup"))
			{
				// A Random.value above 0.5 gives "_A" and anything else gives "_B", which splits
				// users roughly evenly.
				if(UnityEngine.Random.value > 0.5f)
				{
					PersistentData.SetString("FGC_Analytics_ABTestGroup", "_A");
				}
				else
				{
					PersistentData.SetString("FGC_Analytics_ABTestGroup", "_B");
				}
			}
		}
		else
		{
			PersistentData.DeleteKey("FGC_Analytics_ABTestGroup");
		}

		string userId = GetUserId();
		// The id is made only once per install; later sessions hand the stored one to the backend.
		if(userId == null)
		{
			// determine a unique user id for this user
			// (try to avoid being affected by user tampering)
			string timePart = DateTime.Now.ToLocalTime().ToString();
			string randomPart = UnityEngine.Random.Range(0, Int32.MaxValue).ToString();
			string devicePart = UnityEngine.SystemInfo.deviceModel;
			// The hash of time, a random number and the device model gives an id such as
			// "user_123456789"; Analytics.SetUserId stores it so later Init calls find it.
			string hash = Mathf.Abs((timePart + randomPart + devicePart).GetHashCode()).ToString();

			string newUserId = "user_" + hash;
			UnityEngine.Debug.Log(newUserId);
			Analytics.SetUserId(newUserId);
		}
		else
		{
			analytics.SetUserId(userId);
		}

		analytics.Init(apiKey);
	}

    public static string GetTestGroup()
    {
        return PersistentData.GetString("FGC_Analytics_ABTestGroup", string.Empty);
    }

    public static void SwitchTestGroup()
    {
        // When no group is stored the empty string is written back, so this only toggles an
        // existing "_A" or "_B".
        string newTest = string.Empty;
        if(GetTestGroup() == "_A")
        {
            newTest = "_B";
        }
        else if(GetTestGroup() == "_B")
        {
            newTest = "_A";
        }
        PersistentData.SetString("FGC_Analytics_ABTestGroup", newTest);
    }

	public static void LogEvent(string eventName, string withParams = null, bool timed = false)
	{
        if(disabled)
            return;
        
		AnalyticsInterface analytics = GetAnalytics();
		if(analytics != null)
		{
			// With group "_A", LogEvent("LevelStart") reaches the backend as "LevelStart_A".
			analytics.LogEvent(eventName + Analytics.GetTestGroup(), withParams, timed);
		}
	}

	public static void EndTimedEvent(string eventName, string withParams)
	{
        if(disabled)
            return;
        
		AnalyticsInterface analytics = GetAnalytics();
		if(analytics != null)
		{
			analytics.EndTimedEvent(eventName + Analytics.GetTestGroup(), withParams);
		}
	}

    public static void SetUserId(string userId)
    {
		PersistentData.SetString("AnalyticsUserId", userId);
        
        AnalyticsInterface analytics = GetAnalytics();
        if(analytics != null)
        {
            analytics.SetUserId(userId);
        }
    }

	public static string GetUserId()
	{
		// Returns null when the key is absent, and Init treats that as a first run.
		if(PersistentData.HasKey("AnalyticsUserId"))
			return PersistentData.GetString("AnalyticsUserId", null);
		else return null;
	}

	public static void Shutdown()
	{
		AnalyticsInterface analytics = GetAnalytics();
		if(analytics != null)
		{
			analytics.Shutdown();
		}
	}
	#endregion
}
