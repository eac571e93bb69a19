/*
 * Plays the assigned clip on the main camera's AudioSource when any collider enters.
 */
using UnityEngine;

[System.Serializable]
public class LevelComplete : MonoBehaviour {
	public AudioClip LevelCompleteSound;
	
	public void OnTriggerEnter(Collider other) {
		Camera.main.audio.clip = LevelCompleteSound;
		Camera.main.audio.Play();
	}
}
