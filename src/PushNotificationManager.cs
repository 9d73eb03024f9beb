/*
 * Sets up push notifications at start and acts on keys in a message's extra data by starting a
 * data update, asking for a rating or granting revives.
 */
using System.Collections.Generic;
using PreviewLabs;
using UnityEngine;

public class PushNotificationManager : MonoBehaviour {
	
	void Start () {
		// introPlayed is set by PlayerData.Restore, and registerPushNotification is stored as its
		// opposite.
		var isLoadFinished = PlayerPrefs.GetBool("introPlayed", false);

		OneSignal.Init("YOUR_ONESIGNAL_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", HandleNotification, isLoadFinished);
		PlayerPrefs.SetBool("registerPushNotification", !isLoadFinished);
	}
  	
  	private static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive) {
		
		// Keys are checked independently, so one message can trigger all three actions.
		if (additionalData != null) {

			if (additionalData.ContainsKey("UpdateData") && !Singlet<UpdateManager>.Instance.isUpdatingDb && !Singlet<UpdateManager>.Instance.isUpdatingAssets) {
				Singlet<UpdateManager>.Instance.StartUpdate(false);
			}

			if(additionalData.ContainsKey("rateTheGame")){
				RateGame();
			}

			if(additionalData.ContainsKey("grantRevives")){
				Singlet<GameState>.Instance.playerRevives += 50;
			}
		}
	}

	private static void RateGame() {

		// The popup opens now only in the main menu, outside a level-up, after a completed level
		// and if not yet rated. Otherwise it is queued, for example for level 5 when 4 is the
		// highest completed.
		if (Singlet<GameState>.Instance.mainMenuActive && !Singlet<GameState>.Instance.levelingUp && Singlet<GameState>.Instance.highestCompletedLevelID != 0 && !PlayerPrefs.GetBool("ratedGame", false)) {
			Singlet<MenuUIManager>.Instance.RateTheGame();
		} else {
			Singlet<MenuUIManager>.Instance.QueueRatePopUpLevel(Singlet<GameState>.Instance.highestCompletedLevelID + 1);
		}
	}
}
