/*
 * Drives a boar enemy's counter pounce. Execute aims a jump at the target player, marks the enemy
 * invincible and plays the wind-up; animation-end callbacks and ActionUpdate then step the
 * PounceState machine through delay, rise and fall, and ActionOnLand spawns a networked shockwave.
 * Execute must run first, since it fills movement and jumpVel for the later steps. After the
 * landing animation the move either hands control to CounterActionAgain or exits to Idle.
 */
using UnityEngine;

class ActionBoarCounter : Action
{
	public float damage = 10.0f;
	public GameObject shockwaveInst;
	public Transform pounceWavePosition;
	public float hitForce;
	public float hitAngle;
	
	public float speed = 1.0f;
	public float CounterAgainChance = 1.0f;
	private float offsetjump = 0.0f;
	
	public float pounceDelayTime = 0.3f;
	
	protected Vector3 destination;
	protected Vector3 dir;
	protected float jumpVel;
	protected float pounceDt;
	
	public Vector3 movement;
	public Action CounterActionAgain;
	
	/// <summary>
	/// Only Ready, Up and Down need per-frame work in ActionUpdate; None waits for the wind-up
	/// animation to end and Attack is set on landing.
	/// </summary>
	public PounceState state;

	public enum PounceState
	{
		Pounce_None,
		Pounce_Ready,
		Pounce_Up,
		Pounce_Down,
		Pounce_Attack,
	}
	
	protected override void Start ()
	{
		base.Start ();
		
	}
	
	public override bool CheckToExecute ()
	{
   		return CheckInActionRange (enemy_.distanceFromTargetXAxis, enemy_.distanceFromTargetZAxis) && CheckHPCondition () && CheckCooldown ();
	}
	
	public void AttackWave()
	{
		GameObject instance = (GameObject)Network.Instantiate (shockwaveInst, pounceWavePosition.position, Quaternion.identity, 0);

		if (enemy_.IsFlipped ()) {
			instance.transform.localScale = new Vector3 (-1.0f, 1.0f, 1.0f);
		}
		
		instance.GetComponent<ShockwaveStomp> ().SetParam (damage, hitForce, hitAngle, 1, 0.1f);
	}
	
	public override void ActionAnimationEnd (string animlabel, int frame)
	{
		if (!executedMove) {
			return;	
		}

		if (animlabel == "BlockCounter") {
			executedMove = false;
			enemy_.SetNextState ("Idle");
		}
		
		if (animlabel == "BlockJumpEnterA") {
			state = PounceState.Pounce_Ready;
		}
		if (animlabel == "BlockJump") {
			enemy_.PlayAnimation ("BlockJumpFall", false, true, true, false, 0.0f, 0.0f);
		}
		
		if (animlabel == "BlockJumpFall") {
		} else if (animlabel == "BlockJumpLand") {
			// With the default CounterAgainChance of 1.0 this test always passes, so the follow-up
			// runs whenever one is assigned; a value of 0 passes only when Random.Range returns
			// exactly 0.
			float chance = Random.Range (0.0f, 1.0f);	
			if (chance <= CounterAgainChance) {
				if (CounterActionAgain) {
					enemy_.currentAction = CounterActionAgain;
					CounterActionAgain.Execute ();
					// The follow-up action now owns the enemy, so this one stops reacting to
					// animation ends.
					executedMove = false;
				} else {	
					enemy_.PlayAnimation ("BlockJumpExitA", false, true, false, false, 0.0f, 0.0f);
				}
			} else {
				enemy_.PlayAnimation ("BlockJumpExitA", false, true, false, false, 0.0f, 0.0f);
			}	
		} else if (animlabel == "BlockJumpExitA") {
			executedMove = false;
			enemy_.SetNextState ("Idle");
		}

	}

	public override bool Execute ()
	{
		if (!executedMove) {
			base.Execute ();
			enemy_.isInvincible = true;
			ActionFlipEnemy ();
			
			if (enemy_ == null) {
				Debug.Log ("enemy null");
			} else if (enemy_.targetPlayer == null) {
				Debug.Log ("Enemy target null");
			}
			destination = enemy_.targetPlayer.transform.position;
			float distance = Vector3.Distance (destination, transform.position);

			
			if (enemy_.targetPlayer.transform.position.x > transform.position.x) {
				destination.x -= offsetjump;
			} else {
				destination.x += offsetjump;
			}	
			destination.y = 0.0f;
			
			state = PounceState.Pounce_None;
			
			enemy_.PlayAnimation ("BlockJumpEnterA", false, true, true, false, 0.0f, 0.0f);

			dir = destination - enemy_.transform.position;
			dir.y = 0;
			dir.Normalize ();
			
			movement = dir * speed;
		
			// Horizontal distance divided by horizontal speed gives the flight time; for example,
			// a target 20 units to the right on the same z with speed 1 gives movement.x = 1 and
			// timetoland = 20.
			float timetoland = (destination.x - transform.position.x) / movement.x;
		
			float gravity = enemy_.GetGravity ();
			// This reduces to half of gravity times the flight time; with gravity 4 and timetoland
			// 20 it gives 40, which the next line raises to the floor of 50.
			jumpVel = 0.5f * gravity * timetoland * timetoland / timetoland;

			jumpVel = Mathf.Max (jumpVel, 50f);
			movement.y = jumpVel;
			Debug.Log ("Starting vel y : " + movement.y);

			return true;

		}
		
		return false;
	
	}
	public override void ActionOnLand ()
	{
		enemy_.SetVelocityMove (Vector3.zero);
		enemy_.PlayAnimation ("BlockJumpLand", false, true, true, false, 0.0f, 0.0f);
		AttackWave();
		state = PounceState.Pounce_Attack;
		
	}
	
	public override void ActionInterrupted ()
	{
		if (enemy_.meleeBox [0]) {
			enemy_.meleeBox [0].GetComponent<Collider> ().enabled = false;	
		}
		base.ActionInterrupted ();
		Debug.Log("Interruppted");
	}

	public override void ActionUpdate ()
	{
		base.ActionUpdate ();
		
		switch (state) {
		case PounceState.Pounce_None:
			break;

		case PounceState.Pounce_Ready:
			pounceDt += Time.deltaTime;
			// Launches once pounceDt exceeds pounceDelayTime, and resets it so the next pounce
			// counts from zero.
			if (pounceDelayTime < pounceDt) {
				pounceDt = 0;
				enemy_.SetVelocity (movement);
				state = PounceState.Pounce_Up;
				enemy_.PlayAnimation ("BlockJump", false, true, true, false, 0.0f, 0.0f);
			}
			break;
			
		case PounceState.Pounce_Up:
			if (movement.y >= 0) {
				if (enemy_.GetVelocity().y <= 0) {
					state = PounceState.Pounce_Down;
				}
			}
			// Keeps the horizontal pounce speed fixed while taking the current vertical speed from
			// the enemy, so only the vertical part of the arc changes.
			movement.y = enemy_.GetVelocity ().y;
			enemy_.SetVelocity (movement);
			
			break;

		case PounceState.Pounce_Down:			
			if (enemy_.IsGrounded()) {
				enemy_.SetVelocity (Vector3.zero);
				state = PounceState.Pounce_Attack;
			}
			movement.y = enemy_.GetVelocity ().y;
			enemy_.SetVelocity (movement);
			break;
		}
	}
	

}
