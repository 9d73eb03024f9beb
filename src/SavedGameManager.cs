/*
 * Keeps a backup of player progress on a web server, keyed by a server-assigned user id or by a
 * Facebook or game-services id. Public entry points start coroutines that post forms.
 * GetInfoFromServer loads a comma-separated summary into info, SaveDataToServer uploads a
 * serialized PlayerData with the score and level, and GetDataFromServer downloads and deserializes
 * PlayerData. Results come back through the OnXComplete bool callbacks, and multi-step flows chain
 * private handlers that remove themselves when they fire. The gettingFromServer and savingToServer
 * flags are shared by the coroutines, and the public calls check gettingFromServer so they do not
 * start a second info request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Awake keeps this object alive across scene loads, so running coroutines and subscribed handlers
/// survive level changes.
/// </summary>
public class SavedGameManager : Singlet<SavedGameManager>
{
	//Variables

	public bool savingToServer = false;
	/// <summary>
	/// Set while an info or data request runs. When it is true, new callers only queue their
	/// handler on OnGetInfoComplete and wait for the running request's callback.
	/// </summary>
	public bool gettingFromServer = false;

	/// <summary>
	/// Server summary of the save. It stays null until an info request or PopulateInfo fills it,
	/// and a userId of 0 means the server has not assigned an id.
	/// </summary>
	public SavedGameInfo info = null;
	/// <summary>
	/// GetDataFromServer sets this to null before its request, so it stays null when a download
	/// fails.
	/// </summary>
	public PlayerData data = null;

	/// <summary>
	/// Each callback receives true on success; this class also adds its own handlers here to chain
	/// steps.
	/// </summary>
	public System.Action<bool> OnSaveComplete;
	public System.Action<bool> OnRestoreComplete;
	public System.Action<bool> OnGetInfoComplete;
	public System.Action<bool> OnGetDataComplete;

	//Constants
	public enum UserIdType
	{
		None,
		FacebookID,
		GameCenterID,
		GameServicesID
	}

	private readonly string saveUrl = "https://game-saves.example/sc/saveData.php";
	private readonly string infoUrl = "https://game-saves.example/sc/getInfo.php";
	private readonly string dataUrl = "https://game-saves.example/sc/getData.php";

	//Properties

	public bool dataExistsOnServer
	{
		// True only when info is loaded and holds a positive server user id.
		get
		{
			if(info != null && info.userId > 0)
				return true;
			return false;
		}
	}

	//Methods

	void Awake () {
		DontDestroyOnLoad(this.gameObject);
	}

	public void GetSavedGameInfo()
	{
		if(!gettingFromServer)
			StartCoroutine(GetInfoFromServer());
	}

	/// <summary>
	/// Does nothing when there is no info and the player is signed in to neither Facebook nor game
	/// services. With force the data is uploaded whatever the score; without it, CheckScore uploads
	/// only when the local score beats the server score. Removing a handler before adding it keeps
	/// repeated calls from stacking duplicates.
	/// </summary>
	public void SaveGameData(bool force = false)
	{
		if(Debug.isDebugBuild)
			Debug.Log("SavedGameManger - SaveGameData - info is null: " + (info == null).ToString() + " - FB logged in: " + FB.IsLoggedIn.ToString() + " - gameServices auth: " + Singlet<GameServices>.Instance.isAuthenticated);
		if(info == null && !FB.IsLoggedIn && !Singlet<GameServices>.Instance.isAuthenticated)
			return;

		if(info == null)
		{
			if(force)
			{
				OnGetInfoComplete -= SaveDataOnInfoComplete;
				OnGetInfoComplete += SaveDataOnInfoComplete;
			}
			else
			{
				OnGetInfoComplete -= CheckScore;
				OnGetInfoComplete += CheckScore;
			}
			if(!gettingFromServer)
				StartCoroutine(GetInfoFromServer());
		}
		else
		{
			if(force)
				StartCoroutine(SaveDataToServer());
			else CheckScore(true);
		}
	}

	/// <summary>
	/// One-shot handler: it unsubscribes first, so later info requests do not trigger another
	/// forced upload.
	/// </summary>
	void SaveDataOnInfoComplete(bool success)
	{
		OnGetInfoComplete -= SaveDataOnInfoComplete;
		if(success)
			StartCoroutine(SaveDataToServer());
	}

	/// <summary>
	/// Without a server user id, info is fetched first and the restore continues in
	/// OnGetInfoCompleteRestoreData; otherwise that handler runs at once with success.
	/// </summary>
	public void RestoreGameData()
	{
		if(info == null || info.userId == 0)
		{
			if(Debug.isDebugBuild) Debug.Log("RestoreGameData - info null or userID = 0");
			Singlet<LoadingScreen>.Instance.ShowLoadingScreen(false);
			OnGetInfoComplete -= OnGetInfoCompleteRestoreData;
			OnGetInfoComplete += OnGetInfoCompleteRestoreData;
			if(!gettingFromServer)
				StartCoroutine(GetInfoFromServer());
		}
		else
		{
			OnGetInfoCompleteRestoreData(true);
		}
	}
						
	void OnGetInfoCompleteRestoreData(bool success)
	{
		OnGetInfoComplete -= OnGetInfoCompleteRestoreData;
						
		if(!success)
		{
			if(Debug.isDebugBuild) Debug.Log("Restore Failed due to no info.");
			Singlet<LoadingScreen>.Instance.HideLoadingScreen();
			if(OnRestoreComplete != null)
				OnRestoreComplete(false);
		}
		else
		{
			// A successful info reply with userId 0 means no backup exists for this identity, so
			// the restore reports failure and falls back to the game-services past-save check.
			if(info.userId == 0)
			{
				Singlet<LoadingScreen>.Instance.HideLoadingScreen();
				if(OnRestoreComplete != null)
					OnRestoreComplete(false);
				AndroidCheckAndSaveGame();
			}
			else
			{
                // A lower server score means restoring would lose local progress, so the download
                // starts only if the user picks YES.
                if (info != null && info.score < Singlet<GameState>.Instance.gameStats.score)
				{
					DialogWindow dialog = DialogWindowManager.Open(GameStrings.Get("RESTORESCORECOMPARE"), new DialogWindowResult[] {DialogWindowResult.YES, DialogWindowResult.CANCEL});
					dialog.OnDialogClose += (r) => {
						if(r == DialogWindowResult.YES)
						{
							OnGetDataComplete += ProcessRestoreGame;
							StartCoroutine(GetDataFromServer());
						}
						else
						{
							// On cancel, the saved game is marked as checked and failure reported,
							// but only when OnRestoreComplete has a subscriber.
							if(OnRestoreComplete != null)
							{
								PreviewLabs.PlayerPrefs.SetBool("hasCheckedSavedGame", true);
								OnRestoreComplete(false);
							}
						}
					};
				}
				else
				{
					if(Debug.isDebugBuild) Debug.Log("Proceed with Restore - get data from server.");
					OnGetDataComplete += ProcessRestoreGame;
					StartCoroutine(GetDataFromServer());
				}
			}
		}
	}



	/// <summary>
	/// The saved game is marked as checked in both cases. On success, data.Restore applies the
	/// downloaded state, and closing the success dialog exits the level toward the main menu.
	/// </summary>
	void ProcessRestoreGame(bool success)
	{
		OnGetDataComplete -= ProcessRestoreGame;
		
		PreviewLabs.PlayerPrefs.SetBool("hasCheckedSavedGame", true);
		if(success)
		{
			if(Debug.isDebugBuild) Debug.Log("Restoring Data from the Server.");
			data.Restore();
			DialogWindow dialog = DialogWindowManager.Open(GameStrings.Get("RESTORESUCCESSFUL"));
			dialog.OnDialogClose += (r) => {
				PreviewLabs.PlayerPrefs.SetInt("toMenuFrom", (int)LevelManager.LevelID.MAIN_MENU);

				if (OnRestoreComplete != null)
					OnRestoreComplete (true);

				UICameraMask cameraMask = Singlet<GameState>.Instance.GetScreenTransition();

				if (cameraMask == null)
				{
					if (Debug.isDebugBuild)
						Debug.Log ("CameraMask is null");
					Singlet<GameState>.Instance.ExitLevel ();
				}
				else
				{
					if (Debug.isDebugBuild)
						Debug.Log ("CameraMask will play");

					// When a transition mask exists, ExitLevel waits until its reversed animation
					// raises OnEnd; the mask stays visible afterward.
					cameraMask.OnEnd += () =>
					{
						Singlet<GameState>.Instance.ExitLevel ();
					};

					cameraMask.reverse = true;
					cameraMask.hideWhenDone = false;
					cameraMask.gameObject.SetActive (true);
				}
			};
		}
		else
		{
			DialogWindowManager.Open(GameStrings.Get("RESTOREFAILED"));
			if(OnRestoreComplete != null)
				OnRestoreComplete(false);
		}
	}

	/// <summary>
	/// Uploads only when the server score is strictly lower. For example, server 1200 and local
	/// 1500 saves, while equal scores report false without any request.
	/// </summary>
	void CheckScore(bool getInfoSuccessful)
	{
		OnGetInfoComplete -= CheckScore;
		
		if(Debug.isDebugBuild) Debug.Log("SavedGameManager: - Checking Score for save");
		if(!getInfoSuccessful)
		{
			if(OnSaveComplete != null)
				OnSaveComplete(false);
		}
		else
		{
			if(info.score < Singlet<GameState>.Instance.gameStats.score)
			{
				StartCoroutine(SaveDataToServer());
			}
			else
			{
				if(OnSaveComplete != null)
					OnSaveComplete(false);
			}
		}
	}

	/// <summary>
	/// If info is missing, it waits for the running info request or starts one. PopulateInfo(true)
	/// then overwrites the ids, score and level with current session values before the post. A
	/// fresh PlayerData snapshot is serialized as binary form data, and the server replies with the
	/// user id as plain text.
	/// </summary>
	IEnumerator SaveDataToServer()
	{
		savingToServer = true;

		if(info == null)
			if(gettingFromServer)
			while(gettingFromServer) { yield return null; }
			else yield return StartCoroutine(GetInfoFromServer());
		
		PopulateInfo(true);

		if(Debug.isDebugBuild)
		{
			Debug.Log("Saving Data to server. score: " + info.score + " - levelId: " + info.levelId);
			if(info.facebookId != null) Debug.Log("facebookId: " + info.facebookId);
		}

		WWWForm form = new WWWForm();
		form.AddField("SubmitFromGame", "StarChasers");
		form.AddField("FacebookID", (info.facebookId != null) ? info.facebookId : string.Empty);
		form.AddField("FacebookEmail", (info.facebookEmail != null) ? info.facebookEmail : string.Empty);
		form.AddField("GameCenterID", (info.gameCenterId != null) ? info.gameCenterId : string.Empty);
		form.AddField("GameServicesID", (info.gameServicesId != null) ? info.gameServicesId : string.Empty);
		form.AddField("Score", info.score.ToString());
		form.AddField("LevelID", info.levelId.ToString());
		data = new PlayerData();
		form.AddBinaryData("gameSaveData", XMLSerializer.SerializeObject(data));
		WWW www = new WWW(saveUrl, form);

		yield return www;

		// uid stays 0 on a network error, an empty reply or non-numeric text, and that counts as
		// failure in OnSaveComplete.
		int uid = 0;
		string txt = null;
		if(string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
		{
			if(int.TryParse(www.text , out uid))
				info.userId = uid;
			else txt = www.text;
		}
		savingToServer = false;
		www.Dispose();

		if(uid != 0)
		{
			info.userId = uid;
			PreviewLabs.PlayerPrefs.SetBool("hasCheckedSavedGame", true);
		} else if(Debug.isDebugBuild) Debug.Log(txt);

		if(Debug.isDebugBuild) Debug.Log("Data successfully Saved! - userId: " + uid);
		if(OnSaveComplete != null)
			OnSaveComplete(!(uid == 0));
	}

	/// <summary>
	/// The player is identified by the stored server id, else the Facebook id, else the
	/// game-services id. With none of these it reports false immediately. A reply needs at least
	/// eight comma-separated fields: id, Facebook id, email, game-center id, game-services id,
	/// score, level and last-modified time. Shorter replies leave the server fields unset, but
	/// PopulateInfo still fills blanks from the session.
	/// </summary>
	IEnumerator GetInfoFromServer()
	{
		gettingFromServer = true;
		if(Debug.isDebugBuild) Debug.Log("Getting Info from the Server. - fb logged in: " + FB.IsLoggedIn.ToString());
		WWWForm form = new WWWForm();
		form.AddField("SubmitFromGame", "StarChasers");
		if(info != null && info.userId != 0)
			form.AddField("UserID", info.userId);
		else if(FB.IsLoggedIn) form.AddField("FacebookID", FB.UserId);
		else if(Singlet<GameServices>.Instance.isAuthenticated) {
				form.AddField("GameServicesID", UnityEngine.Social.localUser.id);
		} else
		{
			if(Debug.isDebugBuild) Debug.Log("User not logged into any social services.");
			gettingFromServer = false;
			if(OnGetInfoComplete != null)
				OnGetInfoComplete(false);
			yield break;
		}
				
		WWW www = new WWW(infoUrl, form);
		
		yield return www;

		string[] results = null;
		bool requestSucceeded = string.IsNullOrEmpty(www.error);
		if(requestSucceeded)
		{
			if(!string.IsNullOrEmpty(www.text))
			{
				if(Debug.isDebugBuild) Debug.Log("RESULTS: " + www.text);
				results = www.text.Trim().Split(',');
			}
			else
				if(Debug.isDebugBuild) Debug.Log("www.text is empty.");
		}
		else
			if(Debug.isDebugBuild) Debug.Log("Error: " + www.error);

		www.Dispose();

		if(results != null && results.Length >= 8)
		{
			if(info == null)
				info = new SavedGameInfo();
			info.userId = int.Parse(results[0]);
			info.facebookId = results[1];
			info.facebookEmail = results[2];
			info.gameCenterId = results[3];
			info.gameServicesId = results[4];
			info.score = int.Parse(results[5]);
			info.levelId = int.Parse(results[6]);
			info.lastModified = DateTime.Parse(results[7]);
		}

		PopulateInfo();
		gettingFromServer = false;

		// The callback reports only whether the HTTP request had no error, not whether a summary
		// was parsed.
		if(OnGetInfoComplete != null)
			OnGetInfoComplete(requestSucceeded);
	}

	/// <summary>
	/// Shows the loading screen for the whole request. The busy flag is set again after the nested
	/// info fetch because GetInfoFromServer clears it on exit. The request needs a server id plus a
	/// Facebook or game-services id, and the body is deserialized only for an
	/// application/octet-stream response.
	/// </summary>
	IEnumerator GetDataFromServer()
	{
		gettingFromServer = true;
		if(Debug.isDebugBuild) Debug.Log("Getting Data from the Server.");

		Singlet<LoadingScreen>.Instance.ShowLoadingScreen(false);

		WWWForm form = new WWWForm();
		form.AddField("SubmitFromGame", "StarChasers");
		if(info == null)
		{
			yield return StartCoroutine(GetInfoFromServer());
			gettingFromServer = true;
			if(Debug.isDebugBuild) Debug.Log("Resuming getting Data from the Server.");
		}

		data = null;
		bool allGood = false;
		if(info != null && info.userId != 0)
		{
			form.AddField("UserID", info.userId);
			if(info.facebookId != null)
			{
				form.AddField("FacebookID", info.facebookId);
				allGood = true;
			} else if(info.gameServicesId != null)
			{
				form.AddField("GameServicesID", info.gameServicesId);
				allGood = true;
			}

			if(allGood) {
				WWW www = new WWW(dataUrl, form);
			
				yield return www;
			
				if(string.IsNullOrEmpty(www.error) && www.responseHeaders.ContainsKey("CONTENT-TYPE") && www.responseHeaders["CONTENT-TYPE"] == "application/octet-stream")
				{
					data = XMLSerializer.DeserializeObject<PlayerData>(www.bytes);
				}

				if(data == null)
				{
					if(Debug.isDebugBuild) Debug.Log("DATA IS EMPTY");
					allGood = false;
				}

				www.Dispose();
			}
		} else if(Debug.isDebugBuild) Debug.Log("info is NULL");

		Singlet<LoadingScreen>.Instance.HideLoadingScreen();
		gettingFromServer = false;
		
		if(OnGetDataComplete != null)
			OnGetDataComplete(allGood);
	}

	/// <summary>
	/// By default only null, blank or zero fields are filled, so values from the server are kept.
	/// With updateInfo, every available value is taken from the signed-in accounts and the current
	/// game state.
	/// </summary>
	void PopulateInfo(bool updateInfo = false)
	{
		if(Debug.isDebugBuild) Debug.Log("Populate Saved Game Info. Update: " + updateInfo);
		if(info == null)
			info = new SavedGameInfo();

		//Facebook is logged in
		if(FB.IsLoggedIn)
		{
			if(SA_Singleton<SPFacebook>.instance.userInfo != null)
			{
				if(updateInfo || info.facebookId == null || string.IsNullOrEmpty(info.facebookId.Trim()))
					info.facebookId = SA_Singleton<SPFacebook>.instance.userInfo.id;

				if(updateInfo || info.facebookEmail == null || string.IsNullOrEmpty(info.facebookEmail.Trim()))
					info.facebookEmail = SA_Singleton<SPFacebook>.instance.userInfo.email;
			}
		}

		if(Singlet<GameServices>.Instance.isAuthenticated)
		{
			if(updateInfo || info.gameServicesId == null || string.IsNullOrEmpty(info.gameServicesId.Trim()))
				info.gameServicesId = UnityEngine.Social.localUser.id;
		}

		if(updateInfo || info.score == 0)
			info.score = Singlet<GameState>.Instance.gameStats.score;
		if(updateInfo || info.levelId == 0)
			info.levelId = Singlet<GameState>.Instance.highestCompletedLevelID;
	}

	/// <summary>
	/// True when info has a server or social id, or when the player is signed in to Facebook or
	/// game services right now.
	/// </summary>
	public bool IsConnected()
	{
		if(info != null)
		{
			if(info.userId != 0 || !string.IsNullOrEmpty(info.facebookId))
				return true;
			if(!string.IsNullOrEmpty(info.gameServicesId))
				return true;
		}
		if(FB.IsLoggedIn || Singlet<GameServices>.Instance.isAuthenticated)
			return true;
		return false;
	}

	/// <summary>
	/// Pauses the preloader and signs in to game services. On authentication it chains
	/// CheckForPastSaves, OnCheckForPastSaves and OnFirstGameRestore, each removing itself. The
	/// finally block posts the unpause as soon as this method returns, even if sign-in is still
	/// pending.
	/// </summary>
	void AndroidCheckAndSaveGame()
	{
		try
		{
			NotificationCenter.DefaultCenter.PostNotification(this, "PausePreloader");
			Singlet<GameServices>.Instance.OnFinish -= OnFinishResumePreloader;
			Singlet<GameServices>.Instance.OnFinish += OnFinishResumePreloader;
			Singlet<GameServices>.Instance.OnAuthenticate -= CheckForPastSaves;
			Singlet<GameServices>.Instance.OnAuthenticate += CheckForPastSaves;
			Singlet<GameServices>.Instance.SignIn (true);
		}

		catch
		{
			if(OnRestoreComplete != null)
				OnRestoreComplete(false);
		}
		finally
		{
			NotificationCenter.DefaultCenter.PostNotification(this, "UnpausePreloader");
		}
	}

	/// <summary>
	/// When game services finish, the pending authentication handler is dropped and the preloader
	/// resumed.
	/// </summary>
	void OnFinishResumePreloader()
	{
		Singlet<GameServices>.Instance.OnAuthenticate -= CheckForPastSaves;
		NotificationCenter.DefaultCenter.PostNotification(this, "UnpausePreloader");
	}

	void CheckForPastSaves(bool success)
	{
		Singlet<GameServices>.Instance.OnAuthenticate -= CheckForPastSaves;
		if (success) {
			Singlet<GameServices>.Instance.OnCheckForPastSaves -= OnCheckForPastSaves;
			Singlet<GameServices>.Instance.OnCheckForPastSaves += OnCheckForPastSaves;
			Singlet<GameServices>.Instance.CheckForPastSaves();
		}
	}

	void OnCheckForPastSaves(bool foundBetterRestore)
	{
		Singlet<GameServices>.Instance.OnCheckForPastSaves -= OnCheckForPastSaves;
		// A better past save needs user confirmation first; the saved game is marked as checked
		// either now or once the restore callback fires.
		if (foundBetterRestore) {
			Singlet<GameServices>.Instance.OnRestoreGame -= OnFirstGameRestore;
			Singlet<GameServices>.Instance.OnRestoreGame += OnFirstGameRestore;
			Singlet<GameServices>.Instance.ConfirmFirstRestore ();
		} else
			PreviewLabs.PlayerPrefs.SetBool ("hasCheckedSavedGame", true);
	}

	void OnFirstGameRestore(bool success = true)
	{
		Singlet<GameServices>.Instance.OnRestoreGame -= OnFirstGameRestore;
		PreviewLabs.PlayerPrefs.SetBool ("hasCheckedSavedGame", true);
	}
}
