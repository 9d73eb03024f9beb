/*
 * Drives the friends leaderboard panel. On enable it either shows the join or login screen, or
 * starts the Facebook chain through FBFriendScores. That chain's OnAuthenticate and OnScoreLoaded
 * callbacks then switch between the no-connection screen and the score screen. PopulateWindow
 * builds rows from SPFacebook.instance.appScores, reusing rows kept in items and stacking them
 * downward with itemYpos. Profile images arrive later and are matched to rows by user ID. The
 * panel also handles Facebook feed and invite buttons and a Twitter share.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using ANMiniJSON;
using Facebook;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

using DarkTonic.MasterAudio;

/// <summary>
/// Pairs a row transform with its FBScoreItem so rows survive between populations; the
/// parameterless form leaves both null, which makes AddItem instantiate a new row.
/// </summary>
public class FBScoreItemGroup {
	public Transform		theItem			= null;
	public FBScoreItem		fbScoreItem		= null;
	public FBScoreItemGroup (){
		theItem			= null;
		fbScoreItem		= null;
	}
	public FBScoreItemGroup(Transform item, FBScoreItem fbItem){
		theItem			= item;
		fbScoreItem		= fbItem;
	}
}

public class FBHighScores : MonoBehaviour {
	/// <summary>
	/// Running vertical offset, zero or negative, reset at the start of each PopulateWindow; its
	/// final value sizes the content.
	/// </summary>
	private float			itemYpos				= 0f;
	public GameObject		joinScreen				= null;
	public GameObject		highScoreScreen			= null;
	public GameObject 		noConnection			= null;
	public GameObject		joinButton				= null;
	public GameObject		loginButton				= null;
	public Transform		itemPrefab				= null;
	public Transform		parent					= null;
	public Transform		trophy					= null;
	private RectTransform	parentRect				= null;
	/// <summary>
	/// Index matches list position, so items[n] is the row for rank n+1.
	/// </summary>
	private List<FBScoreItemGroup> items 			= new List<FBScoreItemGroup>();
	/// <summary>
	/// Counts FBInit calls since the panel was enabled; OnApplicationPause retries only while this
	/// is zero.
	/// </summary>
	private int				loginAttempts			= 0;
	public Color			topPlayerColor			= new Color(1f, 0.35f, 0.2f, 0.745f);	//ff5933bf
	public Color			userColor				= new Color(1f, 0.984f, 0f, 0.745f);	//fffb00bf
	public Color			lightColor				= new Color(0.55f, 0.847f, 0.98f, 0.745f);//8cd8fabf
	public Color			darkColor				= new Color(0.15f, 0.575f, 0.77f, 0.745f);//2693c4bf

	void Awake () {
		parentRect = parent.GetComponent<RectTransform>();
	}

	void OnEnable() {
		AndroidTwitterManager.instance.OnTwitterInitedAction += OnTwitterInitedAction;
		AndroidTwitterManager.instance.OnPostingCompleteAction += OnTwitterPostingCompleteAction;
		AndroidTwitterManager.instance.OnAuthCompleteAction += OnAuthCompleteAction;
		loginAttempts = 0;
		if( !PlayerPrefs.GetBool("useFacebook", false) ) {
			highScoreScreen.SetActive( false );
			joinScreen.SetActive( true );
			noConnection.SetActive( false );
			bool faceBookStarsGranted = PlayerPrefs.GetBool( "faceBookStarsGranted", false );
			// Players who never received the bonus see Join; players who did but are not currently
			// using Facebook see Login.
			joinButton.SetActive( !faceBookStarsGranted );
			loginButton.SetActive( faceBookStarsGranted );
		} else {
			highScoreScreen.SetActive( false );
			joinScreen.SetActive( false );
			noConnection.SetActive( false );
			FBInit();
		}
	}
	
	void OnDisable() {
		// Each manager is only touched when its check reports an instance.
		if(Singlet<FBFriendScores>.IsReady()) {
			Singlet<FBFriendScores>.Instance.OnAuthenticate -= DisplayLoginError;
			Singlet<FBFriendScores>.Instance.OnScoreLoaded -= ShowHighScores;
		}
		if( AndroidTwitterManager.HasInstance ) {
			AndroidTwitterManager.instance.OnTwitterInitedAction -= OnTwitterInitedAction;
			AndroidTwitterManager.instance.OnPostingCompleteAction -= OnTwitterPostingCompleteAction;
			AndroidTwitterManager.instance.OnAuthCompleteAction -= OnAuthCompleteAction;
		}
		if( SPFacebook.HasInstance ) {
			// Detaches pending image handlers so late image loads do not write into this panel's
			// rows while it is disabled.
			foreach(FBScore score in SPFacebook.instance.appScores.Values) {
				score.OnProfileImageLoaded -= HandleOnProfileImageLoaded;
			}
		}
	}
	
	// Call FBFriend Score to initialize Facebook SDK
	public void FBInit() {
		// Remove-then-add keeps exactly one subscription however often FBInit runs, for example
		// again from OnApplicationPause.
		Singlet<FBFriendScores>.Instance.OnAuthenticate -= DisplayLoginError;
		Singlet<FBFriendScores>.Instance.OnAuthenticate += DisplayLoginError;
		Singlet<FBFriendScores>.Instance.OnScoreLoaded -= ShowHighScores;
		Singlet<FBFriendScores>.Instance.OnScoreLoaded += ShowHighScores;
		Singlet<FBFriendScores>.Instance.Init();
		loginAttempts++;
	}
	
	void ShowHighScores ( bool isSucceeded ) {
		// One-shot: later score loads will not repopulate the panel until FBInit subscribes again.
		Singlet<FBFriendScores>.Instance.OnScoreLoaded -= ShowHighScores;
		if(Debug.isDebugBuild) Debug.Log("ShowHighScores");
		if( isSucceeded && Singlet<FBFriendScores>.Instance.isScoreLoaded ) {
			highScoreScreen.SetActive( true );
			joinScreen.SetActive( false );
			noConnection.SetActive( false );
			PopulateWindow();
		} else {
			noConnection.SetActive( true );
			highScoreScreen.SetActive( false );
			joinScreen.SetActive( false );
		}
	}
	void DisplayLoginError( bool success ) {
		// On success the handler stays attached; FBInit's remove-then-add keeps that from stacking
		// duplicates.
		if( !success ) {
			Singlet<FBFriendScores>.Instance.OnAuthenticate -= DisplayLoginError;
			if(Debug.isDebugBuild) Debug.Log("DisplayLoginError");
			noConnection.SetActive( true );
			highScoreScreen.SetActive( false );
			joinScreen.SetActive( false );
		}
	}
	
	//------------------------------------------------------------------------
	void PopulateWindow() {
		FBScoreItemGroup myitem;
		bool dark	= false;
		int count	= 0;
		itemYpos	= 0;
		// Captured before the loop, so rows appended during this pass are not treated as existing
		// rows.
		int totCount	= items.Count;
		// Populate High Score List with all the users scores from your game
		foreach(KeyValuePair<string, FBScore> score in SPFacebook.instance.appScores) {
			// Reuses the row at this rank if one exists; otherwise a new group with a null
			// transform makes AddItem instantiate one.
			if(totCount>count) myitem = items[count];
			else myitem = new FBScoreItemGroup();
			// The current user's row is always userColor; other rows are topPlayerColor at rank 1,
			// then alternate by the dark flag, which flips on every row, the user's included.
			// Example: three other players at counts 0, 1 and 2 get top, dark and light.
			if(score.Key == FB.UserId) {
				myitem.theItem = AddItem(userColor, myitem.theItem);
			} else {
				if(count == 0) myitem.theItem = AddItem(topPlayerColor, myitem.theItem);
				else if(dark) myitem.theItem = AddItem(darkColor, myitem.theItem);
				else myitem.theItem = AddItem(lightColor, myitem.theItem);
			}
			if( myitem.fbScoreItem == null ) {
				myitem.fbScoreItem  = myitem.theItem.GetComponent<FBScoreItem>();
			}
			if(totCount<=count) items.Add(myitem);
			else items[count] = myitem;
			
			// Get trophy if player is first on the list
			if( count == 0 && trophy != null ) {
				trophy.SetParent(myitem.fbScoreItem.userRank.transform.parent, false);
				trophy.position = myitem.fbScoreItem.userRank.transform.position;
				myitem.fbScoreItem.userRank.enabled = false;
			} else {
				myitem.fbScoreItem.userRank.enabled	= true;
				myitem.fbScoreItem.userRank.text	= (count+1).ToString();
			}
			
			// sameUser means this reused row already shows this user, which allows the image
			// reload below to be skipped.
			bool sameUser = false;
			// The name is written only when the row now holds a different user; the score always.
			if( myitem.fbScoreItem.userID != score.Value.UserId ) {
				myitem.fbScoreItem.userID			= score.Value.UserId;
				myitem.fbScoreItem.userName.text	= score.Value.UserName;
			}
			else sameUser = true;
			myitem.fbScoreItem.userScore.text	= score.Value.value.ToString();
			
			//Update Profile Images
			if( !sameUser || items[count].fbScoreItem.userImage.texture == null ) {
				score.Value.OnProfileImageLoaded += HandleOnProfileImageLoaded;
				score.Value.LoadProfileImage(FacebookProfileImageSize.square);
			}
			dark = !dark;
			count++;
			if(Debug.isDebugBuild) Debug.Log(myitem.fbScoreItem.userID+" name: "+myitem.fbScoreItem.userName.text+" image: "+myitem.fbScoreItem.userImage.name+" rank: "+myitem.fbScoreItem.userRank.text+" score: "+myitem.fbScoreItem.userScore.text);
		}
		// The content height becomes the sum of the row heights: for example, three rows 100 tall
		// leave itemYpos at -300, giving a height of 300. Zeroing anchoredPosition returns the
		// view to the top.
		if( parentRect != null ) {
			parentRect.sizeDelta = new Vector2(parentRect.sizeDelta.x, -itemYpos);
			parentRect.anchoredPosition = Vector2.zero;
		}
	}

	void HandleOnProfileImageLoaded (FBScore obj) {
		obj.OnProfileImageLoaded -= HandleOnProfileImageLoaded;
		// The texture goes to the first row whose userID matches, then the search stops.
		for( int i=0; i<items.Count; i++ ) {
			if( items[i].fbScoreItem.userID == obj.UserId ) {
				if(Debug.isDebugBuild) Debug.Log("Display facebook photo userID: "+items[i].fbScoreItem.userID+" obj userID: "+obj.UserId);
				items[i].fbScoreItem.userImage.texture = obj.GetProfileImage(FacebookProfileImageSize.square);
				break;
			}
		}
	}
	
	//------------------------------------------------------------------------
	private Transform AddItem (Color bgColor, Transform trans=null, FBScore fbScore=null) {
		// A null transform means a new row. Parenting with worldPositionStays false keeps the
		// prefab's local layout.
		if( trans == null ) {
			trans		= Instantiate(itemPrefab) as Transform;
			trans.SetParent(parent, false);
		}
		RectTransform rec 	= trans.GetComponent<RectTransform>();
		// Each row is placed at the current offset, and the offset then moves down by that row's
		// height, so the order of calls sets the vertical order.
		rec.anchoredPosition= new Vector2(0f, itemYpos);
		itemYpos			-= rec.sizeDelta.y;
		
		trans.GetComponent<Image>().color = bgColor;
		return trans;
	}

	// Facebook Posting
	public void OnFacebookButtonClicked () {
		// When not logged in, the button restarts the FBFriendScores login chain instead of
		// posting.
		if( FB.IsLoggedIn ) {
			FB.Feed(
					string.Empty,
					"https://itunes.apple.com/us/app/the-star-chasers/id959747571",
					"Become a Star Chasers!",
					"Download Star Chaser now and help rescue the stars!",
					string.Empty,
					"http://studio.example/images/starChasersIcon200.png",
					string.Empty,
					string.Empty,
					string.Empty,
					string.Empty,
					null, null);
		}
		else Singlet<FBFriendScores>.Instance.Init();
	}
	
	/// <summary>
	/// The response is parsed as JSON. A non-empty "to" list of recipients grants one revive,
	/// however many friends were invited, and posts UpdatePlayerRevives.
	/// </summary>
	private void InviteFriendLogCallback( FBResult response ) {
		if(Debug.isDebugBuild) Debug.Log( response.Text );
		Dictionary<string, object> inviteData = Json.Deserialize(response.Text) as Dictionary<string, object>;
		if( inviteData != null && inviteData.ContainsKey( "to" ) ) {
			List<object> friendIds = inviteData["to"] as List<object>;
			if( friendIds != null && friendIds.Count > 0 ) {
				Singlet<GameState>.Instance.playerRevives++;
				NotificationCenter.DefaultCenter.PostNotification( this, "UpdatePlayerRevives" );
			}
		}
	}

	public void InviteFriend() {
		if( FB.IsLoggedIn ) {
			FacebookDelegate callback = InviteFriendLogCallback;
			FB.AppRequest( 
				"This game is awesome! And it's free! Check it out!",
				null, null, null, null, 
				String.Empty,
				String.Empty,
				callback
			);
		}
		else Singlet<FBFriendScores>.Instance.Init();
	}
	
	// Close highscore window
	public void CloseWindow() {
		Singlet<MenuUIManager>.Instance.CloseFriends();
	}
	public void PostOnTwitter() {
		// If Twitter is already initialised it goes straight to the auth check; otherwise
		// OnTwitterInitedAction runs through the event subscribed in OnEnable.
		if(AndroidTwitterManager.instance.IsInited) {
			OnTwitterInitedAction();
		} else {
			AndroidTwitterManager.instance.Init();
		}
		
	}
	private void OnApplicationPause (bool paused) {
		// On resume it retries only when the no-connection screen is showing and FBInit has not
		// run since the panel was enabled.
		if( !paused && noConnection.activeSelf && loginAttempts == 0 ) {
			FBInit();
		}
	}
	
	/// <summary>
	/// The default null lets PostOnTwitter call this directly.
	/// </summary>
	void OnTwitterInitedAction( TWResult result = null ) {
		if(AndroidTwitterManager.instance.IsAuthed) {
			OnTwitterAuth();
		} else {
			AndroidTwitterManager.instance.AuthenticateUser();
		}
	}
	
	/// <summary>
	/// A failed authentication does nothing.
	/// </summary>
	void OnAuthCompleteAction( TWResult result ) {
		if(result.IsSucceeded) {
			OnTwitterAuth();
		}
	}

	void OnTwitterAuth () {
		// Shares through a platform share intent; the store link in the message is built from
		// BundleVersionInfo.BundleId.
		AndroidSocialGate.StartShareIntent("Star Chasers", "Playing an awesome game called Star Chasers.\nCheck it out - http://play.google.com/store/apps/details?id="+BundleVersionInfo.BundleId+" #starchasers #mobilegame", "twi");
	}

	void OnTwitterPostingCompleteAction( TWResult result ) {
	}
}
