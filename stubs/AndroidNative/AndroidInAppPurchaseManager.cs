// Stand-in for AndroidInAppPurchaseManager (Android Native plug-in's Google Play billing): its inventory answers the products, prices and titles that the host put in the store's list.
using UnityEngine.StandIn;

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	readonly AndroidInventory store = new AndroidInventory();

	public AndroidInventory inventory
	{
		get { return store; }
	}
}

public class AndroidInventory
{
	/// <summary>The product's details, or null when the store does not list it.</summary>
	public GoogleProductTemplate GetProductDetails(string productId)
	{
		Billing.Product p = Billing.Find(productId);
		if (p == null)
			return null;
		GoogleProductTemplate template = new GoogleProductTemplate();
		template.price = p.price;
		template.title = p.title;
		return template;
	}
}

public class GoogleProductTemplate
{
	/// <summary>The localized price text, as the store shows it.</summary>
	public string price;
	public string title;
}
