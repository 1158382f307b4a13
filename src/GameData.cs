/*
 * Serializable save-game state: owned tank items, money, food and medicine stocks, and a per-day
 * step history. Step updates flow from UpdateDailyStepsData or UpdateHistorcalData into
 * CountSteps, which refreshes totalSteps. They then go to UpdatePlayerMoney, which turns new steps
 * into coins scaled by averageSteps and multiplier, and SaveLoad.Save persists the result. Most
 * money and stock changes also push the new value to UiController labels.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

[Serializable]
public class GameData {
	public DateTime firstLogin = DateTime.Now;
	public DateTime multiplierExpiration = DateTime.Now;
	public int multiplier = 1;

	public List<StepsData> stepsData = new List<StepsData>();
	public List<PlantData> plants = new List<PlantData>();
	public List<FishData> fishes = new List<FishData>();
	public List<DecorativeData> decorativeItems = new List<DecorativeData>();
	public List<SpecialData> specialItems = new List<SpecialData>();

	public OnboardingData onboarding = new OnboardingData();

	// Player
	public PlayerData playerData = new PlayerData();
	public TankData tankData = new TankData();

	public int totalSteps = 0;
	public int averageSteps = 0;
	public int afterAvgSteps = 0;
	public int beforeAvgSteps = 0;

	// Stats Menu
	public int foodAmount = 0;
	public int medicineAmount = 0;

	// Premium
	public bool isGrapPermanent = false;

	/// <summary>
	/// Returns the most recently appended record, or null when the history is empty; the step
	/// methods treat that entry as the latest day.
	/// </summary>
	public StepsData GetLastRecord() {
		if (stepsData.Count > 0)
			return stepsData [stepsData.Count - 1];
		else
			return null;
	}
		
	/// <summary>
	/// Second-to-last entry, or null with fewer than two records.
	/// </summary>
	public StepsData GetRecordFromYesterday() {
		if (stepsData.Count > 1)
			return stepsData [stepsData.Count - 2];
		else
			return null;
	}

	// Item Methods
	public FishData AddFish(int id) {
		FishData fishData = new FishData (id);
		fishes.Add (fishData);
		return fishData;
	}

	/// <summary>
	/// Removes only the first fish whose id matches, so later duplicates stay.
	/// </summary>
	public void RemoveFish(int id) {
		for (int i = 0; i < fishes.Count; i++) {
			if (fishes[i].id == id) {
				fishes.RemoveAt (i);
				break;
			}
		}

	}

	public PlantData AddPlant(int id) {
		PlantData plantData = new PlantData (id);
		plants.Add (plantData);
		return plantData;
	}

	public void RemovePlant(PlantData plant) {
			plants.Remove (plant);
	}

	public DecorativeData AddDecorative(int id) {
		DecorativeData decorativeData = new DecorativeData (id);
		decorativeItems.Add (decorativeData);
		return decorativeData;
	}

	public void RemoveDecorative(DecorativeData decorative) {
		decorativeItems.Remove (decorative);
	}

	public SpecialData AddSpecial(int id) {
		SpecialData specialData = new SpecialData (id);
		specialItems.Add (specialData);
		return specialData;
	}

	public void RemoveSpecial(SpecialData special) {
		specialItems.Remove (special);
	}

	// Money Methods
	public void RewardMoney(int amount, bool showDialog = true) {
		playerData.mMoney += amount;
		UiController.Instance.CountUpMoneyLabel(this.GetMoney());

		if (showDialog && amount >= 10) {
			CoinRewardScript.instance.Show (amount, 1f);
		}
	}

	/// <summary>
	/// Same credit as RewardMoney, but it never shows the coin dialog.
	/// </summary>
	public void AddDebugMoney(int amount) {
		playerData.mMoney += amount;
		UiController.Instance.CountUpMoneyLabel(this.GetMoney());
	}
	public void DeleteDebugMoney() {
		playerData.mMoney = 0; 
		UiController.Instance.UpdateMoneyLabels (this.GetMoney());
	}

	/// <summary>
	/// Also accumulates mMoneySpent, and the label is set directly rather than counted up.
	/// </summary>
	public void SpendMoney(int amount) {
		playerData.mMoney -= amount;
		playerData.mMoneySpent += amount;
		UiController.Instance.UpdateMoneyLabels (this.GetMoney());
	}

	/// <summary>
	/// Searches the lists of SaveLoad.gameData, not of this instance; a category without a case
	/// returns false.
	/// </summary>
	public bool HasItem(int id, ItemCategory category) {
		bool exists = false;
		switch (category) {
		case ItemCategory.Special:
			SpecialData sp = SaveLoad.gameData.specialItems.Find (x => x.id == id);
			if (sp != null) {
				exists = true;
			}
			break;
		case ItemCategory.Decoration:
			DecorativeData dv = SaveLoad.gameData.decorativeItems.Find (x => x.id == id);
			if (dv != null) {
				exists = true;
			}
			break;
		case ItemCategory.Fish:
			FishData f = SaveLoad.gameData.fishes.Find (x => x.id == id);
			if (f != null) {
				exists = true;
			}
			break;
		case ItemCategory.Plant:
			PlantData p = SaveLoad.gameData.plants.Find (x => x.id == id);
			if (p != null) {
				exists = true;
			}
			break;
		}

		return exists;
	}

	public int GetMoney() {
		return playerData.mMoney;
	}

	// Steps
	private void CountSteps() {
		totalSteps = 0;
		foreach (var element in stepsData) {
			totalSteps += element.mSteps;
		}
	}

	/// <summary>
	/// Caps the stock at 99: with 95 in stock and quantity 10, 95+10 exceeds 99, so 4 is added and
	/// the stock ends at 99.
	/// </summary>
	public void SetFood(int quantity) {
		if (foodAmount <= 99) {

			foodAmount += (foodAmount + quantity) > 99 ? 99-foodAmount : quantity;
				
			UiController.Instance.UpdateFoodLabel (foodAmount);
		}
	}

	public void SetMedicine(int quantity) {
		if (medicineAmount <= 99) {

			medicineAmount += (medicineAmount + quantity) > 99 ? 99-medicineAmount : quantity; 

			UiController.Instance.UpdateMedicineLabel(medicineAmount);
		}
	}

	/// <summary>
	/// steps is treated as the running total for that date. Only the increase over a same-day
	/// record becomes coins, and a new record is added when the gap from the last record is under
	/// two days; otherwise nothing is stored or converted.
	/// </summary>
	public void UpdateDailyStepsData(DateTime date, int steps) {

		StepsData lastEntry = GetLastRecord ();
		int stepsToConvert = 0;

		if (lastEntry == null) {
			//First one ever!
			Debug.Log ("First Record, Date: " + date.ToString () + " Steps: " + steps.ToString ());
			stepsData.Add (new StepsData (date, steps));
			stepsToConvert = steps;
		} else {
			if (lastEntry.mDate.Date == date.Date) {
				//Adding to a previous instance
				if (steps > lastEntry.mSteps) {
					// Example: a last record of 4000 and an incoming 5000 give 1000 steps to
					// convert and store 5000; a lower figure converts nothing.
					stepsToConvert = steps - lastEntry.mSteps;
					lastEntry.mSteps = steps;
				}

			} else {
				
				TimeSpan span = date.Date - lastEntry.mDate;
				if (span.TotalDays < 2) {
					//New entry for a complete day.
					stepsData.Add (new StepsData (date, steps));
					stepsToConvert = steps;
				}
			}
		}

		CountSteps ();
		UpdatePlayerMoney (stepsToConvert);


		// Goal checks use today's, yesterday's and the average figures, and they run only once
		// more than two records exist.
		if (stepsData.Count > 2) {
			NotificationController.Instance.CheckGoal (GetLastRecord ().mSteps, averageSteps, GetRecordFromYesterday ().mSteps);
		}
		
		GameController.Instance.GrowPlants ();
		SaveLoad.Save ();

		//Analytics
		string eventString = "UpdateSteps";
		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		parameters.Add ("steps", stepsToConvert);
		parameters.Add ("average", SaveLoad.gameData.averageSteps);
		parameters.Add ("total", SaveLoad.gameData.totalSteps);
		parameters.Add ("today_total", steps);
		parameters.Add ("tracker", TrackingServiceController.Instance.TrackingServiceName);
		Mixpanel.SendEvent (eventString, parameters);

	}

	/// <summary>
	/// Coins are the steps as a percentage of averageSteps, or of a 3000-step baseline when there
	/// is no average. For example, 1500 steps at a 3000 average gives 50, which multiplier 2
	/// doubles to 100 before rounding.
	/// </summary>
	public void UpdatePlayerMoney(int stepsToConvert) {
		float moneyReward = 0;
		if (stepsToConvert > 0) {
			if (averageSteps > 0) {
				moneyReward = ((float)stepsToConvert / (float)averageSteps) * 100f;
			} else {
				moneyReward = ((float)stepsToConvert / 3000f) * 100f;
			}
		}

		// A multiplier of zero or less leaves the reward unscaled.
		if (multiplier > 0) {
			moneyReward *= multiplier;
		}

		playerData.mMoney += Mathf.RoundToInt (moneyReward);
		UiController.Instance.CountUpMoneyLabel (this.GetMoney ());
	}

	/// <summary>
	/// Appends days later than the last record and converts their steps. It splits all days at
	/// firstLogin to average before and after install, picks averageSteps, then queries fresh
	/// tracking data, recounts, pays and saves.
	/// </summary>
	public void UpdateHistorcalData(Dictionary<DateTime,int> data) {
		int convertedSteps = 0;

		// Tally Averages
		Dictionary<DateTime,int> dataBefore = new Dictionary<DateTime, int>();
		Dictionary<DateTime,int> dataAfter = new Dictionary<DateTime, int>();

		foreach(var key in data.Keys) {
			StepsData lastEntry = GetLastRecord ();
			// With an empty history nothing is appended. The last record is re-read on each pass,
			// so each appended day raises the threshold.
			if (lastEntry != null && key.Date > lastEntry.mDate.Date) {
				stepsData.Add (new StepsData (key.Date, data[key]));
				convertedSteps += data [key];
			}

			if (key.Date < SaveLoad.gameData.firstLogin) {
				if (dataBefore.ContainsKey (key.Date)) {
					dataBefore [key.Date] += data [key];
				} else {
					dataBefore [key.Date] = data [key];
				}

			} else {
				if (dataAfter.ContainsKey (key.Date)) {
					dataAfter [key.Date] += data [key];
				} else {
					dataAfter [key.Date] = data [key];
				}
			}
		}

		// The pre-install average is only recomputed while averageSteps is below 3000.
		if (dataBefore.Count > 0 && averageSteps < 3000) {
			beforeAvgSteps = (int)Math.Round(dataBefore.Select (t => t.Value).ToList ().Average ());
		}

		if (dataAfter.Count > 0) {
			afterAvgSteps = (int)Math.Round(dataAfter.Select (t => t.Value).ToList ().Average ());
		}

		// The post-install average wins only when it beats a pre-install average under 3000:
		// before 2000 and after 5000 give 5000, while before 4000 and after 6000 give 4000.
		if (beforeAvgSteps < afterAvgSteps && beforeAvgSteps < 3000) {
			averageSteps = afterAvgSteps;
		} else {
			averageSteps = beforeAvgSteps;
		}

		if (dataBefore.Count == 0 && dataAfter.Count == 0 && TrackingServiceController.Instance.TrackingServiceName == "GoogleFit") {
			// Show examples to the user for how to fully fit GoogleFit to the data service.
			GoogleFitGetAppScript.Instance.Show ();
		}

		TrackingServiceController.DataController.QueryForTrackingData (TrackingServiceController.DataController.TrackingType);

		CountSteps ();
		UpdatePlayerMoney (convertedSteps);

		SaveLoad.Save ();

		//Analytics
		string eventString = "UpdateStepHistory";
		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		parameters.Add ("steps", convertedSteps);
		parameters.Add ("beforeAverage", beforeAvgSteps);
		parameters.Add ("afterAverage", afterAvgSteps);
		// Counts the distinct dates on or after firstLogin.
		parameters.Add ("daysSinceInstall", dataAfter.Count );
		parameters.Add ("tracker", TrackingServiceController.Instance.TrackingServiceName);
		Mixpanel.SendEvent (eventString, parameters);

	}

	/// <summary>
	/// Ratio of totalSteps to averageSteps times the days since midnight of the first-login day.
	/// Two days at a 5000 average expect 10000, so 8000 steps gives 0.8; a zero expectation returns
	/// 0.
	/// </summary>
	public float GetTotalProgressVsAvg() {
		DateTime centered = new DateTime (firstLogin.Year, firstLogin.Month, firstLogin.Day, 0, 0, 0);
		float daysSinceFirstLogin = (float)(DateTime.Now - centered).TotalDays;
		float expectedSteps = daysSinceFirstLogin * averageSteps;
		float progress = expectedSteps > 0 ? (float)totalSteps / expectedSteps : 0;
		return progress;
	}

	public int ItemsAmount () {
		int amount = 0;

		amount = amount + fishes.Count;
		amount = amount + plants.Count;
		amount = amount + specialItems.Count;
		amount = amount + decorativeItems.Count;

		return amount;
	}

	/// <summary>
	/// After this runs, playerData is null, so money calls such as GetMoney need a new PlayerData
	/// assigned first.
	/// </summary>
	public void CleanGameData () {
		this.fishes.Clear ();
		this.plants.Clear ();
		this.specialItems.Clear ();
		this.decorativeItems.Clear ();

		this.firstLogin = DateTime.MinValue;

		this.stepsData.Clear ();

		this.playerData = null;

		this.onboarding = null;

		this.tankData = null;

	}
}
