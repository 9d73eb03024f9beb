/*
 * Fetches the GameParameters asset from a remote asset bundle, falling back to the Resources copy
 * or a new default instance, and hands the result to the OnComplete callback. Get builds the
 * bundle URL and reads the cached version once. If that version is not cached, it checks internet
 * availability first; otherwise it goes straight to the download coroutine. The object survives
 * scene loads, so its loaded parameters and flags stay in place between calls.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;


public class GameParametersHelper : Singlet<GameParametersHelper>
{
	private const string assetName = "GameParameters";
	private const string assetFolder = "Resources";
	private const string assetExtension = ".asset";
	private const string bundleExtension = ".unity3d";
	private GameParameters gameParameters;
	
	public Action<GameParameters> OnComplete;
	
	private string url;
	private int currentVersion;
	private bool downloading;
	
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}	
	
	public void Get()
	{
		// A result is reused only when a callback is set; without one, the load runs again.
		if (gameParameters != null && OnComplete != null) {
			OnComplete(gameParameters);
			return;
		}
		
		if (url == null) url = Path.Combine(UpdateManager.updateListUrl, "GameParameters.unity3d");
		
		// A stored version of 0 leaves currentVersion at 0, so the lookup repeats on every call.
		if (currentVersion == 0) currentVersion = PreviewLabs.PlayerPrefs.GetInt("GameParametersVersion", 0);
		
		if (!downloading)
		{
			if (!Caching.IsVersionCached(url, currentVersion)) 
			{
				Singlet<InternetAvailability>.Instance.OnCheckComplete += HandleOnCheckComplete;
				Singlet<InternetAvailability>.Instance.CheckAvailability(true);
			} 
			else {
				HandleOnCheckComplete(true);
			}
		}
	}
	
	private void HandleOnCheckComplete(bool isAvailable)
	{
		if (isAvailable)
		{
			StartCoroutine(GetGameParametersAssetBundle());
		}
		else
		{
			//don't die! use default.
			GetDefaultParameters();
			if (OnComplete != null) OnComplete(gameParameters);
		}
	}
	
	public IEnumerator GetGameParametersAssetBundle()
	{
		// downloading keeps Get from starting a second load until this coroutine finishes.
		downloading = true;
		if (Debug.isDebugBuild)
		{
			Debug.Log("GameParameters - LoadFromCacheOrDownload: " + url + " version: " + currentVersion);
		}
		WWW www = WWW.LoadFromCacheOrDownload(url, currentVersion);
		yield return www;
		if (Debug.isDebugBuild)
		{
			Debug.Log("GameParameters - Done downloading");
		}
		
		if (!String.IsNullOrEmpty(www.error))
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("GameParameters Error: " + www.error);
			}
			www.Dispose();
		}
		else
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("GameParameters - setting instance to assetbundle");
			}
			
			AssetBundle bundleContent = www.assetBundle;
			www.Dispose();
			
			if (bundleContent != null)
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("Asset Bundle contains GameParameters: " + bundleContent.Contains(assetName));
				}
				
				gameParameters = (GameParameters)bundleContent.mainAsset;
				
				// Unload(false) frees the bundle but keeps the loaded GameParameters object
				// usable.
				bundleContent.Unload(false);
			}
		}
		
		// A failed download, or a bundle that yields no main asset, ends here with the Resources
		// default.
		if (gameParameters == null)
		{
			gameParameters = GetDefaultParameters();
		}
		
		if (OnComplete != null)
		{
			OnComplete(gameParameters);
		}
		downloading = false;
	}
	
	private GameParameters GetDefaultParameters()
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("GameParameters - failed to retrieve - getting default");
		}
		
		gameParameters = (GameParameters)Resources.Load(assetName, typeof(GameParameters));
		
		if (gameParameters == null)
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("GameParameters - failed to get default - creating a new one.");
			}
			
			// The new instance holds only initializer values, and the stored version is reset to
			// 0.
			gameParameters = GameParameters.CreateInstance<GameParameters>();
			
			PreviewLabs.PlayerPrefs.SetInt("GameParametersVersion", 0);
			PreviewLabs.PlayerPrefs.Flush();
		}
		
		return gameParameters;
	}
}
