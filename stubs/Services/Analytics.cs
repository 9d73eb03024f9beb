// Stand-in for the analytics back ends (host side of NerdFlurry and the Facebook app events): keeps and prints every event the game sends.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.StandIn
{
	public static class Analytics
	{
		/// <summary>Every line sent in this run, as printed ("[analytics] Level_Started {Level: 3} timed").</summary>
		public static readonly List<string> lines = new List<string>();

		internal static void Record(string line)
		{
			line = "[analytics] " + line;
			lines.Add(line);
			Debug.Log(line);
		}

		internal static string Format<T>(IEnumerable<KeyValuePair<string, T>> parameters)
		{
			if (parameters == null)
				return "{}";
			StringBuilder sb = new StringBuilder("{");
			foreach (KeyValuePair<string, T> p in parameters)
			{
				if (sb.Length > 1)
					sb.Append(", ");
				sb.Append(p.Key).Append(": ").Append(p.Value);
			}
			return sb.Append("}").ToString();
		}
	}
}
