// Stand-in for the Facebook SDK's FB class (Facebook SDK 6 global FB and Facebook.Unity SDK 7): signs in the local player, keeps feeds, requests and scores for the run, answers on the next frame.
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>
/// One class for both SDK flavours: a type in the global namespace hides Facebook.Unity.FB from every
/// file of the game (all in the global namespace), so the SDK 7 calls of FBManager reach this class too.
/// Both flavours share one session, as they would share the device's Facebook account.
/// </summary>
public static class FB
{
	// ---- session ----

	public static bool IsInitialized
	{
		get { return FacebookBackend.initialized; }
	}

	public static bool IsLoggedIn
	{
		get { return FacebookBackend.loggedIn; }
	}

	public static string UserId
	{
		get { return FacebookBackend.UserId; }
	}

	public static string AppId
	{
		get { return SocialSettings.appId; }
	}

	/// <summary>
	/// onHideUnity is never called in this stub, while the SDK calls it when its Facebook UI shows
	/// or hides over the game.
	/// </summary>
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
	{
		FacebookBackend.Init();
		if (onInitComplete != null)
			ServiceQueue.Later(() => onInitComplete());
	}

	/// <summary>
	/// Read and publish sign-ins take one path here, and every asked permission is granted with no
	/// dialog, where the SDK shows Facebook's login screen and the player may decline.
	/// </summary>
	public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
	{
		LogIn(permissions, callback);
	}

	public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
	{
		LogIn(permissions, callback);
	}

	static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
	{
		LoginResult result = new LoginResult(FacebookBackend.LogIn(permissions));
		if (callback != null)
			ServiceQueue.Later(() => callback(result));
	}

	public static void LogOut()
	{
		FacebookBackend.LogOut();
	}

	// ---- graph ----

	/// <summary>The graph paths the game uses: POST /me/scores and GET /{app-id}/scores.</summary>
	public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
	{
		string error = FacebookBackend.Request();
		Dictionary<string, object> answer = new Dictionary<string, object>();
		string path = query.Split('?')[0].TrimEnd('/');
		if (error == null)
			error = Answer(path, method, formData, answer);
		if (error != null)
			Debug.Log("[social] facebook " + method + " " + query + " failed: " + error);
		GraphResult result = new GraphResult(error == null ? answer : null, error);
		if (callback != null)
			ServiceQueue.Later(() => callback(result));
	}

	static string Answer(string path, HttpMethod method, IDictionary<string, string> formData, Dictionary<string, object> answer)
	{
		if (path == "/me/scores" && method == HttpMethod.POST)
		{
			int score;
			string text;
			if (formData == null || !formData.TryGetValue("score", out text) || !int.TryParse(text, out score))
				return "(#100) score is missing";
			string error = FacebookBackend.SubmitScore(score);
			if (error == null)
				answer["success"] = true;
			return error;
		}
		if (path == "/" + SocialSettings.appId + "/scores" && method == HttpMethod.GET)
		{
			List<object> data = new List<object>();
			foreach (FacebookBackend.Score s in FacebookBackend.AppScores())
			{
				Dictionary<string, object> user = new Dictionary<string, object>();
				user["id"] = s.userId;
				user["name"] = s.userName;
				Dictionary<string, object> entry = new Dictionary<string, object>();
				entry["user"] = user;
				entry["score"] = s.value;
				data.Add(entry);
			}
			answer["data"] = data;
			return null;
		}
		// Any other graph path or method fails here, where the SDK sends the call on to the Graph
		// API.
		return "the stand-in graph has no " + method + " " + path;
	}

	// ---- dialogs ----

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
	{
		// No feed dialog is shown: the post is recorded at once, where the SDK lets the player
		// cancel it.
		string error = FacebookBackend.Request();
		FBResult result;
		if (error == null)
		{
			string postId = FacebookBackend.NextPostId();
			SocialRecord.Post("facebook feed " + postId + ": " + linkName + " | " + linkCaption + " | " + linkDescription + " | " + link + " | " + picture);
			result = new FBResult(ServiceJson.Write(new Dictionary<string, object> { { "post_id", postId } }), null);
		}
		else
		{
			Debug.Log("[social] facebook feed failed: " + error);
			result = new FBResult(null, error);
		}
		if (callback != null)
			ServiceQueue.Later(() => callback(result));
	}

	/// <summary>The request goes to the friends the host added (none by default: then the dialog is cancelled).</summary>
	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		string error = FacebookBackend.Request();
		FBResult result;
		if (error != null)
		{
			Debug.Log("[social] facebook app request failed: " + error);
			result = new FBResult(null, error);
		}
		else
		{
			// With no to list, every added friend not excluded gets the request, where the SDK
			// lets the player pick.
			List<object> recipients = new List<object>();
			if (to != null)
			{
				recipients.AddRange(to);
			}
			else
			{
				foreach (SocialSettings.Friend f in SocialSettings.friends)
				{
					if (excludeIds == null || System.Array.IndexOf(excludeIds, f.id) < 0)
						recipients.Add(f.id);
				}
			}
			if (maxRecipients.HasValue && recipients.Count > maxRecipients.Value)
				recipients.RemoveRange(maxRecipients.Value, recipients.Count - maxRecipients.Value);
			Dictionary<string, object> answer = new Dictionary<string, object>();
			if (recipients.Count == 0)
			{
				SocialRecord.Post("facebook app request cancelled (no friend to send to): " + message);
				answer["cancelled"] = true;
			}
			else
			{
				string requestId = FacebookBackend.NextPostId();
				SocialRecord.Post("facebook app request " + requestId + " to " + string.Join(",", recipients.ConvertAll(r => r.ToString()).ToArray()) + ": " + message);
				answer["request"] = requestId;
				answer["to"] = recipients;
			}
			result = new FBResult(ServiceJson.Write(answer), null);
		}
		if (callback != null)
			ServiceQueue.Later(() => callback(result));
	}

	// ---- app events ----

	public static void ActivateApp()
	{
		Analytics.Record("facebook activate app");
	}

	public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
	{
		Analytics.Record("facebook " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + " " + Analytics.Format(parameters));
	}

	public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
	{
		Analytics.Record("facebook purchase " + logPurchase + " " + currency + " " + Analytics.Format(parameters));
	}
}
