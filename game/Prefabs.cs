/*
 * Part of the start: the prefabs a project's asset files would hold. Every store item is registered
 * under Resources "Items/<id>"; the fish, decorations, plants, specials, food, medicine and filter
 * are made of the game's classes with their vehicles, animators, colliders and renderers. Colours
 * stand for the missing art.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnitySteer.Behaviors;
using Standin;

/// <summary>
/// Builds the item and effect prefabs in code and registers them under Resources paths, or hands
/// them straight to the scene builders.
/// </summary>
static class Prefabs
{
	/// <summary>
	/// This controller is built once and shared by every fish prefab, so changing it changes all
	/// fish. Each trigger plays its state with the number that follows. "Dead" and "Sick" at 1 hold
	/// their states.
	/// </summary>
	static readonly AnimatorController fishAnimations = new AnimatorController { defaultState = "fish_iddle" }
		.OnTrigger("OnEat", "fish_eat", 1f)
		.OnTrigger("OnJump", "fish_jumping_out_of_tank", 1.5f)
		.OnTrigger("OnPlayWithBubbles", "fish_play_with_bubbles", 2f)
		.OnTrigger("OnSpinning", "fish_spinning", 1f)
		.OnTrigger("OnWelcome", "fish_welcome", 1.5f)
		.OnTrigger("OnPlayWithAFriend", "fish_play_with_other_fish", 2f)
		.WhileParameter("Dead", 1, "fish_dead")
		.WhileParameter("Sick", 1, "fish_sick");

	/// <summary>
	/// The integer "state" parameter picks the chest's state: 1 is open and 2 is shaking.
	/// </summary>
	static readonly AnimatorController chestAnimations = new AnimatorController { defaultState = "chest_closed" }
		.OnTrigger("OnBubbleTrigger", "chest_bubbles", 1f)
		.WhileParameter("state", 1, "chest_open")
		.WhileParameter("state", 2, "chest_shaking");

	static readonly AnimatorController oysterAnimations = new AnimatorController { defaultState = "oyster_closed" }
		.WhileParameter("state", 1, "oyster_open")
		.WhileParameter("state", 2, "oyster_empty");

	static readonly AnimatorController plantAnimations = new AnimatorController { defaultState = "plant_still" }
		.OnTrigger("OnShake", "plant_shake", 1f);

	/// <summary>
	/// These are the same 13 ids as the Fish list in the FishTank store.
	/// </summary>
	static readonly int[] fishIds = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 28 };

	/// <summary>Registers every item prefab and the effects the game loads by path.</summary>
	public static void Register()
	{
		// All registrations happen inside one BuildAsset function. That function returns 0,
		// because BuildAsset is a function with a result, as its other uses here show.
		Player.BuildAsset(() =>
		{
			foreach (int id in fishIds)
			{
				Resources.Register("Items/" + id, Fish(id));
			}
			// Ids 12 to 18 are decorations and 19 to 22 are plants, matching those two store
			// categories.
			for (int id = 12; id <= 18; id++)
			{
				Resources.Register("Items/" + id, Decoration(id));
			}
			for (int id = 19; id <= 22; id++)
			{
				Resources.Register("Items/" + id, Plant(id));
			}
			Resources.Register("Items/23", Food());
			Resources.Register("Items/24", Medicine());
			Resources.Register("Items/25", TreasureChest());
			Resources.Register("Items/26", Special<HermitShell>(26, new Color(0.9f, 0.7f, 0.5f)).gameObject);
			Resources.Register("Items/27", MagicOyster());
			Resources.Register("Items/30", Filter());
			Resources.Register("gfx/ft_sick_fish_gfx", Effect("ft_sick_fish_gfx", 1f, false));
			return 0;
		});
	}

	/// <summary>
	/// Adds a coloured, scaled child named "model" and returns it. Placeable reads its Renderer,
	/// and the chest renames it "Coin".
	/// </summary>
	static GameObject Model(GameObject root, Color color, Vector3 scale)
	{
		GameObject model = new GameObject("model");
		model.transform.SetParent(root.transform, false);
		model.transform.localScale = scale;
		Ui.Renderer(model, color);
		return model;
	}

	static GameObject Fish(int id)
	{
		GameObject root = new GameObject("Fish" + id);
		root.tag = "Item";
		Fish fish = root.AddComponent<Fish>();
		fish.id = id;
		fish.category = ItemCategory.Fish;
		fish.testing = false;
		// The vehicle caps the speed at 5. The point, wander and obstacle steering behaviours are
		// added to the same object.
		root.AddComponent<AutonomousVehicle>().MaxSpeed = 5f;
		root.AddComponent<SteerForPoint>();
		root.AddComponent<SteerForWander>();
		root.AddComponent<SteerForSphericalObstacles>();
		root.AddComponent<Animator>().runtimeAnimatorController = fishAnimations;
		// The fish's body is a trigger sphere of radius 2 on a kinematic body, so it reports
		// contacts without pushing anything.
		SphereCollider body = root.AddComponent<SphereCollider>();
		body.radius = 2f;
		body.isTrigger = true;
		Ui.Kinematic(root);
		GameObject model = new GameObject("model");
		model.transform.SetParent(root.transform, false);
		SkinnedMeshRenderer skin = model.AddComponent<SkinnedMeshRenderer>();
		skin.sharedMaterial = new Material("Fish");
		skin.sharedMaterial.color = Color.white;
		new GameObject("joint1").transform.SetParent(model.transform, false);
		return root;
	}

	/// <summary>
	/// A spot is a trigger sphere of radius 1.5. It returns the Spot component that was just added.
	/// </summary>
	public static Spot Spot(string name, Transform parent, Vector3 position)
	{
		GameObject go = Ui.Object(name, parent, position);
		go.AddComponent<Spot>();
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.radius = 1.5f;
		c.isTrigger = true;
		return go.GetComponent<Spot>();
	}

	/// <summary>A placed thing with a trigger box and a kinematic body, so that what it touches is told.</summary>
	static T Placeable<T>(int id, ItemCategory category, Color color, Vector3 size) where T : Decorative
	{
		GameObject root = new GameObject(typeof(T).Name + id);
		root.tag = "Item";
		T item = root.AddComponent<T>();
		item.id = id;
		item.category = category;
		item.renderer = Model(root, color, size).GetComponent<Renderer>();
		item.hiddenSpots = new List<Spot>();
		item.plantSpots = new List<Spot>();
		BoxCollider box = Ui.Box(root, size, true);
		// The box is centred at half its height, so its bottom sits at the item's origin. For
		// example, a size y of 8 gives a centre at 4, so the box spans 0 to 8.
		box.center = new Vector3(0, size.y / 2, 0);
		Ui.Kinematic(root);
		return item;
	}

	static GameObject Decoration(int id)
	{
		// Id 14 is a Mermaid, 6×10×6, and gets a bubble emitter. Every other id becomes a plain
		// 10×8×8 Decorative.
		Decorative deco = id == 14 ? Placeable<Mermaid>(id, ItemCategory.Decoration, new Color(0.9f, 0.6f, 0.7f), new Vector3(6, 10, 6))
			: Placeable<Decorative>(id, ItemCategory.Decoration, new Color(0.6f, 0.5f, 0.4f), new Vector3(10, 8, 8));
		if (id == 14)
		{
			((Mermaid)deco).bubbleParticle = Bubbles(deco.transform);
		}
		// Ids 12, 15 and 16 get a hidden spot 3 units up, with an "Entrance" 6 units toward -z.
		if (id == 12 || id == 15 || id == 16)
		{
			Spot hidden = Spot("HiddenSpot", deco.transform, new Vector3(0, 3, 0));
			Ui.Object("Entrance", hidden.transform, new Vector3(0, 0, -6));
			deco.hiddenSpots.Add(hidden);
		}
		if (id == 12 || id == 15)
		{
			// The plant spot at y = 8 sits on top of the 8-unit-tall box.
			deco.plantSpots.Add(Spot("PlantSpotTop", deco.transform, new Vector3(0, 8, 0)));
		}
		return deco.gameObject;
	}

	static GameObject Plant(int id)
	{
		GameObject root = new GameObject("Plant" + id);
		root.tag = "Item";
		// Id 21 is built as Bulbs. Every other plant id is a plain Plant.
		Plant plant = id == 21 ? root.AddComponent<Bulbs>() : root.AddComponent<Plant>();
		plant.id = id;
		plant.category = ItemCategory.Plant;
		Model(root, new Color(0.2f, 0.7f, 0.2f), new Vector3(3, 8, 3));
		BoxCollider box = Ui.Box(root, new Vector3(3, 8, 3), true);
		box.center = new Vector3(0, 4, 0);
		root.AddComponent<Animator>().runtimeAnimatorController = plantAnimations;
		return root;
	}

	static GameObject Food()
	{
		GameObject root = new GameObject("Food");
		Food food = root.AddComponent<Food>();
		food.id = 23;
		food.category = ItemCategory.Food;
		Model(root, new Color(0.8f, 0.6f, 0.2f), Vector3.one * 2);
		// The particle is a separate, unparented object. The emitter keeps it in
		// mParticleReference, and the drag of 8 slows its motion.
		GameObject particle = new GameObject("FoodParticle");
		particle.AddComponent<FoodParticle>();
		particle.AddComponent<SphereCollider>().isTrigger = true;
		particle.AddComponent<Rigidbody>().drag = 8f;
		Model(particle, new Color(0.7f, 0.5f, 0.2f), Vector3.one * 0.5f);
		FoodEmitter emitter = Ui.Object("Emitter", root.transform, Vector3.zero).AddComponent<FoodEmitter>();
		emitter.mParticleReference = particle;
		// The emitter waits between 0.3 and 0.5 between particles and uses x and z forces from -20
		// to 20.
		emitter.minMaxTimeToWaitBeforeCreateParticles = new Vector2(0.3f, 0.5f);
		emitter.minMaxXForce = new Vector2(-20, 20);
		emitter.minMaxZForce = new Vector2(-20, 20);
		food.emitter = emitter;
		return root;
	}

	static GameObject Medicine()
	{
		GameObject root = new GameObject("Medicine");
		Medicine medicine = root.AddComponent<Medicine>();
		medicine.id = 24;
		medicine.category = ItemCategory.Medicine;
		Model(root, new Color(0.9f, 0.2f, 0.3f), Vector3.one * 2);
		return root;
	}

	static T Special<T>(int id, Color color) where T : Decorative
	{
		return Placeable<T>(id, ItemCategory.Special, color, new Vector3(6, 5, 6));
	}

	/// <summary>A particle effect that goes away when its particles have lived.</summary>
	static GameObject Effect(string name, float lifetime, bool selfDestroying)
	{
		// Only self-destroying effects get BubblePopParticle. The sick-fish effect is registered
		// without it.
		GameObject effect = new GameObject(name);
		effect.AddComponent<ParticleSystem>().startLifetime = lifetime;
		if (selfDestroying)
		{
			effect.AddComponent<BubblePopParticle>();
		}
		return effect;
	}

	/// <summary>
	/// Adds a child 5 units up that holds a particle system and the GFXTimer.
	/// </summary>
	static GFXTimer Timer(Transform parent)
	{
		GameObject go = Ui.Object("GFX", parent, new Vector3(0, 5, 0));
		go.AddComponent<ParticleSystem>();
		return go.AddComponent<GFXTimer>();
	}

	/// <summary>The chest's bubbles come first, as the Decorative that is moved and placed; the chest's own script follows.</summary>
	static GameObject TreasureChest()
	{
		// Chest and TreasureChest sit on one object. TreasureChest gets the same id, category and
		// renderer, but its own empty spot lists.
		Chest bubbles = Special<Chest>(25, new Color(0.7f, 0.5f, 0.1f));
		bubbles.bubbleParticle = Bubbles(bubbles.transform);
		TreasureChest chest = bubbles.gameObject.AddComponent<TreasureChest>();
		chest.id = 25;
		chest.category = ItemCategory.Special;
		chest.renderer = bubbles.renderer;
		chest.hiddenSpots = new List<Spot>();
		chest.plantSpots = new List<Spot>();
		chest.gameObject.AddComponent<Animator>().runtimeAnimatorController = chestAnimations;
		chest.gfx = Timer(chest.transform);
		chest.coinReward = Effect("CoinReward", 1f, true);
		chest.coin = Model(chest.gameObject, Color.yellow, Vector3.one);
		chest.coin.name = "Coin";
		chest.particles = Ui.Object("Sparkles", chest.transform, Vector3.zero).AddComponent<ParticleSystem>();
		return chest.gameObject;
	}

	static GameObject MagicOyster()
	{
		MagicOyster oyster = Special<MagicOyster>(27, new Color(0.8f, 0.8f, 0.9f));
		oyster.gameObject.AddComponent<Animator>().runtimeAnimatorController = oysterAnimations;
		oyster.gfx = Timer(oyster.transform);
		oyster.coinReward = Effect("CoinReward", 1f, true);
		return oyster.gameObject;
	}

	static GameObject Filter()
	{
		Decorative filter = Placeable<Decorative>(30, ItemCategory.Filtration, Color.gray, new Vector3(4, 12, 4));
		// The filter's y of -30 equals the floor's y, and its box rises 12 units from there.
		filter.transform.position = new Vector3(28, -30, 90);
		return filter.gameObject;
	}

	/// <summary>Bubbles rising from a point; each bubble can be tapped, and fish meeting one may play with it.</summary>
	static BubbleEmitter Bubbles(Transform parent)
	{
		// The bubble template is built through BuildAsset. Its "BubbleTouch" child carries the
		// "BubbleParticle" tag on a second trigger sphere, apart from the body's own trigger.
		GameObject bubble = Player.BuildAsset(() =>
		{
			GameObject b = new GameObject("Bubble");
			b.tag = "Item";
			b.AddComponent<BubbleParticle>().popParticleReference = Effect("BubblePop", 0.5f, true);
			b.AddComponent<SphereCollider>().isTrigger = true;
			// With no gravity and no drag, a bubble keeps whatever motion the emitter's force
			// gives it.
			Rigidbody body = b.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.drag = 0f;
			Model(b, new Color(0.8f, 0.9f, 1f, 0.5f), Vector3.one);
			GameObject touch = Ui.Object("BubbleTouch", b.transform, Vector3.zero);
			touch.tag = "BubbleParticle";
			touch.AddComponent<SphereCollider>().isTrigger = true;
			return b;
		});
		BubbleEmitter emitter = Ui.Object("Bubbles", parent, new Vector3(0, 5, 0)).AddComponent<BubbleEmitter>();
		emitter.mParticleReference = bubble;
		emitter.force = 200f;
		emitter.startSize = 0.3f;
		emitter.maxSize = 1.2f;
		emitter.minMaxXForce = new Vector2(-20, 20);
		emitter.minMaxZForce = new Vector2(-20, 20);
		// The emitter makes 2 to 5 bubbles each time, waits between 0.3 and 0.6, and has at most
		// 10 alive.
		emitter.minParticlesPerTime = 2;
		emitter.maxParticlesPerTime = 5;
		emitter.minMaxTimeToWaitBeforeCreateParticles = new Vector2(0.3f, 0.6f);
		emitter.maxParticles = 10;
		return emitter;
	}

	public static LuckyItem Frog()
	{
		return Player.BuildAsset(() =>
		{
			GameObject root = new GameObject("Frog");
			Frog frog = root.AddComponent<Frog>();
			frog.goldReward = 5;
			frog.minItemAppearTime = 30f;
			List<FrogSprite> sprites = new List<FrogSprite>();
			// The three sprites sit at x = -2, 0 and 2. Each has its own coin effect.
			for (int i = 0; i < 3; i++)
			{
				GameObject sprite = Ui.Object("FrogSprite" + i, root.transform, new Vector3(-2 + 2 * i, 0, 0));
				sprite.tag = "Item";
				sprite.AddComponent<SphereCollider>().radius = 1f;
				Ui.Renderer(sprite, Color.green);
				sprites.Add(sprite.AddComponent<FrogSprite>());
				sprites[i].coinReward = Effect("CoinReward", 1f, true);
			}
			frog.sprites = sprites.ToArray();
			// The cast makes BuildAsset return a LuckyItem, which is the type of the factory's
			// luckyItems array.
			return (LuckyItem)frog;
		});
	}

	public static GameObject FriendElement()
	{
		return Player.BuildAsset(() =>
		{
			GameObject go = new GameObject("FriendElement", typeof(RectTransform));
			((RectTransform)go.transform).sizeDelta = new Vector2(560, 120);
			FriendsHookUpUIElement element = go.AddComponent<FriendsHookUpUIElement>();
			element._image = Ui.Image(go.transform, "Picture", -230, 0, 100, 100, Color.white);
			element._name = Ui.Text(go.transform, "Name", -60, 30, 220, 40, "");
			element._steps = Ui.Text(go.transform, "Steps", -60, -20, 220, 40, "");
			element._money = Ui.Text(go.transform, "Money", 110, -20, 120, 40, "");
			element._socialNetwork = Ui.Text(go.transform, "Network", 110, 30, 120, 40, "");
			element.toggle = Ui.Toggle(go.transform, "Hookup", 230, 0, 80, 80, "");
			return go;
		});
	}
}
