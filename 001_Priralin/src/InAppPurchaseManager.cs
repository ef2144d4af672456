/*
 * Abstract base for the in-app purchase back ends. Get picks one implementation on first use and
 * returns that same instance afterwards. Android chooses Amazon or Google by app store, iPhone
 * gets the iOS class, and every other platform gets the placeholder. The virtual receipt methods
 * and SetPublicKey default to doing nothing or reporting nothing. GetAvailableItemData(string) is
 * built on the abstract count and index lookups.
 */
using UnityEngine;

public abstract class InAppPurchaseManager
{
	/// <summary>
	/// Created by the first Get call and never replaced, so one back end serves the whole run.
	/// </summary>
	static InAppPurchaseManager s_InAppPurchase = null;

	public virtual void SetPublicKey(string key)
	{
	}

	/// <summary>
	/// Only the placeholder among the subclasses shown ever reports pending transactions, so this
	/// is false for the Amazon and Google back ends.
	/// </summary>
	public virtual bool IsBusy()
	{
		return CountPendingTransactions() > 0;
	}

	public InAppPurchaseItemData GetAvailableItemData(string id)
	{
		// Linear search that returns the first item with a matching id, or null when none matches
		// or no items are available yet.
		for (int i = 0; i < GetAvailableItemCount(); i++)
		{
			InAppPurchaseItemData itemData = GetAvailableItemData(i);
			if (itemData.itemId == id)
			{
				return itemData;
			}
		}

		return null;
	}

	public static InAppPurchaseManager Get()
	{
		if (s_InAppPurchase == null)
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				if (Middleware.GetAppStore() == AppStore.Amazon)
				{
					s_InAppPurchase = new InAppPurchaseManager_AndroidAmazon();
					Middleware.Log("Android Amazon In-App Purchase instantiated");
				} else {
					s_InAppPurchase = new InAppPurchaseManager_AndroidGoogle();
					Middleware.Log("Android Google In-App Purchase instantiated");
				}
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				s_InAppPurchase = new InAppPurchaseManager_iOS();
				Middleware.Log("iOS In-App Purchase instantiated");
			}
			else
			{
				// Covers the editor and desktop players, which have no real store.
				s_InAppPurchase = new InAppPurchaseManager_UnityPlayer();
				Middleware.Log("Unity player (Placeholder) In-App Purchase instantiated");
			}
		}

		return s_InAppPurchase;
	}

	/// <summary>
	/// By default there are no receipts; the receipt getters return null for any index.
	/// </summary>
	public virtual int CountStoredReceipts()
	{
		return 0;
	}

	public virtual string GetStoredReceiptBase64EncodedData(int receiptIndex)
	{
		return null;
	}

	public virtual string GetStoredReceiptItemId(int receiptIndex)
	{
		return null;
	}

	// Internal implementation starts here...
	public abstract void InitWithItems(InAppPurchaseItemData[] itemIdList);
	public abstract int GetAvailableItemCount();
	public abstract InAppPurchaseItemData GetAvailableItemData(int n);
	public abstract bool RequestPurchase(string itemId);
	public abstract void RestorePurchases();
	public abstract int GetPurchasedQuantity(string itemId);
	public abstract int GetTotalNumberOfPurchasedItems();
	public abstract void Update();
	public abstract void Shutdown();
	public abstract void Pause();
	public abstract void Resume();
	public abstract int CountPendingTransactions();
}
