/*
 * Stand-in for the Facebook SDK (Facebook.Unity) and its MiniJSON helper: one user signs in, and
 * the Graph API answers with that user's friends and app requests, all read from the JSON file
 * named by the FQ_FACEBOOK setting:
 *   {"appId": "...", "user": {"id": "...", "name": "..."},
 *    "friends": [{"id": "...", "name": "...", "picture": "url", "installed": true}],
 *    "apprequests": [{"id": "...", "from": {"id": "...", "name": "..."}, "message": "...", "data": "Hookup"}]}
 * Deleting an app request removes it from the file. A missing file means no account on the device.
 * The session stays in the data folder (facebook-session.json) until the app's data is wiped.
 * Answers come back after the network latency, in the order they were asked for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Standin;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IAppRequestResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
	}

	class Result : ILoginResult, IAppRequestResult, IGraphResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get; set; }
		public AccessToken AccessToken { get; set; }
	}

	public class AccessToken
	{
		public string UserId { get; private set; }
		public string TokenString { get; private set; }
		public DateTime ExpirationTime { get; private set; }

		static string SessionFile { get { return Path.Combine(Settings.DataFolder, "facebook-session.json"); } }

		/// <summary>The signed-in user's token, kept in the app's data folder as the SDK keeps it.</summary>
		public static AccessToken CurrentAccessToken
		{
			get
			{
				if (!File.Exists(SessionFile)) return null;
				JsonNode session = JsonNode.Parse(File.ReadAllText(SessionFile));
				return new AccessToken((string)session["user"], (string)session["token"], DateTime.Parse((string)session["expires"]));
			}
			internal set
			{
				File.WriteAllText(SessionFile, new JsonObject { ["user"] = value.UserId, ["token"] = value.TokenString, ["expires"] = value.ExpirationTime.ToString("o") }.ToJsonString());
			}
		}

		internal AccessToken(string userId) : this(userId, Guid.NewGuid().ToString("N"), DateTime.Now.AddDays(60)) { }

		AccessToken(string userId, string token, DateTime expires)
		{
			UserId = userId;
			TokenString = token;
			ExpirationTime = expires;
		}
	}

	public static class FB
	{
		internal static bool initialized;

		static JsonObject Account()
		{
			string path = Settings.FacebookFile;
			return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : null;
		}

		/// <summary>The answer comes back over the network: after the latency, behind the answers asked for before it.</summary>
		static void Later<T>(FacebookDelegate<T> callback, Result result) where T : IResult
		{
			Player.Arrive(Player.Expect(), () => { if (callback != null) callback((T)(IResult)result); });
		}

		public static bool IsInitialized { get { return initialized; } }

		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static string AppId
		{
			get
			{
				JsonObject account = Account();
				return account != null && account["appId"] != null ? (string)account["appId"] : "app";
			}
		}

		public static void Init(InitDelegate onInitComplete)
		{
			initialized = true;
			Player.Post(() => { if (onInitComplete != null) onInitComplete(); });
		}

		public static void ActivateApp() { UnityEngine.Debug.Log("[facebook] app activated"); }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			JsonObject account = Account();
			if (account == null)
			{
				Later(callback, new Result { Error = "No Facebook account on this device" });
				return;
			}
			AccessToken.CurrentAccessToken = new AccessToken((string)account["user"]["id"]);
			UnityEngine.Debug.Log("[facebook] signed in as " + (string)account["user"]["name"]);
			Later(callback, new Result { AccessToken = AccessToken.CurrentAccessToken, RawResult = JsonSerializer.Serialize(new { user_id = AccessToken.CurrentAccessToken.UserId }) });
		}

		/// <summary>Sends a request to the given friends, or, with a filter, to the friends it names (app_users or app_non_users).</summary>
		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			JsonObject account = Account();
			List<string> recipients = to != null ? to.ToList() : new List<string>();
			if (to == null && account != null)
			{
				bool wantUsers = filters != null && filters.Contains("app_users");
				recipients = account["friends"].AsArray().Where(f => (f["installed"] != null && (bool)f["installed"]) == wantUsers).Select(f => (string)f["id"]).ToList();
			}
			if (recipients.Count == 0)
			{
				Later(callback, new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" });
				return;
			}
			UnityEngine.Debug.Log("[facebook] request \"" + message + "\" sent to " + string.Join(", ", recipients));
			Later(callback, new Result { RawResult = JsonSerializer.Serialize(new { request = Guid.NewGuid().ToString("N"), to = recipients }) });
		}

		/// <summary>The Graph API: the user's friends who use the app (in pages), their app requests, and deleting a request.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			JsonObject account = Account();
			string path = query.Split('?')[0].Trim('/');
			Dictionary<string, string> args = query.Contains('?')
				? query.Split('?')[1].Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "")
				: new Dictionary<string, string>();
			if (account == null || !IsLoggedIn)
			{
				Later(callback, new Result { Error = "Not signed in", RawResult = "{\"error\":{\"message\":\"Not signed in\"}}" });
				return;
			}
			if (path == "me/friends")
			{
				List<JsonNode> users = account["friends"].AsArray().Where(f => f["installed"] != null && (bool)f["installed"]).ToList();
				int offset = args.ContainsKey("offset") ? int.Parse(args["offset"]) : 0;
				int limit = args.ContainsKey("limit") ? int.Parse(args["limit"]) : 25;
				var page = users.Skip(offset).Take(limit).Select(f => new { id = (string)f["id"], name = (string)f["name"], picture = new { data = new { url = (string)f["picture"] ?? "" } } }).ToList();
				object reply = page.Count > 0
					? (object)new { data = page, paging = new { next = "https://graph.facebook.com/me/friends?limit=" + limit + "&offset=" + (offset + page.Count) }, summary = new { total_count = users.Count } }
					: new { data = page, summary = new { total_count = users.Count } };
				Later(callback, new Result { RawResult = JsonSerializer.Serialize(reply) });
				return;
			}
			if (path == "me/apprequests")
			{
				JsonArray requests = new JsonArray();
				foreach (JsonNode r in account["apprequests"] == null ? new JsonArray() : account["apprequests"].AsArray())
				{
					JsonObject copy = JsonNode.Parse(r.ToJsonString()).AsObject();
					copy["application"] = new JsonObject { ["id"] = AppId, ["name"] = "app" };
					requests.Add(copy);
				}
				Later(callback, new Result { RawResult = new JsonObject { ["data"] = requests }.ToJsonString() });
				return;
			}
			if (method == HttpMethod.DELETE && account["apprequests"] != null)
			{
				JsonArray list = account["apprequests"].AsArray();
				JsonNode found = list.FirstOrDefault(r => (string)r["id"] == path);
				if (found != null)
				{
					list.Remove(found);
					File.WriteAllText(Settings.FacebookFile, account.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
					Later(callback, new Result { RawResult = "{\"success\":true}" });
					return;
				}
			}
			Later(callback, new Result { Error = "Unknown path " + path, RawResult = "{\"error\":{\"message\":\"Unknown path\"}}" });
		}
	}
}

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>The value the JSON text holds: dictionaries, lists, numbers (long or double), strings, booleans, null.</summary>
		public static object Deserialize(string json)
		{
			return JsonValues.Read(json, true);
		}
	}
}
