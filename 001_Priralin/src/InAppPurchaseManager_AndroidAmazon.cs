/*
 * Amazon store back end. It keeps purchased counts in PersistentData under a shared prefix plus
 * the item id. The Java plugin is created lazily in the first Update, not in the constructor, and
 * only when the app store is Amazon. Once the plugin is ready, Update polls every configured item
 * at most once per cooldown. Consumables add the plugin's reported count to the stored total;
 * other items take the value the plugin returns. RequestPurchase only sends BuyItem; stored counts
 * change later through this polling.
 */
using UnityEngine;

public class InAppPurchaseManager_AndroidAmazon : InAppPurchaseManager
{
	AndroidJavaClass  m_UnityPlayerClass;
	AndroidJavaObject m_UnityActivity;
	AndroidJavaObject m_InAppPlugin;

	InAppPurchaseItemData[] m_Items;

	/// <summary>
	/// Same prefix as the Google back end, so both read and write the same PersistentData keys.
	/// </summary>
	const string iapKeyPrefix = "priralinAndroidIapDB__";

	float m_TimerCooldown;
	const float cooldownTimer = 1.0f;

	public InAppPurchaseManager_AndroidAmazon()
	{
	}

	public override void Update()
	{
		CheckInitialised();
		UpdatePurchasedItems();
	}

	public override int CountPendingTransactions()
	{
		return 0;
	}

	/// <summary>
	/// For any store other than Amazon this logs an error and returns with the plugin still null,
	/// so it runs again on every Update.
	/// </summary>
	private void CheckInitialised()
	{
		if (m_InAppPlugin == null)
		{
			Middleware.Log("Creating unity->java iap interface");

			m_UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			m_UnityActivity = m_UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

			string className = null;

			if (Middleware.GetAppStore() == AppStore.Amazon) {
				className = "com.priralin.inapp.amazon.Plugin";
			} else {
				Middleware.LogError("Unsupported store!");
				return;
			}

			m_InAppPlugin = new AndroidJavaObject(className, m_UnityActivity);
			if (m_InAppPlugin != null)
			{
				Middleware.Log("Unity->java iap interface created successfully.");
			}
		}
	}

	public override void Shutdown()
	{
		if (m_InAppPlugin != null)
		{
			m_InAppPlugin.Call("Shutdown");
			m_InAppPlugin = null;
		}
	}

	private void UpdatePurchasedItems()
	{
		if (m_InAppPlugin != null && m_Items != null)
		{
			bool isReady = m_InAppPlugin.Call<bool>("IsReady");
			if (!isReady) {
				Middleware.Log("Not ready yet! " + m_InAppPlugin.Call<string>("Status"));
			}
			// The cooldown starts at 0, so the first ready frame polls. Afterwards it drops only
			// on frames that skip polling, including frames where the plugin is not ready; at 60
			// fps that means about 60 frames between polls.
			if (isReady && m_TimerCooldown <= 0.0f) 
			{
				m_TimerCooldown = cooldownTimer;
				for (int item = 0; item < m_Items.Length; item++)
				{

					int oldCount = PersistentData.GetInt(iapKeyPrefix + m_Items[item].itemId, 0);
					int newCount = oldCount;

					if (m_Items[item].consumable)
					{
						// The returned value is added to the stored count; for example, a stored 2
						// plus a returned 1 becomes 3.
						int newConsumable =  m_InAppPlugin.Call<int>("GetConsumable", m_Items[item].itemId);
						if (newConsumable != 0) {
							Middleware.Log("Got consumable for item " + m_Items[item].itemId + ", " + newConsumable);
						}
						newCount = oldCount + newConsumable;
					}
					else
					{
						// The stored count is passed along with the id, and whatever the plugin
						// returns becomes the new count.
						newCount = m_InAppPlugin.Call<int>("GetEntitled", m_Items[item].itemId, oldCount);
					}

					// PersistentData is written only when the count changes.
					if (oldCount != newCount)
					{
						Middleware.Log(m_Items[item].itemId + " Updated item from: " + oldCount + " to " + newCount);
						PersistentData.SetInt(iapKeyPrefix + m_Items[item].itemId, newCount);
					}
				}
			}
			else
			{
				m_TimerCooldown -= Time.deltaTime;
			}
		}
	}

	public override void Pause()
	{
		if (m_InAppPlugin != null)
		{
			m_InAppPlugin.Call("Pause");
		}
		Middleware.Log("InApp plugin paused");
	}

	public override void Resume()
	{
		if (m_InAppPlugin != null)
		{
			m_InAppPlugin.Call("Resume");
		}
		Middleware.Log("InApp plugin resumed");
	}

	public override void InitWithItems(InAppPurchaseItemData[] itemIdList)
	{
		if (itemIdList != null)
		{
			m_Items = new InAppPurchaseItemData[itemIdList.Length];
			for (int n = 0; n < itemIdList.Length; n++)
			{
				m_Items[n] = new InAppPurchaseItemData(itemIdList[n]);
			}
		}
	}

	public override int GetAvailableItemCount()
	{
		// m_Items is null until InitWithItems has run with a non-null list, so calling this
		// earlier throws.
		return m_Items.Length;
	}

	public override InAppPurchaseItemData GetAvailableItemData(int n)
	{
		if (n < m_Items.Length)
		{
			return m_Items[n];
		}

		return null;
	}

	public override bool RequestPurchase(string itemId)
	{
		if (m_InAppPlugin != null)
		{
			Middleware.Log("Purchase requested for " + itemId);
			// True only means the request was sent; the purchased count updates on a later poll.
			m_InAppPlugin.Call("BuyItem", itemId);
			return true;
		}

		return false;
	}

	public override void RestorePurchases()
	{
	}

	public override int GetPurchasedQuantity(string itemId)
	{
		return  PersistentData.GetInt(iapKeyPrefix + itemId, 0);
	}

	public override int GetTotalNumberOfPurchasedItems()
	{
		if (m_Items == null || m_Items.Length == 0)
		{
			return 0;
		}

		int count = 0;
		for (int i = 0; i < m_Items.Length; i++)
		{
			count += GetPurchasedQuantity(m_Items[i].itemId);
		}
		return count;
	}

	public override void SetPublicKey(string key)
	{
		// not required for the amazon in-app-purchase
	}
}
