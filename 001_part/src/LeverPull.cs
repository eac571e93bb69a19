/*
 * On player trigger entry, plays the default animations of the LeverArm child and the linked
 * object, then after 1 s disables the arm's Animation component.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LeverPull : MonoBehaviour {
	public GameObject targetGC;
	
	public IEnumerator OnTriggerEnter(Collider other) {
		Debug.Log("Lever pulled");
		if (other.tag == "Player") {
			transform.Find("LeverArm").gameObject.animation.Play();
			targetGC.animation.Play();
			yield return new WaitForSeconds(1.0f);
			transform.Find("LeverArm").gameObject.animation.enabled = false;
		}
	}
}
