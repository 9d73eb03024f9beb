/*
 * Wraps the Facebook SDK for the game: startup, login, posting and loading scores, profile images
 * and App Events, reporting results through the public Action fields. Init first waits for an
 * internet check from InternetAvailability, then runs FB.Init, and the outcome reaches OnInit. If
 * the SDK is not ready, Login queues a one-shot OnInit handler that calls Login again after a
 * successful init. Once the user is logged in, LoginCallback may grant a one-time star bonus and,
 * with publish permission, posts the score; a successful post loads the app's scores into users
 * and then raises OnScoreLoaded. The cached accessToken feeds userID and every permission check,
 * and the logging methods do nothing until the SDK is initialized.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using DarkTonic.MasterAudio;

public class FBManager : Singlet<FBManager>
{
    /// <summary>
    /// Set true after a successful score load and set false by Logout.
    /// </summary>
    public bool isScoreLoaded;

    /// <summary>
    /// Gets true once the SDK is initialized and false when the internet check or SDK init fails;
    /// Login also attaches one-shot handlers here.
    /// </summary>
    public System.Action<bool> OnInit;
    public System.Action<bool> OnAuthenticate;
    public System.Action<bool> OnScoreLoaded;
    public System.Action OnSignout;

    /// <summary>
    /// The only source for userID and the permission checks; it is refreshed from
    /// AccessToken.CurrentAccessToken in Login and LoginCallback.
    /// </summary>
    AccessToken accessToken;

    /// <summary>
    /// Keyed by Facebook user id and rebuilt from scratch on each successful score load.
    /// </summary>
    public Dictionary<string,FBUser> users = new Dictionary<string,FBUser>();
    /// <summary>
    /// Start time, from Time.time, for each running timed event; an entry lives from
    /// StartLogTimedAppEvent until EndLogTimedAppEvent logs it.
    /// </summary>
    private Dictionary<string, float> timedEvents = new Dictionary<string, float>();

    public string userID
    {
        get
        {
            // No token yields null, which GetScoreByUserId turns into a score of 0.
            if(accessToken!=null)
            {
                return accessToken.UserId;
            }
            return null;   
        }
    }
    
	void Awake () {
        DontDestroyOnLoad(gameObject);
    }

    public void Init()
	{
        if(Debug.isDebugBuild)
        {
            Debug.Log("FBManager Init");
        }
        // Subscribes before starting the check so the result is not missed; OnCheckComplete
        // removes itself, so each Init call gets exactly one answer.
        Singlet<InternetAvailability>.Instance.OnCheckComplete += OnCheckComplete;
        Singlet<InternetAvailability>.Instance.CheckAvailability(true);
	}

    private void OnCheckComplete(bool available)
    {
        Singlet<InternetAvailability>.Instance.OnCheckComplete -= OnCheckComplete;

        if (available)
        {
            FBInit();
        }
        else
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Unable to connect to the internet.");
            }

            if (OnInit != null)
            {
                OnInit(false);
            }
        }
    }

    public void FBInit()
	{
        // A later call after a successful init skips FB.Init, sends another app activation and
        // reports OnInit(true) at once.
        if(!FB.IsInitialized)
        {
		    // Initialize the Facebook SDK
		    FB.Init(InitCallback, OnHideUnity);
        }
        else
		{
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();

            if (OnInit != null)
            {
                OnInit(true);
            }
        }
	}

	/// <summary>
	/// Runs when FB.Init finishes and passes the SDK's actual state to OnInit, so listeners also
	/// hear about a failed init.
	/// </summary>
	private void InitCallback()
	{
		if (FB.IsInitialized)
		{
			// Signal an app activation App Event
			FB.ActivateApp();
		}
		else
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}

        if (OnInit != null)
        {
            OnInit(FB.IsInitialized);
        }
    }

	/// <summary>
	/// The SDK calls this when its own UI hides or shows the game; on return the time scale is set
	/// to a fixed 1.
	/// </summary>
	private void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			// Pause the game - we want to stop the game running in the background because it consumes CPU/GPU
			Time.timeScale = 0;
		}
		else
		{
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	/// <summary>
	/// Publish mode requests "publish_actions"; read mode requests "email" and "user_friends",
	/// though HasReadPermissions checks only "user_friends".
	/// </summary>
	public void Login(bool publish = false)
	{
        if (!FB.IsInitialized)
        {
            if (publish)
            {
                // The queued handler removes itself on the first OnInit and, only if init
                // succeeded, calls Login again in the same mode.
                OnInit += OnInitLoginWithPublish;
            }
            else
            {
                OnInit += OnInitLogin;
            }

            Init();
            return;
        }

        // Refreshed before the permission checks below, which read it.
        accessToken = AccessToken.CurrentAccessToken;
        // An existing access token skips the login dialog only if it has the requested
        // permissions.
        if (FB.IsLoggedIn && ((publish && HasPublishPermissions()) || (!publish && HasReadPermissions())))
		{
            if (Debug.isDebugBuild && accessToken != null)
            {
                Debug.Log("Facebook already has access token: " + accessToken.ToJson() + ".  Skipping login.");
            }

            // Called without a result; LoginCallback reads FB.IsLoggedIn rather than the result,
            // so this path runs the same post-login steps as a real login.
            LoginCallback();
			return;
		}

        if(publish)
        {
		    var permissions = new List<string>(){"publish_actions"};
			FB.LogInWithPublishPermissions(permissions, LoginCallback);
        }
        else
        {
            var requiredPermissions = new List<string>()
            {
                "email",
                "user_friends"
            };
            FB.LogInWithReadPermissions(requiredPermissions, LoginCallback);
        }
    }

	private void LoginCallback(ILoginResult result = null)
	{
        if(FB.IsLoggedIn)
        {
            accessToken = AccessToken.CurrentAccessToken;
            // The star check runs only while useFacebook is false, that is on the first login or
            // after a cancelled one.
            if (!PreviewLabs.PlayerPrefs.GetBool("useFacebook", false))
            {
                PreviewLabs.PlayerPrefs.SetBool("useFacebook", true);

                // The faceBookStarsGranted flag limits the bonus to once per prefs store: 1200
                // stars become 6200, and later logins add nothing.
                if (!PreviewLabs.PlayerPrefs.GetBool("faceBookStarsGranted", false))
                {
                    GameStats gameStats = Singlet<GameState>.Instance.gameStats;
                    gameStats.stars = (int)gameStats.stars + 5000;
                    PreviewLabs.PlayerPrefs.SetInt("stars", Singlet<GameState>.Instance.gameStats.stars);
                    PreviewLabs.PlayerPrefs.SetBool("faceBookStarsGranted", true);

                    // Writes the prefs to storage immediately only while the main menu is active.
                    if (Singlet<GameState>.Instance.mainMenuActive)
                    {
                        PreviewLabs.PlayerPrefs.Flush();
                    }

                    MasterAudio.PlaySoundAndForget("fanFare", 1f, null, 0f, "fanFare1");
                }
            }

            // Read-only logins skip posting; calling PostUserScore without publish permission
            // would start a publish login instead.
            if (HasPublishPermissions())
            {
                PostUserScore();          
            }
        }
        else
        {
            Debug.Log("Facebook login cancelled.");
            // A cancelled or failed login clears useFacebook, so the next successful login goes
            // through the star check again, where faceBookStarsGranted still blocks a second
            // bonus.
            PreviewLabs.PlayerPrefs.SetBool("useFacebook", false);
        }
      
        if(OnAuthenticate !=null)
        {
            // Both the skip path and the dialog path finish here with the SDK's login state.
            OnAuthenticate(FB.IsLoggedIn);
        }
    }

    private void OnInitLogin(bool success)
    {
        OnInit -= OnInitLogin;

        if (success)
        {
            Login();
        }
    }

    private void OnInitLoginWithPublish(bool success)
    {
        OnInit -= OnInitLoginWithPublish;

        if (success)
        {
            Login(true);
        }
    }

    public FBUser GetUserInfo()
    {
        // The indexer throws KeyNotFoundException when the current user has no loaded score and
        // ArgumentNullException when userID is null.
        return users[userID];
    }

    public void PostUserScore()
    {
        if(!FB.IsLoggedIn)
        {
            return;
        }

        // Without publish permission this starts a publish login; when it succeeds, LoginCallback
        // calls PostUserScore again.
        if (!HasPublishPermissions())
        {
            Login(true);
            return;
        }

        int newScore = new GameStats().score;

        if (Debug.isDebugBuild)
        {
            Debug.Log("Post User Score: " + newScore);
        }

        Dictionary<string, string> query = new Dictionary<string, string> { { "score", newScore.ToString() } };
        // Posts the score to "/me/scores"; on success the callback goes on to LoadAppScores.
        FB.API("/me/scores", HttpMethod.POST, PostUserScoreCallback, query);
    }

    public bool HasPublishPermissions()
    {       
        return HasPermissions("publish_actions");
    }

    public bool HasReadPermissions()
    {
        return HasPermissions("user_friends");
    }

    /// <summary>
    /// Exact, case-sensitive match against the cached token's permissions; false when there is no
    /// token.
    /// </summary>
    public bool HasPermissions(string permission)
    {
        if(accessToken == null)
        {
            return false;
        }

        foreach(var perm in accessToken.Permissions)
        {
            if(perm == permission)
            {
                return true;
            }
        }

        return false;
    }
    private void PostUserScoreCallback(IGraphResult result)
    {
        if (string.IsNullOrEmpty(result.Error))
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Score successfully submited\nCurrent Player Score = " + result.RawResult);
            }

            LoadAppScores();
        }
        else
        {
            if (Debug.isDebugBuild && result.Error != null)
            {
                Debug.Log(result.Error);
            }
        }
    }

    private void LoadAppScores()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Get Scores for app id: " + FB.AppId);
        }

        // Requests the scores of all users for this app id; the result replaces users.
        FB.API("/" + FB.AppId + "/scores", HttpMethod.GET, LoadAppScoresCallback,null);
    }

    private void LoadAppScoresCallback(IGraphResult result)
    {
        if(string.IsNullOrEmpty(result.Error))
        {
            // Cleared only on success, so a failed request keeps the previous list.
            users.Clear();

            if(Debug.isDebugBuild)
            {
                Debug.Log("LoadAppScores rawResult: "+result.RawResult);
            }

            // An empty result dictionary leaves users empty but still marks the scores as loaded.
            if(result.ResultDictionary.Count>0)
            {
                // Expects "data" to be a list of entries, each with "score" and a "user" object
                // holding "id" and "name"; any other shape throws in these casts.
                List<object> scoresList = (List<object>) result.ResultDictionary["data"];
                for (int i=0; i< scoresList.Count; i++)
                {
                    var scoreInfo = (Dictionary<string,object>) scoresList[i];
                    var userInfo = (Dictionary<string,object>) scoreInfo["user"];

                    FBUser newUser = new FBUser();
                    newUser.userId = (string) userInfo["id"];
                    newUser.userName = (string) userInfo["name"];
                    // Going through ToString lets any numeric type from the parsed JSON become an
                    // int, for example a long 1500 becomes 1500.
                    newUser.userScore = int.Parse(scoreInfo["score"].ToString());

                    // Dictionary.Add throws if one response lists the same user id twice.
                    users.Add(newUser.userId,newUser);
                }

                if(Debug.isDebugBuild)
                {
                    Debug.Log("Scores Loaded: "+ scoresList.Count + " scores.\nPlayer Score: "+ GetScoreByUserId(accessToken.UserId));
                }
            }

            isScoreLoaded = true;
        }
        else
        {
            if (Debug.isDebugBuild && result.Error !=null)
            {
                Debug.Log("Response from Facebook: " + result.Error);
            }
        }

        if (OnScoreLoaded != null)
        {
            // Fires on both outcomes, passing whether Error was null.
            OnScoreLoaded(result.Error == null);
        }
    }

    public int GetScoreByUserId(string userid)
    {
        FBUser user = null;
        if (userid != null) users.TryGetValue(userid, out user); 
        // Unknown users score 0. A null userid, which happens when there is no token, also
        // scores 0.
        return user?.userScore ?? 0;
    }

    /// <summary>
    /// Requests the square picture for every loaded user; the handler only detaches itself, so
    /// callers read the texture back from each FBUser.
    /// </summary>
    public void LoadProfileImages()
    {
        if(users.Count>0)
        {
            foreach(KeyValuePair<string,FBUser> entry in users)
            {
                entry.Value.OnProfileImageLoaded += HandleOnProfileImageLoaded;
                entry.Value.LoadProfileImage(FacebookProfileImageSize.square);
            }
        }
    }

    void HandleOnProfileImageLoaded(FBUser obj)
    {
        obj.OnProfileImageLoaded -= HandleOnProfileImageLoaded;
    }

	public void Logout()
	{
		FB.LogOut();
		isScoreLoaded = false;

		if (OnSignout != null)
		{
			OnSignout();
		}
	}

    public int GetUserScore()
    {
        return GetScoreByUserId(userID);
    }

    public void LogUnlockedAchievementEvent(string description)
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        // Keys are the SDK's standard App Event parameter names.
        var param = new Dictionary<string, object>();
        param[AppEventParameterName.Description] = description;
        FB.LogAppEvent(AppEventName.UnlockedAchievement, parameters: param);
    }

    public void LogInitiatedCheckoutEvent(string contentId, string contentType, int numItems, bool paymentInfoAvailable, string currency, double totalPrice)
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        var param = new Dictionary<string, object>();
        param[AppEventParameterName.ContentID] = contentId;
        param[AppEventParameterName.ContentType] = contentType;
        param[AppEventParameterName.NumItems] = numItems;
        // Sent as 1 or 0 rather than as a bool.
        param[AppEventParameterName.PaymentInfoAvailable] = paymentInfoAvailable ? 1 : 0;
        param[AppEventParameterName.Currency] = currency;

        // The total price is narrowed from double to float and passed as the event's value to sum.
        FB.LogAppEvent(AppEventName.InitiatedCheckout, (float)totalPrice, param);
    }

    public void LogPurchasedEvent(int numItems, string contentType = null, string contentId = null, double price = 0d, string currency = null)
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        var param = new Dictionary<string, object>();
        param[AppEventParameterName.NumItems] = numItems;
        // Optional fields are added only when non-empty, while currency is also passed to
        // LogPurchase as given, even when null.
        if(!string.IsNullOrEmpty(contentType))
        {
            param[AppEventParameterName.ContentType] = contentType;
        }

        if(!string.IsNullOrEmpty(contentId))
        {
            param[AppEventParameterName.ContentID] = contentId;
        }

        if(!string.IsNullOrEmpty(currency))
        {
            param[AppEventParameterName.Currency] = currency;
        }

        FB.LogPurchase((float)price, currency, param);

    }

    public void LogAppEvent(string eventToLog, float valueToSum = 0f, Dictionary<string, object> parameters = null)
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        FB.LogAppEvent(eventToLog, valueToSum, parameters);
    }

    public void StartLogTimedAppEvent(string eventToLog)
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        // Starting an event that is already running is ignored, so the timing stays from the first
        // start.
        if (!timedEvents.ContainsKey(eventToLog))
        {
            timedEvents.Add(eventToLog, Time.time);
        }
    }

    public void EndLogTimedAppEvent(string eventToLog, Dictionary<string, object> parameters = null)
    {
        if (!FB.IsInitialized)
        {
            return;
        }

        float startTime = 0f;
        // Ending an event that was never started logs nothing.
        if (timedEvents.TryGetValue(eventToLog, out startTime))
        {
            // Logs elapsed seconds as the value to sum: started at Time.time 12.5 and ended at
            // 20.0 gives 7.5; Time.time is scaled, so time spent at timeScale 0 does not count.
            FB.LogAppEvent(eventToLog, (Time.time - startTime), parameters);
            timedEvents.Remove(eventToLog);
        }
    }
}
