/*
 * The step-tracker module (jobs T1-T7): controllers made by DataControllerRegistry, as
 * TrackingServiceController makes them, driven by the player loop against the loopback stand-ins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Standin;
using UnityEngine;
using Xunit;

/// <summary>
/// Exercises each step-tracker controller on its own on a simulated device, outside the game
/// scenes. sim.Seconds advances time, and sim.OpenApp returns to the app after a browser sign-in.
/// Events records every login, failure, daily total and history list a controller raises, so tests
/// can assert on counts and contents after time has run. SignIn performs the usual sign-in in
/// order: login, a short wait for the page, then the app link. Start comes first in each test,
/// since it starts MainThreadProcessQueue as the Login scene does.
/// </summary>
public class TrackerTests
{
	/// <summary>
	/// Listeners are attached in the constructor, so only events raised after an Events object is
	/// made are counted.
	/// </summary>
	class Events
	{
		public int logins;
		public List<string> failures = new List<string>();
		public List<int> totals = new List<int>();
		/// <summary>
		/// history and allTime hold the last list received and stay null until one arrives.
		/// </summary>
		public List<object> history;
		public List<object> allTime;

		public Events(BaseDataController c)
		{
			c.LoginComplete += (s, e) => logins++;
			c.LoginFailed += (s, e) => failures.Add(e.ErrorMessage);
			c.DataFetchComplete += (s, e) => totals.Add(e.TotalStepsForToday);
			c.HistoryDataFetchComplete += (s, e) => history = e.TrackedData;
			c.AllTimeDataFetchComplete += (s, e) => allTime = e.TrackedData;
		}
	}

	/// <summary>A fresh device with the main-thread queue up, as the Login scene starts it.</summary>
	static Sim Start(string platform = "Android", bool debug = true)
	{
		Sim sim = new Sim(platform, debug);
		MainThreadProcessQueue.Initialize();
		return sim;
	}

	static List<DateTime> Days(List<object> entries)
	{
		// Each entry is read as a dictionary whose "dateTime" string is parsed and cut to its
		// date; an entry of any other shape throws.
		return entries.Cast<Dictionary<string, object>>().Select(e => DateTime.Parse((string)e["dateTime"]).Date).ToList();
	}

	static BaseDataController SignIn(Sim sim, string service, out Events ev)
	{
		BaseDataController c = DataControllerRegistry.InitDataController(service);
		ev = new Events(c);
		c.Login();
		// The short wait lets the sign-in page open before the app link comes back.
		sim.Seconds(0.1f);
		sim.OpenApp(sim.AppLink());
		return c;
	}

	[Fact]
	public void TestStepsLogsInPollsAddsAndMakesHistory()
	{
		using (Sim sim = Start())
		{
			BaseDataController c = DataControllerRegistry.InitDataController("TestSteps");
			Events ev = new Events(c);
			c.Login();
			// TestSteps logs in at once, with no browser and no wait.
			Assert.Equal(1, ev.logins);
			c.StartPollingForTrackingData(TrackingTypeEnum.step, 5);
			sim.Seconds(11);
			// Polling every 5 seconds for 11 seconds yields three totals.
			Assert.Equal(3, ev.totals.Count);
			c.AddManualSteps();
			// Manual steps add 100 to the last polled total.
			Assert.Equal(ev.totals[2] + 100, ev.totals.Last());
			c.QueryForHistoricalTrackingData(TrackingTypeEnum.step, 3);
			// Three days of history cover today and the three days before it, four dates in all,
			// oldest first.
			Assert.Equal(Enumerable.Range(0, 4).Select(d => DateTime.Today.AddDays(-d)).Reverse(), Days(ev.history).Distinct());
		}
	}

	[Fact]
	public void FitbitSignsInWithACodeAndReadsSteps()
	{
		using (Sim sim = Start())
		{
			sim.Steps((0, 1200), (2, 3000), (400, 50));
			Events ev;
			BaseDataController c = SignIn(sim, "FitBit", out ev);
			Assert.Contains("[browser] opens https://www.fitbit.com/oauth2/authorize", sim.Log);
			Assert.Equal(1, ev.logins);
			Assert.True(PlayerPrefs.HasKey("FitBitAccessToken") && PlayerPrefs.HasKey("FitBitRefreshToken"));
			Assert.True(DateTime.Parse(PlayerPrefs.GetString("FitBitTokenExpiration")) > DateTime.Now.AddHours(7));

			c.QueryForTrackingData(TrackingTypeEnum.step);
			c.QueryForHistoricalTrackingData(TrackingTypeEnum.step, 4);
			// A day count of -1 asks for all history, which reaches the entry 400 days back; the
			// four-day request stops at two days back.
			c.QueryForHistoricalTrackingData(TrackingTypeEnum.step, -1);
			sim.Seconds(0.2f);
			Assert.Equal(new[] { 1200 }, ev.totals);
			Assert.Equal(new[] { DateTime.Today.AddDays(-2), DateTime.Today }, Days(ev.history));
			Assert.Equal(new[] { DateTime.Today.AddDays(-400), DateTime.Today.AddDays(-2), DateTime.Today }, Days(ev.allTime));

			// Without a network each request comes back without a response.
			Device.Online = false;
			c.QueryForTrackingData(TrackingTypeEnum.step);
			c.QueryForHistoricalTrackingData(TrackingTypeEnum.step, 4);
			c.QueryForHistoricalTrackingData(TrackingTypeEnum.step, -1);
			sim.Seconds(0.2f);
			// None of the three requests logs an exception.
			Assert.DoesNotContain("Exception:", sim.Log);
		}
	}

	[Fact]
	public void FitbitStoredTokenIsUsedWithoutARequest()
	{
		using (Sim sim = Start())
		{
			Events ev;
			SignIn(sim, "FitBit", out ev);
			BaseDataController second = DataControllerRegistry.InitDataController("FitBit");
			Events ev2 = new Events(second);
			second.Login();
			Assert.Equal(1, ev2.logins);
			Assert.True(second.IsLoggedIn());
			// Only the first sign-in opened the browser.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(sim.Log, @"\[browser\] opens"));
		}
	}

	[Theory]
	[InlineData("FitBit", "app://fitbit")]
	[InlineData("Jawbone", "fitquarium://jawbone")]
	public void RefusedSignInFailsDropsTokensAndCanStartAgain(string service, string appLink)
	{
		using (Sim sim = Start())
		{
			// An old access token is stored first, so the test can check that the refusal removes
			// it.
			PlayerPrefs.SetString(service + "AccessToken", "old");
			BaseDataController c = DataControllerRegistry.InitDataController(service);
			Events ev = new Events(c);
			c.Login();
			sim.OpenApp(appLink + "?error=access_denied");
			Assert.Single(ev.failures);
			Assert.Equal(0, ev.logins);
			Assert.False(PlayerPrefs.HasKey(service + "AccessToken") || PlayerPrefs.HasKey(service + "RefreshToken"));

			// The code comes back with no network, then a reply has neither code nor error, then the page is closed
			// by its back button (which logs out): each ends the sign-in, and the last one logs in once.
			c.Login();
			sim.Seconds(0.1f);
			Device.Online = false;
			sim.OpenApp(sim.AppLink());
			Device.Online = true;
			c.Login();
			sim.OpenApp(appLink + "?state=none");
			c.Login();
			c.Logout();
			c.Login();
			sim.Seconds(0.1f);
			sim.OpenApp(sim.AppLink());
			Assert.Equal(3, ev.failures.Count);
			Assert.Equal(1, ev.logins);
			// Each of the five calls to Login opened the page; three ended in failure and the last
			// one logged in.
			Assert.Equal(5, System.Text.RegularExpressions.Regex.Matches(sim.Log, @"\[browser\] opens").Count);
		}
	}

	[Fact]
	public void FitbitErrorBodyOnADataCallRefreshesTheToken()
	{
		using (Sim sim = Start())
		{
			Events ev;
			FitBitApiController c = (FitBitApiController)SignIn(sim, "FitBit", out ev);
			// With a revoked token the data call fails, and the controller refreshes and logs in a
			// second time.
			c.accessToken = "revoked";
			c.QueryForTrackingData(TrackingTypeEnum.step);
			sim.Seconds(0.3f);
			Assert.Equal(2, ev.logins);
			Assert.NotEqual("revoked", c.accessToken);
			c.QueryForTrackingData(TrackingTypeEnum.step);
			sim.Seconds(0.2f);
			// The failed call produced no total; only the second query did.
			Assert.Single(ev.totals);
		}
	}

	[Theory]
	[InlineData("FitBit")]
	[InlineData("Jawbone")]
	public void ExpiredTokenIsRefreshedNotSignedInAgain(string service)
	{
		using (Sim sim = Start())
		{
			Events ev;
			SignIn(sim, service, out ev);
			string old = PlayerPrefs.GetString(service + "AccessToken");
			// The expiry is written one minute in the past, in UTC, so the next login sees the
			// token as expired.
			PlayerPrefs.SetString(service + "TokenExpiration", DateTime.UtcNow.AddMinutes(-1).ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
			BaseDataController c = DataControllerRegistry.InitDataController(service);
			Events ev2 = new Events(c);
			// Without a network the refresh fails, and the refresh token stays for the next login.
			Device.Online = false;
			c.Login();
			sim.Seconds(0.2f);
			Assert.Single(ev2.failures);
			Device.Online = true;
			c.Login();
			sim.Seconds(0.2f);
			Assert.Equal(1, ev2.logins);
			// The refresh gives a new access token without opening the browser again.
			Assert.NotEqual(old, PlayerPrefs.GetString(service + "AccessToken"));
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(sim.Log, @"\[browser\] opens"));
		}
	}

	[Fact]
	public void JawboneSignsInAndSumsMoves()
	{
		using (Sim sim = Start())
		{
			sim.Steps((0, 2500), (1, 7000), (3, 100));
			Events ev;
			BaseDataController c = SignIn(sim, "Jawbone", out ev);
			Assert.StartsWith("fitquarium://jawbone?code=", sim.AppLink());
			string page = System.Text.RegularExpressions.Regex.Match(sim.Log, @"\[browser\] opens (\S+)").Groups[1].Value;
			// The sign-in page asks for the move_read and activity scopes.
			Assert.Equal("move_read activity", System.Web.HttpUtility.ParseQueryString(new Uri(page).Query)["scope"]);
			Assert.Equal(1, ev.logins);
			c.QueryForTrackingData(TrackingTypeEnum.step);
			c.QueryForHistoricalTrackingData(TrackingTypeEnum.step, 2);
			sim.Seconds(0.2f);
			Assert.Equal(new[] { 2500 }, ev.totals);
			// History for two days holds yesterday and today; the entry three days back lies
			// outside it.
			Assert.Equal(new[] { DateTime.Today.AddDays(-1), DateTime.Today }, Days(ev.history));

			// Without a network each request comes back without a response.
			Device.Online = false;
			c.QueryForTrackingData(TrackingTypeEnum.step);
			c.QueryForHistoricalTrackingData(TrackingTypeEnum.step, 2);
			sim.Seconds(0.2f);
			Assert.DoesNotContain("Exception:", sim.Log);
		}
	}

	[Fact]
	public void GoogleFitSumsTodayAndReportsHourlyThenDailyHistory()
	{
		using (Sim sim = Start())
		{
			sim.Steps((0, 900), (5, 4000), (30, 6000), (500, 1));
			BaseDataController c = DataControllerRegistry.InitDataController("GoogleFit");
			Events ev = new Events(c);
			c.Login();
			sim.Seconds(0.2f);
			Assert.Equal(1, ev.logins);
			c.QueryForTrackingData(TrackingTypeEnum.step);
			c.QueryForHistoricalTrackingData(TrackingTypeEnum.step, 4);
			sim.Seconds(0.3f);
			Assert.Equal(new[] { 900 }, ev.totals);
			// Assert.Equal compares in order, so the expected list is the order in which the
			// entries are reported, not sorted by date.
			Assert.Equal(new[] { DateTime.Today.AddDays(-5), DateTime.Today, DateTime.Today.AddDays(-30) }, Days(ev.history));
		}
	}

	[Fact]
	public void GraphDataHasTheHistoryDaysAndTodaysValue()
	{
		using (Sim sim = Start())
		{
			sim.Steps((0, 700));
			BaseDataController c = DataControllerRegistry.InitDataController("GoogleFit");
			c.Login();
			c.QueryForHistoricalTrackingData(TrackingTypeEnum.step, 3);
			c.QueryForTrackingData(TrackingTypeEnum.step);
			sim.Seconds(0.3f);
			Dictionary<DateTime, int> graph = c.GetTrackingGraphData(TrackingTypeEnum.step);
			// Three history days plus today give four dates, and today's value is the polled 700.
			Assert.Equal(Enumerable.Range(0, 4).Select(d => DateTime.Today.AddDays(-d)).Reverse(), graph.Keys.Select(k => k.Date));
			Assert.Equal(700, graph.Values.Last());
		}
		// Fitbit's dated days, west of UTC, over two months: each on its own date, and only the last few days counted.
		Sim.InTimeZone("Etc/GMT+5", () =>
		{
			using (Sim sim = Start())
			{
				DateTime monthAgo = DateTime.Today.AddMonths(-1);
				// The oldest day is given by its day count from today, so it lands exactly on
				// monthAgo.
				sim.Steps((0, 1200), (1, 3000), ((DateTime.Today - monthAgo).Days, 5000));
				Events ev;
				FitBitApiController c = (FitBitApiController)SignIn(sim, "FitBit", out ev);
				// 62 days reach past the month-old entry.
				c.QueryForHistoricalTrackingData(TrackingTypeEnum.step, 62);
				sim.Seconds(0.2f);
				// The received history is fed back to the callback by hand, so the graph is built
				// from it.
				c.PhysicalActivityHistoryCallback(ev.history);
				Dictionary<DateTime, int> graph = c.GetTrackingGraphData(TrackingTypeEnum.step);
				// Etc/GMT+5 is five hours behind UTC; the month-old day counts 0, while yesterday
				// and today keep their own dates and values.
				Assert.Equal(new[] { 0, 3000, 1200 }, new[] { graph[monthAgo], graph[DateTime.Today.AddDays(-1)], graph.GetValueOrDefault(DateTime.Today) });
			}
		});
	}

	[Fact]
	public void GoogleFitOffAndroidFails()
	{
		using (Sim sim = Start("IPhonePlayer"))
		{
			BaseDataController c = DataControllerRegistry.InitDataController("GoogleFit");
			Events ev = new Events(c);
			c.Login();
			// On another platform GoogleFit fails at once with "Not Android".
			Assert.Equal(new[] { "Not Android" }, ev.failures);
		}
	}

	[Fact]
	public void RegistryListsServicesForThePlatformAndBuild()
	{
		using (Sim sim = Start("Android", true))
		{
			// An Android debug build lists five services, in this order.
			Assert.Equal(new[] { "TestSteps", "FitBit", "Jawbone", "LifeLog", "GoogleFit" }, DataControllerRegistry.GetAvailableServices());
			Assert.Equal("Google Fit", DataControllerRegistry.GetName("GoogleFit"));
			Assert.NotNull(DataControllerRegistry.GetIcon("FitBit"));
			// An unknown name returns null and is logged.
			Assert.Null(DataControllerRegistry.InitDataController("Pedometer"));
			Assert.Contains("invalid data tracking service: Pedometer", sim.Log);
		}
		using (Sim sim = Start("IPhonePlayer", false))
		{
			// An iPhone release build lists only these three.
			Assert.Equal(new[] { "FitBit", "Jawbone", "HealthKit" }, DataControllerRegistry.GetAvailableServices());
		}
	}

	[Fact]
	public void NetworkMonitorReportsWhenTheVerdictFlips()
	{
		using (GameSim sim = new GameSim())
		{
			List<string> events = new List<string>();
			// The monitor's callbacks are replaced with recorders before time runs.
			NetworkMonitor.OnConnectionEstablished = () => events.Add("online");
			NetworkMonitor.OnConnectionLost = () => events.Add("offline");
			sim.Do("wait 3");
			// Within 3 seconds the first check reports online.
			Assert.Equal(new[] { "online" }, events);
			sim.Do("network off", "wait 21");
			// After 21 seconds without a network the loss is reported once, with the logged
			// reason.
			Assert.Equal(new[] { "online", "offline" }, events);
			Assert.Contains("Network connection offline: Reachability test failed.", sim.Log);
			sim.Do("network on", "wait 15");
			// Back online, one more event follows; nothing is reported while the verdict stays the
			// same.
			Assert.Equal(new[] { "online", "offline", "online" }, events);
		}
	}
}
