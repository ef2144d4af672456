/*
 * Static wrapper around a Java billing plugin object. On platforms other than Android, Init
 * returns true and Update, Shutdown and StartCatalogQuery return at once. Init must run first with
 * a non-empty key to create the Java object. After that, Update, called every frame, spaces out up
 * to three inventory refreshes about 0.15 s apart once the plugin reports ready. IsReady stays
 * false until that countdown reaches zero. Purchases, consumes and catalog queries are therefore
 * refused right after start-up, and again after each purchase or consume request, because those
 * requests reset the countdown to three.
 */
using UnityEngine;
using System;


public static class InAppPurchaseManager2
{
	static AndroidJavaObject inAppPlugin = null;
	/// <summary>
	/// IsReady requires this counter to be zero; Update counts it down by one per refresh sent.
	/// </summary>
	static int needsInventoryUpdate = 3; // First inventory request too soon causes issue on some devices
	/// <summary>
	/// Starting above 0.15 lets the first refresh go out on the first frame the plugin is ready
	/// instead of waiting.
	/// </summary>
	static float inventoryUpdateTimer = 1f;


	// -----------------------------------------------------------------------------------------
	// PUBLIC INTERFACE
	// -----------------------------------------------------------------------------------------
	public static bool Init(string publicKey)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return true;
		}
	
		// A second Init is refused while the Java object exists; Shutdown sets it back to null,
		// which allows Init again.
		if (inAppPlugin != null)
		{
			UnityEngine.Debug.LogError("AndroidInAppPuchaseManager2 Already initialised.");
			return false;
		}

		if (publicKey == null || publicKey.Length == 0)
		{
			UnityEngine.Debug.LogError("Invalid android public key.");
			return false;
		}

		AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject unityActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

		string className = "com.priralin.androidBillingV3.Plugin";
		inAppPlugin = new AndroidJavaObject(className, unityActivity);
		if (inAppPlugin != null)
		{
			inAppPlugin.Call("Init", publicKey);
			return true;
		}
		else
		{
			UnityEngine.Debug.LogError("Unable to create billing class!");
			return false;
		}

	}

	/// <summary>
	/// Logs an error whenever the plugin is null, so the getters below log on every call made
	/// before Init.
	/// </summary>
	static bool isInitialised { get {
		if (inAppPlugin == null) {
			UnityEngine.Debug.LogError("InAppPuchaseManager2 was not properly initialised.");
			return false;
		} else {
			return true;
		}
	}}


	// This must be called frequently (every frame, or at least many times per second),
	// because this is where the interface to the native android billing code is polled.
	public static void Update()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}

		// Example after a purchase sets the counter to 3 and the timer to 1. The first ready frame
		// sends a refresh at once (1 > 0.15), leaving 2 and timer 0. Each further refresh waits
		// for more than 0.15 s of frame time, so IsReady turns true about 0.3 s later at the
		// earliest. While the plugin is not ready, time keeps building up, so a refresh fires on
		// the first ready frame.
		if (needsInventoryUpdate>0) {
			inventoryUpdateTimer += Time.deltaTime;
			if (inventoryUpdateTimer>0.15f) {
				if (inAppPlugin!=null && inAppPlugin.Call<bool>("IsReady")==true) {
					RequestInventoryUpdate();
					needsInventoryUpdate--;
					inventoryUpdateTimer=0f;
				}
			}
		}
	}

	public static void Shutdown()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		if (isInitialised)
		{
			inAppPlugin.Call("Shutdown");
			inAppPlugin = null;
		}
	}


	// We can call this function to query for information about arbitrary products, when we
	// know their product IDs.
	public static void StartCatalogQuery(string[] productIdList)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}

		if (IsReady()==false)
		{
			UnityEngine.Debug.LogError("StartCatalogQuery - manager is not ready.");
			return;
		}
		if (isInitialised && productIdList != null && productIdList.Length>0)
		{
			// The ids are joined with semicolons; for {"a","b","c"} the Java side gets "a;b;c". A
			// null or empty array sends nothing.
			string commaSeparatedList = null;
			for (int i=0; i<productIdList.Length; i++) {
				if (commaSeparatedList == null) {
					commaSeparatedList = productIdList[i];
				} else {
					commaSeparatedList = commaSeparatedList + ";" + productIdList[i];
				}
			}
			inAppPlugin.Call("StartCatalogQuery", commaSeparatedList);
		}
	}

	public static string GetProductDescription(string productId)
	{
		// Returns null before Init or for a null or empty id, without calling Java.
		if (isInitialised && productId != null && productId.Length>0)
		{
			return inAppPlugin.Call<string>("GetProductDescription", productId);
		}
		return null;
	}

	public static string GetProductPrice(string productId)
	{
		if (isInitialised && productId != null && productId.Length>0)
		{
			return inAppPlugin.Call<string>("GetProductPrice", productId);
		}
		return null;
	}

	public static bool RequestPurchase(string itemId, string developerPayload)
	{
		if (IsReady()==false)
		{
			UnityEngine.Debug.LogError("RequestPurchase - manager is not ready.");
			return false;
		}

		if (isInitialised!=true)
		{
			UnityEngine.Debug.LogError("Not initialised");
			return false;
		}
		if (itemId==null || itemId.Length==0)
		{
			UnityEngine.Debug.LogError("Invalid itemId");
			return false;
		}

		if (developerPayload==null) {
			// A null string cannot be passed on to the java method,
			// so an empty payload is used instead.
			developerPayload = String.Empty;
		}

		if (inAppPlugin != null)
		{
			// A string[] converts to the params object[] parameter, so Java receives two separate
			// arguments, the item id and the payload.
			string[] args = new string[2];
			args[0] = itemId;
			args[1] = developerPayload;
			inAppPlugin.Call("RequestPurchase", args);
			
			// Resets the countdown, so the inventory is refreshed three more times before IsReady
			// is true again.
			needsInventoryUpdate = 3;
			inventoryUpdateTimer = 1f;
		}

		// True means the request was handed to Java, not that the purchase finished.
		return true;
	}

	public static void RequestInventoryUpdate()
	{
		if (isInitialised)
		{
			inAppPlugin.Call("RequestInventoryUpdate");
		}
	}

	public static string GetPurchaseData(string itemId)
	{
		if (isInitialised && itemId != null && itemId.Length>0)
		{
			return inAppPlugin.Call<string>("GetPurchaseData", itemId);
		}
		return null;
	}

	public static string GetPurchaseSignature(string itemId)
	{
		if (isInitialised && itemId != null && itemId.Length>0)
		{
			return inAppPlugin.Call<string>("GetPurchaseSignature", itemId);
		}
		return null;
	}

	public static string GetOrderId(string itemId)
	{
		if (isInitialised && itemId != null && itemId.Length>0)
		{
			return inAppPlugin.Call<string>("GetOrderId", itemId);
		}
		return null;
	}



	public static bool RequestConsumePurchase(string itemId)
	{
		if (IsReady()==false)
		{
			UnityEngine.Debug.LogError("RequestConsumePurchase - manager is not ready.");
			return false;
		}
		if (isInitialised && itemId != null && itemId.Length>0)
		{
			inAppPlugin.Call("RequestConsumePurchase", itemId);

			// Same reset as a purchase: further consumes are refused until the refreshes have run.
			needsInventoryUpdate = 3;
			inventoryUpdateTimer = 1f;

			return true;
		}
		return false;
	}

	public static bool IsReady() {
		// Asks the Java object on every call, in addition to checking the countdown.
		return (needsInventoryUpdate==0) && inAppPlugin != null && inAppPlugin.Call<bool>("IsReady") == true;
	}

	public static int CountOwnedProducts() {
		// Returns 0 before Init or after Shutdown.
		return inAppPlugin != null ? inAppPlugin.Call<int>("CountOwnedItems") : 0;
	}
}
