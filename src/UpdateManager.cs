/*
 * Checks a remote update list and brings locally cached AssetBundles, the GameParameters asset and
 * the SQLite database up to date, in a set order. StartUpdate resolves the list URL and checks for
 * internet. When online, CheckAppVersion compares the app against a server version file, and
 * GetLatestVersion parses the update list into three queues. GetAssetBundles then downloads the
 * queues in phases: first pass (parameters, then database script), pre-intro, and post-intro,
 * raising an event after each phase. When offline, it falls back to default or cached parameters
 * and the bundled local database script, then retries every five seconds. Progress and completion
 * are exposed as Action events, and per-bundle cached versions are kept in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

/// <summary>
/// The UpdateManager checks the update server for updated AssetBundles
/// It then checks the version with a text file, and downloads any updated
/// AssetBundle files. It then caches these and removes previous versions
/// from the cache.
/// </summary>
public class UpdateManager : Singlet<UpdateManager>
{
	/// <summary>
	/// The url to check for the updateList.txt
	/// </summary>
	public static string updateListUrl;
	public static readonly string dbUpdateName = "dbUpdates";
	public static readonly string gameParamName = "GameParameters";
	public static readonly string bundleExtension = ".unity3d";
	public static readonly string versionFile = "versionFile.txt";
	public static readonly string updateListFile = "updateList.txt";
	
	/// <summary>
	/// appVersion comes from the build in Awake, and lastAppVersion is the version stored at the
	/// last completed check. The two differ on the first run after an app update, which makes
	/// several methods use defaults and re-run the local database script.
	/// </summary>
	public static string appVersion = "0";
	public static string lastAppVersion = "0";
	
	/// <summary>
	/// When set, SetLanguage always writes this code to the systemLanguage preference, even if a
	/// language was already chosen.
	/// </summary>
	public string forceLanguage;
	[HideInInspector]
	public string[] updateVersion;
	[HideInInspector]
	public int dbVersion;
	[HideInInspector]
	public int latestDbVersion;
	
	//Events
	public Action OnAppCheckComplete;
	public Action OnGameParametersSet;
	public Action OnDbUpdateComplete;
	public Action OnComplete;
	public Action OnInternetFail;
	public Action OnFirstPassBundlesComplete;
	public Action OnPreIntroBundlesComplete;
	public Action OnPostIntroBundlesComplete;
	/// <summary>
	/// Receives a fraction clamped to the range 0 to 1, computed against the bytes of the
	/// first-pass and pre-intro bundles only.
	/// </summary>
	public Action<float> OnProgress;
	
	/// <summary>
	/// When true, GetAssetBundles destroys this object right after firing OnComplete.
	/// </summary>
	public bool destroyObjectWhenComplete = true;
	
	/// <summary>
	/// firstPassBundles keeps GameParameters at index 0 and dbUpdates after it. This order lets
	/// UpdateDB read GameParameters.Instance.dbName from the freshly loaded parameters. Other
	/// bundles go to preIntroBundles or postIntroBundles.
	/// </summary>
	List<AssetBundleInfo> firstPassBundles = new List<AssetBundleInfo>();
	List<AssetBundleInfo> preIntroBundles = new List<AssetBundleInfo>();
	List<AssetBundleInfo> postIntroBundles = new List<AssetBundleInfo>();
	
	/// <summary>
	/// The Sqlite Database Controller for writing updates to the database
	/// </summary>
	private SQLite sql;
	
	/// <summary>
	/// Operator from the most recent VERSION header. A header with only a version number resets it
	/// to "=".
	/// </summary>
	[HideInInspector]
	public string versionOperator = "=";
	
	private bool updatingAssets;
	private bool updatingDb;
	private bool updatingParams;
	private bool updatingFirstPassBundles;
	private bool updatingPreIntroBundles;
	private bool updatingPostIntroBundles;
	private bool checkingAppVersion;
	private bool connected;
	private bool willUpdateDb;
	private bool willUpdateParams;
    float progress;
    /// <summary>
    /// Sum of the sizes of every queued bundle whose phase isn't PostIntro, used as the denominator
    /// in UpdateProgress.
    /// </summary>
    float totalPreIntroBytes;
	/// <summary>
	/// Set from StartUpdate's resetLanguage argument. While it is true and forceLanguage is empty,
	/// SetLanguage keeps the stored language.
	/// </summary>
	bool isLanguageSet = false;
#region Accessors
	public bool isUpdatingDb
	{
		get{return updatingDb;}
	}
	
	/// <summary>
	/// True from the start of GetAssetBundles or GetAssetBundle until that routine finishes.
	/// </summary>
	public bool isUpdatingAssets
	{
		get{return updatingAssets;}
	}
	
	public bool isCheckingAppVersion
	{
		get{return checkingAppVersion;}
	}
	
	public bool isConnectedToInternet
	{
		get{return connected;}
	}
#endregion
	
    /// <summary>
    /// DontDestroyOnLoad keeps this object, and the coroutines running on it, alive across scene
    /// loads during the update.
    /// </summary>
    void Awake ()
    {
		DontDestroyOnLoad(gameObject);
		appVersion = BundleVersionInfo.BundleVersion;
		lastAppVersion = PreviewLabs.PlayerPrefs.GetString("lastAppVersion","0");
    }

	/// <summary>
	/// Cancels a pending RetryStartUpdate scheduled through Invoke, so a disabled object stops
	/// retrying.
	/// </summary>
	void OnDisable()
	{
		CancelInvoke();
	}
	
	/// <summary>
	/// Entry point. If no list URL can be found in PlayerPrefs or in GameParameters, it returns
	/// without starting anything and raises no event. Otherwise the rest of the flow continues
	/// asynchronously from the internet check callback.
	/// </summary>
	public void StartUpdate(bool resetLanguage = false)
    {
		// On the first run after an app update, the default parameters are loaded before
		// updateListUrl is read from them.
		if(lastAppVersion != appVersion)
		{
			GameParameters.InitDefault();
		}
		
		if(Debug.isDebugBuild)
		{
			Debug.Log("UpdateManager started - setting updateListUrl");
		}
		updateListUrl = PreviewLabs.PlayerPrefs.GetString("updateListUrl");
		
		if(string.IsNullOrEmpty(updateListUrl))
		{
			if(!GameParameters.hasInstance)
			{
				GameParameters.InitDefault();
			}
			
			updateListUrl = GameParameters.Instance.updateListUrl;
			if(string.IsNullOrEmpty(updateListUrl))
			{
				return;
			}
		}
		
		if(Debug.isDebugBuild)
		{
			Debug.Log("UpdateManager started - checking for internet connection");
		}
		// A plain call to StartUpdate(), as the retry makes, leaves the language as already set,
		// so only StartUpdate(true) lets SetLanguage work out a new code.
		isLanguageSet = !resetLanguage;
		// The handler is attached before starting the check and removes itself when called, so
		// repeated retries don't stack handlers.
		Singlet<InternetAvailability>.Instance.OnCheckComplete += HandleOnCheckComplete;
		Singlet<InternetAvailability>.Instance.CheckAvailability(true);
    }
	
	/// <summary>
	/// Chooses the online path (version check, update list, downloads) or the offline path.
	/// Offline, GameParameters must exist before OnNoInternetParametersSet runs, because
	/// SetLanguage reads GameParameters.Instance.
	/// </summary>
	void HandleOnCheckComplete (bool isAvailable)
	{
		Singlet<InternetAvailability>.Instance.OnCheckComplete -= HandleOnCheckComplete;
		
		if(Debug.isDebugBuild)
		{
			Debug.Log("Internet is available: " + isAvailable);
		}
		connected = isAvailable;
		
		if(isAvailable)
		{
			StartCoroutine(CheckAppVersion());
		}
		else
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log("GameParameters.hasInstance: " + GameParameters.hasInstance);
			}
			if(!GameParameters.hasInstance)
			{
				// SetGameParameters may finish asynchronously, so the offline handling is chained
				// to OnGameParametersSet instead of running straight away.
				OnGameParametersSet += OnNoInternetParametersSet;
				SetGameParameters();
			}
			else
			{
				OnNoInternetParametersSet();
			}
		}
	}
	
	/// <summary>
	/// Removes itself first so that later OnGameParametersSet invocations don't repeat the offline
	/// handling.
	/// </summary>
	void OnNoInternetParametersSet ()
	{
		OnGameParametersSet -= OnNoInternetParametersSet;
		
        // A changed app version applies the local database script once and then stores appVersion,
        // so the next launch skips this step.
        if (lastAppVersion != appVersion)
        {
            UpdateDbFromLocal();
			PromptUserToRateGame();
			PreviewLabs.PlayerPrefs.SetString("lastAppVersion", appVersion);
        }
		
		SetLanguage();
		
		if(OnInternetFail != null)
		{
			OnInternetFail();
		}
		if(OnAppCheckComplete != null)
		{
			OnAppCheckComplete();
		}
		
		if(Debug.isDebugBuild)
		{
			Debug.Log("StartUpdate again in 5 seconds.");
		}
		
		//Try again in 5 seconds
		Invoke("RetryStartUpdate", 5);
	}
	
	private void RetryStartUpdate()
	{
		StartUpdate();
	}
	
	/// <summary>
	/// The checkingAppVersion flag makes a second concurrent run exit at once. The flag stays true
	/// while an update dialog is pending, which also holds GetAssetBundles at its first-pass wait.
	/// </summary>
	IEnumerator CheckAppVersion ()
	{
		if(checkingAppVersion)
		{
			yield break;
		}
		
		checkingAppVersion = true;
		
		if(Debug.isDebugBuild)
		{
			Debug.Log("Checking app version");
		}
		//check if there is a new app version avalable in store
		WWW www = new WWW(updateListUrl + versionFile);
		yield return www;
		// A failed request or an empty response leaves serverVersion null, which is treated as "no
		// newer version".
		string serverVersion = null;
		
		if (string.IsNullOrEmpty(www.error) )
		{
			serverVersion = www.text;
		}
		
		www.Dispose();
		
		if(!string.IsNullOrEmpty(serverVersion))
		{
			serverVersion = serverVersion.Trim();
			// A newer server version defers the listeners of OnGameParametersSet by moving them
			// onto OnAppCheckComplete, so they run only after the player declines. It then queues
			// PopupUpdateDialog to open once the parameters are set.
			if(BundleVersionInfo.CompareTo(serverVersion) == 1)	//Version on server greater than the current appVersion
			{
				if(Debug.isDebugBuild)
				{
					Debug.Log("New version of the app is available.");
				}
				if(OnGameParametersSet != null)
				{
					OnAppCheckComplete += OnGameParametersSet;
					OnGameParametersSet = null;
				}
				OnGameParametersSet += PopupUpdateDialog;
			}
			else
			{
				checkingAppVersion = false;
			}
		}
		else
		{
			checkingAppVersion = false;
		}
		
		// When no dialog is pending, OnAppCheckComplete fires here at once. Otherwise it fires
		// from the dialog's NO answer.
		if(!checkingAppVersion && OnAppCheckComplete != null)
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log("No new version of the app is available.");
			}
			OnAppCheckComplete();
		}
		
        if (lastAppVersion != appVersion)
        {
			PromptUserToRateGame();
			PreviewLabs.PlayerPrefs.SetString("lastAppVersion", appVersion);
        }
			
		// The update list is fetched whether or not a newer app version was found.
		StartCoroutine(GetLatestVersion());
	}
	
	/// <summary>
	/// One-shot handler. YES stops every coroutine on this object, including the downloads, and
	/// leaves through the store. NO clears checkingAppVersion, which releases GetAssetBundles, then
	/// fires OnAppCheckComplete once and clears it.
	/// </summary>
	void PopupUpdateDialog ()
	{
		OnGameParametersSet -= PopupUpdateDialog;
		
		DialogWindow dialog = DialogWindowManager.Open(GameStrings.Get("DOWNLOADUPDATE"), new DialogWindowResult[]{DialogWindowResult.YES, DialogWindowResult.NO});
		dialog.OnDialogClose += (DialogWindowResult result) =>
		{
			if(result == DialogWindowResult.YES)
			{
				if(Debug.isDebugBuild)
				{
					Debug.Log("Will now take player to store to download new version.");
				}
				StopAllCoroutines();
				StartCoroutine(QuitAppWhenReady());
			}
			else
			{
				if(Debug.isDebugBuild)
				{
					Debug.Log("Skip the new version of the app for now.");
				}
				checkingAppVersion = false;
				if(OnAppCheckComplete != null)
				{
					OnAppCheckComplete();
				}
				OnAppCheckComplete = null;
			}
		};
	}
	
	/// <summary>
	/// Waits for the updatingDb flag to clear, then opens the market URL for the app's bundle id
	/// and quits.
	/// </summary>
	IEnumerator QuitAppWhenReady ()
	{
		//Updates in progress
		while(updatingDb)
		{
			yield return null;
		}
		
		checkingAppVersion = false;
		Application.OpenURL("market://details?id=" + BundleVersionInfo.BundleId);
		Application.Quit();
	}
	
	public IEnumerator GetLatestVersion()
	{
		// The query suffix is the current millisecond, 0 to 999, so consecutive requests usually
		// use different URLs.
		string fullUpdateUrl = string.Format("{0}{1}{2}{3}", updateListUrl, updateListFile, "?", DateTime.Now.Millisecond);
		
		WWW www = null;
		
		www = new WWW(fullUpdateUrl);
		if(Debug.isDebugBuild)
		{
			Debug.Log("Getting Latest from: " + www.url);
		}
		
		if(Debug.isDebugBuild)
		{
			Debug.Log("Current appVersion: " + appVersion);
		}
		
		www.threadPriority = ThreadPriority.Low;
		
		yield return www;
		
		string results = null;
		
		
		if (string.IsNullOrEmpty(www.error))
		{
			results = www.text;

		}
		else if(Debug.isDebugBuild)
		{
			Debug.LogWarning("WWW Error getting " + fullUpdateUrl + ": "+ www.error);
		}
		www.Dispose();
		
		//Got the changes, now update the assets bundles that are newer than the cached version
		if(!string.IsNullOrEmpty(results))
		{
			//Parse each line and check version
			
			string[] lines = results.Split(new string[]{"\r\n","\n"},StringSplitOptions.RemoveEmptyEntries);
			
			// Reached when the text holds only line breaks, for example "\n\n". The asset phase
			// still starts, so parameters get set.
			if(lines.Length == 0)
			{
				if(Debug.isDebugBuild)
				{
					Debug.Log("No updates available");
				}
				StartCoroutine(GetAssetBundles());
				yield break;
			}
			
			for(int i = 0; i < lines.Length; i++)
			{
				if(string.IsNullOrEmpty(lines[i].Trim()))
				{
					continue;
				}
				//VERSION: 10
				if(lines[i].StartsWith("VERSION",StringComparison.OrdinalIgnoreCase))
				{
					// Header forms: "VERSION 10" gives operator "=" and versions {"10"}. "VERSION
					// >= 10" gives ">=" and {"10"}. "VERSION >< 3 5" gives "><" and {"3","5"}. A
					// header with no second token leaves the previous operator and versions in
					// place.
					string[] splitLine = lines[i].Split(new string[]{" "},StringSplitOptions.RemoveEmptyEntries);
					if(splitLine.Length == 2)
					{
						versionOperator = "=";
						updateVersion = new string[]{splitLine[1].Trim()};
					}
					else if(splitLine.Length > 2)
					{
						versionOperator = splitLine[1].Trim();
						updateVersion = new string[splitLine.Length-2];
						for(int j = 0; j < updateVersion.Length; j++)
						{
							updateVersion[j] = splitLine[2+j].Trim();
						}
					}
				}
				else
				{
					// The exact "><" and "!=" checks come before the StartsWith(">") test, so "><"
					// isn't taken as ">". A line under any operator not matched below is skipped.
					// In this branch, a bundle line is queued when CompareTo returns at most 0 for
					// the first version and at least 0 for the second.
					if(versionOperator == "><")	//update the asset bundles within these two version numbers
					{
						int minCompare = BundleVersionInfo.CompareTo(updateVersion[0]);
						int maxCompare = BundleVersionInfo.CompareTo(updateVersion[1]);
						
						if(minCompare <= 0 && maxCompare >= 0)
						{
							// bundle name, version, crc	// {0}	{1}	unity3d	v{2}
							bool success = UpdateAssetBundle(lines[i]);
							
							if(!success)
							{
								if(Debug.isDebugBuild)
								{
									Debug.LogWarning("Could not update: " + lines[i] + " because the new bundle version was not greater than the current version.");
								}
							}
						}
					}
					else if(versionOperator == "!=")	//update the asset bundles that do not equal to these versions
					{
						//if it equals any of the versions then don't update
						bool proceed = true;
						// Queues the line unless CompareTo returns 0 for any listed version.
						for(int j = 0; j < updateVersion.Length; j++)
						{
							if(BundleVersionInfo.CompareTo(updateVersion[j]) == 0)
							{
								proceed = false;
								break;
							}
						}
						
						if(proceed)
						{
							bool success = UpdateAssetBundle(lines[i]);
							
							//if the asset bundle to download is older than it equals the cached version
							if(!success)
							{
								if(Debug.isDebugBuild)
								{
									Debug.LogWarning("Could not update: " + lines[i] + " because the new bundle version was not greater than the current version.");
								}
							}
						}
					}
					else if(versionOperator.StartsWith(">", StringComparison.Ordinal))	//update the asset bundles that are newer than these versions
					{
						// Only the first listed version is used. CompareTo returning -1 queues the
						// line, and 0 queues it only for ">=". success starts true, so the warning
						// appears only when UpdateAssetBundle refused the line.
						int compResults = BundleVersionInfo.CompareTo(updateVersion[0]);
						bool success = true;
						
						//The updateVersion is greater than the app version
						if( compResults == -1)
						{
							success = UpdateAssetBundle(lines[i]);
						}
						else if(compResults == 0 && versionOperator.EndsWith("="))
						{
							success = UpdateAssetBundle(lines[i]);
						}
					
						//if the asset bundle to download is older than it equals the cached version
						if(!success)
						{
							if(Debug.isDebugBuild)
							{
								Debug.LogWarning("Could not update: " + lines[i] + " because the new bundle version was not greater than the current version.");
							}
						}
					}
					else if(versionOperator.StartsWith("<", StringComparison.Ordinal))	//update the asset bundles that are older than these versions
					{
						// Mirror of the ">" branch: a CompareTo result of 1 queues the line, and 0
						// queues it only for "<=".
						int compResults = BundleVersionInfo.CompareTo(updateVersion[0]);
						bool success = true;
						
						//The updateVersion is less than the app version
						if(compResults == 1)
						{
							success = UpdateAssetBundle(lines[i]);
						}
						else if(compResults == 0 && versionOperator.EndsWith("="))
						{
							success = UpdateAssetBundle(lines[i]);
						}
						
						//if the asset bundle to download is older than it equals the cached version
						if(!success)
						{
							if(Debug.isDebugBuild)
							{
								Debug.LogWarning("Did not update " + lines[i] + " because the new bundle version was not greater than the current version.");
							}
						}
					}
					else if(versionOperator.StartsWith("=", StringComparison.Ordinal))	//update the asset bundles that are equal to these versions
					{
						// Queues the line for the first listed version where CompareTo returns at
						// most 0, then stops, so a line is queued at most once.
						for(int j = 0; j < updateVersion.Length; j++)
						{
							if(BundleVersionInfo.CompareTo(updateVersion[j]) <= 0)
							{
								// bundle name, version, crc	// {0}	{1}	unity3d	v{2}
								bool success = UpdateAssetBundle(lines[i]);
								
								//if the asset bundle to download is older than it equals the cached version
								if(!success)
								{
									if(Debug.isDebugBuild)
									{
										Debug.LogWarning("Could not update " + lines[i] + " because the asset bundle version is smaller or equal to the current asset bundle version.");
									}
								}
								break;
							}
						}
					}
				}
			}
		}
		else if(Debug.isDebugBuild)
		{
			Debug.Log(updateListFile + " content is empty.");
		}

		// Runs after parsing whether the list was read or not, so the asset phase always follows.
		StartCoroutine(GetAssetBundles());
	}
	
	/// <summary>
	/// Polls the three busy flags every Yielders.Get(0.1f) and destroys the object once all are
	/// false.
	/// </summary>
	IEnumerator DestroyObjectWhenDone()
	{
		//wait for updates to finish
		while(updatingDb || updatingParams || updatingAssets)
		{
			yield return Yielders.Get(0.1f);
		}
		if(Debug.isDebugBuild)
		{
			Debug.Log("Done Updating - UpdateManager Object Destroyed");
		}
		Destroy(gameObject);
	}
	
    /// <summary>
    /// Parses one update-list line of 3 to 6 whitespace-separated fields: Name Version Crc [Size
    /// [PreIntro [Languages]]]. Empty entries are kept by Split(null), so a doubled space changes
    /// the field count. Non-numeric or non-boolean fields make the Parse calls throw.
    /// </summary>
    public bool UpdateAssetBundle(string bundleInfo)
    {
        string[] bundleInfoArr = bundleInfo.Split(null);
		int arrLen = bundleInfoArr.Length;
		string[] langs = null;
		//Name Version Crc Size PreIntro Languages
		
        if (arrLen == 6)
        {
			// A languages field such as "en,fr" becomes {"en","fr"}, and BundleHasRightLanguage
			// later matches it against the systemLanguage preference.
			langs = bundleInfoArr[5].Trim().Split(new char[]{','},StringSplitOptions.RemoveEmptyEntries);
			return UpdateAssetBundle(bundleInfoArr[0].Trim(), Int32.Parse(bundleInfoArr[1]), UInt32.Parse(bundleInfoArr[2]), Int64.Parse(bundleInfoArr[3]), Boolean.Parse(bundleInfoArr[4])? UpdatePhase.PreIntro : UpdatePhase.PostIntro, langs);
        }
		else if(arrLen == 5)
		{
			return UpdateAssetBundle(bundleInfoArr[0].Trim(), Int32.Parse(bundleInfoArr[1]), UInt32.Parse(bundleInfoArr[2]), Int64.Parse(bundleInfoArr[3]), Boolean.Parse(bundleInfoArr[4])? UpdatePhase.PreIntro : UpdatePhase.PostIntro, null);
		}
		else if(arrLen == 4)	//Name Version Crc Size
		{
			return UpdateAssetBundle(bundleInfoArr[0].Trim(), Int32.Parse(bundleInfoArr[1]), UInt32.Parse(bundleInfoArr[2]), Int64.Parse(bundleInfoArr[3]), UpdatePhase.PostIntro, null);
		}
		else if(arrLen == 3)	//Name Version Crc
		{
			// With no size field, the bundle counts as 1 byte in the progress totals.
			return UpdateAssetBundle(bundleInfoArr[0].Trim(), Int32.Parse(bundleInfoArr[1]), UInt32.Parse(bundleInfoArr[2]), (long)1, UpdatePhase.PostIntro, null);
		}
		else
		{
			if(Debug.isDebugBuild)
			{
				Debug.LogError("Asset Bundle information was not properly formatted.");
			}
			return false;
		}
    }
	
	/// <summary>
	/// Queues a bundle when its listed version is at least the version stored in PlayerPrefs, and
	/// returns false otherwise. For example, a stored 3 with a listed 3 is queued, while a stored 4
	/// with a listed 3 is not. Nothing is downloaded here.
	/// </summary>
	public bool UpdateAssetBundle (string bundleUrl, int version, uint crc, long bundleSize = 0, UpdatePhase updatePhase = UpdatePhase.None, string[] languages = null)
    {
		string bundleName = Path.GetFileNameWithoutExtension(bundleUrl);
		
		//Check Current App Version
		int currentVersion = GetAssetBundleVersion(bundleName);
		
		if(Debug.isDebugBuild)
		{
			Debug.Log("Asset Bundle current version: " + currentVersion + " update version: " + version);
		}
		
		// Equal versions are queued too. LoadFromCacheOrDownload then serves them from the cache
		// when present.
		AssetBundleInfo bundleInfo = new AssetBundleInfo();
		bundleInfo.url = bundleUrl;
		bundleInfo.version = version;
		bundleInfo.crc = crc;
		bundleInfo.name = bundleName;
		bundleInfo.size = bundleSize;
		bundleInfo.updatePhase = updatePhase;
		bundleInfo.languages = languages;
		
		//if the asset bundle to download is newer than it equals the cached version
		if(currentVersion <= version)
		{
			//if param file override on first pass
			if(bundleInfo.name == gameParamName)	//only update gameparams on first pass
			{
				// GameParameters is forced into the first pass and always sits at index 0. A
				// second line for it replaces the queued entry only when its version is higher.
				bundleInfo.updatePhase = UpdatePhase.FirstPass;
				if(firstPassBundles.Count > 0 && firstPassBundles[0].name == gameParamName)
				{
					if(firstPassBundles[0].version < bundleInfo.version)
					{
						firstPassBundles[0] = bundleInfo;
					}
				}
				else
				{
					firstPassBundles.Insert(0, bundleInfo);
				}
				
				willUpdateParams = true;
			}
			//if dbUpdates override on first pass
			else if(bundleInfo.name == dbUpdateName)
			{
				bundleInfo.updatePhase = UpdatePhase.FirstPass;
				bool isExist = false;
				for(int i = 0; i < firstPassBundles.Count; i++)
				{
					if(firstPassBundles[i].name == dbUpdateName)
					{
						isExist = true;
						
						//Override if there is a higher version
						if(firstPassBundles[i].version < bundleInfo.version)
						{
							firstPassBundles[i] = bundleInfo;
						}
						break;
					}
				}
				
				// dbUpdates goes to index 1 when the list already holds two or more entries, or is
				// appended otherwise. A GameParameters entry inserted later at index 0 still lands
				// ahead of it.
				if(!isExist)
				{
					if(firstPassBundles.Count > 1)
					{
						firstPassBundles.Insert(1,bundleInfo);
					}
					else
					{
						firstPassBundles.Add(bundleInfo);
					}
				}
				willUpdateDb = true;
			}
			else if(bundleInfo.updatePhase == UpdatePhase.PreIntro)
			{
				preIntroBundles.Add(bundleInfo);
			}
			else
			{
				postIntroBundles.Add(bundleInfo);
            }

			// FirstPass, PreIntro and a direct call's default None phase all add to the progress
			// denominator. None bundles are still placed in postIntroBundles.
			if( bundleInfo.updatePhase != UpdatePhase.PostIntro)
			{
				totalPreIntroBytes += bundleInfo.size;
			}
			if(Debug.isDebugBuild)
			{
				Debug.Log("Queued to cache: " + bundleUrl + " version: " + version);
			}
			return true;
        }
		
		return false;
    }
	
	public IEnumerator GetAssetBundles()
	{
		// Marks assets busy for the whole phased run. The flag is cleared only just before
		// OnComplete.
		updatingAssets = true;
		
		//In case there isn't a bundle to update
		if(!willUpdateParams)
		{
			SetGameParameters();
			
			do
			{
				yield return null;
			}
			while(updatingParams);
		}
		
		float progressAmount = 0;
		
		//Update GameParameters and dbUpdates
		updatingFirstPassBundles = true;
		for(int i = 0; i < firstPassBundles.Count; i ++)
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log("Caching firstPassBundle: " + firstPassBundles[i].url + " ver: " + firstPassBundles[i].version + " crc: " + firstPassBundles[i].crc);
			}
			// The version and crc are passed to the cache, so a cached copy with the same version
			// is reused rather than downloaded again.
			WWW ab = WWW.LoadFromCacheOrDownload(firstPassBundles[i].url, firstPassBundles[i].version, firstPassBundles[i].crc);
			ab.threadPriority = ThreadPriority.Low;
			
			while(!ab.isDone)
			{
                // For example, with totalPreIntroBytes 100 and a first entry of size 10 finished,
                // a 20-byte dbUpdates at 50% reports (10 + 0.5 * 20) / 100 = 0.2.
                UpdateProgress(progressAmount + (ab.progress * firstPassBundles[i].size));
				yield return null;
			}
			if(Debug.isDebugBuild)
			{
				Debug.Log("Done Caching " + firstPassBundles[i].url);
			}
			// A failed GameParameters download falls back to SetGameParameters. A failed bundle
			// keeps its old stored version, because SetAssetBundleVersion runs only on success.
			if(!string.IsNullOrEmpty(ab.error))
			{
				if(Debug.isDebugBuild)
				{
					Debug.LogWarning(ab.error);
				}
				ab.Dispose();
				
				//Try Again
				if( firstPassBundles[i].name == gameParamName)
				{
					SetGameParameters();
				}
			}
			else
			{
				if(firstPassBundles[i].name == dbUpdateName)
				{
					AssetBundle bundle = ab.assetBundle;
					ab.Dispose();
					if(Debug.isDebugBuild)
					{
						Debug.Log("Updating Database...");
					}
					// The database script runs synchronously as the bundle's main TextAsset.
					// Unload(true) then frees everything loaded from the bundle, since only the
					// text was needed.
					UpdateDB(((TextAsset)bundle.mainAsset).text);
					bundle.Unload(true);
				}
				// this is the GameParameters first pass asset bundle
				else if(firstPassBundles[i].name == gameParamName)
				{
					updatingParams = true;
					AssetBundle bundle = ab.assetBundle;
					ab.Dispose();
					if(Debug.isDebugBuild)
					{
						Debug.Log("Updating GameParameters...");
					}
					if(bundle != null)
					{
						GameParameters.Instance = (GameParameters)bundle.mainAsset;
						// Unload(false) releases the bundle but keeps the GameParameters object
						// just assigned, which the rest of the app keeps using.
						bundle.Unload(false);
						if(!GameParameters.hasInstance && Debug.isDebugBuild)
						{
							Debug.LogWarning("GameParameters IS EMPTY!!!!");
						}
					}
					
					updatingParams = false;
					
					if(!GameParameters.hasInstance)
					{
						SetGameParameters();
					}
					else if(OnGameParametersSet != null)
					{
						OnGameParametersSet.Invoke();
					}
				}
				else
				{
					ab.Dispose();
				}
				
				// The stored version is raised only after a successful load, and the progress base
				// moves past this bundle's size.
				SetAssetBundleVersion(firstPassBundles[i].name, firstPassBundles[i].version);
                progressAmount += firstPassBundles[i].size;
                UpdateProgress(progressAmount);
				
			}
		}
		if(!GameParameters.hasInstance)
		{
			SetGameParameters();
		}
		
		//wait for the gameparams to update
		do
		{
			yield return null;
		}
		while(updatingDb || updatingParams || checkingAppVersion);
		
		// Reached only after the database update, the parameter load and any pending app-update
		// dialog have all finished.
		updatingFirstPassBundles = false;
        
		// Language is chosen after the parameters and database are ready, because its lookup needs
		// GameParameters.Instance and the Languages table. Pre-intro and post-intro filtering then
		// reads the result.
		SetLanguage();
		
		if(Debug.isDebugBuild)
		{
			Debug.Log("Triggering OnFirstPassBundlesComplete");
		}
		if(OnFirstPassBundlesComplete != null)
		{
			OnFirstPassBundlesComplete();
		}
        
		//Update PreIntro bundles
		updatingPreIntroBundles = true;
		for(int i = 0; i < preIntroBundles.Count; i ++)
		{
			if(BundleHasRightLanguage(preIntroBundles[i]))
			{
				if(Debug.isDebugBuild)
				{
					Debug.Log("Caching preIntroBundle: " + preIntroBundles[i].url + " ver: " + preIntroBundles[i].version + " crc: " + preIntroBundles[i].crc);
				}
				WWW ab = WWW.LoadFromCacheOrDownload(preIntroBundles[i].url, preIntroBundles[i].version, preIntroBundles[i].crc);
				ab.threadPriority = ThreadPriority.Low;
				
				while(!ab.isDone)
				{
                    UpdateProgress(progressAmount + (ab.progress * preIntroBundles[i].size));
					yield return null;
				}
				if(Debug.isDebugBuild)
				{
					Debug.Log("Done Caching " + preIntroBundles[i].url);
				}
				if(string.IsNullOrEmpty(ab.error))
				{
					SetAssetBundleVersion(preIntroBundles[i].name, preIntroBundles[i].version);
				}
				else if(Debug.isDebugBuild)
				{
					Debug.LogWarning(ab.error);
				}
				ab.Dispose();
			}
			
			progressAmount += preIntroBundles[i].size;
            UpdateProgress(progressAmount);
		}
		
		updatingPreIntroBundles = false;
		if(Debug.isDebugBuild)
		{
			Debug.Log("Triggering OnPreIntroBundlesComplete");
		}
		if(OnPreIntroBundlesComplete != null)
		{
			OnPreIntroBundlesComplete();
		}
		
		//Update PostIntro
		updatingPostIntroBundles = true;
		for(int i = 0; i < postIntroBundles.Count; i ++)
		{
			if(BundleHasRightLanguage(postIntroBundles[i]))
			{
				if(Debug.isDebugBuild)
				{
					Debug.Log("Caching postIntroBundle: " + postIntroBundles[i].url + " ver: " + postIntroBundles[i].version + " crc: " + postIntroBundles[i].crc);
				}
				WWW ab = WWW.LoadFromCacheOrDownload(postIntroBundles[i].url, postIntroBundles[i].version, postIntroBundles[i].crc);
				ab.threadPriority = ThreadPriority.Low;
					
				// Post-intro downloads are waited on directly and don't report progress.
				yield return ab;
				if(Debug.isDebugBuild)
				{
					Debug.Log("Done Caching " + postIntroBundles[i].url);
				}

				if(!string.IsNullOrEmpty(ab.error))
				{
					if(Debug.isDebugBuild)
					{
						Debug.LogWarning(ab.error);
					}
					ab.Dispose();
				}
				else
				{
					ab.Dispose();
					
					SetAssetBundleVersion(postIntroBundles[i].name, postIntroBundles[i].version);
				}
				
			}
		}
		
		updatingPostIntroBundles = false;
		if(Debug.isDebugBuild)
		{
			Debug.Log("Triggering OnPostIntroBundlesComplete");
		}
		if(OnPostIntroBundlesComplete != null)
		{
			OnPostIntroBundlesComplete();
		}
		
		updatingAssets = false;
		if(Debug.isDebugBuild)
		{
			Debug.Log("Triggering OnComplete");
		}
		if(OnComplete != null)
		{
			OnComplete();
		}
		
		// Destroys straight after OnComplete, so listeners can't rely on this object afterwards.
		if(destroyObjectWhenComplete)
		{
			Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Loads one bundle outside the queues. dbUpdates and GameParameters get the same handling as
	/// in the first pass, and any other bundle is only cached. On a download error it returns with
	/// updatingAssets still set.
	/// </summary>
	public IEnumerator GetAssetBundle(string bundleUrl, int version, uint crc)
	{
		updatingAssets = true;
		
		//WWW downloads the LocalFile, or retrieves from cache if available.
		if(Debug.isDebugBuild)
		{
			Debug.Log("Caching AssetBundle: " + bundleUrl + " ver: " + version + " crc: " + crc);
		}

		WWW ab = WWW.LoadFromCacheOrDownload(bundleUrl, version, crc);
		ab.threadPriority = ThreadPriority.Low;
		yield return ab;

		if(Debug.isDebugBuild)
		{
			Debug.Log("Done Caching");
		}
		if(!string.IsNullOrEmpty(ab.error))
		{
			if(Debug.isDebugBuild)
			{
				Debug.LogError(ab.error);
			}
			ab.Dispose();
			yield break;
		}
		if(Debug.isDebugBuild)
		{
			Debug.Log("Checking type of assetbundle");
		}
		//all assets in the dbUpdates file had to be provided by the main asset
		//otherwise, the identified asset name doesn't correspond to the provided asset
		//mainly for the dbupdates since it must have a specific extension
		string bundleName = Path.GetFileNameWithoutExtension(bundleUrl);
		if(bundleName == dbUpdateName)
		{
			AssetBundle bundle = ab.assetBundle;
			ab.Dispose();
			if(Debug.isDebugBuild)
			{
				Debug.Log("Executing UpdateDB");
			}
			UpdateDB(((TextAsset)bundle.mainAsset).text);
			bundle.Unload(true);
		}
		else if(bundleName == gameParamName)
		{
			updatingParams = true;
			AssetBundle bundle = ab.assetBundle;
			ab.Dispose();
			if(Debug.isDebugBuild)
			{
				Debug.Log("Updating GameParameters...");
			}
			// Here the main asset is cast without a null check, unlike the first-pass path.
			GameParameters.Instance = (GameParameters)bundle.mainAsset;
			bundle.Unload(false);
			updatingParams = false;
			
			if(!GameParameters.hasInstance)
			{
				SetGameParameters();
			}
			else if(OnGameParametersSet != null)
			{
				OnGameParametersSet();
			}
		}
		else
		{
			ab.Dispose();
		}
		
		//safety incase dbupdates didn't give an update to gameparams
		if(bundleName == gameParamName && !GameParameters.hasInstance)
		{
			SetGameParameters();
		}
		
		updatingAssets = false;
	}
	
	/// <summary>
	/// Updates the DB from a versioned SQL update script
	/// </summary>
	/// <param name='dbChanges'>
	/// Db changes.
	/// </param>
	public void UpdateDB(string dbChanges)
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log("Starting to update DB");
		}
		if(string.IsNullOrEmpty(dbChanges))
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log("String provided is empty");
			}
			return;
		}
		
		// Setting willUpdateDb false marks the pending database update as handled. updatingDb
		// holds QuitAppWhenReady and the first-pass wait until the end of this method.
		updatingDb = true;
		willUpdateDb = false;

		StringReader reader = new StringReader(dbChanges);

		sql = new SQLite(GameParameters.Instance.dbName);
		
		//save the file name and path
		string dbFile = sql.GetDB(GameParameters.Instance.dbName);
		
		//make a backup of the current
		string backupdbFile = dbFile + ".bak";

		// Without an existing database file there is nothing to back up, so the update is
		// abandoned before any statement runs.
		if(File.Exists(dbFile))
		{
			File.Copy(dbFile, backupdbFile, true);
		}
		else
		{
			if(Debug.isDebugBuild)
			{
				Debug.LogError("Was unable to find database: " + dbFile);
			}
			sql.CloseSqlConnection();
			sql = null;
			updatingDb = false;
			return;
		}
		
		dbVersion = sql.ExecuteScalar("PRAGMA user_version");
		if(Debug.isDebugBuild)
		{
			Debug.Log("Current DB version: " + dbVersion);
		}
		
		int numRowsEffected = 0;
		List<string> linesInTransaction = new List<string>();
		bool isRunningTransaction = false;
		bool isExternal = false;
		while(true)
		{
			string line = reader.ReadLine();
			
			//end of the file
			if(line == null)
			{
				break;
			}
			
			line = line.Trim();
			
			// ignore empty lines and comments
			if(line == string.Empty || line.StartsWith("//", StringComparison.Ordinal))
			{
				continue;
			}
			
			//Check if line is VERSION: then get versionNumber and read until next VERSION:
			if(line.StartsWith("VERSION:", StringComparison.OrdinalIgnoreCase))
			{
				// Substring(8) drops the "VERSION:" prefix, so "VERSION: 12" gives 12.
				string thisVersion = line.Substring(8).Trim();
				
				latestDbVersion = int.Parse(thisVersion);
				
				isExternal = false;
				
				if(Debug.isDebugBuild)
				{
					Debug.Log("Latest DB version: " + latestDbVersion);
				}
				continue;
			}
			
			
			// Lines under a header at or below the current version are skipped. With dbVersion 3
			// and headers 2, 4 and 5, only sections 4 and 5 run.
			if(latestDbVersion > dbVersion)
			{
				if( !isRunningTransaction)
				{
					// Outside a running transaction the statement list is cleared for each line,
					// and BEGIN and COMMIT lines are dropped, so each remaining line is executed
					// on its own.
					linesInTransaction.Clear();
					
					if(line.StartsWith("BEGIN", StringComparison.OrdinalIgnoreCase))
					{
						isExternal = false;
						continue;
					}
					else if(line.StartsWith("COMMIT", StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}
				}
				else	//isRunningTransaction
				{
					if(line.StartsWith("COMMIT", StringComparison.OrdinalIgnoreCase))
					{
						isExternal = true;
						isRunningTransaction = false;
					}
					else
					{
						isExternal = false;
					}
				}
				
				if(!isExternal)
				{
					//Replace any string formatted fields with the specified pattern
					if(line.IndexOf('~') == -1)
					{
						linesInTransaction.Add(line.Trim());
					}
					else
					{
						// A '~' splits a line into a format string and its arguments. For example,
						// "UPDATE T SET a='{0}'~x" becomes "UPDATE T SET a='x'". A trailing '~'
						// with nothing after it leaves the statement unformatted.
						string[] splitLine = line.Split(new char[1] { '~' }, StringSplitOptions.RemoveEmptyEntries);
						if(splitLine.Length == 1)	//No extra arguments passed
						{
							linesInTransaction.Add(splitLine[0]);
						}
						else if(splitLine.Length > 1)
						{
							string[] extraArgs = new string[splitLine.Length-1];
							Array.Copy(splitLine, 1, extraArgs, 0, (splitLine.Length - 1));
							
							linesInTransaction.Add(string.Format(splitLine[0], extraArgs));
						}
					}
				}
				
				//Haven't hit COMMIT or END TRANSACTION
				//Keep adding to the transaction list
				if(isRunningTransaction )
				{
					continue;
				}
				
				// The connection is created or reopened here, because a failed statement closes it
				// and clears sql.
				if(sql == null)
				{
					sql = new SQLite(GameParameters.Instance.dbName);
				}
				else if(!sql.IsConnectionOpen())
				{
					sql.OpenDB(GameParameters.Instance.dbName);
				}

				//Transaction 
				if(isExternal)
				{
					numRowsEffected = sql.ExecuteTransaction(linesInTransaction.ToArray());
				}
				else
				{
					numRowsEffected = sql.ExecuteNonQuery(string.Join("\n", linesInTransaction.ToArray() ) );
				}
				
				isRunningTransaction = false;
				isExternal = false;
				
				// -1 is the failure signal from the SQLite wrapper. The connection is closed
				// before the loop ends, so the backup can overwrite the file below.
				if(numRowsEffected == -1)
				{
					if(Debug.isDebugBuild)
					{
						Debug.LogError("Was not able to complete transaction.");
					}
					sql.CloseSqlConnection();
					sql = null;
					
					break;
				}
				if(Debug.isDebugBuild)
				{
					Debug.Log(numRowsEffected + " Records effected.");
				}
			}
		}
		
		// numRowsEffected holds the last statement's result, so it is -1 here only when the loop
		// broke on a failure.
		if(numRowsEffected == -1)
		{
			//reset to backup that was established before the updates
			if(Debug.isDebugBuild)
			{
				Debug.Log("Restoring Database from backup.");
			}
			File.Copy(dbFile + ".bak", dbFile, true);
		}
		else
		{
			// On success, user_version is set to the larger of the last header read and the
			// starting version. For example, with dbVersion 3 and last header 5, it becomes 5.
			if(Debug.isDebugBuild)
			{
				Debug.Log("Update user_version to: " + Mathf.Max(latestDbVersion, dbVersion));
			}
			//update the user db version to the latest
			sql.ExecuteNonQuery("PRAGMA user_version = " + Mathf.Max(latestDbVersion, dbVersion));
		}
		
		if(sql != null)
		{
			sql.CloseSqlConnection();
			sql = null;
		}
		if(Debug.isDebugBuild)
		{
			Debug.Log("Done updating DB");
		}
		
		updatingDb = false;
		
		// Fires after the flags are cleared, including when the script was empty or the database
		// file was missing.
		if(OnDbUpdateComplete != null)
		{
			OnDbUpdateComplete();
		}
	}
	
	/// <summary>
	/// One-shot handler that removes itself, then reloads the parameters after the next database
	/// update completes.
	/// </summary>
	void SetGameParamsOnDbUpdate()
	{
		OnDbUpdateComplete -= SetGameParamsOnDbUpdate;
		SetGameParameters();
	}

	/// <summary>
	/// Resolves GameParameters from defaults or from the cached bundle. If a load is already
	/// running it returns at once, and that load raises OnGameParametersSet. Each other path raises
	/// the event, directly or when the coroutine ends.
	/// </summary>
	void SetGameParameters ()
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log("SetGameParameters - updatingParams: " + updatingParams);
		}
		if(updatingParams)
		{
			return;
		}
		
		willUpdateParams = false;
			
		// After an app update the defaults are used, without reading the parameters cached by the
		// previous version.
		if(lastAppVersion != appVersion)
		{
			GameParameters.InitDefault();
			if(OnGameParametersSet != null)
			{
				OnGameParametersSet.Invoke();
			}
			return;
		}

		int currentParamsVersion = GetAssetBundleVersion(gameParamName);
		string url = GetAssetBundleUrl(gameParamName);
		if(Debug.isDebugBuild)
		{
			Debug.Log("url: " + url + " version: " + currentParamsVersion);
		}
		//make sure the params are in cache
		if(!Caching.IsVersionCached(url, currentParamsVersion))
		{
			GameParameters.InitDefault();

			if(OnGameParametersSet != null)
			{
				OnGameParametersSet();
			}
			
			return;
		}
		
		StartCoroutine(GetGameParametersAssetBundle(url, currentParamsVersion));
	}
	
	/// <summary>
	/// Loads the parameters bundle without a crc. A main asset that can't be cast to GameParameters
	/// falls back to defaults, and OnGameParametersSet is raised whatever the outcome.
	/// </summary>
	public IEnumerator GetGameParametersAssetBundle(string url, int paramVersion)
	{
		updatingParams = true;
		if(Debug.isDebugBuild)
		{
			Debug.Log("GameParameters - LoadFromCacheOrDownload: " + url + " version: " + paramVersion);
		}
		WWW www = WWW.LoadFromCacheOrDownload(url, paramVersion);
		yield return www;
		if(Debug.isDebugBuild)
		{
			Debug.Log("GameParameters - Done downloading or retrieving from cache");
		}
		if(!string.IsNullOrEmpty(www.error))
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log("GameParameters Error: " + www.error);
			}
			www.Dispose();
		}
		else
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log("GameParameters - setting instance to assetbundle");
			}
			AssetBundle bundleContent = www.assetBundle;
			www.Dispose();
			if(Debug.isDebugBuild)
			{
				Debug.Log("Asset Bundle contains GameParameters: " + bundleContent.Contains("GameParameters").ToString());
			}
			try
			{
				GameParameters.Instance = (GameParameters)bundleContent.mainAsset;
			}
			catch
			{
				if(!GameParameters.hasInstance)
				{
					GameParameters.InitDefault();
				}
			}
			
			bundleContent.Unload(false);
		}
		//Last Resort, Grab default from resources
		if(!GameParameters.hasInstance)
		{
			GameParameters.InitDefault();
		}

		updatingParams = false;
		
		if(OnGameParametersSet != null)
		{
			OnGameParametersSet.Invoke();
		}
    }
	
	/// <summary>
	/// Applies the dbUpdates script shipped in Resources. If it isn't present, this does nothing.
	/// </summary>
	public void UpdateDbFromLocal ()
	{
		TextAsset textAsset = Resources.Load<TextAsset>(dbUpdateName);
		
		if(textAsset != null)
		{
			UpdateDB(textAsset.text);
		}
	}
	
	/// <summary>
	/// Divides by totalPreIntroBytes, so it should only be called after the queues are filled.
	/// </summary>
	void UpdateProgress (float progressAmount = 0)
	{
        progress = Mathf.Clamp01(progressAmount / totalPreIntroBytes);
        if (OnProgress != null)
        {
            OnProgress(progress);
		}
	}
	
	/// <summary>
	/// Order of precedence: forceLanguage, then an already-set language, then a lookup of the
	/// system language name in the Languages table, then "en". Debug builds can replace the result
	/// with the debugLanguage preference and refresh strings and fonts.
	/// </summary>
	void SetLanguage ()
	{
		if(!string.IsNullOrEmpty(forceLanguage))
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log("Forcing Language to : " + forceLanguage);
			}
			PreviewLabs.PlayerPrefs.SetString("systemLanguage", forceLanguage);
			isLanguageSet = true;
			return;
		}
		
		if(isLanguageSet)
		{
			return;
		}
		
		string langCode = "en";
		if(GameParameters.Instance.localizationActive)
		{
			SQLite sql = new SQLite(GameParameters.Instance.dbName);
			// Application.systemLanguage is an enum, so the query matches its name, such as
			// English, against the Language column.
			Mono.Data.Sqlite.SqliteDataReader reader = sql.ExecuteQuery(string.Concat("SELECT Code FROM Languages WHERE Language = '", Application.systemLanguage, "'"));
			if(reader.Read())
			{
				langCode = reader.GetString(0);
			}
			
			reader.Close ();
			reader = null;
		}
		
		if(Debug.isDebugBuild)
		{
			Debug.Log ("Setting Language to : " + langCode);
		}
		
		PreviewLabs.PlayerPrefs.SetString("systemLanguage", langCode);
		
		isLanguageSet = true;
		
		if(Debug.isDebugBuild)
		{
			string debugLanguage = PreviewLabs.PlayerPrefs.GetString("debugLanguage");
			if(!string.IsNullOrEmpty(debugLanguage))
			{
				Debug.Log("Setting Language to debug language: " + debugLanguage);
				PreviewLabs.PlayerPrefs.SetString("systemLanguage", debugLanguage);
			}
			
			GameStrings.Refresh();
			// The font refresh waits for the pre-intro bundles, and RefreshFonts removes itself
			// after one run.
			OnPreIntroBundlesComplete += RefreshFonts;
		}
	}
	
	void RefreshFonts ()
	{
		OnPreIntroBundlesComplete -= RefreshFonts;
		Singlet<GameFonts>.Instance.Refresh();
	}
	
	public void PromptUserToRateGame()
    {
    }
	
	/// <summary>
	/// A null info never matches, and null languages match every language. For example, {"en","fr"}
	/// matches when the systemLanguage preference is exactly "fr".
	/// </summary>
	bool BundleHasRightLanguage (AssetBundleInfo assetBundleInfo = null)
	{
		if(assetBundleInfo == null)
		{
			return false;
		}
		else if(assetBundleInfo.languages == null)
		{
			return true;
		}
		
		string languageCode = PreviewLabs.PlayerPrefs.GetString("systemLanguage");
		
		for(int i = 0; i < assetBundleInfo.languages.Length; i++)
		{
			if(assetBundleInfo.languages[i] == languageCode)
			{
				return true;
			}
		}
		
		return false;
	}
	
	
	/// <summary>
	/// The key is the bundle name plus "Version", for example GameParametersVersion. A bundle never
	/// stored reads as 0, so any listed version of 0 or more is queued.
	/// </summary>
	public void SetAssetBundleVersion(string bundleName, int val)
	{
		PreviewLabs.PlayerPrefs.SetInt(string.Format("{0}Version", bundleName), val);
	}
	
	public static int GetAssetBundleVersion (string bundleName)
	{
		return PreviewLabs.PlayerPrefs.GetInt(string.Format("{0}Version", bundleName), 0);
	}
	
	/// <summary>
	/// With updateListUrl "U/", app version "1.2" and name GameParameters, this gives
	/// "U/v1.2/GameParameters.unity3d". Adding language "fr" gives
	/// "U/v1.2/fr/GameParameters.unity3d".
	/// </summary>
	public static string GetAssetBundleUrl (string bundleName, string theAppVersion = null, string language = null)
	{
		if(string.IsNullOrEmpty(theAppVersion))
		{
			theAppVersion = appVersion;
		}
		
		if(string.IsNullOrEmpty(language))
		{
			return string.Format("{0}v{1}/{2}{3}",updateListUrl,theAppVersion,bundleName,bundleExtension);
		}
		else
		{
			return string.Format("{0}v{1}/{4}/{2}{3}",updateListUrl,theAppVersion,bundleName,bundleExtension,language);
		}
	}
	
	/// <summary>
	/// Searches the first-pass, pre-intro and post-intro queues in that order and returns the first
	/// entry with that name, or null.
	/// </summary>
	public AssetBundleInfo GetAssetBundleInfo(string bundleName)
	{
		int i;
		for(i = 0; i < firstPassBundles.Count; i++)
		{
            if (firstPassBundles[i].name == bundleName)
            {
                return firstPassBundles[i];
            }
		}
		
		for(i = 0; i < preIntroBundles.Count; i++)
		{
			if(preIntroBundles[i].name == bundleName)
			{
				return preIntroBundles[i];
			}
		}
		
		for(i = 0; i < postIntroBundles.Count; i++)
		{
			if(postIntroBundles[i].name == bundleName)
			{
				return postIntroBundles[i];
			}
		}
		
		return null;
	}
}
