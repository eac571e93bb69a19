/*
 * Sets up a level on start and handles fish throwing. The Start coroutine reads death count and
 * player selection from PlayerPrefs, attaches a scuba tank and bubble effect to a player bone,
 * applies the saved music setting, then parses the number from the scene name into a world title
 * shown through GUINotification after 0.5 s. DisableFishThrow clears the fish prefab, so later
 * ThrowFish calls only show a notice. Pausing the app forwards Pause to PauseIcon outside Level1
 * and Level37.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LevelInit : MonoBehaviour {
	public Transform scubaTank;
	public Transform fishSkeleton;
	public Transform airBubbles;
	
	// Use this for initialization
	public void Awake () {
	}
	
	// Use this for initialization
	public IEnumerator Start () {
		
		// analytics - log screen level every time someone plays
		if (GoogleAnalytics.instance)
			GoogleAnalytics.instance.LogScreen(Application.loadedLevelName + " - Playing");
		
		// get out there!
		int Deaths = PlayerPrefs.GetInt("DeathsSinceVictory", 0);
		// More than one death since victory animates the powerups background; more than 10 also
		// triggers its OnClick and resets the counter, so the next load starts below both
		// thresholds.
		if (Deaths > 1 && GameObject.Find("Powerups/Background") != null) {
			GameObject.Find("Powerups/Background").animation.Play();
		}
		
		if (Deaths > 10 && GameObject.Find("Powerups") != null) {
			GameObject.Find("Powerups").SendMessage("OnClick");
			PlayerPrefs.SetInt("DeathsSinceVictory", 0);
		}
		
		// if mermaid, then no scuba, sorry
		if (PlayerPrefs.GetString("PlayerSelection") == "Mermaid") scubaTank = null;
		
		// The Mermaid selection nulled scubaTank just above, skipping this block.
		if (scubaTank != null) {
			Transform thePlayer = GameObject.FindGameObjectWithTag("Player").transform;
			Transform playerBack = thePlayer.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1");
			// Falls back to the right-hand bone when the rig has no Spine1 bone.
			if (!playerBack) playerBack = thePlayer.Find("Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Neck/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand");
			
			Transform scubaOnBack = Instantiate(scubaTank, playerBack.position, new Quaternion(0, 90, 0, 0)) as Transform;
			Vector3 scubaScale = scubaOnBack.localScale;
			// The clone's scale is forced to 1 on each axis before it is parented to the bone.
			scubaScale.x = 1;
			scubaScale.y = 1;
			scubaScale.z = 1;
			scubaOnBack.localScale = scubaScale;
			scubaOnBack.parent = playerBack;
			scubaOnBack.localPosition = new Vector3(0.0f, -0.15f, -0.1f);
			
			Transform airBubblesEffect = Instantiate(airBubbles, playerBack.position, new Quaternion(0, 0, 0, 0)) as Transform;
			airBubblesEffect.parent = playerBack;
			airBubblesEffect.localPosition = new Vector3(-0.8f, 0.0f, 0.0f);

			// tut: move fish into position			
			Vector3 throwFishPosition = GameObject.Find("ThrowFish").transform.localPosition;
			// Only scuba levels move the ThrowFish control to local y 104.
			throwFishPosition.y = 104;
			GameObject.Find("ThrowFish").transform.localPosition = throwFishPosition;
		}
		
		// get that sound back
		string initialSetting = PlayerPrefs.GetString("checkbox_MusicCheckbox", "True");
		// The setting is stored as the string True or False; when it is missing the default True
		// keeps audio on.
		if (initialSetting == "True")
			AudioListener.volume = 1;
		else {
			AudioListener.volume = 0;
			Debug.Log("Paused audio listener");
		}

		if (Application.loadedLevelName == "InfiniteRun")
			GameObject.FindGameObjectWithTag("Player").SendMessage("EnableInfinite");
		
		// destroy old fog
		if (GameObject.Find("Fog") != null)
			Destroy(GameObject.Find("Fog"));
		
		 // notification on level start using notification template
		string currentLevel = Application.loadedLevelName.Replace("Level", string.Empty);
		// Example: Level23 becomes "23", parsed to 23, which falls in the 13 to 24 range and shows
		// "A Walk in the Shark" with level 23 - 12 = 11.
		float currentLevelInt = float.Parse(currentLevel);
		float levelNumber = currentLevelInt;
		string startText = string.Empty;
		
		// Levels 1 to 12 reuse the scene name with a space added, so Level7 shows "Level 7".
		if (currentLevelInt < 13)
			startText = "Read Between the Lions\n" + Application.loadedLevelName.Replace("Level", "Level ");
		if (currentLevelInt > 12 && currentLevelInt < 25) {
			levelNumber = currentLevelInt - 12;
			startText = "A Walk in the Shark\n Level " + levelNumber;
		}
		if (currentLevelInt > 24 && currentLevelInt < 37) {
			levelNumber = currentLevelInt - 24;
			startText = "Car and Feathered\n Level " + levelNumber;
		}
		// This range covers 37 to 57.
		if (currentLevelInt > 36 && currentLevelInt < 58) {
			levelNumber = currentLevelInt - 36;
			startText = "Any Fin is Possible\n Level " + levelNumber;
		}
		
		// hide it!
		if (currentLevelInt < 37 || currentLevelInt > 44)
			GameObject.Find("ThrowFish").active = false;
		
		yield return new WaitForSeconds(0.5f);
		GameObject.Find("GUINotification").SendMessage("ShowNotification2",startText);
	}
	
	public void DisableFishThrow() {
		fishSkeleton = null;
	}
	
	/// <summary>
	/// Each collider named SharkAI within 10 units of the player gets its own fish clone, so
	/// RemoveFish and the Fetch notice are sent once per shark found.
	/// </summary>
	public void ThrowFish() {
		if (fishSkeleton == null) GameObject.Find("GUINotification").SendMessage("ShowNotification2","You're the bait now!");
		else {
			// Throw fish skeleton at near shark
			Transform player = GameObject.FindGameObjectWithTag("Player").transform;
			bool sharkNearby = false;
			Vector3 point = player.position;
			Collider[] hitColliders = Physics.OverlapSphere(point, 10);
			Transform fishClone;
			for (var i = 0; i < hitColliders.Length; i ++) {
			    if (!hitColliders[i]) {
			        continue;
			    }
				if (hitColliders[i].gameObject.name == "SharkAI") {
					sharkNearby = true;
					Debug.Log ("Shark nearby, will distract w/ skeleton fish...");
					fishClone = Instantiate(fishSkeleton, player.position, new Quaternion(0,0,0,0)) as Transform;    
				    // The shark's target becomes the clone's SkeletonFish child, which the shark
				    // then turns and moves toward.
				    hitColliders[i].gameObject.SendMessage("FishWasThrown",fishClone.Find("SkeletonFish"));
					player.gameObject.SendMessage("RemoveFish");
				    GameObject.Find("GUINotification").SendMessage("ShowNotification2","Fetch!");
				}
			}
			if (!sharkNearby) GameObject.Find("GUINotification").SendMessage("ShowNotification2","No sharks nearby!");
		}
	}
	
	public void OnApplicationPause(bool pause) {
		// Only a pause (not a resume) is forwarded, and only when a PauseIcon object exists.
		if (Application.loadedLevelName != "Level1" && Application.loadedLevelName != "Level37") {
			if (pause && GameObject.Find("PauseIcon") != null)
				GameObject.Find("PauseIcon").SendMessage("Pause");
		}
	}
}
