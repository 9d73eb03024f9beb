// Stand-in for the game's servers (the update/asset-bundle server and the cloud-save server): an HTTP listener on 127.0.0.1 that serves a folder of update files and keeps the saves that players post, by player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine.StandIn
{
	/// <summary>
	/// GET reads a file of the update folder (the URL path is the path in the folder). POST answers the
	/// cloud-save calls: saveData.php keeps a player's save and answers the player's user id; getInfo.php
	/// answers "userId,facebookId,email,gameCenterId,gameServicesId,score,levelId,lastModified" (empty when
	/// the player has no save); getData.php answers the saved bytes as application/octet-stream;
	/// getFBProgress.php answers one "facebookId:levelId" line per listed player that has a save.
	/// Saves live as long as this object; with a save folder they are also kept there, one pair of files
	/// per player, and read back when the server is made.
	/// </summary>
	public class GameServer
	{
		const string SavePath = "/sc/saveData.php";
		const string InfoPath = "/sc/getInfo.php";
		const string DataPath = "/sc/getData.php";
		const string ProgressPath = "/sc/getFBProgress.php";

		static GameServer listening;

		/// <summary>The folder of update files that GET serves.</summary>
		public readonly string folder;
		readonly string saveFolder;
		readonly List<Player> players = new List<Player>();
		HttpListener listener;
		int port;

		class Player
		{
			internal int userId;
			internal string facebookId = "";
			internal string facebookEmail = "";
			internal string gameCenterId = "";
			internal string gameServicesId = "";
			internal int score;
			internal int levelId;
			internal DateTime lastModified;
			internal byte[] data;

			internal string Info()
			{
				return string.Join(",", new string[] { userId.ToString(), facebookId, facebookEmail, gameCenterId, gameServicesId, score.ToString(), levelId.ToString(), lastModified.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) });
			}
		}

		/// <summary>A server of the update files in folder; saves kept in saveFolder too when it is not null.</summary>
		public GameServer(string folder, string saveFolder)
		{
			this.folder = Path.GetFullPath(folder);
			this.saveFolder = saveFolder;
			if (saveFolder != null && Directory.Exists(saveFolder))
			{
				foreach (string file in Directory.GetFiles(saveFolder, "*.info"))
				{
					Player p = Parse(File.ReadAllText(file).Trim());
					string dataFile = Path.ChangeExtension(file, ".dat");
					if (p != null && File.Exists(dataFile))
						p.data = File.ReadAllBytes(dataFile);
					if (p != null)
						players.Add(p);
				}
			}
		}

		/// <summary>The server's address, "http://127.0.0.1:PORT" (no slash at the end); null until started.</summary>
		public string baseUrl
		{
			get { return listener == null ? null : "http://127.0.0.1:" + port; }
		}

		/// <summary>Listens on a free port, unless it is listening already; another server of this process stops listening.</summary>
		public void Start()
		{
			if (listener != null)
				return;
			if (listening != null)
				listening.Stop();
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			listening = this;
			HttpListener current = listener;
			Thread worker = new Thread(() => Serve(current));
			worker.IsBackground = true;
			worker.Start();
			Console.Out.WriteLine("[server] listening on " + baseUrl + ", serving " + folder + (saveFolder != null ? ", saves in " + saveFolder : ""));
		}

		/// <summary>Stops listening; the saves stay for the next Start.</summary>
		public void Stop()
		{
			if (listener == null)
				return;
			listener.Close();
			listener = null;
			if (listening == this)
				listening = null;
		}

		void Serve(HttpListener l)
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = l.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Answer(context);
				}
				catch (Exception e)
				{
					Console.Out.WriteLine("[server] " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " failed: " + e.Message);
					try
					{
						Reply(context.Response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
					}
					catch (Exception)
					{
					}
				}
			}
		}

		void Answer(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
			if (request.HttpMethod == "GET")
			{
				string file = Path.GetFullPath(Path.Combine(folder, path.TrimStart('/')));
				if (!file.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(file))
				{
					Console.Out.WriteLine("[server] GET " + path + ": 404");
					Reply(context.Response, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
					return;
				}
				byte[] bytes = File.ReadAllBytes(file);
				Console.Out.WriteLine("[server] GET " + path + ": " + bytes.Length + " bytes");
				Reply(context.Response, 200, file.EndsWith(".txt") ? "text/plain" : "application/octet-stream", bytes);
				return;
			}
			if (request.HttpMethod != "POST")
			{
				Reply(context.Response, 405, "text/plain", Encoding.UTF8.GetBytes("Method Not Allowed"));
				return;
			}
			MemoryStream body = new MemoryStream();
			request.InputStream.CopyTo(body);
			Dictionary<string, byte[]> form = ReadForm(request.ContentType, body.ToArray());
			string answer;
			lock (players)
			{
				switch (path)
				{
					case SavePath:
						answer = Save(form);
						break;
					case InfoPath:
						answer = Info(form);
						break;
					case DataPath:
						Player p = Owner(form);
						if (p == null || p.data == null)
						{
							Console.Out.WriteLine("[server] POST " + path + ": no save for user " + Field(form, "UserID"));
							Reply(context.Response, 404, "text/plain", Encoding.UTF8.GetBytes("no saved game"));
							return;
						}
						Console.Out.WriteLine("[server] POST " + path + ": user " + p.userId + ", " + p.data.Length + " bytes");
						Reply(context.Response, 200, "application/octet-stream", p.data);
						return;
					case ProgressPath:
						answer = Progress(form);
						break;
					default:
						Console.Out.WriteLine("[server] POST " + path + ": 404");
						Reply(context.Response, 404, "text/plain", Encoding.UTF8.GetBytes("Not Found"));
						return;
				}
			}
			Console.Out.WriteLine("[server] POST " + path + ": " + (answer.Length == 0 ? "(empty)" : answer.TrimEnd('\n').Replace("\n", " | ")));
			Reply(context.Response, 200, "text/plain", Encoding.UTF8.GetBytes(answer));
		}

		/// <summary>Keeps the posted save under the player of the given ids (a new user id for a new player) and answers the user id.</summary>
		string Save(Dictionary<string, byte[]> form)
		{
			string fb = Field(form, "FacebookID"), gc = Field(form, "GameCenterID"), gs = Field(form, "GameServicesID");
			if (fb.Length == 0 && gc.Length == 0 && gs.Length == 0)
				return "no player id given";
			Player p = Find(fb, gc, gs);
			if (p == null)
			{
				p = new Player();
				foreach (Player other in players)
					p.userId = Math.Max(p.userId, other.userId);
				p.userId++;
				players.Add(p);
			}
			if (fb.Length > 0)
				p.facebookId = fb;
			if (Field(form, "FacebookEmail").Length > 0)
				p.facebookEmail = Field(form, "FacebookEmail");
			if (gc.Length > 0)
				p.gameCenterId = gc;
			if (gs.Length > 0)
				p.gameServicesId = gs;
			p.score = Number(Field(form, "Score"));
			p.levelId = Number(Field(form, "LevelID"));
			p.lastModified = DateTime.Now;
			byte[] data;
			if (form.TryGetValue("gameSaveData", out data))
				p.data = data;
			if (saveFolder != null)
			{
				Directory.CreateDirectory(saveFolder);
				File.WriteAllText(Path.Combine(saveFolder, "player-" + p.userId + ".info"), p.Info() + "\n");
				if (p.data != null)
					File.WriteAllBytes(Path.Combine(saveFolder, "player-" + p.userId + ".dat"), p.data);
			}
			return p.userId.ToString();
		}

		string Info(Dictionary<string, byte[]> form)
		{
			Player p;
			int userId = Number(Field(form, "UserID"));
			if (userId != 0)
				p = players.Find(x => x.userId == userId);
			else
				p = Find(Field(form, "FacebookID"), "", Field(form, "GameServicesID"));
			return p == null ? "" : p.Info();
		}

		/// <summary>The player of the posted UserID, when the posted Facebook or game services id (if any) is theirs.</summary>
		Player Owner(Dictionary<string, byte[]> form)
		{
			int userId = Number(Field(form, "UserID"));
			Player p = players.Find(x => x.userId == userId);
			if (p == null)
				return null;
			string fb = Field(form, "FacebookID"), gs = Field(form, "GameServicesID");
			if ((fb.Length > 0 && fb != p.facebookId) || (gs.Length > 0 && gs != p.gameServicesId))
				return null;
			return p;
		}

		string Progress(Dictionary<string, byte[]> form)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string id in Field(form, "FacebookID").Split(','))
			{
				Player p = id.Trim().Length == 0 ? null : players.Find(x => x.facebookId == id.Trim());
				if (p != null)
					sb.Append(p.facebookId).Append(':').Append(p.levelId).Append('\n');
			}
			return sb.ToString();
		}

		Player Find(string facebookId, string gameCenterId, string gameServicesId)
		{
			foreach (Player p in players)
			{
				if ((facebookId.Length > 0 && p.facebookId == facebookId) || (gameCenterId.Length > 0 && p.gameCenterId == gameCenterId) || (gameServicesId.Length > 0 && p.gameServicesId == gameServicesId))
					return p;
			}
			return null;
		}

		static Player Parse(string info)
		{
			string[] f = info.Split(',');
			if (f.Length < 8)
				return null;
			Player p = new Player();
			p.userId = Number(f[0]);
			p.facebookId = f[1];
			p.facebookEmail = f[2];
			p.gameCenterId = f[3];
			p.gameServicesId = f[4];
			p.score = Number(f[5]);
			p.levelId = Number(f[6]);
			DateTime.TryParse(f[7], CultureInfo.InvariantCulture, DateTimeStyles.None, out p.lastModified);
			return p;
		}

		static int Number(string text)
		{
			int n;
			return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
		}

		static string Field(Dictionary<string, byte[]> form, string name)
		{
			byte[] value;
			return form.TryGetValue(name, out value) ? Encoding.UTF8.GetString(value).Trim() : "";
		}

		/// <summary>The fields of a URL-encoded or multipart form.</summary>
		static Dictionary<string, byte[]> ReadForm(string contentType, byte[] body)
		{
			Dictionary<string, byte[]> form = new Dictionary<string, byte[]>();
			contentType = contentType ?? "";
			int b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (!contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) || b < 0)
			{
				foreach (string pair in Encoding.UTF8.GetString(body).Split('&'))
				{
					int eq = pair.IndexOf('=');
					if (eq > 0)
						form[Unescape(pair.Substring(0, eq))] = Encoding.UTF8.GetBytes(Unescape(pair.Substring(eq + 1)));
				}
				return form;
			}
			string boundary = contentType.Substring(b + 9).Trim().Trim('"');
			byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
			int start = IndexOf(body, delimiter, 0);
			while (start >= 0)
			{
				int partStart = start + delimiter.Length;
				if (partStart + 1 < body.Length && body[partStart] == '-' && body[partStart + 1] == '-')
					break;
				partStart += 2;
				int next = IndexOf(body, delimiter, partStart);
				if (next < 0)
					break;
				int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
				if (headerEnd < 0 || headerEnd > next)
					break;
				string headers = Encoding.UTF8.GetString(body, partStart, headerEnd - partStart);
				int n = headers.IndexOf("name=\"", StringComparison.OrdinalIgnoreCase);
				if (n >= 0)
				{
					string name = headers.Substring(n + 6, headers.IndexOf('"', n + 6) - n - 6);
					int valueStart = headerEnd + 4;
					int valueEnd = next - 2;
					byte[] value = new byte[Math.Max(0, valueEnd - valueStart)];
					Array.Copy(body, valueStart, value, 0, value.Length);
					form[name] = value;
				}
				start = next;
			}
			return form;
		}

		static string Unescape(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			for (int i = from; i <= data.Length - pattern.Length; i++)
			{
				int k = 0;
				while (k < pattern.Length && data[i + k] == pattern[k])
					k++;
				if (k == pattern.Length)
					return i;
			}
			return -1;
		}

		static void Reply(HttpListenerResponse response, int status, string contentType, byte[] bytes)
		{
			response.StatusCode = status;
			response.ContentType = contentType;
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.OutputStream.Close();
		}
	}
}
