/*
 * The stand-ins' settings, read from environment variables each time they are needed (see README),
 * and the device's browser. Every web address the game asks for is sent to the loopback web-service
 * stand-in: the host becomes the first part of the path there; without a network they fail.
 */
using System;
using System.IO;
using System.Net.Http;
using UnityEngine;

namespace Standin
{
	public static class Settings
	{
		static string Get(string name, string fallback)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? fallback : v;
		}

		/// <summary>FQ_DATA: the persistent data folder (PlayerPrefs, backend file, saves).</summary>
		public static string DataFolder { get { return Get("FQ_DATA", Path.Combine(Environment.CurrentDirectory, "data")); } }

		/// <summary>FQ_PLATFORM: the platform name, Android unless set.</summary>
		public static RuntimePlatform Platform
		{
			get { return (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), Get("FQ_PLATFORM", "Android")); }
		}

		/// <summary>FQ_DEBUG: 1 for a debug build.</summary>
		public static bool DebugBuild { get { return Get("FQ_DEBUG", "0") == "1"; } }

		/// <summary>FQ_STEPS: the steps file the tracker stand-ins read.</summary>
		public static string StepsFile { get { return Get("FQ_STEPS", Path.Combine(DataFolder, "steps.json")); } }

		/// <summary>FQ_FACEBOOK: the sign-in stand-in's user file.</summary>
		public static string FacebookFile { get { return Get("FQ_FACEBOOK", Path.Combine(DataFolder, "facebook.json")); } }

		/// <summary>FQ_WEB: the address of the loopback web-service stand-in.</summary>
		public static string WebBase { get { return Get("FQ_WEB", "http://127.0.0.1:8765"); } }

		/// <summary>The loopback address that stands for a web address: the host becomes the first part of the path. Without a network it fails.</summary>
		public static string Loopback(string url)
		{
			Uri uri = new Uri(url);
			if (uri.IsFile) return url;
			if (!Device.Online) throw new HttpRequestException("the device has no network");
			if (uri.IsLoopback) return url;
			return WebBase.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery;
		}
	}

	/// <summary>The device's browser: it shows the page, and a page that sends the user back to the app shows the link it opens.</summary>
	public static class Browser
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

		public static void Open(string url)
		{
			Debug.Log("[browser] opens " + url);
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) return;
			try
			{
				HttpResponseMessage response = client.GetAsync(Settings.Loopback(url)).Result;
				if (response.Headers.Location != null)
				{
					Debug.Log("[browser] the page sends you back to the app: " + response.Headers.Location.OriginalString);
				}
				else
				{
					Debug.Log("[browser] page: " + response.Content.ReadAsStringAsync().Result);
				}
			}
			catch (Exception e)
			{
				Debug.Log("[browser] cannot open the page: " + e.GetBaseException().Message);
			}
		}
	}
}
