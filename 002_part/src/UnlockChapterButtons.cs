/*
 * Runs a chapter unlock button: it removes itself once the player has passed that chapter and,
 * when clicked, starts the Google Play purchase for it. It also opens the leaderboard or
 * achievements from alert buttons.
 */
using UnityEngine;

public class UnlockChapterButtons : MonoBehaviour {
	
	public int chapterNumber = 1;
	
	void Start(){ 
		
		if(gameObject.name == "Leaderboard Button")
		{
			Destroy(gameObject);
		}
		
		int levelObtained = PlayerPrefs.GetInt("LevelObtained",1);
		// Chapters span 12 levels: chapter 2's button goes once LevelObtained exceeds 12, so at
		// 13; chapter 3 past 24, chapter 4 past 36.
		if(levelObtained > 12 && chapterNumber == 2){
			Destroy(gameObject);
		}
		if(levelObtained > 24 && chapterNumber == 3){
			Destroy(gameObject);
		}
		if(levelObtained > 36 && chapterNumber == 4){
			Destroy(gameObject);
		}
	}
	
	//android leaderboard stuff
	void OnEnable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
	}
	
	
	void OnDisable()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
	}
	
	
	void alertButtonClickedEvent( string positiveButton )
	{
		// Matches the alert button label; any other label does nothing.
		if( positiveButton == "Leaderboard" )
			PlayGameServices.showLeaderboard("YOUR_LEADERBOARD_ID",GPGLeaderboardTimeScope.AllTime);
		else if( positiveButton == "Achievements" )
			PlayGameServices.showAchievements();
	}
	
	void OnClick(){
		if(chapterNumber == 2){
			GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
			GoogleIAB.purchaseProduct("unlockchapter2");
		}
		if(chapterNumber == 3){
			GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
			GoogleIAB.purchaseProduct("unlockchapter3");
		}
		if(chapterNumber == 4){
			GoogleIAB.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
			GoogleIAB.purchaseProduct("unlockchapter4");
		}
	}
}
