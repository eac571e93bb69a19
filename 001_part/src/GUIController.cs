/*
 * Plays this object's hit or warning animation clip by name, and Healed stops whichever clip is
 * playing. Its public crown score is also read and doubled by PowerupManager.
 */
using UnityEngine;

[System.Serializable]
public class GUIController : MonoBehaviour {
	// Crowns collected in this level.
	public int score = 0;
	public string hitAnimation = "hit";
	public string warningAnimation = "warning";
	
	public void FlashWhenHit () {
		animation.Play(hitAnimation);
	}
	
	public void AlmostDead () {
		animation.Play(warningAnimation);
	}
	
	public void Healed () {
		animation.Stop();
	}
}
