using UnityEngine;

[System.Serializable]
public class KillGeiser : MonoBehaviour {
	public bool alternates = false;
	public int alternateOffset = 1;
	public bool isGeiserActive = true;
	
	// Use this for initialization
	public void Start () {
		// will turn geysers on and off to following the xx + 3n algorithm
		if (alternates) InvokeRepeating("StopGeiser", alternateOffset, 3);
	}
	
	// Update is called once per frame
	public void Update () {
	}

	public void StopGeiser() {
		Transform geiser = transform.parent.Find("Geiser");
		// Switching off stops the particle loop without clearing live particles. The collider
		// becomes a trigger so it no longer blocks, and the damaging EnemyGeiser child is hidden.
		if (isGeiserActive == true) {
			geiser.particleSystem.loop = false;
			geiser.collider.isTrigger = true;
			geiser.Find("EnemyGeiser").active = false;
			isGeiserActive = false;
		} else {
			geiser.particleSystem.loop = true;
			geiser.particleSystem.Play();
			geiser.collider.isTrigger = false;
			geiser.Find("EnemyGeiser").active = true;
			isGeiserActive = true;
		}
	}
	
	public void OnTriggerEnter() {
		// Its own sibling, as StopGeiser uses.
		GameObject geiser = transform.parent.Find("Geiser").gameObject;
		geiser.particleSystem.loop = false;
		geiser.collider.isTrigger = true;
		geiser.transform.Find("EnemyGeiser").active = false;
		active = false;
	}
}
