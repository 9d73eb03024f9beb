/*
 * Fills one store entry from the Products row for itemId, then starts its purchase on click. Init
 * picks the localized name column from the saved language, takes the sale or regular price,
 * formats it by payment type, shows a currency sprite for that type when one exists, and sets the
 * title, image and special banner. For real-money items the price text comes from the store
 * controller's product, and an entry whose product ID the controller does not know is destroyed
 * and Init returns false. OnClick logs analytics when enabled, shows a loading screen for
 * real-money items and passes the product ID to the store.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using PreviewLabs;
using Mono.Data.Sqlite;
using System.Globalization;

public class UIOtherItem : UIStoreItem
{
    public string productID;
    public Sprite[] currencySprites;

    public Text title;
    public Text priceText;
    public Image currencyImage;

    private string localizedPrice;
    private float price;
    private int paymentType;
    private Product product;

    public override bool Init()
    {
        string lang = PreviewLabs.PlayerPrefs.GetString("systemLanguage", "en");

        // English reads the base column; any other code becomes a suffix, so "pt-BR" selects
        // ItemName_pt_BR.
        if (lang == "en")
        {
            lang = string.Empty;
        }
        else
        {
            lang = "_" + lang.Replace('-', '_');
        }

        // The suffix is pasted into the query text, so any character other than a letter, digit or
        // underscore falls back to the English column.
        for (int i = 0; i < lang.Length; ++i)
        {
            if (!char.IsLetterOrDigit(lang[i]) && lang[i] != '_')
            {
                lang = string.Empty;
                break;
            }
        }

        SQLite db = Singlet<GameState>.Instance.OpenDB();
        // Indices read below: 0 ProductID, 1 ItemPrice, 3 localized name, 4 ItemImage, 5
        // ItemOnSale, 6 ItemSalePrice, 7 PaymentTypeID, 9 ItemSpecialText; columns 2 and 8 are not
        // read.
        SqliteDataReader result = result = db.ExecuteQuery("SELECT ProductID , ItemPrice , ItemValue , ItemName" + lang + " , ItemImage , ItemOnSale , ItemSalePrice , PaymentTypeID , ItemDescription , ItemSpecialText FROM Products WHERE ItemID = " + itemId);

        // When no row matches, nothing is filled in and Init still returns true.
        if (result.Read())
        {
            productID = result.GetString(0);

            paymentType = result.GetInt32(7);

            if (result.GetBoolean(5))
            {
                price = result.GetFloat(6);
            }
            else
            {
                price = result.GetFloat(1);
            }

            if (paymentType == (int)PaymentType.Coins)
            {
                // N0 uses the current culture's group separator and no decimals, so 1500 shows as
                // "1,500" under en-US.
                localizedPrice = price.ToString("N0", CultureInfo.CurrentCulture);
            }
            else if (paymentType == (int)PaymentType.Dollars)
            {
                product = Singlet<Store>.Instance.controller.products.WithID(productID);

                if (product == null)
                {
                    // The reader is closed here because the early return skips the close at the
                    // end.
                    result.Close();
                    result = null;

                    Destroy(gameObject);

                    return false;
                }

                localizedPrice = product.metadata.localizedPriceString;
            }
            else if (paymentType == (int)PaymentType.SpecialToken)
            {
                localizedPrice = price.ToString("N0", CultureInfo.CurrentCulture);
            }
            else
            {
                // Other payment types get a dollar sign and default float formatting.
                localizedPrice = "$" + price.ToString();
            }

            priceText.text = localizedPrice;

            // Sprites are indexed by payment type ID; a missing or null entry hides the icon and
            // centres the price.
            if(currencySprites.Length > paymentType && currencySprites[paymentType] != null)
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

            title.text = result.GetString(3);

            if (!result.IsDBNull(4))
            {
                SetItemImage(result.GetString(4));
            }

            // The banner shows only when the special text is not null and both banner objects are
            // assigned; otherwise an assigned banner is hidden.
            if(!result.IsDBNull(9) && specialBanner != null && specialBannerText != null)
            {
                specialBanner.SetActive(true);
                specialBannerText.text = result.GetString(9);
            }
            else if (specialBanner != null)
            {
                specialBanner.SetActive(false);
            }
        }

        result.Close();
        result = null;

        return true;
    }

    public void OnClick()
    {
        if (GameParameters.Instance.flurryActive)
        {
            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams.Add("ItemID", productID.ToString());
            NerdFlurry.Instance.LogEvent("Buy_Item", eventParams, false);
        }

        if(GameParameters.Instance.facebookAnalyticsActive)
        {
            string contentName = null;
            string currency = null;
            double amount = 0;

            // Store metadata supplies title, ISO currency and price when a product was found; coin
            // and token items fall back to the title text, the payment type name as currency and
            // the database price.
            if (product != null && product.metadata != null)
            {
                contentName = product.metadata.localizedTitle;
                currency = product.metadata.isoCurrencyCode;
                amount = (double)product.metadata.localizedPrice;
            }
            else
            {
                contentName = title.text;
                currency = ((PaymentType)paymentType).ToString();
                amount = price;
            }

            Singlet<FBManager>.Instance.LogInitiatedCheckoutEvent(productID.ToString(), contentName, 1, false, currency, amount);
        }

        if(paymentType == (int)PaymentType.Dollars)
        {
            Singlet<LoadingScreen>.Instance.ShowLoadingScreen(false);
        }

        Singlet<Store>.Instance.BuyItem(productID);
    }
}
