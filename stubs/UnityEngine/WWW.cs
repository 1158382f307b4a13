/*
 * Stand-in for the engine's WWW download (UnityEngine): real HTTP through HttpClient (sent to the
 * loopback web-service stand-in, see Settings) and file:// reads. A coroutine that yields it waits
 * until it is done.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Standin;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		volatile bool done;
		readonly int sentFrame = Player.FrameCount;
		byte[] data = new byte[0];
		string failure;

		public readonly string url;

		public WWW(string url)
		{
			this.url = url;
			Player.BeginIO();
			Task.Run(() =>
			{
				Fetch();
				done = true;
				Player.EndIO();
			});
		}

		void Fetch()
		{
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
				{
					data = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				HttpResponseMessage response = client.GetAsync(Settings.Loopback(url)).Result;
				data = response.Content.ReadAsByteArrayAsync().Result;
				if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				failure = e.GetBaseException().Message;
			}
		}

		public override bool keepWaiting { get { return !isDone; } }

		/// <summary>Done once the answer is in and the network's latency has passed.</summary>
		public bool isDone { get { return done && Player.FrameCount >= sentFrame + Player.Latency; } }

		public string error { get { return isDone ? failure : null; } }

		public byte[] bytes { get { return data; } }

		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(data);
				return t;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(data); }

		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

		public void Dispose() { }
	}
}
