/// <summary>
/// A serializable record of one store item: id, display title and description, price and currency
/// as strings, and whether it can be consumed. The copy constructor copies every field one by one;
/// a null argument throws NullReferenceException when its first field is read. The purchase
/// managers use this constructor to keep their own copies of the item lists they are given.
/// ToString prints consumable as yes or no.
/// </summary>
[System.Serializable]
public class InAppPurchaseItemData
{
	public InAppPurchaseItemData()
	{
	}

	public InAppPurchaseItemData(InAppPurchaseItemData other)
	{
		this.itemId = other.itemId;
		this.title = other.title;
		this.description = other.description;
		this.price = other.price;
		this.currency = other.currency;
		this.consumable = other.consumable;
	}

	public InAppPurchaseItemData(string itemId, string title, string description, string price, string currency, bool consumable)
	{
		this.itemId = itemId;
		this.title = title;
		this.description = description;
		this.price = price;
		this.currency = currency;
		this.consumable = consumable;
	}

	public string itemId;
	public string title;
	public string description;
	public string price;
	public string currency;
	public bool consumable;


	public override string ToString()
	{
		return "itemId=" + itemId
		+ " title=" + title
		+ " description=" + description
		+ " price=" + price
		+ " currency=" + currency
		+ " consumable=" + (consumable ? "yes" : "no");
	}




}
