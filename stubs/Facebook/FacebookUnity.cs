// Stand-in for the Facebook.Unity types (Facebook SDK 7): access token, login and graph results, HTTP method, app event names and the init delegates.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result);

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	/// <summary>The signed-in session: the local player's id and the permissions granted to the game.</summary>
	public class AccessToken
	{
		/// <summary>
		/// Only the user id and permissions are held here; the SDK's token also carries its token
		/// string and expiry time.
		/// </summary>
		readonly string userId;
		readonly List<string> permissions;

		AccessToken(string userId, List<string> permissions)
		{
			this.userId = userId;
			this.permissions = permissions;
		}

		/// <summary>The current session's token, or null when nobody is signed in.</summary>
		public static AccessToken CurrentAccessToken
		{
			get { return FacebookBackend.loggedIn ? new AccessToken(SocialSettings.playerId, new List<string>(FacebookBackend.permissions)) : null; }
		}

		public string UserId
		{
			get { return userId; }
		}

		public IEnumerable<string> Permissions
		{
			get { return permissions; }
		}

		public string ToJson()
		{
			Dictionary<string, object> json = new Dictionary<string, object>();
			json["user_id"] = userId;
			json["permissions"] = permissions;
			return ServiceJson.Write(json);
		}
	}

	/// <summary>
	/// This interface is empty here; the SDK's login result also gives the access token, the error
	/// text and the raw result.
	/// </summary>
	public interface ILoginResult
	{
	}

	public interface IGraphResult
	{
		string RawResult { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string Error { get; }
	}

	internal class LoginResult : ILoginResult
	{
		internal readonly string error;

		internal LoginResult(string error)
		{
			this.error = error;
		}
	}

	internal class GraphResult : IGraphResult
	{
		readonly string raw;
		readonly IDictionary<string, object> result;
		readonly string error;

		internal GraphResult(Dictionary<string, object> result, string error)
		{
			this.result = result ?? new Dictionary<string, object>();
			this.error = error;
			raw = error == null ? ServiceJson.Write(this.result) : ServiceJson.Write(new Dictionary<string, object> { { "error", error } });
		}

		public string RawResult
		{
			get { return raw; }
		}

		public IDictionary<string, object> ResultDictionary
		{
			get { return result; }
		}

		public string Error
		{
			get { return error; }
		}
	}

	public static class AppEventName
	{
		public const string UnlockedAchievement = "fb_mobile_achievement_unlocked";
		public const string InitiatedCheckout = "fb_mobile_initiated_checkout";
	}

	public static class AppEventParameterName
	{
		public const string ContentID = "fb_content_id";
		public const string ContentType = "fb_content_type";
		public const string Currency = "fb_currency";
		public const string Description = "fb_description";
		public const string NumItems = "fb_num_items";
		public const string PaymentInfoAvailable = "fb_payment_info_available";
	}
}
