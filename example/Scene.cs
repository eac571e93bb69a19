// The host's scene: builds the placeholder objects (no art) that the scripts look up by name for a
// level, and runs the host's command lines. The tests build their scenes with it too.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// Each name gets a badge label, a select button and a Buy button in the store that BuildMenus
	/// builds.
	/// </summary>
	static readonly string[] powerups = { "CrownMagnet", "InvinciblePotion", "SpareKey", "ExtraLife", "LevelWarp", "CrownDoubler", "SharkBait" };
	/// <summary>
	/// Idle comes first, so it becomes the player's default clip. The wait command reports the
	/// first name in this list that is playing.
	/// </summary>
	static readonly string[] playerClips = { "idle", "walk", "run", "jump", "teeter", "swim_struggle", "swimmingVictoryWave", "death1", "death2", "death3",
		"death4", "getup", "victory1", "victory2", "victory3", "underwaterSwim", "ladderClimb" };
	// The player's clip fields whose clip has another name than the field.
	static readonly Dictionary<string, string> clipNames = new Dictionary<string, string> {
		{ "jumpPose", "jump" }, { "swim", "swim_struggle" }, { "victoryUnderwater", "swimmingVictoryWave" } };

	/// <summary>
	/// Creates the object, parents it and adds the components in the given order. Inside
	/// Engine.Load the new scripts are not woken yet, so a script's Awake can still find objects
	/// that were made after it.
	/// </summary>
	static GameObject Make (string name, GameObject parent = null, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		foreach (Type type in components) go.AddComponent(type);
		return go;
	}

	static GameObject At (GameObject go, float x, float y)
	{
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	/// <summary>
	/// Each name becomes a child object holding a UILabel, which is how the scripts find labels. A
	/// null parent makes top-level objects.
	/// </summary>
	static void Labels (GameObject parent, params string[] names)
	{
		foreach (string name in names) Make(name, parent, typeof(UILabel));
	}

	/// <summary>
	/// Each name gets an empty clip stored under that name, and the first one becomes the default
	/// clip. At least one name is needed, or names[0] throws.
	/// </summary>
	static Animation Clips (GameObject go, params string[] names)
	{
		Animation animation = go.AddComponent<Animation>();
		foreach (string name in names) animation.AddClip(new AnimationClip { name = name }, name);
		animation.clip = animation[names[0]].clip;
		return animation;
	}

	static AudioClip Sound (string name) { return new AudioClip { name = name }; }

	// Builds the level (or "WorldSelection"), sets the loaded level's name and runs the first frame.
	public static void Build (string level)
	{
		// Destroying the previous scene first stops its objects from answering lookups by name or
		// tag.
		Engine.Reset();
		// This is set before the build, so scripts woken during Load already see the new level's
		// name.
		Application.loadedLevelName = level;
		Engine.Load(() => { if (level == "WorldSelection") BuildWorldSelection(); else BuildLevel(level); });
		// One frame runs every script's Start and first Update before any command is read.
		Engine.Step(1 / 60f);
	}

	static void BuildWorldSelection ()
	{
		// Chapters 2, 3 and 4 each get a button object that carries its chapter number. No
		// Chapter1 object is made.
		for (int chapter = 2; chapter <= 4; chapter++)
			Make("Chapter" + chapter, null, typeof(UnlockChapterButtons)).GetComponent<UnlockChapterButtons>().chapterNumber = chapter;
		Make("Leaderboard Button", null, typeof(UnlockChapterButtons));
		BuildMenus(null);
	}

	// What the level and the world selection share: the store, the dialog, pause, notification.
	static void BuildMenus (GameObject panel)
	{
		GameObject menu = Make("Powerups", panel);
		StoreManager store = menu.AddComponent<StoreManager>();
		// A null panel means the world selection, so the store is told it is not in gameplay.
		store.isInGameplay = panel != null;
		store.buySound = Sound("buy");
		store.powerupSound = Sound("powerup");
		store.priceListURL = new Uri(Path.Combine(AppContext.BaseDirectory, "IAP-PriceList.txt")).AbsoluteUri;
		Clips(Make("Background", menu), "pulse");
		GameObject storeGUI = At(Make("StoreGUI"), 0, -800);
		Labels(storeGUI, "CrownAmount_Text", "PriceList1", "PriceList2", "PriceList3", "PriceList4", "PriceList5", "Store_PromoText", "SharkBait_BadgeBG");
		Make("Close", storeGUI, typeof(StoreButtons)).GetComponent<StoreButtons>().performCommand = "close";
		Make("FreeCrowns", storeGUI, typeof(StoreButtons)).GetComponent<StoreButtons>().performCommand = "freecrowns";
		StoreButtons purchase = Make("Buy_cr500", storeGUI, typeof(StoreButtons)).GetComponent<StoreButtons>();
		purchase.applePurchaseID = purchase.androidPurchaseID = "cr500";
		foreach (string powerup in powerups)
		{
			Labels(storeGUI, powerup + "_Badge");
			Make(powerup, storeGUI, typeof(StoreButtons)).GetComponent<StoreButtons>().powerupName = powerup;
			StoreButtons buy = Make(powerup + "_Buy", storeGUI, typeof(StoreButtons)).GetComponent<StoreButtons>();
			buy.powerupName = powerup;
			buy.performCommand = "Buy";
		}
		// It is placed at DialogGUI's default off-screen position, so the dialog starts hidden.
		GameObject dialog = At(Make("DialogGUI", null, typeof(DialogGUI)), 0, -3000);
		Labels(dialog, "DialogTitle", "DialogBody");
		Make("PauseIcon", null, typeof(PauseIcon), typeof(Collider));
		Make("GUINotification", null, typeof(UILabel), typeof(GUINotification));
		Clips(Make("GUIController", null, typeof(GUIController), typeof(AudioSource)), "hit", "warning");
		Make("GoogleAnalytics", null, typeof(GoogleAnalytics));
	}

	static void BuildLevel (string level)
	{
		int number;
		// Level42 gives 42. A name whose rest does not parse leaves 0.
		int.TryParse(level.Replace("Level", string.Empty), out number);
		Make("Main Camera", null, typeof(Camera), typeof(AudioSource), typeof(SmoothFollow2D)).tag = "MainCamera";
		GameObject joysticks = Make("Joysticks");
		Make("Jump", joysticks, typeof(EasyMobileJoystick));
		Make("Move", joysticks, typeof(EasyMobileJoystick));

		GameObject player = Make("Player", null, typeof(CharacterController));
		player.tag = "Player";
		Animation clips = Clips(player, playerClips);
		ThirdPersonController controller = player.AddComponent<ThirdPersonController>();
		// Fills every public AnimationClip field of the controller with a clip named after the
		// field: the field name without Animation, mapped through clipNames where listed. For
		// example, a field jumpPoseAnimation would get the clip jump. A name with no matching clip
		// throws a NullReferenceException.
		foreach (FieldInfo field in typeof(ThirdPersonController).GetFields())
		{
			if (field.FieldType != typeof(AnimationClip)) continue;
			string name = field.Name.Replace("Animation", string.Empty);
			field.SetValue(controller, clips[clipNames.ContainsKey(name) ? clipNames[name] : name].clip);
		}
		GameObject bone = player;
		foreach (string name in new[] { "Bip01", "Bip01 Pelvis", "Bip01 Spine", "Bip01 Spine1" }) bone = Make(name, bone);

		// Prefabs lie under an inactive root: not in play until cloned.
		GameObject prefabs = Make("Prefabs");
		prefabs.SetActive(false);
		LevelInit init = Make("Init", null, typeof(LevelInit)).GetComponent<LevelInit>();
		// Only levels above 36 get a scuba tank prefab; for all others the field stays null.
		init.scubaTank = number > 36 ? Make("ScubaTank", prefabs).transform : null;
		init.airBubbles = Make("AirBubbles", prefabs).transform;
		init.fishSkeleton = Make("FishSkeleton", prefabs).transform;
		Make("SkeletonFish", init.fishSkeleton.gameObject);

		// One object carries both level-end scripts. They share a single sound, and its collider
		// is made a trigger.
		Level_Unlocker unlocker = Make("LevelComplete", null, typeof(Level_Unlocker), typeof(LevelComplete), typeof(Collider)).GetComponent<Level_Unlocker>();
		unlocker.LevelCompleteSound = unlocker.GetComponent<LevelComplete>().LevelCompleteSound = Sound("levelComplete");
		unlocker.collider.isTrigger = true;
		Make("PowerupManager", null, typeof(PowerupManager));
		// Builds LevelGUI/Camera/Anchor/Panel. The death screen and the menus hang under Panel, so
		// this store knows it is in gameplay.
		GameObject panel = Make("Panel", Make("Anchor", Make("Camera", Make("LevelGUI"), typeof(Camera))));
		Make("Meter", panel);
		GameObject deathGUI = At(Make("DeathGUI", panel, typeof(AudioSource)), 0, -3000);
		Labels(deathGUI, "Death_Reason", "Continue_Badge");
		Clips(Make("Death_Grimmy", deathGUI), "idle2");
		BuildMenus(panel);

		Labels(null, "HealthMeter", "KeysMeter", "DistanceScore", "CrownScoreTotal");
		Clips(Make("HeartIcon"), "beat");
		Labels(Make("ThrowFish"), "ThrowFishNumber");
		foreach (string name in new[] { "InGameHUD", "TouchFeedback", "Fog", "LevelCompleteCamera" }) Make(name);
		Make("EnemyBlock", null, typeof(Collider));
		GameObject victory = At(Make("GUIVictory"), 0, -3000);
		Make("Star01", victory);
		Make("Star02", victory);
		Labels(victory, "Victory_Crowns");
		foreach (string art in new[] { "12", "24", "36", "37", "54" }) Make("Victory" + art, null, typeof(Renderer)).renderer.enabled = false;

		At(Make("Teeter"), -4, 0).tag = "Teeter";
		// Six coins sit at x = 2 to 7, y = 1. A CrownMagnet fired from the origin pulls all of
		// them, since the farthest, at (7, 1), is about 7.07 away, inside the default range of 10.
		for (int x = 2; x < 8; x++) At(Make("Coin"), x, 1).tag = "Coin";
		At(Make("Chest"), 12, 0).tag = "CrownChest";
		GameObject key = At(Make("Key", null, typeof(KeyPickup), typeof(AudioSource), typeof(Collider), typeof(Renderer)), 8, 1);
		key.audio.clip = Sound("key");
		Make("Point light", key, typeof(Light));
		At(Make("Ladder", null, typeof(LadderEnter), typeof(Collider)), 3, 0);
		GameObject lever = Make("Lever", null, typeof(LeverPull), typeof(Collider));
		Clips(Make("LeverArm", lever), "pull");
		lever.GetComponent<LeverPull>().targetGC = Make("Gate");
		Clips(lever.GetComponent<LeverPull>().targetGC, "open");
		GameObject geyser = Make("Geyser");
		Make("EnemyGeiser", Make("Geiser", geyser, typeof(ParticleSystem), typeof(Collider)));
		Make("KillGeiser", geyser, typeof(KillGeiser), typeof(Collider)).GetComponent<KillGeiser>().alternates = true;
		Clips(Make("Lion", Make("Lions", null, typeof(LionAnim))), "idle", "run", "sleep", "attack");
		GameObject shark = At(Make("SharkAI", null, typeof(Collider)), 5, 0);
		Clips(shark, "idle2");
		shark.AddComponent<GrimmyPrisonBossAI>().isUnderwaterShark = true;
		Clips(At(Make("MovingPlatform", null, typeof(Collider)), -8, 0), "1").gameObject.tag = "MovingPlatform";
		At(Make("Crate", null, typeof(Collider), typeof(Rigidbody)), 1, 0);
	}

	// One command line: wait S, key K, touch|lift Jump|Move, alert Button, or Object Message [arg].
	public static void Run (string line)
	{
		// The line is trimmed and split on single spaces. An empty or blank line gives one empty
		// word and returns.
		string[] words = line.Trim().Split(' ');
		string rest = string.Join(" ", words, 1, words.Length - 1);
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		switch (words[0])
		{
			case "":
				return;
			case "wait":
				// The time is rounded to whole frames: wait 0.5 runs 30 frames and wait 0.005 runs
				// none. The dot is the decimal point in any locale.
				Engine.Step(float.Parse(rest, CultureInfo.InvariantCulture));
				// Prints the position and the first playerClips name that is playing, or nothing
				// if none is.
				if (player) Console.WriteLine("Player " + player.transform.position + " " + Array.Find(playerClips, player.animation.IsPlaying));
				return;
			case "key":
				// An unknown key name makes Enum.Parse throw. After the press, one frame runs so
				// the scripts can see it.
				Input.Press((KeyCode) Enum.Parse(typeof(KeyCode), rest));
				Engine.Step(1 / 60f);
				return;
			case "touch":
			case "lift":
				// Sets the finger on Joysticks/Jump or Joysticks/Move. It stays set until the
				// opposite command, and no frame runs.
				GameObject.Find("Joysticks/" + rest).GetComponent<EasyMobileJoystick>().fingerDown = words[0] == "touch";
				return;
			case "alert":
				EtceteraAndroidManager.alertButtonClicked(rest);
				return;
		}
		// The object's name may hold spaces: the shortest run of words that names an object.
		for (int i = 1; i < words.Length; i++)
		{
			GameObject target = GameObject.Find(string.Join(" ", words, 0, i));
			if (target == null) continue;
			// Any words after the message become its value through Argument; with none, null is
			// sent.
			target.SendMessage(words[i], i + 1 < words.Length ? Argument(words[i], string.Join(" ", words, i + 1, words.Length - i - 1), player) : null);
			return;
		}
		Console.WriteLine("No such object or command: " + line);
	}

	// true/false, a whole number, an object's collider (a hit or collision for those messages), or the text.
	static object Argument (string message, string text, GameObject player)
	{
		// Checked in this order: "true" gives the bool, "12" gives the int 12, "Key" gives the
		// key's Collider (or a hit or collision wrapping it), and any other text is passed as it
		// is.
		bool flag;
		int number;
		if (bool.TryParse(text, out flag)) return flag;
		if (int.TryParse(text, out number)) return number;
		GameObject other = GameObject.Find(text);
		// An unknown or inactive name, or an object without a collider, falls back to the text.
		if (other == null || !other.collider) return text;
		if (message == "OnControllerColliderHit")
			return new ControllerColliderHit { collider = other.collider, moveDirection = (other.transform.position - player.transform.position).normalized };
		if (message == "OnCollisionEnter") return new Collision { collider = other.collider };
		return other.collider;
	}
}
