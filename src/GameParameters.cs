/*
 * Holds the game's tunable settings as a ScriptableObject asset, with a static instance that the
 * rest of the game reads. InitDefault loads the asset named GameParameters from Resources, or
 * creates a fresh one whose values are the field initializers. It then assigns the result through
 * the Instance setter, which also writes the host and update URL into PreviewLabs PlayerPrefs.
 * Each setting is a serialized private field exposed through a get-only property, so values change
 * only by editing or replacing the asset.
 */
using System;
using UnityEngine;
using PreviewLabs;

[Serializable]
public class GameParameters : ScriptableObject
{
	private static GameParameters instance;
	public static GameParameters Instance
	{
		get { return instance; }
		// Assigning Instance needs a non-null value, because the setter reads its fields to store
		// them.
		set 
		{ 
			instance = value;
			
			// Stored under the keys internetCheckHost and updateListUrl and flushed on every
			// assignment; the saved URL is the getter's computed value, not the raw root.
			PreviewLabs.PlayerPrefs.SetString("internetCheckHost", instance.internetCheckHost);
			PreviewLabs.PlayerPrefs.SetString("updateListUrl", instance.updateListUrl);
			PreviewLabs.PlayerPrefs.Flush();
		}
	}
	/// <summary>
	/// True once any instance has been stored.
	/// </summary>
	public static bool hasInstance
	{
		get { return instance != null; }
	}
	
	public static void InitDefault() 
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("GameParameters - getting default");
		}
		
		// Writes the field directly so the null test below checks the load result without running
		// the setter.
		instance = (GameParameters)Resources.Load("GameParameters", typeof(GameParameters));
		
		// A newly created instance carries only initializer values, and its stored
		// GameParametersVersion is reset to 0.
		if (Instance == null)
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("GameParameters - failed to get default - creating a new one.");
			}
			
			Instance = GameParameters.CreateInstance<GameParameters>();
			PreviewLabs.PlayerPrefs.SetInt("GameParametersVersion", 0);
		}
		else
		{
			// Reassigning the loaded asset to itself is what runs the setter's PlayerPrefs writes.
			Instance = instance;
		}
		
	}
	
	/// <summary>
	/// Sets the field directly, skipping the setter's PlayerPrefs writes.
	/// </summary>
	private static void HandleOnComplete(GameParameters obj)
	{
		instance = obj;
	}
	
	
	//same for android and apple
	[SerializeField]
	private float m_swipeTime = 0.04f;
	/// <summary>
	/// Initializer values apply only when the asset stores none; data saved in the asset overrides
	/// them on load.
	/// </summary>
	public float swipeTime
	{
		get { return m_swipeTime; }
	}
	[SerializeField]
	private float m_swipeMinDistance = 0.3f;
	public float swipeMinDistance
	{
		get { return m_swipeMinDistance; }
	}
	[SerializeField]
	private float m_swipeMovementThreshold = 0.3f;
	public float swipeMovementThreshold
	{
		get { return m_swipeMovementThreshold; }
	}
	
	[SerializeField]
	private float m_swipeSensitivity = 2f;
	public float swipeSensitivity
	{
		get { return m_swipeSensitivity; }
	}
	[SerializeField]
	private float m_swipeSensitivityBuffer = 0.001f;
	public float swipeSensitivityBuffer
	{
		get { return m_swipeSensitivityBuffer; }
	}
	
	[SerializeField]
	private int[] m_rateGameAfterLevel;
	public int[] rateGameAfterLevel
	{
		get { return m_rateGameAfterLevel; }
	}
	
	[SerializeField]
	private Vector4 m_worldCurveOffset = new Vector4(0f, -6f, 0f, 0f);
	public Vector4 worldCurveOffset
	{
		get { return m_worldCurveOffset; }
	}
	[SerializeField]
	private float m_worldCurveDistance = 40f;
	public float worldCurveDistance
	{
		get { return m_worldCurveDistance; }
	}
	
	[SerializeField]
	private string m_dbName = "data.dat";
	public string dbName
	{
		get { return m_dbName; }
	}
	[SerializeField]
	private string m_playerFile = "player.dat";

	public string playerFile
	{
		get { return m_playerFile; }
	}
	[SerializeField]
	private string m_musicVersion = "0.7.0";
	public string musicVersion
	{
		get { return m_musicVersion; }
	}
	
	[SerializeField]
	private int m_suggestRevivesAfterReplays = 5;
	public int suggestRevivesAfterReplays
	{
		get { return m_suggestRevivesAfterReplays; }
	}
	
	[SerializeField]
	private string m_internetCheckHost = "talnolix.com";
	public string internetCheckHost
	{
		get { return m_internetCheckHost; }
	}
	
	[SerializeField]
	private int m_suggestUpgradeSkipCount = 5;
	public int suggestUpgradeSkipCount
	{
		get { return m_suggestUpgradeSkipCount; }
	}
	
	[SerializeField]
	private string m_updateListUrlRoot = "https://talnolix.com/sc/";
	/// <summary>
	/// Joins the root and the fixed Android/ segment with exactly one slash between them: root
	/// "a/sc/" gives "a/sc/Android/", and "a/sc" gives the same.
	/// </summary>
	public string updateListUrl
	{
		get 
		{ 
			if (m_updateListUrlRoot.EndsWith("/"))
			{
				return m_updateListUrlRoot + "Android/";
			}
			else
			{
				return m_updateListUrlRoot + "/Android/";
			}
		}
	}
	
	//reward ads
	[SerializeField]
	private int m_googleRewardAdsMaxReviveCount = 2;
	[SerializeField]
	private int m_appleRewardAdsMaxReviveCount = 2;
	/// <summary>
	/// Every getter from here on returns its m_google-prefixed field; the matching m_apple-prefixed
	/// field is serialized alongside it but is not what the property returns.
	/// </summary>
	public int rewardAdsMaxReviveCount
	{
		get { return m_googleRewardAdsMaxReviveCount; }
	}
	
	//checks
	[SerializeField]
	private bool m_googleGameCenterActive;
	[SerializeField]
	private bool m_googleCheckAchievements = true;
	[SerializeField]
	private bool m_appleGameCenterActive;
	[SerializeField]
	private bool m_appleCheckAchievements = true;
	
	public bool gameCenterActive
	{
		get { return m_googleGameCenterActive; }
	}
	public bool checkAchievements
	{
		get { return m_googleCheckAchievements; }
	}
	
	
	[SerializeField]
	private bool m_googlePromoCodeActive;
	[SerializeField]
	private bool m_applePromoCodeActive;
	public bool promoCodeActive
	{
		get { return m_googlePromoCodeActive; }
	}
	
	[SerializeField]
	private bool m_googleMenuFriendsActive;
	[SerializeField]
	private bool m_appleMenuFriendsActive;
	public bool menuFriendsActive
	{
		get { return m_googleMenuFriendsActive; }
	}
	
	[SerializeField]
	private bool m_googleMenuStoreActive;
	[SerializeField]
	private bool m_appleMenuStoreActive;
	public bool menuStoreActive
	{
		get { return m_googleMenuStoreActive; }
	}
	
	/// <summary>
	/// Integer thresholds without an initializer start at 0 on a newly created instance.
	/// </summary>
	[SerializeField]
	private int m_googleMenuIntertitialStartAfterLevel;
	[SerializeField]
	private int m_appleMenuIntertitialStartAfterLevel;
	public int menuIntertitialStartAfterLevel
	{
		get { return m_googleMenuIntertitialStartAfterLevel; }
	}
	
	[SerializeField]
	private int m_googleReplayIntertitialStartAfterLevel;
	[SerializeField]
	private int m_appleReplayIntertitialStartAfterLevel;
	public int replayIntertitialStartAfterLevel
	{
		get { return m_googleReplayIntertitialStartAfterLevel; }
	}
	
	[SerializeField]
	private int m_googleReplayBannerStartAfterLevel;
	[SerializeField]
	private int m_appleReplayBannerStartAfterLevel;
	public int replayBannerStartAfterLevel
	{
		get { return m_googleReplayBannerStartAfterLevel; }
	}
	
	
	/// <summary>
	/// Flags initialized to true are on when no asset value exists; the flags without an
	/// initializer default to false.
	/// </summary>
	[SerializeField]
	private bool m_googleGaugeSensitivity = true;
	[SerializeField]
	private bool m_appleGaugeSensitivity = true;
	public bool gaugeSensitivity
	{
		get { return m_googleGaugeSensitivity; }
	}
	
	[SerializeField]
	private bool m_googleKochavaActive;
	[SerializeField]
	private bool m_appleKochavaActive;
	public bool kochavaActive
	{
		get { return m_googleKochavaActive; }
	}
	
	[SerializeField]
	private bool m_googleAdMobActive;
	[SerializeField]
	private bool m_appleAdMobActive;
	public bool adMobActive
	{
		get { return m_googleAdMobActive; }
	}
	
	[SerializeField]
	private bool m_googleAdMobFamilyAdsOnly = true;
	[SerializeField]
	private bool m_appleAdMobFamilyAdsOnly = true;
	public bool adMobFamilyAdsOnly
	{
		get { return m_googleAdMobFamilyAdsOnly; }
	}
	
	[SerializeField]
	private bool m_googleCharboostAdsActive;
	[SerializeField]
	private bool m_appleCharboostAdsActive;
	public bool charboostAdsActive
	{
		get { return m_googleCharboostAdsActive; }
	}
	

	[SerializeField]
	private bool m_googleSavePlayerStats = true;
	[SerializeField]
	private bool m_appleSavePlayerStats = true;
	public bool savePlayerStats
	{
		get { return m_googleSavePlayerStats; }
	}
	
	[SerializeField]
	private bool m_googleLocalizationActive;
	[SerializeField]
	private bool m_appleLocalizationActive;
	public bool localizationActive
	{
		get { return m_googleLocalizationActive; }
	}
	
	[SerializeField]
	private bool m_googleAdjustResolution;
	[SerializeField]
	private bool m_appleAdjustResolution;
	public bool adjustResolution
	{
		get { return m_googleAdjustResolution; }
	}
	
	[SerializeField]
	private bool m_googleShowFriendProgress;
	[SerializeField]
	private bool m_appleShowFriendProgress;
	public bool showFriendProgress
	{
		get { return m_googleShowFriendProgress; }
	}
	
	[SerializeField]
	private bool m_googleFlurryActive = true;
	[SerializeField]
	private bool m_appleFlurryActive = true;
	public bool flurryActive
	{
		get { return m_googleFlurryActive; }
	}
	
	[SerializeField]
	private bool m_googleFacebookAnalyticsActive;
	[SerializeField]
	private bool m_appleFacebookAnalyticsActive;
	public bool facebookAnalyticsActive
	{
		get { return m_googleFacebookAnalyticsActive; }
	}
	
	[SerializeField]
	private bool m_googleAdMobMediationActive;
	[SerializeField]
	private bool m_appleAdMobMediationActive;
	public bool adMobMediationActive
	{
		get { return m_googleAdMobMediationActive; }
	}
	
	//stamina
	[SerializeField]
	private bool m_googleUseStamina;
	[SerializeField]
	private bool m_appleUseStamina;
	public bool useStamina
	{
		get { return m_googleUseStamina; }
	}
	/// <summary>
	/// The default of 30 means 30 minutes per stamina point, under the convention in the summary
	/// below.
	/// </summary>
	[SerializeField]
	private float m_staminaRechargeTime = 30f;
	/// <summary>
	/// Minutes to recharge one stamina point; the fraction is seconds, so 2.5 is 2 min 30 s.
	/// </summary>
	public float staminaRechargeTime
	{
		get { return m_staminaRechargeTime; }
	}
	
}
