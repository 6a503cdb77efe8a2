// Stand-in for the online game server that the Quaravel SDK calls: plain HTTP on 127.0.0.1 only, state in memory and,
// when given a file, kept there as JSON (loaded at construction, written after each change), every answer computed
// from what was stored (users, tokens, achievements, scores) or checked (MACs, purchase signatures).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;
using Quaravel;

namespace StandIn.Server
{
	public class QuaravelStandInServer : IDisposable
	{
		private const string MacHeader = "X-Quaravel-Mac";
		private const int TokenLifetimeSeconds = 30 * 24 * 3600;
		private static readonly string[] Views = { "global", "dailyGlobal", "weeklyGlobal", "contacts", "weeklyContacts", "dailyContacts" };

		private class User
		{
			public long Id;
			public string Login;
			public string Md5;
			public string Hash;
			public long FirstConnection;
			public long LastConnection;
			public HashSet<int> Achievements = new HashSet<int>();
		}

		private class Token
		{
			[JsonIgnore]
			public User User;
			public string Login;
			public string Access;
			public string Refresh;
			public DateTime Expires;
		}

		private class Score
		{
			[JsonIgnore]
			public User User;
			public string Login;
			public long Primary;
			public long Secondary;
			public DateTime Time;
		}

		// What the state file holds; tokens and scores name their user by login.
		private class State
		{
			public long LastUserId;
			public List<User> Users;
			public List<Token> Tokens;
			public Dictionary<string, List<Score>> Boards;
		}

		private static readonly JsonSerializerOptions FileOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		private readonly object _lock = new object();
		private readonly string _secret;
		private readonly string _stateFile;
		private readonly Dictionary<string, User> _users = new Dictionary<string, User>();
		private readonly Dictionary<string, Token> _accessTokens = new Dictionary<string, Token>();
		private readonly Dictionary<string, Token> _refreshTokens = new Dictionary<string, Token>();
		private readonly Dictionary<string, List<Score>> _boards = new Dictionary<string, List<Score>>();
		private readonly HashSet<string> _lowerIsBetter = new HashSet<string>();
		private readonly HashSet<string> _nonces = new HashSet<string>();
		private long _lastUserId = 1000;
		private HttpListener _listener;

		/// <param name="stateFile">Where the state is kept across runs; null keeps it in memory only.</param>
		public QuaravelStandInServer(string stateFile = null)
		{
			_stateFile = stateFile;
			if (stateFile != null && File.Exists(stateFile))
			{
				State state = JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile), FileOptions);
				_lastUserId = state.LastUserId;
				foreach (User user in state.Users)
				{
					_users.Add(user.Login, user);
				}
				foreach (Token token in state.Tokens)
				{
					token.User = _users[token.Login];
					_accessTokens.Add(token.Access, token);
					_refreshTokens.Add(token.Refresh, token);
				}
				foreach (var board in state.Boards)
				{
					board.Value.ForEach(x => x.User = _users[x.Login]);
					_boards.Add(board.Key, board.Value);
				}
			}
			JsonNode settings = LoadResource("SoldeNoSettings");
			_secret = Text(settings?["ApplicationKey"]);
			JsonObject boards = LoadResource("QuaravelLeaderboardSettings") as JsonObject;
			if (boards != null)
			{
				foreach (var board in boards)
				{
					LeaderboardComparatorType order;
					if (Enum.TryParse(Text(board.Value?["sort"]), true, out order) && order == LeaderboardComparatorType.LowerIsBetter)
					{
						_lowerIsBetter.Add(board.Key);
					}
				}
			}
		}

		public int Port { get; private set; }

		/// <summary>"127.0.0.1:PORT", the form HostConfiguration.Host takes (with UriScheme "http").</summary>
		public string Host { get { return "127.0.0.1:" + Port; } }

		public string BaseUrl { get { return "http://" + Host; } }

		/// <summary>Binds a free loopback port; after Stop, binds the same port again and keeps the stored state.</summary>
		public void Start()
		{
			if (_listener != null)
			{
				return;
			}
			for (int attempt = 0; ; attempt++)
			{
				int port = Port;
				if (port == 0)
				{
					var probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					port = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
				}
				var listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException) when (attempt < 10)
				{
					listener.Close();
					Thread.Sleep(50);
					continue;
				}
				Port = port;
				_listener = listener;
				break;
			}
			HttpListener bound = _listener;
			var thread = new Thread(() => Loop(bound)) { IsBackground = true, Name = "QuaravelStandInServer" };
			thread.Start();
		}

		public void Stop()
		{
			HttpListener listener = _listener;
			_listener = null;
			listener?.Close();
		}

		public void Dispose()
		{
			Stop();
		}

		private void Loop(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		private void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			string rawUrl = request.RawUrl ?? "/";
			int queryAt = rawUrl.IndexOf('?');
			string path = (queryAt < 0 ? rawUrl : rawUrl.Substring(0, queryAt)).Trim('/');
			int status = 500;
			try
			{
				string[] segments = path.Split('/').Select(Uri.UnescapeDataString).ToArray();
				Dictionary<string, string> query = ParseQuery(queryAt < 0 ? "" : rawUrl.Substring(queryAt + 1));
				string body;
				using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				string token;
				query.TryGetValue("access_token", out token);
				string requestMac = request.Headers[MacHeader];
				string text = "";
				string responseMac = null;
				lock (_lock)
				{
					JsonNode answer;
					if (requestMac != null && !CheckMac(requestMac, token ?? "", body))
					{
						status = Error(401, "invalid MAC or nonce", out answer);
					}
					else
					{
						status = Route(request.HttpMethod, segments, query, body, token, out answer);
						if (_stateFile != null && status == 200 && (request.HttpMethod == "POST" || path == "auth/token"))
						{
							Save();
						}
					}
					if (answer != null)
					{
						text = answer.ToJsonString();
					}
					if (status < 400 && (requestMac != null || path == "security"))
					{
						string nonce = NewSecret(16);
						if (_nonces.Count > 10000)
						{
							_nonces.Clear();
						}
						_nonces.Add(nonce);
						responseMac = nonce + ":" + Mac((token ?? "") + ":" + nonce + (text.Length > 0 ? ":" + text : ""));
					}
				}
				Send(context.Response, status, text, responseMac);
			}
			catch (Exception e)
			{
				Console.WriteLine("server: " + e);
				try
				{
					Send(context.Response, status = 500, "{\"error\":\"internal\"}", null);
				}
				catch (Exception)
				{
				}
			}
			Console.WriteLine("server: " + request.HttpMethod + " /" + path + " " + status);
		}

		private static void Send(HttpListenerResponse response, int status, string text, string mac)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			response.StatusCode = status;
			if (bytes.Length > 0)
			{
				response.ContentType = "application/json; charset=utf-8";
			}
			if (mac != null)
			{
				response.Headers[MacHeader] = mac;
			}
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		private int Route(string method, string[] s, Dictionary<string, string> query, string body, string token, out JsonNode answer)
		{
			bool get = method == "GET";
			bool post = method == "POST";
			answer = null;
			if (get && s.Length == 1 && s[0] == "security")
			{
				return 200;
			}
			if (get && s.Length == 2 && s[0] == "auth" && s[1] == "token")
			{
				return Grant(query, out answer);
			}
			User caller;
			int denied = Caller(token, out caller, out answer);
			if (s.Length >= 3 && s[0] == "resource" && s[1] == "subscriber" && get)
			{
				if (s.Length == 4 && s[2] == "avatar")
				{
					return Error(404, "no avatar", out answer);
				}
				if (caller == null)
				{
					return denied;
				}
				User target = FindUser(s[2]);
				if (target == null || s.Length > 4)
				{
					return Error(404, "unknown subscriber", out answer);
				}
				if (s.Length == 3)
				{
					answer = UserJson(target);
					return 200;
				}
				if (s[3] == "contacts")
				{
					answer = new JsonArray(_users.Values.Where(u => u != target).OrderBy(u => u.Id).Select(u => (JsonNode)UserJson(u)).ToArray());
					return 200;
				}
				if (s[3] == "groups")
				{
					answer = new JsonObject { ["id"] = target.Id, ["hash"] = target.Hash, ["nickname"] = target.Login, ["groups"] = new JsonArray() };
					return 200;
				}
				return Error(404, "unknown subscriber resource", out answer);
			}
			if (s.Length >= 3 && s[0] == "resource" && s[1] == "group")
			{
				return Error(404, "unknown group", out answer);
			}
			if (s.Length < 4 || s[0] != "v2" || s[1] != "resource")
			{
				return Error(404, "unknown endpoint", out answer);
			}
			if (s[2] == "achievement")
			{
				int id;
				if (get && s.Length == 5 && s[3] == "desc" && int.TryParse(s[4], out id))
				{
					// Every id names a plain (non-flexi) achievement; parent == id leaves its parent range empty.
					answer = new JsonObject { ["id"] = id, ["name"] = "Achievement " + id, ["scaling"] = false, ["parent"] = id };
					return 200;
				}
				if (caller == null)
				{
					return denied;
				}
				if (get && s.Length == 4)
				{
					answer = new JsonArray(caller.Achievements.OrderBy(a => a).Select(a => (JsonNode)new JsonObject { ["id"] = a }).ToArray());
					return 200;
				}
				List<int> award = new List<int>();
				if (post && s.Length == 5 && s[3] == "batch")
				{
					JsonArray list = ParseBody(body)?["achievements"] as JsonArray;
					if (list == null || list.Any(x => Number(x) == null))
					{
						return Error(400, "achievement id list expected", out answer);
					}
					award.AddRange(list.Select(x => (int)Number(x).Value));
				}
				else if (post && (s.Length == 5 && s[3] != "desc" || s.Length == 6 && s[3] == "flexi") && int.TryParse(s[s.Length - 1], out id))
				{
					award.Add(id);
				}
				else
				{
					return Error(404, "unknown achievement endpoint", out answer);
				}
				caller.Achievements.UnionWith(award);
				answer = new JsonObject { ["achievements"] = new JsonArray(caller.Achievements.OrderBy(a => a).Select(a => (JsonNode)a).ToArray()) };
				return 200;
			}
			if (s[2] == "leaderboard")
			{
				if (get && s.Length == 5)
				{
					string view;
					query.TryGetValue("type", out view);
					if (!Views.Contains(view))
					{
						return Error(400, "unknown view type", out answer);
					}
					if (view.ToLowerInvariant().EndsWith("contacts") && caller == null)
					{
						return denied;
					}
					answer = new JsonObject { ["positions"] = Positions(s[4], view, query) };
					return 200;
				}
				if (caller == null)
				{
					return denied;
				}
				if (get && s.Length == 4)
				{
					answer = Levels(caller, _boards.Keys.Where(b => _boards[b].Any(x => x.User == caller)));
					return 200;
				}
				JsonObject json = ParseBody(body);
				if (post && s.Length == 5)
				{
					if (!AddScore(caller, s[4], json?["score"]))
					{
						return Error(400, "score expected", out answer);
					}
					answer = new JsonObject { ["ranks"] = Ranks(caller, s[4]) };
					return 200;
				}
				if (post && s.Length == 4)
				{
					JsonArray scores = json?["scores"] as JsonArray;
					if (scores == null || scores.Any(x => !(x is JsonObject) || Text(x["levelPath"]) == null || Number((x["score"] as JsonObject)?["primary"]) == null))
					{
						return Error(400, "scores expected", out answer);
					}
					foreach (JsonNode entry in scores)
					{
						AddScore(caller, Text(entry["levelPath"]), entry["score"]);
					}
					answer = Levels(caller, scores.Select(x => Text(x["levelPath"])).Distinct());
					return 200;
				}
				return Error(404, "unknown leaderboard endpoint", out answer);
			}
			if (s[2] == "payment")
			{
				if (get && s.Length == 4 && s[3] == "status")
				{
					answer = new JsonObject { ["online"] = true };
					return 200;
				}
				if (!post || s.Length != 6 || s[4] != "verifyreceipt" && s[4] != "processreceipt" || s[3] != "android" && s[3] != "ios")
				{
					return Error(404, "unknown payment endpoint", out answer);
				}
				bool process = s[4] == "processreceipt";
				if (process && caller == null)
				{
					return denied;
				}
				JsonObject json = ParseBody(body);
				if (json == null)
				{
					return Error(400, "JSON body expected", out answer);
				}
				if (s[3] == "ios")
				{
					// No Apple store stand-in pays, so no Apple receipt is ever genuine (21003: not authenticated).
					answer = process ? new JsonObject { ["success"] = false, ["appleStatus"] = 21003 } : new JsonObject { ["success"] = false };
					return 200;
				}
				string purchase = null;
				try
				{
					purchase = Encoding.UTF8.GetString(Convert.FromBase64String(Text(json["data"]) ?? ""));
				}
				catch (FormatException)
				{
				}
				bool verified = purchase != null && PurchaseSignature.Verify(purchase, Text(json["signature"]));
				if (!process)
				{
					answer = new JsonObject { ["verified"] = verified };
					return 200;
				}
				TransactionStatus result = verified ? TransactionStatus.Completed : TransactionStatus.Failed;
				answer = new JsonObject
				{
					["verified"] = verified,
					["transaction"] = new JsonArray(new JsonObject { ["transactionStatus"] = (int)result, ["errorCode"] = verified ? 0 : 1 })
				};
				return 200;
			}
			return Error(404, "unknown endpoint", out answer);
		}

		private int Grant(Dictionary<string, string> query, out JsonNode answer)
		{
			string grant, login, md5, refresh;
			query.TryGetValue("grant_type", out grant);
			query.TryGetValue("login", out login);
			query.TryGetValue("md5", out md5);
			query.TryGetValue("refresh_token", out refresh);
			User user;
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			if (grant == "password")
			{
				if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(md5))
				{
					return Error(400, "login and md5 expected", out answer);
				}
				if (_users.TryGetValue(login, out user))
				{
					if (!string.Equals(user.Md5, md5, StringComparison.OrdinalIgnoreCase))
					{
						return Error(401, "invalid_grant", out answer);
					}
					user.LastConnection = Math.Max(now, user.FirstConnection + 1);
				}
				else
				{
					user = new User { Id = ++_lastUserId, Login = login, Md5 = md5, FirstConnection = now, LastConnection = now };
					user.Hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(user.Id + ":" + login))).ToLowerInvariant();
					_users.Add(login, user);
				}
			}
			else if (grant == "refresh_token")
			{
				Token old;
				if (refresh == null || !_refreshTokens.Remove(refresh, out old))
				{
					return Error(401, "invalid_grant", out answer);
				}
				_accessTokens.Remove(old.Access);
				user = old.User;
				user.LastConnection = Math.Max(now, user.FirstConnection + 1);
			}
			else
			{
				return Error(400, "unsupported_grant_type", out answer);
			}
			var token = new Token { User = user, Login = user.Login, Access = NewSecret(20), Refresh = NewSecret(20), Expires = DateTime.UtcNow.AddSeconds(TokenLifetimeSeconds) };
			_accessTokens.Add(token.Access, token);
			_refreshTokens.Add(token.Refresh, token);
			answer = new JsonObject { ["access_token"] = token.Access, ["refresh_token"] = token.Refresh, ["token_type"] = "bearer", ["expires_in"] = TokenLifetimeSeconds };
			return 200;
		}

		private void Save()
		{
			var state = new State { LastUserId = _lastUserId, Users = _users.Values.ToList(), Tokens = _accessTokens.Values.ToList(), Boards = _boards };
			File.WriteAllText(_stateFile, JsonSerializer.Serialize(state, FileOptions));
		}

		private int Caller(string token, out User user, out JsonNode answer)
		{
			Token found;
			user = null;
			if (token == null || !_accessTokens.TryGetValue(token, out found))
			{
				return Error(401, token == null ? "access token required" : "unknown access token", out answer);
			}
			if (found.Expires <= DateTime.UtcNow)
			{
				return Error(401, "access token expired", out answer);
			}
			user = found.User;
			answer = null;
			return 200;
		}

		private User FindUser(string idOrToken)
		{
			Token token;
			long id;
			if (_accessTokens.TryGetValue(idOrToken, out token))
			{
				return token.Expires > DateTime.UtcNow ? token.User : null;
			}
			return long.TryParse(idOrToken, out id) ? _users.Values.FirstOrDefault(u => u.Id == id) : null;
		}

		private static JsonObject UserJson(User user)
		{
			return new JsonObject
			{
				["id"] = user.Id,
				["nickname"] = user.Login,
				["hash"] = user.Hash,
				["repLevel"] = user.Achievements.Count / 10.0,
				["first_connection"] = user.FirstConnection,
				["last_connection"] = user.LastConnection,
				["account_type"] = UserAccountType.Verified.ToString()
			};
		}

		private bool AddScore(User user, string board, JsonNode node)
		{
			JsonObject score = node as JsonObject;
			long? primary = Number(score?["primary"]);
			if (string.IsNullOrEmpty(board) || primary == null)
			{
				return false;
			}
			List<Score> scores;
			if (!_boards.TryGetValue(board, out scores))
			{
				_boards[board] = scores = new List<Score>();
			}
			scores.Add(new Score { User = user, Login = user.Login, Primary = primary.Value, Secondary = Number(score["secondary"]) ?? 0, Time = DateTime.UtcNow });
			// Drop what no view can show any more: older than a week and not the player's all-time best.
			DateTime weekAgo = DateTime.UtcNow.AddDays(-7);
			Score top = Ranked(board, "global").First(x => x.Key.User == user).Key;
			scores.RemoveAll(x => x.User == user && x != top && x.Time < weekAgo);
			return true;
		}

		/// <summary>
		/// The best score of each player in the view, best first, with its rank (equal primary scores share a rank, as
		/// the SDK compares primary scores only). Every other player is a contact, so the contacts views hold everyone.
		/// </summary>
		private List<KeyValuePair<Score, int>> Ranked(string board, string view)
		{
			List<Score> scores;
			var ranked = new List<KeyValuePair<Score, int>>();
			if (!_boards.TryGetValue(board, out scores))
			{
				return ranked;
			}
			bool lower = _lowerIsBetter.Contains(board);
			DateTime since = view.StartsWith("daily") ? DateTime.UtcNow.AddDays(-1) : view.StartsWith("weekly") ? DateTime.UtcNow.AddDays(-7) : DateTime.MinValue;
			var best = new Dictionary<User, Score>();
			foreach (Score score in scores.Where(x => x.Time >= since))
			{
				Score old;
				if (!best.TryGetValue(score.User, out old) || (lower ? score.Primary < old.Primary : score.Primary > old.Primary))
				{
					best[score.User] = score;
				}
			}
			foreach (Score score in best.Values.OrderBy(x => lower ? x.Primary : -x.Primary).ThenBy(x => x.Time))
			{
				int rank = ranked.Count == 0 || ranked[ranked.Count - 1].Key.Primary != score.Primary ? ranked.Count + 1 : ranked[ranked.Count - 1].Value;
				ranked.Add(new KeyValuePair<Score, int>(score, rank));
			}
			return ranked;
		}

		private JsonArray Positions(string board, string view, Dictionary<string, string> query)
		{
			string text;
			int start = query.TryGetValue("start", out text) && int.TryParse(text, out start) ? Math.Max(start, 0) : 0;
			int limit = query.TryGetValue("limit", out text) && int.TryParse(text, out limit) && limit >= 0 ? limit : int.MaxValue;
			var positions = new JsonArray();
			foreach (var entry in Ranked(board, view).Skip(start).Take(limit))
			{
				JsonObject position = UserJson(entry.Key.User);
				position["rank"] = entry.Value;
				position["score"] = ScoreJson(entry.Key);
				positions.Add(position);
			}
			return positions;
		}

		private JsonArray Ranks(User user, string board)
		{
			var ranks = new JsonArray();
			foreach (string view in Views)
			{
				foreach (var entry in Ranked(board, view).Where(x => x.Key.User == user))
				{
					ranks.Add(new JsonObject { ["name"] = view, ["rank"] = entry.Value, ["score"] = ScoreJson(entry.Key) });
				}
			}
			return ranks;
		}

		private JsonObject Levels(User user, IEnumerable<string> boards)
		{
			var levels = new JsonArray();
			foreach (string board in boards.OrderBy(b => b, StringComparer.Ordinal))
			{
				levels.Add(new JsonObject { ["levelPath"] = board, ["ranks"] = Ranks(user, board) });
			}
			return new JsonObject { ["levels"] = levels };
		}

		private static JsonObject ScoreJson(Score score)
		{
			return new JsonObject { ["primary"] = score.Primary, ["secondary"] = score.Secondary };
		}

		private bool CheckMac(string header, string token, string body)
		{
			string[] parts = header.Split(':');
			if (_secret == null || parts.Length != 2 || !_nonces.Remove(parts[0].Trim()))
			{
				return false;
			}
			string expected = Mac(token + ":" + parts[0].Trim() + (body.Length > 0 ? ":" + body : ""));
			return CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(expected), Encoding.ASCII.GetBytes(parts[1].Trim().ToLowerInvariant()));
		}

		private string Mac(string message)
		{
			return Convert.ToHexString(HMACSHA1.HashData(Encoding.ASCII.GetBytes(_secret ?? ""), Encoding.UTF8.GetBytes(message))).ToLowerInvariant();
		}

		private static string NewSecret(int bytes)
		{
			return Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
		}

		private static int Error(int status, string message, out JsonNode answer)
		{
			answer = new JsonObject { ["error"] = message };
			return status;
		}

		private static long? Number(JsonNode node)
		{
			long integer;
			double real;
			JsonValue value = node as JsonValue;
			if (value != null && value.GetValueKind() == JsonValueKind.Number)
			{
				return value.TryGetValue(out integer) ? integer : value.TryGetValue(out real) ? (long)real : (long?)null;
			}
			return null;
		}

		private static string Text(JsonNode node)
		{
			JsonValue value = node as JsonValue;
			return value != null && value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : null;
		}

		private static JsonObject ParseBody(string body)
		{
			try
			{
				return JsonNode.Parse(body) as JsonObject;
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static Dictionary<string, string> ParseQuery(string query)
		{
			var result = new Dictionary<string, string>();
			foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int at = pair.IndexOf('=');
				string key = Uri.UnescapeDataString((at < 0 ? pair : pair.Substring(0, at)).Replace('+', ' '));
				result[key] = at < 0 ? "" : Uri.UnescapeDataString(pair.Substring(at + 1).Replace('+', ' '));
			}
			return result;
		}

		/// <summary>A settings file that the build copies to Resources/ beside the assembly (any extension).</summary>
		private static JsonNode LoadResource(string name)
		{
			foreach (string folder in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(QuaravelStandInServer).Assembly.Location) })
			{
				string directory = Path.Combine(folder ?? "", "Resources");
				string file = Directory.Exists(directory) ? Directory.GetFiles(directory, name + ".*").FirstOrDefault() : null;
				if (file != null)
				{
					return ParseBody(File.ReadAllText(file));
				}
			}
			return null;
		}
	}
}
