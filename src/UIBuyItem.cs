/*
 * Fills one store tile from the Products row whose ItemID matches itemId and sends a purchase
 * request when the tile is clicked. Init picks the localized name columns from the saved system
 * language and chooses the sale or regular price. For payment type 2 it substitutes the Android
 * store's localized price, and it shows a currency icon chosen by payment type. SetItemValue draws
 * the item value as digit sprites. When a type 2 product has no store details, Init destroys the
 * tile and returns false. OnClick logs an analytics event and asks the Store to buy productID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class UIBuyItem : UIStoreItem {

	public string productID;

	public Sprite[] currencySprites;
	public UnityEngine.UI.Text title;
	public UnityEngine.UI.Text priceText;
	public UnityEngine.UI.Image currencyImage;

	public RectTransform numberTemplate;
	public Sprite[] numberSprites;

	private string localizedPrice;
	private int paymentType;

	public override bool Init ()
	{
		// Builds the column suffix: "en" uses the base columns, while "pt-BR", for example,
		// becomes "_pt_BR", so ItemName_pt_BR is read.
		string language = PlayerPrefs.GetString("systemLanguage", "en");
		if (language == "en") {
			language = string.Empty;
		} else {
			language = "_" + language.Replace('-', '_');
		}

		SQLite db = Singlet<GameState>.Instance.OpenDB();
		SqliteDataReader reader = db.ExecuteQuery("SELECT ProductID , ItemPrice , ItemValue , ItemName" + language + " , ItemImage , ItemOnSale , ItemSalePrice , ItemSpecialText" + language + " , PaymentTypeID, AltProductID1 FROM Products WHERE ItemID = " + itemId);
		
		if (reader.Read()) {

			productID = reader.GetString(0);
			paymentType = reader.GetInt32(8);

			// Column 5 is ItemOnSale; when it is true, the sale price in column 6 replaces the
			// regular price in column 1.
			if (reader.GetBoolean(5)) {
				localizedPrice = reader.GetFloat(6).ToString();
			} else {
				localizedPrice = reader.GetFloat(1).ToString();
			}

			if (paymentType == 2) {
				if (Debug.isDebugBuild)
					Debug.Log("Getting info on Product ID: " + productID);

				GoogleProductTemplate product = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(productID);
				if (product == null) {
					reader.Close();
					reader = null;
					Destroy(gameObject);
					return false;
				}
				localizedPrice = product.price;
			} else if (paymentType != 1 && paymentType != 3) {
				localizedPrice = "$" + localizedPrice;
			}

			priceText.text = localizedPrice;

			// paymentType is an index into currencySprites; an out-of-range type or an empty slot
			// hides the icon and centres the price text.
			if (currencySprites.Length > paymentType) {
				if (currencySprites[paymentType] != null) {
					currencyImage.gameObject.SetActive(true);
					currencyImage.sprite = currencySprites[paymentType];
					priceText.alignment = TextAnchor.MiddleLeft;
				} else {
					currencyImage.gameObject.SetActive(false);
					priceText.alignment = TextAnchor.MiddleCenter;
				}
			} else {
				currencyImage.gameObject.SetActive(false);
				priceText.alignment = TextAnchor.MiddleCenter;
			}

			title.text =  reader.GetString(3);

			if (!reader.IsDBNull(4)) {
				SetItemImage(reader.GetString(4));
			}
			
			SetItemValue(reader.GetFloat(2).ToString());

			if (!reader.IsDBNull(7) && specialBanner != null && specialBannerText != null) {
				specialBanner.SetActive(true);
				specialBannerText.text = reader.GetString(7);
			} else if (specialBanner != null) {
				specialBanner.SetActive(false);
			}
		}
		reader.Close();
		reader = null;
		// Also returns true when no row matched, which leaves the tile's fields as they were.
		return true;
	}

	void SetItemValue(string itemValue)
	{
		float currentPos = 0.0f;
		RectTransform tempItemValue;
		Sprite numberSprite = null;
		int siblingIndex = numberTemplate.GetSiblingIndex();
		List<RectTransform> values = new List<RectTransform>();

		// Each trailing "000" becomes one copy of the template, placed 46 units further left, and
		// the copy keeps the template's current sprite; for example, "25000" adds one copy and
		// leaves "25".
		while (itemValue.EndsWith("000")) {
			tempItemValue = (RectTransform) Instantiate(numberTemplate);
			tempItemValue.SetParent(numberTemplate.parent, false);

			tempItemValue.anchoredPosition = new Vector2(currentPos, 0f);
			values.Add(tempItemValue);

			itemValue = itemValue.Substring(0, itemValue.Length - 3);
			currentPos -= 46f;
		}

		// The remaining digits are placed right to left, 15 units apart, and the leftmost one
		// reuses numberTemplate itself rather than a copy. Every character must be a digit from 0
		// to 9 to index numberSprites.
		for (int i = itemValue.Length - 1; i >= 0; i--) {
			numberSprite = numberSprites[int.Parse(itemValue[i].ToString())];
			if (i == 0) {
				// the last digit
				numberTemplate.anchoredPosition = new Vector2(currentPos, 0f);
				numberTemplate.GetComponent<UnityEngine.UI.Image>().sprite = numberSprite;
				values.Add(numberTemplate);
			} else {
				tempItemValue = (RectTransform) Instantiate(numberTemplate);
				tempItemValue.SetParent(numberTemplate.parent, false);

				tempItemValue.anchoredPosition = new Vector2(currentPos, 0f);
				tempItemValue.GetComponent<UnityEngine.UI.Image>().sprite = numberSprite;
				values.Add(tempItemValue);
				currentPos -= 15f;
			}
		}

		for (int i = 0; i < values.Count; i++) {
			// Moves each digit object just before the template's original sibling position, which
			// sets their drawing order among the other children.
			values[i].SetSiblingIndex(siblingIndex - 1);
		}

	}

	public void OnClick()
	{
		// Flurry
		Dictionary<string, string> flurryArgs = new Dictionary<string, string>();
		flurryArgs.Add("ItemID", productID.ToString());
		NerdFlurry.Instance.LogEvent("Buy_Item", flurryArgs, false);

		if (paymentType == 2) {
			// Only a type 2 purchase shows the loading screen before BuyItem is called.
			Singlet<LoadingScreen>.Instance.ShowLoadingScreen(false);
		}
		Singlet<Store>.Instance.BuyItem(productID);
	}
}
