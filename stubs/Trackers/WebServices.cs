/*
 * Stand-in for the tracker web services (the Fitbit and Jawbone web APIs) and the game's
 * connectivity probe, served on 127.0.0.1. Every address the game asks for arrives here with its
 * host as the first part of the path (see Settings.Loopback). Sign-in pages send the user back to
 * the app with a one-time code; the token endpoints exchange codes and refresh tokens for signed
 * tokens with an expiry, and the step endpoints answer from the steps file in each service's JSON
 * shape. An unknown or expired token gets an error body.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Standin.Trackers
{
	public static class WebServices
	{
		static readonly byte[] secret = Encoding.UTF8.GetBytes("tracker stand-in signing key");
		static HttpListener listener;

		/// <summary>Starts the services on a free loopback port and points the FQ_WEB setting at them.</summary>
		public static string Start()
		{
			if (listener != null) return Settings.WebBase;
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string address = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(address);
			listener.Start();
			Environment.SetEnvironmentVariable("FQ_WEB", address.TrimEnd('/'));
			Task.Run(Serve);
			return Settings.WebBase;
		}

		static async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Handle(ctx));
			}
		}

		class Reply
		{
			public int status = 200;
			public string body = "";
			public string location;
		}

		static void Handle(HttpListenerContext ctx)
		{
			Reply reply;
			try
			{
				string[] parts = ctx.Request.Url.AbsolutePath.Trim('/').Split('/');
				Dictionary<string, string> query = Parse(ctx.Request.Url.Query.TrimStart('?'));
				string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
				string bearer = (ctx.Request.Headers["Authorization"] ?? "").Replace("Bearer ", "");
				reply = Route(parts[0], string.Join("/", parts.Skip(1)), query, Parse(body), bearer);
			}
			catch (Exception e)
			{
				reply = new Reply { status = 500, body = Json(new { error = e.Message }) };
			}
			ctx.Response.StatusCode = reply.status;
			if (reply.location != null) ctx.Response.RedirectLocation = reply.location;
			byte[] bytes = Encoding.UTF8.GetBytes(reply.body);
			ctx.Response.ContentType = "application/json";
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		static Dictionary<string, string> Parse(string form)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			foreach (string pair in form.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = pair.Split('=', 2);
				values[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
			}
			return values;
		}

		static string Json(object o) { return JsonSerializer.Serialize(o); }

		static Reply Route(string host, string path, Dictionary<string, string> query, Dictionary<string, string> form, string bearer)
		{
			if (path == "alive") return new Reply { body = "OK" };
			if (host.EndsWith("fitbit.com")) return Fitbit(path, query, form, bearer);
			if (host.EndsWith("jawbone.com")) return Jawbone(path, query, form, bearer);
			return new Reply { status = 404, body = Json(new { error = "not_found", path = host + "/" + path }) };
		}

		// ---------------------------------------------------------------- tokens

		static string Sign(string payload)
		{
			using (HMACSHA256 h = new HMACSHA256(secret))
			{
				return Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(payload))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
			}
		}

		/// <summary>A token that names its service, its kind and its expiry, signed so that no other can pass for it.</summary>
		static string Issue(string service, string kind, int seconds)
		{
			long expiry = DateTimeOffset.UtcNow.AddSeconds(seconds).ToUnixTimeSeconds();
			string payload = service + "." + kind + "." + expiry + "." + Guid.NewGuid().ToString("N").Substring(0, 8);
			return payload + "." + Sign(payload);
		}

		static bool Valid(string token, string service, string kind)
		{
			int cut = token.LastIndexOf('.');
			if (cut < 0) return false;
			string payload = token.Substring(0, cut);
			string[] p = payload.Split('.');
			long expiry;
			return p.Length == 4 && Sign(payload) == token.Substring(cut + 1) && p[0] == service && p[1] == kind
				&& long.TryParse(p[2], out expiry) && expiry > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>The sign-in page: the user signs in and the page sends them back to the app with a code.</summary>
		static Reply SignIn(string service, Dictionary<string, string> query, string defaultRedirect)
		{
			string redirect;
			if (!query.TryGetValue("redirect_uri", out redirect)) redirect = defaultRedirect;
			// Any state parameter in the request is not passed back, unlike an OAuth 2.0 server,
			// which returns it with the code.
			return new Reply { status = 302, location = redirect + "?code=" + Issue(service, "code", 600), body = "" };
		}

		/// <summary>Exchanges a code or a refresh token for new tokens; null when the grant is not valid.</summary>
		static Dictionary<string, object> Grant(string service, Dictionary<string, string> form, int accessSeconds)
		{
			string grant, value;
			form.TryGetValue("grant_type", out grant);
			// A code or refresh token is checked only for its signature, service, kind and expiry.
			// A code therefore works for any number of exchanges within its 600 seconds, and no
			// client id or secret is asked for, unlike an OAuth 2.0 server.
			bool ok = (grant == "authorization_code" && form.TryGetValue("code", out value) && Valid(value, service, "code"))
				|| (grant == "refresh_token" && form.TryGetValue("refresh_token", out value) && Valid(value, service, "refresh"));
			if (!ok) return null;
			return new Dictionary<string, object>
			{
				{ "access_token", Issue(service, "access", accessSeconds) },
				{ "refresh_token", Issue(service, "refresh", 3600 * 24 * 365) },
				{ "expires_in", accessSeconds },
				{ "token_type", "Bearer" },
				{ "user_id", service + "-user" }
			};
		}

		// ---------------------------------------------------------------- Fitbit

		static Reply Fitbit(string path, Dictionary<string, string> query, Dictionary<string, string> form, string bearer)
		{
			if (path == "oauth2/authorize") return SignIn("fitbit", query, "app://fitbit");
			if (path == "oauth2/token")
			{
				Dictionary<string, object> tokens = Grant("fitbit", form, 28800);
				return tokens != null ? new Reply { body = Json(tokens) }
					: new Reply { status = 400, body = Json(new { success = false, errorType = "invalid_grant", errors = new[] { new { errorType = "invalid_grant", message = "Authorization code or refresh token invalid" } } }) };
			}
			if (!Valid(bearer, "fitbit", "access"))
			{
				return new Reply { status = 401, body = Json(new { success = false, errorType = "invalid_token", errors = new[] { new { errorType = "invalid_token", message = "Access token invalid or expired" } } }) };
			}
			const string prefix = "1/user/-/activities/steps/date/";
			if (!path.StartsWith(prefix) || !path.EndsWith(".json"))
			{
				return new Reply { status = 404, body = Json(new { success = false, errorType = "request", errors = new[] { new { errorType = "request", message = "Unknown resource " + path } } }) };
			}
			// Only an end date, "today" or the period "1d" is understood. Other periods, such as
			// 7d or 1m, fail to parse in Day and get a 500 reply, whereas Fitbit accepts them.
			string[] range = path.Substring(prefix.Length, path.Length - prefix.Length - 5).Split('/');
			DateTime first = Day(range[0]);
			DateTime last = range[1] == "1d" ? first : Day(range[1]);
			// Only the days the steps file records are listed, plus a zero entry for a single day.
			// Fitbit lists every day of the range, with "0" for days without steps.
			var days = StepsFile.Recorded(first, last).Select(d => new { dateTime = d.Key.ToString("yyyy-MM-dd"), value = d.Value.ToString() }).ToList();
			if (days.Count == 0 && range[1] == "1d") days.Add(new { dateTime = first.ToString("yyyy-MM-dd"), value = "0" });
			return new Reply { body = Json(new Dictionary<string, object> { { "activities-steps", days } }) };
		}

		static DateTime Day(string text)
		{
			return text == "today" ? DateTime.Today : DateTime.ParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		// ---------------------------------------------------------------- Jawbone

		static Reply Jawbone(string path, Dictionary<string, string> query, Dictionary<string, string> form, string bearer)
		{
			if (path == "auth/oauth2/auth") return SignIn("jawbone", query, "app://jawbone");
			if (path == "auth/oauth2/token")
			{
				Dictionary<string, object> tokens = Grant("jawbone", form, 31536000);
				return tokens != null ? new Reply { body = Json(tokens) }
					: new Reply { status = 400, body = Json(new { error = "invalid_grant", error_description = "Authorization code or refresh token invalid" }) };
			}
			if (!Valid(bearer, "jawbone", "access"))
			{
				return new Reply { status = 401, body = Json(new { meta = new { code = 401, error_type = "authentication_error", error_detail = "Invalid or expired token" }, data = new { } }) };
			}
			if (path != "nudge/api/v.1.1/users/@me/moves")
			{
				return new Reply { status = 404, body = Json(new { meta = new { code = 404, error_type = "not_found", error_detail = "Unknown resource " + path }, data = new { } }) };
			}
			DateTime first = DateTimeOffset.FromUnixTimeSeconds(long.Parse(query["start_time"])).UtcDateTime;
			DateTime last = DateTimeOffset.FromUnixTimeSeconds(long.Parse(query["end_time"])).UtcDateTime;
			var items = StepsFile.Recorded(first, last)
				.Select(d => new { date = int.Parse(d.Key.ToString("yyyyMMdd")), details = new { steps = d.Value } }).ToList();
			return new Reply { body = Json(new { meta = new { code = 200 }, data = new { items = items } }) };
		}
	}
}
