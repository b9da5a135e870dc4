// Stand-in for Unity IAP (UnityEngine.Purchasing): the listener, controller and product types and UnityPurchasing.Initialize,
// which hands the declared products to the fake store (FakeStore) and reports OnInitialized the next frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }
	public enum PurchaseProcessingResult { Complete }
	public enum PurchaseFailureReason { UserCancelled, PaymentDeclined }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreExtension { }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
	public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(System.Action<bool> callback); }

	public interface IPurchasingModule { }
	public class StandardPurchasingModule : IPurchasingModule
	{
		/// <summary>
		/// Each call returns a new module here, while Unity IAP hands back one shared instance.
		/// </summary>
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ProductDefinition
	{
		public string id { get; }
		public ProductType type { get; }
		public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; }
		public string localizedTitle { get; }
		public string localizedDescription { get; }
		public decimal localizedPrice { get; }
		public ProductMetadata(string priceString, string title, string description, decimal localizedPrice)
		{
			localizedPriceString = priceString; localizedTitle = title; localizedDescription = description; this.localizedPrice = localizedPrice;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public string transactionID { get; internal set; }
		public bool hasReceipt => transactionID != null;
		internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
	}

	public class ProductCollection
	{
		public Product[] all { get; }
		internal ProductCollection(IEnumerable<Product> products) { all = products.ToArray(); }
		/// <summary>
		/// An unknown id throws InvalidOperationException here, from First, while Unity IAP's
		/// WithID returns null.
		/// </summary>
		public Product WithID(string id) { return all.First(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
		/// <summary>
		/// The module argument is ignored here.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type) { definitions.Add(new ProductDefinition(id, type)); return this; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new FakeStore(listener, builder.definitions);
			Debug.Log("[UnityPurchasing] Initialize " + builder.definitions.Count + " products");
			// Initialization always reports success here, while Unity IAP can call the listener's
			// OnInitializeFailed instead.
			UniRx.FrameLoop.AfterFrames(0, () => listener.OnInitialized(store, store));
		}
	}
}
