/*
 * Placeholder store for platforms without a real one. Items become visible only after a random 5
 * to 15 s from startup. Purchase requests queue up, and Update grants them one at a time, newest
 * first: the first after 5 s, later ones 4 s apart. Grants are kept in PersistentData as numbered
 * slots, prefix plus index, each holding "itemId;count". Readers scan these slots from index 0 up
 * to the first missing one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class InAppPurchaseManager_UnityPlayer : InAppPurchaseManager
{
	// simply stores the pretend-purchases for this platform/device.
	private InAppPurchaseItemData[] itemList;

	private float timer;

	// playerprefs keys will be composed by this and an index
	private string playerPrefsPrefix = "_____fgciap_";
	
	private List<string> requestedIaps = new List<string>();

	/// <summary>
	/// Set once per instance and compared with time since startup, so the same delay applies for
	/// the whole run.
	/// </summary>
	private float randomInitDelay = UnityEngine.Random.Range(5.0f, 15.0f);

	public InAppPurchaseManager_UnityPlayer()
	{
	}

	public override void InitWithItems(InAppPurchaseItemData[] items) 
	{
		if(items != null) 
		{
			itemList = new InAppPurchaseItemData[items.Length];
			int n = 0;
			foreach (InAppPurchaseItemData item in items)
			{
				itemList[n] = new InAppPurchaseItemData(item);
				n++;
			}
		}
		else
		{
			Debug.LogError("items is null!");
		}
	}

	private bool IsAvailable() 
	{
		if (Time.realtimeSinceStartup > randomInitDelay)
		{
			return true;
		}
		return false;
	}

	public override int GetAvailableItemCount()
	{
		// Reports 0 items before the delay has passed; itemList is null if InitWithItems got null.
		if (IsAvailable())
		return itemList.Length;

		return 0;
	}

	public override InAppPurchaseItemData GetAvailableItemData(int n)
	{
		if (IsAvailable() && n < itemList.Length)
			return itemList[n];

		return null;
	}

	public override bool RequestPurchase(string itemId) 
	{
		if (!IsAvailable())
		{
			Debug.LogError("How did you get here? Investigate.");
		}

		if (itemId != null && itemId.Length>0)
		{
			// Every request resets the timer to 5 s, so a new request also postpones any grant
			// still waiting.
			timer = 5f;

			Debug.Log("Requested IAP: " + itemId);
			requestedIaps.Add(itemId);
		}

		// Returns true in every case, even for an empty id or before the items are visible.
		return true;
	}

	public override void  RestorePurchases() 
	{
		Debug.Log("RestorePurchases()");
	}

	public override int GetPurchasedQuantity(string itemId) 
	{
		int i = 0;
		// Example: with slots 0 = "gems;3" and 1 = "coins;1", asking for "coins" returns 1 and an
		// unknown id returns 0. A slot without exactly one ';' is logged and skipped.
		while(PersistentData.HasKey(playerPrefsPrefix + i.ToString())) {
			string delimited = PersistentData.GetString(playerPrefsPrefix + i.ToString(), null);
			string[] items = delimited.Split(";"[0]);
			if (items.Length != 2) {
				Debug.LogError("items.Length != 2");
			} else if (items[0].CompareTo(itemId) == 0) {
				return int.Parse(items[1]);
			}
			i++;
		}
		return 0;
	}

	public override int GetTotalNumberOfPurchasedItems() 
	{
		int count = 0;

		// Iterate as many times as we need stored delimited arrays
		int i = 0;
		while(PersistentData.HasKey(playerPrefsPrefix + i.ToString())) {
			// get delimited string
			string delimited = PersistentData.GetString(playerPrefsPrefix + i.ToString(), null);
			// turn to array
			string[] items = delimited.Split(";"[0]);
			if (items.Length != 2) {
				Debug.LogError("items.Length != 2");
			} else {
				count = count + int.Parse(items[1]);
			}
			i++;
		}
		return count;
	}

	public override int CountPendingTransactions()
	{
		// This count drives IsBusy in the base class until Update has granted every request.
		return requestedIaps.Count;
	}

	/// <summary>
	/// Finds the item's slot, or ends at the first free index, and writes the count plus one.
	/// Example: "coins" absent with two slots in use becomes slot 2 = "coins;1". A malformed slot
	/// makes it return false without writing.
	/// </summary>
	private bool GrandIAP(string itemId) 
	{
		// Find the key to save it to
		int i = 0;
		int numPurchased = 0;
		while(PersistentData.HasKey(playerPrefsPrefix + i.ToString())) {
			string delimited = PersistentData.GetString(playerPrefsPrefix + i.ToString(), null);
			string[] items = delimited.Split(";"[0]);
			if (items.Length != 2) {
				Debug.LogError("items.Length != 2");
				return false;
			} else if (items[0].CompareTo(itemId) == 0) {
				numPurchased = int.Parse(items[1]);
				break;
			}
			i++;
		}

		PersistentData.SetString(playerPrefsPrefix + i.ToString(), itemId + ";" + (numPurchased + 1).ToString());
		return true;
	}

	public override void Update() 
	{
		if (timer > 0)
		{
			timer -= Time.deltaTime;
			if (timer <= 0 && requestedIaps.Count > 0)
			{
				// Takes the most recent request first; the request is removed even when GrandIAP
				// returns false.
				GrandIAP(requestedIaps[requestedIaps.Count - 1]);
				requestedIaps.RemoveAt(requestedIaps.Count - 1);
				if (requestedIaps.Count > 0)
				{
					// When the queue is empty the timer stays at zero or below, and Update does
					// nothing until the next request.
					timer = 4f;
				}
			}
		}
	}

	public override void Shutdown() 
	{
		//Do nothing
	}

	public override void Pause() 
	{
		//Do nothing
	}

	public override void Resume() 
	{
		//Do nothing
	}
}
