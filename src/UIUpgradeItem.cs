/*
 * Store row for one upgrade. Init reads the upgrade's name, localized description, price, image
 * and currency type, then fills the text, currency icon, buy button and level meter. A negative
 * price marks the upgrade as maxed, showing MAX with the button disabled. The meter shows its
 * original sprites for each already-upgraded row sharing this name, and the empty sprite for the
 * rest. OnClick logs an analytics event and asks the Store to upgrade, and PlayUpgradeFx places a
 * splash on the last filled meter slot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;
using DarkTonic.MasterAudio;
using Mono.Data.Sqlite;
using PreviewLabs;

public class UIUpgradeItem : UIStoreItem
{	
	public Sprite[] currencySprites;
	public Text description;
	public Text priceText;
	public Image currencyImage;
	public Image [] meter;
	public Sprite meterEmpty;
	string upgradeName = string.Empty;
	EventSounds buttonSounds;	
	Sprite [] originalMeterSprite;
	int upgradeCount;
	
	void Awake()
	{
		// Keeps the editor-assigned meter sprites so that Init can restore slots an earlier call
		// set to empty.
		originalMeterSprite = new Sprite [meter.Length];
		for (int i = 0; i < meter.Length; i++) 
		{
			originalMeterSprite [i] = meter [i].sprite;
		}
	}
	
	public override bool Init (int id) 
	{
		itemId = id;
		return Init ();
	}

	public override bool Init () 
	{
		// Picks the description column by language: "pt-BR" reads UpgradeDesc_pt_BR, while English
		// reads plain UpgradeDesc.
		string sub = PreviewLabs.PlayerPrefs.GetString ("systemLanguage", "en"); 
		if(sub != "en")
		{
			sub = "_" + sub.Replace ('-', '_');
		}
		else
		{
			sub = string.Empty;
		}
		SQLite db = Singlet<GameState>.Instance.OpenDB ();
		
		using (SqliteDataReader sqReader = db.ExecuteQuery ("SELECT UpgradeName , UpgradeDesc"+ sub +" , UpgradePrice , UpgradeImage , PaymentTypeID FROM Upgrades WHERE UpgradeID = " + itemId)) 
		{
			if (sqReader.Read ()) 
			{
				upgradeName = sqReader.GetString (0);
				// Apostrophes are doubled so the name stays a valid SQL literal. The count indexes
				// meter below, so it must not exceed meter.Length.
				upgradeCount = db.ExecuteScalar ("SELECT COUNT(UpgradeID) FROM Upgrades WHERE Upgraded = 1 AND UpgradeName = '" + upgradeName.Replace ("'", "''") + "'");
				description.text = sqReader.GetString (1);
				if(sqReader.IsDBNull (3) == false)
				{
					SetItemImage (sqReader.GetString (3));
				}
				
				int currencyTypeId = sqReader.GetInt32 (4);
				
				// A currency id with no matching sprite hides the icon and centers the price on
				// its own.
				if(currencySprites.Length > currencyTypeId)
				{
					currencyImage.gameObject.SetActive (true);
					currencyImage.sprite = currencySprites[currencyTypeId];
					priceText.alignment = TextAnchor.MiddleRight;
				}
				else
				{
					currencyImage.gameObject.SetActive (false);
					priceText.alignment = TextAnchor.MiddleCenter;
				}
				
				int weaponPrice = sqReader.GetInt32 (2);
				if(weaponPrice >= 0)
				{
				// N0 groups digits with no decimals, so 12500 becomes "12,500" under en-US.
				priceText.text = weaponPrice.ToString("N0", CultureInfo.CurrentCulture);
				button.interactable = true;
				button.GetComponent <Image> ().color = Color.white;
				// The EventSounds lookup is cached after the first time it is found.
				if(buttonSounds == null)
				{
					buttonSounds = button.GetComponent <EventSounds>();
				}
				if(buttonSounds != null)
				{
					buttonSounds.enabled = true;
				}

				// Slots up to the count get their original sprite back, and the later slots show
				// as empty.
				for(int i = 0; i < upgradeCount; i++)
				{
					meter[i].sprite = originalMeterSprite [i];
				}
				
				for(int i = upgradeCount; i < meter.Length; i++)
				{
					meter[i].sprite  = meterEmpty;
				}
				}
				else
				{
				priceText.text = "MAX";
				button.interactable = false;
				button.GetComponent <Image> ().color = new Color (1, 1, 1, 0.5f);
				if(buttonSounds == null)
				{
					buttonSounds = button.GetComponent <EventSounds>();
				}
				if(buttonSounds != null)
				{
					buttonSounds.enabled = false;
				}
				}
			}
		}
		return true;
	}

	public void OnClick () 
	{
		Dictionary<string, string> articleParams = new Dictionary<string, string>
		{
			{"ItemID",itemId.ToString() },{"Item",upgradeName},{"Description",description.text}
		};
		NerdFlurry.Instance.LogEvent ("Upgrade_Item", articleParams, false);
		if (Debug.isDebugBuild) 
		{
			Debug.Log ("Upgraded: " + itemId);
		}
		Singlet<Store>.Instance.UpgradeItem (itemId);
	}

	public void PlayUpgradeFx ()
	{
		// With no filled slot, there is nothing to anchor the effect to.
		if(upgradeCount == 0)
		{	
			return;
		}
		GameObject effect = Instantiate (Resources.Load ("FX/starSplashFX")) as GameObject;

		effect.layer = 5; //UI Layer
		Transform trans = effect.transform;
		RectTransform rect = meter[upgradeCount-1].rectTransform;
		trans.SetParent(rect, false);
		Rect pos = rect.rect;
		// Offsets the effect by half the slot's width and height from its pivot, and by -10 on z.
		trans.localPosition = new Vector3 (-(pos.width/2), -(pos.height/2), -10);
		trans.localScale = Vector3.one;
	}
}
