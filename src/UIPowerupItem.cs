/*
 * Store entry that fills itself from one row of the SQLite Products table. It shows a price
 * formatted by payment type, a currency icon, and the number of this item the player owns, read
 * from PlayerPrefs. Init must run before OnClick or UpdateHaveCount, since it sets the product ID,
 * payment type and PlayerPrefs key they use. OnClick logs analytics and passes the purchase to the
 * Store singleton.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using System.Globalization;

/// <summary>
/// UI powerup item.
/// </summary>
public class UIPowerupItem : UIStoreItem
{
	#region variables
	// In-app ID (MUST match the ID in the app store)
	public string productID;
	public Sprite[] currencySprites;

	public Text title;
	public Text priceText;
	public Image currencyImage;
	public Text currentNumber;

	private string localizedPrice;
	private float price;
	private int paymentType;

	private UnityEngine.Purchasing.Product product;

	private string playerPrefKey;
	#endregion

	#region public methods
	public override bool Init()
	{
		// English reads the base ItemName column; other languages read a suffixed column, e.g.
		// pt-BR reads ItemName_pt_BR.
		string language = PreviewLabs.PlayerPrefs.GetString ("systemLanguage", "en");
		if (language == "en") {
			language = string.Empty;
		} else 
		{
			language = "_" + language.Replace('-', '_');
		}

		SQLite db = Singlet<GameState>.Instance.OpenDB ();
		// The reader indexes below depend on this column order, e.g. 5 is ItemOnSale, 7 is
		// PaymentTypeID and 9 is ItemSpecialText.
		SqliteDataReader itemReader = db.ExecuteQuery("SELECT ProductID , ItemPrice , ItemValue , ItemName" + language + " , ItemImage , ItemOnSale , ItemSalePrice , PaymentTypeID , ItemDescription , ItemSpecialText FROM Products WHERE ItemID = " + itemId);
		// When no row matches, nothing is filled in and Init still returns true.
		if(itemReader.Read())
		{
			productID = itemReader.GetString(0);
			paymentType = itemReader.GetInt32(7);

			if(itemReader.GetBoolean(5))
			{
				price = itemReader.GetFloat(6);
			}else
			{
				price = itemReader.GetFloat(1);
			}

			// Types 1 and 3 show a whole number with the current culture's group separators, e.g.
			// 1500 shows as 1,500 under en-US. Type 2 uses the store's localized price string, and
			// any other type gets a dollar sign.
			if(paymentType == 1)
			{
				localizedPrice = price.ToString("N0", CultureInfo.CurrentCulture);
			}else if (paymentType == 2)
			{
				product = Singlet<Store>.Instance.controller.products.WithID(productID);
				// When the store does not know the product, this entry is removed from the UI and
				// Init returns false.
				if(product == null)
				{
					itemReader.Close();
					itemReader = null;
					Destroy(gameObject);
					return false;
				}
				localizedPrice = product.metadata.localizedPriceString;
			}else if (paymentType == 3)
			{
				localizedPrice = price.ToString("N0", CultureInfo.CurrentCulture);
			}else
			{
				localizedPrice = "$" + price.ToString();
			}

			priceText.text = localizedPrice;

			// Figure the currency icon, if null or index is to big, hide the icon
			// and center the text.
			if(currencySprites.Length > paymentType && currencySprites[paymentType] != null)
			{
				currencyImage.gameObject.SetActive(true);
				currencyImage.sprite = currencySprites[paymentType];
				priceText.alignment = TextAnchor.MiddleLeft;
			}else
			{
				currencyImage.gameObject.SetActive(false);
				priceText.alignment = TextAnchor.MiddleCenter;
			}
				
			title.text = itemReader.GetString(3);

			// Try to set the item image.
			if(!itemReader.IsDBNull(4))
			{
				SetItemImage(itemReader.GetString(4));
			}

            // The ItemDescription column supplies the PlayerPrefs key under which the owned count
            // is stored.
            playerPrefKey = itemReader.GetString(8);

			UpdateHaveCount();

			if(!itemReader.IsDBNull(9) && specialBanner != null && specialBannerText != null)
			{
				specialBanner.SetActive(true);
				specialBannerText.text = itemReader.GetString(9);
			}else if(specialBanner != null)
			{
				specialBanner.SetActive(false);
			}
		}

		itemReader.Close();
		itemReader = null;
		return true;
	}

	public void OnClick()
	{
		if (GameParameters.Instance.flurryActive)
		{
			var parameters = new Dictionary<string, string>();
			parameters.Add("ItemID", productID.ToString());
			NerdFlurry.Instance.LogEvent("Buy_Item", parameters, false);
		}
			
		if(GameParameters.Instance.facebookAnalyticsActive)
		{
			string title = null;
			string currency = null;
			double price = 0;

			// Only payment type 2 sets product. Other types report the displayed title, the
			// PaymentType name and the local price.
			if (product != null && product.metadata != null)
			{
				title = product.metadata.localizedTitle;
				currency = product.metadata.isoCurrencyCode;
				price = (double)product.metadata.localizedPrice;
			}else
			{
				title = this.title.text;
				currency = ((PaymentType)paymentType).ToString();
				price = this.price;
			}

			Singlet<FBManager>.Instance.LogInitiatedCheckoutEvent(productID.ToString(), title, 1, false, currency, price);
		}

		if (paymentType == 2)
		{
			Singlet<LoadingScreen>.Instance.ShowLoadingScreen (false);
		}

		Singlet<Store>.Instance.BuyItem (productID);
	}

	public void UpdateHaveCount(bool playFx = false)
	{
        currentNumber.text = PreviewLabs.PlayerPrefs.GetInt(playerPrefKey, 0).ToString();
        if (playFx) 
		{
			PlayUpgradeFx ();
		}
	}

	public void PlayUpgradeFx()
	{
		RectTransform rt = currentNumber.rectTransform;

		GameObject effect = (GameObject)GameObject.Instantiate (Resources.Load ("FX/starSplashFX"), rt);

		// Layer 5 is Unity's built-in UI layer.
		effect.layer = 5;

		Transform t = effect.transform;

		Rect rect = rt.rect;

		// Offsets the effect by half the rect's width and height from the pivot, which puts it at
		// the lower-left corner when the pivot is centered.
		t.localPosition = new Vector3 (-rect.width/2, -rect.height/2, -10);
		t.localScale = Vector3.one;
	}
	#endregion
}
