/*
 * Counts collected keys in the PlayerPrefs key InvKeys, which every instance's Start resets to 0,
 * and mirrors the count on a KeysMeter label when one exists.
 */
using UnityEngine;

[System.Serializable]
public class KeyPickup : MonoBehaviour {
	UILabel KeysMeter;
	int numberOfKeys;
	bool pickedUp;
	
	public void Start() {
		if (GameObject.Find("KeysMeter") != null) {
			KeysMeter = GameObject.Find("KeysMeter").GetComponent("UILabel") as UILabel;
			KeysMeter.text = "0";
		}
		PlayerPrefs.SetInt("InvKeys", 0);		
	}


	public void OnTriggerEnter(Collider other) {
		if (other.tag == "Player" && !pickedUp) {
			// The flag stops a second trigger entry from counting the same key twice.
			pickedUp = true;
			audio.Play();
		
			// hide graphics, turn off light
			collider.transform.localScale = new Vector3(0,0,0);
        	renderer.enabled = false;
		
			PlayerPrefs.SetInt("InvKeys", PlayerPrefs.GetInt("InvKeys") + 1);
			numberOfKeys = PlayerPrefs.GetInt("InvKeys");
			if (KeysMeter) KeysMeter.text = numberOfKeys.ToString();
			gameObject.transform.Find("Point light").light.enabled = false;
		}
	}
}
