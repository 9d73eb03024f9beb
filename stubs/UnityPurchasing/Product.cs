// Stand-in for UnityEngine.Purchasing's products (Unity IAP): the products the game defined, with the price, title and currency that the store's list (UnityEngine.StandIn.Billing) gives them.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable = 0,
		NonConsumable = 1,
		Subscription = 2
	}

	public class ProductDefinition
	{
		public string id { get; private set; }
		public ProductType type { get; private set; }

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }
		public string localizedTitle { get; private set; }
		public string isoCurrencyCode { get; private set; }
		public decimal localizedPrice { get; private set; }

		internal ProductMetadata(string priceString, string title, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			isoCurrencyCode = currencyCode;
			this.localizedPrice = localizedPrice;
		}

		static readonly Dictionary<char, string> currencySymbols = new Dictionary<char, string>
		{
			{ '$', "USD" }, { '€', "EUR" }, { '£', "GBP" }, { '¥', "JPY" }, { '₩', "KRW" }, { '₹', "INR" }
		};

		/// <summary>The metadata for a price text as the store shows it, e.g. "$0.99" or "EUR 1,49".</summary>
		internal static ProductMetadata FromPriceText(string priceText, string title)
		{
			// The localizedPrice is read from the shown price text here; Unity IAP takes it from
			// the store's own product data.
			priceText = priceText ?? "";
			StringBuilder number = new StringBuilder();
			StringBuilder letters = new StringBuilder();
			string currency = "";
			foreach (char c in priceText)
			{
				if (char.IsDigit(c))
					number.Append(c);
				else if (c == '.' || c == ',')
					number.Append('.');
				else if (c >= 'A' && c <= 'Z')
					letters.Append(c);
				else if (currency.Length == 0 && currencySymbols.ContainsKey(c))
					currency = currencySymbols[c];
			}
			if (letters.Length == 3)
				currency = letters.ToString();
			// Only the last separator is the decimal point; any other groups thousands.
			string digits = number.ToString();
			int point = digits.LastIndexOf('.');
			if (point >= 0)
				digits = digits.Substring(0, point).Replace(".", "") + digits.Substring(point);
			decimal price;
			if (!decimal.TryParse(digits, NumberStyles.Number, CultureInfo.InvariantCulture, out price))
				price = 0m;
			return new ProductMetadata(priceText, title ?? "", currency, price);
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; internal set; }
		public bool availableToPurchase { get; internal set; }
		public string transactionID { get; internal set; }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			metadata = new ProductMetadata("", "", "", 0m);
		}
	}

	public class ProductCollection
	{
		readonly Product[] products;

		internal ProductCollection(Product[] products)
		{
			this.products = products;
		}

		public Product[] all
		{
			get { return products; }
		}

		/// <summary>The product defined under this id, or null.</summary>
		public Product WithID(string id)
		{
			foreach (Product p in products)
			{
				if (p.definition.id == id)
					return p;
			}
			return null;
		}
	}
}
