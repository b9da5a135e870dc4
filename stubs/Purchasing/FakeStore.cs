// Stand-in for the platform store behind Unity IAP: every declared product is known with the price, title and description
// that StubsData/store.json gives it; a purchase answers failed (PaymentDeclined, unpaid) the next frame unless a test
// marked it paid with FakeStore.MarkNextPurchasePaid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MiniJSON;

namespace UnityEngine.Purchasing
{
	public class FakeStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		// Stand-in only: product ids whose next purchase is paid; the owned non-consumables.
		static readonly List<string> paidNext = new List<string>();
		static readonly HashSet<string> owned = new HashSet<string>();
		static int transactions;

		public static void MarkNextPurchasePaid(string productId) { paidNext.Add(productId); }
		public static void Reset() { paidNext.Clear(); owned.Clear(); }

		readonly IStoreListener listener;
		public ProductCollection products { get; }

		internal FakeStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
		{
			this.listener = listener;
			var data = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StubsData", "store.json")));
			products = new ProductCollection(definitions.Select(d => new Product(d, Metadata((Dictionary<string, object>)data[d.id]))));
		}

		static ProductMetadata Metadata(Dictionary<string, object> p)
		{
			var price = Convert.ToDecimal(p["price"], CultureInfo.InvariantCulture);
			return new ProductMetadata("$" + price.ToString("0.00", CultureInfo.InvariantCulture), (string)p["title"], (string)p["description"], price);
		}

		public void InitiatePurchase(string productId)
		{
			var product = products.WithID(productId);
			Debug.Log("[Store] InitiatePurchase " + productId);
			UniRx.FrameLoop.AfterFrames(0, () =>
			{
				if (!paidNext.Remove(productId))
				{
					Debug.Log("[Store] purchase not paid: " + productId);
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				if (product.definition.type == ProductType.NonConsumable) owned.Add(productId);
				Deliver(product);
			});
		}

		void Deliver(Product product)
		{
			product.transactionID = "stub-transaction-" + (++transactions);
			Debug.Log("[Store] purchase paid: " + product.definition.id);
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

		public void RestoreTransactions(Action<bool> callback)
		{
			Debug.Log("[Store] RestoreTransactions");
			UniRx.FrameLoop.AfterFrames(0, () =>
			{
				foreach (var p in products.all.Where(p => owned.Contains(p.definition.id))) Deliver(p);
				callback(true);
			});
		}
	}
}
