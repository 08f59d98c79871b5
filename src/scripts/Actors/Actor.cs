/*
 * Start fills in missing parts, hooks the animation's label-end listener and queues Idle, which
 * the first Update enters. Each Update then either performs a pending state change or runs the
 * current state's Execute, and afterwards keeps z inside the camera's depth band. Move input is
 * stored already scaled by the run and walk factors and copied into the motor's input, so changing
 * those factors rescales it. On the server, TakeDamage moves the actor into Damaged or Die. The
 * motor's events and the ends of animation labels drive the state changes for Land, Throw and
 * Damaged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Base of everything that walks, jumps, fights and takes damage (players, rides, enemies).
// States are strings: SetNextState(name) makes the next Update leave the current state and enter the next one,
// calling On<State>Exit / On<State>Enter, and On<State>Execute every Update while it stays (methods found by name,
// the most derived first, private ones included). "Default" picks Idle, Walk, Run, Fall or RunFall.
// The CharacterMotor sends OnJump, OnFall and OnLand when the grounded state changes.
public class Actor : InteractableObject
{
	/// <summary>
	/// Indexed by meleeBoxId; when it is left empty in the Inspector, FindParts fills it from the
	/// children.
	/// </summary>
	public MeleeBox[] meleeBox;
	public Range rangeWeapon;
	public AnimationController swfAnimation;
	public CharacterMotor motor;
	public CharacterController actor;
	public BodyBox bodyBox;
	public CameraController cam;

	/// <summary>
	/// Divisor of GetHealthPercent; Start raises it to healthPoint when it is zero or less, or
	/// below healthPoint.
	/// </summary>
	public float maxHealthPoint = 100.0f;
	/// <summary>
	/// Half-width of the allowed z band around cam.zCenterPos; 0 or less turns the clamp off. E.g.
	/// center 5, limit 2 keeps z within 3..7.
	/// </summary>
	public float depthMoveLimit = 0.0f;
	public bool ZaxisMovement = true;
	public float dieWaitTime = 3.0f;
	/// <summary>
	/// ShakeRoutine jitters x by up to ±shakeAmount and y by up to half of that.
	/// </summary>
	public float shakeAmount = 0.3f;

	public AudioClip sfxJump;
	public AudioClip sfxRoll;
	public AudioClip sfxDash;
	public AudioClip sfxAirDash;
	public AudioClip sfxLand;

	[HideInInspector] public uint meleeBoxId = 0;
	[HideInInspector] public bool isDead = false;
	[HideInInspector] public bool isDamaged = false;
	[HideInInspector] public bool isInvincible = false;
	[HideInInspector] public bool isEventControlled = false;
	[HideInInspector] public bool isSupporterLane = false;
	[HideInInspector] public bool isRunning = false;
	[HideInInspector] public bool isJumping = false;
	[HideInInspector] public bool isBouncing = false;
	[HideInInspector] public bool isFlipped = false;
	[HideInInspector] public bool noTurning = false;
	[HideInInspector] public bool disableFlip = false;
	[HideInInspector] public bool disableMove = false;
	[HideInInspector] public bool disableJump = false;
	[HideInInspector] public bool disableAttack = false;
	[HideInInspector] public bool disableRunning = false;

	/// <summary>
	/// An empty currentState means no state has been entered yet; an empty nextState means no
	/// change is pending.
	/// </summary>
	[HideInInspector] public string currentState = string.Empty;
	[HideInInspector] public string nextState = string.Empty;
	[HideInInspector] public string previousState = string.Empty;

	[HideInInspector] public Vector3 currentMoveDirection = Vector3.zero;
	/// <summary>
	/// Multiplied by 2 while running (GetSpeedFactor) to scale the stored move direction.
	/// </summary>
	[HideInInspector] public float walkSpeedFactor = 1.0f;
	[HideInInspector] public int _damageSource = -1;
	[HideInInspector] public int _damageSkillLevel = 0;

	[HideInInspector] public Weapon weaponEquipped;
	[HideInInspector] public Weapon weaponDetected;
	[HideInInspector] public Actor grabbedActor;

	/// <summary>
	/// Time.time of the last ChangeState; Jump, Damaged and MeleeAttack measure their time in the
	/// state from it.
	/// </summary>
	private float stateEnterTime = 0.0f;

	private bool disableMotorControl = false;
	private bool animationListenerAdded = false;
	private bool started = false;
	private bool meleeAttackSeen = false;
	private bool isShaking = false;
	private Vector3 shakeOrigin;
	/// <summary>
	/// The running DamageRecover routine, kept so a new hit can stop it before starting its own.
	/// </summary>
	private IEnumerator damageRecover;

	/// <summary>
	/// Shared by all actors and keyed by "FullTypeName:MethodName"; misses are stored as null too,
	/// so each type and name goes through reflection once.
	/// </summary>
	private static Dictionary<string, MethodInfo> stateMethods = new Dictionary<string, MethodInfo>();

	#region MonoBehaviour

	protected virtual void Start()
	{
		FindParts();
		AddAnimationListener();

		// E.g. max 100 with healthPoint 150 becomes 150; a max of 0 takes healthPoint as it is.
		if (maxHealthPoint <= 0 || healthPoint > maxHealthPoint)
		{
			maxHealthPoint = healthPoint;
		}

		// Read back from the negative x scale that SetFlip writes.
		isFlipped = transform.localScale.x < 0;
		shakeOrigin = swfAnimation ? swfAnimation.transform.localPosition : Vector3.zero;

		if (cam == null)
		{
			FindCamera();
		}

		// A state requested before Start, e.g. by an RPC, is kept instead of Idle.
		if (currentState == string.Empty && nextState == string.Empty)
		{
			nextState = "Idle";
		}
		started = true;
	}

	/// <summary>
	/// OnEnable runs before the first Start, so parts are looked up here to let the listener
	/// attach; later re-enables only re-add the listener that CleanUp removed.
	/// </summary>
	protected virtual void OnEnable()
	{
		if (!started)
		{
			FindParts();
		}
		AddAnimationListener();
	}

	protected virtual void OnDisable()
	{
		CleanUp();
	}

	protected virtual void CleanUp()
	{
		if (animationListenerAdded && swfAnimation)
		{
			swfAnimation.RemoveOnLabelEndListener(OnAnimationEnd);
		}
		animationListenerAdded = false;
	}

	/// <summary>
	/// A pending change takes the place of this frame's Execute; the new state's first Execute runs
	/// on the next Update.
	/// </summary>
	protected virtual void Update()
	{
		if (nextState != string.Empty)
		{
			ChangeState();
		}
		else
		{
			CallStateMethod(currentState, "Execute");
		}

		if (depthMoveLimit > 0 && cam != null)
		{
			Vector3 pos = transform.position;
			float z = Mathf.Clamp(pos.z, cam.zCenterPos - depthMoveLimit, cam.zCenterPos + depthMoveLimit);
			if (z != pos.z)
			{
				pos.z = z;
				transform.position = pos;
			}
		}
	}

	#endregion

	#region State machine

	public void SetNextState(string state)
	{
		if (string.IsNullOrEmpty(state)) return;

		// The dead only leave "Die" once revived (isDead cleared).
		if (state == "Die")
		{
			if (currentState == "Die" && isDead) return;
		}
		else
		{
			if (currentState == "Die" && isDead) return;
			// Once Die is pending from zero health, no later request in the same frame can replace
			// it.
			if (nextState == "Die" && healthPoint <= 0) return;
		}
		// asking for the state it is in, with no other asked for, keeps it running (no exit and enter again);
		// an enemy's action asking for "Action" again goes round once more
		if (state == currentState && nextState == string.Empty && state != "Action") return;
		// Otherwise a later request in the same frame overwrites an earlier one.
		nextState = state;
	}

	public string GetCurrentState()
	{
		return currentState;
	}

	// Clients don't run the state machine: they are put into a state at once.
	public void SetClientCurrentState(string state)
	{
		if (currentState == state) return;
		// Goes around SetNextState's guards and runs Exit and Enter within this call, not on the
		// next Update.
		nextState = state;
		ChangeState();
	}

	[RPC]
	public void NetworkSetNextState(string state)
	{
		SetNextState(state);
	}

	[RPC]
	public void SetEventControlled(bool control)
	{
		isEventControlled = control;
	}

	[RPC]
	public void SetName(string newName)
	{
		name = newName;
	}

	private void ChangeState()
	{
		// "Default" is resolved only now, from grounding and move input at the moment of the
		// change.
		string state = nextState == "Default" ? GetDefaultState() : nextState;

		// nextState stays readable during Exit.
		nextState = state;
		// Runs while currentState still names the state being left.
		CallStateMethod(currentState, "Exit");

		previousState = currentState;
		currentState = state;
		// Cleared before Enter so that a request made inside Enter (Land asking for Default, for
		// example) is queued for the next Update instead of being wiped.
		nextState = string.Empty;
		stateEnterTime = Time.time;

		CallStateMethod(currentState, "Enter");
	}

	private string GetDefaultState()
	{
		// E.g. airborne while running gives RunFall; grounded with x input and not running gives
		// Walk.
		if (!IsGrounded())
		{
			return isRunning ? "RunFall" : "Fall";
		}
		if (HasMoveInput())
		{
			// a dash held on runs
			if (currentState == "Dash") SetRunning(true);
			return isRunning ? "Run" : "Walk";
		}
		// Standing still ends running, so the next move starts at walk speed.
		SetRunning(false);
		return "Idle";
	}

	/// <summary>
	/// E.g. ("Walk", "Execute") calls OnWalkExecute. A missing method is skipped, an IEnumerator
	/// result runs as a coroutine, and an exception thrown inside is logged rather than rethrown,
	/// so Update carries on.
	/// </summary>
	private void CallStateMethod(string state, string phase)
	{
		if (string.IsNullOrEmpty(state)) return;

		MethodInfo method = FindStateMethod("On" + state + phase);
		if (method == null) return;

		try
		{
			object result = method.Invoke(this, null);
			if (result is IEnumerator)
			{
				StartCoroutine((IEnumerator)result);
			}
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException);
		}
	}

	private MethodInfo FindStateMethod(string methodName)
	{
		Type type = GetType();
		string key = type.FullName + ":" + methodName;
		MethodInfo method;
		if (stateMethods.TryGetValue(key, out method)) return method;

		// Only declared parameterless methods are matched, so a state method with parameters is
		// never called; the search stops at MonoBehaviour.
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (method != null) break;
		}
		stateMethods[key] = method;
		return method;
	}

	private static bool IsGroundMoveState(string state)
	{
		switch (state)
		{
			// Empty counts, so an actor that has not entered any state yet still reacts to OnJump
			// and OnFall.
			case "":
			case "Default":
			case "Idle":
			case "Walk":
			case "Run":
			case "Land":
			case "Dash":
			case "Roll":
			case "Turn":
				return true;
		}
		return false;
	}

	private static bool IsAirState(string state)
	{
		switch (state)
		{
			case "Jump":
			case "Fall":
			case "RunFall":
			case "AirJump":
			case "AirDash":
				return true;
		}
		return false;
	}

	#endregion

	#region Queries

	public bool IsGrounded()
	{
		// False when there is no CharacterController.
		return actor != null && actor.isGrounded;
	}

	public bool IsFlipped()
	{
		return isFlipped;
	}

	public bool IsFalling()
	{
		return !IsGrounded() && GetMotorVelocity().y < 0;
	}

	public bool IsMoving()
	{
		// Input that is still held does not count while movement is disabled.
		return !disableMove && HasMoveInput();
	}

	private bool HasMoveInput()
	{
		// z is ignored unless ZaxisMovement is set.
		return currentMoveDirection.x != 0 || (ZaxisMovement && currentMoveDirection.z != 0);
	}

	public bool IsBouncing()
	{
		return isBouncing;
	}

	public bool IsBlocking()
	{
		return currentState == "Block";
	}

	public bool IsDead()
	{
		return isDead;
	}

	public bool IsDeadOrDamaged()
	{
		return isDead || isDamaged;
	}

	public bool IsMotorControlDisabled()
	{
		return disableMotorControl;
	}

	public bool GetGravityState()
	{
		return motor != null && motor.GetGravityState();
	}

	public AnimationController GetAnimation()
	{
		return swfAnimation;
	}

	public CameraController GetCamera()
	{
		if (cam == null)
		{
			FindCamera();
		}
		return cam;
	}

	public CharacterMotor GetActorMotor()
	{
		return motor;
	}

	public CharacterController GetActorController()
	{
		return actor;
	}

	public Vector3 GetMovingDirection()
	{
		return currentMoveDirection;
	}

	public float GetHealthPercent()
	{
		// E.g. 30 of 120 gives 0.25; overheal is clamped to 1.
		if (maxHealthPoint <= 0) return 0;
		return Mathf.Clamp01(healthPoint / maxHealthPoint);
	}

	public virtual bool GetActorInputState(ActorInputEnum state)
	{
		return false;
	}

	private Vector3 GetMotorVelocity()
	{
		// The motor's velocity comes first, then the controller's, then zero.
		if (motor != null) return motor.GetVelocity();
		if (actor != null) return actor.velocity;
		return Vector3.zero;
	}

	#endregion

	#region Commands

	public bool PlayAnimation(string label, bool loop = false, bool force = false, bool pauseEnd = false, bool flip = false, float bounceForce = 0, float bounceAngle = 0)
	{
		if (swfAnimation == null) return false;
		return swfAnimation.PlayAnimation(label, loop, force, pauseEnd, flip, bounceForce, bounceAngle);
	}

	public void OnMove(float x, float z)
	{
		OnMoveX(x);
		OnMoveZ(z);
	}

	// The direction is kept even while moving is disabled and applied once it is enabled again.
	public virtual bool OnMoveX(float xAxis)
	{
		// E.g. 1.5 while running with walkSpeedFactor 1 is clamped to 1 and stored as 2.
		currentMoveDirection.x = Mathf.Clamp(xAxis, -1.0f, 1.0f) * GetSpeedFactor();
		if (disableMove) return false;

		ApplyMoveDirection();
		return true;
	}

	public virtual bool OnMoveZ(float zAxis)
	{
		currentMoveDirection.z = ZaxisMovement ? Mathf.Clamp(zAxis, -1.0f, 1.0f) * GetSpeedFactor() : 0;
		if (disableMove) return false;

		ApplyMoveDirection();
		return true;
	}

	private float GetSpeedFactor()
	{
		return (isRunning ? 2.0f : 1.0f) * walkSpeedFactor;
	}

	// a ride mirrors itself (its _Back labels and blade positions): it is not flipped here
	private void ApplyMoveDirection()
	{
		// Turns only when the sign of x disagrees with isFlipped; x = 0 keeps the current facing.
		if (currentMoveDirection.x != 0 && !noTurning && !disableFlip && !(this is Ride) && (currentMoveDirection.x < 0) != isFlipped)
		{
			SetFlip(currentMoveDirection.x < 0);
		}

		if (motor != null)
		{
			motor.inputMoveDirection.x = currentMoveDirection.x;
			motor.inputMoveDirection.z = ZaxisMovement ? currentMoveDirection.z : 0;
		}
	}

	// Faces left when flipped: the whole actor is mirrored on x.
	public void SetFlip(bool flip)
	{
		isFlipped = flip;

		Vector3 scale = transform.localScale;
		// Uses Abs, so repeating the same call never toggles the facing.
		scale.x = flip ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		transform.localScale = scale;
	}

	public void SetGravity(bool enable)
	{
		if (motor != null) motor.SetGravity(enable);
	}

	public void SetDisableMove(bool disable)
	{
		disableMove = disable;

		// Only the motor's input is zeroed; currentMoveDirection stays and is reapplied when
		// movement is enabled again.
		if (disable)
		{
			if (motor != null)
			{
				motor.inputMoveDirection.x = 0;
				motor.inputMoveDirection.z = 0;
			}
		}
		else
		{
			ApplyMoveDirection();
		}
	}

	public void SetDisableJump(bool disable)
	{
		disableJump = disable;
		if (disable && motor != null)
		{
			motor.inputJump = false;
		}
	}

	public void SetDisableAttack(bool disable)
	{
		disableAttack = disable;
	}

	public void SetDisableRunning(bool disable)
	{
		disableRunning = disable;
		if (disable && isRunning)
		{
			SetRunning(false);
		}
	}

	public void SetDisableMotorControl(bool disable)
	{
		disableMotorControl = disable;
		if (motor != null) motor.canControl = !disable;
	}

	public void SetRunning(bool run)
	{
		if (run && disableRunning) return;
		if (isRunning == run) return;

		float oldFactor = GetSpeedFactor();
		isRunning = run;
		float newFactor = GetSpeedFactor();
		// Skipped when the old factor is 0 (walkSpeedFactor 0), which would divide by zero. E.g. x
		// 0.5 while walking, then running: 0.5 / 1 * 2 = 1.
		if (oldFactor != 0)
		{
			currentMoveDirection.x = currentMoveDirection.x / oldFactor * newFactor;
			currentMoveDirection.z = currentMoveDirection.z / oldFactor * newFactor;
		}
		if (!disableMove) ApplyMoveDirection();
	}

	public void SetWalkSpeedFactor(float factor)
	{
		float oldFactor = GetSpeedFactor();
		walkSpeedFactor = factor;
		float newFactor = GetSpeedFactor();
		// Same rescale as SetRunning: x 1 at factor 1 becomes 0.5 after SetWalkSpeedFactor(0.5).
		if (oldFactor != 0)
		{
			currentMoveDirection.x = currentMoveDirection.x / oldFactor * newFactor;
			currentMoveDirection.z = currentMoveDirection.z / oldFactor * newFactor;
		}
		if (!disableMove) ApplyMoveDirection();
	}

	// The motor jumps while the key is held on the ground (higher the longer it is held) and sends OnJump.
	public virtual void SetJump(bool isKeyDown)
	{
		// A release is always passed on, so a held jump can end even while jumping is disabled or
		// the actor is hurt.
		if (isKeyDown && (disableJump || isDamaged || isDead)) return;

		if (motor != null)
		{
			motor.inputJump = isKeyDown;
		}

		// Skips the request when a jump is already running or queued.
		if (isKeyDown && IsGrounded() && nextState != "Jump" && nextState != "AirJump" && currentState != "Jump")
		{
			SetNextState("Jump");
		}
	}

	public void SetCurrentMeleeBoxId(uint id)
	{
		meleeBoxId = id;
	}

	// angle in degrees from straight up, clockwise (90 = towards +x).
	public void Bounce(float angle, float force)
	{
		if (motor == null) return;

		float rad = angle * Mathf.Deg2Rad;
		// E.g. angle 90, force 5 gives (5, 0, 0); angle 0 gives (0, 5, 0).
		Vector3 velocity = new Vector3(Mathf.Sin(rad) * force, Mathf.Cos(rad) * force, 0);
		// Rounding leftovers such as cos(90°) are cut to zero so they cause no small drift.
		if (Mathf.Abs(velocity.x) < 0.0001f) velocity.x = 0;
		if (Mathf.Abs(velocity.y) < 0.0001f) velocity.y = 0;

		isBouncing = true;
		// A push along or into the ground sets the movement velocity directly and keeps its z;
		// anything else goes through SetVelocity.
		if (IsGrounded() && velocity.y <= 0)
		{
			// along the ground: keep it grounded
			velocity.z = motor.movement.velocity.z;
			motor.movement.velocity = velocity;
		}
		else
		{
			motor.SetVelocity(velocity);
		}
	}

	public void BounceDone()
	{
		isBouncing = false;
	}

	// Hit shake: the animation jitters around its place for a while.
	public void Shake(float duration)
	{
		if (swfAnimation == null || duration <= 0) return;

		// The position is reset before restarting because ShakeRoutine takes its origin from the
		// current position, which would otherwise be a jittered one.
		if (isShaking)
		{
			StopCoroutine("ShakeRoutine");
			swfAnimation.transform.localPosition = shakeOrigin;
		}
		StartCoroutine("ShakeRoutine", duration);
	}

	private IEnumerator ShakeRoutine(float duration)
	{
		isShaking = true;
		Transform tr = swfAnimation.transform;
		shakeOrigin = tr.localPosition;
		float endTime = Time.time + duration;
		while (Time.time < endTime)
		{
			tr.localPosition = shakeOrigin + new Vector3(UnityEngine.Random.Range(-shakeAmount, shakeAmount), UnityEngine.Random.Range(-shakeAmount, shakeAmount) * 0.5f, 0);
			yield return null;
		}
		tr.localPosition = shakeOrigin;
		isShaking = false;
	}

	public void PlayAudio(AudioClip clip)
	{
		if (clip == null) return;

		// Placed at the camera's y and z but at the actor's x.
		Vector3 pos = transform.position;
		CameraController c = GetCamera();
		if (c != null)
		{
			pos = c.transform.position;
			pos.x = transform.position.x;
		}
		SoundManager.PlayAudio(clip, pos, false);
	}

	// Plays a label of the pooled effect (EFX_JUMP dust ...) at a place.
	public void PlayLandEffect(Vector3 position, string label)
	{
		GlobalFunction.PlayEffect(position, label, isFlipped);
	}

	public void PickupWeapon()
	{
		if (weaponDetected == null || weaponDetected.HasOwner()) return;
		if (weaponEquipped != null) return;

		Weapon weapon = weaponDetected;
		weaponDetected = null;
		weaponEquipped = weapon;
		// Requires a NetworkView on this object.
		weapon.Equip(GetComponent<NetworkView>().viewID);
		PlayAnimation("Idle_" + weapon.weaponName, true, true);
	}

	public void RemoveWeapon()
	{
		weaponEquipped = null;
	}

	public void ProjectileReturn()
	{
		if (rangeWeapon) rangeWeapon.ProjectileReturn();
	}

	#endregion

	#region Damage

	[RPC]
	public virtual void TakeDamage(int damageSource, float damage, Vector3 sourcePos, float hitForce, float hitAngle, bool knockedDown = false, float shakeDuration = 0.0f, int elemType = 0, int styleType = 0, bool applyElementEffect = false, float stunTime = 0.0f, int skillLevel = 0)
	{
		// Runs only on the server; a hit on an actor that is dead, invincible or at zero health is
		// dropped.
		if (Network.isClient || isDead || isInvincible || healthPoint <= 0) return;

		_damageSource = damageSource;
		_damageSkillLevel = skillLevel;
		healthPoint -= damage;

		// +1 when the source is to the left, so a positive hitAngle pushes the actor away from it.
		// E.g. source on the left with angle 45 gives a push towards +x.
		int side = sourcePos.x < transform.position.x ? 1 : -1;

		if (healthPoint <= 0)
		{
			healthPoint = 0;
			SetNextState("Die");
			// A fatal hit bounces at once, with no shake or stun.
			Bounce(hitAngle * side, hitForce);
			return;
		}

		isDamaged = true;
		// A hit taken while already Damaged does not run Exit and Enter again.
		if (currentState != "Damaged") SetNextState("Damaged");
		// If no hit animation can play, the recovery routine clears isDamaged when its timer runs
		// out.
		bool played = PlayAnimation(knockedDown ? "HeavyDamage" : "Damage", false, true);

		// Each new hit restarts the recovery, dropping the previous one's remaining waits.
		if (damageRecover != null) StopCoroutine(damageRecover);
		damageRecover = DamageRecover(shakeDuration, stunTime, hitAngle * side, hitForce, !played);
		StartCoroutine(damageRecover);
	}

	/// <summary>
	/// Shakes, waits out the shake, bounces, waits out the stun, and then ends the hurt state
	/// itself only in the no-animation case; otherwise OnAnimationEnd or OnDamagedExecute does it.
	/// </summary>
	private IEnumerator DamageRecover(float shakeDuration, float stunTime, float angle, float force, bool recoverByTime)
	{
		Shake(shakeDuration);
		if (shakeDuration > 0)
		{
			yield return new WaitForSeconds(shakeDuration);
		}
		if (force != 0)
		{
			Bounce(angle, force);
		}
		if (stunTime > 0)
		{
			yield return new WaitForSeconds(stunTime);
		}
		if (recoverByTime)
		{
			isDamaged = false;
		}
	}

	// Ends the light hit tint (the player invokes it after tinting).
	private void SetToDefaultColor()
	{
		if (swfAnimation == null) return;
		swfAnimation.GetComponent<NetworkView>().RPC("NetworkSetColor", RPCMode.All, 0f, 0f, 0f, 0f);
	}

	/// <summary>
	/// OnDieEnter starts it with dieWaitTime; here it only waits, and subclasses can add what
	/// happens afterwards.
	/// </summary>
	protected virtual IEnumerator OnDeath(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
	}

	#endregion

	#region Body box

	public virtual void OnBodyBoxEnter(Collider collider)
	{
		DetectWeapon(collider);
	}

	// Only the weapon is looked for again: subclasses' enter handlers run once per touch.
	public virtual void OnBodyBoxStay(Collider collider)
	{
		if (weaponDetected == null)
		{
			DetectWeapon(collider);
		}
	}

	private void DetectWeapon(Collider collider)
	{
		Weapon weapon = collider.GetComponent<Weapon>();
		if (weapon != null && !weapon.HasOwner() && weaponEquipped == null)
		{
			weaponDetected = weapon;
		}
	}

	public virtual void OnBodyBoxExit(Collider collider)
	{
		// Leaving any other collider keeps the detected weapon.
		if (weaponDetected != null && collider.GetComponent<Weapon>() == weaponDetected)
		{
			weaponDetected = null;
		}
	}

	#endregion

	#region Motor and animation events

	protected virtual void OnJump()
	{
		// Set even when no state change follows.
		isJumping = true;
		if (currentState != "Jump" && currentState != "AirJump" && nextState == string.Empty && IsGroundMoveState(currentState))
		{
			SetNextState("Jump");
		}
	}

	protected virtual void OnFall()
	{
		// A fall from an air, attack or hurt state, or one that would overwrite a pending
		// non-ground request, is ignored.
		if (IsGroundMoveState(currentState) && (nextState == string.Empty || IsGroundMoveState(nextState)))
		{
			SetNextState(isRunning ? "RunFall" : "Fall");
		}
	}

	protected virtual void OnLand()
	{
		isJumping = false;
		isBouncing = false;

		// Landing never takes the actor out of Die.
		if (currentState == "Die" || nextState == "Die") return;

		if (currentState == "Damaged")
		{
			// knocked down: land once the fall is showing
			if (isDamaged && swfAnimation != null && swfAnimation.GetCurrentLabel() != "HeavyDamageFall") return;
			SetNextState("Land");
		}
		else if (IsAirState(currentState) || IsAirState(nextState))
		{
			SetNextState("Land");
		}
	}

	protected virtual void OnAnimationEnd(string label, int frame)
	{
		// Land and Throw end on their last label; in Damaged, the end of the hit animation only
		// clears isDamaged, and OnDamagedExecute then asks for Default.
		switch (currentState)
		{
			case "Land":
			case "Throw":
				if (IsAnimationDone(label, currentState))
				{
					SetNextState("Default");
				}
				break;
			case "Damaged":
				if (IsAnimationDone(label, "Damage") || IsAnimationDone(label, "HeavyDamage"))
				{
					isDamaged = false;
				}
				break;
		}
	}

	// A label with an "Exit" part ends with it.
	private bool IsAnimationDone(string label, string animation)
	{
		// E.g. Land with a LandExit label is done on LandExit, not on the end of Land; without
		// LandExit data, the end of Land counts.
		if (label == animation + "Exit") return true;
		return label == animation && (swfAnimation == null || swfAnimation.GetAnimationData(animation + "Exit") == null);
	}

	#endregion

	#region States

	protected virtual void OnIdleEnter()
	{
		if (weaponEquipped)
		{
			PlayAnimation("Idle_" + weaponEquipped.weaponName, true);
		}
		else
		{
			PlayAnimation("Idle", true);
		}
	}

	protected virtual void OnIdleExecute()
	{
		// Only a downward speed counts as falling, so a jump's rise does not.
		if (!IsGrounded() && GetMotorVelocity().y < 0)
		{
			SetNextState(isRunning ? "RunFall" : "Fall");
		}
		else if (IsMoving())
		{
			SetNextState(isRunning ? "Run" : "Walk");
		}
	}

	protected virtual void OnIdleExit()
	{
	}

	protected virtual void OnWalkEnter()
	{
		if (weaponEquipped)
		{
			PlayAnimation("Walk_" + weaponEquipped.weaponName, true, true);
		}
		else
		{
			PlayAnimation("Walk", true, true);
		}
	}

	protected virtual void OnWalkExecute()
	{
		if (!IsGrounded() && GetMotorVelocity().y < 0)
		{
			SetNextState(isRunning ? "RunFall" : "Fall");
		}
		else if (!IsMoving() && GetMotorVelocity().x == 0 && GetMotorVelocity().z == 0)
		{
			SetNextState("Idle");
		}
		else if (isRunning)
		{
			SetNextState("Run");
		}
	}

	protected virtual void OnWalkExit()
	{
	}

	private void OnRunEnter()
	{
		ApplyMoveDirection();
		// Actors with no Run label reuse Walk.
		if (!PlayAnimation("Run", true, true))
		{
			PlayAnimation("Walk", true, true);
		}
	}

	private void OnRunExecute()
	{
		if (!IsGrounded() && GetMotorVelocity().y < 0)
		{
			SetNextState("RunFall");
		}
		else if (!IsMoving())
		{
			SetRunning(false);
			SetNextState("Idle");
		}
		else if (!isRunning)
		{
			SetNextState("Walk");
		}
	}

	protected virtual void OnJumpEnter()
	{
		isJumping = true;
		// An animation already playing or queued as Jump is not restarted.
		if (swfAnimation != null && swfAnimation.GetNextLabel() != "Jump" && swfAnimation.GetCurrentLabel() != "Jump")
		{
			PlayAnimation("Jump", false, true, true);
		}
		PlayAudio(sfxJump);
	}

	protected virtual void OnJumpExecute()
	{
		if (!IsGrounded())
		{
			if (GetMotorVelocity().y <= 0)
			{
				SetNextState(isRunning ? "RunFall" : "Fall");
			}
		}
		else if (Time.time - stateEnterTime > 0.3f && GetMotorVelocity().y <= 0)
		{
			// the jump never left the ground
			isJumping = false;
			SetNextState("Default");
		}
	}

	protected virtual void OnJumpExit()
	{
	}

	protected virtual void OnFallEnter()
	{
		// Already grounded: nothing is played and the next Execute lands.
		if (IsGrounded()) return;

		// Gravity that a previous state switched off is turned back on.
		if (!GetGravityState())
		{
			SetGravity(true);
		}
		PlayAnimation("Fall", false, false, true);
	}

	protected virtual void OnFallExecute()
	{
		if (IsGrounded() && GetMotorVelocity().y <= 0)
		{
			SetNextState("Land");
		}
	}

	protected virtual void OnFallExit()
	{
	}

	protected virtual void OnRunFallEnter()
	{
		if (!GetGravityState())
		{
			SetGravity(true);
		}
		PlayAnimation("Fall", false, false, true);
	}

	protected virtual void OnRunFallExecute()
	{
		OnFallExecute();
	}

	protected virtual void OnRunFallExit()
	{
	}

	protected virtual void OnLandEnter()
	{
		isJumping = false;
		PlayAudio(sfxLand);
		PlayLandEffect(transform.position, "EFX_JUMP");

		// Without a Land animation the state ends at once; otherwise OnAnimationEnd ends it.
		if (!PlayAnimation("Land", false, true))
		{
			SetNextState("Default");
		}
	}

	protected virtual void OnLandExecute()
	{
	}

	protected virtual void OnLandExit()
	{
	}

	protected virtual void OnDamagedEnter()
	{
		isDamaged = true;
		// SetDisableMove(false) in OnDamagedExit gives movement back, whichever way the state is
		// left.
		SetDisableMove(true);
	}

	protected virtual void OnDamagedExecute()
	{
		// the hit animations are over (back to the default one) and it lies on the ground: get up
		if (isDamaged && IsGrounded() && !isBouncing && swfAnimation != null && swfAnimation.GetNextLabel() == null
			&& swfAnimation.GetCurrentLabel() == swfAnimation.defaultAnimation && Time.time - stateEnterTime > 1.0f)
		{
			isDamaged = false;
		}

		if (!isDamaged)
		{
			SetNextState("Default");
		}
	}

	protected virtual void OnDamagedExit()
	{
		isDamaged = false;
		SetDisableMove(false);
	}

	protected virtual void OnDieEnter()
	{
		isDead = true;
		isDamaged = false;
		SetDisableMove(true);
		if (motor != null)
		{
			motor.inputJump = false;
		}
		StartCoroutine(OnDeath(dieWaitTime));
	}

	protected virtual void OnDieExecute()
	{
	}

	protected virtual void OnDieExit()
	{
	}

	// The melee box asks for this state, then starts its attack at the end of the frame.
	protected virtual void OnMeleeAttackEnter()
	{
		meleeAttackSeen = false;
		SetDisableMove(true);
	}

	protected virtual void OnMeleeAttackExecute()
	{
		// An index with no box behind it ends the state at once.
		if (meleeBox == null || meleeBoxId >= meleeBox.Length || meleeBox[meleeBoxId] == null)
		{
			SetNextState("Default");
			return;
		}

		// Waits for the box to switch on, then leaves when it switches off; if it never switches
		// on within 1 s, the state is given up.
		if (meleeBox[meleeBoxId].IsActivate())
		{
			meleeAttackSeen = true;
		}
		else if (meleeAttackSeen || Time.time - stateEnterTime > 1.0f)
		{
			SetNextState("Default");
		}
	}

	protected virtual void OnMeleeAttackExit()
	{
		SetDisableMove(false);
	}

	private void OnWeaponAttackExecute()
	{
		if (weaponEquipped == null || weaponEquipped.GetAttackDone())
		{
			SetNextState("Default");
		}
	}

	private void OnThrowEnter()
	{
		SetDisableMove(true);
		// Without a Throw animation the state ends at once, and OnThrowExit restores movement.
		if (!PlayAnimation("Throw", false, true))
		{
			SetNextState("Default");
		}
	}

	private void OnThrowExit()
	{
		SetDisableMove(false);
	}

	#endregion

	#region Helpers

	private void FindParts()
	{
		// Only fields that are still empty are filled, so Inspector assignments are kept.
		if (swfAnimation == null) swfAnimation = GetComponentInChildren<AnimationController>();
		if (swfAnimation != null && swfAnimation.movieClip == null) swfAnimation.movieClip = swfAnimation.GetComponent<SwfexPlayer>();
		if (motor == null) motor = GetComponent<CharacterMotor>();
		if (actor == null) actor = GetComponent<CharacterController>();
		if (bodyBox == null) bodyBox = GetComponentInChildren<BodyBox>();
		if (meleeBox == null || meleeBox.Length == 0) meleeBox = GetComponentsInChildren<MeleeBox>();
		if (rangeWeapon == null) rangeWeapon = GetComponentInChildren<Range>();
	}

	private void FindCamera()
	{
		InGameManager manager = InGameManager.GetInstance();
		if (manager != null)
		{
			// Actors on the support lane use the "support" camera; the singleton is the fallback.
			cam = manager.GetCamController(isSupporterLane ? "support" : "main");
		}
		if (cam == null)
		{
			cam = CameraController.GetInstance();
		}
	}

	private void AddAnimationListener()
	{
		// The flag keeps Start and OnEnable from adding the listener twice; with no movieClip yet,
		// a later call retries.
		if (animationListenerAdded || swfAnimation == null || swfAnimation.movieClip == null) return;

		swfAnimation.AddOnLabelEndListener(OnAnimationEnd);
		animationListenerAdded = true;
	}

	#endregion
}
