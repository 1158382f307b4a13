/*
 * Algae and cleaning, the painting tools, and the cheats (jobs G9, G22, G23).
 */
using System;
using ixbeZa;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives a simulated game with click, drag, tap, slider, toggle and wait commands, then checks the
/// tank's algae, the painting tools on the dirty glass and the cheat buttons. Three tests start
/// from DirtyTank, which runs StartInTank, FinishOnboarding and DismissHint, then any given
/// commands, then makes the algae show. One test sets the last-cleaned time directly and reads the
/// computed dirt level. Each GameSim is disposed by its using block, and the assertions read both
/// the save data and the text of sim.Screen.
/// </summary>
public class AlgaeTests
{
	/// <summary>
	/// The cast throws InvalidCastException if the tank's dirt layer is not a MobilePaint, which
	/// fails the calling test.
	/// </summary>
	static MobilePaint Glass() { return (MobilePaint)Tank.Instance.dirtyManager.layer; }

	/// <summary>
	/// The before commands run ahead of CheatShowAlgae, so they act on a glass that shows no algae
	/// yet.
	/// </summary>
	static GameSim DirtyTank(params string[] before)
	{
		GameSim sim = new GameSim();
		sim.StartInTank();
		sim.FinishOnboarding();
		sim.DismissHint();
		sim.Do(before);
		sim.Do("click CheatShowAlgae", "wait 0.5");
		return sim;
	}

	[Fact]
	public void TheGlassGetsDirtyByPhasesAndWipingCleansIt()
	{
		using (GameSim sim = DirtyTank("drag 500 500 100 450 0.3", "wait 1"))
		{
			Assert.Equal(30, Tank.Instance.dirtyManager.DirtyPercentage);
			Assert.Contains("( 360,  640) DirtyManager/AlgaeGlass: MobilePaint", sim.Screen);
			sim.Do("click MenuButton", "wait 1", "click EditButton");
			Assert.Contains("Please clean the algae first.", sim.Screen);
			sim.Do("click OK", "click MenuButton", "wait 1");
			// Thirteen rows, y = 40, 140, … 1240, are each dragged from x = 360 out to 0 and then
			// across to 720, sweeping the glass row by row.
			for (int y = 40; y < 1280; y += 100)
			{
				sim.Do("drag 360 " + y + " 0 " + y + " 0.5", "drag 360 " + y + " 720 " + y + " 0.5");
			}
			Assert.True(Tank.Instance.mIsClean);
			Assert.DoesNotContain("AlgaeGlass", sim.Screen);
			Assert.True(SaveLoad.gameData.tankData.mLastTimeCleaned > DateTime.Now.AddMinutes(-1));
		}
	}

	[Fact]
	public void TheDirtLevelFollowsTheHoursSinceCleaningUnlessASuckerFishLives()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			TankData tank = SaveLoad.gameData.tankData;
			float[] expected = { 0, 30, 60, 100 };
			int[] hours = { 7, 9, 30, 49 };
			// Each pass overwrites the last-cleaned time, so the later checks still see the final
			// pass's 49 hours: 0 while the sucker fish lives, and 100 once fishes[1] is marked
			// dead.
			for (int i = 0; i < hours.Length; i++)
			{
				tank.mLastTimeCleaned = DateTime.Now.AddHours(-hours[i]);
				Assert.Equal(expected[i], Tank.Instance.CalculateDirtyPercentage());
			}
			SaveLoad.gameData.AddFish(Tank.SuckerFishId);
			Assert.Equal(0, Tank.Instance.CalculateDirtyPercentage());
			SaveLoad.gameData.fishes[1].mCurrentState = FishStates.Dead;
			Assert.Equal(100, Tank.Instance.CalculateDirtyPercentage());
		}
	}

	[Fact]
	public void ThePaintingToolsChangeTheBrushTheModeAndClear()
	{
		using (GameSim sim = DirtyTank())
		{
			Assert.Contains("StartColour: picture colour (0.0, 0.0, 0.0, 0.0)", sim.Screen);
			sim.Do("slider BrushSize 30", "toggle FillMode on", "tap 210 140", "drag 360 210 500 210 0.3", "tap 648 320", "tap 648 320");
			Assert.Contains("BrushMode: toggle \"Brush\" on", sim.Screen);
			// The brush, mode and palette taps above must not wipe anything; the fraction stays 0
			// until the drag below.
			Assert.Equal(0, Glass().ClearedFraction());
			Assert.Equal(30, Glass().brushSize);
			sim.Do("drag 100 800 700 800 0.5");
			float wiped = Glass().ClearedFraction();
			Assert.True(wiped > 0.1f);
			sim.Do("tap 72 320");
			// Tapping at (72, 320) must undo more than half of what the drag wiped.
			Assert.True(Glass().ClearedFraction() < wiped / 2);
			sim.Do("tap 648 320", "drag 100 900 700 900 0.5");
			Assert.Contains("PaletteColours: picture", sim.Screen);
			Assert.True(Glass().ClearedFraction() < wiped / 2);
			sim.Do("tap 576 512", "wait 0.5");
			Assert.DoesNotContain("PaletteColours", sim.Screen);
			sim.Do("toggle FillMode on", "tap 360 700", "wait 0.2");
			Assert.True(Tank.Instance.mIsClean);
		}
	}

	[Fact]
	public void CheatsChangeMoneyAlgaeAndPlantsInDebugBuildsOnly()
	{
		using (GameSim sim = DirtyTank())
		{
			sim.Do("click CheatAddMoney");
			Assert.Equal(1000, SaveLoad.gameData.GetMoney());
			sim.Do("click CheatDeleteMoney");
			Assert.Equal(0, SaveLoad.gameData.GetMoney());
			sim.Do("click CheatClearAlgae", "wait 0.2");
			Assert.True(Tank.Instance.mIsClean);
			SaveLoad.gameData.RewardMoney(100, false);
			sim.Buy("Plants", "Grass");
			Assert.Equal(PlantStates.Seed, SaveLoad.gameData.plants[0].mState);
			sim.Do("click CheatCheatGrowPlants");
			Assert.Equal(PlantStates.Small, SaveLoad.gameData.plants[0].mState);
		}
		// A second game made with these arguments must show no test-steps button, and after the
		// app is reopened by its link, nothing on screen may mention Cheat.
		using (GameSim sim = new GameSim("Android", false))
		{
			sim.Do("wait 1");
			Assert.DoesNotContain("TestStepsButton", sim.Screen);
			sim.Do("click FitBitButton", "wait 0.5");
			sim.Do("send MainThreadProcessQueue OpenURL " + sim.AppLink(), "wait 3");
			Assert.DoesNotContain("Cheat", sim.Screen);
		}
	}
}
