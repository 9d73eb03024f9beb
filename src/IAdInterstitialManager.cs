/*
 * Interstitial-ad singleton kept across scene loads; enabling clears the ready and loading flags,
 * while ShowAd and LoadAd only log in debug builds.
 */
using UnityEngine;

public class IAdInterstitialManager : Singlet<IAdInterstitialManager>
{		
	public bool adReady;
	public bool loadingAd;
	public bool musicPaused;
	public bool showingAd;
	
	private void Awake()
	{
        DontDestroyOnLoad(gameObject);
	}
	
	private void OnEnable()
	{
		adReady = false;
		loadingAd = false;
	}
	
	public void ShowAd()
	{
        if (Debug.isDebugBuild)
            Debug.Log("Show Interstitial Ad!");
	}
	
    public void LoadAd() {
        if (Debug.isDebugBuild)
            Debug.Log("Load Interstitial Ad!");
	}
}
