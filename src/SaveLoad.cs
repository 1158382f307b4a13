/*
 * Keeps the game's state in static fields and stores it with BinaryFormatter in two files under
 * Application.persistentDataPath: save.bytes holds GameData and saveSocialData.gd holds
 * SocialData. Load reads the game file, keeps the previous last-used time, stamps the current time
 * and asks ItemFactory to create each stored decoration, fish and plant. LoadItemsCallback then
 * applies the stored data to each created item. With no file, or one that cannot be read, a new
 * game is built instead. isFileCorrupted and isFirstFish carry state between these steps: the
 * first stops Save from forwarding to DataManager, and the second lets the first fish of a new
 * game start the tutorial.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public static class SaveLoad
{
	/// <summary>
	/// Stays null until Load or NewGame assigns it; Save, SaveSocialData and UpdateInfo all read
	/// it.
	/// </summary>
	public static GameData gameData = null;
	public static SocialData socialData;
	/// <summary>
	/// Holds the time read from the save before Load overwrites the stored value with the current
	/// time; NewGame sets it to the current time.
	/// </summary>
	public static DateTime lastTimeUsed;
	/// <summary>
	/// Set only by Load's catch and never cleared here, so for the rest of the session Save(true)
	/// skips DataManager.SaveUserData.
	/// </summary>
	private static bool isFileCorrupted = false;
	/// <summary>
	/// Set by StartNewGame just before it requests the first fish, and cleared by the first fish
	/// that reaches LoadItemsCallback.
	/// </summary>
	private static bool isFirstFish = false;

	public static void Save(bool saveToParse = false)
	{

		// While DataManager is loading user data, nothing is written. UpdateInfo clears that flag
		// at the end of Load.
		if (!DataManager.Instance.loadingUserData) {



			BinaryFormatter bf = new BinaryFormatter ();
			FileStream file = File.Create (Application.persistentDataPath + "/save.bytes");
			
			bf.Serialize (file, gameData);
			file.Close ();
			
			// Forwards only when the caller asks and the local save could be read.
			if (saveToParse && !isFileCorrupted) {
				DataManager.Instance.SaveUserData ();
			}


		}
	}

	/// <summary>
	/// Copies totalSteps and money from gameData before writing, so both gameData and socialData
	/// must already be set. It always calls SaveUserSocialData after the write.
	/// </summary>
	public static void SaveSocialData ()
	{
		socialData.totalSteps = gameData.totalSteps;
		socialData.money = gameData.GetMoney ();
		BinaryFormatter bf = new BinaryFormatter ();
		FileStream file = File.Create (Application.persistentDataPath + "/saveSocialData.gd");
		
		bf.Serialize (file, socialData);
		file.Close ();
		
		DataManager.Instance.SaveUserSocialData ();
	}

	public static void LoadSocialData ()
	{
		if (File.Exists (Application.persistentDataPath + "/saveSocialData.gd")) {
			BinaryFormatter bf = new BinaryFormatter ();
			using (FileStream file = File.Open (Application.persistentDataPath + "/saveSocialData.gd", FileMode.Open)) {
				socialData = (SocialData)bf.Deserialize (file);

				DataManager.Instance.LoadHookupFriends ();

				file.Close ();
			}
		} else {
			// With no file, the current socialData is written as it stands, which requires it to
			// be non-null.
			SaveSocialData();
		}
	}

	/// <summary>
	/// Unlike LoadSocialData, any failure here deletes the file and writes a default SocialData.
	/// That default keeps whichever visibility flags were read before the failure, or false for
	/// each flag if reading failed first.
	/// </summary>
	public static void InitializeSocialData ()
	{
		bool tempStepsVisibility = false;
		bool tempTankVisibility = false;
		
		try {
			if (File.Exists (Application.persistentDataPath + "/saveSocialData.gd")) 
			{
				BinaryFormatter bf = new BinaryFormatter ();
				using (FileStream file = File.Open (Application.persistentDataPath + "/saveSocialData.gd", FileMode.Open)) {
					socialData = (SocialData)bf.Deserialize (file);

					file.Close ();
				}

				// If the file deserializes to null, both flags stay false and socialData stays
				// null.
				if (socialData != null )
				{
					tempStepsVisibility = socialData.mStepsVisibility;
					tempTankVisibility = socialData.mTankVisibility;
				}
				
			}
			else
			{
				socialData = new SocialData ();
				socialData.mStepsVisibility = tempStepsVisibility;
				socialData.mTankVisibility = tempTankVisibility;
				
				BinaryFormatter bf = new BinaryFormatter ();
				FileStream file = File.Create (Application.persistentDataPath + "/saveSocialData.gd");
				
				bf.Serialize (file, socialData);
				file.Close ();
			}
		} catch {
			//IF THERE IS ANY EXCEPTION, JUST PUT THE FILE IN DEFAULT STATE
			File.Delete (Application.persistentDataPath + "/saveSocialData.gd");
			
			socialData = new SocialData ();
			socialData.mStepsVisibility = tempStepsVisibility;
			socialData.mTankVisibility = tempTankVisibility;
			
			BinaryFormatter bf = new BinaryFormatter ();
			FileStream file = File.Create (Application.persistentDataPath + "/saveSocialData.gd");
			
			bf.Serialize (file, socialData);
			file.Close ();
		}
	}


	public static void Load ()
	{
		// Tells a read failure apart from a failure in the item, onboarding or tank loading that
		// follows it.
		bool fileRead = false;
		try
		{
			if (File.Exists (Application.persistentDataPath + "/save.bytes")) {


				BinaryFormatter bf = new BinaryFormatter ();
				using (FileStream file = File.Open (Application.persistentDataPath + "/save.bytes", FileMode.Open)) {
					gameData = (GameData)bf.Deserialize (file);

					// Keeps the old stamp before replacing it, and the Save(false) below writes
					// the new stamp back to disk.
					lastTimeUsed = gameData.playerData.mLastTimeUsed;
					gameData.playerData.mLastTimeUsed = DateTime.Now;
				
					file.Close ();
				}
				fileRead = true;
				
				LoadDecoratives ();
				LoadFishes ();
				LoadPlants ();
				LoadOnboardingData ();
				LoadTankData ();
					Save (false);

			} else {
				NewGame ();
			}
			// Runs on every path, including the catch, so the labels are refreshed and
			// loadingUserData is cleared even after an error.
			UpdateInfo ();


		}
		catch{
			// Only a save that cannot be read is corrupted; a later failure keeps the file and what was read.
			if (!fileRead) {
				// On this path the game restarts without onboarding messages, because
				// NewGame(false) passes false on to StartNewGame.
				isFileCorrupted = true;
				MessagePopup.Instance.Show("Your save file is corrupted!", null);
				File.Delete (Application.persistentDataPath + "/save.bytes");
				NewGame (false);
			}
			UpdateInfo ();
		}
	}

	private static void NewGame(bool showMessage = true)
	{
		gameData = new GameData ();

		lastTimeUsed = DateTime.Now;
		gameData.playerData.mLastTimeUsed = DateTime.Now;
		// DateTime.MinValue is earlier than any real time.
		gameData.playerData.mLastTimeSync = DateTime.MinValue;
		
		// The file is written before StartNewGame sets the food and adds the first fish, so those
		// changes reach disk only on a later Save.
		Save (false);
		StartNewGame (showMessage);
		
	}

	/// <summary>
	/// Pushes money, food and medicine to the UI, enables the tank, food and medicine buttons and
	/// clears DataManager's loading flag.
	/// </summary>
	private static void UpdateInfo()
	{
		UiController.Instance.UpdateMoneyLabels (gameData.GetMoney());
		UiController.Instance.UpdateFoodLabel (gameData.foodAmount);
		UiController.Instance.UpdateMedicineLabel (gameData.medicineAmount);
		UiController.Instance.SetTankButtonAvailable (true);
		UiController.Instance.SetFoodAvailable (true);
		UiController.Instance.SetMedicineAvailable (true);
		if (DataManager.Instance.loadingUserData) {
			DataManager.Instance.loadingUserData = false;
		}

		Debug.Log ("DONE LOADING");
	}

	private static void SetupOnboardingMessages()
	{
		OnboardingController.Instance.StartNewGame ();
	}

	private static void StartNewGame(bool showMessage = true)
	{
		gameData.SetFood (4);

		if (showMessage) {
			SetupOnboardingMessages ();
		}

		LoadTankData ();
		// Must be set before InstantiateItem so that the callback for this fish (id 5) sees it.
		isFirstFish = true;
		FishData fish = gameData.AddFish (5);
		ItemFactory.Instance.InstantiateItem(5, LoadItemsCallback, true, fish, ItemCategory.Fish);
	}

	private static void LoadOnboardingData()
	{
		OnboardingController.Instance.Load (gameData.onboarding);
	}

	private static void LoadFishes()
	{
		foreach (FishData fish in gameData.fishes) {
			ItemFactory.Instance.InstantiateItem(fish.id, LoadItemsCallback, true, fish, ItemCategory.Fish);
		}
	}

	/// <summary>
	/// Loads the items callback.
	/// </summary>
	public static void LoadItemsCallback(Item i, Data data, ItemCategory kind)
	{
		// Each case casts the item and data with `as`, so a kind that does not match the real
		// types leaves null references.
		switch (kind) {
		case ItemCategory.Fish:

			Fish fish = i as Fish;
			
			FishData fishData = data as FishData;

			if (isFirstFish) {
				isFirstFish = false;
				// Stores 0 under the "first_fish" PlayerPrefs key and puts the fish into the
				// tutorial before its saved data is loaded below.
				PlayerPrefs.SetInt ("first_fish", 0);
				fish.inTutorial = true;
				fish.ChangeState (FishStates.Swimming);
				fish.UpdateFishData ();
				TutorialMessageControler.Instance.AddMessage (0, fish.gameObject);
				TutorialMessageControler.Instance.StartTutorial ();
			}

			fish.Load (fishData);
			// Each dead fish that loads adds one to the tank's dead count.
			if (fish.CurrentState == FishStates.Dead) {
				Tank.Instance.deadFishies++;
			}
			// A living fish with id 28 marks the tank dirty.
			if (fish.id == 28 && fish.CurrentState != FishStates.Dead) {
				Tank.Instance.SetDirty();
			}
			break;
		case ItemCategory.Plant:
			Plant plant = i as Plant;
			
			PlantData plantData = data as PlantData;
			
			plant.Load (plantData);
			break;
		case ItemCategory.Decoration:
			Decorative decorative = i as Decorative;


			DecorativeData decorativeData = data as DecorativeData;

			decorative.Load(decorativeData);
			break;
		}
	}

	private static void LoadPlants()
	{
		foreach (PlantData plant in gameData.plants) {
			ItemFactory.Instance.InstantiateItem(plant.id, LoadItemsCallback, true, plant, ItemCategory.Plant);
		}
	}
	
	private static void LoadDecoratives()
	{
		foreach (DecorativeData dec in gameData.decorativeItems) {

			ItemFactory.Instance.InstantiateItem(dec.id, LoadItemsCallback, true, dec, ItemCategory.Decoration);
		}
	}

	private static void LoadTankData()
	{
		Tank.Instance.Load ();
	}
}
