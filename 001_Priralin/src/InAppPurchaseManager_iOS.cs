/// <summary>
/// Stand-in for the native StoreKit bridge of the iPhone player, which can't be had here. It
/// answers as a store that never delivers its product list: nothing is available, nothing is
/// bought, every purchase request is refused.
/// </summary>
public class InAppPurchaseManager_iOS : InAppPurchaseManager
{
	public InAppPurchaseManager_iOS()
	{
	}

	public override void InitWithItems(InAppPurchaseItemData[] itemIdList)
	{
		Middleware.Log("StoreKit: no product list for " + (itemIdList != null ? itemIdList.Length : 0) + " items");
	}

	public override int GetAvailableItemCount()
	{
		return 0;
	}

	public override InAppPurchaseItemData GetAvailableItemData(int n)
	{
		return null;
	}

	public override bool RequestPurchase(string itemId)
	{
		Middleware.LogError("StoreKit: purchase of " + itemId + " refused");
		return false;
	}

	public override void RestorePurchases()
	{
		Middleware.Log("StoreKit: nothing to restore");
	}

	public override int GetPurchasedQuantity(string itemId)
	{
		return 0;
	}

	public override int GetTotalNumberOfPurchasedItems()
	{
		return 0;
	}

	public override void Update()
	{
	}

	public override void Shutdown()
	{
	}

	public override void Pause()
	{
	}

	public override void Resume()
	{
	}

	public override int CountPendingTransactions()
	{
		return 0;
	}
}
