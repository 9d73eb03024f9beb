/*
 * On start it submits the score from a new GameStats, but only when the player opted into Facebook
 * and is logged in. The completion handler detaches itself, and in debug builds it logs the stored
 * score after a successful submit; failures produce nothing.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class FBScoreUpdater : MonoBehaviour {

	//--------------------------------------------------------------------------
	void Start () {
		if( !PlayerPrefs.GetBool("useFacebook", false) ) {
			return;
		}
		if( FB.IsLoggedIn ) {
			PostUserScore();
		}
	}

	//------------------------------------------------------------------------
	public void PostUserScore () {
		int score = new GameStats().score;
		if(Debug.isDebugBuild) Debug.Log("Pose User Score: "+score);
		SPFacebook.instance.OnSubmitScoreRequestCompleteAction += OnSubmitScoreComplete;
		SPFacebook.instance.SubmitScore(score);
	}
	void OnSubmitScoreComplete(FB_APIResult result) {
		// Detaching here keeps one submission from triggering this handler again on later submits
		// made by other components.
		SPFacebook.instance.OnSubmitScoreRequestCompleteAction -= OnSubmitScoreComplete;
		if(result.IsSucceeded) {
			if(Debug.isDebugBuild) {
				string text	 = "Score successfully submited\n";
				    text	+= "Current Player Score = "+SPFacebook.instance.GetScoreByUserId(FB.UserId);
				Debug.LogWarning(text);
			}
		}
	}
}
