/*
 * Describes a store product by id and price, and a singleton manager with an init flag, load and
 * purchase callbacks, and the last purchased product.
 */
using UnityEngine;

using DarkTonic.MasterAudio;

public class OneStoreProduct {
	public string id;
	public float price;
	
	public OneStoreProduct() {}
	
	public OneStoreProduct( string theId, float thePrice ) {
		id = theId;
		price = thePrice;
	}
	
	/// <summary>
	/// Puts the won sign before the raw price, e.g. 1200 gives "₩1200".
	/// </summary>
	public string localizedPrice {
		get {
			return string.Format( "₩{0}", price );
		}
	}
}

public class OneStoreIapManager : Singlet<OneStoreIapManager> {

	const string appId = "YOUR_ONESTORE_APP_ID";
	
	bool inited = false;
    
	public System.Action<bool> OnProductsLoaded;
	public System.Action<bool> OnPurchaseComplete;
	
	public OneStoreIapManager(){}

	public bool isInited {
		get {
			return inited;
		}
	}
	
	public OneStoreProduct lastPurchasedProduct {
		get;
		private set;
	}
}
