// Stand-in for PreviewLabs.PlayerPrefs (PreviewLabs' file-backed PlayerPrefs): typed keys kept in memory, loaded lazily from a text file in persistentDataPath and written by Flush.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		public static bool HasKey(string key)
		{
			return UnityEngine.StandIn.PrefsStore.Values.ContainsKey(key);
		}

		public static void SetInt(string key, int value)
		{
			UnityEngine.StandIn.PrefsStore.Set(key, value);
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return UnityEngine.StandIn.PrefsStore.Get(key, defaultValue);
		}

		public static void SetFloat(string key, float value)
		{
			UnityEngine.StandIn.PrefsStore.Set(key, value);
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			return UnityEngine.StandIn.PrefsStore.Get(key, defaultValue);
		}

		public static void SetString(string key, string value)
		{
			UnityEngine.StandIn.PrefsStore.Set(key, value ?? "");
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			return UnityEngine.StandIn.PrefsStore.Get(key, defaultValue);
		}

		public static void SetBool(string key, bool value)
		{
			UnityEngine.StandIn.PrefsStore.Set(key, value);
		}

		public static bool GetBool(string key)
		{
			return GetBool(key, false);
		}

		public static bool GetBool(string key, bool defaultValue)
		{
			return UnityEngine.StandIn.PrefsStore.Get(key, defaultValue);
		}

		public static void SetLong(string key, long value)
		{
			UnityEngine.StandIn.PrefsStore.Set(key, value);
		}

		public static long GetLong(string key)
		{
			return GetLong(key, 0L);
		}

		public static long GetLong(string key, long defaultValue)
		{
			return UnityEngine.StandIn.PrefsStore.Get(key, defaultValue);
		}

		/// <summary>Writes every key to the file; until then changes live in memory only.</summary>
		public static void Flush()
		{
			UnityEngine.StandIn.PrefsStore.Save();
		}
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The host-facing side of the PreviewLabs PlayerPrefs stand-in: where its file is, and forgetting what was loaded.</summary>
	public static class PrefsStore
	{
		public const string FileName = "PlayerPrefs.txt";
		static Dictionary<string, object> values;

		/// <summary>The file that Flush writes and the first use reads: persistentDataPath/PlayerPrefs.txt.</summary>
		public static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		/// <summary>Forgets the keys held in memory (unflushed changes are lost); the next use loads the file afresh.</summary>
		public static void Reset()
		{
			values = null;
		}

		/// <summary>The keys in memory, loaded from the file on first use.</summary>
		internal static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
					Load();
				return values;
			}
		}

		internal static void Set(string key, object value)
		{
			Values[key] = value;
		}

		internal static T Get<T>(string key, T defaultValue)
		{
			object value;
			if (!Values.TryGetValue(key, out value) || !(value is T))
				return defaultValue;
			return (T)value;
		}

		static void Load()
		{
			values = new Dictionary<string, object>();
			string path = FilePath;
			if (!File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				object value = Parse(parts[0], Unescape(parts[2]));
				if (value != null)
					values[Unescape(parts[1])] = value;
			}
		}

		internal static void Save()
		{
			Dictionary<string, object> current = Values;
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in current)
			{
				text.Append(TypeCode(pair.Value)).Append('\t').Append(Escape(pair.Key)).Append('\t');
				text.Append(Escape(Format(pair.Value))).Append('\n');
			}
			string path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			string temp = path + ".tmp";
			File.WriteAllText(temp, text.ToString(), new UTF8Encoding(false));
			if (File.Exists(path))
				File.Delete(path);
			File.Move(temp, path);
		}

		static string TypeCode(object value)
		{
			if (value is int)
				return "i";
			if (value is float)
				return "f";
			if (value is bool)
				return "b";
			if (value is long)
				return "l";
			return "s";
		}

		static string Format(object value)
		{
			if (value is float)
				return ((float)value).ToString("R", CultureInfo.InvariantCulture);
			if (value is bool)
				return (bool)value ? "1" : "0";
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		static object Parse(string type, string text)
		{
			switch (type)
			{
				case "i":
					int i;
					return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? (object)i : null;
				case "f":
					float f;
					return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? (object)f : null;
				case "b":
					return text == "1";
				case "l":
					long l;
					return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? (object)l : null;
				case "s":
					return text;
			}
			return null;
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			if (s.IndexOf('\\') < 0)
				return s;
			StringBuilder b = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
				{
					b.Append(c);
				}
			}
			return b.ToString();
		}
	}
}
