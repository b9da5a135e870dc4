// Stand-in for the platform store behind Unity IAP: every declared product is known with a price; a purchase answers
// failed (PaymentDeclined, unpaid) the next frame unless a test marked it paid with FakeStore.MarkNextPurchasePaid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		// Stand-in only: product ids whose next purchase is paid, prices/titles a test sets, the owned non-consumables.
		static readonly List<string> paidNext = new List<string>();
		static readonly Dictionary<string, ProductMetadata> catalogue = new Dictionary<string, ProductMetadata>();
		static readonly HashSet<string> owned = new HashSet<string>();
		static int transactions;

		public static void MarkNextPurchasePaid(string productId) { paidNext.Add(productId); }
		public static void SetProduct(string productId, decimal price, string title, string description = "")
		{
			catalogue[productId] = new ProductMetadata("$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), title, description, "USD", price);
		}
		public static void Reset() { paidNext.Clear(); catalogue.Clear(); owned.Clear(); }

		readonly IStoreListener listener;
		public ProductCollection products { get; }

		internal FakeStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
		{
			this.listener = listener;
			products = new ProductCollection(definitions.Select(d => new Product(d, Metadata(d.id))));
		}

		static ProductMetadata Metadata(string id)
		{
			ProductMetadata m;
			return catalogue.TryGetValue(id, out m) ? m : new ProductMetadata("$0.99", id, "", "USD", 0.99m);
		}

		public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId)); }

		void InitiatePurchase(Product product)
		{
			Debug.Log("[Store] InitiatePurchase " + (product == null ? "unknown product" : product.definition.id));
			StandInFrames.Next(() =>
			{
				if (product == null) return;
				if (!paidNext.Remove(product.definition.id))
				{
					Debug.Log("[Store] purchase not paid: " + product.definition.id);
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				if (product.definition.type == ProductType.NonConsumable) owned.Add(product.definition.id);
				Deliver(product);
			});
		}

		void Deliver(Product product)
		{
			product.transactionID = "stub-transaction-" + (++transactions);
			product.receipt = "{\"Store\":\"FakeStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.id + "\"}";
			Debug.Log("[Store] purchase paid: " + product.definition.id);
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

		public void RestoreTransactions(Action<bool> callback)
		{
			Debug.Log("[Store] RestoreTransactions");
			StandInFrames.Next(() =>
			{
				foreach (var p in products.all.Where(p => owned.Contains(p.definition.id))) Deliver(p);
				callback(true);
			});
		}
	}
}
