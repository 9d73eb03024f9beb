/*
 * Builds a vertically scrolling shop inside a bordered window sized to the UI camera. Populate
 * reads the SQLite database for the next upgrade of each upgrade line and for the active products,
 * instantiates their prefabs down the scroll view from startY and sets the swipe limits. Item
 * colliders are enabled only while the item lies inside the window, rechecked when the swipe
 * moves, after enabling and after notifications. Buy and update notifications disable the items
 * and fade the playlist out, and completion or cancel notifications fade it back in and re-enable
 * visible items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TouchScript.Gestures.Simple;
using DarkTonic.MasterAudio;

public class ShopMenu : MonoBehaviour {
	public BorderedQuad window;
	public float windowMinWidth;
	public Transform scrollView;
	public Transform scrollViewMask;
	public Transform shopTitle;
	public Transform upgradeTitle;
	public Transform hangingButtons;
	
	public List<Transform> itemList = new List<Transform>();
	
	public Camera uiCam;
	public MenuTouchControls touchControls; // Just here to prevent Unity from stripping the class, all functions are sent
	public SimplePanGesture panGesture;
	
	UISwipe scrollSwipe;
	Vector2 windowHalf;
	float startY;
	float yOffset = 0.55f;
	
	/// <summary>
	/// World-space rectangle of the window. It is refreshed by each Populate and used as the
	/// visibility band for colliders.
	/// </summary>
	Bounds windowBounds;
	
	SQLite sql;
	
	void Awake () {
		if (window == null) {
			window = GetComponent<BorderedQuad>();
		}
		
		if (scrollView == null) {
			scrollView = transform;
		}
		
		scrollSwipe = scrollView.GetComponent<UISwipe>();
		
		if (uiCam == null) {
			uiCam = GameObject.FindGameObjectWithTag("UICamera").camera;
		}
		
		if (panGesture == null) {
			panGesture = GetComponent<SimplePanGesture>();
		}
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnItemUpgradeComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnBuyItem");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnUpdateItem");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnStarsPurchaseComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRevivesPurchaseComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "TransactionCancelled");
		
		// In case the app isn't launched via splash screen
		if (!Singlet<Store>.Instance.isInited) {
			Singlet<Store>.Instance.Init();
		}
		
		
		Populate();
	}
	
	void OnEnable () {
		
		if (scrollSwipe != null) {
			scrollSwipe.Moving += HandleMoving;
		}
		
		StartCoroutine("ActivateItemsWithDelay");
	}
	
	void HandleMoving ()
	{
		ActivateItems(windowBounds.min.y, windowBounds.max.y);
	}
	
	void OnDisable() {
		scrollSwipe.Moving -= HandleMoving;
		
		if (sql != null) {
			sql.CloseSqlConnection();
			sql = null;
		}
		
		
	}
	
	void ActivateItems(float minBound, float maxBound) {
		// activate colliders on items, but only those in view
		for (int i=0; i < itemList.Count; i++) {
			Vector3 pos = itemList[i].position;
			// The band is shifted: items count as visible from 0.7 above the window's bottom to
			// 0.2 above its top. For example, bounds of −4 to 2 enable items with y between −3.3
			// and 2.2.
			if (pos.y < maxBound + 0.2f && pos.y > minBound + 0.7f) {
				itemList[i].GetComponent<Collider>().enabled = true;
			} else {
				itemList[i].GetComponent<Collider>().enabled = false;
			}
		}
	}
	
	// populate with items
	void Populate ()
	{		
		Transform windowTransform = window.transform;
		
		// The window fills the camera's world size minus margins, e.g. 17.78 × 10 becomes 16.78 ×
		// 8.3, and width never drops below windowMinWidth.
		window.width = ScreenSpace.GetWorldWidth() - 1.0f;
		window.height = ScreenSpace.GetWorldHeight() - 1.7f;
		if (window.width < windowMinWidth) {
			window.width = windowMinWidth;
		}
		window.Apply();
		
		windowHalf = new Vector2(window.width / 2, window.height / 2);
		
		windowTransform.localPosition = new Vector3(0, -windowHalf.y - 0.8f, windowTransform.localPosition.z);
		
		windowBounds = new Bounds(window.transform.position, new Vector3(window.width, window.height, 0));
		
		BoxCollider b = windowTransform.GetComponent <BoxCollider>();
		b.size = new Vector3(window.width, window.height, 0.5f);
		
		// startY is a running cursor in scrollView space: titles and each button take its current
		// value, and every step moves it down.
		startY = windowHalf.y - yOffset;
		
		scrollSwipe.minY = 0;
		
		sql = Singlet<GameState>.Instance.OpenDB();
		
		upgradeTitle.localPosition = new Vector3 (0, startY, upgradeTitle.localPosition.z);
		
		startY -= 0.2f;
		
		// Position upgrades
		Mono.Data.Sqlite.SqliteDataReader reader1 = sql.ExecuteQuery("SELECT DISTINCT UpgradeName FROM Upgrades WHERE UpgradeActive = 1 AND UpgradeCharacterLevel <= " + Singlet<GameState>.Instance.characterLevel);
		while(reader1.Read()) {
			// Single quotes in the name are doubled so it stays a valid SQL string literal.
			Mono.Data.Sqlite.SqliteDataReader read = sql.ExecuteQuery("SELECT UpgradeID, UpgradePrefab FROM Upgrades WHERE UpgradeName = '" + reader1.GetString(0).Replace("'", "''") + "' AND UpgradeActive = 1 AND Upgraded = 0 AND UpgradeCharacterLevel <= " + Singlet<GameState>.Instance.characterLevel + " ORDER BY UpgradeValue LIMIT 1");
			
			if (read.Read()) {
				if (Debug.isDebugBuild) {
					Debug.Log ("UpgradeID: " + read.GetInt32(0) + " UpgradePrefab: " + read.GetString(1));
				}
				InstantiatePrefab(read.GetInt32(0), read.GetString(1));
				
				startY -= 0.8f;
			}
			read.Close();
			read = null;
		}
		
		reader1.Close();
		reader1 = null;
		
		startY -= 0.5f;
		shopTitle.localPosition = new Vector3 (0, startY, shopTitle.localPosition.z);
		startY -= 0.2f;
		
		// Position whatever's for sale
		Mono.Data.Sqlite.SqliteDataReader reader = sql.ExecuteQuery("SELECT ItemID, ItemPrefab FROM Products WHERE ItemActive = 1 ORDER BY ItemOrder");
		while(reader.Read()) {
			// Products are laid out 0.8 apart in ItemOrder, below the upgrades and the shop title.
			InstantiatePrefab(reader.GetInt16(0), reader.GetString(1), true);
			
			startY += -0.8f;
		}
		
		reader.Close();
		reader = null;
		
		sql.CloseSqlConnection();
		
		sql = null;
				
		// set the mask to hide the overflow objects
		scrollViewMask.localScale = new Vector3(window.width - 0.2f, window.height - 0.12f, 1);
		
		// set scrollSwipe maxY
		scrollSwipe.maxY = -startY - windowHalf.y + 0.2f;
		
		// hanging buttons should be in snapped to the bottom of the window
		hangingButtons.localPosition = windowTransform.localPosition - new Vector3(0, windowHalf.y, 0);
	}
	
	Transform InstantiatePrefab(int id, string prefab, bool isProduct = false) {
		
		Transform button = (Transform)Instantiate(Resources.Load<Transform>("UI/" + prefab)); 
					
		button.parent = scrollView;
		button.localPosition = new Vector3(0, startY, 0);
		button.localRotation = Quaternion.identity;
		// Every button is tracked in itemList so ActivateItems and DisableItems can toggle its
		// collider.
		itemList.Add (button);
		
				
		if (isProduct) {
			// Products expect a UIBuyItem and upgrades a UIUpgradeItem on the prefab's root, and
			// either one receives the database id.
			button.GetComponent<UIBuyItem>().Init(id);
		}
		else {
			button.GetComponent<UIUpgradeItem>().Init(id);
		}
		return button;
	}
	
	void OnItemUpgradeComplete() 
	{
		
		// An upgrade changes which level comes next, so all buttons are destroyed and the list is
		// rebuilt from the database.
		foreach (Transform trans in itemList) {
			Destroy (trans.gameObject);
		}
		
		itemList.Clear();
		
		Populate();
		
		MasterAudio.FadePlaylistToVolume(1, 1);
		
		ActivateItems(windowBounds.min.y, windowBounds.max.y);
	}
	
	IEnumerator ActivateItemsWithDelay ()
	{
		// Colliders stay off until the Yielders.Get(1f) wait ends, and then only visible items
		// come back.
		DisableItems();
		
		yield return Yielders.Get(1f);
		
		ActivateItems(windowBounds.min.y, windowBounds.max.y);
	}
	
	public void DisableItems() {
		for (int i=0; i < itemList.Count; i++) {
			itemList[i].GetComponent<Collider>().enabled = false;
		}
	}
	
	void OnBuyItem() {
		// While a purchase is in progress, every item is disabled and the playlist is silenced.
		// The completion and cancel handlers below restore both.
		DisableItems();
		MasterAudio.FadePlaylistToVolume(0, 1);
	}
	
	void OnUpdateItem() {
		DisableItems();
		MasterAudio.FadePlaylistToVolume(0, 0.5f);
	}
	
	void OnStarsPurchaseComplete ()
	{
		MasterAudio.FadePlaylistToVolume(1, 1);
		
		ActivateItems(windowBounds.min.y, windowBounds.max.y);
	}
	
	void TransactionCancelled ()
	{		
		MasterAudio.FadePlaylistToVolume(1, 1);
		
		ActivateItems(windowBounds.min.y, windowBounds.max.y);
	}
	
	void OnRevivesPurchaseComplete ()
	{
		MasterAudio.FadePlaylistToVolume(1, 1);
		
		ActivateItems(windowBounds.min.y, windowBounds.max.y);
	}
	
	
}
