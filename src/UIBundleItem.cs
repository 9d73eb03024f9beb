/*
 * Fills a store tile for the product row whose ItemID matches itemId. It sets the title,
 * description, price, currency sprite, sale banner and bundle contents, using localized name
 * columns such as ItemName_es_MX. Init stores productID and paymentType, and OnClick then logs and
 * buys that product, so Init must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using Mono.Data.Sqlite;
using System.Globalization;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class UIBundleItem:UIStoreItem
{
    public string productID;
    public Sprite[] currencySprites;
    public Text title;
    public Text priceText;
    public Text descriptionText;
    public Image currencyImage;
    public Sprite[] numberSprites;
    public Transform bundleIconContainer;
    private string localizedPrice;
    int paymentType = 0;

    public override bool Init ()
    {
		string languageCode = PlayerPrefs.GetString ("systemLanguage", "en");
		if (languageCode == "en") {
			languageCode = string.Empty;
		} else {
			languageCode = "_" + languageCode.Replace ('-', '_');//es-MX
		}

		SQLite db = GameState.Instance.OpenDB ();
		// Column order matters: 0 ProductID, 1 price, 3 name, 4 image, 5 on-sale flag, 6 sale
		// price, 7 banner text, 8 payment type, 9 description.
		SqliteDataReader dr = db.ExecuteQuery ("SELECT ProductID , ItemPrice , ItemValue , ItemName"+languageCode+" , ItemImage , ItemOnSale , ItemSalePrice , ItemSpecialText"+languageCode+" , PaymentTypeID , ItemDescription"+languageCode+" FROM Products WHERE ItemID = " + itemId);
        // With no matching row, nothing is filled and Init still returns true.
        if (dr.Read())
        {
            productID = dr.GetString(0);
            paymentType = dr.GetInt32(8);
            // The sale price replaces the normal price when ItemOnSale is set.
            if (dr.GetBoolean(5))
            {
				localizedPrice = dr.GetFloat(6).ToString ();
            }
            else
            {
				localizedPrice = dr.GetFloat(1).ToString();
            }

			//gamestats side
			if (paymentType == 1)
            {
                //handle in app item's price standard.
            }
			else if (paymentType == 2)
            {
				if (Debug.isDebugBuild) {
					Debug.Log ("Getting info on Product ID: " + productID);
				}
				// For payment type 2, the price string comes from the Android in-app purchase
				// inventory instead of the database.
				GoogleProductTemplate product = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails (productID);
                if (product == null)
                {
					dr.Close();
					dr = null;
                    // The tile is removed and false returned when the store has no details for
                    // this product. The reader is closed first because the early return skips the
                    // close at the end.
                    Destroy(gameObject);
                    return false;
                }

                localizedPrice = product.price;
                currencyImage.gameObject.SetActive(false);
			}	else if(paymentType == 3)	{
				//level up are price standard
			}	else	{
				// Types other than 1, 2 and 3 get a dollar prefix on the database price.
				localizedPrice = "$" + localizedPrice;
			}

            priceText.text = localizedPrice;

            // This check runs after the type 2 branch, so a sprite at that index shows the
            // currency image again. The sprite is picked by paymentType as an index, and the text
            // shifts left to sit beside it.
            if (currencySprites.Length > paymentType && currencySprites[paymentType] != null)
            {
                currencyImage.gameObject.SetActive(true);
                currencyImage.sprite = currencySprites[paymentType];
                priceText.alignment = TextAnchor.MiddleLeft;
            }
            else
            {
                currencyImage.gameObject.SetActive(false);
                priceText.alignment = TextAnchor.MiddleCenter;
            }

            title.text = dr.GetString(3);

			if (descriptionText != null) {
				descriptionText.text = dr.GetString (9);
			}

            //its an image
            if (!dr.IsDBNull(4))
            {
				SetItemImage (dr.GetString (4));
            }

            if (specialBanner != null)
			{
				if (!dr.IsDBNull (7) && specialBannerText != null) {
					specialBanner.SetActive (true);
					specialBannerText.text = dr.GetString (7);
				} else if (specialBanner != null){
					specialBanner.SetActive (false);
				}
            }


            // All bundle icons are hidden first, so only those matching the rows below are shown.
            foreach (Transform child in bundleIconContainer)
            {
                child.gameObject.SetActive(false);
            }

            int includedCount = 0;
            string includedImage = string.Empty;
			// Only included items the character level has reached are listed.
			SqliteDataReader icondr = db.ExecuteQuery ("SELECT IncludedCount , ItemImage FROM Bundles WHERE ItemIncluded = 1 AND CharacterLevel <= " + GameState.Instance.characterLevel + " AND  ProductItemID = " + itemId);
            while (icondr.Read())
            {
                includedCount = icondr.GetInt32(0);
                includedImage = icondr.GetString(1);
                foreach (Transform child in bundleIconContainer)
                {
                    // A row is matched to an icon by the child's name equal to ItemImage; rows
                    // with no such child show nothing.
                    if (child.name == includedImage)
                    {
                        child.gameObject.SetActive(true);
                        // N0 adds culture group separators with no decimals, for example 1500
                        // becomes 1,500 under en-US.
                        child.GetComponentInChildren<Text>().text = includedCount.ToString ("N0", CultureInfo.CurrentCulture);
                        break;
                    }
                }
            }
			icondr.Close ();
			icondr = null;
		}
		dr.Close ();
		dr = null;

        return true;
    }

    public void OnClick()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("ItemID", productID.ToString());
        NerdFlurry.Instance.LogEvent("Buy_Item", values, false);

        if (paymentType == 2)
        {
            // Only Google payments show the loading screen before the purchase starts.
            LoadingScreen.Instance.ShowLoadingScreen(false);
        }

        Store.Instance.BuyItem(productID);
    }
}
