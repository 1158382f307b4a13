/*
 * Part of the start: the FishTank scene, as its scene file would hold it: the camera, the tank
 * with its references, spots and algae glass, the controllers, and the UI (HUD, side menu, store,
 * panels and popups), wired to the game's classes. Sizes are in world units; the camera looks
 * along +z. UI positions are pixels from the parent's centre on a 720x1280 screen.
 */
using System.Collections.Generic;
using System.Linq;
using ixbeZa;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the FishTank scene in code, in one Build call. Each private helper makes one area of the
/// UI and hands back the component that Build stores on the controllers. Because later steps read
/// what earlier steps made, the order inside Build matters.
/// </summary>
static class FishTankScene
{
	/// <summary>
	/// Both the floor and the four plant spots use this position, so the plant spots sit at the
	/// floor's height, y = -30. Moving the floor moves that height with it.
	/// </summary>
	public static readonly Vector3 FloorPosition = new Vector3(0, -30, 50);

	public static void Build()
	{
		// Without an EventSystem, uGUI delivers no clicks, toggles or BeginDrag triggers to any
		// button built below.
		new GameObject("EventSystem").AddComponent<EventSystem>();

		// Camera and tank
		GameObject rig = Ui.Object("CameraRig", null, new Vector3(0, 0, -110));
		// The camera sits at the rig's origin, so it is at world z = -110 and looks along +z. The
		// rig, not the camera, goes to Tank.cameraPosition and to CameraController's parent field,
		// so moving the rig moves the camera.
		GameObject cameraObject = Ui.Object("Main Camera", rig.transform, Vector3.zero);
		// The MainCamera tag is what lets Camera.main find this camera.
		cameraObject.tag = "MainCamera";
		// Keep this at 55. It is the field of view that referenceFov gives the camera controller
		// further down.
		cameraObject.AddComponent<Camera>().fieldOfView = 55;

		// The depth order seen from the camera at z -110 is: day/night overlay at 20, this
		// reference at 30, floor at 50, decorative back at 85, water background at 105. Nearer
		// objects cover farther ones.
		GameObject tankReference = Ui.Object("TankReference", null, new Vector3(0, 0, 30));
		// The tags on these reference objects let them be found with GameObject.FindWithTag.
		tankReference.tag = "TankReference";
		Ui.Box(tankReference, new Vector3(300, 300, 1), false);
		GameObject floor = Ui.Object("Floor", null, FloorPosition);
		floor.tag = "Floor";
		Ui.Box(floor, new Vector3(120, 1, 120), false);
		GameObject back = Ui.Object("DecorativeReference", null, new Vector3(0, 0, 85));
		back.tag = "DecorativeReference";
		Ui.Box(back, new Vector3(300, 300, 1), false);
		// The ceiling lies at y = 35. The Ui.Box call below is the only one among these four
		// reference boxes that passes true.
		GameObject ceiling = Ui.Object("Ceiling", null, new Vector3(0, 35, 50));
		ceiling.tag = "Ceiling";
		Ui.Box(ceiling, new Vector3(300, 1, 300), true);

		// The water is a three-level tree: prefab object, then the animated mesh object, then the
		// background mesh.
		GameObject water = Ui.Object("ft_fish_tank_water_animation_prefab", null, new Vector3(0, 0, 105));
		GameObject fbx = Ui.Object("ft_fish_tank_water_animation_fbx", water.transform, Vector3.zero);
		GameObject background = Ui.Object("ft_fish_tank_bg_mesh", fbx.transform, Vector3.zero);
		// This one texture object becomes both the starting background here and
		// GameController.defaultTankBGTexture further down. Both fields therefore refer to the
		// same texture.
		Texture2D defaultBackground = Ui.Placeholder(64, 64, new Color(0.2f, 0.5f, 0.8f));
		Ui.Renderer(background, Color.white).sharedMaterial.mainTexture = defaultBackground;
		background.transform.localScale = new Vector3(120, 120, 1);
		// The property name "_WaveTex" must match the textureName in the moving-texture entry
		// below, or the scrolling script moves a texture that this material does not use.
		Ui.Renderer(fbx, Color.white, "_WaveTex");
		SharedMaterialWithMultipleMovingTextures waves = fbx.AddComponent<SharedMaterialWithMultipleMovingTextures>();
		// The field is non-public, so it is set through reflection. There is one entry, which
		// scrolls only along x at 0.05.
		SetPrivate(waves, "_movingTextures", new[] { new SharedMaterialWithMultipleMovingTextures.MovingTextureContainer { textureName = "_WaveTex", xMove = true, xSpeed = 0.05f } });

		// At z = 20 the overlay lies between the camera and the tank reference, so it covers the
		// whole tank. It starts with Color.clear on "_Transparency", which means alpha 0.
		GameObject overlay = Ui.Object("DayNightOverlay", null, new Vector3(0, 0, 20));
		overlay.transform.localScale = new Vector3(120, 120, 1);
		Ui.Renderer(overlay, Color.clear, "_Transparency");
		overlay.AddComponent<DayNightController>();

		Tank tank = new GameObject("Tank").AddComponent<Tank>();
		tank.cameraPosition = rig.transform;
		// The splash sits at (0, 35, 50), the same point as the ceiling.
		tank.splash = Ui.Object("Splash", tank.transform, new Vector3(0, 35, 50)).AddComponent<ParticleSystem>();

		SpotController spots = new GameObject("SpotController").AddComponent<SpotController>();
		float[] xs = { -22, -8, 8, 22 };
		// This makes 12 spots. x is xs[i % 4]. For i < 8, y is -15 + 20·(i / 4) with integer
		// division, so i = 0..3 give y = -15 and i = 4..7 give y = 5; i = 8..11 give y = 33, just
		// under the ceiling. z is 45 for even i and 60 for odd i. For example, i = 5 gives (-8, 5,
		// 60).
		for (int i = 0; i < 12; i++)
		{
			spots.spots.Add(Prefabs.Spot("Spot" + i, spots.transform, new Vector3(xs[i % 4], i < 8 ? -15 + 20 * (i / 4) : 33, 45 + 15 * (i % 2))));
		}
		// The four plant spots have x values xs[i]·1.1, which are -24.2, -8.8, 8.8 and 24.2. They
		// lie at floor height, at z = 75 or 80.
		for (int i = 0; i < 4; i++)
		{
			spots.plantSpots.Add(Prefabs.Spot("PlantSpot" + i, spots.transform, new Vector3(xs[i] * 1.1f, FloorPosition.y, 75 + (i % 2) * 5)));
		}
		// The three frog containers lie at x = -20, 0 and 20, three units above the floor.
		for (int i = 0; i < 3; i++)
		{
			Ui.Object("FrogContainer" + i, null, new Vector3(-20 + 20 * i, -27, 40)).AddComponent<FrogContainer>();
		}

		// The algae glass in front of the tank, with its painting tools.
		DirtyManager dirt = Ui.Object("DirtyManager", null, new Vector3(0, 0, -100)).AddComponent<DirtyManager>();
		// This needs the Camera that was added to cameraObject earlier; otherwise GetComponent
		// finds nothing.
		dirt.dirtyCamera = cameraObject.GetComponent<Camera>();
		GameObject glass = Ui.Object("AlgaeGlass", dirt.transform, Vector3.zero);
		// 6.5 / 11.5 ≈ 0.565, which is close to the 720 / 1280 = 0.5625 shape of the UI screen.
		glass.transform.localScale = new Vector3(6.5f, 11.5f, 0.1f);
		Ui.Renderer(glass, Color.white);
		// The box is a unit cube in local space. The glass's scale stretches it to the glass's 6.5
		// × 11.5 × 0.1 size.
		Ui.Box(glass, Vector3.one, false);
		MobilePaint paint = glass.AddComponent<MobilePaint>();
		// This gives three 8×8 textures of the same green, with alpha 0.45, 0.65 and 0.9, in that
		// order.
		paint.clearingImages = new[] { 0.45f, 0.65f, 0.9f }.Select(a => Ui.Placeholder(8, 8, new Color(0.2f, 0.45f, 0.1f, a))).ToArray();
		paint.mossParticle = Ui.Object("Moss", glass.transform, Vector3.zero).AddComponent<ParticleSystem>();
		glass.AddComponent<Dirty>();
		// The manager, the painter and the tank are linked both ways here. Tank reaches the glass
		// through dirtyManager, and the manager reaches the painter through layer.
		dirt.layer = paint;
		tank.dirtyManager = dirt;

		// Controllers
		GameObject controllers = new GameObject("Controllers");
		ItemFactory factory = controllers.AddComponent<ItemFactory>();
		// The lucky-item factory gets exactly one prefab, the frog.
		controllers.AddComponent<LuckyItemFactory>().luckyItems = new LuckyItem[] { Prefabs.Frog() };
		controllers.AddComponent<SocialFeaturesManager>();
		controllers.AddComponent<NotificationController>();
		controllers.AddComponent<BuyMenu>();
		TouchController touch = controllers.AddComponent<TouchController>();
		touch.particle = Ui.Object("TouchParticle", controllers.transform, Vector3.zero).AddComponent<ParticleSystem>();
		CameraController cameraController = cameraObject.AddComponent<CameraController>();
		// mCameraParent is private, so it is set by reflection to the rig, the same transform that
		// Tank holds.
		SetPrivate(cameraController, "mCameraParent", rig.transform);
		// The reference resolution and field of view match the UI's 720×1280 layout and the
		// camera's 55°.
		cameraController.referenceResolution = new Vector2(720, 1280);
		cameraController.referenceFov = 55;
		// The pinch limits of 40 and 70 lie on both sides of the starting 55.
		cameraController.pinchLimits = new Vector2(40, 70);
		cameraController.pinchSpeed = 0.05f;
		cameraController.panSpeed = 3f;
		cameraController.inertiaSpeed = 1.5f;
		cameraController.panDesaceleration = 3f;
		cameraController.bounceForce = 5f;
		// Read as pairs, each bound lies 5 units beyond the matching pan limit: x ±20 against ±15,
		// and y ±15 against ±10.
		cameraController.bounds = new Vector4(-20, 20, -15, 15);
		cameraController.panLimits = new Vector4(-15, 15, -10, 10);

		GameObject canvas = Ui.Canvas("Canvas");
		Transform ui = canvas.transform;
		GameController game = controllers.AddComponent<GameController>();
		game.defaultTankBGTexture = defaultBackground;

		UiController uiController = controllers.AddComponent<UiController>();
		uiController.tankReference = tankReference;
		// The HUD is made first, so every later panel on the canvas is drawn above it.
		uiController.hudPanel = Hud(ui);
		// The 120-pixel-tall strip centred at y = 560 spans 500 to 620, inside the 640-pixel
		// half-height.
		uiController.editModePanel = Ui.Rect(ui, "EditModePanel", 0, 560, 720, 120);
		Ui.Text(uiController.editModePanel.transform, "EditHint", -120, 0, 440, 100, "Drag items to move them; double tap to remove.");
		uiController.editDoneButton = Ui.Button(uiController.editModePanel.transform, "EditDone", 250, 0, 180, 90, "Done", null);
		// Menu also makes the watch-video panel directly on the canvas and returns it through
		// video. That panel is moved to the front further down.
		uiController.fishTankMenu = Menu(ui, out WatchVideoScript video);
		uiController.settingsPanel = Settings(ui);
		uiController.backgroundSelectPanel = BackgroundPanel(ui);
		// Store returns the UiItems with ids 23 and 24. HudButtons needs them, so it runs only
		// after Store.
		uiController.editItemsPanel = Store(ui, out UiItem foodItem, out UiItem medicineItem);
		// The out arguments write straight into the UiController's fields.
		uiController.friendsMenuPanel = FriendsMenu(ui, out uiController.hookupController, out uiController.friendListController);
		foreach (Button b in new[] { uiController.hudPanel.foodButton, uiController.hudPanel.medicineButton })
		{
			// In uGUI, later siblings draw on top and take raycasts first. Moving food and then
			// medicine to the end leaves medicine as the HUD's last child.
			b.transform.SetAsLastSibling();
		}
		HudButtons(uiController.hudPanel, foodItem, medicineItem);
		// At this point the video panel is moved behind the settings, background, store and
		// friends objects in the child order, so it draws over all of them. Everything built after
		// this line still draws over it.
		video.transform.SetAsLastSibling();

		GameObject cheats = Ui.Rect(ui, "CheatPanel", -340, 360, 120, 560);
		Cheat cheat = cheats.AddComponent<Cheat>();
		string[] cheatNames = { "AddMoney", "DeleteMoney", "Add100Steps", "ClearAlgae", "ShowAlgae", "CheatGrowPlants", "ShowHidePanel" };
		UnityEngine.Events.UnityAction[] cheatActions = { cheat.AddMoney, cheat.DeleteMoney, cheat.Add100Steps, cheat.ClearAlgae, cheat.ShowAlgae, cheat.CheatGrowPlants, cheat.ShowHidePanel };
		// cheatNames and cheatActions are parallel arrays. The loop counts cheatNames, so an extra
		// action is ignored, and a missing one throws IndexOutOfRangeException. Buttons go at y =
		// 240 - 80·i, from 240 down to -240. A 70-pixel button at ±240 reaches ±275, inside the
		// panel's ±280.
		for (int i = 0; i < cheatNames.Length; i++)
		{
			Ui.Button(cheats.transform, "Cheat" + cheatNames[i], 0, 240 - 80 * i, 110, 70, cheatNames[i], cheatActions[i]);
		}

		CameraControllerOrientation orientation = cameraObject.AddComponent<CameraControllerOrientation>();
		orientation.portraitMode = Ui.Rect(ui, "PortraitFrame", 0, 0, 720, 1280);
		orientation.landscapeMode = Ui.Rect(ui, "LandscapeFrame", 0, 0, 1280, 720);
		// Each title lies 30 pixels below its frame's half-height: 640 - 610 and 360 - 330. A
		// 40-pixel-tall title therefore ends 10 pixels inside the frame.
		Ui.Text(orientation.portraitMode.transform, "PortraitTitle", 0, 610, 300, 40, "Fish Tank");
		Ui.Text(orientation.landscapeMode.transform, "LandscapeTitle", 0, 330, 300, 40, "Fish Tank");

		// PaintTools deactivates the glass at its end, so the algae glass and its tools start
		// hidden.
		PaintTools(ui, paint, glass);
		Onboarding(ui);
		TankPopups(ui);

		// The splash screen is made after all the other UI, so it covers all of it. Only the
		// popups, built next, draw above it.
		game.splashScreen = Ui.Image(ui, "SplashScreen", 0, 0, 720, 1280, new Color(0.1f, 0.3f, 0.6f)).gameObject;
		Ui.Text(game.splashScreen.transform, "SplashTitle", 0, 0, 600, 100, "Fish Tank");
		Popups.Build(ui);
	}

	/// <summary>A serialized private field, as the scene file sets it.</summary>
	static void SetPrivate(object target, string field, object value)
	{
		// GetField with Instance | NonPublic finds private fields declared on the runtime type
		// itself, not private fields of its base classes. If it finds none, it returns null, and
		// SetValue then throws NullReferenceException.
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
	}

	static HudPanel Hud(Transform ui)
	{
		// The HUD covers the full 720×1280 screen. The money and multiplier labels are at the top,
		// at y = 590.
		GameObject hudObject = Ui.Rect(ui, "HudPanel", 0, 0, 720, 1280);
		HudPanel hud = hudObject.AddComponent<HudPanel>();
		hud.moneyLabel = Ui.Text(hudObject.transform, "MoneyLabel", -250, 590, 200, 60, "0");
		hud.multiplierLabel = Ui.Text(hudObject.transform, "MultiplierLabel", -100, 590, 80, 60, "");
		// Each label's bottom edge at -495 sits 10 pixels above the top edge of its 110-pixel-tall
		// button, centred at -560, at -505.
		hud.foodLabel = Ui.Text(hudObject.transform, "FoodLabel", -250, -470, 120, 50, "0");
		hud.medicineLabel = Ui.Text(hudObject.transform, "MedicineLabel", 250, -470, 120, 50, "0");
		hud.foodButton = Ui.Button(hudObject.transform, "FoodButton", -250, -560, 140, 110, "Food", null);
		hud.medicineButton = Ui.Button(hudObject.transform, "MedicineButton", 250, -560, 140, 110, "Medicine", null);
		return hud;
	}

	/// <summary>
	/// The same components handle both a tap and a drag. onClick calls OnClick, and a BeginDrag
	/// event trigger calls OnDrag. Each button is tied to the store's UiItem for the same id.
	/// </summary>
	static void HudButtons(HudPanel hud, UiItem foodItem, UiItem medicineItem)
	{
		FoodUIButton food = hud.foodButton.gameObject.AddComponent<FoodUIButton>();
		food.uiItem = foodItem;
		hud.foodButton.onClick.AddListener(food.OnClick);
		Ui.OnEvent(hud.foodButton.gameObject, EventTriggerType.BeginDrag, food.OnDrag);
		MedicineUIButton medicine = hud.medicineButton.gameObject.AddComponent<MedicineUIButton>();
		medicine.uiItem = medicineItem;
		hud.medicineButton.onClick.AddListener(medicine.OnClick);
		Ui.OnEvent(hud.medicineButton.gameObject, EventTriggerType.BeginDrag, medicine.OnDrag);
	}

	static FishTankMenu Menu(Transform ui, out WatchVideoScript video)
	{
		const int size = 300;
		// The panel's centre is -360 - 150 = -510. At 300 pixels wide it spans -660 to -360, all
		// to the left of the screen's edge at -360.
		GameObject panel = Ui.Image(ui, "FishTankMenu", -360 - size / 2, 0, size, 900, new Color(0.1f, 0.2f, 0.3f)).gameObject;
		FishTankMenu menu = panel.AddComponent<FishTankMenu>();
		menu.panelSize = size;
		Transform t = panel.transform;
		// Relative to the panel the button sits at 150 + 45 = 195, so its absolute centre is -315.
		// At 90 pixels wide it spans -360 to -270, which places it exactly at the left screen edge
		// while the panel is out of view.
		menu.openCloseButton = Ui.Button(t, "MenuButton", size / 2 + 45, 0, 90, 160, "Menu", menu.OnOpenCloseButtonClick);
		menu.openCloseButton.gameObject.AddComponent<Swipe>();
		// The rows step down by 110 from 330, and the video button below takes -330. All of them
		// fit in the panel's ±450.
		menu.editButton = Ui.Button(t, "EditButton", 0, 330, 240, 90, "Edit tank", menu.EnableEditMode);
		Ui.Button(t, "StoreButton", 0, 220, 240, 90, "Store", menu.OpenEditItemsMenu);
		menu.tankButton = Ui.Button(t, "TankButton", 0, 110, 240, 90, "Background", null);
		menu.friendsButton = Ui.Button(t, "FriendsButton", 0, 0, 240, 90, "Friends", menu.OnFriendsButtonClick);
		menu.challengesButton = Ui.Button(t, "ChallengesButton", 0, -110, 240, 90, "Challenges", menu.ChallengeButtonClick);
		menu.settingsButton = Ui.Button(t, "SettingsButton", 0, -220, 240, 90, "Settings", menu.OpenSettingsMenu);

		GameObject videoPanel = Ui.Panel(ui, "WatchVideoPanel", 0, 0, 600, 400);
		video = videoPanel.AddComponent<WatchVideoScript>();
		WatchVideoScript watch = video;
		Ui.Text(videoPanel.transform, "VideoText", 0, 100, 560, 120, "Watch a video to double your coins for an hour.");
		// This button is made without text. Its label is added as a separate child, so the script
		// can rewrite it through WatchVideoButtonMessage.
		video.WatchVideoButton = Ui.Button(videoPanel.transform, "WatchVideo", -130, -120, 220, 90, null, watch.WatchVideo);
		video.WatchVideoButtonMessage = Ui.Text(video.WatchVideoButton.transform, "Label", 0, 0, 220, 90, "Watch Video");
		Ui.Button(videoPanel.transform, "CloseVideo", 130, -120, 220, 90, "Close", watch.HidePanel);
		// This button sits in the side menu but opens the separate video panel on the canvas.
		Ui.Button(t, "VideoButton", 0, -330, 240, 90, "Double coins", watch.ShowPanel);
		return menu;
	}

	static GameObject Settings(Transform ui)
	{
		GameObject panel = Ui.Panel(ui, "SettingsPanel", 0, 0, 600, 900);
		SettingsPanel settings = panel.AddComponent<SettingsPanel>();
		Transform t = panel.transform;
		// The toggles step down by 100 pixels. The daily-digest time text sits at x = 200, y = 0,
		// between the digest toggle and the pedometer toggle.
		settings.moreThanYesterday = Ui.Toggle(t, "MoreThanYesterday", 0, 350, 500, 80, "Tell me when I beat yesterday");
		settings.moreThanAverage = Ui.Toggle(t, "MoreThanAverage", 0, 250, 500, 80, "Tell me when I beat my average");
		settings.asItHappens = Ui.Toggle(t, "AsItHappens", 0, 150, 500, 80, "As it happens");
		settings.dailyDigest = Ui.Toggle(t, "DailyDigest", 0, 50, 500, 80, "Daily digest");
		settings.dailyDigestTimer = Ui.Text(t, "DailyDigestTime", 200, 0, 140, 40, "");
		settings.pedometerData = Ui.Toggle(t, "PedometerData", 0, -100, 500, 80, "Use pedometer data");
		settings.locationData = Ui.Toggle(t, "LocationData", 0, -200, 500, 80, "Use location data");
		settings.friendsCanView = Ui.Toggle(t, "FriendsCanView", 0, -300, 500, 80, "Friends can see my tank");
		settings.feedback = Ui.Button(t, "Feedback", 0, -400, 300, 80, "Feedback", null);
		// Among the panels built here, only this one is passed to Ui.TagTree with "Popup".
		Ui.TagTree(panel, "Popup");
		// The settings panel starts hidden.
		panel.SetActive(false);
		return panel;
	}

	static GameObject BackgroundPanel(Transform ui)
	{
		// The four buttons get no listeners here. They are only handed to BackgroundSelect through
		// its fields. The panel starts hidden.
		GameObject panel = Ui.Panel(ui, "BackgroundSelectPanel", 0, 0, 600, 700);
		Transform t = panel.transform;
		BackgroundSelect select = panel.AddComponent<BackgroundSelect>();
		select.fromGalleryButton = Ui.Button(t, "FromGallery", 0, 200, 400, 90, "Photo from the album", null);
		select.fromStoreButton = Ui.Button(t, "FromStore", 0, 80, 400, 90, "From the store", null);
		select.defaultButton = Ui.Button(t, "DefaultBackground", 0, -40, 400, 90, "Default", null);
		select.closeButton = Ui.Button(t, "CloseBackground", 0, -220, 400, 90, "Close", null);
		panel.SetActive(false);
		return panel;
	}

	/// <summary>
	/// There is one array per store category, in the same order as the category names in Store:
	/// Fish, Plants, Decorations, Specials, Supplies. The five arrays hold 13 + 4 + 7 + 4 + 3 = 31
	/// ids, covering 0 to 30 once each. The array order is the on-screen order.
	/// </summary>
	static readonly int[][] storeItems =
	{
		new[] { 5, 3, 8, 10, 11, 6, 0, 1, 2, 4, 7, 9, 28 },
		new[] { 19, 20, 21, 22 },
		new[] { 12, 13, 14, 15, 16, 17, 18 },
		new[] { 25, 26, 27, 29 },
		new[] { 23, 24, 30 }
	};

	static EditIemsPanel Store(Transform ui, out UiItem foodItem, out UiItem medicineItem)
	{
		GameObject panel = Ui.Panel(ui, "StorePanel", 0, 0, 700, 1100);
		EditIemsPanel store = panel.AddComponent<EditIemsPanel>();
		Transform t = panel.transform;
		// The categories rect and every item rect share the full 700×1000 area, so they overlap
		// one another.
		store.categoriesPanel = Ui.Rect(t, "Categories", 0, 0, 700, 1000);
		string[] names = { "Fish", "Plants", "Decorations", "Specials", "Supplies" };
		List<IconPanelController> panels = new List<IconPanelController>();
		Dictionary<int, UiItem> byId = new Dictionary<int, UiItem>();
		for (int c = 0; c < names.Length; c++)
		{
			// The category buttons go at y = 300 - 130·c, that is 300, 170, 40, -90 and -220.
			Button category = Ui.Button(store.categoriesPanel.transform, "Category" + names[c], 0, 300 - 130 * c, 400, 100, names[c], null);
			CategoryPanel categoryPanel = category.gameObject.AddComponent<CategoryPanel>();
			categoryPanel.panels = store;
			// The index c is cast straight to the enum, so position c in both names and storeItems
			// must be the enum value c.
			categoryPanel.category = (EditIemsPanel.StoreItemCategory)c;
			category.onClick.AddListener(categoryPanel.showPanel);

			GameObject icons = Ui.Rect(t, names[c] + "Items", 0, 0, 700, 1000);
			for (int i = 0; i < storeItems[c].Length; i++)
			{
				int id = storeItems[c][i];
				// Items sit in two columns at x = -170 or 170, and y = 400 - 130·(i / 2). For
				// example, i = 12, the last fish with id 28, goes to (-170, -380). It spans -440
				// to -320, inside the rect's ±500.
				GameObject entry = Ui.Rect(icons.transform, "Item" + id, (i % 2) * 340 - 170, 400 - 130 * (i / 2), 320, 120);
				UiItem item = entry.AddComponent<UiItem>();
				item.id = id;
				Button button = entry.AddComponent<Button>();
				button.targetGraphic = entry.AddComponent<Image>();
				button.onClick.AddListener(item.Tap);
				item.nameText = Ui.Text(entry.transform, "Name", 0, 35, 300, 40, "");
				item.descriptionText = Ui.Text(entry.transform, "Description", 0, -5, 300, 40, "");
				item.priceText = Ui.Text(entry.transform, "Price", -80, -40, 140, 30, "");
				item.amountText = Ui.Text(entry.transform, "Amount", 80, -40, 140, 30, "");
				// The dictionary is keyed by id, so a repeated id would keep only its last UiItem.
				byId[id] = item;
			}
			// iconPanels end up in category order, so iconPanels[c] belongs to category c.
			panels.Add(icons.AddComponent<IconPanelController>());
		}
		store.iconPanels = panels.ToArray();
		Ui.Button(t, "StoreBack", 0, -500, 300, 80, "Back", store.Back);
		// Looking up id 23 and id 24 throws KeyNotFoundException unless storeItems contains them.
		// Both are in the Supplies list.
		foodItem = byId[23];
		medicineItem = byId[24];
		return store;
	}

	static GameObject FriendsMenu(Transform ui, out FriendsHookupController hookup, out FriendListController list)
	{
		GameObject panel = Ui.Panel(ui, "FriendsMenu", 0, 0, 600, 900);
		FriendsMenuController friends = panel.AddComponent<FriendsMenuController>();
		SaveFriendSettingsUI saveSettings = panel.AddComponent<SaveFriendSettingsUI>();
		Transform t = panel.transform;
		friends.currentStepVisibility = Ui.Toggle(t, "StepsVisible", 0, 350, 500, 80, "Friends see my steps");
		friends.tankVisibility = Ui.Toggle(t, "TankVisible", 0, 250, 500, 80, "Friends see my tank");
		// onValueChanged passes the new bool state, so each change reaches the matching save
		// method straight away.
		friends.currentStepVisibility.onValueChanged.AddListener(saveSettings.SaveVisibilityStepState);
		friends.tankVisibility.onValueChanged.AddListener(saveSettings.SaveVisibilityTankState);
		Ui.Button(t, "FacebookLogin", 0, 130, 400, 90, "Log in with Facebook", friends.FriendsButtonClick);
		Ui.Button(t, "InviteFriends", 0, 20, 400, 90, "Invite friends", friends.InviteFriendsButtonClick);
		Ui.Button(t, "HookupFriends", 0, -90, 400, 90, "Hook up friends", friends.FriendsHookupButtonClick);
		Ui.Button(t, "FriendList", 0, -200, 400, 90, "Friend list", friends.FriendListButton);
		Ui.Button(t, "SaveFriendOptions", -110, -350, 200, 80, "Save", friends.SaveFriendVisibilityOptions);
		Ui.Button(t, "CloseFriends", 110, -350, 200, 80, "Close", friends.CloseFriendPanel);
		// Only the menu panel is hidden. The hookup and list controllers below sit on their own
		// small rects on the canvas, so they stay active while their panels are hidden.
		panel.SetActive(false);

		// One element prefab object is made and given to both the hookup controller and the list
		// controller.
		GameObject element = Prefabs.FriendElement();
		GameObject hookupObject = Ui.Rect(ui, "FriendsHookup", 0, 0, 10, 10);
		hookup = hookupObject.AddComponent<FriendsHookupController>();
		hookup.friendsHookupPanel = Ui.Panel(hookupObject.transform, "HookupPanel", 0, 0, 640, 1000);
		hookup.friendsItemContainer = Ui.Rect(hookup.friendsHookupPanel.transform, "HookupItems", 0, 100, 600, 600);
		// The VerticalLayoutGroup stacks whatever elements are put into the container.
		hookup.friendsItemContainer.AddComponent<VerticalLayoutGroup>();
		hookup.friendsHookupUiElement = element;
		Ui.Button(hookup.friendsHookupPanel.transform, "SendHookups", -130, -420, 220, 80, "Send", hookup.UpdateHookupFriends);
		Ui.Button(hookup.friendsHookupPanel.transform, "CloseHookups", 130, -420, 220, 80, "Close", hookup.DeactivatePanel);
		hookup.friendsHookupPanel.SetActive(false);

		GameObject listObject = Ui.Rect(ui, "FriendList", 0, 0, 10, 10);
		list = listObject.AddComponent<FriendListController>();
		list.friendsListPanel = Ui.Panel(listObject.transform, "FriendListPanel", 0, 0, 640, 1000);
		list.friendsItemContainer = Ui.Rect(list.friendsListPanel.transform, "FriendListItems", 0, 100, 600, 600);
		list.friendsItemContainer.AddComponent<VerticalLayoutGroup>();
		list.friendsHookupUiElement = element;
		Ui.Button(list.friendsListPanel.transform, "CloseFriendList", 0, -420, 220, 80, "Close", list.DeactivatePanel);
		list.friendsListPanel.SetActive(false);
		return panel;
	}

	static void PaintTools(Transform ui, MobilePaint paint, GameObject glass)
	{
		GameObject tools = new GameObject("PaintTools", typeof(RectTransform));
		tools.transform.SetParent(glass.transform, false);
		// The inverse scale, 1/6.5, 1/11.5 and 1/0.1 = 10, cancels the glass's own scale on the
		// tools.
		tools.transform.localScale = new Vector3(1 / glass.transform.localScale.x, 1 / glass.transform.localScale.y, 1 / glass.transform.localScale.z);
		// (360, 640) is half of 720×1280, which is the centre of the reference screen in pixels.
		tools.transform.position = new Vector3(360, 640, 0);
		((RectTransform)tools.transform).sizeDelta = new Vector2(720, 1280);
		Ui.Slider(tools.transform, "BrushSize", 0, -430, 400, 50, 2, 40).gameObject.AddComponent<BrushSizeUI>().mobilePaint = paint;
		// In a ToggleGroup at most one member is on, so Brush and Fill exclude each other. Brush
		// starts on.
		ToggleGroup modes = tools.AddComponent<ToggleGroup>();
		Toggle brush = Ui.Toggle(tools.transform, "BrushMode", -150, -500, 200, 60, "Brush");
		brush.isOn = true;
		brush.group = modes;
		brush.gameObject.AddComponent<ToggleBrushModeUI>().mobilePaint = paint;
		Toggle fill = Ui.Toggle(tools.transform, "FillMode", 150, -500, 200, 60, "Fill");
		fill.group = modes;
		fill.gameObject.AddComponent<ToggleFloodFillModeUI>().mobilePaint = paint;

		GameObject palette = GuiTexture("PaletteButton", new Vector2(0.9f, 0.25f));
		// SetParent with true keeps the world position. The screen fractions set in GuiTexture
		// therefore survive the reparenting.
		palette.transform.SetParent(tools.transform, true);
		PaletteDialog dialog = palette.AddComponent<PaletteDialog>();
		dialog.canvas = glass;
		dialog.modalBackground = GuiTexture("PaletteColours", new Vector2(0.5f, 0.4f));
		dialog.modalBackground.transform.SetParent(palette.transform, true);
		// The inset is 400×120 pixels, starting 200 to the left of and 60 below the object's
		// point, so the rectangle is centred on that point.
		dialog.modalBackground.GetComponent<GUITexture>().pixelInset = new Rect(-200, -60, 400, 120);
		GameObject close = GuiTexture("ClosePalette", new Vector2(0.8f, 0.4f));
		// The close control is a child of the colour panel, so it is hidden and shown along with
		// it.
		close.transform.SetParent(dialog.modalBackground.transform, true);
		close.AddComponent<CloseColorDialog>().paletteButton = palette;
		// The colour panel starts hidden.
		dialog.modalBackground.SetActive(false);
		GameObject clear = GuiTexture("ClearButton", new Vector2(0.1f, 0.25f));
		clear.transform.SetParent(tools.transform, true);
		clear.AddComponent<ClearButton>().painter = glass;
		GameObject startColor = GuiTexture("StartColour", new Vector2(0.9f, 0.32f));
		startColor.transform.SetParent(tools.transform, true);
		startColor.AddComponent<GetStartColor>().canvas = glass;
		// The tools and every GUI texture under them are descendants of the glass. Deactivating
		// the glass deactivates them too.
		glass.SetActive(false);
	}

	/// <summary>An old-style GUI texture at a position given as a fraction of the screen.</summary>
	static GameObject GuiTexture(string name, Vector2 at)
	{
		GameObject go = new GameObject(name);
		// For a GUITexture, the transform's x and y are read as fractions of the screen, from 0 to
		// 1, and not as world units.
		go.transform.position = new Vector3(at.x, at.y, 0);
		go.AddComponent<GUITexture>().texture = Ui.Placeholder(4, 4, Color.white);
		return go;
	}

	static void Onboarding(Transform ui)
	{
		// The 10×10 root stays active to hold the controller. Only its panel is switched on and
		// off.
		GameObject root = Ui.Rect(ui, "Onboarding", 0, 0, 10, 10);
		OnboardingController onboarding = root.AddComponent<OnboardingController>();
		onboarding.panel = Ui.Rect(root.transform, "OnboardingPanel", 0, 300, 600, 250);
		// The translucent backing is made first, so the hint and buttons created after it draw
		// above it.
		Ui.Image(onboarding.panel.transform, "OnboardingBack", 0, 0, 600, 250, new Color(0, 0, 0, 0.6f));
		onboarding.hintText = Ui.Text(onboarding.panel.transform, "OnboardingHint", 0, 50, 560, 120, "");
		onboarding.permissionButtons = Ui.Rect(onboarding.panel.transform, "PermissionButtons", 0, -70, 600, 90);
		Ui.Button(onboarding.permissionButtons.transform, "AllowNotifications", -130, 0, 220, 80, "Allow", onboarding.NextState);
		Ui.Button(onboarding.permissionButtons.transform, "NotNow", 130, 0, 220, 80, "Not now", onboarding.Decline);
		onboarding.panel.SetActive(false);
	}

	static void TankPopups(Transform ui)
	{
		GameObject coins = Ui.Rect(ui, "CoinReward", 0, 0, 10, 10);
		CoinRewardScript reward = coins.AddComponent<CoinRewardScript>();
		// The popup sits 200 pixels above the screen centre.
		reward.panel = Ui.Image(coins.transform, "CoinPopup", 0, 200, 300, 150, new Color(1, 0.8f, 0.1f)).gameObject;
		reward.amountText = Ui.Text(reward.panel.transform, "CoinAmount", 0, 0, 280, 120, "");
		reward.panel.SetActive(false);

		GameObject fit = Ui.Rect(ui, "GoogleFitGetApp", 0, 0, 10, 10);
		GoogleFitGetAppScript getApp = fit.AddComponent<GoogleFitGetAppScript>();
		getApp.panel = Ui.Panel(fit.transform, "GoogleFitPanel", 0, 0, 600, 500);
		Ui.Text(getApp.panel.transform, "GoogleFitText", 0, 60, 560, 300, "Google Fit has no steps for you yet. Install Google Fit and let it count your steps; they will turn into coins here.");
		// The OK button gets no listener here. It is only handed to the script through
		// closeButton.
		getApp.closeButton = Ui.Button(getApp.panel.transform, "CloseGoogleFit", 0, -180, 200, 80, "OK", null);
		getApp.panel.SetActive(false);

		GameObject state = Ui.Rect(ui, "FishStateUI", 0, 0, 10, 10);
		FishStateUI stateUi = state.AddComponent<FishStateUI>();
		stateUi.background = Ui.Image(state.transform, "FishStateBubble", 0, 0, 260, 60, Color.white);
		stateUi.panel = stateUi.background.gameObject;
		// With raycastTarget off, the bubble does not take pointer events, so taps pass through it
		// to what lies behind.
		stateUi.background.raycastTarget = false;
		stateUi.stateText = Ui.Text(stateUi.panel.transform, "FishState", 0, 0, 250, 50, "");
		// There is one entry per state, with colours green, yellow, red and gray. Each covers the
		// range 0 to 100.
		stateUi.statusColors = new[]
		{
			new StatusColor { state = FishStates.Happy, color = Color.green, minPercentage = 0, maxPercentage = 100 },
			new StatusColor { state = FishStates.Hungry, color = Color.yellow, minPercentage = 0, maxPercentage = 100 },
			new StatusColor { state = FishStates.Sick, color = Color.red, minPercentage = 0, maxPercentage = 100 },
			new StatusColor { state = FishStates.Dead, color = Color.gray, minPercentage = 0, maxPercentage = 100 }
		};
		stateUi.panel.SetActive(false);

		GameObject world = new GameObject("TutorialCanvas", typeof(RectTransform));
		world.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
		TutorialMessageControler tutorial = world.AddComponent<TutorialMessageControler>();
		tutorial.distanceY = 6;
		// The world-space canvas measures in world units, so the hint button is 5×4 units. The
		// lambda reads tutorial only when the button is clicked, after the local variable has been
		// set.
		tutorial.panel = Ui.Button(world.transform, "TutorialHint", 0, 0, 5, 4, "?", () => tutorial.ShowTutorialMessage(-1)).gameObject;
		tutorial.panel.SetActive(false);
	}
}
