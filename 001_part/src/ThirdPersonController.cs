/*
 * Drives a side-scrolling player character built on a CharacterController. Each Update pins the
 * character to z = 0, turns touch or button input into a smoothed horizontal speed and facing,
 * applies gravity and jumps, moves the controller once, then picks an animation clip from the
 * current CharacterState. A jump press travels from Jump into lastJumpButtonTime, is consumed by
 * ApplyJumping, and is confirmed through the DidJump message, which sets the jumping flag that
 * landing clears. Death, injury, rebirth, swimming, ladder and level-complete entry points are
 * called from outside, mostly by message. They steer the loop through shared fields such as
 * shouldMove, _characterState and the swappable clip fields, while lives, bait and continue counts
 * are mirrored into UI labels and PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

// Require a character controller to be attached to the same game object
[System.Serializable]
[RequireComponent(typeof(CharacterController))]
public class ThirdPersonController : MonoBehaviour {

	// The animation speed when walking
	public float walkMaxAnimationSpeed = 0.75f;
	// The animation speed when trotting
	public float trotMaxAnimationSpeed = 1.0f;
	// The animation speed when running
	public float runMaxAnimationSpeed = 1.0f;
	// The current jump animation speed
	public float jumpAnimationSpeed = 1.15f;
	
	// The gameObject's animation component. Will be automatically grabbed on awake
	private Animation _animation;

	public AnimationClip idleAnimation;
	public AnimationClip walkAnimation;
	public AnimationClip runAnimation;
	public AnimationClip jumpPoseAnimation;
	public AnimationClip death1Animation;
	public AnimationClip death2Animation;
	public AnimationClip death3Animation;
	public AnimationClip death4Animation;

	public AnimationClip victory1Animation;
	public AnimationClip victory2Animation;
	public AnimationClip victory3Animation;
	public AnimationClip victoryUnderwaterAnimation;
	public AnimationClip teeterAnimation;
	public AnimationClip swimAnimation;
	public AnimationClip getupAnimation;
	public AnimationClip underwaterSwimAnimation;
	public AnimationClip ladderClimbAnimation;
	
	/// <summary>
	/// Set by UpdateSmoothedMovementDirection, DidJump and the death, hit and victory methods, and
	/// read by Update to choose the clip to cross-fade. The movement code only overwrites it while
	/// shouldMove is true, so death and victory states persist.
	/// </summary>
	private CharacterState _characterState;

	public float walkSpeed = 2.0f;
	public float trotSpeed = 4.0f;
	public float runSpeed = 6.0f;
	
	public float inAirControlAcceleration = 3.0f;
	
	public float jumpHeight = 0.5f;
	
	public float gravity = 20.0f;

	public float speedSmoothing = 10.0f;
	public float rotateSpeed = 500.0f;
	public float trotAfterSeconds = 3.0f;
	
	public bool canJump = true;

	/// <summary>
	/// ApplyJumping ignores presses for jumpRepeatTime seconds after a takeoff and only accepts a
	/// press less than jumpTimeout seconds old. IsGroundedWithTimeout tolerates losing ground
	/// contact for groundedTimeout seconds.
	/// </summary>
	private float jumpRepeatTime = 0.05f;
	private float jumpTimeout = 0.15f;
	private float groundedTimeout = 0.25f;
	
	public bool isInvincible = false;

	// The camera doesnt start following the target immediately but waits for a split second to avoid too much waggling.
	private float lockCameraTimer = 0.0f;

	// The current move direction in x-z
	private Vector3 moveDirection = Vector3.zero;
	// The current vertical speed
	private float verticalSpeed = 0.0f;
	// The current x-z move speed
	private float moveSpeed = 0.0f;

	// The last collision flags returned from controller.Move
	private CollisionFlags collisionFlags; 

	// Are we jumping? (Initiated with jump button and not grounded yet)
	private bool jumping = false;
	private bool jumpingReachedApex = false;

	// Are we moving backwards (This locks the camera to not do a 180 degree spin)
	private bool movingBack = false;
	// Is the user pressing any keys?
	private bool isMoving = false;
	// When did the user start walking (Used for going into trot after a while)
	private float walkTimeStart = 0.0f;
	// Last time the jump button was clicked down
	public float lastJumpButtonTime = -10.0f;
	// Last time we performed a jump
	private float lastJumpTime = -1.0f;
	
	
	/// <summary>
	/// False while dead, knocked down, climbing or after level completion. In that state horizontal
	/// input is zeroed, Jump ignores presses and _characterState is left alone, so a death or
	/// victory clip keeps playing.
	/// </summary>
	public bool shouldMove = true;
	// the height we jumped from
	private float lastJumpStartHeight = 0.0f;
	
	
	private Vector3 inAirVelocity = Vector3.zero;
	
	private float lastGroundedTime = 0.0f;
	
	
	public bool isControllable = true;
	
	public bool runningFwdButtonPressed = false;
	public bool runningBwdButtonPressed = false;
	
	public bool isUnderwater = false;
	
	private float initialCameraZoom;
	
	private UILabel scoreDistance;
	
	/// <summary>
	/// Set to Time.time by EnableInfinite; the distance label shows the seconds since then times
	/// 15.
	/// </summary>
	private float startTime = 0.1f;
	
	public bool infiniteMode = false;
	
	private bool ladderLock = false;
	private bool sittingAtTopOfLadder = false;
	
	/// <summary>
	/// -1, 0 or 1 for left, none or right at takeoff, stored by DidJump and used to damp turning
	/// back in mid-air.
	/// </summary>
	private int directionAtJumpBegin = -1;
	private float lastJumpIncreaseTime = 0.1f;
	private bool wasJumpingLastFrame = false;
	
	/// <summary>
	/// True once the jump pad is released. A press starts a jump only while this is true, so
	/// holding the pad can't retrigger jumps; while it is false, a held pad raises the jump height
	/// instead.
	/// </summary>
	private bool quitJumping = true;
	
	/// <summary>
	/// Time of the last direction change; for the half second after it the input ramps from 0.5
	/// toward 1.
	/// </summary>
	private float changeDirectionTime = 0.1f;
	
	/// <summary>
	/// -1, 0 or 1 as set by StartMovingLeft, StopMoving and StartMovingRight.
	/// </summary>
	private float runningSpeed;
	private bool isUsingKeyboard = false;
	private float xRotateTo;
	
	public bool isSpringJump = false;
	public int lastSpringJumpTime = 0;
	
	public int NumberOfLives = 4;
	public int numberOfFish = 0;
	
	public string deathReason = "Fatality!";
	
	private bool isDeathGUIDisplayed = false;
	
	private GameObject GUIMeter;
	private GameObject GUIPowerups;
	
	private AnimationClip tempIdle;
	private AnimationClip tempWalk;
	private AnimationClip tempRun;
	private AnimationClip tempTeeter;
	
	/// <summary>
	/// Land speeds saved by StartSwimming and restored by StopSwimming.
	/// </summary>
	private float tempWalkSpeed;
	private float tempRunSpeed;
	
	public bool isInWater = false;
	private int pushPower = 3;
	
	/// <summary>
	/// moveTouchPad is only looked up in EnableInfinite; jumpTouchPad is looked up in Awake and
	/// polled every frame.
	/// </summary>
	private EasyMobileJoystick moveTouchPad;
	private EasyMobileJoystick jumpTouchPad;
	
	/// <summary>
	/// Set when parented to certain moving platforms; Jump uses it to detach the character so it
	/// stops inheriting the platform's motion.
	/// </summary>
	private bool isOnMovingPlatform = false;
	
	public virtual void Awake ()
	{
		// Start facing the object's forward so moveDirection is not zero before the first input.
		moveDirection = transform.TransformDirection(Vector3.forward);
		
		// UpdateSmoothedMovementDirection polls this pad every frame, so the Joysticks/Jump object
		// must exist when Awake runs.
		jumpTouchPad = (EasyMobileJoystick) GameObject.Find("Joysticks/Jump").GetComponent("EasyMobileJoystick");
		
		_animation = (Animation) GetComponent(typeof(Animation));
		if (!_animation)
			Debug.Log("The character you would like to control doesn't have animations. Moving her might look weird.");

		// Any missing required clip sets _animation to null, and Update then skips all clip
		// selection while movement still works. The jump clip is only required when canJump is
		// set.
		if (!idleAnimation)
		{
			_animation = null;
			Debug.Log("No idle animation found. Turning off animations.");
		}

		if (!walkAnimation)
		{
			_animation = null;
			Debug.Log("No walk animation found. Turning off animations.");
		}

		if (!runAnimation)
		{
			_animation = null;
			Debug.Log("No run animation found. Turning off animations.");
		}

		if (!jumpPoseAnimation && canJump)
		{
			_animation = null;
			Debug.Log("No jump animation found and the character has canJump enabled. Turning off animations.");
		}
	}
	
	/// <summary>
	/// Coroutine keyed on direction. A "down" request while airborne only holds ladderLock for one
	/// second, so a climb can't start mid-jump; otherwise ladderLock rejects overlapping climbs.
	/// Going up tweens the character 3 units in one second, freezes the climb clip and sets
	/// sittingAtTopOfLadder, which makes Update wait for left or right input before stepping off.
	/// </summary>
	public virtual IEnumerator ClimbLadder (string direction)
	{
		if (jumping && direction == "down")
		{
			ladderLock = true;
			yield return new WaitForSeconds(1);
			ladderLock = false;
			yield break;
		}
		if (ladderLock)
		{
			yield break;
		}
		// The lock is taken before any clip swap, so a second call during the climb exits at the
		// check above instead of saving the already swapped clips as the normal ones.
		ladderLock = true;
		// Normal clip references and gravity are saved and restored at the end of the climb.
		AnimationClip normalidle = idleAnimation;
		AnimationClip normaljump = jumpPoseAnimation;
		float normalgravity = gravity;
		idleAnimation = ladderClimbAnimation;
		jumpPoseAnimation = ladderClimbAnimation;
		_animation[idleAnimation.name].speed = 1;
		_animation[jumpPoseAnimation.name].speed = 1;
		// Reduced gravity and zeroed rotation during the climb; shouldMove false stops input from
		// moving or jumping the character.
		gravity = 5;
		transform.localEulerAngles = Vector3.zero;
		shouldMove = false;
		if (direction == "down")
		{
			yield return new WaitForSeconds(1);
			ladderLock = false;
		}
		else
		{
			// verticalSpeed is zeroed so leftover fall speed doesn't fight the tween; the
			// one-second wait matches the tween length.
			verticalSpeed = 0;
			HOTween.To(transform, 1.0f, "localPosition", new Vector3(transform.localPosition.x, transform.localPosition.y + 3.0f, transform.localPosition.z));
			yield return new WaitForSeconds(1);
			sittingAtTopOfLadder = true;
			// Clip speed 0 holds the last climb pose while sitting at the top; stopSittingAtLadder
			// later sets the speed back to 1.
			_animation[idleAnimation.name].speed = 0;
			_animation[jumpPoseAnimation.name].speed = 0;
			ladderLock = false;
		}
		// Normal clips, gravity and movement are restored for both directions.
		idleAnimation = normalidle;
		jumpPoseAnimation = normaljump;
		gravity = normalgravity;
		shouldMove = true;
	}
	
	/// <summary>
	/// Switches to endless mode: the move joystick is disabled, the distance timer starts and the
	/// pad's x position is set to 0.5. scoreDistance has to be found here, because
	/// UpdateSmoothedMovementDirection writes to it every frame once infiniteMode is true.
	/// </summary>
	public virtual void EnableInfinite ()
	{
		if(GameObject.Find("Joysticks/Move") != null) GameObject.Find("Joysticks/Move").SendMessage("DisableControls");
		startTime = Time.time;
		moveTouchPad = (EasyMobileJoystick) GameObject.Find("Joysticks/Move").GetComponent("EasyMobileJoystick");
		moveTouchPad.position.x = 0.5f;
		scoreDistance = (UILabel) GameObject.Find("DistanceScore").GetComponent("UILabel");
		infiniteMode = true;
	}

	/// <summary>
	/// These three button hooks set runningSpeed; UpdateSmoothedMovementDirection turns it into
	/// direction flags and the input value v.
	/// </summary>
	public virtual void StartMovingLeft ()
	{
		runningSpeed = -1;
	}

	public virtual void StopMoving ()
	{
		runningSpeed = 0;
	}

	public virtual void StartMovingRight ()
	{
		runningSpeed = 1;
	}

	/// <summary>
	/// Per-frame input step, called first in Update. It handles the jump pad (start, hold to raise
	/// height, release), updates the distance label, and converts runningSpeed into a ramped
	/// horizontal input v. It also rotates the character to face 90 or 260 degrees and sets
	/// moveDirection, moveSpeed and _characterState for Update to apply.
	/// </summary>
	public virtual void UpdateSmoothedMovementDirection ()
	{
		Transform cameraTransform = Camera.main.transform;
		bool grounded = IsGrounded();

		// On release after a press, the next press may start a new jump. Underwater, releasing
		// sets verticalSpeed to sqrt(0) = 0, so the upward stroke stops at once.
		if(jumpTouchPad.IsFingerDown() == false && wasJumpingLastFrame)
		{
			quitJumping = true;
			wasJumpingLastFrame = false;
			if (isUnderwater)
			verticalSpeed = CalculateJumpVerticalSpeed(0);
		}
		
		// A press starts a jump only if the previous press was released and no jump is in
		// progress. Each new jump begins from height 1.4, which with gravity 20 gives
		// sqrt(2*1.4*20) ≈ 7.48 upward once ApplyJumping launches it.
		if (jumpTouchPad.IsFingerDown() && quitJumping == true)
		{
			wasJumpingLastFrame = true;
			if (jumping == false)
			{
				quitJumping = false;
				jumpHeight = 1.4f;
				jumpAnimationSpeed = 0.75f;
				Jump();
			}
		}
		
		if (jumpTouchPad.IsFingerDown())
		{
			if (isUnderwater)
			{
				// Underwater, holding the pad raises the target height by 0.02 about every 0.02 s
				// with no cap and recomputes verticalSpeed, giving a continuous rise. The
				// character pitches toward -50 degrees only while it has no horizontal input.
				if ((Time.time - lastJumpIncreaseTime) > 0.02f)
				{
					jumpHeight += 0.02f;
					jumpAnimationSpeed = 0.75f;
					verticalSpeed = CalculateJumpVerticalSpeed(jumpHeight);
					lastJumpIncreaseTime = Time.time;
				}
				xRotateTo = -30;		
				if ((runningSpeed == 0) && shouldMove)
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(new Vector3(-50, transform.rotation.eulerAngles.y, 0)), 6);
			}
			else
			{
				// On land, holding extends the jump: the height steps by 0.15 from 1.4 to 1.55,
				// 1.7 and 1.85, then stops because 1.85 exceeds 1.8. Each step resets
				// verticalSpeed to the full launch speed for the new height, not to the remaining
				// rise.
				if (jumping && quitJumping == false)
				{
					if ((Time.time - lastJumpIncreaseTime) > 0.02f && jumpHeight <= 1.8f)
					{
						jumpHeight += 0.15f;
						jumpAnimationSpeed += 0.1f;
						verticalSpeed = CalculateJumpVerticalSpeed(jumpHeight);
						lastJumpIncreaseTime = Time.time;
					}
				}
			}
		}
		
		else
		{
			xRotateTo = 0;
		}
		if (infiniteMode)
		{		
		// Seconds since EnableInfinite times 15, rounded to a whole number; 10 s shows 150 FT.
		scoreDistance.text = float.Parse(((Time.time - startTime)*15).ToString("f0")) + " FT";
		}
		// Forward vector relative to the camera along the x-z plane	
		Vector3 forward = cameraTransform.TransformDirection(Vector3.forward);
		// Zeroing x and y leaves forward on the z axis, so right lies along x and all horizontal
		// motion runs left-right for a side view.
		forward.y = 0;
		forward.x = 0;
		forward = forward.normalized;

		// Right vector relative to the camera
		// Always orthogonal to the forward vector
		Vector3 right = new Vector3(forward.z, 0, -forward.x);

		float v = 0;
		float h = 0;
		
		// A switch to a new nonzero runningSpeed sets the matching flag and restarts the ramp
		// timer; holding the same direction doesn't reset it.
		if (runningSpeed > 0 && runningFwdButtonPressed == false)
		{
			runningBwdButtonPressed = false;
			runningFwdButtonPressed = true;
			changeDirectionTime = Time.time;
		}
		
		if (runningSpeed < 0 && runningBwdButtonPressed == false)
		{
			runningFwdButtonPressed = false;
			runningBwdButtonPressed = true;
			changeDirectionTime = Time.time;
		}
		
		if (runningSpeed == 0)
		{
			runningFwdButtonPressed = false;
			runningBwdButtonPressed = false;
		}
		
		if (shouldMove == true)
		{
			if (runningBwdButtonPressed == true)
			{
				// Ramp example: 0.2 s after the change v is -0.5 - 0.2 = -0.7, and from 0.5 s on
				// it is -1.
				if (Time.time - changeDirectionTime < 0.5f)
				{
					v = -0.5f + (Time.time - changeDirectionTime) * -1;
				}
				else
					v = -1;
				// Underwater the character gets full speed at once, with the pitch taken from
				// xRotateTo. In the air, reverse input is weakened according to the takeoff
				// direction.
				if (isUnderwater)
				{
					transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(new Vector3(xRotateTo, 260, 0)), 5);
					v = -1;
				}
				else if (jumping && directionAtJumpBegin == 1 && isSpringJump == false)
				{
					// Reversing against a rightward takeoff: v = -1 gives -1/3.5 + 0.4 ≈ 0.11, so
					// the character keeps drifting the original way while turning slowly.
					v/=3.5f;
					v+=0.4f;
					transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(new Vector3(0, 260, 0)), 3);
				}
				else if (jumping && directionAtJumpBegin == 0 && isSpringJump == false)
				{
					// For a jump begun with no direction the input is halved; a spring jump keeps
					// two thirds of the input and turns faster.
					v/=2;
					transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(new Vector3(0, 260, 0)), 3);
				}
				else if (jumping && isSpringJump)
				{
					v/=1.5f;
					transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(new Vector3(0, 260, 0)), 10);
				}
				else
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(new Vector3(0, 260, 0)), 15);
			}
			if (runningFwdButtonPressed == true)
			{
				if (Time.time - changeDirectionTime < 0.5f)
				{
					// The forward ramp mirrors the backward one: 0.2 s gives 0.7, and 0.5 s or
					// more gives 1.
					v = 0.5f + (Time.time - changeDirectionTime);
				}
				else
					v = 1;
				if (isUnderwater)
				{
					transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(new Vector3(xRotateTo, 90, 0)), 5);
					v = 1;
				}
				else if (jumping && directionAtJumpBegin == -1 && isSpringJump == false)
				{
					// Reversing against a leftward takeoff: 1/3.5 - 0.4 ≈ -0.11, which keeps a
					// slight leftward drift.
					v/=3.5f;
					v+=-0.4f;
					transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(new Vector3(0, 90, 0)), 3);
				}
				else if (jumping && directionAtJumpBegin == 0 && isSpringJump == false)
				{
					v/=2;
					transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(new Vector3(0, 90, 0)), 3);
				}
				else if (jumping && isSpringJump)
				{
					v/=1.5f;
					transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(new Vector3(0, 90, 0)), 10);
				}
				else
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(new Vector3(0, 90, 0)), 15);
			}
		}
		else
		{
			v = 0;
		}
		if (v < -1)
		v = -1;
		if (v > 1)
		v = 1;
		if (h < -0.2f)
			movingBack = true;
		else
			movingBack = false;
		bool wasMoving = isMoving;
		// Each flip of isMoving counts as a start or stop. lockCameraTimer restarts at each flip
		// and otherwise grows by frame time; GetLockCameraTimer exposes it.
		isMoving = Mathf.Abs(v) > 0.1f || Mathf.Abs(h) > 0.1f;
		Vector3 movement = (v * right) + (h * forward);
		
		// Turn off camera locking
		lockCameraTimer += Time.deltaTime;
		if (isMoving != wasMoving)
		lockCameraTimer = 0.0f;

		moveDirection = movement.normalized;
		float curSmooth = speedSmoothing * Time.deltaTime;
		// Choose target speed
		// We want to support analog input but make sure you cant walk faster diagonally than just forward or sideways
		float targetSpeed = Mathf.Min(movement.magnitude, 1.0f);
		if (shouldMove)	
		_characterState = CharacterState.Idle;

		// Pick speed modifier
		if (Input.GetKey(KeyCode.LeftShift) | Input.GetKey(KeyCode.RightShift))
		{
			targetSpeed *= runSpeed;
			if (shouldMove) _characterState = CharacterState.Running;
		}
		else
		{
			targetSpeed *= walkSpeed;
			if (shouldMove)
			{
			// Without Shift, |v| over 0.35 is labelled Running for animation while the speed still
			// uses walkSpeed. For example, v = 0.7 gives a target of 0.7 * 2 = 1.4 but plays the
			// run clip.
			if (v > 0.35f || v < -0.35f)
				_characterState = CharacterState.Running;
			else
				_characterState = CharacterState.Walking;
			}
		}

		// Being airborne with a jump in progress overrides the ground states.
		if (grounded == false && jumping && shouldMove)
			_characterState = CharacterState.Jumping;

		// Smooth the speed based on the current target direction
		moveSpeed = Mathf.Lerp(moveSpeed, targetSpeed, curSmooth);

		// Reset walk time start when we slow down
		if (moveSpeed < walkSpeed * 0.3f)
			walkTimeStart = Time.time;
	}
	
	/// <summary>
	/// Consumes a press recorded by Jump. If no jump is in progress and the press is less than
	/// jumpTimeout (0.15 s) old, verticalSpeed gets the launch speed for jumpHeight and DidJump is
	/// sent. SendMessage also reaches this component's own DidJump, which sets jumping and clears
	/// lastJumpButtonTime, so the same press can't launch twice.
	/// </summary>
	public virtual void ApplyJumping ()
	{
		// Prevent jumping too fast after each other
		if (lastJumpTime + jumpRepeatTime > Time.time)
			return;
		
		if ((!jumping) && (canJump) && (Time.time < lastJumpButtonTime + jumpTimeout))
		{
			// Jump
			verticalSpeed = CalculateJumpVerticalSpeed(jumpHeight);
			SendMessage("DidJump", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Runs before ApplyJumping in Update, so zeroing the speed on the ground can't cancel a launch
	/// set in the same frame. The grounded state comes from the previous Move's collision flags.
	/// </summary>
	public virtual void ApplyGravity ()
	{
		if (isControllable)
		{
			// When we reach the apex of the jump we send out a message
			if (jumping && !jumpingReachedApex && verticalSpeed <= 0.0)
			{
				jumpingReachedApex = true;
				SendMessage("DidJumpReachApex", SendMessageOptions.DontRequireReceiver);
			}
		
			if (IsGrounded ())
				verticalSpeed = 0.0f;
			else
				verticalSpeed -= gravity * Time.deltaTime;
		}
	}
	
	/// <summary>
	/// From v² = 2gh: height 2 with gravity 20 gives sqrt(80) ≈ 8.94 upward, and height 0 gives 0.
	/// It uses the current gravity, which ClimbLadder temporarily lowers.
	/// </summary>
	public virtual float CalculateJumpVerticalSpeed (float targetJumpHeight)
	{
		// From the jump height and gravity we deduce the upwards speed 
		// for the character to reach at the apex.
		return Mathf.Sqrt(2 * targetJumpHeight * gravity);
	}

	/// <summary>
	/// Sets the jump height to springAmt and records the time truncated to whole seconds (12.9 s is
	/// stored as 12). Jump only records the press, so the launch happens the next time ApplyJumping
	/// runs.
	/// </summary>
	public virtual void SpringJump (int springAmt)
	{
		lastSpringJumpTime = (int) Time.time;
		isSpringJump = true;
		jumpHeight = springAmt;
		jumpAnimationSpeed = 0.5f;
		Jump();
	}
	
	/// <summary>
	/// Receiver of the DidJump message. It marks the jump as started, records takeoff time and
	/// height, and stores the takeoff direction from runningSpeed for the in-air steering damping.
	/// </summary>
	public virtual void DidJump ()
	{
		jumping = true;
		jumpingReachedApex = false;
		lastJumpTime = Time.time;
		lastJumpStartHeight = transform.position.y;
		// -10 puts the press outside jumpTimeout, so ApplyJumping won't launch again from it.
		lastJumpButtonTime = -10;
		
		if (runningSpeed < 0)
			directionAtJumpBegin = -1;
		else if (runningSpeed > 0)
			directionAtJumpBegin = 1;
		else
			directionAtJumpBegin = 0;
		if (shouldMove)
		_characterState = CharacterState.Jumping;
	}

	public virtual void MyFingerGestures_OnTap (int fingerIndex, Vector2 fingerPos)
	{
		Jump();
	}
	
	/// <summary>
	/// Only records the press time; ApplyJumping does the actual launch within jumpTimeout, and
	/// presses are ignored while shouldMove is false. Leaving a moving platform clears the parent
	/// so the character no longer rides it.
	/// </summary>
	public virtual void Jump ()
	{
		if (shouldMove)
		{
			lastJumpButtonTime = Time.time;
			if (isOnMovingPlatform)
			{
				transform.parent = null;
				isOnMovingPlatform = false;
				Debug.Log("Off moving platform");
			}
		}
	}

	/// <summary>
	/// Increments lives and mirrors the count to the HealthMeter label.
	/// </summary>
	public virtual void AddBonusLife ()
	{
		UILabel healthMeterText;
		NumberOfLives++;
		healthMeterText = (UILabel) GameObject.Find("HealthMeter").GetComponent("UILabel");
		healthMeterText.text = NumberOfLives.ToString();
	}

	/// <summary>
	/// Increments the bait count, stores it under the Inventory_SharkBait preference, updates the
	/// label and puts the ThrowFish object back at y = 104.
	/// </summary>
	public virtual void AddFish ()
	{
		numberOfFish++;
		PlayerPrefs.SetInt("Inventory_SharkBait", numberOfFish);
		UILabel throwFishText;
		throwFishText = (UILabel) GameObject.Find("ThrowFishNumber").GetComponent("UILabel");
		throwFishText.text = numberOfFish.ToString();
		int resetHeight = 104;
		Vector3 localPosition = GameObject.Find("ThrowFish").transform.localPosition;
		localPosition.y = resetHeight;
		GameObject.Find("ThrowFish").transform.localPosition = localPosition;
	}

	/// <summary>
	/// With no bait left, opens a dialog and the powerups screen; otherwise sends ThrowFish to the
	/// Init object.
	/// </summary>
	public virtual void DropFish ()
	{
		if (numberOfFish <= 0)
		{
			GameObject dialogGUI;
			dialogGUI = GameObject.Find("DialogGUI");
			dialogGUI.SendMessage("ShowDialog");
			dialogGUI.SendMessage("SetDialogTitle", "No more bait!");
			dialogGUI.SendMessage("SetDialogBody", "Here you can buy more powerups and\n purchase additional crowns.");
			GameObject.Find("Powerups").SendMessage("OnClick");
		}
		else
		GameObject.Find("Init").SendMessage("ThrowFish");
	}

	/// <summary>
	/// Decrements and stores the count; at zero or below, the label is blanked instead of showing a
	/// number.
	/// </summary>
	public virtual void RemoveFish ()
	{
		UILabel throwFishText;
		numberOfFish--;
		PlayerPrefs.SetInt("Inventory_SharkBait", numberOfFish);
		throwFishText = (UILabel) GameObject.Find("ThrowFishNumber").GetComponent("UILabel");
		throwFishText.text = numberOfFish.ToString();
		if (numberOfFish <= 0)
		throwFishText.text = string.Empty;
		else
		{
			int resetHeight = 104;
			Vector3 localPosition = GameObject.Find("ThrowFish").transform.localPosition;
			localPosition.y = resetHeight;
			GameObject.Find("ThrowFish").transform.localPosition = localPosition;
		}
	}

	/// <summary>
	/// Unless invincible, flashes the screen and subtracts severity from lives, floored at 0. For
	/// example, 4 lives hit for 3 leaves 1, which starts the heart animation and sends AlmostDead.
	/// Reaching 0 here only updates the label.
	/// </summary>
	public virtual void Injury (int severity)
	{
		if (isInvincible)
		return;
		GameObject.Find("GUIController").SendMessage("FlashWhenHit");
		UILabel healthMeterText;
		NumberOfLives -= severity;
		if (NumberOfLives < 0)
		NumberOfLives = 0;
		if (NumberOfLives == 1)
		{
			GameObject.Find("HeartIcon").animation.Play();
			GameObject.Find("GUIController").SendMessage("AlmostDead");
		}
		else if (GameObject.Find("HeartIcon") != null)
		GameObject.Find("HeartIcon").animation.Stop();
		if (GameObject.Find("HealthMeter") != null)
		{
			healthMeterText = (UILabel) GameObject.Find("HealthMeter").GetComponent("UILabel");
			healthMeterText.text = NumberOfLives.ToString();
		}
	}

	/// <summary>
	/// Linear scan over objects tagged Teeter using squared distance, which ranks the same as
	/// distance without a square root. Returns null when none exist, and on ties keeps the first
	/// one found.
	/// </summary>
	public virtual Transform GetNearestTeeter ()
	{

		float minDistanceSqr = Mathf.Infinity;
		GameObject[] gos = GameObject.FindGameObjectsWithTag("Teeter");
		Transform nearestTeeter = null;
		foreach (GameObject go in gos)
		{
			Vector3 diff = go.transform.position - transform.position;
			float distSqr = diff.sqrMagnitude;
			if (distSqr < minDistanceSqr)
			{
				nearestTeeter = go.transform;
				minDistanceSqr = distSqr;
			}
		}
		return nearestTeeter;
	}

	/// <summary>
	/// Continue after death. It restores movement and, for water deaths or the listed death
	/// reasons, moves the Player-tagged object to the nearest Teeter point in the teeter pose. It
	/// then grants temporary invincibility, resets camera zoom, pitch 6.5 and follow, slides the
	/// death GUI to y = -3000, re-enables the jump pad and HUD panels, and resets lives to 4.
	/// </summary>
	public virtual void Rebirth ()
	{
		shouldMove = true;
		_characterState = CharacterState.Idle;
		UILabel healthMeterText;
		if (isInWater || deathReason == "Into the \nabyss" || deathReason == "Foxhole!" || deathReason == "Slash!" || deathReason == "Grim Outlook!")
		{
			Transform nearestTeeter = GetNearestTeeter();
			GameObject.FindGameObjectWithTag("Player").transform.position = nearestTeeter.position;
			StartTeetering();
		}
		GameObject.Find("PowerupManager").SendMessage("InitTemporaryInvincible");
		GameObject.Find("Main Camera").audio.Play();
		Vector3 cameraPosition = GameObject.Find("Main Camera").transform.localPosition;
		cameraPosition.z = initialCameraZoom;
		GameObject.Find("Main Camera").transform.localPosition = cameraPosition;
		Vector3 cameraAngles = GameObject.Find("Main Camera").transform.localEulerAngles;
		cameraAngles.x = 6.5f;
		GameObject.Find("Main Camera").transform.localEulerAngles = cameraAngles;
		((SmoothFollow2D) GameObject.Find("Main Camera").GetComponent(typeof(SmoothFollow2D))).enabled = true;
		if (GoogleAnalytics.instance)
		GoogleAnalytics.instance.LogScreen(Application.loadedLevelName + " - Used Continue");
		HOTween.To(GameObject.Find("DeathGUI").transform, 0.5f, "localPosition", new Vector3(0, -3000, 0));
		isDeathGUIDisplayed = false;
		if (GameObject.Find("Joysticks/Jump") != null) GameObject.Find("Joysticks/Jump").SendMessage("EnableControls");
		// HUD panels are found once by path and cached in GUIMeter and GUIPowerups, which
		// LoadDeathGUI and BuyMoreContinues share.
		if (GUIMeter != null)
		GUIMeter.SetActive(true);
		else
		{
			GUIMeter = GameObject.Find("LevelGUI/Camera/Anchor/Panel/Meter");
			GUIMeter.SetActive(true);
		}
		if (GUIPowerups != null)
		GUIPowerups.SetActive(true);
		else
		{
			GUIPowerups = GameObject.Find("LevelGUI/Camera/Anchor/Panel/Powerups");
			GUIPowerups.SetActive(true);
		}
		NumberOfLives = 4;
		if (GameObject.Find("HeartIcon") != null)
		GameObject.Find("HeartIcon").animation.Stop();
		GameObject.Find("GUIController").SendMessage("Healed");
		if (GameObject.Find("HealthMeter") != null)
		{
			healthMeterText = (UILabel) GameObject.Find("HealthMeter").GetComponent("UILabel");
			healthMeterText.text = NumberOfLives.ToString();
		}
	}

	/// <summary>
	/// Shows the powerups panel and asks it to open the continue purchase.
	/// </summary>
	public virtual void BuyMoreContinues ()
	{
		if (GUIPowerups != null)
		GUIPowerups.SetActive(true);
		else
		{
			GUIPowerups = GameObject.Find("LevelGUI/Camera/Anchor/Panel/Powerups");
			GUIPowerups.SetActive(true);
		}
		GUIPowerups.SendMessage("BuyContinues");
	}

	/// <summary>
	/// Refreshes the continue-count label from ContinuesLeft, showing 10 when that preference was
	/// never saved.
	/// </summary>
	public virtual void UpdateDeathGUI ()
	{
		UILabel continueBadgeText;
		continueBadgeText = (UILabel) GameObject.Find("Continue_Badge").GetComponent("UILabel");
		continueBadgeText.text = PlayerPrefs.GetInt("ContinuesLeft", 10).ToString();
	}

	/// <summary>
	/// Subscribes while enabled and unsubscribes in OnDisable, so a disabled or destroyed
	/// controller isn't called by the static event.
	/// </summary>
	public virtual void OnEnable ()
	{
		AdMobAndroidManager.interstitialReceivedAdEvent += interstitialReceivedAdEvent;

	}

	public virtual void OnDisable ()
	{
		AdMobAndroidManager.interstitialReceivedAdEvent -= interstitialReceivedAdEvent;
	}

	/// <summary>
	/// An interstitial requested in LoadDeathGUI is shown as soon as it arrives.
	/// </summary>
	public virtual void interstitialReceivedAdEvent ()
	{
		Debug.Log("interstitialReceivedAdEvent");
		AdMobAndroid.displayInterstital();
	}

	/// <summary>
	/// Started by the PlayerDie methods, which set shouldMove false right after StartCoroutine. The
	/// first check runs before that, so the coroutine proceeds once, while a later death call exits
	/// at once. It stops the music, plays the death sound, tweens the camera, waits 0.75 s, fills
	/// the labels, hides the HUD and slides the death GUI to the origin.
	/// </summary>
	public virtual IEnumerator LoadDeathGUI ()
	{
		if (!shouldMove)
		yield break;
		UILabel deathReasonText;
		UILabel continueBadgeText;
		GameObject.Find("Main Camera").audio.Stop();
		GameObject.Find("LevelGUI/Camera/Anchor/Panel/DeathGUI").audio.Play();
		// These two reasons tilt the camera to 15.5 degrees; all others pull it back to z = -5.
		if (deathReason == "Into the \nabyss" || deathReason == "Foxhole!")
		HOTween.To(GameObject.Find("Main Camera").transform, 0.5f, "localEulerAngles", new Vector3(15.5f, GameObject.Find("Main Camera").transform.localEulerAngles.y, GameObject.Find("Main Camera").transform.localEulerAngles.z));
		else
		HOTween.To(GameObject.Find("Main Camera").transform, 0.5f, "localPosition", new Vector3(GameObject.Find("Main Camera").transform.localPosition.x, GameObject.Find("Main Camera").transform.localPosition.y, -5));
		// Unless ads were removed, every 10th death requests an interstitial and resets the
		// counter.
		if (PlayerPrefs.GetString("HasRemovedAds", "false") == "false")
		{
			PlayerPrefs.SetInt("deathsSinceInterstitial", PlayerPrefs.GetInt("deathsSinceInterstitial", 0) + 1);
			if (PlayerPrefs.GetInt("deathsSinceInterstitial", 0) >= 10)
			{
				AdMobAndroid.requestInterstital("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
				PlayerPrefs.SetInt("deathsSinceInterstitial", 0);
			}
		}
		yield return new WaitForSeconds(0.75f);
		deathReasonText = (UILabel) GameObject.Find("Death_Reason").GetComponent("UILabel");
		deathReasonText.text = deathReason.ToUpper();
		continueBadgeText = (UILabel) GameObject.Find("Continue_Badge").GetComponent("UILabel");
		continueBadgeText.text = PlayerPrefs.GetInt("ContinuesLeft", 10).ToString();
		if (PlayerPrefs.GetString("HasRemovedAds", "false") == "false")
		{
			AdMobAndroid.init("YOUR_ADMOB_PUBLISHER_ID");
			AdMobAndroid.createBanner(AdMobAndroidAd.phone320x50, AdMobAdPlacement.BottomCenter);
		}
		// Per-victory and lifetime death counters kept in PlayerPrefs.
		PlayerPrefs.SetInt("DeathsSinceVictory", PlayerPrefs.GetInt("DeathsSinceVictory", 0) + 1);
		PlayerPrefs.SetInt("TotalDeaths", PlayerPrefs.GetInt("TotalDeaths", 0) + 1);
		if (GUIMeter != null)
		GUIMeter.SetActive(false);
		else
		{
			GUIMeter = GameObject.Find("LevelGUI/Camera/Anchor/Panel/Meter");
			GUIMeter.SetActive(false);
		}
		if (GUIPowerups != null)
		GUIPowerups.SetActive(false);
		else
		{
			GUIPowerups = GameObject.Find("LevelGUI/Camera/Anchor/Panel/Powerups");
			GUIPowerups.SetActive(false);
		}
		if (GoogleAnalytics.instance)
		GoogleAnalytics.instance.LogScreen(Application.loadedLevelName + " - Death");
		HOTween.To(GameObject.Find("DeathGUI").transform, 0.5f, "localPosition", new Vector3(0, 0, 0));
		// Lets Escape return to level selection from Update.
		isDeathGUIDisplayed = true;
		GameObject.Find("Death_Grimmy").animation.Play("idle2");
		if (GameObject.Find("Joysticks/Jump") != null) GameObject.Find("Joysticks/Jump").SendMessage("DisableControls");
	}

	/// <summary>
	/// Knockdown without the death screen: the death clip plays for 1 s, then, if lives remain, a
	/// get-up clip plays for 1.5 s before control returns. Lives are checked again after the
	/// get-up, so control stays off if they reached 0 in the meantime.
	/// </summary>
	public virtual IEnumerator PlayerHitByCar ()
	{
		if (isInvincible)
		yield break;
		shouldMove = false;
		_characterState = CharacterState.Death3;
		yield return new WaitForSeconds(1);
		if (NumberOfLives > 0)
		{
			gameObject.collider.isTrigger = false;
			_characterState = CharacterState.GetUp;
			yield return new WaitForSeconds(1.5f);
			if (NumberOfLives > 0)
			shouldMove = true;
		}
	}

	/// <summary>
	/// The die methods differ only in the clip they set and, here, a fixed facing of 200 degrees;
	/// each does nothing while invincible.
	/// </summary>
	public virtual void PlayerDie1 ()
	{
		if (isInvincible)
		return;
		transform.rotation = Quaternion.Euler(0, 200, 0);
		StartCoroutine(LoadDeathGUI());
		shouldMove = false;
		_characterState = CharacterState.Death3;
	}

	public virtual void PlayerDie2 ()
	{
		if (isInvincible)
		return;
		StartCoroutine(LoadDeathGUI());
		shouldMove = false;
		_characterState = CharacterState.Death2;
	}

	public virtual void PlayerDie3 ()
	{
		if (isInvincible)
		return;
		StartCoroutine(LoadDeathGUI());
		shouldMove = false;
		_characterState = CharacterState.Death3;
	}

	public virtual void PlayerDieSmash ()
	{
		if (isInvincible)
		return;
		StartCoroutine(LoadDeathGUI());
		shouldMove = false;
		_characterState = CharacterState.Death3;
	}

	public virtual void PlayerDieDrown ()
	{
		if (isInvincible)
		return;
		StartCoroutine(LoadDeathGUI());
		shouldMove = false;
		_characterState = CharacterState.Death4;
	}

	/// <summary>
	/// Stops control and parses the level number from the scene name with "Level" removed (Level40
	/// gives 40); a name that isn't numeric makes float.Parse throw. For levels 37 to 44 the player
	/// is placed 3 units back and 1.5 left of the LevelCompleteCamera object, facing 130 degrees,
	/// with the CharacterController disabled.
	/// </summary>
	public virtual void LevelComplete ()
	{
		shouldMove = false;
		string levelName = Application.loadedLevelName.Replace("Level", string.Empty);
		float levelNumber = float.Parse(levelName);
		GameObject cameraTarget;
		if (levelNumber > 36 && levelNumber < 45)
		{
			cameraTarget = GameObject.Find("LevelCompleteCamera");
			transform.rotation = Quaternion.identity;
			Vector3 localEulerAngles = cameraTarget.transform.localEulerAngles;
			localEulerAngles.x = 0;
			cameraTarget.transform.localEulerAngles = localEulerAngles;
			transform.position = cameraTarget.transform.position;
			Vector3 position = transform.position;
			position.z = transform.position.z - 3;
			transform.position = position;
			position = transform.position;
			position.x = transform.position.x - 1.5f;
			transform.position = position;
			Vector3 playerAngles = transform.localEulerAngles;
			playerAngles.y = 130;
			transform.localEulerAngles = playerAngles;
			((CharacterController) GetComponent(typeof(CharacterController))).enabled = false;
		}
		// Random.Range with ints excludes the maximum, so randArea is 1 or 2 and picks Victory1 or
		// Victory2 evenly. Underwater always plays the swimming wave clip as Victory1.
		int randArea = Random.Range(1, 3);
		if (isUnderwater)
		{
			victory1Animation = animation["swimmingVictoryWave"].clip;
			_characterState = CharacterState.Victory1;
		}
		else if (randArea == 1)
		{
			_characterState = CharacterState.Victory1;
		}
		else
		_characterState = CharacterState.Victory2;
	}

	/// <summary>
	/// Saves the land speeds only on the first entry, so repeated calls while in water don't
	/// overwrite them with 5. It then swaps every movement clip for the struggle clip and sets all
	/// speeds to 5.
	/// </summary>
	public virtual void StartSwimming ()
	{
		if (!isInWater)
		{
			tempWalkSpeed = walkSpeed;
			tempRunSpeed = runSpeed;
		}
		isInWater = true;
		idleAnimation = animation["swim_struggle"].clip;
		runAnimation = animation["swim_struggle"].clip;
		walkAnimation = animation["swim_struggle"].clip;
		walkSpeed = 5;
		trotSpeed = 5;
		runSpeed = 5;
	}

	/// <summary>
	/// Restores the land clips and saved speeds and sends achievement A2 to LevelComplete.
	/// </summary>
	public virtual void StopSwimming ()
	{
		isInWater = false;
		idleAnimation = animation["idle"].clip;
		runAnimation = animation["run"].clip;
		walkAnimation = animation["walk"].clip;
		walkSpeed = tempWalkSpeed;
		trotSpeed = tempRunSpeed;
		runSpeed = tempRunSpeed;
		GameObject.Find("LevelComplete").SendMessage("addAchievement", "A2");
	}

	/// <summary>
	/// Teeter replaces idle only when not underwater and not swimming, so the swim clip isn't
	/// overridden.
	/// </summary>
	public virtual void StartTeetering ()
	{
		if (isUnderwater)
		return;
		if (idleAnimation != animation["swim_struggle"].clip)
		idleAnimation = animation["teeter"].clip;
	}

	public virtual void StopTeetering ()
	{
		if (isUnderwater)
		return;
		if (idleAnimation != animation["swim_struggle"].clip)
		idleAnimation = animation["idle"].clip;
	}

	/// <summary>
	/// Runs when stepping off the ladder top. For 0.3 s it uses idle for the jump and run clips
	/// while the step-off tween plays and unfreezes the clip speeds left at 0 by ClimbLadder, then
	/// restores the jump and run clips.
	/// </summary>
	public virtual IEnumerator stopSittingAtLadder ()
	{
		idleAnimation = animation["idle"].clip;
		jumpPoseAnimation = animation["idle"].clip;
		runAnimation = animation["idle"].clip;
		_animation.CrossFade(idleAnimation.name);
		_animation[idleAnimation.name].speed = 1;
		_animation[jumpPoseAnimation.name].speed = 1;
		yield return new WaitForSeconds(0.3f);
		jumpPoseAnimation = animation["jump"].clip;
		runAnimation = animation["run"].clip;
	}

	
	/// <summary>
	/// Frame order matters: input comes first, then gravity before jumping, then one Move with the
	/// combined velocity. The collision flags from that Move feed IsGrounded for animation, landing
	/// and the next frame.
	/// </summary>
	public virtual void Update ()
	{
		if (!isControllable)
		{
			// kill all inputs if not controllable.
			Input.ResetInputAxes();
		}
		// Keeps the character on the z = 0 plane.
		Vector3 position = gameObject.transform.position;
		position.z = 0;
		gameObject.transform.position = position;
		UpdateSmoothedMovementDirection();
		// At the ladder top the frame stops here until left or right is pressed; then a 0.3 s
		// tween steps 1.5 units that way and 1 unit up.
		if (sittingAtTopOfLadder)
		{
			if (runningFwdButtonPressed || runningBwdButtonPressed)
			{
				shouldMove = false;
				if (runningFwdButtonPressed)
				HOTween.To(transform, 0.3f, "localPosition", new Vector3(transform.localPosition.x + 1.5f, transform.localPosition.y + 1, transform.localPosition.z));
				if (runningBwdButtonPressed)
				HOTween.To(transform, 0.3f, "localPosition", new Vector3(transform.localPosition.x - 1.5f, transform.localPosition.y + 1, transform.localPosition.z));
				StartCoroutine(stopSittingAtLadder());
				sittingAtTopOfLadder = false;
				shouldMove = true;
			}
			else
			return;
		}
		// ApplyJumping will set the jump speed to the
		// corresponding jump speed if grounded and the jump button is pressed.
		// Itll also send a message in this case;
		// "DidJump"
		ApplyGravity();
		ApplyJumping();
		
		// Calculate actual motion
		Vector3 movement = (moveDirection * moveSpeed) + (new Vector3(0, verticalSpeed, 0)) + inAirVelocity;
		movement *= Time.deltaTime;
		
		// Move the controller
		CharacterController controller = (CharacterController) GetComponent(typeof(CharacterController));
		collisionFlags = controller.Move(movement);
		if (_animation)
		{
			// Death, get-up and victory states play their clip regardless of motion.
			if (_characterState == CharacterState.Death1 || _characterState == CharacterState.Death2 || _characterState == CharacterState.Death3 || _characterState == CharacterState.Death4 || _characterState == CharacterState.GetUp || _characterState == CharacterState.Victory1 || _characterState == CharacterState.Victory2 || _characterState == CharacterState.Victory3)
			{
				if (_characterState == CharacterState.Death1)
				_animation.CrossFade(death1Animation.name);
				if (_characterState == CharacterState.Death2)
				_animation.CrossFade(death2Animation.name);
				if (_characterState == CharacterState.Death3)
				_animation.CrossFade(death3Animation.name);
				if (_characterState == CharacterState.Death4)
				_animation.CrossFade(death4Animation.name);
				if (_characterState == CharacterState.GetUp)
				_animation.CrossFade(getupAnimation.name);
				if (_characterState == CharacterState.Victory1)
				_animation.CrossFade(victory1Animation.name);
				if (_characterState == CharacterState.Victory2)
				_animation.CrossFade(victory2Animation.name);
				if (_characterState == CharacterState.Victory3)
				_animation.CrossFade(victory3Animation.name);
			}
			else if (_characterState == CharacterState.Jumping)
			{
				// In the air the jump clip loops at jumpAnimationSpeed, which the hold logic
				// raises by 0.1 per step; on the ground it is rewound for the next jump.
				if (!IsGrounded())
				{
					_animation[jumpPoseAnimation.name].speed = jumpAnimationSpeed;
					_animation[jumpPoseAnimation.name].wrapMode = WrapMode.Loop;
					_animation.CrossFade(jumpPoseAnimation.name);
				}
				else
				{
					_animation[jumpPoseAnimation.name].time = 0.0f;
				}
			}
			else if (!IsGroundedWithTimeout() && !jumping)
			{
				_animation.CrossFade(jumpPoseAnimation.name);
				canJump = false;
			}
			else
			{
				canJump = true;
				// Below about 0.32 units/s (0.1 squared), idle plays; otherwise the clip speed
				// follows the actual velocity, capped by the state's max animation speed.
				if (controller.velocity.sqrMagnitude < 0.1f)
				{
					_animation.CrossFade(idleAnimation.name);
				}
				else
				{
					if (_characterState == CharacterState.Running)
					{
						_animation[runAnimation.name].speed = Mathf.Clamp(controller.velocity.magnitude, 0.0f, runMaxAnimationSpeed);
						_animation.CrossFade(runAnimation.name);
					}
					else if (_characterState == CharacterState.Trotting)
					{
						_animation[walkAnimation.name].speed = Mathf.Clamp(controller.velocity.magnitude, 0.0f, trotMaxAnimationSpeed);
						_animation.CrossFade(walkAnimation.name);
					}
					else if (_characterState == CharacterState.Walking)
					{
						_animation[walkAnimation.name].speed = Mathf.Clamp(controller.velocity.magnitude, 0.0f, walkMaxAnimationSpeed);
						_animation.CrossFade(walkAnimation.name);
					}
				}
			}
		}

		
		// We are in jump mode but just became grounded
		if (IsGrounded())
		{
			// Grounded frames refresh lastGroundedTime, which IsGroundedWithTimeout compares
			// against, and clear inAirVelocity.
			lastGroundedTime = Time.time;
			inAirVelocity = Vector3.zero;
			if (jumping)
			{
				jumping = false;
				SendMessage("DidLand", SendMessageOptions.DontRequireReceiver);
				
				// Spring settings stay for landings within a second of the spring, then height 2
				// and animation speed 1.25 are restored. For example, a spring at 12.9 s is stored
				// as 12, and a landing at 13.1 s gives 1.1 and resets.
				if (isSpringJump && (Time.time - lastSpringJumpTime > 1))
				{
					isSpringJump = false;
					jumpHeight = 2;
					jumpAnimationSpeed = 1.25f;
				}
			}
		}
		if (Input.GetKeyDown(KeyCode.Escape) && isDeathGUIDisplayed == true)
		{
			GameObject.Find("LevelComplete").SendMessage("GoToLevelSelection");
		}
		// Keyboard shortcut for DropFish.
		if (Input.GetKeyDown(KeyCode.B))
		{
			DropFish();
		}
	}
	
	/// <summary>
	/// Parents the character to a MovingPlatform it touches so it rides along, and clears the
	/// parent on touching anything else. Only platforms whose clip is named 3 or 1 set
	/// isOnMovingPlatform. Non-kinematic rigidbodies are then pushed sideways at pushPower, except
	/// enemies, objects named NoPush and bodies hit while moving up or landing on them.
	/// </summary>
	public virtual void OnControllerColliderHit (ControllerColliderHit hit)
	{
		if (hit.gameObject.tag == "MovingPlatform")
		{
			if (transform.parent != hit.gameObject.transform)
			{
				transform.parent = hit.gameObject.transform;
				if (hit.gameObject.animation)
				{
					if (hit.gameObject.animation.clip.name == "3" || hit.gameObject.animation.clip.name == "1")
					isOnMovingPlatform = true;
				}
			}
		}
		else if (transform.parent != null)
		{
			transform.parent = null;
			isOnMovingPlatform = false;
		}
		// moveDirection.y above 0.01 means moving up into the body, and below -0.3 means mostly
		// landing on it; neither case pushes.
		if (hit.moveDirection.y > 0.01f)
		return;
		Rigidbody body = hit.collider.attachedRigidbody;
		if (body == null || body.isKinematic)
		return;
		if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Enemy"))
		return;
		if (hit.collider.gameObject.name == "NoPush")
		return;
		if (hit.moveDirection.y < -0.3f)
		return;
		Vector3 pushDir;
		// Only the horizontal part of the move direction is used; a straight rightward hit gives
		// velocity (3, 0, 0).
		pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);
		body.velocity = pushDir * pushPower;
	}
	
	public virtual float GetSpeed ()
	{
		return moveSpeed;
	}
	
	public virtual bool IsJumping ()
	{
		return jumping;
	}
	
	/// <summary>
	/// Reads the flags from the last controller.Move, so it reflects the previous Move call rather
	/// than a fresh probe.
	/// </summary>
	public virtual bool IsGrounded ()
	{
		return (collisionFlags & CollisionFlags.Below) != 0;
	}
	
	public virtual Vector3 GetDirection ()
	{
		return moveDirection;
	}
	
	public virtual bool IsMovingBackwards ()
	{
		return movingBack;
	}
	
	public virtual float GetLockCameraTimer ()
	{
		return lockCameraTimer;
	}
	
	/// <summary>
	/// Reads the raw input axes rather than the isMoving field; for example, 0.3 vertical plus 0.3
	/// horizontal sums to 0.6 and counts as moving.
	/// </summary>
	public virtual bool IsMoving ()
	{
		return Mathf.Abs(Input.GetAxisRaw("Vertical")) + Mathf.Abs(Input.GetAxisRaw("Horizontal")) > 0.5f;
	}
	
	public virtual bool HasJumpReachedApex ()
	{
		return jumpingReachedApex;
	}
	
	/// <summary>
	/// True for 0.25 s after the last grounded frame.
	/// </summary>
	public virtual bool IsGroundedWithTimeout ()
	{
		return lastGroundedTime + groundedTimeout > Time.time;
	}
	
	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor; this tags the object
	/// Player, which Rebirth looks up by tag.
	/// </summary>
	public virtual void Reset ()
	{
		gameObject.tag = "Player";
	}
}
