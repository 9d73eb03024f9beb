// Stand-in for the store's billing (host side of the in-app purchase plug-ins): the product list and the one-shot switch that lets a test's purchase be paid.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	public static class Billing
	{
		/// <summary>A purchase fails as cancelled unless a test sets this; it is reset after one purchase.</summary>
		public static bool approveNextPurchase;

		static readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

		public class Product
		{
			public readonly string id;
			public readonly string price;
			public readonly string title;

			public Product(string id, string price, string title)
			{
				this.id = id;
				this.price = price;
				this.title = title;
			}
		}

		/// <summary>Puts a product in the store's list, with its localized price text and title.</summary>
		public static void AddProduct(string productId, string price, string title)
		{
			products[productId] = new Product(productId, price, title);
			Debug.Log("[billing] product " + productId + ": " + price + " \"" + title + "\"");
		}

		/// <summary>The product the store lists under this id, or null.</summary>
		public static Product Find(string productId)
		{
			Product p;
			if (productId != null && products.TryGetValue(productId, out p))
				return p;
			return null;
		}

		/// <summary>Called by a purchase: whether it is paid. The switch is spent, so the next purchase fails again.</summary>
		public static bool ConsumeApproval()
		{
			bool approved = approveNextPurchase;
			approveNextPurchase = false;
			return approved;
		}

		public static void Clear()
		{
			products.Clear();
			approveNextPurchase = false;
		}
	}
}
