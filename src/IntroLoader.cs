/*
 * Runs before the Intro scene: Awake sets sleep, frame-rate and loading settings, and Start runs
 * the UpdateManager update or, without one, picks the language itself. When bundles finish or the
 * internet fails, it refreshes GameFonts and initializes GameServices; once fonts load, it enables
 * or destroys two optional objects by GameParameters flags and loads "Intro".
 */
using UnityEngine;
using PreviewLabs;
using Mono.Data.Sqlite;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class IntroLoader : MonoBehaviour {
	public UpdateManager updateManager;
	public GameObject kochava;
	public GameObject chartboost;
	
	void Awake () {
		Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
		Application.targetFrameRate = 60;
		Application.backgroundLoadingPriority = ThreadPriority.Low;
	}

	void Start () {
		if (updateManager != null) {
			updateManager.OnPreIntroBundlesComplete += HandleOnPreIntroBundlesComplete;
			// An internet failure takes the same path, so loading continues either way.
			updateManager.OnInternetFail += HandleOnPreIntroBundlesComplete;
			updateManager.StartUpdate(true);
		} else {
			if(!GameParameters.hasInstance) {
				GameParameters.InitDefault();
			}
			SetLanguage();
			HandleOnPreIntroBundlesComplete();
		}
	}

	void HandleOnPreIntroBundlesComplete ()
	{
		if (updateManager != null) {
			// Unsubscribing keeps the handler from running twice if the other event fires later.
			updateManager.OnPreIntroBundlesComplete -= HandleOnPreIntroBundlesComplete;
			updateManager.OnInternetFail -= HandleOnPreIntroBundlesComplete;
		}

		if (!GameParameters.hasInstance) {
			GameParameters.InitDefault ();
		}

		// Subscribing before Refresh keeps a completion raised during Refresh from being missed.
		GameFonts.Instance.OnLoadingComplete += LoadIntro;
		GameFonts.Instance.Refresh ();

		//init game services (need to wait for internet assets)
		GameServices.Instance.Initialize ();
	}
	
	void LoadIntro() {
		GameFonts.Instance.OnLoadingComplete -= LoadIntro;
		if (kochava != null) {
			if (GameParameters.Instance.kochavaActive) {
				kochava.SetActive(true);
			} else {
				Destroy(kochava);
			}
		}

		if (chartboost != null) {
			if(GameParameters.Instance.charboostAdsActive) {
				chartboost.SetActive (true);
			} else {
				Destroy (chartboost);
			}
		}

		Application.LoadLevel("Intro");
	}
	
	void SetLanguage() {
		//set default to English
		//start with the system default: this only really works for a few languages, notably English, and languages with asian (complicated) symbols sets may be problems
		string systemLanguage = "en";
		if(GameParameters.Instance.localizationActive) {
			SQLite sql = new SQLite(GameParameters.Instance.dbName);
			// Maps Unity's SystemLanguage name to a code from the Languages table; with no
			// matching row the code stays "en".
			SqliteDataReader reader = sql.ExecuteQuery("SELECT Code FROM Languages WHERE Language = '" + Application.systemLanguage + "'");

			if(reader.Read()) {
				systemLanguage = reader.GetString(0);
			}

			reader.Close();
			reader = null;
		}
		
		if(Debug.isDebugBuild) {
			Debug.Log("Setting Language to : " + systemLanguage);		
		}
		PlayerPrefs.SetString("systemLanguage", systemLanguage);
	}
}
