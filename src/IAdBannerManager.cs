/*
 * Banner-ad singleton kept across scene loads; enabling clears adReady, and show, hide and load
 * only log in debug builds without touching showingAd or adReady.
 */
using UnityEngine;

public class IAdBannerManager : Singlet<IAdBannerManager>
{		
	public bool adReady;
	public bool showingAd;
	public TextAnchor adLayout = TextAnchor.LowerCenter;
	
	private void Awake()
	{
        DontDestroyOnLoad(gameObject);
	}	
	
	private void OnEnable()
	{
		adReady = false;
	}
	
	public void ShowAd()
	{
		if(Debug.isDebugBuild)	
			Debug.Log("Show Ad!");
	}
	
	public void HideAd()
	{
		if(Debug.isDebugBuild)
			Debug.Log("Hide Ad!");
	}
	
    public void LoadAd(bool showOnLoad = false) {
        if (Debug.isDebugBuild)
            Debug.Log("Load new banner! showOnLoad: " + showOnLoad);
    }
}
