/*
 * Switches the child Lion among run, idle, sleep and attack, storing the current name so a
 * repeated call returns without restarting the clip. Run starts with a hard Play; the others
 * crossfade over 0.3, 0.5 and 0.2 s.
 */
using UnityEngine;

[System.Serializable]
public class LionAnim : MonoBehaviour {
	bool animationEnabled = true;
	string currentAnimation = "idle";
	
	// Use this for initialization
	public void Start () {
	}
	
	public void AnimationRunning() {
		if (currentAnimation == "run") return;
		transform.Find("Lion").animation.Play("run");
		currentAnimation = "run";
	}
	
	public void AnimationIdle() {
		if (currentAnimation == "idle") return;
		transform.Find("Lion").animation.CrossFade("idle", 0.3f);
		currentAnimation = "idle";
	}
	
	public void AnimationSleep() {
		if (currentAnimation == "sleep") return;
		transform.Find("Lion").animation.CrossFade("sleep", 0.5f);
		currentAnimation = "sleep";
	}
	
	public void AnimationAttack() {
		if (currentAnimation == "attack") return;
		transform.Find("Lion").animation.CrossFade("attack", 0.2f);
		currentAnimation = "attack";
	}
}
