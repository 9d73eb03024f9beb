/*
 * Builds a scrolling shop list from the game's SQLite database and keeps it in step with
 * purchases. Populate runs on enable. It first lists the cheapest unbought tier of each active
 * upgrade. Once the Store is inited, it then lists the purchasable products. InstantiatePrefab
 * places each row's prefab under content at a running sibling index and records bookmark indices,
 * which GoToBookmark and the GoToItem overloads use to scroll content. Purchase notifications
 * registered in Start force a full rebuild, while an upgrade notification carrying an itemId
 * re-inits only that row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DarkTonic.MasterAudio;
using Mono.Data.Sqlite;
using PreviewLabs;
using UI = UnityEngine.UI;

public class StoreMenu : Singlet<StoreMenu>
{
	/// <summary>
	/// Parent of every instantiated row; the scroll methods move the list by setting its
	/// anchoredPosition.
	/// </summary>
	public RectTransform content;
	public RectTransform shopMessage;
	
	/// <summary>
	/// Holds only items whose Init succeeded; a prefab whose Init fails still takes a sibling slot
	/// but is not listed here.
	/// </summary>
	public List<UIStoreItem> itemList = new List<UIStoreItem>();
	/// <summary>
	/// Maps a key to a child index of content: "UpgradeItem" to 0, each non-upgrade item's id as a
	/// string, and each product prefab name to the index of its first row.
	/// </summary>
	private Dictionary<string,int> bookmarks = new Dictionary<string, int>();	
	
	public bool populated = false;
	/// <summary>
	/// Next child slot for InstantiatePrefab; reset to 2 before the upgrade rows and advanced by 3
	/// before the product rows.
	/// </summary>
	private int siblingIndex;
	/// <summary>
	/// Opened by Populate and shared by its nested queries; closed and cleared in OnDisable.
	/// </summary>
	private SQLite sql;
	/// <summary>
	/// Kept so that a new GoToBookmark stops a pending scroll before starting another.
	/// </summary>
	private IEnumerator goToChildCoroutine;
	private UIUpgradeItem recentlyUpgradedItem;
	
	void OnEnable()
	{
		// Init runs only while the Store is not yet inited, so repeated enables don't run it
		// again.
		if (!Store.Instance.isInited)
		{
			Store.Instance.Init();
		}

		Populate();
	}
	
	void Start()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "OnItemUpgradeComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnStarsPurchaseComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRevivesPurchaseComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnBundlePurchaseComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnDoublerPurchaseComplete");
	}
	
    void OnDisable()
    {
        // Only an open connection is closed, and clearing sql makes a later OnDisable skip it
        // until Populate opens a new one.
        if (sql != null && sql.IsConnectionOpen())
        {
            sql.CloseSqlConnection();
            sql = null;
        }
    }

	/// <summary>
	/// Makes buttons interactable when the item's world y lies strictly between minBound + 0.7 and
	/// maxBound + 0.2; items outside that band are never disabled here. Example: bounds -5 and 5
	/// accept y from -4.3 to 5.2.
	/// </summary>
	void ActivateItems(float minBound, float maxBound)
	{
		for(int i = 0; i < itemList.Count; i++)
		{
			Vector3 pos = itemList[i].transform.position;
			
			if(pos.y < maxBound + .2f && pos.y > minBound + .7f)
			{
				itemList[i].button.interactable = true;
			}
		}
	}

	/// <summary>
	/// Doubles each single quote so the value can sit inside a '...' SQL literal, so it's becomes
	/// it''s; null passes through as null.
	/// </summary>
	static string EscapeSql(string value)
	{
		return value == null ? null : value.Replace("'", "''");
	}
	
	// Populate Stores Items
	void Populate(bool forceRepopulate = false)
	{
		// Without forceRepopulate this runs only until a successful product load sets populated;
		// the purchase handlers force it, so that the list shows what was bought.
		if(!populated || forceRepopulate)
		{
			if(itemList.Count != 0)
			{
				RemoveAllItems();
			}
			
			// The dictionary must be empty here or Add throws on the duplicate key, so it is
			// cleared even when no items existed.
			bookmarks.Clear();
			// The "UpgradeItem" bookmark points at child 0, the top of content.
			bookmarks.Add("UpgradeItem", 0);
			siblingIndex = 2;

			sql = GameState.Instance.OpenDB();
			// Returns one row per distinct active upgrade name unlocked at the current character
			// level; each name is then resolved to a single tier by the inner query.
			SqliteDataReader reader = sql.ExecuteQuery("SELECT DISTINCT UpgradeName FROM Upgrades WHERE UpgradeActive = 1 AND UpgradeCharacterLevel <= " + GameState.Instance.characterLevel);

			while(reader.Read())
			{
				// For this name, picks the unbought active tier with the lowest UpgradeValue; a
				// name whose tiers are all bought gets no row.
				SqliteDataReader sqReader = sql.ExecuteQuery("SELECT UpgradeID, UpgradePrefab FROM Upgrades WHERE UpgradeName = '" + EscapeSql(reader.GetString(0)) + "' AND UpgradeActive = 1 AND Upgraded = 0 AND UpgradeCharacterLevel <= " + GameState.Instance.characterLevel + " ORDER BY UpgradeValue LIMIT 1");
				if(sqReader.Read())
				{
					if(Debug.isDebugBuild) Debug.Log("UpgradeID: " + sqReader.GetInt32(0) + " UpgradePrefab: " + sqReader.GetString(1));
					InstantiatePrefab(sqReader.GetInt32(0), sqReader.GetString(1));
				}
				
				sqReader.Close();
				sqReader = null;
			}
			
			reader.Close();
			reader = null;

			// Product rows are added only when the Store is inited; otherwise the connect message
			// shows and populated stays false, so the next enable tries again.
			if(Store.Instance.isInited)
			{
				// Leaves three slots between the last upgrade row and the first product row.
				siblingIndex+=3;

				// The message shows while the "showAds" preference is true, which is also the
				// default when it is unset; otherwise it is hidden.
				if (PreviewLabs.PlayerPrefs.GetBool("showAds", true))
                {	
				    shopMessage.GetComponent<UI.Text>().text = GameStrings.Get("REMOVEADTEXT");
				}
				else
					shopMessage.gameObject.SetActive(false);
				
				string lastItemPrefab = string.Empty;
				StringBuilder sb = new StringBuilder();
				sb.Append("SELECT ItemID, ItemPrefab, ItemLimitedCount FROM Products WHERE ");

                // With no IDs from the Store, every active product is listed. With IDs,
                // PaymentTypeID 2 rows are kept only when ProductID or AltProductID1 matches one
                // of them, whatever their ItemActive. Other payment types are kept only when
                // active. Example: IDs a and b give "(PaymentTypeID = 2 AND (ProductID IN
                // ('a','b') OR AltProductID1 IN ('a','b'))) OR (PaymentTypeID != 2 AND ItemActive
                // = 1)".
                string[] productIDs = Store.Instance.GetAllAvailiableProductIDs();
                if(productIDs == null || productIDs.Length == 0)
                {
                    sb.Append("ItemActive = 1 ");
                }
                else
                {
                    sb.Append("(PaymentTypeID = 2 AND (ProductID IN (");
                    for(int y = 0; y < productIDs.Length; y++)
                    {
                        if(y > 0)
                        {
                            sb.Append(",");
                        }

                        sb.Append("'");
                        sb.Append(EscapeSql(productIDs[y]));
                        sb.Append("'");
                    }

                    sb.Append(") OR AltProductID1 IN (");
                    for(int y = 0; y < productIDs.Length; y++)
                    {
                        if(y > 0)
                        {
                            sb.Append(",");
                        }

                        sb.Append("'");
                        sb.Append(EscapeSql(productIDs[y]));
                        sb.Append("'");
                    }

                    sb.Append("))) OR (PaymentTypeID != 2 AND ItemActive = 1) ");
                }

				sb.Append("ORDER BY ItemOrder");

				if(Debug.isDebugBuild) Debug.Log(sb.ToString());
				SqliteDataReader sqReader = sql.ExecuteQuery(sb.ToString());
				
				while(sqReader.Read())
				{
					int id = sqReader.GetInt32(0);
					string prefab = sqReader.GetString(1);
					int maxBuy = sqReader.GetInt32(2);
					
					// A limit of 0 means unlimited; otherwise the row shows only while its
					// Transactions count (ItemTypeID 1) is below the limit, so a limit of 1 with
					// one transaction hides it.
					if(maxBuy == 0 || sql.ExecuteScalar("SELECT COUNT(ItemID) FROM Transactions WHERE ItemTypeID = 1 AND ItemID = " + id) < maxBuy)
					{
						RectTransform item = InstantiatePrefab(id, prefab);
						// Only the first row of each prefab gets a prefab-name bookmark; the
						// ContainsKey check stops Add from throwing when that prefab reappears
						// after a different one.
						if(lastItemPrefab != prefab && !bookmarks.ContainsKey(prefab))
						{
							bookmarks.Add(prefab, item.GetSiblingIndex());
						}
					}
					
					// Updated even for rows hidden by their purchase limit.
					lastItemPrefab = prefab;
				}
				
				sqReader.Close();
				sqReader = null;
				
				populated = true;
			}
			else
			{
				shopMessage.GetComponent<UI.Text>().text = "Connect to internet to see available items.";
			}

			// Every rebuild scrolls the list back to the top.
			content.anchoredPosition = Vector2.zero;
		}
	}
	
	// Take a prefab, instanciate it and add it to the list of items.
	RectTransform InstantiatePrefab(int id, string prefab)
	{
		// Loads the prefab from Resources under "UI/"; SetParent with false keeps its local layout
		// rather than its world position.
		RectTransform ob = (RectTransform)Instantiate(Resources.Load<RectTransform>("UI/" + prefab));
		ob.SetParent(content, false);
		ob.SetSiblingIndex(siblingIndex);
		
		UIStoreItem item = ob.GetComponent<UIStoreItem>();
		if(item.Init(id))
		{
			itemList.Add(item);
			
			if(item as UIUpgradeItem == null)
			{
				// Dictionary.Add throws on a repeated key, so each non-upgrade id must appear at
				// most once per population.
				bookmarks.Add(id.ToString(), siblingIndex);
			}
		}
		
		// Advances even when Init fails, so a failed item still takes its slot.
		siblingIndex++;
		return ob;
	}
	
	/// <summary>
	/// Tries each comma-separated part in order and scrolls to the first known one; if no part
	/// matches, nothing moves. For example, "x,UpgradeItem" with x unknown scrolls to child 0.
	/// </summary>
	public void GoToBookmark(string bookmark)
	{
		// Split bookmark here if comma exists
		string[] bookmarkParts = bookmark.Split(new char[] { ',' });
		for (int i = 0; i < bookmarkParts.Length; i++)
		{
			if ((bookmarks.ContainsKey(bookmarkParts[i])))
			{
				if (goToChildCoroutine != null) StopCoroutine(goToChildCoroutine);
				goToChildCoroutine = GoToChild(bookmarks[bookmarkParts[i]]);
				StartCoroutine(goToChildCoroutine);
				break;
			}
		}
	}

    IEnumerator GoToChild(int childIndex = 0)
	{
        // Waits one frame so that newly added children have laid-out positions before they are
        // read.
        yield return null;
        
		float posY = content.GetChild(childIndex).localPosition.y;
        
		if(Debug.isDebugBuild) Debug.Log("Found item: " + childIndex + " and moving content to: " + (-(posY + 10f)));
        // Moves content to the negated child y minus 10; a child at y -300 gives
        // anchoredPosition.y 290.
        content.anchoredPosition = new Vector2(content.anchoredPosition.x, -(posY + 10f));
	}

	/// <summary>
	/// Scrolls to the first listed item of type T, or, with a nonzero id, to the first of that type
	/// with that itemId. Unlike GoToChild, it adds 20 to the position and does not wait a frame.
	/// With no match, content stays where it is.
	/// </summary>
	public void GoToItem<T>(int id = 0) where T : UIStoreItem
	{
		for(int i = 0; i < itemList.Count; i++)
		{
			if(itemList[i] as T != null)
			{
				if(id == 0 || itemList[i].itemId == id)
				{
					float posY = itemList[i].transform.localPosition.y;
					content.anchoredPosition = new Vector2(content.anchoredPosition.x, posY + 20f);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Tries an exact productID match first, then falls back to the first UIBuyItem whose productID
	/// starts with prodId, ignoring case.
	/// </summary>
	public void GoToItem(string prodId)
	{
		bool b = false;
		for(int i = 0; i < itemList.Count; i++)
		{
			if(itemList[i] as UIBuyItem != null)
			{
				if(Debug.isDebugBuild) Debug.Log("Found UIBuyItem: " + itemList[i].itemId);
				if((itemList[i] as UIBuyItem).productID == prodId)
				{
					float posY = itemList[i].transform.localPosition.y;
					content.anchoredPosition = new Vector2(content.anchoredPosition.x, posY + 20f);
					if(Debug.isDebugBuild) Debug.Log("Found item and moving content to: " + (posY + 20f));
					b = true;
					break;
				}
			}
		}
		
		if(!b)
		{
			for(int i = 0; i < itemList.Count; i++)
			{
				if((itemList[i] as UIBuyItem != null) && (itemList[i] as UIBuyItem).productID.StartsWith(prodId, System.StringComparison.OrdinalIgnoreCase))
				{
					float posY = itemList[i].transform.localPosition.y;
					content.anchoredPosition = new Vector2(content.anchoredPosition.x, posY + 20f);
					b = true;
					break;
				}
			}
		}
	}
	
	// Disable a list of items.
	public void DisableItems()
	{
		for(int i = 0; i < itemList.Count; i++)
		{
			itemList[i].button.interactable = false;
		}
	}
	
	public void CloseWindow()
	{
		MenuUIManager.Instance.CloseShop();
	}
	
	// Remove all items in the stores list.
	void RemoveAllItems()
	{
		foreach(UIStoreItem item in itemList)
		{
			Destroy(item.gameObject);
		}
		
		itemList.Clear();
        bookmarks.Clear();
	}
	
	void OnItemUpgradeComplete(Notification notification = null)
	{
		// With an itemId, only that upgrade row is re-pointed at the next unbought tier of the
		// same upgrade name, and its effect plays 0.6 s later. If no tier is left, the row keeps
		// its data. Without an itemId, the whole list is rebuilt.
		if(notification != null && notification.data.Contains("itemId"))
		{
			foreach(UIStoreItem item in itemList)
			{
				if(item as UIUpgradeItem != null && item.itemId == (int)notification.data["itemId"])
				{
					SQLite localSql = GameState.Instance.OpenDB();
					SqliteDataReader reader = localSql.ExecuteQuery("SELECT UpgradeID FROM Upgrades WHERE UpgradeName = (SELECT UpgradeName FROM Upgrades WHERE UpgradeID = " + item.itemId + ") AND UpgradeActive = 1 AND Upgraded = 0 GROUP BY UpgradeName HAVING MIN(UpgradeValue) ORDER BY UpgradeCharacterLevel, UpgradePrice");
					if(reader.Read())
					{
						recentlyUpgradedItem = (UIUpgradeItem)item;
						recentlyUpgradedItem.Init(reader.GetInt32(0));
						Invoke("PlayUpgradeFX", 0.6f);
					}
					
					reader.Close();
					reader = null;
					break;
				}
			}
		}
		else
		{
			if(Debug.isDebugBuild) Debug.Log("OnItemUpgradeComplete - repopulate");
			Populate(true);
		}
		
		// The sound plays in both branches.
		MasterAudio.PlaySoundAndForget("fanFare", 1f, null, 0f, "fanFare1");
	}

	void OnStarsPurchaseComplete()
	{
		// Each purchase handler rebuilds the list so it shows what was bought, then plays the same
		// sound.
		Populate(true);
		MasterAudio.PlaySoundAndForget("fanFare", 1f, null, 0f, "fanFare1");
	}

	void OnBundlePurchaseComplete()
	{
		Populate(true);
		MasterAudio.PlaySoundAndForget("fanFare", 1f, null, 0f, "fanFare1");
	}

	void OnRevivesPurchaseComplete()
	{
		Populate(true);
		MasterAudio.PlaySoundAndForget("fanFare", 1f, null, 0f, "fanFare1");
	}
	
	void OnDoublerPurchaseComplete()
	{
		Populate(true);
		MasterAudio.PlaySoundAndForget("fanFare", 1f, null, 0f, "fanFare1");
	}
	
	void PlayUpgradeFX()
	{
		// Holds the last upgrade row re-inited by OnItemUpgradeComplete.
		if(recentlyUpgradedItem != null)
		{
			recentlyUpgradedItem.PlayUpgradeFx();
		}
	}
}
