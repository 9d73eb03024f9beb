/*
 * Runs the Facebook sign-in and score chain: an internet check, then SDK init, then login, then
 * score submission, then loading the app's score table. Each step subscribes a handler to an
 * SPFacebook or InternetAvailability event, and that handler unsubscribes itself when it runs, so
 * each callback fires once per request. Results reach listeners through OnAuthenticate and
 * OnScoreLoaded. The first successful login grants a one-time star bonus, recorded in PlayerPrefs.
 * Callers start the chain with Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ANMiniJSON;
using Facebook;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class FBFriendScores: Singlet<FBFriendScores> {
	/// <summary>
	/// Set true only after the app score table loads successfully, and cleared by Logout;
	/// FBHighScores checks it together with the success flag.
	/// </summary>
	public bool			isScoreLoaded			= false;
	/// <summary>
	/// Invoked with false when there is no internet or login fails, and with true after a
	/// successful login.
	/// </summary>
	public Action<bool>	OnAuthenticate			= null;
	/// <summary>
	/// Only reached when score submission succeeds, because a failed submit never calls
	/// LoadAppScores; it then fires with the load's success flag.
	/// </summary>
	public Action<bool>	OnScoreLoaded			= null;
	public Action		OnSignout				= null;

	void Awake () {
		// Keeps this object and its pending event subscriptions alive across scene loads, so
		// callbacks that arrive after a scene change still land here.
		DontDestroyOnLoad(gameObject);
	}
	
	//------------------------------------------------------------------------
	public void Init () {
		if(Debug.isDebugBuild) Debug.Log("FBFriendScores Init");
		// OnCheckComplete detaches itself, so this subscription handles a single availability
		// result.
		Singlet<InternetAvailability>.Instance.OnCheckComplete += OnCheckComplete;
		Singlet<InternetAvailability>.Instance.CheckAvailability(true);
	}
	void OnCheckComplete (bool available) {
		Singlet<InternetAvailability>.Instance.OnCheckComplete -= OnCheckComplete;
		
		if(available) FBInit();
		else {
			if(Debug.isDebugBuild) Debug.Log("Unable to connect to the internet.");
			if(OnAuthenticate != null) OnAuthenticate( false );
		}
	}
	
	// Initialize Facebook
	public void FBInit () {
		// When the SDK is already initialised, the chain continues synchronously in OnInit.
		if(!SPFacebook.instance.IsInited) {
			SPFacebook.instance.OnInitCompleteAction += OnInit;
			SPFacebook.instance.Init();
		} else OnInit();
	}
	void OnInit() {
		// Removing a delegate that was never added is a no-op in C#, so this line is harmless on
		// the direct-call path.
		SPFacebook.instance.OnInitCompleteAction -= OnInit;
		
		// If the user is already logged, get his score , if not log the user in
		if(!SPFacebook.instance.IsLoggedIn) {
			if(Debug.isDebugBuild) Debug.Log("User attempting to Log in.");
			SPFacebook.instance.OnAuthCompleteAction += OnAuth;
			SPFacebook.instance.Login( "user_friends,email,publish_actions" );
		}
		else {
			if(Debug.isDebugBuild) Debug.Log("User Logged in.");
			OnAuth();
		}
	}
	/// <summary>
	/// The default null lets OnInit call this directly; the outcome is judged from IsLoggedIn, not
	/// from the result.
	/// </summary>
	void OnAuth(FBResult result = null) {
		SPFacebook.instance.OnAuthCompleteAction -= OnAuth;
		
		bool success = false;
		
		// Successfully logged in
		if(SPFacebook.instance.IsLoggedIn) {
			// The bonus sits behind its own faceBookStarsGranted flag, so it is granted at most
			// once whatever happens to useFacebook.
			if( !PlayerPrefs.GetBool("useFacebook", false) ) {
				PlayerPrefs.SetBool("useFacebook", true);
				if( !PlayerPrefs.GetBool( "faceBookStarsGranted", false ) ) {
					Singlet<GameState>.Instance.gameStats.stars += 5000;
					PlayerPrefs.SetInt( "stars", Singlet<GameState>.Instance.gameStats.stars );
					PlayerPrefs.SetBool( "faceBookStarsGranted", true );
					// Flush is only called here while the main menu is active.
					if( Singlet<GameState>.Instance.mainMenuActive )
						PlayerPrefs.Flush();
					DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("fanFare", 1f, null, 0f, "fanFare1");
				}
			}
			// Post the Score of the User
			PostUserScore();
			SPFacebook.instance.LoadUserData();
			success = true;
		}
		else if(Debug.isDebugBuild) Debug.Log("Failed to log in.");
		
		if( OnAuthenticate != null )
			OnAuthenticate( success );
	}
	
	//------------------------------------------------------------------------
	public void PostUserScore () {
		// Reads the score from a newly constructed GameStats, not from GameState's gameStats.
		int score = new GameStats().score;
		if(Debug.isDebugBuild) Debug.Log("Post User Score: "+score);
		SPFacebook.instance.OnSubmitScoreRequestCompleteAction += OnSubmitScoreComplete;
		SPFacebook.instance.SubmitScore(score);
	}
	void OnSubmitScoreComplete(FB_APIResult result) {
		SPFacebook.instance.OnSubmitScoreRequestCompleteAction -= OnSubmitScoreComplete;
		// On failure the chain stops here: LoadAppScores is not called and OnScoreLoaded never
		// fires.
		if(result.IsSucceeded) {
			if(Debug.isDebugBuild) Debug.Log("Score successfully submited\nCurrent Player Score = "+SPFacebook.instance.GetScoreByUserId(SPFacebook.instance.UserId));
			LoadAppScores();
		}
		else if(Debug.isDebugBuild && result.responce != null) Debug.Log(result.responce);
	}
	
	//------------------------------------------------------------------------
	void LoadAppScores () {
		SPFacebook.instance.OnAppScoresRequestCompleteAction += OnAppScoreRequestComplete;
		SPFacebook.instance.LoadAppScores();
	}
	void OnAppScoreRequestComplete(FB_APIResult result) {
		SPFacebook.instance.OnAppScoresRequestCompleteAction -= OnAppScoreRequestComplete;
		if(result.IsSucceeded) {
			if(Debug.isDebugBuild) Debug.Log("Scores Loaded: "+SPFacebook.instance.appScores.Count+" scores.\nPlayer Score: "+SPFacebook.instance.GetScoreByUserId(SPFacebook.instance.UserId) );
			isScoreLoaded = true;
		}
		else if(Debug.isDebugBuild && result.responce != null) Debug.Log("Response from Facebook: "+result.responce);
		
		// Fires on failure as well, passing false.
		if( OnScoreLoaded != null )
			OnScoreLoaded( result.IsSucceeded );
	}
	
	//------------------------------------------------------------------------
	public void LoadProfileImages () {
		// Each FBScore loads and keeps its own image; the handler below only detaches itself.
		if(SPFacebook.instance.appScores != null) {
			foreach(KeyValuePair<string, FBScore> score in SPFacebook.instance.appScores) {
				score.Value.OnProfileImageLoaded += HandleOnProfileImageLoaded;
				score.Value.LoadProfileImage(FacebookProfileImageSize.square);
			}
		}
	}

	void HandleOnProfileImageLoaded (FBScore obj) {
		obj.OnProfileImageLoaded -= HandleOnProfileImageLoaded;
	}

	//--------------------------------------------------------------------------
	void LoadFriends () {
		SPFacebook.instance.OnFriendsDataRequestCompleteAction += OnFriendsDataLoaded;
		// Caps the friends request at 100 entries.
		int friendsCount = 100;
		SPFacebook.instance.LoadFrientdsInfo( friendsCount );
	}
	
	void OnFriendsDataLoaded(FBResult res) {
		SPFacebook.instance.OnFriendsDataRequestCompleteAction -= OnFriendsDataLoaded;
		if(res.Error == null) {
			foreach(FacebookUserInfo friend in SPFacebook.instance.friendsList) {
				friend.LoadProfileImage( FacebookProfileImageSize.square );
				if(Debug.isDebugBuild) Debug.Log("friend ID: "+friend.id);
			}
		} else {
			Debug.Log("Opps, friends data load failed, something was wrong");
		}
	}
	
	//--------------------------------------------------------------------------
	public void Logout () {
		SPFacebook.instance.Logout();
		// Cleared so listeners checking isScoreLoaded do not treat the old table as current after
		// sign-out.
		isScoreLoaded = false;
		if( OnSignout != null )
			OnSignout();
	}
}
