/*
 * Google Play back end that delegates to InAppPurchaseManager2. SetPublicKey initialises that
 * wrapper, and Update first pumps its polling and then reconciles the stored counts. Counts live
 * in PersistentData under the same keys as the Amazon back end. A purchase request goes out with
 * an empty developer payload.
 */
using UnityEngine;

public class InAppPurchaseManager_AndroidGoogle : InAppPurchaseManager
{

	InAppPurchaseItemData[] m_Items;

	const string iapKeyPrefix = "priralinAndroidIapDB__";

	public InAppPurchaseManager_AndroidGoogle()
	{
	}

	public override void Update()
	{
		InAppPurchaseManager2.Update();
		UpdatePurchasedItems();
	}

	public override int CountPendingTransactions()
	{
		return 0;
	}

	public override void Shutdown()
	{
		InAppPurchaseManager2.Shutdown();
	}

	/// <summary>
	/// On each ready frame every item with non-empty purchase data is counted. A consumable adds
	/// one only if its consume request is accepted. A non-consumable is set to 1. Items without
	/// data keep their stored count.
	/// </summary>
	private void UpdatePurchasedItems()
	{
		if (InAppPurchaseManager2.IsReady())
		{
			if (m_Items != null) 
			{
				for (int item = 0; item < m_Items.Length; item++)
				{

					int oldCount = PersistentData.GetInt(iapKeyPrefix + m_Items[item].itemId, 0);
					int newCount = oldCount;

					string signature = InAppPurchaseManager2.GetPurchaseData(m_Items[item].itemId);
					
					if (signature!=null && signature.Length>0)
					{
						if (m_Items[item].consumable)
						{
							// A consume resets the wrapper's countdown, so IsReady is false for
							// the rest of this loop. Later consumables are then refused, not
							// counted this pass, and retried after the refreshes.
							if (InAppPurchaseManager2.RequestConsumePurchase(m_Items[item].itemId))
							{
								newCount++;
							}
						}
						else
						{
							// Non-consumables are never reduced by this code, even when their
							// purchase data is gone.
							newCount = 1;
						}
					}

					if (oldCount != newCount)
					{
						Middleware.Log(m_Items[item].itemId + " Updated item from: " + oldCount + " to " + newCount);
						PersistentData.SetInt(iapKeyPrefix + m_Items[item].itemId, newCount);
					}
				}
			}
		}
	}


	public override void Pause()
	{
	}

	public override void Resume()
	{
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
		// The null payload is replaced by an empty string inside InAppPurchaseManager2.
		return InAppPurchaseManager2.RequestPurchase(itemId, null);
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
		int count = 0;
		if (m_Items != null)
		{
			for (int i = 0; i < m_Items.Length; i++)
			{
				count += GetPurchasedQuantity(m_Items[i].itemId);
			}
		}
		return count;
	}

	public override void SetPublicKey(string key)
	{
		// On Android this creates the Java billing object, so it must run before purchases can
		// work. A second call is refused by Init.
		InAppPurchaseManager2.Init(key);
		Debug.Log("InAppPurchaseManager_AndroidGoogle.SetPublicKey " + key);
	}

}
