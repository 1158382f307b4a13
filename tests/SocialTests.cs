/*
 * Friends, the cloud save and crash reports (jobs G14, G15, G21). Friends' devices are stood for by
 * their rows on the backend and their entries in the Facebook user file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Parse;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the game through GameSim to check Facebook linking, friend hook-ups, the cloud save and
/// crash uploads. The backend rows and the Facebook account file are set up by hand before or
/// during each scenario. FacebookAccount must run before the game logs in: LinkedTank writes it
/// before StartInTank, and the failed-login test writes it only after the first failure. Player and
/// HookupListWith101 seed friends' backend rows, and Hookups reads one SocialData row back so a
/// test can check both sides of a hook-up. Most tests begin from LinkedTank, which ends with this
/// device logged in through the Friends menu.
/// </summary>
public class SocialTests
{
	/// <summary>This device's Facebook account: user 100 with friends 101 to 106 (the last does not play), and app requests.</summary>
	static void FacebookAccount(GameSim sim, params (string from, string data)[] requests)
	{
		// The range is 101 to 106 and only ids below 106 count as installed, so friend 106 is the
		// one friend an invite can reach. Request ids run r0, r1 and so on, in the order the
		// tuples are passed.
		var account = new
		{
			appId = "tank-app",
			user = new { id = "100", name = "Ana" },
			friends = Enumerable.Range(101, 6).Select(i => new { id = i.ToString(), name = "Friend" + i, picture = "", installed = i < 106 }).ToArray(),
			apprequests = requests.Select((r, i) => new { id = "r" + i, from = new { id = r.from, name = "Friend" + r.from }, message = "hi", data = r.data }).ToArray()
		};
		// The file goes into sim.Data, the folder the game reads, and writing it again replaces
		// the earlier account.
		File.WriteAllText(Path.Combine(sim.Data, "facebook.json"), JsonSerializer.Serialize(account));
	}

	/// <summary>A friend who plays: a backend user with public totals and a social row with the given hook-ups.</summary>
	static void Player(string facebookId, int steps, int money, Dictionary<string, string> hookups)
	{
		ParseObject user = new ParseObject("_User");
		user["username"] = "friend" + facebookId;
		user["facebookId"] = facebookId;
		user["totalSteps"] = steps;
		user["totalMoney"] = money;
		// Both saves are started without waiting on them, unlike the save of this device's row in
		// HookupListWith101.
		user.SaveAsync();
		ParseObject social = new ParseObject("SocialData");
		social["facebookId"] = facebookId;
		// The map goes from a friend's Facebook id to a state; these tests use "pending" and
		// "accepted".
		social["hookupFriends"] = hookups;
		social.SaveAsync();
	}

	static Dictionary<string, object> Hookups(string facebookId)
	{
		// Single throws unless exactly one SocialData row carries the id, so each player must be
		// created only once per test.
		return ParseObject.GetQuery("SocialData").WhereEqualTo("facebookId", facebookId).FindAsync().Result.Single().Get<Dictionary<string, object>>("hookupFriends");
	}

	/// <summary>Friend 101 is hooked up with this device's player and the other friends play too; the hook-up list, opened again
	/// once the hook-ups are in, in id order.</summary>
	static FriendsHookUpUIElement[] HookupListWith101(GameSim sim, params string[] others)
	{
		// 101's row already lists this device (100) as accepted, and the entry written below on
		// this device's row completes the pair on both sides.
		Player("101", 0, 0, new Dictionary<string, string> { { "100", "accepted" } });
		foreach (string id in others) Player(id, 0, 0, new Dictionary<string, string>());
		ParseObject mine = ParseObject.GetQuery("SocialData").WhereEqualTo("facebookId", "100").FindAsync().Result.Single();
		mine["hookupFriends"] = new Dictionary<string, string> { { "101", "accepted" } };
		// This save is waited for so that the reopened list loads the new hook-up.
		mine.SaveAsync().Wait();
		// The list is opened, closed and opened again from the Friends menu so that it is rebuilt
		// after the hook-ups are stored.
		sim.Do("click HookupFriends", "wait 1", "click CloseHookups", "click FriendsButton", "click HookupFriends", "wait 1");
		// Ordering by id makes index 0 friend 101, index 1 friend 102, and so on.
		return UnityEngine.Object.FindObjectsOfType<FriendsHookUpUIElement>().OrderBy(f => f.GetID()).ToArray();
	}

	static GameSim LinkedTank(params (string from, string data)[] requests)
	{
		GameSim sim = new GameSim();
		// The account file must exist before the game starts so that the login below finds it.
		FacebookAccount(sim, requests);
		sim.StartInTank();
		sim.FinishOnboarding();
		sim.Do("click MenuButton", "wait 1", "click FriendsButton", "click FacebookLogin", "wait 1");
		return sim;
	}

	[Fact]
	public void FacebookLoginLinksTheAccountAndTheFriendListShowsStepsAndCoins()
	{
		using (GameSim sim = LinkedTank())
		{
			Player("101", 5000, 300, new Dictionary<string, string>());
			Assert.True(ParseFacebookUtils.IsLinked(ParseUser.CurrentUser));
			Assert.Equal("100", SaveLoad.socialData.facebookID);
			Assert.True(SaveLoad.gameData.playerData.mLinkedToFacebook);

			sim.Do("toggle TankVisible on", "click SaveFriendOptions", "wait 1");
			// Saving the friend options writes the tank visibility onto the backend user row that
			// has this Facebook id.
			Assert.True(ParseUser.Query.WhereEqualTo("facebookId", "100").FindAsync().Result.Single().Get<bool>("tankVisibility"));

			sim.Do("click FriendsButton", "click InviteFriends", "wait 0.5");
			// Only friend 106 is not installed, so the invite goes to that one friend and the
			// message counts one.
			Assert.Contains("request \"Come and keep a fish tank with me!\" sent to 106", sim.Log);
			Assert.Contains("1 friend invited.", sim.Screen);
			sim.Do("click OK", "click FriendList", "wait 1");
			string screen = sim.Screen;
			// The list shows the friend's backend username and the totals given to Player above.
			Assert.Contains("Name: text \"friend101\"", screen);
			Assert.Contains("Steps: text \"steps: 5000\"", screen);
			Assert.Contains("Money: text \"300\"", screen);
		}
	}

	[Fact]
	public void HookupsAreLimitedToFourAndInvitationsAreAcceptedOrRejected()
	{
		// Three app requests wait on the account: hook-ups from 105 and 101, and a gift from 103.
		using (GameSim sim = LinkedTank(("105", "Hookup"), ("101", "Hookup"), ("103", "Gift")))
		{
			foreach (string id in new[] { "101", "102", "103", "104", "105" })
			{
				Player(id, 0, 0, new Dictionary<string, string> { { "100", "pending" } });
			}
			sim.Do("click HookupFriends", "wait 1");
			foreach (FriendsHookUpUIElement friend in UnityEngine.Object.FindObjectsOfType<FriendsHookUpUIElement>().OrderBy(f => f.GetID()))
			{
				// All five toggles are tapped in id order; the fifth tap leaves its toggle off
				// because at most four can be on.
				sim.Tap(friend.toggle.gameObject);
			}
			Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Toggle>().Count(t => t.name.StartsWith("Hookup") && t.isOn));
			sim.Do("click SendHookups", "wait 1");
			// Only the four checked friends, 101 to 104, are sent, each as pending.
			Assert.Equal(new[] { "101", "102", "103", "104" }, Hookups("100").Keys.OrderBy(k => k));
			Assert.All(Hookups("100").Values, v => Assert.Equal("pending", v));

			// After the restart the requests are asked in the order they were sent, 105 before
			// 101.
			sim.Restart();
			sim.Do("wait 3");
			Assert.Contains("Friend105 wants to hook up with you. Accept?", sim.Screen);
			sim.Do("click Yes", "wait 1");
			Assert.Contains("Friend101 wants to hook up with you. Accept?", sim.Screen);
			sim.Do("click No", "wait 1");
			// Accepting writes "accepted" on both rows; refusing removes this device from 101's
			// row.
			Assert.Equal("accepted", Hookups("105")["100"]);
			Assert.Equal("accepted", Hookups("100")["105"]);
			Assert.False(Hookups("101").ContainsKey("100"));
			Assert.Contains("105", SaveLoad.socialData.hookupFriends);
			// Every handled request, the gift included, is deleted from the account file.
			Assert.Equal("[]", JsonDocument.Parse(File.ReadAllText(Path.Combine(sim.Data, "facebook.json"))).RootElement.GetProperty("apprequests").ToString());
		}
	}

	[Fact]
	public void ARemovalSentWithAdditionsIsKeptOnBothSides()
	{
		using (GameSim sim = LinkedTank())
		{
			// Friends with an id below 104 are 101, 102 and 103; tapping them unchecks 101, which
			// was hooked up, and checks the other two.
			foreach (FriendsHookUpUIElement friend in HookupListWith101(sim, "102", "103").Where(f => int.Parse(f.GetID()) < 104))
			{
				sim.Tap(friend.toggle.gameObject);
			}
			sim.Do("click SendHookups", "wait 1");
			Assert.Equal(new[] { "102", "103" }, Hookups("100").Keys.OrderBy(k => k));
			// The removal sent along with the additions also clears this device from 101's row.
			Assert.Empty(Hookups("101"));

			sim.Do("click OK", "network off", "click FriendsButton", "click HookupFriends", "wait 1");
			Assert.Contains("MessageText: text \"Your online game could not be loaded.\"", sim.Screen);
		}
	}

	[Fact]
	public void AHookupCheckedAgainKeepsItsPlaceAndOneUncheckedIsNotAsked()
	{
		using (GameSim sim = LinkedTank())
		{
			FriendsHookUpUIElement[] friends = HookupListWith101(sim, "102", "103", "104", "105");
			// Taps by index: 101 off then on again, then 102, 103 and 104 on (four in all), 105
			// refused, then 104 off, leaving 101, 102 and 103.
			foreach (int i in new[] { 0, 0, 1, 2, 3, 4, 3 }) sim.Tap(friends[i].toggle.gameObject);
			Assert.False(friends[4].toggle.isOn);
			sim.Do("click SendHookups", "wait 1");
			Assert.Equal(new[] { "101", "102", "103" }, Hookups("100").Keys.OrderBy(k => k));
			// 101 stays accepted rather than pending, so it is not asked again.
			Assert.Equal("accepted", Hookups("101")["100"]);
		}
	}

	[Fact]
	public void AnInviteWhoseLoginFailedIsNotSentAtTheNextLogin()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			sim.FinishOnboarding();
			// No account file exists yet, so inviting fails at the Facebook login.
			sim.Do("click MenuButton", "wait 1", "click FriendsButton", "click InviteFriends", "wait 1");
			Assert.Contains("MessageText: text \"You could not log in to Facebook.\"", sim.Screen);
			FacebookAccount(sim);
			sim.Do("click OK", "click FacebookLogin", "wait 1");
			Assert.True(ParseFacebookUtils.IsLinked(ParseUser.CurrentUser));
			// Once logged in, the invite from the failed attempt is not sent.
			Assert.DoesNotContain("sent to 106", sim.Log);
		}
	}

	[Fact]
	public void TheSaveGoesToTheBackendAndALinkedAccountCanLoadItBack()
	{
		using (GameSim sim = LinkedTank())
		{
			SaveLoad.gameData.RewardMoney(777, false);
			SaveLoad.Save();
			// Pausing after the save uploads it; the user's gamedata file and the PublicUser row
			// then hold the coins and the tracker name.
			sim.Do("pause", "wait 0.5", "resume");
			ParseUser user = ParseUser.Query.WhereEqualTo("facebookId", "100").FindAsync().Result.Single();
			Assert.True(File.Exists(user.Get<ParseFile>("gamedata").Url.LocalPath));
			ParseObject stats = ParseObject.GetQuery("PublicUser").FindAsync().Result.Single();
			Assert.Equal(777, stats.Get<int>("coins"));
			Assert.Equal("TestSteps", stats.Get<string>("tracker"));

			// Deleting the local save, the social data, the preferences and the session makes the
			// next start a new game, while the account file stays.
			foreach (string file in new[] { "save.bytes", "saveSocialData.gd", "PlayerPrefs.json", "facebook-session.json" }) File.Delete(Path.Combine(sim.Data, file));
			sim.Restart();
			sim.StartInTank();
			sim.FinishOnboarding();
			Assert.Equal(0, SaveLoad.gameData.GetMoney());
			sim.Do("click MenuButton", "wait 1", "click FriendsButton", "click FacebookLogin", "wait 1");
			Assert.Contains("Do you want to load previous data?", sim.Screen);
			// Answering yes loads the uploaded save, which brings the 777 coins back.
			sim.Do("click Yes", "wait 2");
			Assert.Equal(777, SaveLoad.gameData.GetMoney());
			Assert.Contains("Previous data loaded", sim.Screen);
		}
	}

	[Fact]
	public void CrashReportsAreSentAsOneBackendObjectAtTheLoginScreen()
	{
		using (GameSim sim = new GameSim())
		{
			Directory.CreateDirectory(Path.Combine(sim.Data, "crashes"));
			File.WriteAllText(Path.Combine(sim.Data, "crashes", "1.txt"), "NullReferenceException in Fish.Update");
			File.WriteAllText(Path.Combine(sim.Data, "crashes", "2.txt"), "OutOfMemory");
			sim.Restart();
			sim.Do("wait 1");
			string description = ParseObject.GetQuery("CrashReports").FindAsync().Result.Single().Get<string>("description");
			// Both reports go into one CrashReports object, one per file in file order: a
			// timestamp of six numbers joined by underscores, a line break, the file's text and a
			// blank line.
			Assert.Matches(@"^\d{4}_\d\d_\d\d_\d\d_\d\d_\d\d\nNullReferenceException in Fish.Update\n\n\d{4}_\d\d_\d\d_\d\d_\d\d_\d\d\nOutOfMemory\n\n$", description);
		}
	}
}
