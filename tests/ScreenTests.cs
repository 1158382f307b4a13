/*
 * Settings, tutorial, menu and onboarding, day and night, camera, and the utilities
 * (jobs G13, G16, G17, G19, G20, G25).
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Covers settings, tutorial hints, onboarding and menu, day and night, the camera, rotation, and
/// the texture, layout and time helpers.
/// </summary>
public class ScreenTests
{
	/// <summary>
	/// A new game past onboarding. The caller owns the returned GameSim and disposes it.
	/// </summary>
	static GameSim PlainTank()
	{
		GameSim sim = new GameSim();
		sim.StartInTank();
		sim.FinishOnboarding();
		return sim;
	}

	[Fact]
	public void SettingsShowTheSavedChoicesAndATapOutsideClosesAndSavesThem()
	{
		using (GameSim sim = PlainTank())
		{
			sim.Do("click MenuButton", "wait 1", "click SettingsButton");
			Assert.Contains("MoreThanAverage: toggle \"Tell me when I beat my average\" on", sim.Screen);
			Assert.Contains("DailyDigestTime: text \"10:00\"", sim.Screen);
			// The first tap lands inside the panel, so the state stays Settings, as checked next.
			sim.Do("tap 360 400", "toggle MoreThanAverage off", "toggle DailyDigest on");
			Assert.Equal(GameState.Settings, UiController.Instance.State);
			// A tap low on the screen, outside the panel, closes it and writes the toggles to
			// PlayerPrefs.
			sim.Do("tap 360 1150");
			Assert.Equal(GameState.FishTank, UiController.Instance.State);
			Assert.Equal(0, PlayerPrefs.GetInt("SettingsNotifyMoreThanAverage"));
			Assert.Equal(1, PlayerPrefs.GetInt("SettingsNotifyDailyDigest"));
			sim.Restart();
			sim.Do("wait 3", "click MenuButton", "wait 1", "click SettingsButton");
			Assert.Contains("MoreThanAverage: toggle \"Tell me when I beat my average\" off", sim.Screen);
			Assert.Contains("DailyDigest: toggle \"Daily digest\" on", sim.Screen);
		}
	}

	[Fact]
	public void TutorialHintsComeInOrderEachUpToItsNumberOfTimes()
	{
		using (GameSim sim = PlainTank())
		{
			sim.Do("click TutorialHint");
			Assert.Contains("MessageText: text \"Your fish is hungry! Drag food from the food button into the tank.\"", sim.Screen);
			sim.Do("click OK");
			TutorialMessageControler tutorial = TutorialMessageControler.Instance;
			for (int i = 0; i < 3; i++)
			{
				// Queues message 3 and message 7 three times each, alternating.
				tutorial.AddMessage(3);
				tutorial.AddMessage(7);
			}
			tutorial.StartTutorial();
			// Message 3 shows only twice and message 7 three times, so each stops at its own
			// limit, and the remaining 7s come after the 3s run out.
			string[] expected = { "A lucky frog!", "Your fish is sick!", "A lucky frog!", "Your fish is sick!", "Your fish is sick!" };
			foreach (string text in expected)
			{
				Assert.Contains("MessageText: text \"" + text, sim.Screen);
				sim.Do("click OK");
			}
			Assert.DoesNotContain("MessageText", sim.Screen);
			Assert.Equal(2, PlayerPrefs.GetInt("TutorialKey3"));
			Assert.Equal(3, PlayerPrefs.GetInt("TutorialKey7"));
		}
	}

	[Fact]
	public void TheOnboardingWalksItsStepsOnceAndTheMenuOpensBySwipeAndButton()
	{
		using (GameSim sim = new GameSim())
		{
			sim.StartInTank();
			Assert.Equal(GameState.OnboardingPermission, UiController.Instance.State);
			sim.Do("click NotNow");
			Assert.Equal(GameState.OnboardingOffOpenMenu, UiController.Instance.State);
			// A swipe from the left edge both opens the menu and moves onboarding on.
			sim.Do("drag 45 640 300 640", "wait 1");
			Assert.Equal(GameState.OnboardingAllowChallenge, UiController.Instance.State);
			sim.Do("click ChallengesButton", "wait 1");
			Assert.Equal(GameState.FishTank, UiController.Instance.State);
			Assert.True(SaveLoad.gameData.onboarding.mIsCompleted);
			sim.Restart();
			sim.Do("wait 3");
			Assert.Equal(GameState.FishTank, UiController.Instance.State);
			Assert.DoesNotContain("OnboardingHint", sim.Screen);

			// The same swipe in the plain tank opens the menu, whose image then sits at x 150.
			sim.Do("drag 45 640 300 640", "wait 1");
			Assert.Equal(GameState.FishTankWithMenu, UiController.Instance.State);
			Assert.Contains("( 150,  640) Canvas/FishTankMenu: image", sim.Screen);
			sim.Do("drag 300 640 45 640", "wait 1");
			Assert.Equal(GameState.FishTank, UiController.Instance.State);
			string[] buttons = { "EditButton", "StoreButton", "FriendsButton", "SettingsButton" };
			GameState[] states = { GameState.FishTankEditable, GameState.OnCategorySelection, GameState.OnFriendsMenu, GameState.Settings };
			for (int i = 0; i < buttons.Length; i++)
			{
				sim.Do("click MenuButton", "wait 1", "click " + buttons[i]);
				Assert.Equal(states[i], UiController.Instance.State);
				// The state is reset directly between buttons so each click starts from the closed
				// menu.
				UiController.Instance.ChangeState(GameState.FishTank);
				sim.Do("wait 1");
			}
		}
	}

	/// <summary>Moves the device's time zone so that the local time is at the given hour.</summary>
	static void LocalHour(int? hour)
	{
		string zone = null;
		if (hour.HasValue)
		{
			// Gives the hours to add to UTC, brought into 0 to 23 even when negative, then moved
			// to −11 to 12. For example, hour 0 at 20:00 UTC gives 4.
			int offset = ((hour.Value - DateTime.UtcNow.Hour) % 24 + 24) % 24;
			if (offset > 12) offset -= 24;
			// Etc zone names have the sign turned round, so 4 hours ahead of UTC is Etc/GMT-4.
			zone = offset == 0 ? "UTC" : "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset);
		}
		// A null hour removes TZ so the system zone comes back. The cache is cleared so
		// TimeZoneInfo.Local reads the new zone.
		Environment.SetEnvironmentVariable("TZ", zone);
		TimeZoneInfo.ClearCachedData();
	}

	[Fact]
	public void NightFollowsTheTimeOfDayAndDayFishSleepAtNight()
	{
		try
		{
			foreach (int hour in new[] { 0, 9, 12, 20 })
			{
				LocalHour(hour);
				// Hours 0 and 20 count as full night and 9 and 12 as full day.
				Assert.Equal(hour == 0 || hour == 20 ? 1f : 0f, DayTimeUtils.CalculateNightPercentage());
			}
			LocalHour(0);
			using (GameSim sim = PlainTank())
			{
				SaveLoad.gameData.AddFish(9);
				SaveLoad.Save();
				PlayerPrefs.SetInt("first_fish", 1);
				sim.Restart();
				sim.Do("wait 3");
				Material overlay = GameObject.Find("DayNightOverlay").GetComponent<Renderer>().material;
				Assert.Equal(new Color(0, 0, 0, 0), overlay.color);
				// At midnight the overlay is transparent black with a _Transparency of 0.578,
				// compared to three decimals.
				Assert.Equal(0.578f, overlay.GetFloat("_Transparency"), 3);
				Fish[] fishes = UnityEngine.Object.FindObjectsOfType<Fish>();
				// The fish with id 5 sleeps at night while the fish added as 9 stays awake.
				Assert.True(Array.Find(fishes, f => f.id == 5).isSleeping);
				Assert.False(Array.Find(fishes, f => f.id == 9).isSleeping);
			}
		}
		finally
		{
			// TZ is shared by the whole process, so it is reset even when an assert fails.
			LocalHour(null);
		}
	}

	[Fact]
	public void TheCameraPansWithInertiaWithinBoundsAndZoomsWithinLimits()
	{
		using (GameSim sim = PlainTank())
		{
			sim.DismissHint();
			Transform rig = GameObject.Find("CameraRig").transform;
			Camera camera = Camera.main;
			// The rig moves opposite to the finger: dragging right sends its x below −1.
			sim.Do("drag 360 640 420 640 0.2");
			float atRelease = rig.position.x;
			Assert.True(atRelease < -1);
			sim.Do("wait 1");
			// The rig keeps moving after release, by more than 1.
			Assert.True(rig.position.x < atRelease - 1);
			sim.Do("drag 360 640 720 640 0.2", "wait 2");
			// A long drag leaves the rig between −20 and −14.5.
			Assert.InRange(rig.position.x, -20f, -14.5f);
			sim.Do("pinch 360 640 1000");
			// Right after the pinch the field of view is 40. After 25 seconds the test expects 55.
			Assert.Equal(40f, camera.fieldOfView);
			sim.Do("wait 25");
			Assert.Equal(55f, camera.fieldOfView);
		}
	}

	[Fact]
	public void TurningTheDeviceShowsTheLandscapeObjects()
	{
		using (GameSim sim = PlainTank())
		{
			Assert.Contains("PortraitTitle", sim.Screen);
			sim.Do("rotate landscape");
			Assert.Contains("LandscapeTitle", sim.Screen);
			Assert.DoesNotContain("PortraitTitle", sim.Screen);
		}
	}

	/// <summary>
	/// Makes a w by h texture without mipmaps and sets every pixel to c.
	/// </summary>
	static Texture2D Filled(int w, int h, TextureFormat format, Color c)
	{
		Texture2D t = new Texture2D(w, h, format, false);
		for (int x = 0; x < w; x++) for (int y = 0; y < h; y++) t.SetPixel(x, y, c);
		return t;
	}

	[Fact]
	public void TextureAndLayoutUtilities()
	{
		using (GameSim sim = new GameSim())
		{
			Texture2D picture = Filled(8, 4, TextureFormat.ARGB32, Color.red);
			picture.SetPixel(1, 2, Color.blue);
			// The one blue pixel must survive the PNG save and load.
			Assert.True(TextureUtils.SavePNG(picture, "picture.png"));
			Assert.True(TextureUtils.ExistsPNG("picture.png"));
			Texture2D loaded = TextureUtils.LoadPNG("picture.png");
			Assert.Equal(Color.blue, loaded.GetPixel(1, 2));
			TextureUtils.DeletePNG("picture.png");
			Assert.False(TextureUtils.ExistsPNG("picture.png"));

			Texture2D clone = TextureUtils.CloneTexture(picture);
			Assert.Equal(picture.GetPixels(), clone.GetPixels());
			// Scaling 16×8 to 4×2 leaves 8 pixels, all still green.
			Texture2D scaled = TextureUtils.ScaleTexture(Filled(16, 8, TextureFormat.ARGB32, Color.green), 4, 2);
			Assert.Equal(8, scaled.GetPixels().Length);
			Assert.All(scaled.GetPixels(), c => Assert.Equal(Color.green, c));
			// A 1024×1024 ARGB32 texture uses 4 bytes a pixel, so 4 MB. RGB565 uses 2, and the
			// mipmapped one is scaled by 1.33 to 2.66.
			Assert.Equal(4f, TextureUtils.GetTextureMegabytes(new Texture2D(1024, 1024, TextureFormat.ARGB32, false)));
			Assert.Equal(2f * 1.33f, TextureUtils.GetTextureMegabytes(new Texture2D(1024, 1024, TextureFormat.RGB565, true)), 3);
			Assert.True(TextureUtils.IsErrorImage(new Texture2D(8, 8)));
			Assert.False(TextureUtils.IsErrorImage(new Texture2D(16, 16)));

			Texture2D canvas = Filled(32, 32, TextureFormat.ARGB32, Color.clear);
			// The 6×6 brush drawn along y=2 reaches (10,4) but not (10,20). Passing true on the
			// second call erases the same line.
			Assert.True(DrawingUtils.DrawTextureLine(Filled(6, 6, TextureFormat.ARGB32, Color.white), canvas, new Vector2(2, 2), new Vector2(20, 2), 1));
			Assert.Equal(Color.white, canvas.GetPixel(10, 4));
			Assert.Equal(Color.clear, canvas.GetPixel(10, 20));
			DrawingUtils.DrawTextureLine(Filled(6, 6, TextureFormat.ARGB32, Color.white), canvas, new Vector2(2, 2), new Vector2(20, 2), 1, true);
			Assert.Equal(Color.clear, canvas.GetPixel(10, 4));
			Texture2D masked = DrawingUtils.CopyTextureFromTexture(Filled(4, 4, TextureFormat.ARGB32, new Color(1, 1, 1, 0.5f)), Filled(8, 8, TextureFormat.ARGB32, Color.blue), Vector2.zero);
			// The mask's alpha of 0.5 is kept over the blue pixels.
			Assert.Equal(new Color(0, 0, 1, 0.5f), masked.GetPixel(1, 1));

			// Fitting 100×50 into 200×200 gives scales of 2 across and 4 down. Fitting in takes
			// the smaller, while fitting out or using the vertical axis gives 4.
			Assert.Equal(2f, UIUtils.GetFitScale(new Vector2(100, 50), new Vector2(200, 200)));
			Assert.Equal(4f, UIUtils.GetFitScale(new Vector2(100, 50), new Vector2(200, 200), UIUtils.FitAxes.Both, UIUtils.FitMode.FitOut));
			Assert.Equal(4f, UIUtils.GetFitScale(new Vector2(100, 50), new Vector2(200, 200), UIUtils.FitAxes.Vertical));
			Assert.Equal("02:05", Utils.MinutesToTimeStr(125));
			// 605 minutes is 10:05 today.
			Assert.Equal(DateTime.Today.AddMinutes(605), Utils.MinutesToCurrentDayDateTime(605));
		}
	}
}
