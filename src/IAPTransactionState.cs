using System.Collections.Generic;

public class IAPTransactionState
{
	public IAPItem Item;
	public string TransactionID;

	public IAPTransactionState(IAPItem item, string transactionID)
	{
		Item = item;
		TransactionID = transactionID;
	}

	/// <summary>
	/// The item's store title, description and price, plus the product and transaction ids.
	/// </summary>
	public Dictionary<string, string> asDictionary()
	{
		var dict = Item.asDictionary();
		dict["ProductID"] = Item.ProductID;
		dict["TransactionID"] = string.IsNullOrEmpty(TransactionID) ? "null" : TransactionID;
		return dict;
	}
}
