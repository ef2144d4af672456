using UnityEngine;
using Priralin;
using System.Collections.Generic;

/// <summary>
/// App-wide services of the framework: the store the build is made for, logging, and the work done
/// each frame. The game calls Init once at start and Update once per frame.
/// </summary>
public static class Middleware
{
	public delegate void UpdateDelegate();

	static AppStore appStore = AppStore.None;

	static List<UpdateDelegate> updateDelegates = new List<UpdateDelegate>();

	/// <summary>
	/// Starts analytics and ads from the middleware config (keys mw_*, flurry_*, chartboost_*,
	/// adweight_*, ab_test_enable).
	/// </summary>
	public static void Init(ConfigFileContents config, AppStore store)
	{
		appStore = store;
		Analytics.Init(config, store);
		Adverts.Init(config);
	}

	public static AppStore GetAppStore()
	{
		return appStore;
	}

	/// <summary>
	/// The delegate runs once per frame from Update until removed; adding it twice keeps one entry.
	/// </summary>
	public static void AddUpdateDelegate(UpdateDelegate updateDelegate)
	{
		if(!updateDelegates.Contains(updateDelegate))
		{
			updateDelegates.Add(updateDelegate);
		}
	}

	public static void RemoveUpdateDelegate(UpdateDelegate updateDelegate)
	{
		updateDelegates.Remove(updateDelegate);
	}

	/// <summary>
	/// Once per frame: delivers native messages, runs the update delegates, then ads and in-app
	/// purchases.
	/// </summary>
	public static void Update()
	{
		Messaging.Update();

		// A copy, since a delegate may remove itself while the list is run.
		foreach(UpdateDelegate d in updateDelegates.ToArray())
		{
			d();
		}

		Adverts.Update();
		InAppPurchaseManager.Get().Update();
	}

	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(string message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
