/*
 * Relays rewarded-video callbacks from the AdMob mediation singleton to the game on Unity's main
 * loop. The AdMob handlers only record a status, plus the reward or failure message, in shared
 * fields. Update picks that status up once at least 0.1 seconds of unscaled time have passed, logs
 * it in debug builds, acts on it and resets it to None. OnEnable subscribes and OnDisable
 * unsubscribes, both only while the mediation flag in GameParameters is on, and both discard any
 * pending status. A close that carries a reward posts "CompletedAd"; a close without one posts
 * "ResumeReviveTimer".
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdsEventListener : MonoBehaviour
{
    /// <summary>
    /// Status waiting for Update to handle; None means nothing is pending and makes Update return
    /// at once.
    /// </summary>
    private enum RewardAdStatus
    {
        None = 0,
        FailedToLoad = 1,
        Loaded = 2,
        Opened = 3,
        Closed = 4
    }

    /// <summary>
    /// Fetched once in Awake, which Unity runs before OnEnable, so the subscriptions in OnEnable
    /// have an instance to attach to.
    /// </summary>
    private RewardBasedVideoAd adMobRewardVideoAd;

    private RewardAdStatus status;
    /// <summary>
    /// Kept from the reward callback until Update posts "CompletedAd", then cleared; a non-null
    /// value at Closed is what selects the completed branch over the plain close.
    /// </summary>
    private Reward reward;
    private string failMessage;
    /// <summary>
    /// Unscaled seconds counted while a status is pending; it is not restarted when the status
    /// changes and is zeroed only after a status has been handled.
    /// </summary>
    private float timeElapsed;
    /// <summary>
    /// Set by a reward until the next video opens, so the close that follows the reward is not
    /// taken as a close without one.
    /// </summary>
    private bool rewarded;

    private void Awake()
    {
        // Kept across scene loads so the subscriptions and any pending status survive a scene
        // change.
        DontDestroyOnLoad(gameObject);
        adMobRewardVideoAd = RewardBasedVideoAd.Instance;
    }

    private void OnEnable()
    {
        // OnDisable checks the same flag, so the removals there match these additions only while
        // the flag keeps its value.
        if (GameParameters.Instance.adMobMediationActive)
        {
            adMobRewardVideoAd.OnAdLoaded += AdMobOnAdLoaded;
            adMobRewardVideoAd.OnAdFailedToLoad += AdMobOnAdFailedToLoad;
            adMobRewardVideoAd.OnAdOpening += AdMobOnAdOpening;
            adMobRewardVideoAd.OnAdClosed += AdMobOnAdClosed;
            adMobRewardVideoAd.OnAdRewarded += AdMobOnAdRewarded;
        }

        // Drops any status recorded before this enable, so nothing stale is dispatched.
        status = RewardAdStatus.None;
    }

    private void OnDisable()
    {
        if (GameParameters.Instance.adMobMediationActive)
        {
            adMobRewardVideoAd.OnAdLoaded -= AdMobOnAdLoaded;
            adMobRewardVideoAd.OnAdFailedToLoad -= AdMobOnAdFailedToLoad;
            adMobRewardVideoAd.OnAdOpening -= AdMobOnAdOpening;
            adMobRewardVideoAd.OnAdClosed -= AdMobOnAdClosed;
            adMobRewardVideoAd.OnAdRewarded -= AdMobOnAdRewarded;
        }

        status = RewardAdStatus.None;
    }

    private void Update()
    {
        if (status == RewardAdStatus.None)
        {
            return;
        }

        // Unscaled time keeps counting while Time.timeScale is 0, so a pending status is still
        // handled while the game is paused.
        timeElapsed += Time.unscaledDeltaTime;
        // At 60 frames per second each frame adds about 0.0167 s, so a status is handled about six
        // frames after the first callback arrives.
        if (timeElapsed >= 0.1f)
        {
            // Only the latest status is handled: if two callbacks arrive within one delay window,
            // the earlier one is overwritten and never dispatched.
            switch (status)
            {
                case RewardAdStatus.Loaded:
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("AdMobOnLoaded Callback");
                    }

                    break;
                case RewardAdStatus.FailedToLoad:
                    if (Debug.isDebugBuild)
                    {
                        Debug.LogFormat("AdMobOnAdFailedToLoad Callback - {0}", failMessage);
                    }

                    failMessage = null;
                    break;
                case RewardAdStatus.Opened:
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("AdMobOnOpening Callback");
                    }

                    break;
                case RewardAdStatus.Closed:
                    if (reward != null)
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.LogFormat("AdMobOnAdRewarded Callback - amount: {0}, type: {1}", reward.Amount, reward.Type);
                        }

                        NotificationCenter.DefaultCenter.PostNotification(this, "CompletedAd");
                        reward = null;
                    }
                    else
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log("AdMobOnAdClosed Callback");
                        }

                        NotificationCenter.DefaultCenter.PostNotification(this, "ResumeReviveTimer");
                    }

                    // Forces a full garbage collection after each handled close, whether or not it
                    // was rewarded.
                    System.GC.Collect();
                    break;
            }

            status = RewardAdStatus.None;
            timeElapsed = 0f;
        }
    }

    #region ADMOB HANDLERS

    #region Rewarded Ad

    private void AdMobOnAdLoaded(object sender, System.EventArgs e)
    {
        status = RewardAdStatus.Loaded;
    }

    private void AdMobOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs e)   
    {
        status = RewardAdStatus.FailedToLoad;
        failMessage = e.Message;
    }

    private void AdMobOnAdOpening(object sender, System.EventArgs e)
    {
        // Cleared at each opening so that a reward from an earlier video does not suppress this
        // video's close.
        rewarded = false;
        status = RewardAdStatus.Opened;
    }

    private void AdMobOnAdClosed(object sender, System.EventArgs e)
    {
        // After a reward the close is ignored; otherwise a close arriving after Update had already
        // posted the reward would find reward null and post "ResumeReviveTimer" as well.
        if (!rewarded)
        {
            status = RewardAdStatus.Closed;
        }
    }

    /// <summary>
    /// Sets Closed itself, so a rewarded video is reported as completed even if the close callback
    /// comes later or not at all.
    /// </summary>
    private void AdMobOnAdRewarded(object sender, Reward e)
    {
        reward = e;
        rewarded = true;
        status = RewardAdStatus.Closed;
    }

    #endregion
    #endregion
}
