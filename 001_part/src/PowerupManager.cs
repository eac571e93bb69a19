/*
 * Applies a powerup chosen by its type name and makes the player invincible for a set time.
 * EnablePowerup compares the name with each known type in turn, so an unknown name does nothing.
 * The effects reach other objects that it finds by name or tag. Invincibility sets
 * ThirdPersonController's isInvincible flag and clears it when the coroutine's wait ends.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PowerupManager : MonoBehaviour {
	public float potionSeconds = 20.0f;
	public float temporaryInvincibleSeconds = 3.0f;
	public float magnetRange = 10.0f;
	
	public void EnablePowerup (string type) {
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (type == "InvinciblePotion")
			StartCoroutine(MakeInvincible(potionSeconds));
		if (type == "ExtraLife")
			player.SendMessage("AddBonusLife");
		if (type == "LevelWarp")
			GameObject.Find("LevelComplete").SendMessage("ForceTrigger");
		if (type == "SpareKey") {
			// The key count is stored in PlayerPrefs under InvKeys, and the meter is then filled
			// from that stored value.
			PlayerPrefs.SetInt("InvKeys", PlayerPrefs.GetInt("InvKeys") + 1);
			UILabel keysMeter = GameObject.Find("KeysMeter").GetComponent("UILabel") as UILabel;
			keysMeter.text = PlayerPrefs.GetInt("InvKeys").ToString();
		}
		if (type == "CrownMagnet") {
			// pull the crowns near the player to him
			foreach (GameObject coin in GameObject.FindGameObjectsWithTag("Coin")) {
				// Only Coin-tagged crowns closer than magnetRange move. Each one slides over 0.5 s
				// toward the spot where the player stands at this moment.
				if (Vector3.Distance(coin.transform.position, player.transform.position) < magnetRange)
					Holoville.HOTween.HOTween.To(coin.transform, 0.5f, "position", player.transform.position);
			}
		}
		if (type == "CrownDoubler") {
			GUIController theController = (GUIController) GameObject.Find("GUIController").GetComponent(typeof(GUIController));
			theController.score *= 2;
		}
	}
	
	public void InitTemporaryInvincible () {
		StartCoroutine(MakeInvincible(temporaryInvincibleSeconds));
	}
	
	IEnumerator MakeInvincible (float seconds) {
		ThirdPersonController player = (ThirdPersonController) GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(ThirdPersonController));
		player.isInvincible = true;
		yield return new WaitForSeconds(seconds);
		player.isInvincible = false;
	}
}
