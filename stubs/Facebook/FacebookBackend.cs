// Stand-in for Facebook's servers and session (Facebook SDK): one sign-in of the local player and the app's scores, shared by both SDK flavours and SPFacebook.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	internal static class FacebookBackend
	{
		internal static bool initialized;
		internal static bool loggedIn;
		internal static readonly List<string> permissions = new List<string>();
		static int postCount;

		internal class Score
		{
			internal string userId;
			internal string userName;
			internal int value;
		}

		internal static void Reset()
		{
			initialized = false;
			loggedIn = false;
			permissions.Clear();
			postCount = 0;
		}

		internal static string UserId
		{
			get { return loggedIn ? SocialSettings.playerId : ""; }
		}

		/// <summary>Null when the network answers; otherwise the error text.</summary>
		internal static string Reach()
		{
			return SocialSettings.online ? null : "offline: the network is not reachable";
		}

		internal static bool Init()
		{
			if (Reach() != null)
			{
				Debug.Log("[social] facebook init failed: offline");
				return false;
			}
			if (!initialized)
				Debug.Log("[social] facebook initialized");
			initialized = true;
			return true;
		}

		/// <summary>Signs the local player in with the asked permissions; null on success, else the error.</summary>
		internal static string LogIn(IEnumerable<string> scopes)
		{
			string error = !initialized ? "the Facebook SDK is not initialized" : Reach();
			if (error != null)
			{
				Debug.Log("[social] facebook login failed: " + error);
				return error;
			}
			if (scopes != null)
			{
				foreach (string scope in scopes)
				{
					string s = scope.Trim();
					if (s.Length > 0 && !permissions.Contains(s))
						permissions.Add(s);
				}
			}
			loggedIn = true;
			Debug.Log("[social] facebook login as " + SocialSettings.playerName + " (" + SocialSettings.playerId + "), permissions: " + string.Join(",", permissions.ToArray()));
			return null;
		}

		internal static void LogOut()
		{
			if (loggedIn)
				Debug.Log("[social] facebook logout");
			loggedIn = false;
			permissions.Clear();
		}

		/// <summary>Null when a signed-in request can go out, else the error.</summary>
		internal static string Request()
		{
			if (!loggedIn)
				return "not logged in";
			return Reach();
		}

		internal static string SubmitScore(int score)
		{
			string error = Request();
			if (error == null && !permissions.Contains("publish_actions"))
				error = "(#200) Requires extended permission: publish_actions";
			if (error != null)
			{
				Debug.Log("[social] facebook score " + score + " not submitted: " + error);
				return error;
			}
			SocialRecord.scores[SocialSettings.playerId] = score;
			Debug.Log("[social] facebook score " + score + " submitted for " + SocialSettings.playerId);
			return null;
		}

		/// <summary>The app's scores, highest first.</summary>
		internal static List<Score> AppScores()
		{
			// Every entry of SocialRecord.scores is listed, where Facebook gives only the scores
			// of the player and the player's friends.
			List<Score> list = new List<Score>();
			foreach (KeyValuePair<string, int> pair in SocialRecord.scores)
			{
				Score s = new Score();
				s.userId = pair.Key;
				s.userName = SocialSettings.NameOf(pair.Key);
				s.value = pair.Value;
				list.Add(s);
			}
			list.Sort((a, b) => b.value.CompareTo(a.value));
			return list;
		}

		internal static int ScoreOf(string userId)
		{
			int value;
			return userId != null && SocialRecord.scores.TryGetValue(userId, out value) ? value : 0;
		}

		internal static string NextPostId()
		{
			postCount++;
			return SocialSettings.playerId + "_" + postCount;
		}
	}

	/// <summary>Writes the JSON texts that the stand-in servers answer.</summary>
	internal static class ServiceJson
	{
		internal static string Write(object value)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			Write(sb, value);
			return sb.ToString();
		}

		static void Write(System.Text.StringBuilder sb, object value)
		{
			if (value == null)
			{
				sb.Append("null");
			}
			else if (value is string)
			{
				sb.Append('"');
				foreach (char c in (string)value)
				{
					switch (c)
					{
						case '"': sb.Append("\\\""); break;
						case '\\': sb.Append("\\\\"); break;
						case '\n': sb.Append("\\n"); break;
						case '\r': sb.Append("\\r"); break;
						case '\t': sb.Append("\\t"); break;
						default:
							if (c < ' ')
								sb.Append("\\u").Append(((int)c).ToString("x4"));
							else
								sb.Append(c);
							break;
					}
				}
				sb.Append('"');
			}
			else if (value is bool)
			{
				sb.Append((bool)value ? "true" : "false");
			}
			else if (value is System.Collections.IDictionary)
			{
				sb.Append('{');
				bool first = true;
				foreach (System.Collections.DictionaryEntry e in (System.Collections.IDictionary)value)
				{
					if (!first)
						sb.Append(',');
					first = false;
					Write(sb, e.Key.ToString());
					sb.Append(':');
					Write(sb, e.Value);
				}
				sb.Append('}');
			}
			else if (value is System.Collections.IEnumerable)
			{
				sb.Append('[');
				bool first = true;
				foreach (object item in (System.Collections.IEnumerable)value)
				{
					if (!first)
						sb.Append(',');
					first = false;
					Write(sb, item);
				}
				sb.Append(']');
			}
			else if (value is IFormattable)
			{
				sb.Append(((IFormattable)value).ToString(null, System.Globalization.CultureInfo.InvariantCulture));
			}
			else
			{
				Write(sb, value.ToString());
			}
		}
	}
}
