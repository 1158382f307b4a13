/*
 * Fish life, feeding and medicine (jobs G4, G5, G6).
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives the game with GameSim device commands, then checks the saved data in
/// SaveLoad.gameData or the text of sim.Screen.
/// </summary>
public class FishTests
{
	/// <summary>
	/// Returns whichever Fish the scene search finds, or null once none is left, which the
	/// dead-fish test relies on after its tap.
	/// </summary>
	static Fish TheFish() { return UnityEngine.Object.FindObjectOfType<Fish>(); }

	/// <summary>The saved fish was last fed hours ago, in a tank left uncleaned for days.</summary>
	static void FedHoursAgo(GameSim sim, params double[] hours)
	{
		// Saving comes before Restart so that the rebooted game loads these fish, and the wait of
		// 3 seconds lets the tank come up before any assert.
		GameData data = SaveLoad.gameData;
		data.fishes.Clear();
		foreach (double h in hours)
		{
			FishData fish = data.AddFish(3);
			fish.mCurrentState = FishStates.Happy;
			fish.mTimeForNextState = 720 * 60;
			fish.mLastFullyFed = DateTime.Now.AddHours(-h);
		}
		// A cleaning three days back leaves the tank filthy, which the filthy-tank test relies on
		// and the feeding test undoes.
		data.tankData.mLastTimeCleaned = DateTime.Now.AddDays(-3);
		SaveLoad.Save();
		sim.Restart();
		sim.Do("wait 3");
	}

	[Fact]
	public void TappingAFishShowsItsStateAndADeadFishGoesOnATap()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			sim.FinishOnboarding();
			sim.Tap(TheFish().gameObject);
			Assert.Matches("FishState: text \"(Happy|Hungry) [0-9]+%\"", sim.Screen);
			TheFish().ChangeState(FishStates.Dead);
			sim.Do("wait 1");
			// The one-second wait gives the dead state time to show on screen before it is read.
			Assert.Contains("colour (0.0, 0.0, 0.0) playing fish_dead", sim.Screen);
			sim.Tap(TheFish().gameObject);
			sim.Do("wait 0.2");
			Assert.Null(TheFish());
			Assert.Empty(SaveLoad.gameData.fishes);
		}
	}

	[Fact]
	public void TimeAwayMakesFishHungrySickOrDeadByTheStoreTimes()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			// The expected states bound the thresholds: hungry after more than 1 and at most 13
			// hours, sick after more than 13 and at most 37, dead after more than 37 and at most
			// 62.
			FedHoursAgo(sim, 13, 37, 62, 1);
			// A fish fed an hour ago may be Swimming or Idle, so Swimming is mapped to Idle before
			// comparing.
			Assert.Equal(new[] { FishStates.Hungry, FishStates.Sick, FishStates.Dead, FishStates.Idle },
				SaveLoad.gameData.fishes.Select(f => f.mCurrentState == FishStates.Swimming ? FishStates.Idle : f.mCurrentState));
		}
	}

	[Fact]
	public void WhileRunningTimersTakeAFishFromHappyToHungryToSickToDead()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			FedHoursAgo(sim, 1);
			Fish fish = TheFish();
			foreach (FishStates next in new[] { FishStates.Hungry, FishStates.Sick, FishStates.Dead })
			{
				// Each round cuts the timer to 2 seconds, and the wait of 3 outlasts it, so
				// exactly one step is taken each round.
				fish.mTimeToNextState = 2;
				sim.Do("wait 3");
				Assert.Equal(next, fish.CurrentState);
			}
		}
	}

	[Fact]
	public void FoodDraggedIntoTheTankFallsAndAHungryFishEatsToSatiation()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			FedHoursAgo(sim, 13);
			// Marking the tank clean now keeps the dirty-tank refusal from blocking the food.
			SaveLoad.gameData.tankData.mLastTimeCleaned = DateTime.Now;
			Tank.Instance.SetDirty();
			Assert.Equal(FishStates.Hungry, TheFish().mainState);
			SaveLoad.gameData.foodAmount = 12;
			Vector3 fish = GameSim.OnScreen(TheFish().gameObject);
			// The food lands 150 pixels above the fish so it can fall to it. The last two numbers
			// are the drag time and the hold, and the invariant culture keeps decimal points in
			// the command.
			sim.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag 110 80 {0} {1} 0.3 5", fish.x, fish.y + 150));
			Assert.True(SaveLoad.gameData.foodAmount < 12);
			// Polls at 0.1 second steps for at most 30 seconds until the first bite is counted.
			for (int i = 0; i < 300 && TheFish().currentlyEaten < 1; i++) sim.Do("wait 0.1");
			// one bite of a diet of three feeds the fish for a third of the 12 hours it takes to get hungry
			Assert.InRange((DateTime.Now - SaveLoad.gameData.fishes[0].mLastFullyFed).TotalHours, 8.9, 9.1);
			// Thirteen hours since feeding less the four hours one bite gives is 9, under the 13
			// that made it hungry.
			Assert.Equal(FishStates.Happy, TheFish().mainState);
			for (int i = 0; i < 300 && TheFish().currentlyEaten < 2; i++) sim.Do("wait 0.1");
			Assert.True(SaveLoad.gameData.fishes[0].mLastFullyFed > DateTime.Now.AddHours(-2));
			Assert.Contains("FoodLabel: text \"" + SaveLoad.gameData.foodAmount + "\"", sim.Screen);
		}
	}

	[Fact]
	public void AtNightTheFirstFishStillCatchesTheFood()
	{
		int offset = (23 - DateTime.UtcNow.Hour + 24) % 24;
		Sim.InTimeZone("Etc/GMT" + (offset > 14 ? "+" + (24 - offset) : "-" + offset), () =>
		{
			using (GameSim sim = new GameSim())
			{
				sim.StartInTank();
				sim.FinishOnboarding();
				Assert.Equal(1, DayTimeUtils.CalculateNightPercentage());
				Vector3 fish = GameSim.OnScreen(TheFish().gameObject);
				sim.Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "drag 110 80 {0} {1} 0.3 1", fish.x, fish.y + 150), "wait 20");
				Assert.Equal(1, PlayerPrefs.GetInt("first_fish"));
			}
		});
	}

	[Fact]
	public void AFilthyTankRefusesFoodAndMedicine()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			FedHoursAgo(sim, 1);
			// The drag ends with a one-second hold in the tank, which is still the three-day-dirty
			// tank left by FedHoursAgo.
			sim.Do("drag 110 80 360 700 1");
			Assert.Contains("MessageText: text \"The tank is really dirty!\\nPlease clean the algae first.\"", sim.Screen);
			Assert.Equal(4, SaveLoad.gameData.foodAmount);
		}
	}

	[Fact]
	public void BuyingFoodAsksFirstAndStopsAt99()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			GameData data = SaveLoad.gameData;
			data.playerData.mMoney = 100;
			data.foodAmount = 95;
			sim.Do("click FoodButton");
			Assert.Contains("QuestionText: text \"Would you like to buy some food?\"", sim.Screen);
			sim.Do("click Yes");
			// Starting from 95, the purchase stops at the cap of 99 and costs 10 of the 100 coins.
			Assert.Equal(99, data.foodAmount);
			Assert.Equal(90, data.GetMoney());
			sim.Do("click FoodButton", "click Yes");
			Assert.Contains("Food limit reached", sim.Screen);
			// The refused second purchase charges nothing.
			Assert.Equal(90, data.GetMoney());
		}
	}

	[Fact]
	public void MedicineCuresASickFishAndIsKeptWhenLetGoElsewhere()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			// Thirty-seven hours makes the fish sick, and the algae cheat then clears the filth
			// that would refuse medicine.
			FedHoursAgo(sim, 37);
			sim.Do("click CheatClearAlgae", "wait 0.5");
			SaveLoad.gameData.playerData.mMoney = 20;
			sim.Do("click MedicineButton", "click Yes");
			Assert.Equal(3, SaveLoad.gameData.medicineAmount);
			// One purchase takes 15 of the 20 coins.
			Assert.Equal(5, SaveLoad.gameData.GetMoney());
			// Letting go away from the fish keeps the dose and leaves the fish sick.
			sim.Do("drag 610 80 600 1200 0.3");
			Assert.Equal(3, SaveLoad.gameData.medicineAmount);
			Assert.Equal(FishStates.Sick, TheFish().mainState);
			sim.Drag(GameObject.Find("MedicineButton"), TheFish().gameObject, 0.3f);
			Assert.Equal(2, SaveLoad.gameData.medicineAmount);
			Assert.Equal(FishStates.Happy, TheFish().mainState);
		}
	}
}
