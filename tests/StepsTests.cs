/*
 * Steps become coins (job G3): from a tracker chosen in the Login scene, and the rules the game
 * applies to daily steps, history and goal notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Checks how step counts turn into coins, first through the Login scene with a web tracker and
/// then by calling GameData directly on a started tank. The direct tests clear stepsData and set
/// the averages, multiplier and notification settings by hand. That way each expected coin amount
/// or record follows only from the values the test gives.
/// </summary>
public class StepsTests
{
	[Fact]
	public void StepsFromAWebTrackerBecomeCoinsAndHistorySetsTheAverage()
	{
		using (GameSim sim = new GameSim())
		{
			// Steps by days back: today 4500, then 8000, 6000, 3000 and 5000.
			sim.Steps((0, 4500), (1, 8000), (2, 6000), (5, 3000), (20, 5000));
			sim.Do("wait 1", "click JawboneButton", "wait 0.5");
			sim.Do("send MainThreadProcessQueue OpenURL " + sim.AppLink(), "wait 5");
			Assert.Contains("MoneyLabel: text \"85\"", sim.Screen);
			// 5300 is the mean of all five days, 26500 / 5.
			Assert.Equal(5300, SaveLoad.gameData.averageSteps);
			Assert.Equal(4500, SaveLoad.gameData.GetLastRecord().mSteps);
		}
	}

	[Fact]
	public void CoinsAreStepsOverTheAverageTimesTheMultiplier()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			GameData data = SaveLoad.gameData;
			int before = data.GetMoney();
			data.UpdatePlayerMoney(1500);
			// The expected gains for the same 1500 steps are 50 coins, then 25 once the average is
			// 6000, then 50 once the multiplier is 2.
			Assert.Equal(before + 50, data.GetMoney());
			data.averageSteps = 6000;
			data.UpdatePlayerMoney(1500);
			Assert.Equal(before + 75, data.GetMoney());
			data.multiplier = 2;
			data.UpdatePlayerMoney(1500);
			Assert.Equal(before + 125, data.GetMoney());
		}
	}

	[Fact]
	public void ASecondReportTheSameDayPaysTheDifferenceAndANewDayANewRecord()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			GameData data = SaveLoad.gameData;
			data.stepsData.Clear();
			int start = data.GetMoney();
			data.UpdateDailyStepsData(DateTime.Today, 3000);
			data.UpdateDailyStepsData(DateTime.Today, 4500);
			data.UpdateDailyStepsData(DateTime.Today, 4000);
			// The three same-day reports pay 150 coins in all and keep 4500 as the day's record,
			// so the lower 4000 neither lowers the record nor pays.
			Assert.Equal(start + 150, data.GetMoney());
			Assert.Equal(4500, data.GetLastRecord().mSteps);
			data.UpdateDailyStepsData(DateTime.Today.AddDays(1), 600);
			Assert.Equal(2, data.stepsData.Count);
			// A new date adds a second record and pays 20 coins for its 600 steps.
			Assert.Equal(start + 170, data.GetMoney());
		}
	}

	[Fact]
	public void HistoryAveragesAreSplitAtTheFirstLogin()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			GameData data = SaveLoad.gameData;
			// A first login two days ago puts the days six and five back before it, and yesterday
			// and today after it.
			data.firstLogin = DateTime.Today.AddDays(-2);
			data.stepsData.Clear();
			data.stepsData.Add(new StepsData(DateTime.Today.AddDays(-3), 100));
			int start = data.GetMoney();
			data.UpdateHistorcalData(new Dictionary<DateTime, int>
			{
				{ DateTime.Today.AddDays(-6), 4000 }, { DateTime.Today.AddDays(-5), 6000 },
				{ DateTime.Today.AddDays(-1), 1000 }, { DateTime.Today, 2000 }
			});
			// Before: (4000 + 6000) / 2 = 5000; after: (1000 + 2000) / 2 = 1500.
			Assert.Equal(5000, data.beforeAvgSteps);
			Assert.Equal(1500, data.afterAvgSteps);
			Assert.Equal(5000, data.averageSteps);
			// The record from three days back is kept, and after the update there are three
			// records and 60 more coins.
			Assert.Equal(3, data.stepsData.Count);
			Assert.Equal(start + 60, data.GetMoney());

			data.averageSteps = 0;
			data.UpdateHistorcalData(new Dictionary<DateTime, int> { { DateTime.Today.AddDays(-4), 1000 }, { DateTime.Today.AddDays(-1), 4000 } });
			// Here the day before the first login has 1000 steps and the day after has 4000, and
			// the expected average is 4000.
			Assert.Equal(4000, data.averageSteps);
		}
	}

	[Fact]
	public void GoalNotificationsFollowTheSettingsOncePerDay()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			GameData data = SaveLoad.gameData;
			data.stepsData.Clear();
			data.stepsData.Add(new StepsData(DateTime.Today.AddDays(-2), 2000));
			data.stepsData.Add(new StepsData(DateTime.Today.AddDays(-1), 3000));
			data.averageSteps = 2500;
			GameProgress.settingsNotifyAsItHappens = true;
			GameProgress.settingsNotifyMoreThanAverage = true;
			GameProgress.settingsNotifyMoreThanYesterday = false;
			// Both reports beat the average of 2500, yet the average message is logged once for
			// the day, and the yesterday message is turned off.
			data.UpdateDailyStepsData(DateTime.Today, 4000);
			data.UpdateDailyStepsData(DateTime.Today, 5000);
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(sim.Log, "You walked more than your average"));
			Assert.DoesNotContain("You walked more than yesterday", sim.Log);
		}
	}

	[Fact]
	public void TheStepsCheatAddsAHundred()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			sim.Do("click CheatAdd100Steps");
			int steps = SaveLoad.gameData.GetLastRecord().mSteps;
			sim.Do("click CheatAdd100Steps");
			// Each click adds 100 to today's record.
			Assert.Equal(steps + 100, SaveLoad.gameData.GetLastRecord().mSteps);
		}
	}
}
