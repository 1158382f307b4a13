/*
 * The store, editing the tank and the tank background (jobs G7, G8, G12).
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the store and tank editing through GameSim, starting each test from GameSim.RichTank so
/// that money is no bar unless a test sets it. Purchases go through sim.Buy and placements through
/// sim.DragTo. The saved game data is then checked for what was bought and where it sits. Several
/// tests restart the game to see that placements and the background come back. Photo builds test
/// pictures whose middle third is green, so one pixel shows whether a crop took the middle.
/// </summary>
public class StoreTests
{
	[Fact]
	public void TheStoreSellsEachKindOfItem()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			GameData data = SaveLoad.gameData;
			int money = data.GetMoney();
			sim.Buy("Fish", "Guppy");
			Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Fish>().Length);
			sim.Do("click EditDone");
			sim.Buy("Plants", "Bamboo");
			Assert.True(data.plants.Single().mSpotId >= 0);
			sim.Do("click EditDone");
			sim.Buy("Specials", "Treasure Chest");
			// A newly bought chest is marked as opened for the first time.
			Assert.True(GameSim.Find<Chest>().IsFirstTime);
			sim.Do("click EditDone");
			sim.Buy("Supplies", "Filter");
			// A filter runs for more than 23 hours; after its end is set to now, buying again
			// starts a fresh period.
			Assert.True(data.decorativeItems.Single(d => d.id == 30).finishTime > DateTime.Now.AddHours(23));
			data.decorativeItems.Single(d => d.id == 30).finishTime = DateTime.Now;
			sim.Buy("Supplies", "Filter");
			Assert.True(data.decorativeItems.Single(d => d.id == 30).finishTime > DateTime.Now.AddHours(23));
			sim.Buy("Supplies", "Medicine");
			Assert.Equal(3, data.medicineAmount);
			// Prices in purchase order: Guppy 23, Bamboo 37, Treasure Chest 100, two filters at 60
			// each and Medicine 15.
			Assert.Equal(money - 23 - 37 - 100 - 60 - 60 - 15, data.GetMoney());
		}
	}

	[Fact]
	public void WithTooFewCoinsNothingIsBoughtAndTheSuckerFishWaitsForDriftwood()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			GameData data = SaveLoad.gameData;
			data.DeleteDebugMoney();
			// 24 coins afford the 23-coin guppy but not the 25-coin discus; the 33-coin sucker
			// fish is disabled as well.
			data.RewardMoney(24, false);
			sim.Do("click MenuButton", "wait 1", "click StoreButton", "click CategoryFish");
			Assert.Contains("Guppy: button \"Guppy | A guppy for your tank. | 23\"\n", sim.Screen.Replace("\r", ""));
			Assert.Contains("Discus | A discus for your tank. | 25\" (disabled)", sim.Screen);
			Assert.Contains("Sucker Fish | Keeps the glass free of algae. Needs driftwood. | 33\" (disabled)", sim.Screen);
			sim.Do("click Discus");
			// A disabled item opens no purchase question.
			Assert.DoesNotContain("QuestionText", sim.Screen);
			sim.Do("click Guppy", "click Yes", "wait 0.5");
			// 24 - 23 leaves 1 coin and a second fish.
			Assert.Equal(1, data.GetMoney());
			Assert.Equal(2, data.fishes.Count);

			data.RewardMoney(100, false);
			// Once decorative 13 is added, the sucker fish entry is no longer disabled.
			data.AddDecorative(13);
			sim.Do("click EditDone", "click MenuButton", "wait 1", "click StoreButton", "click CategoryFish");
			Assert.DoesNotContain("Needs driftwood. | 33\" (disabled)", sim.Screen);
		}
	}

	[Fact]
	public void ADecorationIsPlacedOnTheFloorKeptAndRemoved()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			sim.Buy("Decorations", "Castle");
			Decorative castle = GameSim.Find<Decorative>();
			sim.DragTo(castle, GameSim.Floor(-10, 40));
			DecorativeData saved = SaveLoad.gameData.decorativeItems.Single();
			// The comparison is to one decimal place.
			Assert.Equal(-29.5f, saved.mPosY, 1);
			sim.Do("click EditDone");

			sim.Restart();
			sim.Do("wait 3");
			castle = GameSim.Find<Decorative>();
			Assert.Equal(new Vector3(saved.mPosX, saved.mPosY, saved.mPosZ), castle.transform.position);
			sim.Do("click MenuButton", "wait 1", "click EditButton");
			Assert.Equal(GameState.FishTankEditable, UiController.Instance.State);
			sim.Tap(castle.gameObject);
			// Two taps in edit mode bring up the removal question.
			sim.Tap(castle.gameObject);
			Assert.Contains("QuestionText: text \"Are you sure you want to remove this item?\"", sim.Screen);
			sim.Do("click Yes", "wait 0.2");
			Assert.Null(GameSim.Find<Decorative>());
			Assert.Empty(SaveLoad.gameData.decorativeItems);
		}
	}

	[Fact]
	public void APlantDroppedOnAPlantSpotTakesThatSpot()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			Spot[] spots = SpotController.Instance.plantSpots.ToArray();
			foreach (int id in new[] { 19, 20 })
			{
				sim.Buy("Plants", id == 19 ? "Bamboo" : "Grass");
				Plant plant = UnityEngine.Object.FindObjectsOfType<Plant>().Single(p => p.id == id);
				Spot free = spots.First(s => s.IsFree);
				sim.DragTo(plant, free.transform.position);
				// The saved spot id is the spot's index in plantSpots, taken before any plant was
				// placed.
				Assert.Equal(Array.IndexOf(spots, free), SaveLoad.gameData.plants.Last().mSpotId);
				sim.Do("click EditDone");
			}
		}
	}

	[Fact]
	public void APlacementOverAnotherItemIsRefused()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			sim.Buy("Decorations", "Castle");
			Decorative castle = GameSim.Find<Decorative>();
			sim.DragTo(castle, GameSim.Floor(-10, 40));
			sim.Do("click EditDone");
			sim.Buy("Decorations", "Coral");
			Decorative coral = UnityEngine.Object.FindObjectsOfType<Decorative>().Single(d => d.id == 18);
			sim.DragTo(coral, castle.transform.position);
			// The coral is not saved while it overlaps the castle.
			Assert.Single(SaveLoad.gameData.decorativeItems);
			// Until it is placed, the coral blinks: it is seen red in one of two looks 0.2 s apart.
			string seen = sim.Screen;
			sim.Do("wait 0.2");
			Assert.Contains("colour (1.0, 0.0, 0.0)", seen + sim.Screen);
			sim.DragTo(coral, GameSim.Floor(10, 40));
			Assert.Equal(2, SaveLoad.gameData.decorativeItems.Count);
		}
	}

	static string Photo(GameSim sim, int w, int h)
	{
		Texture2D t = new Texture2D(w, h);
		for (int x = 0; x < w; x++)
		{
			// Pixels in the left or bottom third are red, those in the right or top third are
			// blue, and the rest are green: in a 60x30 picture, x 30 and y 15 give 90 and 45,
			// which fall in neither outer band, so that pixel is green.
			for (int y = 0; y < h; y++) t.SetPixel(x, y, x * 3 < w || y * 3 < h ? Color.red : x * 3 >= 2 * w || y * 3 >= 2 * h ? Color.blue : Color.green);
		}
		string path = Path.Combine(sim.Data, "photo" + w + "x" + h + ".png");
		File.WriteAllBytes(path, t.EncodeToPNG());
		return path;
	}

	[Fact]
	public void APhotoFromTheAlbumBecomesTheSquareBackgroundAndStays()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			sim.Buy("Specials", "Tank Background");
			Assert.Equal(GameState.TankBackgroundSelect, UiController.Instance.State);
			sim.Do("click FromGallery", "album " + Photo(sim, 60, 30));
			Texture2D background = (Texture2D)GameObject.Find("ft_fish_tank_bg_mesh").GetComponent<MeshRenderer>().sharedMaterial.mainTexture;
			// The 60x30 photo becomes a 30x30 square; its pixel (15, 15) comes from (30, 15) of
			// the photo, which is green, so the middle was kept.
			Assert.Equal(30, background.width);
			Assert.Equal(30, background.height);
			Assert.Equal(Color.green, background.GetPixel(15, 15));
			Assert.Equal(GameState.FishTank, UiController.Instance.State);

			sim.Restart();
			sim.Do("wait 3");
			Assert.Contains("ft_fish_tank_bg_mesh: picture 30x30", sim.Screen);
			sim.Do("click MenuButton", "wait 1", "click TankButton", "click DefaultBackground");
			// The default background is 64x64.
			Assert.Contains("ft_fish_tank_bg_mesh: picture 64x64", sim.Screen);
		}
	}

	[Fact]
	public void APortraitPhotoIsCroppedToItsMiddleSquare()
	{
		using (GameSim sim = GameSim.RichTank())
		{
			// Special 29 is added directly instead of being bought through the store.
			SaveLoad.gameData.AddSpecial(29);
			sim.Do("click MenuButton", "wait 1", "click TankButton", "click FromGallery", "album " + Photo(sim, 24, 48));
			Texture2D saved = TextureUtils.LoadPNG("SelectedPhoto.png");
			Assert.Equal(24, saved.width);
			// The 24x48 portrait crops to 24x24; pixel (12, 12) maps to (12, 24) of the photo,
			// where 36 and 72 fall in neither outer band, so it is green.
			Assert.Equal(24, saved.height);
			Assert.Equal(Color.green, saved.GetPixel(12, 12));
		}
	}
}
