/*
 * Runs an enemy's AI on the server through named states. Idle finds a target, waits
 * DelayBetweenAction after the last action, and asks the actions in priority order whether one can
 * run; if none can and the target is out of every action's range, it moves to Chase. Actions are
 * the object's own Action components, except those another action holds in a field, sorted by
 * executionWeight. TakeDamage lowers health and lets a guard, armour or hold absorb the hit;
 * otherwise it interrupts the action and runs a normal or ice recovery ending in Idle or Stun. At
 * zero health a death label plays and OnDeath removes the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Labels an enemy plays for its own states (actions play their own)
[Serializable]
public class EnemyAnimationLabel
{
	public string Idle = "Idle";
	public string Flee = "Run";
	public string Chase = "Run";
	public string Walk = "Walk";
	public string Run = "Run";
	public string Turn = "Turn";
	public string Land = "Land";
	public string LightHit = "LightHit";
	public string LightHitRecover = "LightHitRecover";
	public string GetUp = "HeavyDamageRecover";     // art label "StunExit"
	public string Die = "HeavyDamageLand";          // art label "Die"
	public string StunDie = "HeavyDamageDie";       // art label "StunDie"
}

/// <summary>
/// Side a flee has committed to; Flee_Null makes the next FleeFromTarget choose the side away from
/// the target.
/// </summary>
public enum FleeState
{
	Flee_Null,
	Flee_Left,
	Flee_Right
}

// Enemy body the Action components run on. The server runs its AI: it picks a target among the alive players,
// keeps the distance to it, and from Idle/Chase/Flee asks its actions whether one can run; the chosen one becomes
// currentAction and runs in state "Action" (Execute on enter, ActionUpdate every frame, ActionTerminated on exit).
// Animation ends, frame events and landing go to the current action; a hit interrupts it.
public class EnemyLite : Actor
{
	public EnemyAnimationLabel EnemyAnimationLabel = new EnemyAnimationLabel();

	[HideInInspector] public Player targetPlayer;
	[HideInInspector] public float distanceFromTargetXAxis;
	[HideInInspector] public float distanceFromTargetZAxis;
	/// <summary>
	/// Set only by CheckInRangeForAction. Every interruption clears it before calling
	/// ActionInterrupted, so the exit of the Action state that follows does not also call
	/// ActionTerminated.
	/// </summary>
	[HideInInspector] public Action currentAction;
	/// <summary>
	/// Armour left on the current attack; HelperFunctionDamageBreakCheck subtracts hits from it,
	/// and an ice hit sets it to zero.
	/// </summary>
	[HideInInspector] public float dmgBreak;
	/// <summary>
	/// Recomputed by UpdateEdge on every server Update.
	/// </summary>
	[HideInInspector] public bool hitEdge;
	[HideInInspector] public InteractableObject.AttackSlotEnum attackSlotSetting = InteractableObject.AttackSlotEnum.None;

	public AudioListPlayer audioList;

	public bool isHeavyEnemy = false;
	public bool isSpawned = true;
	public bool IgnoreFreeze = false;
	[HideInInspector] public bool isElementalHit = false;
	[HideInInspector] public bool flipcoroutine = false;
	[HideInInspector] public bool HitAnimationOff = false;
	[HideInInspector] public bool forcedstun = false;

	[HideInInspector] public BattleTrigger containment;
	/// <summary>
	/// x limits of the containment; a value of 0 counts as no limit on that side.
	/// </summary>
	[HideInInspector] public float leftBlockdist = 0f;
	[HideInInspector] public float rightBlockdist = 0f;

	public float StunDuration = 2.0f;
	[HideInInspector] public float StunDT = 0f;
	/// <summary>
	/// Time.time at which the last action ended; 0 means the first action needs no wait.
	/// </summary>
	[HideInInspector] public float delayDT = 0f;
	public float DelayBetweenAction = 0.5f;
	/// <summary>
	/// Depth gap below which chasing and fleeing stop moving in z.
	/// </summary>
	public float closestDistFromTargetZ = 1.0f;
	/// <summary>
	/// Greatest x distance at which CheckForPlayer accepts a player; 0 or less accepts any
	/// distance.
	/// </summary>
	public float detectRange = 60f;
	/// <summary>
	/// x distance beyond which a target is dropped outside an action; 0 or less never drops one.
	/// </summary>
	public float StopChaseRange = 90f;
	[HideInInspector] public float randomZ = 0f;
	[HideInInspector] public float shakeDuration = 0f;
	[HideInInspector] public float receivedHitAngle = 0f;
	[HideInInspector] public float receivedHitForce = 0f;

	[HideInInspector] public FleeState fleeState = FleeState.Flee_Null;

	[HideInInspector] public BossEventTrigger eventObj;
	[HideInInspector] public List<EnemyEvent> eventEnemyObjList = new List<EnemyEvent>();

	[HideInInspector] public EnemySpawner mySpawner;
	[HideInInspector] public int waveNumber = 0;
	[HideInInspector] public Vector3 JumpToPoint = Vector3.zero;

	[HideInInspector] public ElementType DamageResponseID = ElementType.None;

	// ice: effect prefab, where it sits and how long it holds, by skill level
	public GameObject[] freezeEffect = new GameObject[0];
	public Transform[] freezePosition = new Transform[0];
	public float[] freezeDuration = new float[0];

	protected List<Action> actionList = new List<Action>();
	protected bool interruptableAttack = true;
	/// <summary>
	/// Stun length carried from TakeDamage to ResolveNormalTypeDamage, which copies it into
	/// StunDuration.
	/// </summary>
	protected float pendingStunTime = 0f;

	/// <summary>
	/// Kept so that a new hit can stop the previous recovery coroutine before starting its own.
	/// </summary>
	private IEnumerator damageRoutine;
	private bool frameListenerAdded = false;
	private bool enemyStarted = false;
	private bool updateHidden = false;
	private bool dieEntered = false;
	/// <summary>
	/// deathHandled makes the fade start only once; deathRoutineStarted and destroyTime let several
	/// OnDeath calls share one removal time.
	/// </summary>
	private bool deathHandled = false;
	private bool deathRoutineStarted = false;
	private float destroyTime = 0f;
	/// <summary>
	/// True from the end of the stun timer until the GetUp label ends.
	/// </summary>
	private bool gettingUp = false;
	private float stateTimer = 0f;
	/// <summary>
	/// Time.time of the last Idle entry; IsTargetInAnyActionRange measures its hold from here.
	/// </summary>
	private float idleSince = 0f;
	/// <summary>
	/// Label that was playing when the action began. OnFrameEnter clears it at the first frame of
	/// another label; until then, ends of this label are not passed to the action.
	/// </summary>
	private string labelBeforeAction = null;

	/// <summary>
	/// A distance this far inside a containment limit already counts as the edge.
	/// </summary>
	private const float edgeMargin = 0.5f;
	private const float defaultFreezeDuration = 2.0f;

	#region MonoBehaviour

	protected override void Start()
	{
		base.Start();

		// The type defaults to Enemy only when left Undefined, so a value set in the inspector is
		// kept.
		if (interactableType == InteractableTypeEnum.Undefined)
			interactableType = InteractableTypeEnum.Enemy;

		if (!audioList)
			audioList = GetComponent<AudioListPlayer>();
		if (eventEnemyObjList == null)
			eventEnemyObjList = new List<EnemyEvent>();

		// Actions are collected only here, so Action components added after Start are never
		// chosen.
		CollectActions();
		AddFrameListener();
		updateHidden = IsUpdateHidden();
		enemyStarted = true;

		// the level's enemy events get the enemy acting for their placeholder (on a lone server, the placeholder)
		foreach (EventManager manager in FindObjectsOfType<EventManager>())
			manager.AssignEnemyLite(gameObject, gameObject);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// A re-enable after Start adds the frame listener again, since CleanUp removed it; before
		// Start, Start adds it itself.
		if (enemyStarted)
			AddFrameListener();
	}

	protected override void CleanUp()
	{
		if (frameListenerAdded && swfAnimation)
			swfAnimation.RemoveOnFrameEnterListener(OnFrameEnter);
		frameListenerAdded = false;
		base.CleanUp();
	}

	protected override void Update()
	{
		// the server (or a game without network) runs the AI
		if (Network.isClient)
			return;

		UpdateTarget();
		UpdateEdge();
		base.Update();
	}

	// a subclass that declares its own Update (not an override) hides ours: the AI then ticks here
	void LateUpdate()
	{
		// Runs only when Update is hidden; otherwise Unity already calls the override, and this
		// call would run the AI twice in one frame.
		if (updateHidden)
			Update();
	}

	// a player touching the enemy (a charge's Checkbox on the enemy, or its body box) tells the current action
	void OnTriggerEnter(Collider other)
	{
		TouchPlayer(other);
	}

	public override void OnBodyBoxEnter(Collider collider)
	{
		base.OnBodyBoxEnter(collider);
		TouchPlayer(collider);
	}

	protected void TouchPlayer(Collider other)
	{
		// Server only, and only while an action runs on a live enemy.
		if (Network.isClient || !currentAction || isDead || !other)
			return;

		if (other.CompareTag("Player") || other.CompareTag("PlayerBodyBox"))
			currentAction.EventTriggerCallback();
	}

	#endregion

	#region Target and actions

	// the nearest alive, attackable player of this lane within detectRange
	public void CheckForPlayer()
	{
		PlayerManager manager = PlayerManager.GetInstance();
		if (manager == null)
			return;

		List<Player> players = manager.GetAlivePlayerList();
		Player nearest = null;
		float nearestDist = float.MaxValue;

		for (int i = 0; i < players.Count; i++)
		{
			Player p = players[i];
			if (!p || p.isDead || !p.GetAttackable())
				continue;
			// Only players whose lane flag matches the enemy's are considered.
			if (p.isSupporterLane != isSupporterLane)
				continue;

			Vector3 diff = p.transform.position - transform.position;
			// detectRange limits x alone; among the players within it, the nearest by x and z
			// distance wins and height is ignored.
			if (detectRange > 0 && Mathf.Abs(diff.x) > detectRange)
				continue;

			diff.y = 0;
			float dist = diff.magnitude;
			if (dist < nearestDist)
			{
				nearestDist = dist;
				nearest = p;
			}
		}

		// Becomes null when no player qualifies.
		targetPlayer = nearest;
		UpdateTargetDistance();
	}

	// asks the actions, by priority, whether one can run now; the first that can becomes the current action
	public void CheckInRangeForAction()
	{
		// No choice is made without a target, while an action runs, once dead, or while frozen.
		if (!targetPlayer || currentAction || isDead || isElementalHit)
			return;

		for (int i = 0; i < actionList.Count; i++)
		{
			Action action = actionList[i];
			if (!action || !action.enabled)
				continue;

			// The first action in priority order that accepts wins; later ones are not asked.
			if (action.CheckToExecute())
			{
				currentAction = action;
				SetNextState("Action");
				return;
			}
		}
	}

	protected void CollectActions()
	{
		actionList.Clear();

		Action[] actions = GetComponents<Action>();
		List<Action> chained = new List<Action>();

		// actions another action runs itself (counters, follow-ups) are not picked on their own
		for (int i = 0; i < actions.Length; i++)
		{
			// Any Action-typed field counts, public or private. A field pointing at its own action
			// does not remove that action.
			FieldInfo[] fields = actions[i].GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			for (int f = 0; f < fields.Length; f++)
			{
				if (!typeof(Action).IsAssignableFrom(fields[f].FieldType))
					continue;
				Action linked = fields[f].GetValue(actions[i]) as Action;
				// Unassigned fields and repeats are skipped.
				if (linked && linked != actions[i] && !chained.Contains(linked))
					chained.Add(linked);
			}
		}

		for (int i = 0; i < actions.Length; i++)
		{
			if (!chained.Contains(actions[i]))
				actionList.Add(actions[i]);
		}

		// higher weight first, inspector order among equals
		List<Action> ordered = new List<Action>(actionList);
		actionList.Sort(delegate(Action a, Action b)
		{
			int cmp = b.executionWeight.CompareTo(a.executionWeight);
			return cmp != 0 ? cmp : ordered.IndexOf(a).CompareTo(ordered.IndexOf(b));
		});
	}

	protected void UpdateTarget()
	{
		// an action keeps its target to the end
		if (targetPlayer && currentState != "Action")
		{
			// Outside an action, a dead or unattackable target, or one more than StopChaseRange
			// away in x, is dropped.
			bool lost = targetPlayer.isDead || !targetPlayer.GetAttackable();
			if (!lost && StopChaseRange > 0 && Mathf.Abs(targetPlayer.transform.position.x - transform.position.x) > StopChaseRange)
				lost = true;
			if (lost)
				targetPlayer = null;
		}
		else if (!targetPlayer && (object)targetPlayer != null)
		{
			// destroyed
			targetPlayer = null;
		}

		UpdateTargetDistance();
	}

	protected void UpdateTargetDistance()
	{
		if (!targetPlayer)
			return;

		distanceFromTargetXAxis = Mathf.Abs(targetPlayer.transform.position.x - transform.position.x);
		distanceFromTargetZAxis = Mathf.Abs(targetPlayer.transform.position.z - transform.position.z);
	}

	// at a containment border, or pushed against a wall, in the direction it moves (or faces)
	protected void UpdateEdge()
	{
		// Direction comes from the motor velocity, else from the move input when the speed is
		// under 0.01, else from facing.
		float dir = motor ? motor.movement.velocity.x : 0f;
		if (Mathf.Abs(dir) < 0.01f)
			dir = currentMoveDirection.x;
		if (dir == 0)
			dir = isFlipped ? -1f : 1f;

		float x = transform.position.x;
		bool edge = false;
		// Each side checks only motion towards that side; a limit of 0 is treated as unset.
		if (leftBlockdist != 0 && dir < 0 && x <= leftBlockdist + edgeMargin)
			edge = true;
		if (rightBlockdist != 0 && dir > 0 && x >= rightBlockdist - edgeMargin)
			edge = true;
		// Any sideways collision of the motor's last move also counts as an edge, whatever the
		// direction.
		if (motor && (motor.movement.collisionFlags & CollisionFlags.Sides) != 0)
			edge = true;

		hitEdge = edge;
	}

	protected void FaceTarget()
	{
		if (!targetPlayer || noTurning)
			return;

		bool flip = targetPlayer.transform.position.x < transform.position.x;
		if (flip != isFlipped)
			SetFlip(flip);
	}

	// an action the target is in range of holds the enemy where it is, for as long as that action takes to recharge
	protected bool IsTargetInAnyActionRange()
	{
		// Example: with RechargeTime 2 and RechargeTimeVariance 0.5, a target in that action's
		// range keeps the enemy in place for 2.5 s after it enters Idle; after that it may chase
		// again.
		float waited = Time.time - idleSince;
		for (int i = 0; i < actionList.Count; i++)
		{
			Action action = actionList[i];
			if (action && action.enabled && action.CheckInActionRange(distanceFromTargetXAxis, distanceFromTargetZAxis) && action.CheckHPCondition()
				&& waited <= action.RechargeTime + action.RechargeTimeVariance)
				return true;
		}
		return false;
	}

	// the band [near, far) of the shortest-reaching action usable at this health
	protected void GetActionReach(out float nearX, out float farX)
	{
		nearX = 0f;
		farX = float.MaxValue;
		for (int i = 0; i < actionList.Count; i++)
		{
			Action action = actionList[i];
			if (!action || !action.enabled || !action.CheckHPCondition())
				continue;
			// The action with the smallest rangeFarX sets both bounds, bringing its own near bound
			// with it, even if another action reaches closer in.
			if (action.rangeFarX < farX)
			{
				farX = action.rangeFarX;
				nearX = action.rangeNearX;
			}
		}
		// With no usable action, the band falls back to [0, 2).
		if (farX == float.MaxValue)
		{
			nearX = 0f;
			farX = 2f;
		}
	}

	// the move that brings the target into reach: x/z in -1..1, both 0 once there
	protected void GetChaseMove(out float x, out float z, out bool backOff)
	{
		x = 0f;
		z = 0f;
		backOff = false;
		if (!targetPlayer)
			return;

		float nearX, farX;
		GetActionReach(out nearX, out farX);

		Vector3 diff = targetPlayer.transform.position - transform.position;
		float adx = Mathf.Abs(diff.x);
		float sx = diff.x < 0 ? -1f : 1f;

		// The enemy moves in once it is past 90% of the band's width. Example: near 2 and far 12
		// give a threshold of 11, so at 11.5 it steps in and at 5 it stays.
		if (adx >= farX - (farX - nearX) * 0.1f)
		{
			x = sx;
		}
		else if (adx < nearX && !hitEdge)
		{
			x = -sx;
			backOff = true;
		}

		// z moves only when depth movement is on and the gap is at least closestDistFromTargetZ;
		// the value is always a full -1 or 1.
		if (ZaxisMovement && Mathf.Abs(diff.z) >= closestDistFromTargetZ)
			z = diff.z < 0 ? -1f : 1f;
	}

	// moves towards a distance some action can hit from; false once there
	protected bool ChaseTarget()
	{
		float x, z;
		bool backOff;
		GetChaseMove(out x, out z, out backOff);

		if (x == 0 && z == 0)
		{
			OnMove(0, 0);
			return false;
		}

		if (backOff)
		{
			// Backing off moves with turning off so the enemy keeps facing the target; the
			// previous noTurning is then restored before it faces the target.
			bool keepTurning = noTurning;
			noTurning = true;
			OnMove(x, z);
			noTurning = keepTurning;
			FaceTarget();
		}
		else
		{
			// When the step would reverse facing, Turn plays first if the enemy has it; the end of
			// Turn restarts the Chase or Flee loop in OnAnimationEnd.
			if (x != 0 && !noTurning && (x < 0) != isFlipped && HasLabel(EnemyAnimationLabel.Turn))
				PlayAnimation(EnemyAnimationLabel.Turn, false, true);
			OnMove(x, z);
		}
		return true;
	}

	protected void FleeFromTarget()
	{
		if (!targetPlayer)
			return;

		float x, z;
		if (fleeState == FleeState.Flee_Null)
		{
			// The first call commits to the side away from the target: -1 when the target is to
			// the right.
			x = targetPlayer.transform.position.x > transform.position.x ? -1 : 1;
			fleeState = x < 0 ? FleeState.Flee_Left : FleeState.Flee_Right;
		}
		else
		{
			x = fleeState == FleeState.Flee_Left ? -1 : 1;

			RaycastHit hitInfo;
			// Later calls keep that side until a 5-unit ray hits an Obstacle or an edge is
			// reached, then reverse it.
			bool hitWall = Physics.Raycast(transform.position, new Vector3(x, 0, 0), out hitInfo, 5);
			if (hitEdge || (hitWall && hitInfo.collider.CompareTag("Obstacle")))
			{
				fleeState = fleeState == FleeState.Flee_Left ? FleeState.Flee_Right : FleeState.Flee_Left;
				x = -x;
			}
		}

		// The enemy moves in depth towards the target's z and stops once it is within
		// closestDistFromTargetZ.
		z = targetPlayer.transform.position.z > transform.position.z ? 1 : -1;
		if (Mathf.Abs(targetPlayer.transform.position.z - transform.position.z) < closestDistFromTargetZ)
			z = 0;

		OnMove(x, z);
	}

	#endregion

	#region Motion

	public void SetInvincible(bool invincible)
	{
		isInvincible = invincible;
	}

	public void SetInterruptableAttack(bool interruptable)
	{
		interruptableAttack = interruptable;
	}

	public void SetOffHitAnimation(bool off)
	{
		HitAnimationOff = off;
	}

	// throws the enemy: it leaves the ground with this velocity (jumps)
	public void SetVelocity(Vector3 velocity)
	{
		if (motor)
			motor.SetVelocity(velocity);
	}

	// the move of this frame, on the ground or in the air (callers that keep falling pass GetVelocity().y)
	public void SetVelocityMove(Vector3 velocity)
	{
		if (!motor)
			return;
		// Replaces all three components, y included.
		motor.movement.velocity = velocity;
	}

	public Vector3 GetVelocity()
	{
		if (motor)
			return motor.GetVelocity();
		// Without a motor, the actor's velocity is used, and without that, zero.
		if (actor)
			return actor.velocity;
		return Vector3.zero;
	}

	// what drives the motor: the move input, else the velocity it was given
	public Vector3 GetMotorVector()
	{
		if (!motor)
			return Vector3.zero;

		Vector3 v = motor.GetDirection();
		// When there is no move input, the horizontal part of the motor velocity is used instead.
		if (v.x == 0 && v.z == 0)
		{
			v = motor.movement.velocity;
			v.y = 0;
		}
		return v;
	}

	public float GetGravity()
	{
		if (motor)
			return Mathf.Abs(motor.movement.gravity);
		return Mathf.Abs(Physics.gravity.y);
	}

	#endregion

	#region Damage

	[RPC]
	public override void TakeDamage(int damageSource, float damage, Vector3 sourcePos, float hitForce, float hitAngle, bool knockedDown = false, float shakeTime = 0f, int elemType = 0, int styleType = 0, bool applyElementalEffect = false, float stunTime = 0f, int skillLevel = 0)
	{
		// Only the server applies damage; an enemy that is dead or already at 0 health ignores
		// further hits.
		if (isInvincible || healthPoint <= 0 || isDead || Network.isClient)
			return;

		if (GlobalAudioPlayer.instance)
			GlobalAudioPlayer.instance.PlayGlobalSFX(knockedDown ? GLOBAL_AUDIO_ENUM.AUDIO_HIT_HEAVY : GLOBAL_AUDIO_ENUM.AUDIO_HIT_NORMAL, this);

		_damageSource = damageSource;
		_damageSkillLevel = skillLevel;
		// An element counts only with applyElementalEffect set; IgnoreFreeze turns an ice hit into
		// a plain one.
		DamageResponseID = (ElementType)(applyElementalEffect ? elemType : 0);
		if (IgnoreFreeze && DamageResponseID == ElementType.Ice)
			DamageResponseID = ElementType.None;

		// side is +1 when the source is left of or level with the enemy, so hits from the right
		// mirror the angle.
		int side = sourcePos.x <= transform.position.x ? 1 : -1;
		receivedHitAngle = hitAngle * side;
		receivedHitForce = hitForce;

		// a guard takes the hit
		bool guardBroken = false;
		// Ice hits skip the guard. A blocked hit still costs its reduced damage and can kill, but
		// it never enters Damaged.
		if (DamageResponseID != ElementType.Ice && ResolveBlock(ref damage, out guardBroken))
		{
			healthPoint -= damage;
			if (ResolveDamageDeathCase(sourcePos, hitForce, hitAngle))
				return;
			SetDamageFlickerColor(elemType);
			return;
		}

		healthPoint -= damage;

		if (ResolveDamageDeathCase(sourcePos, hitForce, hitAngle))
			return;

		shakeDuration = shakeTime;

		// hits the enemy stands through: armour of its attack, hit animation off, an attack that can't be broken,
		// a heavy body not attacking (unless knocked down), already frozen
		if (!guardBroken)
		{
			if (DamageResponseID != ElementType.Ice)
			{
				// Armour that survives the hit ends the handling here; an ice hit zeroes the
				// armour instead.
				if (HelperFunctionDamageBreakCheck(damage))
					return;
			}
			else
			{
				dmgBreak = 0;
			}

			// Being frozen holds against every hit, ice included; the other reasons to hold apply
			// only to hits that are not ice.
			bool holds = isElementalHit;
			if (!holds && DamageResponseID != ElementType.Ice)
				holds = HitAnimationOff || (currentAction && !interruptableAttack) || (isHeavyEnemy && !knockedDown && !currentAction);
			if (holds)
			{
				if (shakeDuration > 0)
					Shake(shakeDuration);
				SetDamageFlickerColor(elemType);
				return;
			}
		}

		isDamaged = true;
		// From here the hit staggers; a stun length carried by the hit is kept for the recovery
		// coroutine.
		if (stunTime > 0)
			pendingStunTime = stunTime;
		if (currentAction)
		{
			Action interrupted = currentAction;
			// Cleared before ActionInterrupted so the Action state's exit does not also terminate
			// the action.
			currentAction = null;
			interrupted.ActionInterrupted();
		}

		SetVelocityMove(Vector3.zero);
		OnMove(0, 0);

		if (audioList)
			audioList.PlaySFX(AUDIO_ENUM.AUDIO_HIT);
		if (shakeDuration > 0)
			Shake(shakeDuration);

		PlayAnimation(EnemyAnimationLabel.LightHit, false, true, true);
		SetNextState("Damaged");

		ActivateDamageStateCoroutine(elemType);
	}

	// the current action's armour takes the damage; true while it holds
	public bool HelperFunctionDamageBreakCheck(float damage)
	{
		// 0 or less means no armour, so the hit goes through.
		if (dmgBreak <= 0)
			return false;

		// Example: armour 30 and a hit of 20 leave 10 and the hit is held; a further 15 takes it
		// below 0, resets it to 0, and that hit goes through.
		dmgBreak -= damage;
		if (dmgBreak > 0)
		{
			SetDamageFlickerColor((int)DamageResponseID);
			return true;
		}

		dmgBreak = 0;
		return false;
	}

	// blocking (ActionBlock / ActionBoarBlock): reduced damage and a counter chance, unless the hit breaks the guard
	protected bool ResolveBlock(ref float damage, out bool guardBroken)
	{
		guardBroken = false;

		ActionBlock block = currentAction as ActionBlock;
		if (block && block.isBlocking)
		{
			// A hit at or above the threshold, or any hit after the first blocked one (which sets
			// breakable), breaks the guard; the enemy then takes full damage and the hold checks
			// are skipped.
			if (damage >= block.BlockHitThreshold || block.breakable)
			{
				guardBroken = true;
				return false;
			}
			// Example: DamageReduction 0.25 turns a hit of 40 into 10 and sets counterFlag for the
			// action.
			damage *= block.DamageReduction;
			block.counterFlag = true;
			block.breakable = true;
			PlayAnimation("BlockHit", false, true);
			return true;
		}

		// The boar guard follows the same rules.
		ActionBoarBlock boarBlock = currentAction as ActionBoarBlock;
		if (boarBlock && boarBlock.isBlocking)
		{
			if (damage >= boarBlock.BlockHitThreshold || boarBlock.breakable)
			{
				guardBroken = true;
				return false;
			}
			damage *= boarBlock.DamageReduction;
			boarBlock.counterFlag = true;
			boarBlock.breakable = true;
			PlayAnimation("BlockHit", false, true);
			return true;
		}

		return false;
	}

	public void ActivateDamageStateCoroutine(int elemType)
	{
		if (DamageResponseID == ElementType.Ice)
		{
			// An enemy that is already frozen is not frozen again; the running ice timer is left
			// as it is.
			if (isElementalHit)
				return;
			StopDamageRoutine();
			damageRoutine = ResolveIceTypeDamage();
			StartCoroutine(damageRoutine);
		}
		else
		{
			SetDamageFlickerColor(elemType);
			StopDamageRoutine();
			damageRoutine = ResolveNormalTypeDamage();
			StartCoroutine(damageRoutine);
		}
	}

	private void StopDamageRoutine()
	{
		if (damageRoutine != null)
			StopCoroutine(damageRoutine);
		damageRoutine = null;
	}

	// after the hit shake: recover (pushed back by the hit), or stay stunned
	protected virtual IEnumerator ResolveNormalTypeDamage()
	{
		// Loops until LightHit is the playing label or there is no animation, checking after each
		// shake or frame; it gives up once more than 1 s has been counted.
		float waited = 0f;
		while (true)
		{
			if (shakeDuration > 0)
			{
				yield return new WaitForSeconds(shakeDuration);
				waited += shakeDuration;
			}
			else
			{
				yield return new WaitForEndOfFrame();
				waited += Time.deltaTime;
			}

			if (isDead)
				yield break;

			if (!swfAnimation || swfAnimation.GetCurrentLabel() == EnemyAnimationLabel.LightHit || waited > 1.0f)
				break;
		}

		if (pendingStunTime > 0 || forcedstun)
		{
			// StunDuration keeps this value for later stuns too.
			if (pendingStunTime > 0)
				StunDuration = pendingStunTime;
			pendingStunTime = 0;
			forcedstun = false;
			// A frozen enemy is not knocked back.
			if (!isElementalHit)
				Bounce(receivedHitAngle, receivedHitForce);
			SetNextState("Stun");
		}
		else
		{
			if (!isElementalHit)
				Bounce(receivedHitAngle, receivedHitForce);
			// With no recover label the enemy returns to Idle at once; otherwise the label's end
			// does it in OnAnimationEnd.
			if (!PlayAnimation(EnemyAnimationLabel.LightHitRecover, false, true, false, false))
			{
				SetInvincible(false);
				isDamaged = false;
				SetNextState("Idle");
			}
		}
		DamageResponseID = ElementType.None;
	}

	// frozen in place for the freeze duration of the hit's skill level, then knocked back
	protected virtual IEnumerator ResolveIceTypeDamage()
	{
		int level = _damageSkillLevel;
		// The ice prefab is sent only for a skill level with both an effect and a position; the
		// freeze itself happens either way.
		if (level >= 0 && level < freezeEffect.Length && level < freezePosition.Length && freezeEffect[level] && freezePosition[level])
			SendEnemyRPC("InstantiateIce");

		PlayAnimation(EnemyAnimationLabel.LightHit, false, true, true);
		SetAnimationColor(0.52156f, 0.78823f, 0.92156f, 1f);

		SetVelocityMove(Vector3.zero);
		OnMove(0, 0);
		isElementalHit = true;
		SetGravity(false);

		// A level without an entry freezes for defaultFreezeDuration, 2 s.
		float duration = (level >= 0 && level < freezeDuration.Length) ? freezeDuration[level] : defaultFreezeDuration;
		yield return new WaitForSeconds(duration);

		SetGravity(true);
		isElementalHit = false;
		DamageResponseID = ElementType.None;
		SetAnimationColor(0f, 0f, 0f, 0f);

		if (isDead)
			yield break;

		Bounce(receivedHitAngle, receivedHitForce);
		// Recover plays only if LightHit is still the label; otherwise, or if recover cannot play,
		// the enemy goes straight to Idle.
		if (!swfAnimation || swfAnimation.GetCurrentLabel() != EnemyAnimationLabel.LightHit ||
			!PlayAnimation(EnemyAnimationLabel.LightHitRecover, false, true, true, false))
		{
			isDamaged = false;
			SetNextState("Idle");
		}
	}

	// at no health left: the attack stops, the death animation plays, state "Die"
	protected virtual bool ResolveDamageDeathCase(Vector3 sourcePos, float hitForce, float hitAngle)
	{
		if (healthPoint > 0)
			return false;

		// Clamped so that overkill never leaves health negative.
		healthPoint = 0;

		if (currentAction)
		{
			Action interrupted = currentAction;
			currentAction = null;
			interrupted.ActionInterrupted();
		}

		// A stunned enemy uses StunDie; if that cannot play, Die is tried.
		string label = currentState == "Stun" ? EnemyAnimationLabel.StunDie : EnemyAnimationLabel.Die;
		if (!PlayAnimation(label, false, true, true))
			PlayAnimation(EnemyAnimationLabel.Die, false, true, true);

		int side = sourcePos.x <= transform.position.x ? 1 : -1;
		Bounce(hitAngle * side, hitForce);

		isDamaged = true;
		SetNextState("Die");
		isDead = true;
		return true;
	}

	// death animation ended: fade out and go
	protected bool HandleDeathAnimation(string label)
	{
		if (label != EnemyAnimationLabel.Die && label != EnemyAnimationLabel.StunDie)
			return false;
		if (!isDead)
			return false;

		// Only the first end of a death label starts the fade and removal; later ends just report
		// it as handled.
		if (!deathHandled)
		{
			deathHandled = true;
			if (audioList)
				audioList.PlaySFX(AUDIO_ENUM.AUDIO_DIE);
			// Fades over dieWaitTime, the same wait OnDeath uses before removal.
			SetAnimationFadeColor(0.5f, 0.5f, 0.5f, 0f, dieWaitTime);
			StartCoroutine(OnDeath(dieWaitTime));
		}
		return true;
	}

	// removed after waitTime; a later call with a shorter wait brings it forward
	protected override IEnumerator OnDeath(float waitTime)
	{
		// Example: a call at 10 with wait 3 removes the enemy at 13; a later call at 11 with wait
		// 1 moves that to 12, while one with wait 5 changes nothing.
		float at = Time.time + Mathf.Max(0f, waitTime);
		if (deathRoutineStarted)
		{
			if (at < destroyTime)
				destroyTime = at;
			yield break;
		}
		deathRoutineStarted = true;
		destroyTime = at;

		while (Time.time < destroyTime)
			yield return null;

		// Clients only wait; removal is left to the server.
		if (Network.isClient)
			yield break;

		NetworkView view = GetComponent<NetworkView>();
		if (view && Network.isServer)
			Network.RemoveRPCs(view.viewID);
		Network.Destroy(gameObject);
	}

	public void SetDamageFlickerColor(int elemType)
	{
		Color color;
		// Fire, ice and lightning get their own tint; any other element flickers white.
		switch ((ElementType)elemType)
		{
			case ElementType.Fire: color = new Color(1f, 0.4f, 0.2f, 1f); break;
			case ElementType.Ice: color = new Color(0.52f, 0.79f, 0.92f, 1f); break;
			case ElementType.Lightning: color = new Color(1f, 1f, 0.4f, 1f); break;
			default: color = new Color(1f, 1f, 1f, 1f); break;
		}

		if (!swfAnimation)
			return;
		NetworkView view = swfAnimation.GetComponent<NetworkView>();
		if (view)
			view.RPC("NetworkSetFlickerColor", RPCMode.All, color.r, color.g, color.b, color.a, 0.1f, 2);
		else
			swfAnimation.NetworkSetFlickerColor(color.r, color.g, color.b, color.a, 0.1f, 2);
	}

	protected void SetAnimationColor(float r, float g, float b, float a)
	{
		if (!swfAnimation)
			return;
		NetworkView view = swfAnimation.GetComponent<NetworkView>();
		if (view)
			view.RPC("NetworkSetColor", RPCMode.All, r, g, b, a);
		else
			swfAnimation.NetworkSetColor(r, g, b, a);
	}

	protected void SetAnimationFadeColor(float r, float g, float b, float a, float duration)
	{
		if (!swfAnimation)
			return;
		NetworkView view = swfAnimation.GetComponent<NetworkView>();
		// Buffered, so a peer that joins later still receives the fade.
		if (view)
			view.RPC("NetworkSetFadeColor", RPCMode.AllBuffered, r, g, b, a, duration);
		else
			swfAnimation.NetworkSetFadeColor(r, g, b, a, duration);
	}

	/// <summary>
	/// Without a NetworkView, only InstantiateIce and EnableRenderer run locally; any other name
	/// does nothing.
	/// </summary>
	private void SendEnemyRPC(string rpcName, params object[] args)
	{
		NetworkView view = GetComponent<NetworkView>();
		if (view)
		{
			view.RPC(rpcName, RPCMode.All, args);
		}
		else if (rpcName == "InstantiateIce")
		{
			InstantiateIce();
		}
		else if (rpcName == "EnableRenderer")
		{
			EnableRenderer((bool)args[0]);
		}
	}

	[RPC]
	public void InstantiateIce()
	{
		int level = _damageSkillLevel;
		if (level < 0 || level >= freezeEffect.Length || level >= freezePosition.Length)
			return;
		if (!freezeEffect[level] || !freezePosition[level])
			return;

		Transform at = freezePosition[level];
		GameObject ice = (GameObject)Instantiate(freezeEffect[level], at.position, at.rotation);
		// Parented to the freeze point, so the ice follows it.
		ice.transform.parent = at;

		float duration = level < freezeDuration.Length ? freezeDuration[level] : defaultFreezeDuration;
		IceFreezeScript freeze = ice.GetComponent<IceFreezeScript>();
		if (freeze)
			freeze.SetFreezeDuration(duration);
		IceCubeScript cube = ice.GetComponent<IceCubeScript>();
		if (cube)
			cube.SetFreezeDuration(duration);
	}

	[RPC]
	public void EnableRenderer(bool enable)
	{
		// Inactive children are included.
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
			renderers[i].enabled = enable;
	}

	#endregion

	#region Events

	protected override void OnAnimationEnd(string label, int frame)
	{
		// Clients ignore animation ends; state changes come from the server.
		if (Network.isClient)
			return;

		base.OnAnimationEnd(label, frame);

		// A death label ends here; neither events nor the action hear it.
		if (HandleDeathAnimation(label))
			return;

		if (label == "Spawn" && currentState == "Spawn")
		{
			FinishSpawn();
		}
		else if (label == EnemyAnimationLabel.LightHitRecover)
		{
			SetInvincible(false);
			isDamaged = false;
			SetNextState("Idle");
		}
		else if (label == EnemyAnimationLabel.GetUp && (currentState == "Stun" || currentState == "Damaged"))
		{
			// GetUp ends Stun or Damaged; OnStunExecute also watches for it in case this branch is
			// not reached.
			SetNextState("Idle");
		}
		else if (label == EnemyAnimationLabel.Turn)
		{
			// After Turn, the run loop of the state it turned in starts again.
			if (currentState == "Chase")
				PlayAnimation(EnemyAnimationLabel.Chase, true, true);
			else if (currentState == "Flee")
				PlayAnimation(EnemyAnimationLabel.Flee, true, true);
		}

		if (eventObj)
			eventObj.OnAnimationEnd(label, gameObject);

		// Copied first, so an event may add itself to or remove itself from the list while being
		// told.
		EnemyEvent[] events = eventEnemyObjList.ToArray();
		for (int i = 0; i < events.Length; i++)
		{
			if (events[i])
				events[i].OnAnimationEnd(label, gameObject);
		}

		// the label that was playing when the action began is not one of the action's
		if (currentAction && label != labelBeforeAction)
			currentAction.ActionAnimationEnd(label, frame);
	}

	protected virtual void OnFrameEnter(string label, int frame)
	{
		if (Network.isClient)
			return;

		// The first frame of any other label ends the filter set when the action began.
		if (labelBeforeAction != null && label != labelBeforeAction)
			labelBeforeAction = null;

		if (currentAction)
			currentAction.ActionFrameEnter(label, frame);
	}

	protected override void OnFall()
	{
		base.OnFall();

		// base.OnFall runs on every peer; the events are told only on the server.
		if (Network.isClient)
			return;

		if (eventObj)
			eventObj.OnFall(gameObject);

		EnemyEvent[] events = eventEnemyObjList.ToArray();
		for (int i = 0; i < events.Length; i++)
		{
			if (events[i])
				events[i].OnFall(gameObject);
		}
	}

	protected override void OnLand()
	{
		base.OnLand();

		if (Network.isClient)
			return;

		if (eventObj)
			eventObj.OnLand(gameObject);

		EnemyEvent[] events = eventEnemyObjList.ToArray();
		for (int i = 0; i < events.Length; i++)
		{
			if (events[i])
				events[i].OnLand(gameObject);
		}

		// A landing reaches the running action after the events.
		if (currentAction)
			currentAction.ActionOnLand();
	}

	#endregion

	#region States

	protected override void OnIdleEnter()
	{
		// While flipcoroutine is set, the whole Idle setup is skipped, including clearing the
		// action and flags.
		if (flipcoroutine)
			return;

		currentAction = null;
		// Starts the hold clock that IsTargetInAnyActionRange measures.
		idleSince = Time.time;
		SetInterruptableAttack(true);
		isDamaged = false;
		SetInvincible(false);
		HitAnimationOff = false;
		if (motor)
			motor.canControl = true;
		SetVelocityMove(Vector3.zero);
		OnMove(0, 0);
		PlayAnimation(EnemyAnimationLabel.Idle, true, true);
	}

	protected override void OnIdleExecute()
	{
		if (isDead)
			return;

		if (!isSpawned)
		{
			// An enemy that is not yet spawned goes through Spawn first.
			SetNextState("Spawn");
			return;
		}

		if (isEventControlled || flipcoroutine || isElementalHit)
			return;

		// An idle enemy moving down with gravity on and off the ground switches to Fall.
		if (!IsGrounded() && GetGravityState() && GetVelocity().y < 0)
		{
			SetNextState("Fall");
			return;
		}

		if (!targetPlayer)
		{
			CheckForPlayer();
			if (!targetPlayer)
				return;
		}

		FaceTarget();

		// Example: an action that ended at 10 with DelayBetweenAction 0.5 allows no new choice
		// until after 10.5.
		bool allowDelay = delayDT > 0 ? Time.time - delayDT > DelayBetweenAction : true;
		if (!allowDelay)
			return;

		CheckInRangeForAction();
		if (currentAction)
			return;

		// out of every action's reach: go after the target
		if (!IsTargetInAnyActionRange())
		{
			float x, z;
			bool backOff;
			GetChaseMove(out x, out z, out backOff);
			// Chases only when a move is needed; inside the band, Idle waits.
			if (x != 0 || z != 0)
				SetNextState("Chase");
		}
	}

	protected virtual void OnChaseEnter()
	{
		noTurning = false;
		PlayAnimation(EnemyAnimationLabel.Chase, true, true);
		if (audioList)
			audioList.PlaySFX(AUDIO_ENUM.AUDIO_RUN);
	}

	protected virtual void OnChaseExecute()
	{
		if (isDead || isElementalHit)
			return;

		if (isEventControlled)
		{
			SetNextState("Idle");
			return;
		}

		if (!targetPlayer)
		{
			CheckForPlayer();
			if (!targetPlayer)
			{
				SetNextState("Idle");
				return;
			}
		}

		// An action can be chosen at any step of the chase.
		CheckInRangeForAction();
		if (currentAction)
			return;

		// Once in the band the enemy returns to Idle, which chooses the action when the delay
		// allows it.
		if (!ChaseTarget())
			SetNextState("Idle");
	}

	protected virtual void OnChaseExit()
	{
		OnMove(0, 0);
		if (audioList)
			audioList.StopSFX(AUDIO_ENUM.AUDIO_RUN);
	}

	protected virtual void OnFleeEnter()
	{
		noTurning = false;
		PlayAnimation(EnemyAnimationLabel.Flee, true, true);
		if (audioList)
			audioList.PlaySFX(AUDIO_ENUM.AUDIO_RUN);
	}

	protected virtual void OnFleeExecute()
	{
		if (isDead || isElementalHit)
			return;

		if (!targetPlayer)
		{
			SetNextState("Idle");
			return;
		}

		FleeFromTarget();
		CheckInRangeForAction();
		if (currentAction)
			return;

		// far out of every reach: stop running
		float maxFar = 2f;
		// The widest reach of any enabled action, at least 2; unlike the chase band, health
		// conditions are not checked here.
		for (int i = 0; i < actionList.Count; i++)
		{
			if (actionList[i] && actionList[i].enabled)
				maxFar = Mathf.Max(maxFar, actionList[i].rangeFarX);
		}
		if (distanceFromTargetXAxis > maxFar)
			SetNextState("Idle");
	}

	protected virtual void OnFleeExit()
	{
		SetVelocityMove(Vector3.zero);
		OnMove(0, 0);
		// Reset so that the next flee chooses its side afresh.
		fleeState = FleeState.Flee_Null;
		if (audioList)
			audioList.StopSFX(AUDIO_ENUM.AUDIO_RUN);
	}

	protected virtual void OnActionEnter()
	{
		if (!currentAction)
		{
			SetNextState("Idle");
			return;
		}

		OnMove(0, 0);
		SetVelocityMove(Vector3.zero);
		// Recorded before Execute, so a label the action starts is not the one filtered.
		labelBeforeAction = swfAnimation ? swfAnimation.GetCurrentLabel() : null;
		currentAction.Execute();
	}

	protected virtual void OnActionExecute()
	{
		if (currentAction)
			currentAction.ActionUpdate();
		else
			SetNextState("Idle");
	}

	protected virtual void OnActionExit()
	{
		// A normal end reaches ActionTerminated; an interrupted action was already cleared and
		// does not.
		if (currentAction)
			currentAction.ActionTerminated();

		currentAction = null;
		// Starts the DelayBetweenAction wait that Idle checks.
		delayDT = Time.time;
		SetInterruptableAttack(true);
	}

	protected override void OnDamagedEnter()
	{
		base.OnDamagedEnter();

		if (currentAction)
		{
			Action interrupted = currentAction;
			currentAction = null;
			interrupted.ActionInterrupted();
		}
	}

	protected override void OnDamagedExit()
	{
		base.OnDamagedExit();
		if (motor)
			motor.canControl = true;
	}

	protected virtual void OnStunEnter()
	{
		HitAnimationOff = false;
		StunDT = 0;
		gettingUp = false;
		SetInvincible(false);
		isDamaged = true;

		if (currentAction)
		{
			Action interrupted = currentAction;
			currentAction = null;
			interrupted.ActionInterrupted();
		}
		SetVelocityMove(Vector3.zero);
		OnMove(0, 0);
	}

	protected virtual void OnStunExecute()
	{
		// up once the get-up label has played (a subclass's OnAnimationEnd may not pass it on)
		if (gettingUp && swfAnimation.CheckHasEnded(EnemyAnimationLabel.GetUp))
			SetNextState("Idle");
		// Once getting up, only the end of that label matters and the timer stops.
		if (isDead || gettingUp)
			return;

		StunDT += Time.deltaTime;
		if (StunDT > StunDuration)
		{
			StunDT = 0;
			gettingUp = true;
			// Invincible while getting up; entering Idle clears it.
			SetInvincible(true);

			if (audioList)
				audioList.PlaySFX(AUDIO_ENUM.AUDIO_RECOVER);

			// With no GetUp label the enemy goes straight to Idle.
			if (!PlayAnimation(EnemyAnimationLabel.GetUp, false, true))
				SetNextState("Idle");
		}
	}

	protected virtual void OnStunExit()
	{
		gettingUp = false;
		isDamaged = false;
	}

	// put in the arena by a battle trigger: shows up, plays "Spawn" if it has one
	protected virtual void OnSpawnEnter()
	{
		stateTimer = 0f;
		SendEnemyRPC("EnableRenderer", true);
		// With no Spawn label the spawn finishes at once; otherwise its end finishes it in
		// OnAnimationEnd, or the 5 s limit in OnSpawnExecute does.
		if (!PlayAnimation("Spawn", false, true, true))
			FinishSpawn();
	}

	protected virtual void OnSpawnExecute()
	{
		stateTimer += Time.deltaTime;
		if (stateTimer > 5.0f)
			FinishSpawn();
	}

	protected void FinishSpawn()
	{
		isSpawned = true;
		SetNextState("Idle");
	}

	// driven by an event (BossEventTrigger, EnemyEvent): no AI
	protected virtual void OnEventEnter()
	{
		if (currentAction)
		{
			Action interrupted = currentAction;
			currentAction = null;
			interrupted.ActionInterrupted();
		}
		SetVelocityMove(Vector3.zero);
		OnMove(0, 0);
	}

	protected virtual void OnEventExecute()
	{
	}

	protected override void OnDieEnter()
	{
		// Runs once, even if Die is entered again.
		if (dieEntered)
			return;
		dieEntered = true;

		isDead = true;
		isDamaged = false;

		if (currentAction)
		{
			Action interrupted = currentAction;
			currentAction = null;
			interrupted.ActionInterrupted();
		}
		OnMove(0, 0);
		SetDisableMove(true);
		if (motor)
			motor.inputJump = false;

		// The battle trigger holding the enemy is told of its death.
		if (containment)
			containment.OnEnemyDead(this);

		// nothing to wait for: no death animation to end
		if (!HasLabel(EnemyAnimationLabel.Die) && !HasLabel(EnemyAnimationLabel.StunDie))
			StartCoroutine(OnDeath(dieWaitTime));
	}

	#endregion

	#region Helpers

	protected bool HasLabel(string label)
	{
		if (!swfAnimation || string.IsNullOrEmpty(label))
			return false;
		// A label counts if it exists on its own or in its Enter or Exit form.
		return swfAnimation.GetAnimationData(label) != null ||
			swfAnimation.GetAnimationData(label + "Enter") != null ||
			swfAnimation.GetAnimationData(label + "Exit") != null;
	}

	private void AddFrameListener()
	{
		// With no movieClip yet, nothing is added; the next OnEnable after Start tries again.
		if (frameListenerAdded || !swfAnimation || !swfAnimation.movieClip)
			return;
		swfAnimation.AddOnFrameEnterListener(OnFrameEnter);
		frameListenerAdded = true;
	}

	private bool IsUpdateHidden()
	{
		// Walks from the actual type up to EnemyLite, excluding it, looking for a parameterless
		// Update declared on each class.
		for (Type t = GetType(); t != null && t != typeof(EnemyLite); t = t.BaseType)
		{
			MethodInfo m = t.GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null)
				return !(m.IsVirtual && m.GetBaseDefinition().DeclaringType != t);
		}
		return false;
	}

	#endregion
}
