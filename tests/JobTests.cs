/*
 * Plays the game's levels through the Play helpers. Each test builds a scene by name, feeds it
 * host command lines (messages, waits, touches, keys) and then checks positions, label text, saved
 * settings and the captured console log. xUnit makes a new instance for every test, so the Play
 * constructor clears the saved settings and the volume and re-points the console each time. Tests
 * that need starting settings therefore save them before Scene.Build.
 */
using System;
using UnityEngine;
using Xunit;

// One short test a job, each started as the host starts it.
public class JobTests : Play
{
	/// <summary>
	/// Steps the engine in frames of 1/60 s for the given time and returns the player's greatest
	/// height seen; 1.5 s gives 90 frames. The top starts at 0, so a player who never rises above 0
	/// reports 0 and not a negative height.
	/// </summary>
	static float HighestWithin (float seconds)
	{
		float top = 0;
		for (int frame = 0; frame < seconds * 60; frame++)
		{
			Engine.Step(1 / 60f);
			top = Math.Max(top, At("Player").y);
		}
		return top;
	}

	[Fact]
	public void LevelStartNamesTheLevelAndSetsSound ()
	{
		// Settings must be saved before Scene.Build because the constructor has just cleared them;
		// the music checkbox saved as "False" is expected to mute the listener, checked as volume
		// 0 below.
		PlayerPrefs.SetString("checkbox_MusicCheckbox", "False");
		PlayerPrefs.SetInt("DeathsSinceVictory", 2);
		Scene.Build("Level27");
		Run("wait 0.6");
		Assert.Equal("Car and Feathered\n Level 3", Text("GUINotification"));
		Assert.Null(Find("ThrowFish"));
		Assert.Equal(0, AudioListener.volume);
		Assert.True(Find("Powerups/Background").animation.isPlaying);
	}

	[Fact]
	public void RunsRightAndJumps ()
	{
		Scene.Build("Level13");
		Run("Player StartMovingRight", "wait 1");
		Assert.True(At("Player").x > 1);
		// xUnit's precision overload rounds both values to one decimal, so a yaw of 89.96 passes
		// and 89.9 fails; 90 degrees here means facing +x.
		Assert.Equal(90, Find("Player").transform.localEulerAngles.y, 1);
		Assert.True(Find("Player").animation.IsPlaying("run"));
		Run("Player StopMoving", "wait 0.5", "touch Jump", "wait 0.05", "lift Jump");
		float touchTop = HighestWithin(1.5f);
		Assert.True(touchTop > 1);
		// Compared exactly: after 1.5 s of stepping, the player is expected to have landed at
		// height 0 and left the jumping state.
		Assert.Equal(0, At("Player").y);
		Assert.False(Player.IsJumping());
		// A spring jump with argument 3 must top the touch jump by more than one unit.
		Run("Player SpringJump 3");
		Assert.True(HighestWithin(2) > touchTop + 1);
	}

	[Fact]
	public void LadderClimbsAndRestoresTheClipsAndGravity ()
	{
		Scene.Build("Level13");
		// The line goes straight to the ladder's trigger; the player is expected to snap to the
		// ladder's x of 3 at once.
		Run("Ladder OnTriggerEnter Player");
		Assert.Equal(3, At("Player").x);
		Run("wait 1.1");
		// The player holds at height 3 to two decimals at 1.1 s and again at 2.1 s, and by then
		// gravity 20 and the "jump" pose clip are expected back.
		Assert.Equal(3, At("Player").y, 2);
		Assert.True(Find("Player").animation.IsPlaying("ladderClimb"));
		Run("wait 1");
		Assert.Equal(3, At("Player").y, 2);
		Assert.Equal(20, Player.gravity);
		Assert.Equal("jump", Player.jumpPoseAnimation.name);
		Run("Player StartMovingRight", "wait 2");
		// Walking right for 2 s must bring the player down to 0 and past x 4.5.
		Assert.Equal(0, At("Player").y);
		Assert.True(At("Player").x > 4.5f);
	}

	[Fact]
	public void SwimsThenTeeters ()
	{
		Scene.Build("Level13");
		Run("Player StartSwimming", "Player StartTeetering", "wait 0.1");
		// Teetering is started both while swimming and after; run speed reads 5 while swimming and
		// 6, with walk speed 2, after it, and the clip follows the swim state.
		Assert.Equal(5, Player.runSpeed);
		Assert.True(Find("Player").animation.IsPlaying("swim_struggle"));
		Run("Player StopSwimming", "Player StartTeetering", "wait 0.1");
		Assert.Equal(6, Player.runSpeed);
		Assert.Equal(2, Player.walkSpeed);
		Assert.True(Find("Player").animation.IsPlaying("teeter"));
		// Swimming and stopping, with no level finished, already put achievement A2 on the
		// unlocker's list.
		Assert.Contains("A2", Get<Level_Unlocker>("LevelComplete").achievementsEarned.ToArray());

		// Holding the jump pad underwater while still tilts the swimmer and keeps his facing.
		Player.isUnderwater = true;
		// Moving right first sets the facing to 90; stopping and then holding Jump for 0.5 s
		// underwater must leave it at 90.
		Run("Player StartMovingRight", "wait 0.5", "Player StopMoving", "touch Jump", "wait 0.5");
		Assert.Equal(90, Find("Player").transform.localEulerAngles.y, 1);
	}

	[Fact]
	public void InjuryCostsLivesAndWarnsAtTheLast ()
	{
		Scene.Build("Level13");
		Run("Player Injury 1");
		Assert.Equal("3", Text("HealthMeter"));
		// The heart and the GUI warning clip start only on the second injury line, not the first;
		// a bonus life afterwards brings the meter to "2".
		Assert.False(Find("HeartIcon").animation.isPlaying);
		Run("Player Injury 2");
		Assert.True(Find("HeartIcon").animation.isPlaying);
		Assert.True(Find("GUIController").animation.IsPlaying("warning"));
		Run("Player AddBonusLife");
		Assert.Equal("2", Text("HealthMeter"));
	}

	[Fact]
	public void DeathShowsTheDeathScreenAndRebirthContinues ()
	{
		// Nine deaths since the last interstitial are saved before the build; this death is
		// expected to log an AdMob interstitial call.
		PlayerPrefs.SetInt("deathsSinceInterstitial", 9);
		Scene.Build("Level13");
		Player.deathReason = "Foxhole!";
		Run("Player PlayerDie1", "wait 0.5");
		// The reason label is still empty at 0.5 s and shows the reason upper-cased by 1.3 s.
		Assert.Equal(string.Empty, Text("Death_Reason"));
		Run("wait 0.8");
		Assert.Equal("FOXHOLE!", Text("Death_Reason"));
		Assert.Equal("10", Text("Continue_Badge"));
		Assert.Equal(Vector3.zero, Find("DeathGUI").transform.localPosition);
		// The constructor cleared the settings, so this one death gives a count of 1.
		Assert.Equal(1, PlayerPrefs.GetInt("DeathsSinceVictory"));
		Assert.Null(Find("Meter"));
		Assert.Null(Find("Powerups"));
		Assert.Contains("AdMobAndroid.displayInterstital", Log.ToString());
		// A touch while dead must not register on the Jump pad; it is never lifted, so after the
		// rebirth the same touch reads as held.
		Run("touch Jump");
		Assert.False(Get<EasyMobileJoystick>("Joysticks/Jump").IsFingerDown());
		// The stub's LoadLevel only logs and records the name, so the scene stays and the test can
		// go on to the rebirth.
		Run("key Escape");
		Assert.Equal("World2LevelSelection", Application.loadedLevelName);

		Run("Player Injury 3", "Player Rebirth", "wait 0.6");
		// After the rebirth the player is expected at the Teeter object's x, with 4 on the meter,
		// the death screen parked at y -3000, and invincibility over 3 s later.
		Assert.Equal(At("Teeter").x, At("Player").x);
		Assert.Equal("4", Text("HealthMeter"));
		Assert.Equal(-3000, Find("DeathGUI").transform.localPosition.y);
		Assert.True(Player.isInvincible);
		Assert.True(Get<EasyMobileJoystick>("Joysticks/Jump").IsFingerDown());
		Run("wait 3");
		Assert.False(Player.isInvincible);
	}

	[Fact]
	public void InfiniteRunCountsFifteenFeetASecond ()
	{
		Scene.Build("InfiniteRun");
		Run("touch Move", "wait 2");
		// Two seconds of touching Move give 30 feet, the fifteen feet a second of the test's name;
		// the pad is not reported down afterwards.
		Assert.Equal("30 FT", Text("DistanceScore"));
		Assert.False(Get<EasyMobileJoystick>("Joysticks/Move").IsFingerDown());
	}

	[Fact]
	public void SharkBaitDistractsANearShark ()
	{
		Scene.Build("Level40");
		Run("Player AddFish");
		Assert.Equal("1", Text("ThrowFishNumber"));
		Run("key B");
		// Key B throws the fish: the shark retargets to it, a fish skeleton clone appears and the
		// saved bait count drops to 0.
		Assert.Equal("Fetch!", Text("GUINotification"));
		Assert.Equal("SkeletonFish", Get<GrimmyPrisonBossAI>("SharkAI").target.name);
		Assert.NotNull(Find("FishSkeleton(Clone)"));
		Assert.Equal(0, PlayerPrefs.GetInt("Inventory_SharkBait", -1));

		Run("Player AddFish");
		// At x 50 the shark is out of reach of the drop, which gives the no-shark message; once
		// fish throwing is disabled, the drop gives the bait message instead.
		Find("SharkAI").transform.position = new Vector3(50, 0, 0);
		Run("Player DropFish");
		Assert.Equal("No sharks nearby!", Text("GUINotification"));
		Run("Init DisableFishThrow", "Player DropFish");
		Assert.Equal("You're the bait now!", Text("GUINotification"));
	}

	[Fact]
	public void PlatformsCarryAndCratesArePushed ()
	{
		Scene.Build("Level13");
		Run("Player OnControllerColliderHit MovingPlatform");
		// The collider-hit line makes the platform the player's parent and a jump clears it; the
		// crate's velocity is compared field by field, as this Vector3 has no Equals of its own.
		Assert.Same(Find("MovingPlatform").transform, Find("Player").transform.parent);
		Run("Player Jump");
		Assert.Null(Find("Player").transform.parent);
		Run("Player OnControllerColliderHit Crate");
		Assert.Equal(new Vector3(3, 0, 0), Find("Crate").rigidbody.velocity);
	}

	[Fact]
	public void LevelCompleteShowsTheVictoryAndTalliesCrowns ()
	{
		Scene.Build("Level12");
		// Level12 starts with a crown total of 80; a score of 30 is later expected as "30/80" on
		// the victory screen.
		Assert.Equal("80 Total", Text("CrownScoreTotal"));
		Get<GUIController>("GUIController").score = 30;
		// These swim and stop lines earned A2 in SwimsThenTeeters; here completing the level is
		// expected to unlock it with the services plug-in and save it.
		Run("Player StartSwimming", "Player StopSwimming", "LevelComplete OnTriggerEnter Player");
		Assert.Contains("Sound: levelComplete", Log.ToString());
		Assert.Contains("PlayGameServices.unlockAchievement ACHIEVEMENT_ID_A2", Log.ToString());
		Assert.Contains("A2", PlayerPrefs.GetString("achievementsEarned"));
		Assert.Null(Find("InGameHUD"));
		Assert.True(Find("Victory12").renderer.enabled);
		Assert.False(Find("Victory24").renderer.enabled);
		Assert.False(Player.isControllable);
		Run("wait 1.9");
		// The victory panel is still parked at y -3000 at 1.9 s and is at the local origin by 3.1
		// s.
		Assert.Equal(-3000, Find("GUIVictory").transform.localPosition.y);
		Run("wait 1.2");
		Assert.Equal(Vector3.zero, Find("GUIVictory").transform.localPosition);
		Assert.Equal("30/80", Text("Victory_Crowns"));
	}

	[Fact]
	public void NextLevelAndLevelSelection ()
	{
		Scene.Build("Level13");
		Run("LevelComplete GoToNextLevel");
		Assert.Equal("Level14", Application.loadedLevelName);
		// Building again resets the scene after the first load, since the loader only records the
		// name.
		Scene.Build("Level13");
		Run("LevelComplete ForceTrigger", "wait 2.1", "key Escape");
		Assert.Equal("World2LevelSelection", Application.loadedLevelName);
	}

	[Fact]
	public void KeyIsPickedUpOnce ()
	{
		Scene.Build("Level13");
		// The clone at (20, 1, 0) is a second key; one frame later no keys are counted yet.
		UnityEngine.Object.Instantiate(Find("Key"), new Vector3(20, 1, 0), Quaternion.identity);
		Run("wait 0.1");
		Assert.Equal("0", Text("KeysMeter"));
		// A second trigger on the same key must not count, so the meter and the saved InvKeys stay
		// at 1; the clone still counts as a new key.
		Run("Key OnTriggerEnter Player", "Key OnTriggerEnter Player");
		Assert.Equal("1", Text("KeysMeter"));
		Assert.Equal(1, PlayerPrefs.GetInt("InvKeys"));
		Assert.False(Find("Key").renderer.enabled);
		Assert.False(Find("Key").transform.Find("Point light").light.enabled);
		Assert.True(Find("Key").audio.isPlaying);
		Run("Key(Clone) OnTriggerEnter Player");
		Assert.Equal("2", Text("KeysMeter"));
	}

	[Fact]
	public void GeysersAlternateAndTheTriggerStopsItsOwn ()
	{
		Scene.Build("Level13");
		Transform geiser = Find("Geyser").transform.Find("Geiser");
		Run("wait 1.1");
		// At 1.1 s the geyser is off (no loop, enemy part inactive), and at 4.1 s it is on again.
		Assert.False(geiser.particleSystem.loop);
		Assert.True(geiser.collider.isTrigger);
		Assert.False(geiser.Find("EnemyGeiser").gameObject.activeSelf);
		Run("wait 3");
		Assert.True(geiser.particleSystem.loop);
		Assert.True(geiser.Find("EnemyGeiser").gameObject.activeSelf);

		GameObject other = (GameObject) UnityEngine.Object.Instantiate(Find("Geyser"), new Vector3(20, 0, 0), Quaternion.identity);
		// Triggering the clone's KillGeiser stops only the clone's geyser and hides that trigger;
		// the first geyser keeps looping.
		Run("Geyser(Clone)/KillGeiser OnTriggerEnter Player");
		Assert.False(other.transform.Find("Geiser").particleSystem.loop);
		Assert.True(geiser.particleSystem.loop);
		Assert.False(other.transform.Find("KillGeiser").gameObject.activeSelf);
	}

	[Fact]
	public void LeverMovesItsArmAndTarget ()
	{
		Scene.Build("Level13");
		Run("Lever OnTriggerEnter Player");
		Assert.True(Find("LeverArm").animation.IsPlaying("pull"));
		Assert.True(Find("Gate").animation.IsPlaying("open"));
		Run("wait 1.1");
		Assert.False(Find("LeverArm").animation.enabled);
	}

	[Fact]
	public void LionPlaysEachAnimationOnce ()
	{
		Scene.Build("Level13");
		Animation lion = Find("Lions/Lion").animation;
		foreach (string[] message in new[] { new[] { "Running", "run" }, new[] { "Sleep", "sleep" }, new[] { "Attack", "attack" }, new[] { "Idle", "idle" } })
		{
			Run("Lions Animation" + message[0]);
			Assert.True(lion.IsPlaying(message[1]));
		}
		// Once a clip has been stopped, sending AnimationIdle again must not restart it.
		lion.Stop();
		Run("Lions AnimationIdle");
		Assert.False(lion.isPlaying);
	}

	[Fact]
	public void SharkChasesThePlayerUntilDisabled ()
	{
		Scene.Build("Level13");
		Run("SharkAI EnableAI", "wait 0.1");
		Assert.Equal("Player", Get<GrimmyPrisonBossAI>("SharkAI").target.name);
		Assert.True(Find("SharkAI").animation.IsPlaying("idle2"));
		Run("wait 3");
		Assert.True(Vector3.Distance(At("SharkAI"), At("Player")) < 1);
		// A local yaw of 250 to 290 means the shark faces about -x, toward the player, after 3.1 s
		// of chasing.
		Assert.InRange(Find("SharkAI").transform.localEulerAngles.y, 250, 290);
		Run("SharkAI DisableAI", "Player StartMovingLeft", "wait 1");
		Assert.True(Vector3.Distance(At("SharkAI"), At("Player")) > 1);
	}

	[Fact]
	public void StoreOpensOverAPausedGameAndCloses ()
	{
		PlayerPrefs.SetInt("Inventory_CrownMagnet", 5);
		Scene.Build("Level13");
		Run("PauseIcon Pause", "Powerups OnClick", "wait 0.1");
		Assert.Equal(10, Find("StoreGUI").transform.localPosition.y);
		// 1 << 9 | 1 is 513, the bits of the StoreGUI layer (9) and Default (0); while the store
		// is open only bit 9 of the two is set (512), and after closing only bit 0 (1).
		Assert.Equal(1 << 9, Find("LevelGUI/Camera").camera.cullingMask & (1 << 9 | 1));
		Assert.Contains("AdMobAndroid.createBanner", Log.ToString());
		// The game is stopped through timeScale 0, yet the store's own paused flag stays false,
		// unlike after the app-suspend message.
		Assert.False(Get<StoreManager>("Powerups").isGamePaused);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("$0.99", Text("PriceList1"));
		Assert.Equal("Double crowns this week!", Text("Store_PromoText"));
		Assert.Equal("5", Text("CrownMagnet_Badge"));
		Run("touch Jump");
		Assert.False(Get<EasyMobileJoystick>("Joysticks/Jump").IsFingerDown());

		// Escape closes the store: at 0.4 s it sits at y -800, time runs again and the held Jump
		// touch reads as down; 0.2 s later the store object is gone.
		Run("key Escape", "wait 0.4");
		Assert.Equal(-800, Find("StoreGUI").transform.localPosition.y);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(1, Find("LevelGUI/Camera").camera.cullingMask & (1 << 9 | 1));
		Assert.True(Get<EasyMobileJoystick>("Joysticks/Jump").IsFingerDown());
		Run("wait 0.2");
		Assert.Null(Find("StoreGUI"));
	}

	[Fact]
	public void BuyingAPowerupSpendsCrowns ()
	{
		PlayerPrefs.SetInt("Crowns", 600);
		Scene.Build("Level13");
		// From 600 crowns one magnet purchase costs 100 and leaves 3 magnets, starting from
		// cleared settings; the free crowns then add 1000.
		Run("CrownMagnet_Buy OnClick");
		Assert.Equal(500, PlayerPrefs.GetInt("Crowns"));
		Assert.Equal(3, PlayerPrefs.GetInt("Inventory_CrownMagnet"));
		Assert.Equal("3", Text("CrownMagnet_Badge"));
		Assert.Equal("You have 500 crowns", Text("CrownAmount_Text"));
		Assert.Contains("Sound: buy", Log.ToString());
		Run("FreeCrowns OnClick");
		Assert.Equal(1500, PlayerPrefs.GetInt("Crowns"));
	}

	[Fact]
	public void UsingAPowerupAppliesItAndClosesTheStore ()
	{
		Scene.Build("Level13");
		Run("Powerups OnClick", "ExtraLife OnClick", "wait 0.6");
		Assert.Equal(1, PlayerPrefs.GetInt("Inventory_ExtraLife"));
		Assert.Equal("5", Text("HealthMeter"));
		Assert.Contains("Sound: powerup", Log.ToString());
		Assert.Null(Find("StoreGUI"));
	}

	[Fact]
	public void PurchasesFailUnpaidAndPaySuccessfully ()
	{
		Scene.Build("Level13");
		// With no payment the purchase reports failure and no crowns; calling the
		// purchaseSucceeded handler directly with cr500 then credits 500 and logs the consume
		// call.
		Run("Buy_cr500 OnClick");
		Assert.Equal("Purchase Failed", Text("DialogTitle"));
		Assert.Equal(0, PlayerPrefs.GetInt("Crowns"));
		GoogleIABManager.purchaseSucceeded(new GooglePurchase { productId = "cr500" });
		Assert.Equal("Purchase Success", Text("DialogTitle"));
		Assert.Equal(500, PlayerPrefs.GetInt("Crowns"));
		Assert.Contains("GoogleIAB.consumeProduct cr500", Log.ToString());
	}

	[Fact]
	public void WorldSelectionHidesOwnedChaptersAndAnswersAlerts ()
	{
		// Levels obtained up to 13 hide chapter 2 and keep chapters 3 and 4; the alert lines
		// answer the leaderboard and achievements prompts, seen in the log.
		PlayerPrefs.SetInt("LevelObtained", 13);
		Scene.Build("WorldSelection");
		Assert.Null(Find("Chapter2"));
		Assert.NotNull(Find("Chapter3"));
		Assert.NotNull(Find("Chapter4"));
		Assert.Null(Find("Leaderboard Button"));
		Run("alert Leaderboard");
		Assert.Contains("PlayGameServices.showLeaderboard", Log.ToString());
		Run("alert Achievements");
		Assert.Contains("PlayGameServices.showAchievements", Log.ToString());
	}

	[Fact]
	public void SuspendingTheAppPausesTheGame ()
	{
		Scene.Build("Level13");
		Run("Init OnApplicationPause true");
		Assert.Equal(0, Time.timeScale);
		Assert.True(Get<PauseIcon>("PauseIcon").isPaused);
		Assert.True(Get<StoreManager>("Powerups").isGamePaused);
	}
}
