/*
 * Three AnalyticsInterface implementations that Analytics.GetAnalytics chooses between by
 * platform: one for iOS, one for Android, and one for every other platform. The editor variant
 * writes each call to the Unity console, which shows what would be sent.
 */
using Priralin;
using UnityEngine;


class Analytics_iOS : AnalyticsInterface
{
    public Analytics_iOS()
    {
    }

	public void Init(string apiKey)
	{
        if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
        }
	}


	public void LogEvent(string eventName, string withParams, bool timed)
	{
        if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
        }
	}

	public void EndTimedEvent(string eventName, string withParams)
	{
        if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
        }
	}

	public void SetUserId(string userId)
	{
        if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
        {
        }
	}

	public void Shutdown()
	{
	}
}





public class Analytics_Android : AnalyticsInterface
{
	private AndroidJavaObject m_Plugin;
	
	public Analytics_Android()
	{
		Debug.Log("Creating Unity->Java Flurry interface");
		if(m_Plugin != null)
		{
			Debug.Log("Flurry plugin created successfully.");
		}
		else
		{
		}
	}

	public void Init(string apiKey)
	{
		if(m_Plugin != null)
		{
		}
	}

	public void LogEvent(string eventName, string withParams, bool timed)
	{
		if(m_Plugin != null)
		{
		}
	}

	public void EndTimedEvent(string eventName, string withParams)
	{
	}

	public void SetUserId(string userId)
	{
		if(m_Plugin != null)
		{
		}
	}

	public void Shutdown()
	{
		if(m_Plugin != null)
		{
		}
	}
}


public class Analytics_Editor : AnalyticsInterface
{
    public Analytics_Editor()
    {
    }

	public void Init(string apiKey)
	{
		
	}

	public void LogEvent(string eventName, string withParams, bool timed)
	{
		// LogEvent("Start", null, false) logs "Analytics.LogEvent(Start,, False)", since a null
		// parameter string concatenates as empty and a bool prints as "False".
		string msg = "Analytics.LogEvent(" + eventName + "," + withParams + ", "+ timed.ToString() + ")";
        
        Debug.Log(msg);
	}

    public void EndTimedEvent(string eventName, string withParams)
	{
		// Uses the same format without the timed flag, e.g.
		// "Analytics.EndTimedEvent(Start,level=2)".
		string msg = "Analytics.EndTimedEvent(" + eventName + "," + withParams + ")";
        
        Debug.Log(msg);
	}

	public void SetUserId(string userId)
	{
        Debug.Log("Analytics.SetUserId(" + userId + ")");
	}

    public void Shutdown()
    {
        Debug.Log("Analytics.Shutdown()");
    }
}
