/*
 * Builds scenes, drives them with scripted messages and waits, then checks PlayerPrefs, GUI text,
 * positions, time scale and the log. Together these checks pin down the game's rules for
 * level-start notices, the store and billing, achievements, victory, level routing, pausing,
 * invincibility, death, pushing, the boss block and ladders. PlayerPrefs set before Scene.Build
 * are what the scene starts from. Within one test, values written while the first scene ran are
 * still read after the second build, as the Crowns and achievementsEarned checks show.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rules, branches and error paths that the jobs rest on.
public class RuleTests : Play
{
	/// <summary>
	/// The expected level numbers count within the world, as in 13 − 12 = 1 and 40 − 36 = 4, while
	/// 5 stays 5. Only the later worlds put a space after the line break.
	/// </summary>
	[Theory]
	[InlineData("Level5", "Read Between the Lions\nLevel 5")]
	[InlineData("Level13", "A Walk in the Shark\n Level 1")]
	[InlineData("Level40", "Any Fin is Possible\n Level 4")]
	public void LevelStartNamesTheWorldAndLevel (string level, string text)
	{
		Scene.Build(level);
		// The notice is only read after 0.6 seconds have passed.
		Run("wait 0.6");
		Assert.Equal(text, Text("GUINotification"));
	}

	[Fact]
	public void LevelStartOpensTheStoreAfterElevenDeathsAndGivesTheTankToAllButTheMermaid ()
	{
		// Eleven deaths since the last victory make the build open the store at once, with y 10,
		// and reset the counter to 0.
		PlayerPrefs.SetInt("DeathsSinceVictory", 11);
		Scene.Build("Level40");
		Assert.Equal(10, Find("StoreGUI").transform.localPosition.y);
		Assert.Equal(0, PlayerPrefs.GetInt("DeathsSinceVictory"));
		Assert.NotNull(Find("ThrowFish"));
		Transform back = Find("Player").transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1");
		Assert.NotNull(back.Find("ScubaTank(Clone)"));
		Assert.NotNull(back.Find("AirBubbles(Clone)"));

		// A rig without Spine1 takes the tank on the right hand; a scene without the powerups still starts.
		PlayerPrefs.SetInt("DeathsSinceVictory", 2);
		Scene.Build("Level40");
		// Clearing the first notification lets the final text check see only the one raised by the
		// second Init Start.
		Run("wait 0.6", "GUINotification ClearAllNotifications");
		Object.Destroy(Find("Powerups"));
		GameObject bone = Find("Player").transform.Find("Bip01/Bip01 Pelvis/Bip01 Spine").gameObject;
		Object.Destroy(bone.transform.Find("Bip01 Spine1").gameObject);
		// Rebuilds a chain from Spine down to R Hand, each bone nested in the last, so bone ends
		// as the hand that should get the tank.
		foreach (string name in new[] { "Bip01 Neck", "Bip01 R Clavicle", "Bip01 R UpperArm", "Bip01 R Forearm", "Bip01 R Hand" })
		{
			GameObject child = new GameObject(name);
			child.transform.parent = bone.transform;
			bone = child;
		}
		Run("Init Start", "wait 0.6");
		Assert.NotNull(bone.transform.Find("ScubaTank(Clone)"));
		Assert.Equal("Any Fin is Possible\n Level 4", Text("GUINotification"));

		// The Mermaid choice alone stops the tank from being spawned.
		PlayerPrefs.SetString("PlayerSelection", "Mermaid");
		Scene.Build("Level40");
		Assert.Null(Find("ScubaTank(Clone)"));
	}

	[Fact]
	public void AchievementsAreReportedAndRewardedOnce ()
	{
		Scene.Build("Level13");
		// A second add of the same achievement within one level keeps a single entry.
		Run("LevelComplete addAchievement A1", "LevelComplete addAchievement A1");
		Assert.Single(Get<Level_Unlocker>("LevelComplete").achievementsEarned);
		Run("LevelComplete ForceTrigger");
		Assert.Equal(1000, PlayerPrefs.GetInt("Crowns"));
		Assert.Contains("unlockAchievement ACHIEVEMENT_ID_A1", Log.ToString());

		Scene.Build("Level14");
		// In the next level A1 is refused as a dupe, so Crowns stay at 1000 and the stored list
		// stays ",A1" with its leading comma.
		Run("LevelComplete addAchievement A1", "LevelComplete ForceTrigger");
		Assert.Equal(1000, PlayerPrefs.GetInt("Crowns"));
		Assert.Contains("Did not add dupe: A1", Log.ToString());
		Assert.Equal(",A1", PlayerPrefs.GetString("achievementsEarned"));
	}

	[Fact]
	public void VictoryRunsOnceAndTalliesExactlyTheScore ()
	{
		Scene.Build("Level37");
		Get<GUIController>("GUIController").score = 5;
		// Splitting the log on the sound gives 2 parts, so the second trigger adds no second
		// victory.
		Run("LevelComplete ForceTrigger", "LevelComplete ForceTrigger", "wait 3");
		Assert.True(Find("Victory37").renderer.enabled);
		Assert.Equal("5/80", Text("Victory_Crowns"));
		Assert.Equal(2, Log.ToString().Split("Sound: levelComplete").Length);
	}

	[Theory]
	[InlineData("Level12", true, "GoToNextLevel", "Cutout2")]
	[InlineData("Level24", true, "GoToLevelSelection", "Cutout4")]
	[InlineData("Level36", true, "GoToNextLevel", "Cutout6")]
	[InlineData("Level56", true, "GoToLevelSelection", "Cutout8")]
	[InlineData("Level24", false, "GoToNextLevel", "WorldSelection")]
	[InlineData("Level56", false, "GoToNextLevel", "Level57")]
	[InlineData("Level12", false, "GoToLevelSelection", "World1LevelSelection")]
	[InlineData("Level30", false, "GoToLevelSelection", "World3LevelSelection")]
	[InlineData("Level44", false, "GoToLevelSelection", "World4LevelSelection")]
	public void NextLevelAndSelectionFollowTheLevelNumber (string level, bool won, string message, string loaded)
	{
		Scene.Build(level);
		// hasTriggered stands for a won level. When won, the level picks a cutout scene. When not
		// won, routing follows the number, as in Level56 going to Level57 and Level24 going to
		// WorldSelection.
		Get<Level_Unlocker>("LevelComplete").hasTriggered = won;
		Run("LevelComplete " + message);
		Assert.Equal(loaded, Application.loadedLevelName);
	}

	[Fact]
	public void StoreRefusesWhatCannotBePaidOrIsNotOwned ()
	{
		// Ten crowns can't pay for a potion, and no spare key is owned.
		PlayerPrefs.SetInt("Crowns", 10);
		PlayerPrefs.SetInt("Inventory_SpareKey", 0);
		Scene.Build("Level13");
		Run("InvinciblePotion_Buy OnClick");
		Assert.Equal("Not enough crowns!", Text("DialogTitle"));
		Assert.Equal(0, Find("DialogGUI").transform.localPosition.y);
		Assert.Equal(10, PlayerPrefs.GetInt("Crowns"));
		// The default 2 comes back, which shows the potion count was never written.
		Assert.Equal(2, PlayerPrefs.GetInt("Inventory_InvinciblePotion", 2));
		Run("SpareKey OnClick");
		Assert.Equal("Oops!", Text("DialogTitle"));
		Assert.Equal("0", Text("KeysMeter"));
		// Closing the store also hides the dialog at y -3000.
		Run("Powerups CloseStore");
		Assert.Equal(-3000, Find("DialogGUI").transform.localPosition.y);

		Scene.Build("WorldSelection");
		// On the world map an extra life is refused with its own title.
		Run("ExtraLife OnClick");
		Assert.Equal("Not so fast!", Text("DialogTitle"));
		Assert.Equal(2, PlayerPrefs.GetInt("Inventory_ExtraLife", 2));
	}

	[Fact]
	public void UnreachablePriceListLeavesThePromoEmpty ()
	{
		Scene.Build("Level13");
		// A file URL that does not exist leaves both promo and price text empty after 0.1 seconds.
		Get<StoreManager>("Powerups").priceListURL = "file:///nowhere/IAP-PriceList.txt";
		Run("Powerups OnClick", "wait 0.1");
		Assert.Equal(string.Empty, Text("Store_PromoText"));
		Assert.Equal(string.Empty, Text("PriceList1"));
	}

	[Fact]
	public void PowerupsTakeEffect ()
	{
		Scene.Build("Level40");
		// A second coin at x 30 shows the magnet's reach. The nearby Coin is pulled to zero while
		// FarCoin stays where it is.
		GameObject farCoin = new GameObject("FarCoin") { tag = "Coin" };
		farCoin.transform.position = new Vector3(30, 1, 0);
		Get<GUIController>("GUIController").score = 3;
		foreach (string powerup in new[] { "InvinciblePotion", "SpareKey", "CrownMagnet", "CrownDoubler", "SharkBait", "LevelWarp" })
			Run("Powerups OnClick", powerup + " OnClick", "wait 0.6");
		Assert.True(Player.isInvincible);
		Assert.Equal("1", Text("KeysMeter"));
		Assert.Equal(1, PlayerPrefs.GetInt("InvKeys"));
		Assert.Equal(Vector3.zero, At("Coin"));
		Assert.Equal(30, At("FarCoin").x);
		// The doubler turns the score of 3 into 6, and the warp marks the level complete.
		Assert.Equal(6, Get<GUIController>("GUIController").score);
		Assert.Equal("No more bait!", Text("DialogTitle"));
		Assert.True(Get<Level_Unlocker>("LevelComplete").hasTriggered);
	}

	[Fact]
	public void BillingGrantsOnlyWhatATestPaysFor ()
	{
		Scene.Build("Level13");
		PlayerPrefs.SetInt("ContinuesLeft", 0);
		// The purchase request shows the failure dialog. The grant below comes only from the
		// success callback.
		Run("Player BuyMoreContinues");
		Assert.Equal("Purchase Failed", Text("DialogTitle"));
		Run("Player UpdateDeathGUI");
		// A succeeded continuepack purchase sets the count to 10 and refreshes the badge.
		GoogleIABManager.purchaseSucceeded(new GooglePurchase { productId = "continuepack" });
		Assert.Equal(10, PlayerPrefs.GetInt("ContinuesLeft"));
		Assert.Equal("10", Text("Continue_Badge"));
		// An owned cr1000 found by the inventory query is consumed.
		GoogleIABManager.queryInventorySucceeded(new List<GooglePurchase> { new GooglePurchase { productId = "cr1000" } }, new List<GoogleSkuInfo>());
		Assert.Contains("GoogleIAB.consumeProducts cr1000", Log.ToString());

		Scene.Build("WorldSelection");
		Run("Chapter3 OnClick");
		Assert.Contains("GoogleIAB.purchaseProduct unlockchapter3", Log.ToString());
		Assert.Equal("Purchase Failed", Text("DialogTitle"));
	}

	[Theory]
	[InlineData(1, "Chapter2 Chapter3 Chapter4")]
	[InlineData(25, "Chapter4")]
	[InlineData(37, "")]
	public void ChapterButtonsStayUntilTheChapterIsReached (int levelObtained, string left)
	{
		// A chapter button is removed once LevelObtained reaches it. With 1 all three stay, with
		// 25 only Chapter4 stays, and with 37 none do.
		PlayerPrefs.SetInt("LevelObtained", levelObtained);
		Scene.Build("WorldSelection");
		foreach (string chapter in new[] { "Chapter2", "Chapter3", "Chapter4" })
			Assert.Equal(left.Contains(chapter), Find(chapter) != null);
	}

	[Theory]
	[InlineData("Level1")]
	[InlineData("Level37")]
	public void SuspendingDoesNotPauseLevel1OrLevel37 (string level)
	{
		Scene.Build(level);
		// A suspend in these two levels leaves time scale at 1.
		Run("Init OnApplicationPause true");
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void PauseIsRefusedUnderAnOverlayAndToggles ()
	{
		Scene.Build("Level13");
		// With an overlay open the pause is refused. Afterwards PlayOrPause toggles time scale 0
		// then 1 and clears the store's paused flag.
		Run("PauseIcon OverlayIsOpen true", "PauseIcon Pause");
		Assert.Equal(1, Time.timeScale);
		Run("PauseIcon OverlayIsOpen false", "PauseIcon PlayOrPause");
		Assert.Equal(0, Time.timeScale);
		Run("PauseIcon PlayOrPause");
		Assert.Equal(1, Time.timeScale);
		Assert.False(Get<StoreManager>("Powerups").isGamePaused);
	}

	[Fact]
	public void InvincibilityIgnoresInjuryAndDeath ()
	{
		Scene.Build("Level13");
		// Injury and each death message are all ignored. Lives stay at 4, the GUI animation
		// doesn't play, the death screen stays at y -3000 and movement stays allowed.
		Player.isInvincible = true;
		Run("Player Injury 3", "Player PlayerDie2", "Player PlayerDieDrown", "Player PlayerHitByCar", "wait 1");
		Assert.Equal(4, Player.NumberOfLives);
		Assert.False(Find("GUIController").animation.isPlaying);
		Assert.Equal(-3000, Find("DeathGUI").transform.localPosition.y);
		Assert.True(Player.shouldMove);
	}

	[Fact]
	public void DeathWithoutAdsOrAFallKeepsThePlaceAndShowsNoAds ()
	{
		// Removed ads and a counter of 9 would otherwise be near an interstitial.
		PlayerPrefs.SetString("HasRemovedAds", "true");
		PlayerPrefs.SetInt("deathsSinceInterstitial", 9);
		Scene.Build("Level13");
		// Two death messages in a row still count as one death.
		Run("Player StartMovingRight", "wait 1", "Player PlayerDieSmash", "Player PlayerDie3", "wait 1");
		Assert.Equal(1, PlayerPrefs.GetInt("TotalDeaths"));
		Assert.DoesNotContain("AdMobAndroid", Log.ToString());
		// After moving right, rebirth keeps the player past x 1.
		Run("Player Rebirth", "wait 0.1");
		Assert.True(At("Player").x > 1);
	}

	[Fact]
	public void PushingSkipsKinematicEnemiesNoPushAndWhatIsBelow ()
	{
		Scene.Build("Level13");
		// Each case changes one thing, then puts it back: kinematic, Enemy layer, the name NoPush,
		// then a spot below the player. In every case the crate gets no velocity.
		Rigidbody crate = Find("Crate").rigidbody;
		crate.isKinematic = true;
		Run("Player OnControllerColliderHit Crate");
		crate.isKinematic = false;
		Find("Crate").layer = LayerMask.NameToLayer("Enemy");
		Run("Player OnControllerColliderHit Crate");
		Find("Crate").layer = 0;
		Find("Crate").name = "NoPush";
		Run("Player OnControllerColliderHit NoPush");
		Find("NoPush").name = "Crate";
		Find("Crate").transform.position = new Vector3(0.5f, -1, 0);
		Run("Player OnControllerColliderHit Crate");
		Assert.Equal(Vector3.zero, crate.velocity);
	}

	[Fact]
	public void ABlockHoldsTheBossButNotTheShark ()
	{
		Scene.Build("Level13");
		// The underwater shark keeps moving after hitting the block. Once isUnderwaterShark is
		// false, the same hit holds it still.
		Run("SharkAI EnableAI", "wait 0.2", "SharkAI OnCollisionEnter EnemyBlock");
		Vector3 shark = At("SharkAI");
		Run("wait 0.2");
		Assert.NotEqual(shark, At("SharkAI"));
		Get<GrimmyPrisonBossAI>("SharkAI").isUnderwaterShark = false;
		Run("SharkAI OnCollisionEnter EnemyBlock");
		shark = At("SharkAI");
		Run("wait 0.2");
		Assert.Equal(shark, At("SharkAI"));
	}

	[Fact]
	public void LadderDownDuringAJumpDoesNotClimb ()
	{
		Scene.Build("Level13");
		// Entering a down ladder mid-jump keeps gravity at 20 and the jump animation.
		Get<LadderEnter>("Ladder").ClimbDirection = "down";
		Run("touch Jump", "wait 0.1", "Ladder OnTriggerEnter Player", "lift Jump", "wait 0.3");
		Assert.Equal(20, Player.gravity);
		Assert.Equal("jump", Player.jumpPoseAnimation.name);
	}
}
