/*
 * Runs the end-of-level sequence when the player enters the trigger or ForceTrigger is called. The
 * OnTriggerEnter coroutine lights stars from the GUIController score; on the first entry only, it
 * merges this session's achievements into the comma-separated PlayerPrefs list, reports new ones
 * to Play Game Services, plays a victory sound, reveals a world-end image, freezes the player,
 * slides in the victory panel after 2 s and counts crowns up. While the panel is shown, Escape
 * goes to level selection. Interstitial ads are displayed when AdMob reports one received,
 * subscribed only while enabled.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using System.Collections.Generic;

[System.Serializable]
public class Level_Unlocker : MonoBehaviour {
	public AudioClip LevelCompleteSound;
	public AudioClip Hit1;
	public AudioClip Hit2;
	public int LevelPlayed;
	/// <summary>
	/// UnityScript Array of achievement ids gathered during play; addAchievement keeps it free of
	/// duplicates.
	/// </summary>
	public Array achievementsEarned = new Array();
	/// <summary>
	/// Set on the first trigger entry; the navigation methods also read it to send world-end levels
	/// to their cutscenes.
	/// </summary>
	public bool hasTriggered = false;
	public bool screenIsDisplayed = false;
	int startTime;
	/// <summary>
	/// crownTally counts ticks shown; crownTallyMax is read from the score on the first tick and is
	/// 0 before it.
	/// </summary>
	int crownTally = 0;
	int crownTallyMax = 0;
	int totalCrowns;
	
	// Use this for initialization
	public void Start () {
		
		// Example: 10 coins and 2 crown chests give 10 + 24 + 2 * 50 = 134.
		totalCrowns = GameObject.FindGameObjectsWithTag("Coin").Length + 24;
		totalCrowns += GameObject.FindGameObjectsWithTag("CrownChest").Length * 50;
		
		startTime = (int)Time.time;
		if (GameObject.Find("CrownScoreTotal") != null) {
			UILabel CrownTally = GameObject.Find("CrownScoreTotal").GetComponent("UILabel") as UILabel;
			CrownTally.text = totalCrowns + " Total";
		}
	}
	
	public void addAchievement(string id) {
		// check for duplicate
		int i = 0;
		// Linear scan with UnityScript equality; a matching id returns before the push.
		while (i < achievementsEarned.length) {
			if (RuntimeServices.EqualityOperator(achievementsEarned[i], id)) return;
			i++;
		}
		
		achievementsEarned.Push(id);
		Debug.Log ("Achievement: " + id);
	}
	
	/// <summary>
	/// Translates a short achievement id into the constant name passed to
	/// PlayGameServices.unlockAchievement.
	/// </summary>
	public void processAndroidAchievement(string id) {
		string newId = string.Empty;
		if (id == "A1") newId = "ACHIEVEMENT_ID_A1";
		if (id == "A2") newId = "ACHIEVEMENT_ID_A2";
		if (id == "A4") newId = "ACHIEVEMENT_ID_A4";
		if (id == "A5") newId = "ACHIEVEMENT_ID_A5";
		if (id == "A6") newId = "ACHIEVEMENT_ID_A6";
		if (id == "A7") newId = "ACHIEVEMENT_ID_A7";
		if (id == "A8") newId = "ACHIEVEMENT_ID_A8";
		if (id == "A9") newId = "ACHIEVEMENT_ID_A9";
		if (id == "A10") newId = "ACHIEVEMENT_ID_A10";
		if (id == "A11") newId = "ACHIEVEMENT_ID_A11";
		if (id == "A12") newId = "ACHIEVEMENT_ID_A12";
		if (id == "A14") newId = "ACHIEVEMENT_ID_A14";
		if (id == "A15") newId = "ACHIEVEMENT_ID_A15";
		if (id == "A16") newId = "ACHIEVEMENT_ID_A16";
		if (id == "A18") newId = "ACHIEVEMENT_ID_A18";
		if (id == "A19") newId = "ACHIEVEMENT_ID_A19";
		if (id == "A20") newId = "ACHIEVEMENT_ID_A20";
		if (id == "A21") newId = "ACHIEVEMENT_ID_A21";
		if (id == "A22") newId = "ACHIEVEMENT_ID_A22";
		if (id == "A23") newId = "ACHIEVEMENT_ID_A23";
		if (id == "A24") newId = "ACHIEVEMENT_ID_A24";
		if (id == "A25") newId = "ACHIEVEMENT_ID_A25";
		if (id == "A26") newId = "ACHIEVEMENT_ID_A26";
		if (id == "A27") newId = "ACHIEVEMENT_ID_A27";
		if (id == "A28") newId = "ACHIEVEMENT_ID_A28";
		if (id == "A29") newId = "ACHIEVEMENT_ID_A29";
		if (id == "A30") newId = "ACHIEVEMENT_ID_A30";
		if (id == "A31") newId = "ACHIEVEMENT_ID_A31";
		if (id == "A34") newId = "ACHIEVEMENT_ID_A34";
		if (id == "A35") newId = "ACHIEVEMENT_ID_A35";
		if (id == "A36") newId = "ACHIEVEMENT_ID_A36";
		if (id == "A37") newId = "ACHIEVEMENT_ID_A37";
		if (id == "A38") newId = "ACHIEVEMENT_ID_A38";
		if (id == "A39") newId = "ACHIEVEMENT_ID_A39";
		if (id == "A40") newId = "ACHIEVEMENT_ID_A40";
		if (id == "A41") newId = "ACHIEVEMENT_ID_A41";
		if (id == "A42") newId = "ACHIEVEMENT_ID_A42";
		if (id == "A43") newId = "ACHIEVEMENT_ID_A43";

		PlayGameServices.unlockAchievement(newId, true);
	}

	public void processAchievements() {		
		string allAchievements = PlayerPrefs.GetString("achievementsEarned");
		Array theAchieves;
		// The char ',' splits the saved list into a UnityScript Array.
		theAchieves = allAchievements.Split(","[0]);
		theAchieves.Sort();
		achievementsEarned.Sort();
		bool exists = false;
		// Example: saved "A1,A2" and earned [A2, A5] leave A2 as a logged duplicate and append A5,
		// report it and save "A1,A2,A5"; only a newly added A1 adds 1000 crowns.
		for (int i = 0; i < achievementsEarned.length; i++) {
			exists = false;
			// see if exists in allAchieves
			for (int j = 0; j < theAchieves.length; j++) {
				if (RuntimeServices.EqualityOperator(theAchieves[j], achievementsEarned[i])) exists = true;
			}
			if (!exists) {
				theAchieves.Push(achievementsEarned[i]);
				Debug.Log("Added & reported achievement: " + achievementsEarned[i]);
				processAndroidAchievement((string)achievementsEarned[i]);
				
				// golden joe reward
				if (RuntimeServices.EqualityOperator(achievementsEarned[i],"A1")) {
					int crowns = PlayerPrefs.GetInt("Crowns", 0);
					PlayerPrefs.SetInt("Crowns", crowns + 1000);
				}
				
			} else Debug.Log("Did not add dupe: " + achievementsEarned[i]);
			
		}
		
		// Writes the merged list back so ids reported here are skipped on later completions.
		PlayerPrefs.SetString("achievementsEarned", theAchieves.Join(","));
		
		Debug.Log("Total earned: " + theAchieves.Join(","));
	}
	
	public void Update() {
    	if (Input.GetKeyDown(KeyCode.Escape) && screenIsDisplayed) {
    		GoToLevelSelection();
		}
    }
	
	public void ForceTrigger() {
		// OnTriggerEnter is an iterator, so it must go through StartCoroutine for its body to run;
		// the player's collider stands in for a real entry.
		StartCoroutine(OnTriggerEnter(GameObject.FindGameObjectWithTag("Player").collider));
	}
	
	public void OnEnable() {
	    // Paired with the removal in OnDisable so the static event does not keep calling a
	    // disabled or destroyed component.
	    AdMobAndroidManager.interstitialReceivedAdEvent += interstitialReceivedAdEvent;
	}
	
	
	public void OnDisable()
	{
	    AdMobAndroidManager.interstitialReceivedAdEvent -= interstitialReceivedAdEvent;
	}

	public void interstitialReceivedAdEvent() {
		Debug.Log("interstitialReceivedAdEvent");
		AdMobAndroid.displayInterstital();
	} 

	public IEnumerator OnTriggerEnter(Collider other) {
		if (other.tag == "Player") {
			//Star01
			GameObject Star01 = GameObject.Find("Star01");
			//Star02
			GameObject Star02 = GameObject.Find("Star02");
			GUIController theController = (GUIController)GameObject.Find("GUIController").GetComponent(typeof(GUIController));
			int crownScore = theController.score;
			
			bool completeWithoutDying = false;
			
			if (PlayerPrefs.GetInt("DeathsThisLevel") == 0) {
				completeWithoutDying = true;
			}
			
			completeWithoutDying = false;
			
			// one star
			if (crownScore >= 25 && !completeWithoutDying) Star01.active = true;
			
			// two stars
			if (crownScore >= 49 && !completeWithoutDying) Star02.active = true; 
			
			// three stars
			if (completeWithoutDying) {
				GameObject.Find("../GUIVictoryMesh/Star01/OnStar").SetActive(true);
				GameObject.Find("../GUIVictoryMesh/Star02/OnStar").SetActive(true);
				GameObject.Find("../GUIVictoryMesh/Star03/OnStar").SetActive(true);
			}
			
			// The star logic above runs on every entry; everything below runs once per component.
			if (!hasTriggered){

				hasTriggered = true;
				// Example: Level12 becomes "12", which is parsed again for each world-end check
				// below.
				string currentLevel = Application.loadedLevelName.Replace("Level","");
				
				processAchievements();
				
				// victory sounds
				if (PlayerPrefs.GetString("PlayerSelection") == "Anyfin") {
					// The int overload excludes the max, so this yields 0 or 1 and each clip plays
					// about half the time.
					int randNum = Random.Range(0,2);
					if (randNum == 0)
		       			AudioSource.PlayClipAtPoint(Hit1, new Vector3(0.0f,0.0f,0.0f));
					else
		       			AudioSource.PlayClipAtPoint(Hit2, new Vector3(0.0f,0.0f,0.0f));
				} else {
					Camera.main.gameObject.audio.PlayOneShot(LevelCompleteSound);
				}
				

	
				// parse current_level
				// if world 1 level 12 unhide cutscene
				GameObject.Find("InGameHUD").SetActive(false);
				
				// Only levels 12, 24, 36, 37, 44, 48 and 56 reveal a victory image; 48 and 56
				// share Victory54.
				if (int.Parse(currentLevel) == 12) GameObject.Find("Victory12").renderer.enabled = true;
				if (int.Parse(currentLevel) == 24) {
					GameObject.Find("Victory24").renderer.enabled = true;
				}
				if (int.Parse(currentLevel) == 36) GameObject.Find("Victory36").renderer.enabled = true;
				if (int.Parse(currentLevel) == 37 || int.Parse(currentLevel) == 44) GameObject.Find("Victory37").renderer.enabled = true;
				if (int.Parse(currentLevel) == 48 || int.Parse(currentLevel) == 56) GameObject.Find("Victory54").renderer.enabled = true;
				
				// disable player movement
				GameObject Player = GameObject.FindGameObjectWithTag("Player");
				ThirdPersonController PlayerController = (ThirdPersonController)Player.GetComponent(typeof(ThirdPersonController));
				// Turning off control keeps the player from moving while the victory screen plays.
				PlayerController.isControllable = false;
				
				yield return new WaitForSeconds(2.0f);
				
				GameObject guiVictoryScreen = GameObject.Find("GUIVictory");
				// Slides the panel to local (0,0,0) over 0.5 s, stepped on FixedUpdate with a
				// circular ease-out.
				HOTween.To(guiVictoryScreen.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, 0, 0)).UpdateType(UpdateType.FixedUpdate).Ease(EaseType.EaseOutCirc));
				guiVictoryScreen.active = true;

				screenIsDisplayed = true;
				
				GameObject.Find("TouchFeedback").SetActive(false);
				yield return new WaitForSeconds(0.5f);
				int tally;
				// One tick a crown, so a score of 5 ends showing 5.
				for (tally = 0; tally < theController.score; tally++) {
					TallyUpCrowns();
					yield return new WaitForSeconds(0.01f);
				}
				
			}
		}
		
	}
	
	/// <summary>
	/// Example: Level5 loads Level6; Level12 after the trigger loads Cutout2, but without it loads
	/// WorldSelection; Level56 without the trigger falls through to Level57.
	/// </summary>
	public void GoToNextLevel() {
		// get current level, complete
		string currentLevel = Application.loadedLevelName.Replace("Level","");
		float currentLevelInt = float.Parse(currentLevel);
		
		if (currentLevelInt == 12 && hasTriggered == true) Application.LoadLevel("Cutout2");
		else if (currentLevelInt == 24 && hasTriggered == true) Application.LoadLevel("Cutout4");
		else if (currentLevelInt == 36 && hasTriggered == true) Application.LoadLevel("Cutout6");
		else if (currentLevelInt == 56 && hasTriggered == true) Application.LoadLevel("Cutout8");
		else if (currentLevelInt != 12 && currentLevelInt != 24 && currentLevelInt != 36) Application.LoadLevel("Level" + (currentLevelInt + 1));
		else Application.LoadLevel("WorldSelection");
	}
	
	/// <summary>
	/// The cutscene branches match GoToNextLevel; otherwise the level number picks its world's
	/// selection scene, with world 4 covering 37 to 56.
	/// </summary>
	public void GoToLevelSelection() {
		// get current level, complete
		string currentLevel = Application.loadedLevelName.Replace("Level","");
		float currentLevelInt = float.Parse(currentLevel);
		
		if (currentLevelInt == 12 && hasTriggered == true) Application.LoadLevel("Cutout2");
		else if (currentLevelInt == 24 && hasTriggered == true) Application.LoadLevel("Cutout4");
		else if (currentLevelInt == 36 && hasTriggered == true) Application.LoadLevel("Cutout6");
		else if (currentLevelInt == 56 && hasTriggered == true) Application.LoadLevel("Cutout8");
		else {
			// The ranges do not overlap, so at most one of these independent ifs loads a scene.
			if (currentLevelInt < 13) Application.LoadLevel("World1LevelSelection");
			if (currentLevelInt > 12 && currentLevelInt < 25) Application.LoadLevel("World2LevelSelection");
			if (currentLevelInt > 24 && currentLevelInt < 37) Application.LoadLevel("World3LevelSelection");
			if (currentLevelInt > 36 && currentLevelInt < 57) Application.LoadLevel("World4LevelSelection");
		}
	}
	
	/// <summary>
	/// Jumps the label to the final count at once and cancels pending invokes; crownTallyMax is set
	/// only by the first TallyUpCrowns tick.
	/// </summary>
	public void FinishTally() {
		// temp set crown tally to max
		UILabel CrownTally = GameObject.Find("Victory_Crowns").GetComponent("UILabel") as UILabel;
		CrownTally.text = crownTallyMax + "/" + totalCrowns;	
		
		CancelInvoke();
	}
	
	public void TallyUpCrowns() {
		// The first tick reads the score as the count's ceiling.
		if (crownTally == 0) {
			GameObject guiControllerObject = GameObject.Find("GUIController");
			GUIController theController = (GUIController)guiControllerObject.GetComponent(typeof(GUIController));
			crownTallyMax = theController.score;
		}
		
		crownTally += 1;
		UILabel CrownTally = GameObject.Find("Victory_Crowns").GetComponent("UILabel") as UILabel;
		CrownTally.text = crownTally.ToString() + "/" + totalCrowns;
		
		// Example: score 3 shows 1/134, 2/134, 3/134, then pending invokes on this component are
		// cancelled.
		if (crownTally == crownTallyMax) CancelInvoke();
	}
}
