/*
 * Drives the revive panel: it shows how many revives are needed and owned, and offers three
 * choices: spend revives, buy a pack, or watch a rewarded ad. A ReviveCountdown is paused while a
 * purchase dialog or ad is open, and it is restarted when the player declines, fails or completes
 * one. Revive spends the needed count and posts OnRespawn. A purchase goes through a product
 * lookup in the local database, an internet check, the Android in-app inventory and the Store. The
 * purchase results come back as notifications registered in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using ChartboostSDK;
using DarkTonic.MasterAudio;

public class UIReviveMenu : MonoBehaviour
{
	public RectTransform topOrnaments;
	public RectTransform creditWindow;
	public RectTransform midOrnaments;	
	public RectTransform reviveWindow;
	public GameObject watchAdButton;	
	public GameObject addRevivesButton;
	public ReviveCountdown reviveCountdown;
	public Text revivesNeededText;
	public Text revivesHaveText;	
	public Sprite buyRevives;
	/// <summary>
	/// Revives one revive costs here. It is refreshed from the game state on each enable and set to
	/// 0 after a finished rewarded ad, so the delayed Revive call spends nothing.
	/// </summary>
	public int revivesNeeded = 1;
	private string itemPrice = string.Empty;
	private string reviveString = string.Empty;
	/// <summary>
	/// Set by BuyRevives from the cheapest matching pack, then read by the internet callback and
	/// the purchase dialog.
	/// </summary>
	private string productID;

	private GameState gameState;

	void Awake()
	{
		gameState = Singlet<GameState>.Instance;
	}

	void OnEnable()
	{
		// Refreshed on every enable rather than in Start, so the panel matches the current game
		// state each time it is shown.
		revivesNeeded = gameState.GetRevivesNeeded();
		revivesNeededText.text = revivesNeeded.ToString();
		revivesHaveText.text = gameState.playerRevives.ToString();
		addRevivesButton.SetActive(true);

		int adMaxReviveCount = GameParameters.Instance.rewardAdsMaxReviveCount;
		// The ad button is offered only when the cost is within the configured ad limit and either
		// ad network has a video ready. For example, with a limit of 2, a cost of 3 hides it.
		if (revivesNeeded <= adMaxReviveCount && watchAdButton != null)
		{
			if (Advertisement.IsReady() || Chartboost.hasRewardedVideo(CBLocation.Default))
			{
				ActivateWatchAdButton(true);
			}
			else
			{
				ActivateWatchAdButton(false);
			}

		}
		else
		{
			ActivateWatchAdButton(false);
		}

		// Restart the countdown on reopen only if it was left paused and no loading screen is up,
		// as happens while a purchase is pending.
		if (!Singlet<LoadingScreen>.Instance.showingLoadingScreen && reviveCountdown.IsPaused)
			ResumeReviveTimer();
	}

	void Start()
	{
		if (Singlet<LevelBuilder>.Instance.IsEndless)
		{
			creditWindow.gameObject.SetActive(false);
			midOrnaments.gameObject.SetActive(false);

			// In endless mode the credit window and middle ornaments are hidden, and the top
			// ornaments' bottom anchor is lowered to the revive window's to take up the space.
			topOrnaments.anchorMin = new Vector2(topOrnaments.anchorMin.x, reviveWindow.anchorMin.y);
		}
		
		// Each registered name matches a method of the same name below.
		NotificationCenter.DefaultCenter.AddObserver(this, "ResumeReviveTimer");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRevivesPurchaseComplete");
		NotificationCenter.DefaultCenter.AddObserver(this, "TransactionCancelled");
		NotificationCenter.DefaultCenter.AddObserver(this, "StopReviveProgressBar");
	}

	public void StopReviveProgressBar()
	{
		if (reviveCountdown != null && reviveCountdown.IsCountingDown)
			reviveCountdown.StopCountdown();
	}

	public void Revive()
	{
		// Too few revives: if the countdown has already stopped, the tap is ignored. Otherwise the
		// countdown is paused and a purchase is offered. A negative count is clamped to 0 first,
		// so the purchase dialog shows a non-negative number.
		if (gameState.playerRevives < revivesNeeded)
		{
			// Stop if user isn't supposed to revive
			if (reviveCountdown != null && !reviveCountdown.IsCountingDown)
			{
				return;
			}

			if (gameState.playerRevives < 0)
			{
				gameState.playerRevives = 0;
			}

			if (reviveCountdown != null)
				reviveCountdown.PauseCountdown();

			BuyRevives();
		}
		else
		{
			// Enough revives: stop the countdown, deduct the cost and post OnRespawn. For example,
			// 3 owned and 2 needed leaves 1; after an ad the cost is 0, so nothing is deducted.
			if (reviveCountdown != null)
				reviveCountdown.StopCountdown();
			
			gameState.playerRevives -= revivesNeeded;

			if (Debug.isDebugBuild)
				Debug.Log("Revive button pressed");
			
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRespawn");
		}
	}

	public void BuyRevives()
	{
		int itemValue = 0;
		SQLite database = gameState.OpenDB();
		// Picks the smallest active revive pack that covers the need. For example, with packs of
		// 1, 5 and 10 and a need of 3, ordering by ItemValue with LIMIT 1 selects the 5 pack.
		Mono.Data.Sqlite.SqliteDataReader reader = database.ExecuteQuery("SELECT ProductID, ItemPrice, ItemValue FROM Products WHERE ItemActive = 1 AND ProductID LIKE 'revive%' AND ItemValue >= " + revivesNeeded + " ORDER BY ItemValue LIMIT 1");
		if (reader.Read())
		{
			productID = reader.GetString(0);
			itemPrice = reader.GetFloat(1).ToString("C");
			itemValue = reader.GetInt32(2);
			// Builds a label such as "5" plus the plural word, using the singular form only for a
			// value of 1.
			reviveString = string.Format("{0} {1}", itemValue, (itemValue == 1) ? GameStrings.Get("REVIVE") : GameStrings.Get("REVIVES"));
		}
		reader.Close();
		reader = null;

		// With no pack found, a message is shown and the countdown resumes once the message is
		// closed.
		if (string.IsNullOrEmpty(productID))
		{
			DialogWindow window = DialogWindowManager.Open(GameStrings.Get("NOREVIVESNOW"));
			window.OnDialogClose += delegate(DialogWindowResult r) {

				if (reviveCountdown != null)
					reviveCountdown.ResumeCountdown();
				
			};
			
			return;
		}

		// Revive has usually paused it already; this check avoids pausing twice.
		if (reviveCountdown != null && !reviveCountdown.IsPaused)
			reviveCountdown.PauseCountdown();

		// Clearing the delegate first drops any earlier subscriber so only this handler gets the
		// result; the handler also unsubscribes itself on arrival.
		Singlet<InternetAvailability>.Instance.OnCheckComplete = null;
		Singlet<InternetAvailability>.Instance.OnCheckComplete += HandleInternetOnCheckComplete;
		Singlet<InternetAvailability>.Instance.CheckAvailability(true);
	}

	void HandleInternetOnCheckComplete (bool isAvailable)
	{
		Singlet<InternetAvailability>.Instance.OnCheckComplete -= HandleInternetOnCheckComplete;

		if (isAvailable)
		{
			if (Debug.isDebugBuild)
				Debug.Log("Getting product details for: " + productID);

			// The store inventory supplies the price string shown in the dialog, replacing the
			// currency-formatted database price.
			GoogleProductTemplate product = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(productID);

			if (product == null)
			{
				DialogWindowManager.Open(GameStrings.Get("NOMOREREVIVES"));

				if (reviveCountdown != null)
					reviveCountdown.RestartCountdown();
			}
			else
			{
				itemPrice = product.price;
	
				// Confirming buys the item and shows a loading screen, and the outcome returns
				// through OnRevivesPurchaseComplete or TransactionCancelled. Declining restarts
				// the countdown.
				DialogWindowManager.Open(
					string.Format(GameStrings.Get("HAVEREVIVES"), gameState.playerRevives, reviveString, itemPrice),
					new DialogWindowResult[] { DialogWindowResult.YES, DialogWindowResult.NO },
				    buyRevives,
					true,	// don't allow multiple instances
					delegate(DialogWindowResult result) {
						if (result == DialogWindowResult.YES)
						{
							// Buy it
							Singlet<Store>.Instance.BuyItem(productID);
							Singlet<LoadingScreen>.Instance.ShowLoadingScreen(true);
						}
						else
						{
							// Start the countdown timer
							if (reviveCountdown != null)
								reviveCountdown.RestartCountdown();
						}
					});
			}
		}
		else
		{
			DialogWindowManager.Open(GameStrings.Get("NOMOREREVIVES"));

			// Start the countdown timer
			if (reviveCountdown != null)
				reviveCountdown.RestartCountdown();
		}
	}

	/// <summary>
	/// Proceeds only while the countdown is running, pausing it for the ad. Unity Ads is tried
	/// first, then Chartboost.
	/// </summary>
	public void WatchAd()
	{
		if (reviveCountdown != null)
		{
			if (reviveCountdown.IsCountingDown)
				reviveCountdown.PauseCountdown();
			else
				return;
		}

		if (Advertisement.IsReady())
		{
			ShowOptions options = new ShowOptions();
			options.resultCallback = WatchAdCallback;
			Advertisement.Show(null, options);
			if (Debug.isDebugBuild)
				Debug.Log("Unity Video Ad will now start");
		}
		else if (Chartboost.hasRewardedVideo(CBLocation.Default))
		{
			Chartboost.didCompleteRewardedVideo += HandledidCompleteRewardedVideo;
			Chartboost.showRewardedVideo(CBLocation.Default);
			if (Debug.isDebugBuild)
				Debug.Log("Chartboost Reward Video Ad will now start");
		}

		NerdFlurry.Instance.LogEvent("Watch_VideoAd_For_Revive", false);
	}

	void HandledidCompleteRewardedVideo (CBLocation arg1, int arg2)
	{
		// Unsubscribes at once so a later Chartboost reward cannot trigger a second revive. The
		// zero cost sends the delayed Revive straight to the respawn branch.
		Chartboost.didCompleteRewardedVideo -= HandledidCompleteRewardedVideo;
		NotificationCenter.DefaultCenter.PostNotification(this, "CompletedAd");
		revivesNeeded = 0;
		Invoke("Revive", 0.25f);
	}

	private void WatchAdCallback(ShowResult results)
	{
		// A finished ad grants the same free revive as Chartboost and also hides the buy button. A
		// failed or skipped ad restarts the countdown.
		if (results == ShowResult.Finished)
		{
			addRevivesButton.SetActive(false);

			NotificationCenter.DefaultCenter.PostNotification(this, "CompletedAd");
			revivesNeeded = 0;
			Invoke("Revive", 0.25f);
		}
		else if (results == ShowResult.Failed)
		{
			if (Debug.isDebugBuild)
				Debug.Log("Watch Ad Failed");

			ResumeReviveTimer();
		}
		else if (results == ShowResult.Skipped)
		{
			if (Debug.isDebugBuild)
				Debug.Log("Watch Ad Skipped");

			ResumeReviveTimer();
		}
	}

	private void CompleteAd()
	{
		// Shows the cost as zero, plays a splash and fanfare at the cost text, restarts the
		// countdown and hides the ad button.
		revivesNeeded = 0;
		revivesNeededText.text = revivesNeeded.ToString();

		// Explosion effect
		GameObject fx = (GameObject)Instantiate(Resources.Load("FX/starSplashFX"), revivesNeededText.transform.position, revivesNeededText.transform.rotation);
		fx.layer = LayerMask.NameToLayer("UI");
		// The effect is destroyed 0.1 s after its particle duration so the effect can finish
		// before removal.
		Destroy(fx, fx.GetComponent<ParticleSystem>().duration + 0.1f);

		MasterAudio.PlaySoundAndForget("fanFare", 1f, null, 0f, "fanFare1");

		ResumeReviveTimer();
		ActivateWatchAdButton(false);
	}

	/// <summary>
	/// Every resume path uses this. It calls RestartCountdown, whereas closing the no-pack message
	/// calls ResumeCountdown.
	/// </summary>
	private void ResumeReviveTimer()
	{
		if (reviveCountdown != null)
		{
			reviveCountdown.RestartCountdown();
		}
	}

	/// <summary>
	/// On a successful purchase: hide loading, restart the countdown, hide the ad button and
	/// refresh the owned count with a splash.
	/// </summary>
	private void OnRevivesPurchaseComplete()
	{
		Singlet<LoadingScreen>.Instance.HideLoadingScreen();
		ResumeReviveTimer();
		ActivateWatchAdButton(false);
		UpdateReviveDisplay();
	}

	private void TransactionCancelled()
	{
		Singlet<LoadingScreen>.Instance.HideLoadingScreen();
		ResumeReviveTimer();
	}

	private void UpdateReviveDisplay()
	{
		revivesHaveText.text = gameState.playerRevives.ToString();

		// Explosion effect
		GameObject fx = (GameObject) Instantiate(Resources.Load("FX/starSplashFX"), revivesHaveText.transform.position, revivesHaveText.transform.rotation);
		fx.layer = LayerMask.NameToLayer("UI");
		Destroy(fx, fx.GetComponent<ParticleSystem>().duration + 0.1f);
		
		MasterAudio.PlaySoundAndForget("fanFare", 1f, null, 0f, "fanFare1");
	}
	
	/// <summary>
	/// Showing the ad button makes the revive window 500 tall to fit it; hiding the button makes it
	/// 350 tall.
	/// </summary>
	private void ActivateWatchAdButton(bool active)
	{
		if (watchAdButton != null)
			watchAdButton.SetActive(active);

		if (reviveWindow != null)
		{
			if (active)
			{
				reviveWindow.sizeDelta = new Vector2(reviveWindow.sizeDelta.x, 500);
			}
			else
			{
				reviveWindow.sizeDelta = new Vector2(reviveWindow.sizeDelta.x, 350);
			}
		}
	}
}
