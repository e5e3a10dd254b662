// Stand-in for the game's server: accounts, user data, flappy models, notifications, feedback, reports and an api/ store, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
	public class Profile { public int profile_id; public string username, nickname, created_at, updated_at; public int transaction_id; }
	public class Result { public int transaction_id; public string username; public int character_level_id, stage_level_id, score, tap_count; public string created_at, updated_at; }
	public class Voucher
	{
		public int voucher_id; public bool exchanged; public string model_name; public int amount;
		public string level_field_name = ""; public int level_id; public string reason_name; public int reason_id;
		public string username; public int transaction_id; public string created_at, updated_at;
	}
	// One broadcast or message as written in the notifications file; a message with username "*" goes to every user.
	public class Note { public int id; public string username, title, body, label_text, created_at, updated_at; }
	class NoteFile { public List<Note> broadcast_box = new List<Note>(); public List<Note> message_box = new List<Note>(); }

	public class StandInServer
	{
		static readonly JsonSerializerOptions Json = new JsonSerializerOptions {
			IncludeFields = true, PropertyNameCaseInsensitive = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		const string Success = "{\"status\":\"success\"}", Failure = "{\"status\":\"failure\"}";

		public Dictionary<string, string> Users = new Dictionary<string, string>();          // username -> password
		public Dictionary<string, string> Sessions = new Dictionary<string, string>();       // session id -> username
		public Dictionary<string, Dictionary<string, string>> UserData = new Dictionary<string, Dictionary<string, string>>(); // last save's fields
		public Dictionary<string, Profile> Profiles = new Dictionary<string, Profile>();
		public List<Result> Results = new List<Result>();
		public List<Voucher> Vouchers = new List<Voucher>();
		public List<(string username, string key)> Logs = new List<(string, string)>();
		public HashSet<(string username, int character_level_id)> Discoveries = new HashSet<(string, int)>();
		public List<Note> Broadcasts = new List<Note>();
		public List<Note> Messages = new List<Note>();
		public List<(string username, int broadcast_id)> BroadcastReads = new List<(string, int)>();
		public Dictionary<(string username, int id), Dictionary<string, string>> MessageUpdates = new Dictionary<(string, int), Dictionary<string, string>>();
		public List<Dictionary<string, string>> Feedback = new List<Dictionary<string, string>>();
		public List<Dictionary<string, string>> Reports = new List<Dictionary<string, string>>();
		public Dictionary<string, string> Documents = new Dictionary<string, string>();   // api/ path -> JSON text

		public readonly int Port;
		public string Url => "http://127.0.0.1:" + Port + "/";
		readonly HttpListener listener = new HttpListener();
		readonly object sync = new object();
		int nextId = 1;

		public StandInServer(int port, string notificationsPath = null)
		{
			Port = port;
			notificationsPath ??= Path.Combine(AppContext.BaseDirectory, "notifications.json");
			if (File.Exists(notificationsPath)) {
				var file = JsonSerializer.Deserialize<NoteFile>(File.ReadAllText(notificationsPath), Json);
				Broadcasts = file.broadcast_box ?? Broadcasts;
				Messages = file.message_box ?? Messages;
			}
			listener.Prefixes.Add(Url);
		}

		public static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public void Start()
		{
			listener.Start();
			new Thread(() => {
				while (listener.IsListening) {
					HttpListenerContext ctx;
					try { ctx = listener.GetContext(); } catch { return; }
					ThreadPool.QueueUserWorkItem(_ => { try { Serve(ctx); } catch (Exception) { } });   // a request cut off by Stop is dropped
				}
			}) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			try { listener.Stop(); listener.Close(); } catch { }
		}

		void Serve(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			string path = req.Url.AbsolutePath.TrimStart('/');
			string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
			bool isJson = (req.ContentType ?? "").StartsWith("application/json");
			var form = isJson ? new Dictionary<string, string>() : ParseForm(body);
			int status = 200; string reply; string cookie = null;
			try {
				lock (sync) reply = Handle(req.HttpMethod, path, form, body, req.Cookies["sessionid"]?.Value, ref status, ref cookie);
			} catch (Exception e) {
				status = 500; reply = Failure; Console.WriteLine("error: " + e.Message);
			}
			string fields = isJson ? body : string.Join("&", form.Select(kv => kv.Key + "=" + kv.Value));
			Console.WriteLine(req.HttpMethod + " /" + path + " " + Cut(fields) + " -> " + status + " " + Cut(reply));
			var res = ctx.Response;
			res.StatusCode = status;
			res.ContentType = "application/json; charset=utf-8";
			if (cookie != null) res.AppendHeader("Set-Cookie", "sessionid=" + cookie + "; Path=/");
			byte[] data = Encoding.UTF8.GetBytes(reply);
			try { res.ContentLength64 = data.Length; res.OutputStream.Write(data, 0, data.Length); res.Close(); } catch { }
		}

		static string Cut(string s) => s.Length > 300 ? s.Substring(0, 300) + "..." : s;

		// The game form-encodes its key=value& pairs, so each key and value is decoded ('+' as a space).
		static Dictionary<string, string> ParseForm(string body)
		{
			var form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&')) {
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				if (eq < 0) form[WebUtility.UrlDecode(pair)] = "";
				else form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}

		static string Now() => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
		static string Ser(object o) => JsonSerializer.Serialize(o, Json);
		static string Get(Dictionary<string, string> f, string key) => f.TryGetValue(key, out var v) ? v : "";
		static int Int(Dictionary<string, string> f, string key) => int.TryParse(Get(f, key), out int n) ? n : 0;
		static bool Bool(string v) => v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);

		string Handle(string method, string path, Dictionary<string, string> form, string body, string session, ref int status, ref string cookie)
		{
			string user = Get(form, "username");
			string[] parts = path.TrimEnd('/').Split('/');
			switch (parts[0]) {
			case "user_registration_formless":
				if (user == "" || Users.ContainsKey(user)) return Failure;
				Users[user] = Get(form, "password");
				return Success;
			case "user_login_formless":
				if (!Users.TryGetValue(user, out var password) || password != Get(form, "password")) return Failure;
				cookie = Guid.NewGuid().ToString("N");
				Sessions[cookie] = user;
				return Success;
			case "user_data_save":
			case "user_data_load":
				if (session == null || !Sessions.TryGetValue(session, out var owner)) return Failure;
				if (parts[0] == "user_data_save") { UserData[owner] = form; return Success; }
				return UserData.TryGetValue(owner, out var saved) ? Get(saved, "contents") : "{}";
			case "get_users":
				return Ser(Users.Keys.Select(u => new Dictionary<string, string> { ["username"] = u }));
			case "flappy":
				if (parts.Length == 2) return Flappy(parts[1], Get(form, "operation"), user, form, ref status);
				break;
			case "notification":
				return Ser(new Dictionary<string, object> {
					["broadcast_box"] = Broadcasts.Select(n => Box(n, user, form, false)).ToList(),
					["message_box"] = Messages.Where(n => n.username == "*" || n.username == user).Select(n => Box(n, user, form, true)).ToList() });
			case "broadcast_box_history":
				BroadcastReads.Add((user, Int(form, "broad_cast_box_id")));
				return Success;
			case "message_box":
				MessageUpdates[(user, Int(form, "id"))] = form;
				return Success;
			case "send_feedback":
				Feedback.Add(form);
				return Success;
			case "report":
				Reports.Add(form);
				return Success;
			case "api":
				if (path.TrimEnd('/') == "api/login") return Success;
				if (method == "POST" || method == "PUT") { Documents[path] = body; return body; }
				if (method == "DELETE") { Documents.Remove(path); return Success; }
				if (Documents.TryGetValue(path, out var doc)) return doc;
				status = 404;
				return Failure;
			}
			status = 404;
			return Failure;
		}

		Dictionary<string, object> Box(Note n, string user, Dictionary<string, string> form, bool message)
		{
			var box = new Dictionary<string, object> {
				["id"] = n.id,
				["contents"] = Ser(new Dictionary<string, string> { ["title"] = n.title, ["body"] = n.body }),
				["label_text"] = n.label_text ?? n.body,
				["application_name"] = Get(form, "application_name"),
				["username"] = message ? user : "",
				["language_code"] = Get(form, "language_code"),
				["created_at"] = n.created_at ?? "",
				["updated_at"] = n.updated_at ?? n.created_at ?? "" };
			if (message) {
				MessageUpdates.TryGetValue((user, n.id), out var upd);
				box["read"] = upd != null && Bool(Get(upd, "read"));
				box["like"] = upd != null && Bool(Get(upd, "like"));
				if (upd != null) box["updated_at"] = Get(upd, "updated_at") == "" ? box["updated_at"] : Get(upd, "updated_at");
			}
			return box;
		}

		// Rewards by the client's FlappyMedal thresholds, best first.
		static string Reward(int score) =>
			score >= 1000 ? "FlappyPlatinum" : score >= 100 ? "FlappyGold" : score >= 30 ? "FlappySilver" : score >= 10 ? "FlappyBronze" : "FlappyFish";

		string Flappy(string model, string op, string user, Dictionary<string, string> form, ref int status)
		{
			var mine = Vouchers.Where(v => v.username == user).ToList();
			switch (model + " " + op) {
			case "FlappyProfile get":
				if (!Profiles.TryGetValue(user, out var profile)) {
					int pid = nextId++;
					Profiles[user] = profile = new Profile { profile_id = pid, transaction_id = pid, username = user, nickname = "Player " + pid, created_at = Now(), updated_at = Now() };
				}
				return Ser(new[] { profile });
			case "FlappyResult submit":
				var result = new Result {
					transaction_id = nextId++, username = user, character_level_id = Int(form, "character_level_id"),
					stage_level_id = Int(form, "stage_level_id"), score = Int(form, "score"), tap_count = Int(form, "tap_count"),
					created_at = Now(), updated_at = Now() };
				Results.Add(result);
				if (result.score >= 1) {
					int vid = nextId++;
					Vouchers.Add(new Voucher {
						voucher_id = vid, transaction_id = vid, model_name = Reward(result.score), amount = 1,
						reason_name = "score " + result.score, reason_id = result.transaction_id, username = user,
						created_at = Now(), updated_at = Now() });
				}
				return Ser(new[] { result });
			case "FlappyVoucher get":
				if (form.ContainsKey("exchanged")) mine = mine.Where(v => v.exchanged == Bool(form["exchanged"])).ToList();
				return Ser(mine);
			case "FlappyVoucher exchange_all":
				mine = mine.Where(v => !v.exchanged).ToList();
				foreach (var v in mine) { v.exchanged = true; v.updated_at = Now(); }
				return Ser(mine);
			case "FlappyStatus get":
				int Sum(string name) => mine.Where(v => v.exchanged && v.model_name == name).Sum(v => v.amount);
				return Ser(new[] { new Dictionary<string, object> {
					["username"] = user, ["fish_amount"] = Sum("FlappyFish"), ["bronze_amount"] = Sum("FlappyBronze"),
					["silver_amount"] = Sum("FlappySilver"), ["gold_amount"] = Sum("FlappyGold"), ["plemium_amount"] = Sum("FlappyPlatinum") } });
			case "FlappyBadge get":
				return Ser(new[] { new Dictionary<string, object> { ["model_name"] = "FlappyVoucher", ["count"] = mine.Count(v => !v.exchanged) } });
			case "FlappyLog log":
				Logs.Add((user, Get(form, "key")));
				return "[]";
			case "FlappyDiscovery check":
				int level = Int(form, "character_level_id");
				return Ser(new[] { new Dictionary<string, object> { ["discovered"] = Discoveries.Add((user, level)), ["character_level_id"] = level } });
			}
			status = 404;
			return Failure;
		}
	}
}
