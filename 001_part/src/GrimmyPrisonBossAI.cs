/*
 * Moves an enemy toward a target transform. EnableAI targets the Player-tagged object and starts a
 * once-per-second Slash that crossfades to idle2; DisableAI clears the target, which makes Update
 * return at once. Each frame Update rotates toward a target within lookAtDistance and moves
 * forward within attackRange. Hitting an object named EnemyBlock holds a non-underwater enemy to
 * rotating only, until the target crosses to the other side of the spawn x.
 */
using UnityEngine;

[System.Serializable]
public class GrimmyPrisonBossAI : MonoBehaviour {
	public Transform target;
	public float lookAtDistance = 15.0f;
	public float attackRange =10.0f;
	public float moveSpeed = 5f;
	public float damping = 6.0f;
	bool isItAttacking;
	public Transform waterSplashFX;
	public Transform splashSpawnPoint;
	public int maxAttackTime = 2;
	Vector3 InitialPosition;
	bool HasHitBlock = false;
	string LastDirectionOfPlayer = string.Empty;
	/// <summary>
	/// Update copies Current into Last every frame, so the two differ only on the frame the target
	/// crosses InitialPosition.x.
	/// </summary>
	string CurrentDirectionOfPlayer = "left";
	float AllowedAttackTime = 0.1f;
	public bool isUnderwaterShark;
	public float lastSplash = 0.1f;

	// Use this for initialization
	public void Start () {
		InitialPosition = transform.position;
		if (isUnderwaterShark && rigidbody) rigidbody.useGravity = false;
	}

	public void EnableAI() {
		target = GameObject.FindGameObjectWithTag("Player").transform;
		InvokeRepeating("Slash", 0, 1);
	}

	public void DisableAI() {
		target = null;
		CancelInvoke();
	}

	// A thrown fish draws the shark away from the player.
	public void FishWasThrown(Transform fish) {
		target = fish;
	}

	public void Slash() {
		animation.CrossFade("idle2");
	}

	public void OnCollisionEnter(Collision collision) {
		if (collision.collider.gameObject.name == "EnemyBlock") HasHitBlock = true;
	}
	
	// Update is called once per frame
	public void Update () {
		if (!target) return;
		float dist = Vector3.Distance(target.position, transform.position);
		// Measured from the spawn x, not the current one; an offset of exactly 0 counts as left
		// because the first branch takes >= 0.
		float distX = target.position.x - InitialPosition.x;

		if (distX >= 0) {
			LastDirectionOfPlayer = CurrentDirectionOfPlayer;
			CurrentDirectionOfPlayer = "left";
		}
		else if (distX <= 0) {
			LastDirectionOfPlayer = CurrentDirectionOfPlayer;
			CurrentDirectionOfPlayer = "right";
		}
		
		if (dist < 1) return;

		// shark has trouble with blocks, snap back by forcing player lookAt
		if (HasHitBlock == true) {
			// Example: target stays at x greater than spawn, so both frames read left and the
			// enemy only turns; once it moves below spawn x the sides differ, the flag clears and
			// movement resumes.
			if (LastDirectionOfPlayer == CurrentDirectionOfPlayer && !isUnderwaterShark) {
				lookAt();
				return;
			} else {
				HasHitBlock = false;
				AllowedAttackTime = Time.time;
			}
		}
	
		if (dist < lookAtDistance) {
			lookAt();
		}
		
		if (!isItAttacking && dist < attackRange) isItAttacking = true;
		else isItAttacking = false;
		
		if (dist < attackRange)
		{
			attack ();
		}
	}
	
	public void lookAt()
	{
		Quaternion rotation = Quaternion.LookRotation(target.position - transform.position);
		transform.rotation = Quaternion.Slerp(transform.rotation,rotation,Time.deltaTime * 10);

	}
	
	public void attack()
	{
		isItAttacking = true;
		if (Time.time - lastSplash > 0.2f) {
			lastSplash = Time.time;
		}
		transform.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
	}
}
