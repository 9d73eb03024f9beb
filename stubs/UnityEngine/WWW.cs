// Stand-in for UnityEngine.WWW, WWWForm and Caching (Unity engine): file:// and loopback http URLs are read for real on a background thread (a look at isDone waits for the answer, since frames run faster than real time); other hosts go to the local base URL that the host mapped them to, or fail as unresolved; LoadFromCacheOrDownload keeps a real on-disk cache by URL and version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly string m_url;
		readonly int cacheVersion = -1;
		readonly uint cacheCrc;
		byte[] m_bytes;
		string m_error;
		Dictionary<string, string> m_headers = new Dictionary<string, string>();
		volatile bool done;
		readonly ManualResetEvent finished = new ManualResetEvent(false);
		bool disposed;
		AssetBundle bundle;

		public WWW(string url) : this(url, null, null, -1, 0)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers, -1, 0)
		{
		}

		WWW(string url, byte[] postData, Dictionary<string, string> headers, int version, uint crc)
		{
			m_url = url;
			cacheVersion = version;
			cacheCrc = crc;
			Thread worker = new Thread(() => Run(postData, headers));
			worker.IsBackground = true;
			worker.Start();
		}

		/// <summary>Reads the URL's bytes from the cache when that version was stored, else downloads and stores them.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, null, null, version, 0);
		}

		/// <summary>As LoadFromCacheOrDownload(url, version); a non-zero crc must equal the CRC-32 of the file's bytes.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			return new WWW(url, null, null, version, crc);
		}

		public static string EscapeURL(string s)
		{
			if (s == null)
				return null;
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
					sb.Append(c);
				else if (c == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(((int)b).ToString("x2"));
			}
			return sb.ToString();
		}

		public string url
		{
			get { return m_url; }
		}

		public ThreadPriority threadPriority { get; set; }

		public bool isDone
		{
			get { return Finished(); }
		}

		public float progress
		{
			get { return done ? 1f : 0f; }
		}

		/// <summary>Null (or empty) when the request succeeded; otherwise what went wrong.</summary>
		public string error
		{
			get { return done ? m_error : null; }
		}

		public byte[] bytes
		{
			get
			{
				CheckDisposed();
				return done && m_bytes != null ? m_bytes : new byte[0];
			}
		}

		public string text
		{
			get
			{
				CheckDisposed();
				if (!done || m_bytes == null)
					return "";
				return Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF');
			}
		}

		/// <summary>The response headers, names in capitals as Unity gives them.</summary>
		public Dictionary<string, string> responseHeaders
		{
			get { return done ? m_headers : new Dictionary<string, string>(); }
		}

		/// <summary>The bundle held in the downloaded file (the stand-in's bundle format, see AssetBundle).</summary>
		public AssetBundle assetBundle
		{
			get
			{
				CheckDisposed();
				if (!done || m_bytes == null || !string.IsNullOrEmpty(m_error))
					return null;
				if (bundle == null)
					bundle = AssetBundle.Open(m_bytes, m_url);
				return bundle;
			}
		}

		public override bool keepWaiting
		{
			get { return !Finished(); }
		}

		/// <summary>Waits for the request still in flight: the servers here are local and answer at once, and the game's
		/// frames, which run faster than real time, would otherwise pass before any answer.</summary>
		bool Finished()
		{
			if (!done)
				finished.WaitOne();
			return done;
		}

		public void Dispose()
		{
			disposed = true;
		}

		void CheckDisposed()
		{
			if (disposed)
				throw new ObjectDisposedException("WWW", "WWW class has already been disposed.");
		}

		void Run(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				string cacheFile = cacheVersion >= 0 ? Caching.FileFor(m_url, cacheVersion) : null;
				if (cacheFile != null && File.Exists(cacheFile))
				{
					m_bytes = File.ReadAllBytes(cacheFile);
					return;
				}
				Fetch(postData, headers);
				if (m_error != null || cacheFile == null)
					return;
				if (cacheCrc != 0 && Crc32(m_bytes) != cacheCrc)
				{
					m_error = "CRC Mismatch. Provided " + cacheCrc.ToString("x") + ", calculated " + Crc32(m_bytes).ToString("x") + " from data. Will not load AssetBundle '" + m_url + "'";
					m_bytes = null;
					return;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
				File.WriteAllBytes(cacheFile, m_bytes);
			}
			catch (Exception e)
			{
				m_error = e.Message;
				m_bytes = null;
			}
			finally
			{
				done = true;
				finished.Set();
			}
		}

		void Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			Uri uri;
			if (!Uri.TryCreate(m_url, UriKind.Absolute, out uri))
			{
				m_error = "<url> malformed";
				return;
			}
			if (uri.IsFile)
			{
				string path = uri.LocalPath;
				if (!File.Exists(path))
				{
					m_error = "Couldn't open file " + path;
					return;
				}
				m_bytes = File.ReadAllBytes(path);
				return;
			}
			if (uri.Scheme != "http" && uri.Scheme != "https")
			{
				m_error = "Unsupported protocol";
				return;
			}
			string target = WebSettings.Resolve(uri);
			if (target == null)
			{
				m_error = "Could not resolve host: " + uri.Host;
				return;
			}
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(target);
			request.Timeout = 30000;
			request.Proxy = null;
			if (postData != null)
			{
				request.Method = "POST";
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
							request.ContentType = h.Value;
						else
							request.Headers[h.Key] = h.Value;
					}
				}
				request.ContentLength = postData.Length;
				using (Stream s = request.GetRequestStream())
					s.Write(postData, 0, postData.Length);
			}
			HttpWebResponse response;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch (WebException e)
			{
				response = e.Response as HttpWebResponse;
				if (response == null)
				{
					m_error = e.Status == WebExceptionStatus.ConnectFailure ? "Failed to connect to " + new Uri(target).Host + " port " + new Uri(target).Port + ": Connection refused" : e.Message;
					return;
				}
			}
			using (response)
			{
				foreach (string name in response.Headers.AllKeys)
					m_headers[name.ToUpperInvariant()] = response.Headers[name];
				m_headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.StatusDescription;
				MemoryStream body = new MemoryStream();
				using (Stream s = response.GetResponseStream())
					s.CopyTo(body);
				m_bytes = body.ToArray();
				if ((int)response.StatusCode >= 400)
					m_error = (int)response.StatusCode + " " + response.StatusDescription;
			}
		}

		internal static uint Crc32(byte[] data)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return crc ^ 0xFFFFFFFFu;
		}
	}

	/// <summary>Form fields for a POST: URL-encoded, or multipart when binary data was added.</summary>
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();
		readonly string boundary = "standin-" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			files.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0]));
		}

		internal Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\"";
				return h;
			}
		}

		internal byte[] data
		{
			get
			{
				if (files.Count == 0)
				{
					StringBuilder sb = new StringBuilder();
					foreach (KeyValuePair<string, string> f in fields)
					{
						if (sb.Length > 0)
							sb.Append('&');
						sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				MemoryStream body = new MemoryStream();
				foreach (KeyValuePair<string, string> f in fields)
				{
					Write(body, "--" + boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n");
					Write(body, f.Value);
					Write(body, "\r\n");
				}
				foreach (KeyValuePair<string, byte[]> f in files)
				{
					Write(body, "--" + boundary + "\r\nContent-Type: application/octet-stream\r\nContent-disposition: form-data; name=\"" + f.Key + "\"; filename=\"" + f.Key + ".dat\"\r\n\r\n");
					body.Write(f.Value, 0, f.Value.Length);
					Write(body, "\r\n");
				}
				Write(body, "--" + boundary + "--\r\n");
				return body.ToArray();
			}
		}

		static void Write(Stream s, string text)
		{
			byte[] b = Encoding.UTF8.GetBytes(text);
			s.Write(b, 0, b.Length);
		}
	}

	/// <summary>The download cache of LoadFromCacheOrDownload: one file per URL and version, under UnityEngine.StandIn.WebSettings.cacheFolder.</summary>
	public static class Caching
	{
		public static bool IsVersionCached(string url, int version)
		{
			return File.Exists(FileFor(url, version));
		}

		internal static string FileFor(string url, int version)
		{
			return Path.Combine(WebSettings.CacheFolder, WWW.Crc32(Encoding.UTF8.GetBytes(url)).ToString("x8") + "_" + version);
		}
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The host's network settings for WWW.</summary>
	public static class WebSettings
	{
		/// <summary>Server host names mapped to a local base URL, e.g. hostMap["example.com"] = "http://127.0.0.1:8080" (path and query are kept).</summary>
		public static readonly Dictionary<string, string> hostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Where LoadFromCacheOrDownload keeps its files; null means "UnityCache" in Application.persistentDataPath.</summary>
		public static string cacheFolder;

		internal static string CacheFolder
		{
			get { return cacheFolder ?? Path.Combine(Application.persistentDataPath, "UnityCache"); }
		}

		/// <summary>The URL to request: loopback URLs as they are, mapped hosts on their local base, null for any other host.</summary>
		internal static string Resolve(Uri uri)
		{
			if (uri.IsLoopback)
				return uri.AbsoluteUri;
			string baseUrl;
			lock (hostMap)
			{
				if (!hostMap.TryGetValue(uri.Host, out baseUrl))
					return null;
			}
			return baseUrl.TrimEnd('/') + uri.PathAndQuery;
		}
	}
}
