using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ANMiniJSON;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

/// <summary>
/// Shows the player's rank, or a trophy at first place, on screens outside the leaderboard.
/// </summary>
public class FBRank : MonoBehaviour {
	public GameObject	joinButton	= null;
	public GameObject	loginButton	= null;
	public GameObject	rankLabel	= null;
	public GameObject	trophy		= null;
	
	//---------------------------------------------------------------------------
	void Start () {
		bool faceBook					= PlayerPrefs.GetBool("useFacebook", false);
		bool faceBookStarsGranted		= PlayerPrefs.GetBool( "faceBookStarsGranted", false );
		if( rankLabel != null )
			rankLabel.SetActive( faceBook );
		
		// Enable the Join/Login Button based on whether they have signed in before
		if( joinButton != null )
			joinButton.SetActive( !faceBook && !faceBookStarsGranted );
		if( loginButton != null )
			loginButton.SetActive( !faceBook && faceBookStarsGranted );
		
		// Disable the Trophy Icon
		if( trophy != null )
			trophy.SetActive( false );
		
		// Get User Rank
		GetRank();
	}
	
	//---------------------------------------------------------------------------
	public void GetRank() {
		if( PlayerPrefs.GetBool("useFacebook", false) ) {
			FBInit();
		}
	}
	
	// Call FBFriend Score to initialize Facebook SDK
	public void FBInit() {
		// Remove the score listener
		SPFacebook.instance.OnAppScoresRequestCompleteAction -= ShowRank;
		// Register the the score listener
		SPFacebook.instance.OnAppScoresRequestCompleteAction += ShowRank;
		// ShowRank listens to the app-score request directly, so it runs after any load,
		// successful or not.
		Singlet<FBFriendScores>.Instance.Init();
	}
	
	// Show the user's rank if facebook data is loaded
	void ShowRank( FB_APIResult result ) {
		// Remove the score listener
		SPFacebook.instance.OnAppScoresRequestCompleteAction -= ShowRank;
		
		int userRank = 0;
		// When signed out, the last cached rank is shown, or 0 if none was cached.
		if( FB.IsLoggedIn ) {
			// Hide the button if the player has logged in
			if(joinButton != null) joinButton.SetActive( false );
			if(loginButton != null) loginButton.SetActive( false );
			// Get Rank from the Facebook score table
			userRank = GetFBRank();
		}
		else {
			// Get the last rank the user had
			userRank = PlayerPrefs.GetInt( "lastFacebookRank", 0 );
		}
		
		// The trophy replaces the label only when a trophy is assigned. Otherwise rank 1 shows as
		// text.
		if( userRank == 1 && trophy != null ) {
			if( rankLabel != null ) rankLabel.SetActive( false );
			trophy.SetActive( true );
		}
		else {
			if( rankLabel != null ) {
				if( trophy != null ) trophy.SetActive( false );
				rankLabel.SetActive( true );
				rankLabel.GetComponent<Text>().text = userRank.ToString();
			}
		}
	}
	
	// Get the user's rank from his score
	int GetFBRank() {
		// Rank is the 1-based position in appScores order. If the user is absent the result is
		// count+1 and the cache is left unchanged.
		int	rank = 1;
		// Walk the ordered score list and increment the rank
		// until the user's score is found, then cache that rank
		foreach(KeyValuePair<string, FBScore> score in SPFacebook.instance.appScores) {
			if(score.Key == FB.UserId) {
				PlayerPrefs.SetInt( "lastFacebookRank", rank);
				break;
			}
			rank++;
		}
		return rank;
	}
}
