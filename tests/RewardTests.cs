/*
 * Plants, rewards, bubbles and the rewarded video (jobs G10, G11, G24, G18).
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test starts from GameSim.RichTank, a tank past onboarding with the cheat's coins, so store
/// purchases can go through.
/// </summary>
public class RewardTests
{
	[Fact]
	public void PlantsGrowByStageWithTimeShakeAndBulbsGiveFood()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			sim.Buy("Plants", "Bulbs");
			sim.Do("click EditDone");
			PlantData plant = SaveLoad.gameData.plants.Single();
			Assert.Equal(PlantStates.Seed, plant.mState);
			// Setting the last update nine hours back and then pausing and resuming makes the game
			// judge growth anew, moving Seed to Small.
			plant.mLastUpdate = DateTime.Now.AddHours(-9);
			sim.Do("pause", "resume");
			Assert.Equal(PlantStates.Small, plant.mState);
			sim.Do("shake");
			Assert.Contains("Bulbs(Clone): Bulbs colour (0.2, 0.7, 0.2) playing plant_shake", sim.Screen);

			// This time the change is saved and the app restarted, so the 25-hour-old update is
			// read at boot.
			plant.mLastUpdate = DateTime.Now.AddHours(-25);
			SaveLoad.Save();
			sim.Restart();
			sim.Do("wait 3");
			// The plant is read again from the reloaded data rather than kept from before the
			// restart.
			plant = SaveLoad.gameData.plants.Single();
			Assert.Equal(PlantStates.Grown, plant.mState);
			int food = SaveLoad.gameData.foodAmount;
			sim.Tap(GameSim.Find<Bulbs>().gameObject);
			// A grown bulb pays 5 food on a tap and goes back to Seed.
			Assert.Equal(food + 5, SaveLoad.gameData.foodAmount);
			Assert.Equal(PlantStates.Seed, plant.mState);
		}
	}

	[Fact]
	public void TheFrogTurnsUpOnResumeAndPaysWhenTapped()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			Assert.Null(GameSim.Find<Frog>());
			sim.Do("pause", "resume", "wait 0.5");
			Assert.NotNull(GameSim.Find<Frog>());
			int money = SaveLoad.gameData.GetMoney();
			sim.Tap(GameSim.Find<FrogSprite>().gameObject);
			Assert.Equal(money + 5, SaveLoad.gameData.GetMoney());
			// After the first paid tap two sprites remain. Tapping both lifts the total to 15, so
			// each pays 5.
			Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<FrogSprite>().Length);
			foreach (FrogSprite sprite in UnityEngine.Object.FindObjectsOfType<FrogSprite>()) sim.Tap(sprite.gameObject);
			Assert.Equal(money + 15, SaveLoad.gameData.GetMoney());
			// With the last award pushed 31 minutes back, the next resume brings three sprites.
			LuckyItem.lastAwardedTime = DateTime.Now.AddMinutes(-31);
			sim.Do("pause", "resume", "wait 0.5");
			Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<FrogSprite>().Length);
		}
	}

	[Fact]
	public void TheTreasureChestOpensAtItsTimeAndPaysAfterAShake()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			// The time is written with ToString and read back by DateTime.Parse in the same
			// culture.
			PlayerPrefs.SetString("treasure_time", DateTime.Now.AddMinutes(-1).ToString());
			sim.Buy("Specials", "Treasure Chest");
			TreasureChest chest = GameSim.Find<TreasureChest>();
			sim.DragTo(chest, GameSim.Floor(-10, 40));
			sim.Do("click EditDone", "wait 1");
			DateTime next = DateTime.Parse(PlayerPrefs.GetString("treasure_time"));
			// Placing the chest moves its next time to tomorrow, between 08:00 and 19:59.
			Assert.Equal(DateTime.Today.AddDays(1), next.Date);
			Assert.InRange(next.Hour, 8, 19);
			Assert.Contains("Treasure Chest(Clone): Chest colour (0.7, 0.5, 0.1) playing chest_shaking", sim.Screen);
			int money = SaveLoad.gameData.GetMoney();
			sim.Tap(chest.gameObject);
			// A tap before any shake pays nothing.
			Assert.Equal(money, SaveLoad.gameData.GetMoney());
			sim.Do("shake", "wait 0.5", "shake", "wait 6");
			sim.Tap(chest.gameObject);
			sim.Do("wait 0.5");
			// the reward and a coin for every two shakes
			Assert.Equal(money + 51, SaveLoad.gameData.GetMoney());
			Assert.Contains("CoinAmount: text \"+51\"", sim.Screen);
		}
	}

	[Fact]
	public void TheOysterOpensWhenTodayBeatsTheAverageByFivePercent()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			GameData data = SaveLoad.gameData;
			// Today's 1050 is exactly 5% over the average of 1000, so the oyster stays closed.
			// Raising it to 1051 opens it after the 61-second wait, so the rule is strictly more
			// than 5%.
			data.averageSteps = 1000;
			data.stepsData.Clear();
			data.stepsData.Add(new StepsData(DateTime.Today.AddDays(-1), 900));
			data.stepsData.Add(new StepsData(DateTime.Today, 1050));
			sim.Buy("Specials", "Magic Oyster");
			MagicOyster oyster = GameSim.Find<MagicOyster>();
			sim.DragTo(oyster, GameSim.Floor(10, 40));
			sim.Do("click EditDone", "wait 2");
			Assert.Contains("MagicOyster colour (0.8, 0.8, 0.9) playing oyster_closed", sim.Screen);
			data.stepsData[1].mSteps = 1051;
			sim.Do("wait 61");
			Assert.Contains("playing oyster_open", sim.Screen);
			int money = data.GetMoney();
			sim.Tap(oyster.gameObject);
			Assert.Equal(money + 45, data.GetMoney());
			Assert.Equal(DateTime.Today, DateTime.Parse(PlayerPrefs.GetString("last_oyster")).Date);

			// the next day (the clock past midnight) it opens again and pays again
			bool eastIsAnotherDay = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "Etc/GMT-14").Date != DateTime.Today;
			Sim.InTimeZone(eastIsAnotherDay ? "Etc/GMT-14" : "Etc/GMT+12", () =>
			{
				sim.Do("wait 61");
				Assert.Contains("playing oyster_open", sim.Screen);
				sim.Tap(oyster.gameObject);
				// A second opening adds another 45, giving 90 in all.
				Assert.Equal(money + 90, data.GetMoney());
			});
		}
	}

	[Fact]
	public void TheHermitShellPaysThenWaits()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			sim.Buy("Specials", "Hermit Shell");
			HermitShell shell = GameSim.Find<HermitShell>();
			sim.DragTo(shell, GameSim.Floor(10, 40));
			sim.Do("click EditDone");
			int money = SaveLoad.gameData.GetMoney();
			sim.Tap(shell.gameObject);
			sim.Do("wait 0.5");
			sim.Tap(shell.gameObject);
			// Across both taps the balance rises by only 20.
			Assert.Equal(money + 20, SaveLoad.gameData.GetMoney());
			Assert.Contains("CoinAmount: text \"+20\"", sim.Screen);
		}
	}

	[Fact]
	public void TheMermaidsBubblesPopOnATapAndFishPlayWithThem()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			sim.Buy("Decorations", "Mermaid");
			sim.DragTo(GameSim.Find<Mermaid>(), GameSim.Floor(10, 40));
			sim.Do("click EditDone");
			// Polls every half second, for up to 30 seconds, until a bubble has grown past scale
			// 1.
			for (int i = 0; i < 60 && UnityEngine.Object.FindObjectsOfType<BubbleParticle>().Count(b => b.transform.localScale.x > 1) == 0; i++) sim.Do("wait 0.5");
			BubbleParticle big = UnityEngine.Object.FindObjectsOfType<BubbleParticle>().OrderByDescending(b => b.transform.localScale.x).First();
			// The bubble moves, so the tap aims where it will be one frame later: its position
			// plus its velocity times the frame time.
			Vector3 ahead = Camera.main.WorldToScreenPoint(big.transform.position + big.GetComponent<Rigidbody>().velocity * Standin.Player.FrameTime);
			sim.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", ahead.x, ahead.y));
			Assert.NotNull(GameObject.Find("BubblePop(Clone)"));

			Fish fish = GameSim.Find<Fish>();
			fish.ChangeState(FishStates.Swimming);
			BubbleParticle bubble = UnityEngine.Object.FindObjectsOfType<BubbleParticle>().First();
			// The bubble is stopped and put on the fish so the two overlap when the next frame
			// runs.
			bubble.GetComponent<Rigidbody>().velocity = Vector3.zero;
			bubble.transform.position = fish.transform.position;
			sim.Do("wait 0.1");
			Assert.Equal(FishStates.PlayingWithBubbles, fish.CurrentState);
		}
	}

	[Fact]
	public void ARewardedVideoDoublesStepCoinsForItsTime()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			sim.Do("click MenuButton", "wait 1", "click VideoButton");
			Assert.Contains("WatchVideo: button \"Watch Video\"", sim.Screen);
			sim.Do("click WatchVideo", "wait 0.5");
			GameData data = SaveLoad.gameData;
			int money = data.GetMoney();
			// While x2 is on, 1500 steps add 100 coins.
			data.UpdatePlayerMoney(1500);
			Assert.Equal(money + 100, data.GetMoney());
			Assert.Contains("MultiplierLabel: text \"x2\"", sim.Screen);
			// With the expiry a minute in the past, one short wait drops the multiplier back to 1.
			data.multiplierExpiration = DateTime.Now.AddMinutes(-1);
			sim.Do("wait 0.1");
			Assert.Equal(1, data.multiplier);
		}
	}
}
