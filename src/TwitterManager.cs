/*
 * Runs a PIN-based Twitter authorization and posts tweets. Authenticate first reuses the user ID,
 * screen name, token and token secret saved in PreviewLabs preferences; if a checked value is
 * empty it starts a request-token coroutine whose callback keeps the request token and opens the
 * authorization page. The PIN shown there goes to EnterPin, which exchanges it for an access token
 * that OnAccessTokenCallback stores under the same preference keys. PostTweet sends with the
 * access token object currently held; OnPostTweet only logs the result in debug builds.
 */
using UnityEngine;
using PreviewLabs;

public class TwitterManager : Singlet<TwitterManager>
{
    const string CONSUMER_KEY = "YOUR_TWITTER_CONSUMER_KEY";
    const string CONSUMER_SECRET = "YOUR_TWITTER_CONSUMER_SECRET";

    /// <summary>
    /// Keys shared by Authenticate for reading and OnAccessTokenCallback for writing; renaming one
    /// loses saved logins.
    /// </summary>
    const string PLAYER_PREFS_TWITTER_USER_ID = "TwitterUserID";
    const string PLAYER_PREFS_TWITTER_USER_SCREEN_NAME = "TwitterUserScreenName";
    const string PLAYER_PREFS_TWITTER_USER_TOKEN = "TwitterUserToken";
    const string PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET = "TwitterUserTokenSecret";

    /// <summary>
    /// Set by a successful request-token callback and required by EnterPin; without it a PIN is
    /// ignored.
    /// </summary>
    private Twitter.RequestTokenResponse m_RequestTokenResponse;
    /// <summary>
    /// Replaced on every Authenticate call with values from preferences, and again by a successful
    /// access-token callback.
    /// </summary>
    private Twitter.AccessTokenResponse m_AccessTokenResponse;

    /// <summary>
    /// True only after saved credentials were found or a PIN exchange succeeded.
    /// </summary>
    public bool isAuthenticated { get; private set; }

    public void Authenticate()
    {
        m_AccessTokenResponse = new Twitter.AccessTokenResponse();
        m_AccessTokenResponse.UserId = PreviewLabs.PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_ID);
        m_AccessTokenResponse.ScreenName = PreviewLabs.PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME);
        m_AccessTokenResponse.Token = PreviewLabs.PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN);
        m_AccessTokenResponse.TokenSecret = PreviewLabs.PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);

        if (!string.IsNullOrEmpty(m_AccessTokenResponse.Token)
            && !string.IsNullOrEmpty(m_AccessTokenResponse.ScreenName)
            && !string.IsNullOrEmpty(m_AccessTokenResponse.Token)
            && !string.IsNullOrEmpty(m_AccessTokenResponse.TokenSecret))
        {
            // No network request is made in this branch.
            isAuthenticated = true;

            if (Debug.isDebugBuild)
            {
                string debugMessage = "LoadTwitterUserInfo - succeeded";
                debugMessage += "\n    UserId : " + m_AccessTokenResponse.UserId;
                debugMessage += "\n    ScreenName : " + m_AccessTokenResponse.ScreenName;

                Debug.Log(debugMessage);
            }
        }
        else
        {
            isAuthenticated = false;

            // isAuthenticated stays false until OnAccessTokenCallback succeeds.
            StartCoroutine(Twitter.API.GetRequestToken(CONSUMER_KEY, CONSUMER_SECRET, new Twitter.RequestTokenCallback(this.OnRequestTokenCallback)));
        }
    }

    private void OnRequestTokenCallback(bool success, Twitter.RequestTokenResponse response)
    {
        if (success)
        {
            if (Debug.isDebugBuild)
            {
                string debugMessage = "OnRequestTokenCallback - succeeded";

                Debug.Log(debugMessage);
            }

            m_RequestTokenResponse = response;

            // Nothing further happens until EnterPin is called with the PIN.
            Twitter.API.OpenAuthorizationPage(response.Token);
        }
        else if (Debug.isDebugBuild)
        {
            Debug.Log("OnRequestTokenCallback - failed.");
        }
    }

    public void EnterPin(string pin)
    {
        // Without a request token from an earlier Authenticate call the PIN is dropped without a
        // message.
        if (m_RequestTokenResponse != null && !string.IsNullOrEmpty(m_RequestTokenResponse.Token))
        {
            StartCoroutine(Twitter.API.GetAccessToken(CONSUMER_KEY, CONSUMER_SECRET, m_RequestTokenResponse.Token, pin, new Twitter.AccessTokenCallback(this.OnAccessTokenCallback)));
        }
    }

    private void OnAccessTokenCallback(bool success, Twitter.AccessTokenResponse response)
    {
        if (success)
        {
            if (Debug.isDebugBuild)
            {
                string debugMessage = "OnAccessTokenCallback - succeeded";
                debugMessage += "\n    UserId : " + response.UserId;
                debugMessage += "\n    ScreenName : " + response.ScreenName;

                Debug.Log(debugMessage);
            }

            m_AccessTokenResponse = response;
            isAuthenticated = true;

            // Saving here lets the next Authenticate skip the authorization page.
            PreviewLabs.PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_ID, response.UserId);
            PreviewLabs.PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, response.ScreenName);
            PreviewLabs.PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN, response.Token);
            PreviewLabs.PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET, response.TokenSecret);
        }
        else if (Debug.isDebugBuild)
        {
            Debug.Log("OnAccessTokenCallback - failed.");
        }
    }

    public void PostTweet(string tweet)
    {
        // Gated on m_AccessTokenResponse being set, which holds after any Authenticate call,
        // rather than on isAuthenticated.
        if (m_AccessTokenResponse != null)
        {
            StartCoroutine(Twitter.API.PostTweet(tweet, CONSUMER_KEY, CONSUMER_SECRET, m_AccessTokenResponse, new Twitter.PostTweetCallback(this.OnPostTweet)));
        }
    }

    private void OnPostTweet(bool success)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("OnPostTweet - " + (success ? "succedded." : "failed."));
        }
    }
}
