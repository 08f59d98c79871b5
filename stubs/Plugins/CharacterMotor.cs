// Stand-in of Standard Assets' CharacterMotor as the game modified it (gravity switch, externalForce, StopMovement, GetVelocity): moves the CharacterController from inputMoveDirection, gravity and jumps.
using System;
using UnityEngine;

/// <summary>
/// Unlike Standard Assets' CharacterMotor, this stub has no sliding down steep slopes and no
/// moving-platform handling.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class CharacterMotor : MonoBehaviour
{
	public bool canControl = true;
	public bool useFixedUpdate = true;

	// The wanted move, in world space; its length scales the speed (1 = full speed).
	[NonSerialized] public Vector3 inputMoveDirection = Vector3.zero;
	[NonSerialized] public bool inputJump = false;
	// A velocity added to every move without being kept (suction, wind).
	[NonSerialized] public Vector3 externalForce = Vector3.zero;

	[Serializable]
	public class CharacterMotorMovement
	{
		public float maxForwardSpeed = 10f;
		public float maxSidewaysSpeed = 10f;
		public float maxBackwardsSpeed = 10f;
		public float maxGroundAcceleration = 30f;
		public float maxAirAcceleration = 20f;
		// gravity is what pulls now; SetGravity(true) sets it back to defaultGravity.
		public float gravity = 10f;
		public float defaultGravity = 10f;
		public float maxFallSpeed = 20f;
		[NonSerialized] public CollisionFlags collisionFlags;
		[NonSerialized] public Vector3 velocity;
	}

	public CharacterMotorMovement movement = new CharacterMotorMovement();

	[Serializable]
	public class CharacterMotorJumping
	{
		public bool enabled = true;
		public float baseHeight = 1f;
		public float extraHeight = 4.1f;
		[NonSerialized] public bool jumping;
		[NonSerialized] public bool holdingJumpButton;
		[NonSerialized] public float lastStartTime;
		[NonSerialized] public Vector3 jumpDir;
	}

	public CharacterMotorJumping jumping = new CharacterMotorJumping();

	// Starts in the air, so the first touch of the ground sends OnLand.
	[NonSerialized] public bool grounded = false;
	[NonSerialized] public Vector3 groundNormal = Vector3.zero;

	bool gravityOn = true;
	float lastJumpButtonDownTime = -100f;
	CharacterController controller;

	void Awake()
	{
		controller = GetComponent<CharacterController>();
		movement.gravity = movement.defaultGravity;
	}

	void FixedUpdate()
	{
		if (useFixedUpdate)
			UpdateFunction();
	}

	void Update()
	{
		if (!useFixedUpdate)
			UpdateFunction();
	}

	void UpdateFunction()
	{
		if (controller == null)
			controller = GetComponent<CharacterController>();
		float dt = Time.deltaTime;
		if (controller == null || dt <= 0f)
			return;

		Vector3 velocity = movement.velocity;
		velocity = ApplyInputVelocityChange(velocity);
		velocity = ApplyGravityAndJumping(velocity);

		Vector3 lastPosition = transform.position;
		Vector3 currentMovementOffset = (velocity + externalForce) * dt;

		// Keep to the ground when walking down: push down as far as the step or the move.
		float pushDownOffset = Mathf.Max(controller.stepOffset, new Vector3(currentMovementOffset.x, 0, currentMovementOffset.z).magnitude);
		if (grounded)
			currentMovementOffset -= pushDownOffset * Vector3.up;

		movement.collisionFlags = controller.Move(currentMovementOffset);
		// Any hit below counts as flat ground here, so slopes never tilt the normal; Standard
		// Assets' CharacterMotor takes the normal from the hits reported to
		// OnControllerColliderHit.
		groundNormal = (movement.collisionFlags & CollisionFlags.Below) != 0 ? Vector3.up : Vector3.zero;

		// The velocity actually made, without the external part; never more than asked.
		Vector3 oldHVelocity = new Vector3(velocity.x, 0, velocity.z);
		Vector3 made = (transform.position - lastPosition) / dt - externalForce;
		Vector3 newHVelocity = new Vector3(made.x, 0, made.z);
		if (oldHVelocity == Vector3.zero)
			movement.velocity = new Vector3(0, made.y, 0);
		else
		{
			float projectedNewVelocity = Vector3.Dot(newHVelocity, oldHVelocity) / oldHVelocity.sqrMagnitude;
			movement.velocity = oldHVelocity * Mathf.Clamp01(projectedNewVelocity) + made.y * Vector3.up;
		}

		if (movement.velocity.y < velocity.y - 0.001f)
		{
			if (movement.velocity.y < 0)
				movement.velocity.y = velocity.y; // pushed down to the ground: keep the asked fall
			else
				jumping.holdingJumpButton = false; // hit a ceiling
		}

		if (grounded && !IsGroundedTest())
		{
			grounded = false;
			transform.position += pushDownOffset * Vector3.up;
			SendMessage("OnFall", SendMessageOptions.DontRequireReceiver);
		}
		else if (!grounded && IsGroundedTest())
		{
			grounded = true;
			jumping.jumping = false;
			SendMessage("OnLand", SendMessageOptions.DontRequireReceiver);
		}
	}

	Vector3 ApplyInputVelocityChange(Vector3 velocity)
	{
		if (!canControl)
			inputMoveDirection = Vector3.zero;

		Vector3 desiredVelocity = GetDesiredHorizontalVelocity();
		if (!grounded)
			velocity.y = 0;

		float maxVelocityChange = (grounded ? movement.maxGroundAcceleration : movement.maxAirAcceleration) * Time.deltaTime;
		Vector3 velocityChangeVector = desiredVelocity - velocity;
		velocityChangeVector.y = 0;
		if (velocityChangeVector.sqrMagnitude > maxVelocityChange * maxVelocityChange)
			velocityChangeVector = velocityChangeVector.normalized * maxVelocityChange;

		if (grounded || canControl)
			velocity += velocityChangeVector;

		if (grounded)
			velocity.y = Mathf.Min(velocity.y, 0);
		return velocity;
	}

	Vector3 ApplyGravityAndJumping(Vector3 velocity)
	{
		float dt = Time.deltaTime;
		float gravity = gravityOn ? movement.gravity : 0f;

		if (!inputJump || !canControl)
		{
			jumping.holdingJumpButton = false;
			lastJumpButtonDownTime = -100f;
		}
		if (inputJump && lastJumpButtonDownTime < 0 && canControl)
			lastJumpButtonDownTime = Time.time;

		if (grounded)
			velocity.y = Mathf.Min(0, velocity.y) - gravity * dt;
		else
		{
			velocity.y = movement.velocity.y - gravity * dt;
			// Holding the button makes the jump higher.
			if (jumping.jumping && jumping.holdingJumpButton && gravity > 0)
			{
				if (Time.time < jumping.lastStartTime + jumping.extraHeight / CalculateJumpVerticalSpeed(jumping.baseHeight))
					velocity += jumping.jumpDir * gravity * dt;
			}
			velocity.y = Mathf.Max(velocity.y, -movement.maxFallSpeed);
		}

		if (grounded)
		{
			if (jumping.enabled && canControl && (Time.time - lastJumpButtonDownTime < 0.2f))
			{
				grounded = false;
				jumping.jumping = true;
				jumping.lastStartTime = Time.time;
				lastJumpButtonDownTime = -100f;
				jumping.holdingJumpButton = true;
				// The jump always goes straight up in this stub, whereas Standard Assets'
				// CharacterMotor tilts the jump direction toward the ground normal.
				jumping.jumpDir = Vector3.up;
				velocity.y = 0;
				velocity += jumping.jumpDir * CalculateJumpVerticalSpeed(jumping.baseHeight);
				SendMessage("OnJump", SendMessageOptions.DontRequireReceiver);
			}
			else
				jumping.holdingJumpButton = false;
		}
		return velocity;
	}

	Vector3 GetDesiredHorizontalVelocity()
	{
		Vector3 desiredLocalDirection = transform.InverseTransformDirection(inputMoveDirection);
		float maxSpeed = MaxSpeedInDirection(desiredLocalDirection);
		return transform.TransformDirection(desiredLocalDirection * maxSpeed);
	}

	bool IsGroundedTest()
	{
		return groundNormal.y > 0.01f;
	}

	float CalculateJumpVerticalSpeed(float targetJumpHeight)
	{
		float gravity = movement.gravity > 0 ? movement.gravity : movement.defaultGravity;
		return Mathf.Sqrt(2 * targetJumpHeight * gravity);
	}

	public bool IsJumping()
	{
		return jumping.jumping;
	}

	public bool IsGrounded()
	{
		return grounded;
	}

	public bool IsTouchingCeiling()
	{
		return (movement.collisionFlags & CollisionFlags.Above) != 0;
	}

	public Vector3 GetDirection()
	{
		return inputMoveDirection;
	}

	public void SetControllable(bool controllable)
	{
		canControl = controllable;
	}

	public float MaxSpeedInDirection(Vector3 desiredMovementDirection)
	{
		if (desiredMovementDirection == Vector3.zero)
			return 0;
		float zAxisEllipseMultiplier = (desiredMovementDirection.z > 0 ? movement.maxForwardSpeed : movement.maxBackwardsSpeed) / movement.maxSidewaysSpeed;
		Vector3 temp = new Vector3(desiredMovementDirection.x, 0, desiredMovementDirection.z / zAxisEllipseMultiplier).normalized;
		return new Vector3(temp.x, 0, temp.z * zAxisEllipseMultiplier).magnitude * movement.maxSidewaysSpeed;
	}

	// Throws the character: it leaves the ground with this velocity.
	public void SetVelocity(Vector3 velocity)
	{
		grounded = false;
		movement.velocity = velocity;
		SendMessage("OnExternalVelocity", SendMessageOptions.DontRequireReceiver);
	}

	public Vector3 GetVelocity()
	{
		return movement.velocity;
	}

	public void StopMovement()
	{
		movement.velocity = Vector3.zero;
	}

	public bool GetGravityState()
	{
		return gravityOn;
	}

	// Off: no pull and no vertical speed left (hover); on: pulls with defaultGravity.
	public void SetGravity(bool on)
	{
		gravityOn = on;
		if (on)
			movement.gravity = movement.defaultGravity;
		else
			movement.velocity.y = 0;
	}
}
