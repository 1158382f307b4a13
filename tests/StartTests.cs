/*
 * The start of the game (jobs G1, G2): first run and later runs, the tracker choice, a corrupt save.
 */
using System;
using System.IO;
using Parse;
using Standin;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the game's start through GameSim: a first run that builds a new game, a later run that
/// reloads the saved one, a remembered tracker choice, a refused tracker login and an unreadable
/// save file. Each test starts on a fresh simulated device. sim.Restart runs the game again over
/// the same data folder, so whatever the earlier run saved is what the next run finds.
/// </summary>
public class StartTests
{
	[Fact]
	public void FirstRunMakesANewGameAndALaterRunBringsItBack()
	{
		using (GameSim sim = new GameSim())
		{
			sim.Do("wait 1");
			Assert.Contains("TestStepsButton: button \"Test Steps\"", sim.Screen);
			sim.Do("click TestStepsButton", "wait 1");
			Assert.Equal("FishTank", Application.loadedLevelName);
			Assert.Contains("SplashScreen", sim.Screen);
			sim.Do("wait 2");
			string screen = sim.Screen;
			Assert.DoesNotContain("SplashScreen", screen);
			// A new game starts with 4 food and a single fish with id 5.
			Assert.Contains("FoodLabel: text \"4\"", screen);
			Assert.Contains("Betta(Clone): Fish", screen);
			Assert.Contains("new user created", sim.Log);
			Assert.Equal(new[] { 5 }, SaveLoad.gameData.fishes.ConvertAll(f => f.id));
			Assert.True(DataManager.Instance.StoreData["results"].Count > 20 && DataManager.Instance.DialogData != null && DataManager.Instance.AlgaeData != null);

			SaveLoad.gameData.playerData.mMoney = 123;
			SaveLoad.gameData.foodAmount = 7;
			// The money and food set here must survive the save and the restart.
			SaveLoad.Save();
			sim.Restart();
			sim.Do("wait 4");
			screen = sim.Screen;
			Assert.Equal("FishTank", Application.loadedLevelName);
			Assert.Contains("MoneyLabel: text \"123\"", screen);
			Assert.Contains("FoodLabel: text \"7\"", screen);
			Assert.Contains("Betta(Clone): Fish", screen);
			Assert.Single(SaveLoad.gameData.fishes);
			// Only the log after the last "DONE LOADING" is searched, so the backend login is seen
			// after the second run has finished loading.
			Assert.Contains("parse login success", sim.Log.Substring(sim.Log.LastIndexOf("DONE LOADING")));
		}
	}

	[Fact]
	public void TrackerChoiceIsRememberedAndAFailedLoginForgetsIt()
	{
		using (GameSim sim = new GameSim())
		{
			sim.Steps((0, 3000));
			sim.Do("wait 1", "click FitBitButton", "wait 1");
			sim.Do("send MainThreadProcessQueue OpenURL " + sim.AppLink(), "wait 2");
			Assert.Equal("FishTank", Application.loadedLevelName);
			Assert.Equal("FitBit", PlayerPrefs.GetString("TrackingService"));
			Assert.Contains("History", sim.Log);

			sim.Restart();
			sim.Do("wait 2");
			Assert.Equal("FishTank", Application.loadedLevelName);
			// The restart reuses the stored tokens, so the browser opened only once, at the first
			// sign-in.
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(sim.Log, @"\[browser\] opens"));

			// With both tokens gone the next start must sign in again; refusing that sign-in
			// returns to the Login scene and forgets the choice.
			PlayerPrefs.DeleteKey("FitBitAccessToken");
			PlayerPrefs.DeleteKey("FitBitRefreshToken");
			sim.Restart();
			sim.Do("wait 1", "send MainThreadProcessQueue OpenURL app://fitbit?error=access_denied", "wait 1");
			Assert.Equal("Login", Application.loadedLevelName);
			Assert.False(PlayerPrefs.HasKey("TrackingService"));
		}
	}

	[Fact]
	public void CorruptSaveShowsAMessageAndStartsANewGame()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			File.WriteAllText(Path.Combine(sim.Data, "save.bytes"), "not a save");
			sim.Restart();
			sim.Do("wait 3");
			Assert.Contains("MessageText: text \"Your save file is corrupted!\"", sim.Screen);
			// The new game has the same first fish and food as a first run.
			Assert.Equal(new[] { 5 }, SaveLoad.gameData.fishes.ConvertAll(f => f.id));
			Assert.Equal(4, SaveLoad.gameData.foodAmount);
		}
	}
}
