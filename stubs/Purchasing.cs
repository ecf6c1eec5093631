// Stand-in for Unity IAP (UnityEngine.Purchasing) and the Google Play store behind it. Billing is
// not rebuilt here: the store sells the products given to the builder, at one price, and a purchase
// answers unpaid unless a test's own call sets UnityPurchasing.testStorePays; then ProcessPurchase
// gets a Google Play receipt in Unity's form.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public enum PurchaseProcessingResult { Complete, Pending }

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance () { return new StandardPurchasingModule (); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition> ();

		public static ConfigurationBuilder Instance (StandardPurchasingModule module) { return new ConfigurationBuilder (); }

		public ConfigurationBuilder AddProduct (string id, ProductType type)
		{
			products.Add (new ProductDefinition { id = id, type = type });
			return this;
		}
	}

	public class ProductDefinition
	{
		public string id;
		public ProductType type;
	}

	public class ProductMetadata
	{
		public decimal localizedPrice;
		public string isoCurrencyCode;
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public string receipt;
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public interface IStoreListener
	{
		void OnInitialized (IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed (InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args);
		void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		void InitiatePurchase (string productId);
	}

	public interface IExtensionProvider { }

	public static class UnityPurchasing
	{
		/// <summary>Not Unity API: only a test's own call sets it; while false, no purchase is paid.</summary>
		public static bool testStorePays;

		public static void Initialize (IStoreListener listener, ConfigurationBuilder builder)
		{
			if (builder.products.Count == 0) {
				listener.OnInitializeFailed (InitializationFailureReason.NoProductsAvailable);
				return;
			}
			var store = new Store { listener = listener, products = builder.products };
			listener.OnInitialized (store, store);
		}

		class Store : IStoreController, IExtensionProvider
		{
			public IStoreListener listener;
			public List<ProductDefinition> products;

			public void InitiatePurchase (string productId)
			{
				var definition = products.Find (p => p.id == productId);
				var product = new Product {
					definition = definition ?? new ProductDefinition { id = productId },
					metadata = new ProductMetadata { localizedPrice = 0.99m, isoCurrencyCode = "USD" }
				};
				if (definition == null) {
					listener.OnPurchaseFailed (product, PurchaseFailureReason.ProductUnavailable);
				} else if (!testStorePays) {
					listener.OnPurchaseFailed (product, PurchaseFailureReason.PaymentDeclined);
				} else {
					product.receipt = GooglePlayReceipt (productId);
					listener.ProcessPurchase (new PurchaseEventArgs { purchasedProduct = product });
				}
			}

			// Unity's receipt: Store, TransactionID and a Payload holding Google's purchase json
			// and its signature.
			static string GooglePlayReceipt (string productId)
			{
				string orderId = "GPA." + Guid.NewGuid ().ToString ("N").Substring (0, 16);
				string json = JsonSerializer.Serialize (new {
					orderId, productId, purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds (), purchaseState = 0,
					purchaseToken = Guid.NewGuid ().ToString ("N")
				});
				string signature = Convert.ToBase64String (SHA256.HashData (Encoding.UTF8.GetBytes (json)));
				string payload = JsonSerializer.Serialize (new { json, signature });
				return JsonSerializer.Serialize (new { Store = "GooglePlay", TransactionID = orderId, Payload = payload });
			}
		}
	}
}
