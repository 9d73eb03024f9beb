using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections;
using System.Collections.Generic;
using Mono.Data.Sqlite;

/// <summary>
/// Buys what the shop offers and gives the player what was bought.
/// Products with PaymentTypeID 2 are real-money in-app purchases through Unity IAP; every other
/// product, the upgrades and the characters are paid with the banked stars. A purchase is written to
/// the database and PlayerPrefs, then announced through the NotificationCenter:
/// OnBuyItem / OnUpdateItem when a product purchase / an upgrade starts; then
/// OnRevivesPurchaseComplete, OnStarsPurchaseComplete, OnBundlePurchaseComplete (bundles and power-up
/// packs), OnDoublerPurchaseComplete (star doubler and ad removal), OnItemUpgradeComplete {itemId},
/// OnUnlockCharacterComplete {character}, or TransactionCancelled when nothing was bought.
/// </summary>
public class Store : Singlet<Store>, IStoreListener
{
	/// <summary>
	/// Transactions.ItemTypeID of a product (the shop counts these against ItemLimitedCount) and of
	/// a character bought with real money. Any row turns the ads off at the next start.
	/// </summary>
	private const int productItemType = 1;
	private const int characterItemType = 2;

	private bool inited;
	private bool initializing;
	private IStoreController storeController;
	private IExtensionProvider storeExtensions;

	public bool isInited
	{
		get { return inited; }
	}

	/// <summary>
	/// Unity IAP's controller once initialisation has succeeded, else null.
	/// </summary>
	public IStoreController controller
	{
		get { return storeController; }
	}

	/// <summary>
	/// What a product row gives the player.
	/// </summary>
	enum ProductKind
	{
		Unknown,
		Revives,
		Stars,
		Bundle,
		PowerUpPack,
		Doubler,
		RemoveAds
	}

	/// <summary>
	/// The columns of a Products row that buying and crediting need.
	/// </summary>
	class ProductRow
	{
		public int itemId;
		public string productId;
		public string altProductId;
		public int paymentType;
		public float price;
		public int value;
		public string description;
		public int limitedCount;
	}

	void Awake()
	{
		// Unity IAP answers this listener for the life of the app, so it outlives scene loads.
		DontDestroyOnLoad(gameObject);
	}

	#region Unity IAP
	/// <summary>
	/// Defines the real-money products for Unity IAP: each active Products row with PaymentTypeID 2
	/// (under its ProductID and its AltProductID1), and each character with PaymentTypeID 2 (under its
	/// Character key). isInited turns true when the store answers.
	/// </summary>
	public void Init()
	{
		if (inited || initializing)
		{
			return;
		}

		initializing = true;

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		SQLite db = Singlet<GameState>.Instance.OpenDB();

		SqliteDataReader reader = db.ExecuteQuery("SELECT ProductID, AltProductID1 FROM Products WHERE PaymentTypeID = @p0 AND ItemActive = 1", (int)PaymentType.Dollars);
		while (reader.Read())
		{
			string productId = reader.GetString(0);
			UnityEngine.Purchasing.ProductType type = IsConsumable(KindOf(productId, null, false)) ? UnityEngine.Purchasing.ProductType.Consumable : UnityEngine.Purchasing.ProductType.NonConsumable;

			builder.AddProduct(productId, type);

			if (!reader.IsDBNull(1) && !string.IsNullOrEmpty(reader.GetString(1)))
			{
				builder.AddProduct(reader.GetString(1), type);
			}
		}
		reader.Close();
		reader = null;

		reader = db.ExecuteQuery("SELECT Character FROM Characters WHERE PaymentTypeID = @p0 AND CharacterActive = 0", (int)PaymentType.Dollars);
		while (reader.Read())
		{
			builder.AddProduct(reader.GetString(0), UnityEngine.Purchasing.ProductType.NonConsumable);
		}
		reader.Close();
		reader = null;

		UnityPurchasing.Initialize(this, builder);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
		storeExtensions = extensions;
		initializing = false;
		inited = true;

		if (Debug.isDebugBuild) Debug.Log("Store initialised: " + GetAllAvailiableProductIDs().Length + " products available.");
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Left uninitialised, so the next Init tries again.
		initializing = false;

		if (Debug.isDebugBuild) Debug.Log("Store initialisation failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		string productId = e.purchasedProduct.definition.id;

		if (Debug.isDebugBuild) Debug.Log("Store purchase paid: " + productId + " transaction " + e.purchasedProduct.transactionID);

		if (FindProduct(productId) != null)
		{
			ProcessPurchasedProduct(productId, e.purchasedProduct, true);
		}
		else
		{
			int characterId = FindCharacterID(productId);

			if (characterId > 0)
			{
				RecordTransaction(characterItemType, characterId);
				PerformCharacterUnlock(productId);
			}
			else
			{
				Debug.LogError("Store: paid for " + productId + ", which is neither a product nor a character.");
				NotificationCenter.DefaultCenter.PostNotification(this, "TransactionCancelled");
			}
		}

		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		if (Debug.isDebugBuild) Debug.Log("Store purchase failed: " + (product != null ? product.definition.id : "?") + " " + reason);

		NotificationCenter.DefaultCenter.PostNotification(this, "TransactionCancelled");
	}

	/// <summary>
	/// The ids of the real-money products that the store offers; empty before initialisation.
	/// </summary>
	public string[] GetAllAvailiableProductIDs()
	{
		if (storeController == null)
		{
			return new string[0];
		}

		List<string> ids = new List<string>();
		foreach (Product product in storeController.products.all)
		{
			if (product.availableToPurchase)
			{
				ids.Add(product.definition.id);
			}
		}

		return ids.ToArray();
	}

	/// <summary>
	/// Starts a real-money purchase of the first of these ids that the store offers; the answer comes
	/// to ProcessPurchase or OnPurchaseFailed.
	/// </summary>
	bool InitiatePurchase(params string[] productIds)
	{
		if (storeController == null)
		{
			if (Debug.isDebugBuild) Debug.Log("Store: purchases are not available yet.");
			Init();
			return false;
		}

		foreach (string productId in productIds)
		{
			if (string.IsNullOrEmpty(productId))
			{
				continue;
			}

			Product product = storeController.products.WithID(productId);
			if (product != null && product.availableToPurchase)
			{
				storeController.InitiatePurchase(productId);
				return true;
			}
		}

		if (Debug.isDebugBuild) Debug.Log("Store: the store does not offer " + productIds[0]);
		return false;
	}
	#endregion

	#region Products
	/// <summary>
	/// Buys the product with this ProductID (or AltProductID1): real money for PaymentTypeID 2, else
	/// the price in stars.
	/// </summary>
	public void BuyItem(string productID)
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "OnBuyItem");

		ProductRow row = FindProduct(productID);

		if (row == null)
		{
			Debug.LogError("Store: no product " + productID);
			Cancel();
			return;
		}

		if (row.limitedCount > 0 && CountTransactions(productItemType, row.itemId) >= row.limitedCount)
		{
			if (Debug.isDebugBuild) Debug.Log("Store: " + productID + " was already bought " + row.limitedCount + " times.");
			Cancel();
			return;
		}

		if (row.paymentType == (int)PaymentType.Dollars)
		{
			if (!InitiatePurchase(row.productId, row.altProductId))
			{
				Cancel();
			}
			return;
		}

		if (PayStars(Mathf.RoundToInt(row.price)))
		{
			ProcessPurchasedProduct(row.productId, null, true);
		}
	}

	/// <summary>
	/// Gives the player the product: revives, stars, a bundle's contents, a power-up pack, the star
	/// doubler or the ad removal. realPurchase records it in Transactions; a promo code grants it
	/// with realPurchase false and product null.
	/// </summary>
	public void ProcessPurchasedProduct(string productID, Product product, bool realPurchase)
	{
		ProductRow row = FindProduct(productID);

		if (row == null)
		{
			Debug.LogError("Store: no product " + productID + " to give.");
			Cancel();
			return;
		}

		if (realPurchase)
		{
			RecordTransaction(productItemType, row.itemId);
		}

		GameState gameState = Singlet<GameState>.Instance;
		ProductKind kind = KindOf(row.productId, row.description, HasBundleRows(row.itemId));

		if (Debug.isDebugBuild) Debug.Log("Store: giving " + row.productId + " (" + kind + ", value " + row.value + ")");

		switch (kind)
		{
		case ProductKind.Revives:
			gameState.playerRevives += row.value;
			PreviewLabs.PlayerPrefs.Flush();
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRevivesPurchaseComplete");
			break;

		case ProductKind.Stars:
			gameState.gameStats.stars += row.value;
			gameState.gameStats.Save();
			NotificationCenter.DefaultCenter.PostNotification(this, "OnStarsPurchaseComplete");
			break;

		case ProductKind.Bundle:
			CreditBundle(row.itemId);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnBundlePurchaseComplete");
			break;

		case ProductKind.PowerUpPack:
			CreditItem(row.description, row.value);
			PreviewLabs.PlayerPrefs.Flush();
			NotificationCenter.DefaultCenter.PostNotification(this, "OnBundlePurchaseComplete");
			break;

		case ProductKind.Doubler:
			// The stored multiplier is what GameState starts each run with.
			int multiplier = row.value > 1 ? row.value : 2;
			if (PreviewLabs.PlayerPrefs.GetInt("starMultiplier", 1) < multiplier)
			{
				PreviewLabs.PlayerPrefs.SetInt("starMultiplier", multiplier);
			}
			gameState.ResetStarMultiplier();
			PreviewLabs.PlayerPrefs.Flush();
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDoublerPurchaseComplete");
			break;

		case ProductKind.RemoveAds:
			PreviewLabs.PlayerPrefs.SetBool("showAds", false);
			PreviewLabs.PlayerPrefs.Flush();
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDoublerPurchaseComplete");
			break;

		default:
			Debug.LogError("Store: " + row.productId + " is not a known kind of product; nothing was given.");
			NotificationCenter.DefaultCenter.PostNotification(this, "TransactionCancelled");
			break;
		}
	}

	/// <summary>
	/// What a product gives: a bundle when it has Bundles rows or its ProductID starts with
	/// "bundle"; else by the ProductID naming the shop uses ("…doubler…", "…remove_ads…",
	/// "revive…" as UIReviveMenu looks revives up, "star…"); else a power-up pack when
	/// ItemDescription names the PlayerPrefs count it adds to (e.g. "Shield").
	/// </summary>
	static ProductKind KindOf(string productId, string description, bool hasBundleRows)
	{
		string id = (productId ?? string.Empty).ToLowerInvariant();

		if (hasBundleRows || id.StartsWith("bundle"))
		{
			return ProductKind.Bundle;
		}
		if (id.Contains("doubler"))
		{
			return ProductKind.Doubler;
		}
		if (id.Contains("remove_ads"))
		{
			return ProductKind.RemoveAds;
		}
		if (id.StartsWith("revive"))
		{
			return ProductKind.Revives;
		}
		if (id.StartsWith("star"))
		{
			return ProductKind.Stars;
		}
		if (!string.IsNullOrEmpty(description) && description.IndexOf(' ') < 0)
		{
			return ProductKind.PowerUpPack;
		}
		return ProductKind.Unknown;
	}

	static bool IsConsumable(ProductKind kind)
	{
		return kind != ProductKind.Doubler && kind != ProductKind.RemoveAds;
	}

	/// <summary>
	/// Adds each Bundles row of the product that the player's character level includes.
	/// </summary>
	void CreditBundle(int itemId)
	{
		List<KeyValuePair<string, int>> contents = new List<KeyValuePair<string, int>>();

		SQLite db = Singlet<GameState>.Instance.OpenDB();
		SqliteDataReader reader = db.ExecuteQuery("SELECT ItemImage, IncludedCount FROM Bundles WHERE ItemIncluded = 1 AND CharacterLevel <= @p0 AND ProductItemID = @p1", Singlet<GameState>.Instance.characterLevel, itemId);
		while (reader.Read())
		{
			contents.Add(new KeyValuePair<string, int>(reader.GetString(0), reader.GetInt32(1)));
		}
		reader.Close();
		reader = null;

		foreach (KeyValuePair<string, int> item in contents)
		{
			CreditItem(item.Key, item.Value);
		}

		Singlet<GameState>.Instance.gameStats.Save();
	}

	/// <summary>
	/// Adds count of one item: "stars" to the banked stars, "revives" to the revives, anything else
	/// to the PlayerPrefs count of that name (a power-up such as "Shield").
	/// </summary>
	void CreditItem(string item, int count)
	{
		if (string.IsNullOrEmpty(item))
		{
			return;
		}

		GameState gameState = Singlet<GameState>.Instance;
		string name = item.ToLowerInvariant();

		if (name == "star" || name == "stars")
		{
			gameState.gameStats.stars += count;
		}
		else if (name == "revive" || name == "revives" || name == "playerrevives")
		{
			gameState.playerRevives += count;
		}
		else
		{
			PreviewLabs.PlayerPrefs.SetInt(item, PreviewLabs.PlayerPrefs.GetInt(item, 0) + count);
		}
	}
	#endregion

	#region Upgrades and characters
	/// <summary>
	/// Buys the next tier of an upgrade with stars and marks it Upgraded.
	/// </summary>
	public void UpgradeItem(int itemId)
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "OnUpdateItem");

		int price = -1;
		bool upgraded = false;
		bool found = false;
		int paymentType = 0;

		SQLite db = Singlet<GameState>.Instance.OpenDB();
		SqliteDataReader reader = db.ExecuteQuery("SELECT UpgradePrice, Upgraded, PaymentTypeID FROM Upgrades WHERE UpgradeID = @p0", itemId);
		if (reader.Read())
		{
			found = true;
			price = reader.GetInt32(0);
			upgraded = reader.GetBoolean(1);
			paymentType = reader.GetInt32(2);
		}
		reader.Close();
		reader = null;

		// A negative price is the "MAX" tier, which cannot be bought.
		if (!found || upgraded || price < 0)
		{
			if (Debug.isDebugBuild) Debug.Log("Store: upgrade " + itemId + " cannot be bought.");
			Cancel();
			return;
		}

		if (paymentType == (int)PaymentType.Dollars)
		{
			Debug.LogError("Store: upgrade " + itemId + " has no store product to pay with.");
			Cancel();
			return;
		}

		if (!PayStars(price))
		{
			return;
		}

		db = Singlet<GameState>.Instance.OpenDB();
		db.ExecuteNonQuery("UPDATE Upgrades SET Upgraded = 1 WHERE UpgradeID = @p0", itemId);
		// The new checksum is stored, so the next open accepts the changed file; the shared connection stays open for its holder.
		db.SaveDBHash();

		Hashtable data = new Hashtable();
		data.Add("itemId", itemId);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnItemUpgradeComplete", data);
	}

	/// <summary>
	/// Buys a locked character: with real money when its PaymentTypeID is 2 (the store product is its
	/// Character key), else with stars.
	/// </summary>
	public void UnlockCharacter(int characterID)
	{
		string character = null;
		float price = 0f;
		int paymentType = 0;
		bool active = false;

		SQLite db = Singlet<GameState>.Instance.OpenDB();
		SqliteDataReader reader = db.ExecuteQuery("SELECT Character, CharacterPrice, PaymentTypeID, CharacterActive FROM Characters WHERE CharacterID = @p0", characterID);
		if (reader.Read())
		{
			character = reader.GetString(0);
			price = reader.GetFloat(1);
			paymentType = reader.GetInt32(2);
			active = reader.GetBoolean(3);
		}
		reader.Close();
		reader = null;

		if (character == null || active)
		{
			if (Debug.isDebugBuild) Debug.Log("Store: character " + characterID + " cannot be bought.");
			Cancel();
			return;
		}

		if (paymentType == (int)PaymentType.Dollars)
		{
			if (!InitiatePurchase(character))
			{
				Cancel();
			}
			return;
		}

		if (PayStars(Mathf.RoundToInt(price)))
		{
			PerformCharacterUnlock(character);
		}
	}

	/// <summary>
	/// Unlocks the character with this Character key, without payment.
	/// </summary>
	public void PerformCharacterUnlock(string characterKey)
	{
		SQLite db = Singlet<GameState>.Instance.OpenDB();
		int rows = db.ExecuteNonQuery("UPDATE Characters SET CharacterActive = 1 WHERE Character = @p0", characterKey);
		db.SaveDBHash();

		if (rows <= 0)
		{
			Debug.LogError("Store: no character " + characterKey + " to unlock.");
			Cancel();
			return;
		}

		Hashtable data = new Hashtable();
		data.Add("character", characterKey);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnUnlockCharacterComplete", data);
	}
	#endregion

	#region Helpers
	/// <summary>
	/// Takes the price from the banked stars. When they fall short the player is told, the
	/// purchase is cancelled and false returned.
	/// </summary>
	bool PayStars(int price)
	{
		GameStats stats = Singlet<GameState>.Instance.gameStats;

		if (stats.stars < price)
		{
			if (Debug.isDebugBuild) Debug.Log("Store: " + price + " stars needed, " + stats.stars + " banked.");

			DialogWindowManager.Open(GameStrings.Get("NOTENOUGHSTARS"));
			Cancel();
			return false;
		}

		stats.stars -= price;
		stats.Save();
		return true;
	}

	/// <summary>
	/// Posts TransactionCancelled on the next frame, as a store's refusal arrives: some callers show
	/// their loading screen only after BuyItem returns, and the notification must find it up.
	/// </summary>
	void Cancel()
	{
		StartCoroutine(PostCancelled());
	}

	IEnumerator PostCancelled()
	{
		yield return null;
		NotificationCenter.DefaultCenter.PostNotification(this, "TransactionCancelled");
	}

	/// <summary>
	/// The Products row whose ProductID, or else AltProductID1, is this id; null when none.
	/// </summary>
	ProductRow FindProduct(string productId)
	{
		if (string.IsNullOrEmpty(productId))
		{
			return null;
		}

		ProductRow row = null;

		SQLite db = Singlet<GameState>.Instance.OpenDB();
		SqliteDataReader reader = db.ExecuteQuery("SELECT ItemID, ProductID, AltProductID1, PaymentTypeID, ItemPrice, ItemOnSale, ItemSalePrice, ItemValue, ItemDescription, ItemLimitedCount FROM Products WHERE ProductID = @p0 OR AltProductID1 = @p0 ORDER BY ProductID = @p0 DESC LIMIT 1", productId);
		if (reader.Read())
		{
			row = new ProductRow();
			row.itemId = reader.GetInt32(0);
			row.productId = reader.GetString(1);
			row.altProductId = reader.IsDBNull(2) ? null : reader.GetString(2);
			row.paymentType = reader.GetInt32(3);
			// While ItemOnSale is set, ItemSalePrice replaces ItemPrice, as the shop shows it.
			row.price = (reader.GetBoolean(5) && !reader.IsDBNull(6)) ? reader.GetFloat(6) : reader.GetFloat(4);
			row.value = reader.GetInt32(7);
			row.description = reader.IsDBNull(8) ? null : reader.GetString(8);
			row.limitedCount = reader.GetInt32(9);
		}
		reader.Close();
		reader = null;

		return row;
	}

	int FindCharacterID(string characterKey)
	{
		int id = 0;

		SQLite db = Singlet<GameState>.Instance.OpenDB();
		SqliteDataReader reader = db.ExecuteQuery("SELECT CharacterID FROM Characters WHERE Character = @p0", characterKey);
		if (reader.Read())
		{
			id = reader.GetInt32(0);
		}
		reader.Close();
		reader = null;

		return id;
	}

	bool HasBundleRows(int itemId)
	{
		SQLite db = Singlet<GameState>.Instance.OpenDB();
		SqliteDataReader reader = db.ExecuteQuery("SELECT COUNT(*) FROM Bundles WHERE ProductItemID = @p0", itemId);
		bool any = reader.Read() && reader.GetInt32(0) > 0;
		reader.Close();
		reader = null;

		return any;
	}

	int CountTransactions(int itemType, int itemId)
	{
		SQLite db = Singlet<GameState>.Instance.OpenDB();
		SqliteDataReader reader = db.ExecuteQuery("SELECT COUNT(TransactionID) FROM Transactions WHERE ItemTypeID = @p0 AND ItemID = @p1", itemType, itemId);
		int count = reader.Read() ? reader.GetInt32(0) : 0;
		reader.Close();
		reader = null;

		return count;
	}

	void RecordTransaction(int itemType, int itemId)
	{
		SQLite db = Singlet<GameState>.Instance.OpenDB();
		db.ExecuteNonQuery("INSERT INTO Transactions (ItemTypeID, ItemID) VALUES (@p0, @p1)", itemType, itemId);
		// The new checksum is stored, so the next open accepts the changed file; the shared connection stays open for its holder.
		db.SaveDBHash();
	}
	#endregion
}
