using UnityEngine;
using System.Collections.Generic;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;
using System;

using ChartboostSDK;

using GoogleMobileAds.Api;

public class AdsManager : Singlet<AdsManager>
{
	private BannerView adMobBanner = null;

	private Dictionary<AdPlacement, InterstitialAd> adMobInterstitial = 
			new Dictionary<AdPlacement, InterstitialAd>();

	private bool _showingInterstitial = false;
    public System.Action OnInterstitialOpen;
    public System.Action OnInterstitialClose;

    public bool adMobInterstitialClosed { get; protected set; }

    public bool showingInterstitial { get { return _showingInterstitial; } }

	private AdPlacement lastShownAdPlacement;

	private float gameTimeScale = 1;

	private void Awake()
	{
		DontDestroyOnLoad(this.gameObject);

		Chartboost.didFailToLoadInterstitial += HandledidFailToLoadInterstitial;
	}

	void Update()
	{
		if(adMobInterstitialClosed)
		{
			AdMobClosed();
		}
	}

	private void HandledidFailToLoadInterstitial(CBLocation loc, CBImpressionError impressionError)
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log("Chartboost Interstitial " + loc.ToString() + " FAILED to load: " + impressionError.ToString());
		}
	}

	private void OnLevelWasLoaded(int level)
	{
		if(!NotificationCenter.DefaultCenter.IsObserving(this, "GameStateInited"))
			NotificationCenter.DefaultCenter.AddObserver(this, "GameStateInited");
	}

	private void GameStateInited()
	{
		InitAds();
	}

	private void OnDisable()
	{
		if(adMobBanner != null)
		{
			adMobBanner.Destroy();
		}

		if(this.adMobInterstitial != null)
		{
			foreach(AdPlacement key in this.adMobInterstitial.Keys)
			{
				this.adMobInterstitial[key].Destroy();
			}

			this.adMobInterstitial.Clear();
		}
	}

	private void InitAds()
	{
		GameState gameState = Singlet<GameState>.Instance;

		if(Debug.isDebugBuild)
		{
			Debug.Log("highestCompletedLevelID: " + gameState.highestCompletedLevelID + " showAds: " + PlayerPrefs.GetBool("showAds", true));
		}

		if(gameState.highestCompletedLevelID > 0 && PlayerPrefs.GetBool("showAds", true))
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log("Cache AdMob Interstital");
			}

			if(GameParameters.Instance.adMobActive)
			{
				if(gameState.highestCompletedLevelID >= GameParameters.Instance.menuIntertitialStartAfterLevel)
				{
					InitAdMobInterstitial(AdPlacement.Home);
				}

				if (gameState.highestCompletedLevelID >= GameParameters.Instance.replayIntertitialStartAfterLevel)
				{
					InitAdMobInterstitial (AdPlacement.Replay);
				}
			}

			if(Debug.isDebugBuild)
			{
				Debug.Log("Cache Chartboost Interstital");
			}

			if(GameParameters.Instance.charboostAdsActive)
			{
				if(gameState.highestCompletedLevelID >= GameParameters.Instance.menuIntertitialStartAfterLevel 
					&& !Chartboost.hasInterstitial(CBLocation.MainMenu))
				{
					Chartboost.cacheInterstitial(CBLocation.MainMenu);
				}

				if (gameState.highestCompletedLevelID >= GameParameters.Instance.replayIntertitialStartAfterLevel && 
					!Chartboost.hasInterstitial(CBLocation.LevelStart))
				{
					Chartboost.cacheInterstitial (CBLocation.LevelStart);
				}
			}

			RequestAdMobBanner ();
		}
	}

	#region Interstitials

	private void InitAdMobInterstitial(AdPlacement adPlacement)
	{
		string adUnitId = null;

        if (adPlacement == AdPlacement.Home)
        {
            adUnitId = "ca-app-pub-0000000000000000/0000000001";
        }
        else if (adPlacement == AdPlacement.Replay)
        {
            adUnitId = "ca-app-pub-0000000000000000/0000000002";
        }

		if(!string.IsNullOrEmpty(adUnitId))
		{
			if(adMobInterstitial.ContainsKey(adPlacement))
			{
				if(adMobInterstitial[adPlacement].IsLoaded())
				{
					return;
				}
				else
				{
					// The interstitial on screen keeps its close handler: its close ends the showing.
					if(!_showingInterstitial || adPlacement != lastShownAdPlacement)
					{
						adMobInterstitial[adPlacement].OnAdClosed -= HandleOnAdClosed;
						adMobInterstitial[adPlacement].Destroy();
					}
					adMobInterstitial[adPlacement] = new InterstitialAd(adUnitId);
				}
			}
			else
			{
				adMobInterstitial.Add(adPlacement, new InterstitialAd(adUnitId));
			}

			adMobInterstitial[adPlacement].OnAdClosed += HandleOnAdClosed;

			if(Debug.isDebugBuild)
			{
				Debug.Log("Inited AdMob for " + adPlacement.ToString());
			}

			AdRequest request = null;

			if(GameParameters.Instance.adMobFamilyAdsOnly)
			{
				request = new AdRequest.Builder ().AddExtra("is_designed_for_families", "true").TagForChildDirectedTreatment (true).Build ();
			}
			else
			{
				request = new AdRequest.Builder ().Build ();
			}

			if(request != null)
			{
				adMobInterstitial[adPlacement].LoadAd(request);
			}

			if(Debug.isDebugBuild)
			{
				Debug.Log ("AdMob Interstitial for " + adPlacement.ToString () + " LOADING...");
			}
		}
		else
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log("InitAdMobInterstitial()");
			}
		}
	}

	private void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log("Admob Interstitial FAILED To Load: " + e.Message);
		}
	}

	private void HandleOnAdLoaded(object sender, EventArgs e)
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log ("Admob Interstitial LOADED");
		}
	}

	public void ShowInterstitialAd(AdPlacement adPlacement = AdPlacement.None)
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log("SHOWADS: " + PlayerPrefs.GetBool("showAds"));
		}

		if(PlayerPrefs.GetBool("showAds", true))
		{
			if((adPlacement == AdPlacement.Home 
					&& Singlet<GameState>.Instance.highestCompletedLevelID >= GameParameters.Instance.menuIntertitialStartAfterLevel) ||
				(adPlacement == AdPlacement.Replay 
					&& Singlet<GameState>.Instance.highestCompletedLevelID >= GameParameters.Instance.replayIntertitialStartAfterLevel))
			{
				if(Debug.isDebugBuild)
				{
					Debug.Log ("Ad placement: " + adPlacement.ToString () +
						" - admob active: " + GameParameters.Instance.adMobActive.ToString () +
						" - admob containsKey: " + adMobInterstitial.ContainsKey (adPlacement) +
						" - admob loaded: " + (adMobInterstitial.ContainsKey (adPlacement) && adMobInterstitial [adPlacement].IsLoaded ()));

					Debug.Log ("chartboost Ads Active: " + GameParameters.Instance.charboostAdsActive + 
						" - chartboost has intertitial (LevelStart): " + Chartboost.hasInterstitial (CBLocation.LevelStart));
				}

				if(GameParameters.Instance.adMobActive && adMobInterstitial.ContainsKey(adPlacement)
					&& adMobInterstitial [adPlacement].IsLoaded ())
				{
					NotificationCenter.DefaultCenter.PostNotification(this, "PausePreloader");

					if(Debug.isDebugBuild)
					{
						Debug.Log ("Show AdMob Interstitial.");
					}

					adMobInterstitial [adPlacement].Show ();

					lastShownAdPlacement = adPlacement;

					gameTimeScale = Time.timeScale;

					Time.timeScale = 0;

					_showingInterstitial = true;
				}
				else if(GameParameters.Instance.charboostAdsActive && Chartboost.hasInterstitial(CBLocation.LevelStart))
				{
					NotificationCenter.DefaultCenter.PostNotification(this, "PausePreloader");

					if(Debug.isDebugBuild)
					{
						Debug.Log ("Show Chartboost Interstitial");
					}

					Chartboost.didDismissInterstitial += HandledidDismissInterstitial;

					Chartboost.showInterstitial(CBLocation.LevelStart);

					gameTimeScale = Time.timeScale;

					Time.timeScale = 0;

					_showingInterstitial = true;
				}

                if (_showingInterstitial && OnInterstitialOpen != null)
                {
                    OnInterstitialOpen();
                }
			}
		}
	}

	private void HandleOnAdClosed(object sender, EventArgs e)
	{
		adMobInterstitialClosed = true;
	}

	private void AdMobClosed()
	{
		Time.timeScale = gameTimeScale;

		_showingInterstitial = false;

		adMobInterstitialClosed = false;

		NotificationCenter.DefaultCenter.PostNotification(this, "UnpausePreloader");

		if(lastShownAdPlacement == AdPlacement.None)
		{
			RequestAdMobInterstitial ();
		}
		else
		{
			RequestAdMobInterstitial (lastShownAdPlacement);
		}

        if (OnInterstitialClose != null)
        {
            OnInterstitialClose();
        }
    }

	private void HandledidDismissInterstitial(CBLocation obj)
	{
		Chartboost.didDismissInterstitial -= HandledidDismissInterstitial;

		Time.timeScale = gameTimeScale;

		_showingInterstitial = false;

		NotificationCenter.DefaultCenter.PostNotification(this, "UnpausePreloader");

        if (OnInterstitialClose != null)
        {
            OnInterstitialClose();
        }
    }

	private void RequestAdMobInterstitial()
	{
		foreach(var intertitial in adMobInterstitial)
		{
			if(!intertitial.Value.IsLoaded())
			{
				RequestAdMobInterstitial (intertitial.Key);
			}
		}
	}

	private void RequestAdMobInterstitial(AdPlacement adPlacement)
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log ("Request AdMob Interstitial for " + adPlacement.ToString ());
		}

		InitAdMobInterstitial (adPlacement);
	} 

	#endregion

	#region Banner AdMob

	public void ShowBannerAd()
	{
		if(adMobBanner != null && PlayerPrefs.GetBool("showAds", true) && 
			Singlet<GameState>.Instance.highestCompletedLevelID >= GameParameters.Instance.replayBannerStartAfterLevel)
		{
			adMobBanner.Show();
		}
	}

	public void HideBannerAd()
	{
		if(adMobBanner != null)
		{
			adMobBanner.Hide ();
		}
	}

	private void RequestAdMobBanner()
	{
		if(!PlayerPrefs.GetBool("showAds", true) || 
			Singlet<GameState>.Instance.highestCompletedLevelID < GameParameters.Instance.replayBannerStartAfterLevel)
		{
			return;
		}

		string adUnitId = null;

		#if UNITY_ANDROID 
		adUnitId = "ca-app-pub-0000000000000000/0000000003"; 
		#endif

		if(adUnitId != null)
		{
			// Create a 320x50 banner at the bottom of the screen.
			if(adMobBanner != null)
			{
				adMobBanner.Destroy();
			}

			adMobBanner = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);

			// Create an empty ad request.
			AdRequest request = new AdRequest.Builder().Build();

			// Load the banner with the request.
			adMobBanner.LoadAd(request);

			adMobBanner.Hide ();
		}
	}

	#endregion
}
