/*
 * Pausing sets the time scale to 0 and resuming sets it back to 1, and each change sends
 * IsGamePaused to the Powerups object. An open overlay blocks pausing but not resuming.
 */
using UnityEngine;

[System.Serializable]
public class PauseIcon : MonoBehaviour {
	public bool isPaused = false;
	bool overlayIsOpen = false;
	
	// No pausing while an overlay such as the store is open.
	public void Pause () {
		if (isPaused || overlayIsOpen) return;
		isPaused = true;
		Time.timeScale = 0;
		GameObject.Find("Powerups").SendMessage("IsGamePaused", true);
	}
	
	public void PlayOrPause () {
		if (!isPaused) {
			Pause();
			return;
		}
		isPaused = false;
		Time.timeScale = 1;
		GameObject.Find("Powerups").SendMessage("IsGamePaused", false);
	}
	
	public void OverlayIsOpen (bool open) {
		overlayIsOpen = open;
	}
}
