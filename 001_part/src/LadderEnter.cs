/*
 * On player trigger entry, snaps the player's x onto the ladder's x, keeping y and z, then sends
 * ClimbLadder with the configured direction.
 */
using UnityEngine;

[System.Serializable]
public class LadderEnter : MonoBehaviour {
	public string ClimbDirection = "up";

	// Use this for initialization
	public void Start () {
	}
	
	// Update is called once per frame
	public void Update () {
	
	}
	
	public void OnTriggerEnter(Collider other) {
		if (other.tag == "Player")
		{
			float theLadderX = transform.position.x;
			Vector3 playerPosition = other.transform.position;
			playerPosition.x = theLadderX;
			other.transform.position = playerPosition;

			other.SendMessage ("ClimbLadder",ClimbDirection);
		}
	}
}
