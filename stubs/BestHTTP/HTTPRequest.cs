/*
 * Stand-in for the BestHTTP library: HTTPRequest sends real HTTP through HttpClient (to the
 * loopback web-service stand-in, see Settings) with its headers and form fields, and its callback
 * runs on the main thread in the player loop, a few frames after the request, as over a network. BestHTTP.JSON.Json decodes JSON text into
 * dictionaries, lists, numbers (double), strings, booleans and null. The WebSocket and Socket.IO
 * types exist only for the library fragments' signatures.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Standin;

namespace BestHTTP
{
	public class HTTPResponse
	{
		public int StatusCode { get; internal set; }
		public byte[] Data { get; internal set; }
		public string DataAsText { get { return Encoding.UTF8.GetString(Data); } }
	}

	public class HTTPRequest
	{
		static readonly HttpClient client = new HttpClient();

		readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly OnRequestFinishedDelegate callback;

		public Uri Uri { get; private set; }
		public HTTPMethods MethodType { get; private set; }
		public HTTPResponse Response { get; private set; }

		public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = method;
			this.callback = callback;
		}

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

		public void SetHeader(string name, string value) { headers[name] = value; }

		/// <summary>A form field; the fields are sent url-encoded as the body.</summary>
		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value)); }

		public HTTPRequest Send()
		{
			Player.BeginIO();
			Player.Answer answer = Player.Expect();
			Task.Run(async () =>
			{
				HTTPResponse response = null;
				try
				{
					HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Settings.Loopback(Uri.AbsoluteUri));
					foreach (KeyValuePair<string, string> h in headers) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
					if (fields.Count > 0) message.Content = new FormUrlEncodedContent(fields);
					HttpResponseMessage reply = await client.SendAsync(message);
					response = new HTTPResponse { StatusCode = (int)reply.StatusCode, Data = await reply.Content.ReadAsByteArrayAsync() };
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogWarning("HTTP request failed: " + e.GetBaseException().Message);
				}
				Response = response;
				Player.Arrive(answer, () => { if (callback != null) callback(this, response); });
				Player.EndIO();
			});
			return this;
		}
	}
}

namespace BestHTTP.JSON
{
	public static class Json
	{
		/// <summary>The value the JSON text holds; null when the text is not JSON.</summary>
		public static object Decode(string json)
		{
			return JsonValues.Read(json, false);
		}
	}
}

namespace BestHTTP.WebSocket
{
	public class WebSocket
	{
	}
}

namespace BestHTTP.SocketIO
{
	public class Socket
	{
	}

	public class Packet
	{
	}
}
