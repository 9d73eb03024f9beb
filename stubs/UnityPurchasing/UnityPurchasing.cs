// Stand-in for UnityEngine.Purchasing's set-up and purchases (Unity IAP): the products the builder defined are offered when the store's list (UnityEngine.StandIn.Billing) has them; a purchase is paid only when a test set Billing.approveNextPurchase, else it fails as cancelled. Answers come on the next frame; with no network the set-up never completes.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine.Purchasing
{
	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static StandardPurchasingModule instance;

		public static StandardPurchasingModule Instance()
		{
			if (instance == null)
				instance = new StandardPurchasingModule();
			return instance;
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		/// <summary>Defines a product; a second definition of the same id replaces the first.</summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			definitions.RemoveAll(d => d.id == id);
			definitions.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// Looks the defined products up in the store's list on the next frame, then calls
		/// OnInitialized, or OnInitializeFailed when the list has none of them. With no network
		/// neither comes, as the ad stand-ins load nothing then.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Debug.Log("[billing] Unity IAP: no network, waiting");
				return;
			}
			List<ProductDefinition> definitions = new List<ProductDefinition>(builder.definitions);
			ServiceQueue.Later(() =>
			{
				Product[] products = new Product[definitions.Count];
				int available = 0;
				for (int i = 0; i < definitions.Count; i++)
				{
					products[i] = new Product(definitions[i]);
					Billing.Product listed = Billing.Find(definitions[i].id);
					if (listed != null)
					{
						products[i].metadata = ProductMetadata.FromPriceText(listed.price, listed.title);
						products[i].availableToPurchase = true;
						available++;
					}
				}
				Debug.Log("[billing] Unity IAP: " + available + " of " + definitions.Count + " products available");
				if (available == 0)
				{
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
					return;
				}
				listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new ExtensionProvider());
			});
		}

		class ExtensionProvider : IExtensionProvider
		{
		}

		class StoreController : IStoreController
		{
			readonly IStoreListener listener;
			readonly ProductCollection collection;
			bool purchasing;
			int transactions;

			internal StoreController(IStoreListener listener, ProductCollection collection)
			{
				this.listener = listener;
				this.collection = collection;
			}

			public ProductCollection products
			{
				get { return collection; }
			}

			public void InitiatePurchase(string productId)
			{
				Product product = collection.WithID(productId);
				if (product == null || !product.availableToPurchase)
				{
					Debug.Log("[billing] purchase " + productId + ": product unavailable");
					ServiceQueue.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
					return;
				}
				if (purchasing)
				{
					Debug.Log("[billing] purchase " + productId + ": another purchase is pending");
					ServiceQueue.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
					return;
				}
				purchasing = true;
				bool paid = Billing.ConsumeApproval();
				Debug.Log("[billing] purchase " + productId + " (" + product.metadata.localizedPriceString + "): " + (paid ? "paid" : "cancelled"));
				ServiceQueue.Later(() =>
				{
					purchasing = false;
					if (!paid)
					{
						listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
						return;
					}
					transactions++;
					product.transactionID = "GPA.stand-in." + transactions;
					listener.ProcessPurchase(new PurchaseEventArgs(product));
				});
			}
		}
	}
}
