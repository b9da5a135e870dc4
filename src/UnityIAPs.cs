using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store listener. Registers the products of IAPService.Items, fills in their store data, and
/// reports the end of each purchase to IAPService.CurrentInstance (which changes when the scene
/// reloads, while this instance stays).
/// </summary>
public class UnityIAPs : IStoreListener
{
	public static UnityIAPs Instance = null;

	public IStoreController StoreController;
	public bool DataFetched = false;
	IExtensionProvider extensions;

	public UnityIAPs()
	{
		Instance = this;
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (var item in IAPService.Items.Values)
		{	builder.AddProduct(item.ProductID, item.IAPType == IAPItemType.BundleDurable ? ProductType.NonConsumable : ProductType.Consumable);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("UnityIAPs: store data fetched.");
		StoreController = controller;
		this.extensions = extensions;

		foreach (var product in controller.products.all)
		{
			IAPItem item;
			if (IAPService.Items.TryGetValue(product.definition.id, out item))
			{	item.StoreProduct = product.metadata;
			}
		}

		DataFetched = true;
		IAPService.CurrentInstance.ProductDataFetched.Value = true;
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		var iaps = IAPService.CurrentInstance;
		var state = new IAPTransactionState(IAPService.Items[e.purchasedProduct.definition.id], e.purchasedProduct.transactionID);

		// Ended first: ending closes the open menu, and completion opens the thank-you popup.
		EndPurchase(iaps);
		iaps.IAPCompleted.Value = state;
		if (e.purchasedProduct.hasReceipt)
		{	iaps.IAPValidated.Value = state;
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		var iaps = IAPService.CurrentInstance;
		// Only "Failed" raises the HUD banner; a cancel by the player passes silently.
		iaps.IAPNotCompleted.Value = new IAPNotCompleted(IAPService.Items[product.definition.id],
			reason == PurchaseFailureReason.UserCancelled ? "Cancelled" : "Failed", reason.ToString());
		EndPurchase(iaps);
	}

	/// <summary>
	/// Restored purchases arrive outside BuyIAP, so false is sent only to close a purchase that
	/// is running (false closes whatever menu is open).
	/// </summary>
	void EndPurchase(IAPService iaps)
	{
		if (iaps.PurchaseInProgress.Value)
		{	iaps.PurchaseInProgress.Value = false;
		}
	}

	public void RestorePurchases()
	{
		extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debug.Log("UnityIAPs: restore finished: " + result));
	}
}
