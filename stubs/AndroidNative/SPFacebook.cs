// Stand-in for SPFacebook (Android Native plug-in's Facebook): init, sign-in of the local player, user data, score submit, the app's scores and friends, each answered on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public class SPFacebook : SA_Singleton<SPFacebook>
{
	public event Action OnInitCompleteAction;
	public event Action<FBResult> OnAuthCompleteAction;
	public event Action<FB_APIResult> OnSubmitScoreRequestCompleteAction;
	public event Action<FB_APIResult> OnAppScoresRequestCompleteAction;
	public event Action<FBResult> OnFriendsDataRequestCompleteAction;

	FacebookUserInfo user;
	Dictionary<string, FBScore> scores = new Dictionary<string, FBScore>();
	List<FacebookUserInfo> friends = new List<FacebookUserInfo>();

	public bool IsInited
	{
		get { return FacebookBackend.initialized; }
	}

	public bool IsLoggedIn
	{
		get { return FacebookBackend.loggedIn; }
	}

	public string UserId
	{
		get { return FacebookBackend.UserId; }
	}

	/// <summary>Set by LoadUserData; null before.</summary>
	public FacebookUserInfo userInfo
	{
		get { return user; }
	}

	/// <summary>The app's scores by user id, highest first, as the last LoadAppScores found them.</summary>
	public Dictionary<string, FBScore> appScores
	{
		get { return scores; }
	}

	public List<FacebookUserInfo> friendsList
	{
		get { return friends; }
	}

	/// <summary>The init-complete event comes on the next frame either way; IsInited tells whether it worked.</summary>
	public void Init()
	{
		FacebookBackend.Init();
		ServiceQueue.Later(() =>
		{
			if (OnInitCompleteAction != null)
				OnInitCompleteAction();
		});
	}

	/// <summary>Signs the local player in with the comma-separated permissions.</summary>
	public void Login(string scopes)
	{
		string error = FacebookBackend.LogIn((scopes ?? "").Split(','));
		FBResult result = error == null
			? new FBResult(ServiceJson.Write(new Dictionary<string, object> { { "user_id", SocialSettings.playerId } }), null)
			: new FBResult(null, error);
		ServiceQueue.Later(() =>
		{
			if (OnAuthCompleteAction != null)
				OnAuthCompleteAction(result);
		});
	}

	public void Logout()
	{
		FacebookBackend.LogOut();
		user = null;
		scores = new Dictionary<string, FBScore>();
		friends = new List<FacebookUserInfo>();
	}

	public void LoadUserData()
	{
		string error = FacebookBackend.Request();
		if (error != null)
		{
			Debug.Log("[social] facebook user data not loaded: " + error);
			return;
		}
		ServiceQueue.Later(() =>
		{
			FacebookUserInfo info = new FacebookUserInfo();
			info.id = SocialSettings.playerId;
			info.email = SocialSettings.email;
			user = info;
		});
	}

	public void SubmitScore(int score)
	{
		string error = FacebookBackend.SubmitScore(score);
		FB_APIResult result = new FB_APIResult(error == null, error ?? "true");
		ServiceQueue.Later(() =>
		{
			if (OnSubmitScoreRequestCompleteAction != null)
				OnSubmitScoreRequestCompleteAction(result);
		});
	}

	public int GetScoreByUserId(string userId)
	{
		return FacebookBackend.ScoreOf(userId);
	}

	public void LoadAppScores()
	{
		string error = FacebookBackend.Request();
		List<FacebookBackend.Score> rows = error == null ? FacebookBackend.AppScores() : null;
		ServiceQueue.Later(() =>
		{
			if (rows != null)
			{
				// A new table in rank order; a row of a user seen before is kept, with its pictures.
				Dictionary<string, FBScore> table = new Dictionary<string, FBScore>();
				foreach (FacebookBackend.Score row in rows)
				{
					FBScore score;
					if (!scores.TryGetValue(row.userId, out score))
						score = new FBScore();
					score.UserId = row.userId;
					score.UserName = row.userName;
					score.value = row.value;
					table[row.userId] = score;
				}
				scores = table;
			}
			FB_APIResult result = new FB_APIResult(rows != null, rows != null ? rows.Count + " scores" : error);
			if (OnAppScoresRequestCompleteAction != null)
				OnAppScoresRequestCompleteAction(result);
		});
	}

	/// <summary>The friends the host added (none by default), at most limit of them.</summary>
	public void LoadFrientdsInfo(int limit)
	{
		string error = FacebookBackend.Request();
		ServiceQueue.Later(() =>
		{
			FBResult result;
			if (error == null)
			{
				List<FacebookUserInfo> list = new List<FacebookUserInfo>();
				List<object> data = new List<object>();
				foreach (SocialSettings.Friend f in SocialSettings.friends)
				{
					if (list.Count >= limit)
						break;
					FacebookUserInfo info = new FacebookUserInfo();
					info.id = f.id;
					list.Add(info);
					data.Add(new Dictionary<string, object> { { "id", f.id }, { "name", f.name } });
				}
				friends = list;
				result = new FBResult(ServiceJson.Write(new Dictionary<string, object> { { "data", data } }), null);
			}
			else
			{
				result = new FBResult(null, error);
			}
			if (OnFriendsDataRequestCompleteAction != null)
				OnFriendsDataRequestCompleteAction(result);
		});
	}
}
