// Stand-in for the game's HTTP server: listener, API routing, response envelope and the download files (own code).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
	// An API error: sent as the envelope's code / code_message, the client shows it and runs its failed callback.
	public class ApiException : Exception
	{
		public uint Code { get; private set; }
		public uint Status { get; private set; }
		public ApiException(uint code, string message, uint status = 0) : base(message) { Code = code; Status = status; }
	}

	// One POSTed API call as a handler sees it.
	public class ApiRequest
	{
		public string Api;
		public Dictionary<string, string> Form = new Dictionary<string, string>();
		public string BaseUrl;          // "http://host:port" as the client reached us
		public GameServerHost Host;

		public string Str(string key, string def = "") { string v; return Form.TryGetValue(key, out v) ? v : def; }
		public bool Has(string key) { return Form.ContainsKey(key); }
		public long Long(string key, long def = 0) { long v; return long.TryParse(Str(key), out v) ? v : def; }
		public int Int(string key, int def = 0) { return (int)Long(key, def); }
		public ulong ULong(string key, ulong def = 0) { ulong v; return ulong.TryParse(Str(key), out v) ? v : def; }

		// The calling user, from usr_user_id (the ulh login hash is checked at user/login, h is not). An id this
		// server has never seen (a client saved against an earlier run) is taken on as a returning player.
		public ServerUser User
		{
			get
			{
				ulong id = ULong("usr_user_id");
				if (id == 0) throw new ApiException(1001, "ServerUser not found.");
				return Host.State.FindUser(id) ?? Host.State.AdoptUser(id, Str("ulh"));
			}
		}
	}

	public delegate JsonNode ApiHandler(ApiRequest req);

	public class GameServerHost
	{
		public ServerState State { get; private set; }
		public MasterData Master { get; private set; }
		public string DataDir { get; private set; }
		// Sent as the envelope's master_version; a client holding another version is sent every file.
		public uint MasterVersion { get; set; }
		// Maintenance, raised and ended by a test or a line typed on the server's standard input (Program.cs).
		public uint Maintenance { get; set; }
		public int Port { get; private set; }
		public Action<string> Log { get; set; }
		public readonly Dictionary<string, ApiHandler> Handlers = new Dictionary<string, ApiHandler>();
		// Every API call received, in order ("user/regist", ...), for tests.
		public readonly List<string> Calls = new List<string>();

		private HttpListener listener;

		public GameServerHost(string dataDir)
		{
			DataDir = Path.GetFullPath(dataDir);
			Master = new MasterData(Path.Combine(DataDir, "master"));
			State = new ServerState(this);
			MasterVersion = 1;
			Routes.RegisterAll(this);
		}

		public int Start(int port)
		{
			for (int attempt = 0; ; attempt++)
			{
				int p = port != 0 ? port : FreePort();
				var l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + p + "/");
				try
				{
					l.Start();
				}
				catch (HttpListenerException)
				{
					l.Close();
					if (port != 0 || attempt > 10) throw;
					continue;
				}
				listener = l;
				Port = p;
				break;
			}
			Task.Run(AcceptLoop);
			return Port;
		}

		public void Stop()
		{
			var l = listener;
			listener = null;
			if (l != null)
			{
				try { l.Stop(); l.Close(); } catch (Exception) { }
			}
		}

		static int FreePort()
		{
			var t = new TcpListener(IPAddress.Loopback, 0);
			t.Start();
			int p = ((IPEndPoint)t.LocalEndpoint).Port;
			t.Stop();
			return p;
		}

		async Task AcceptLoop()
		{
			var l = listener;
			while (l != null && l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await l.GetContextAsync(); }
				catch (Exception) { break; }
				_ = Task.Run(() => Serve(ctx));
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			try
			{
				string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/');
				int dl = path.LastIndexOf("download/", StringComparison.Ordinal);
				if (ctx.Request.HttpMethod == "GET" && dl >= 0 && !IsApi(path))
				{
					ServeFile(ctx, path.Substring(dl + "download/".Length));
					return;
				}
				var req = new ApiRequest { Host = this, Api = ApiName(path) };
				req.BaseUrl = "http://" + (ctx.Request.Headers["Host"] ?? ("127.0.0.1:" + Port));
				ReadForm(ctx.Request, req.Form);
				foreach (string k in ctx.Request.QueryString.AllKeys)
				{
					if (k != null && !req.Form.ContainsKey(k)) req.Form[k] = ctx.Request.QueryString[k];
				}
				string body = Handle(req);
				Write(ctx, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(body));
			}
			catch (Exception ex)
			{
				if (Log != null) Log("GameServer error: " + ex);
				try { Write(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message)); } catch (Exception) { }
			}
		}

		bool IsApi(string path) { return Handlers.ContainsKey(ApiName(path)); }

		// The API is the path; a prefix before a known api name (e.g. "game/user/login") is skipped.
		string ApiName(string path)
		{
			path = path.Trim('/');
			string p = path;
			while (true)
			{
				if (Handlers.ContainsKey(p)) return p;
				int slash = p.IndexOf('/');
				if (slash < 0) return path;
				p = p.Substring(slash + 1);
			}
		}

		// Runs one API call and returns the envelope as JSON text.
		public string Handle(ApiRequest req)
		{
			uint code = 0, status = 0;
			string message = "", debug = "";
			JsonNode result = null;
			byte downloadFlag = 0;
			lock (State)
			{
				Calls.Add(req.Api);
				if (Log != null) Log("API " + req.Api + " " + FormText(req.Form));
				ApiHandler handler;
				if (Maintenance != 0)
				{
					// the Maintenance scene's text and banners (it needs one: it centres the first)
					result = new JsonObject
					{
						["text"] = "Under maintenance.",
						["maintenance_banner_list"] = new JsonArray(new JsonObject
						{
							["link_url"] = req.BaseUrl + "/event/1_story/home", ["image_url"] = req.BaseUrl + "/download/common/banner/gacha_1.png", ["tapjoy_name"] = "maintenance",
							["start_date"] = Shapes.Date(DateTime.Now.AddDays(-1)), ["end_date"] = Shapes.Date(DateTime.Now.AddDays(1)),
						}),
					};
				}
				else if (!Handlers.TryGetValue(req.Api, out handler))
				{
					code = 404;
					message = "Unknown API: " + req.Api;
				}
				else
				{
					try
					{
						// A user whose data is older than MasterVersion is sent to re-download (outside download/*).
						ServerUser caller = State.FindUser(req.ULong("usr_user_id"));
						if (caller != null && caller.MasterVersion != MasterVersion && !req.Api.StartsWith("download/", StringComparison.Ordinal)) downloadFlag = 1;
						else result = handler(req);
					}
					catch (ApiException ex)
					{
						code = ex.Code;
						status = ex.Status;
						message = ex.Message;
					}
					catch (Exception ex)
					{
						code = 500;
						message = "Server error.";
						debug = ex.Message;
						if (Log != null) Log("GameServer error in " + req.Api + ": " + ex);
					}
				}
			}
			var env = new JsonObject
			{
				["code"] = code,
				["code_message"] = message,
				["code_status"] = status,
				["master_version"] = MasterVersion,
				["maintenance"] = Maintenance,
				["download_flag"] = downloadFlag,
				["debug_error_text"] = debug,
				["result"] = result ?? new JsonObject(),
			};
			return env.ToJsonString();
		}

		static string FormText(Dictionary<string, string> form)
		{
			var sb = new StringBuilder();
			foreach (var kv in form)
			{
				if (kv.Key == "h" || kv.Key == "ulh") continue;
				sb.Append(kv.Key).Append('=').Append(kv.Value).Append(' ');
			}
			return sb.ToString();
		}

		static void ReadForm(HttpListenerRequest r, Dictionary<string, string> form)
		{
			if (!r.HasEntityBody) return;
			string body;
			using (var sr = new StreamReader(r.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
			string ct = r.ContentType ?? "";
			if (ct.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
			{
				ReadMultipart(ct, body, form);
				return;
			}
			foreach (string pair in body.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string k = eq < 0 ? pair : pair.Substring(0, eq);
				string v = eq < 0 ? "" : pair.Substring(eq + 1);
				form[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
			}
		}

		static void ReadMultipart(string contentType, string body, Dictionary<string, string> form)
		{
			int b = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (b < 0) return;
			string boundary = "--" + contentType.Substring(b + 9).Trim('"', ' ');
			foreach (string part in body.Split(new[] { boundary }, StringSplitOptions.None))
			{
				int headEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				if (headEnd < 0) continue;
				string head = part.Substring(0, headEnd);
				int n = head.IndexOf("name=\"", StringComparison.Ordinal);
				if (n < 0) continue;
				int nEnd = head.IndexOf('"', n + 6);
				string name = head.Substring(n + 6, nEnd - n - 6);
				string value = part.Substring(headEnd + 4);
				if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
				form[name] = value;
			}
		}

		// GET download/<os or common>/<file>: masters live in data/master, the rest under data/<folder>.
		void ServeFile(HttpListenerContext ctx, string rel)
		{
			foreach (string prefix in new[] { "common/", "and/", "ios/" })
			{
				if (rel.StartsWith(prefix, StringComparison.Ordinal)) { rel = rel.Substring(prefix.Length); break; }
			}
			string file = SafePath(rel);
			if (file == null || !File.Exists(file)) file = SafePath("master/" + rel);
			if (file == null || !File.Exists(file)) file = SafePath("art/" + rel);
			if (file == null || !File.Exists(file))
			{
				Write(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
				return;
			}
			if (Log != null) Log("GET download/" + rel);
			Write(ctx, 200, "application/octet-stream", File.ReadAllBytes(file));
		}

		string SafePath(string rel)
		{
			string full = Path.GetFullPath(Path.Combine(DataDir, rel));
			return full.StartsWith(DataDir + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
		}

		static void Write(HttpListenerContext ctx, int status, string type, byte[] bytes)
		{
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = type;
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.OutputStream.Close();
		}

		// The download list: every master (cd 1), text (cd 4) and story file (cd 2, saved as is).
		public JsonArray DownloadList(string baseUrl)
		{
			var list = new JsonArray();
			AddFiles(list, baseUrl, "master", 1, "");
			AddFiles(list, baseUrl, "text", 4, "text/");
			AddFiles(list, baseUrl, "story", 2, "story/");
			AddArt(list, baseUrl);
			return list;
		}

		// The art's placeholders (data/art/<path as the client stores it>, empty files): cd 2, saved as is.
		void AddArt(JsonArray list, string baseUrl)
		{
			string dir = Path.Combine(DataDir, "art");
			if (!Directory.Exists(dir)) return;
			var files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
			files.Sort(StringComparer.Ordinal);
			foreach (string f in files)
			{
				string rel = Path.GetRelativePath(dir, f).Replace(Path.DirectorySeparatorChar, '/');
				list.Add(new JsonObject
				{
					["download_cd"] = 2,
					["download_url"] = baseUrl + "/download/common/" + string.Join("/", Array.ConvertAll(rel.Split('/'), Uri.EscapeDataString)),
				});
			}
		}

		void AddFiles(JsonArray list, string baseUrl, string folder, int cd, string urlFolder)
		{
			string dir = Path.Combine(DataDir, folder);
			if (!Directory.Exists(dir)) return;
			var files = new List<string>(Directory.GetFiles(dir));
			files.Sort(StringComparer.Ordinal);
			foreach (string f in files)
			{
				string name = Path.GetFileName(f);
				if (name.StartsWith(".")) continue;
				list.Add(new JsonObject
				{
					["download_cd"] = cd,
					["download_url"] = baseUrl + "/download/common/" + urlFolder + Uri.EscapeDataString(name),
				});
			}
		}
	}
}
