/*
 * Makes a chameleon enemy leap straight up, spin in place, then dive-stab at the target player.
 * The end of JumpEnter launches the jump, ActionUpdate starts the Spin coroutine once the enemy
 * starts falling, and Spin hands off to ShootingJumpAttack, which fires the enemy along a clamped
 * downward direction with its melee box live. Landing runs the interrupt logic, plays Land, spawns
 * a networked explosion and clears the current action, and the end of Land returns the enemy to
 * Idle.
 */
using UnityEngine;
using System.Collections;

class ActionChameleonJumpAttack : Action
{
	public MeleeAttackDatablock melee;
	public float JumpHeight = 50.0f;
	public float durationDelay = 0.1f;
	
	protected JumpMeleeState state;
	protected Vector3 movement = Vector3.up;

	public Vector3 explosionOffset = Vector3.zero;
	private Vector3 attackDir;
	public GameObject explosion;
	private bool checkDiveInterrupted;
	public enum JumpMeleeState
	{
		JumpMeleeStateStart,
		JumpMeleeStateInAir,
		JumpMeleeStateInAttack,
	}

	protected override void Start ()
	{
		base.Start ();
	
	}

	public override void ActionAnimationEnd (string animlabel, int frame)
	{
		if (!executedMove) {
			return;	
		}
		if (animlabel == "JumpEnter") {
			checkDiveInterrupted = false;
			Vector3 velocity = Vector3.up * JumpHeight;
			enemy_.SetVelocity(velocity);
			state = JumpMeleeState.JumpMeleeStateInAir;
			if (enemy_.audioList) {
				enemy_.audioList.PlaySFX (AUDIO_ENUM.AUDIO_JUMP);
			}
		} else if (animlabel == "Land") {
			enemy_.SetNextState ("Idle");
		}
	}

	public override bool Execute ()
	{
		base.Execute ();
		ActionFlipEnemy ();
		enemy_.PlayAnimation ("Jump", false, true, true, false, 0.0f, 0.0f);
		
		return false;
	}

	public override void ActionUpdate ()
	{
		base.ActionUpdate ();
		if (!executedMove) {
			return;	
		}
		
		if (state == JumpMeleeState.JumpMeleeStateInAir) {
			// A negative vertical speed marks the top of the jump and triggers the spin.
			if (enemy_.GetVelocity ().y < 0) {
			enemy_.PlayAnimation ("DiveSpin", true, true, true, false, 0.0f, 0.0f);
				StartCoroutine ("Spin");
				state = JumpMeleeState.JumpMeleeStateInAttack;
			}
		} 

		if (state != JumpMeleeState.JumpMeleeStateStart) {
			movement = enemy_.GetVelocity ();
			enemy_.SetVelocityMove (movement);
		}
	}

	public override void ActionInterrupted ()
	{
		checkDiveInterrupted = true;
		state = JumpMeleeState.JumpMeleeStateStart;
		if (enemy_.meleeBox [0]) {
			enemy_.meleeBox [0].GetComponent<Collider> ().enabled = false;	
		}
		base.ActionInterrupted ();
	}

	public override void ActionOnLand ()
	{
		// Reuses the interrupt path to set checkDiveInterrupted, reset the state and disable the
		// melee collider before the landing effects run.
		ActionInterrupted ();
		enemy_.SetVelocity (Vector3.zero);
		enemy_.PlayAnimation ("Land", false, true, true, false, 0.0f, 0.0f);
		enemy_.currentAction = null;
		Debug.Log ("Display explode");
		GameObject instance = (GameObject)Network.Instantiate (explosion, transform.position + explosionOffset, Quaternion.identity, 0);
		instance.GetComponent<Shockwave> ().SetParam (0f, 0f, 0f, 1);
	}

	public override bool CheckToExecute ()
	{
		//perform parameter checking
   		return CheckInActionRange (enemy_.distanceFromTargetXAxis, enemy_.distanceFromTargetZAxis) && CheckHPCondition () && CheckCooldown ();
	}

	protected virtual IEnumerator ShootingJumpAttack ()
	{
		yield return new WaitForEndOfFrame ();
		enemy_.PlayAnimation ("DiveStab", false, true, true, false, 0.0f, 0.0f);
		enemy_.meleeBox [0].AttackDatablockSetup (melee);
		enemy_.meleeBox [0].GetComponent<Collider> ().enabled = true;
		attackDir.y += 0.2f;// just to make sure it hits the ground
		enemy_.SetVelocity (attackDir * 200f);
	}

	protected virtual IEnumerator Spin ()
	{
		attackDir = enemy_.targetPlayer.transform.position - enemy_.transform.position;	
		attackDir.Normalize ();
		// Forces the dive downward even when the target is above.
		if (attackDir.y > 0) {
			attackDir.y = -attackDir.y;	
		}

		// Clamps mostly horizontal dives; for example, normalized (0.95, -0.31) becomes (0.9,
		// -0.3), which ShootingJumpAttack raises to (0.9, -0.1) and scales to an x and y velocity
		// of 180 and -20.
		if (Mathf.Abs(attackDir.x)  > Mathf.Abs(attackDir.y)) {
			if (attackDir.x > 0 && attackDir.x > 0.9f) {
				attackDir.x = 0.9f;
				attackDir.y = -0.3f;
			} else if (attackDir.x < 0 && attackDir.x < -0.9f) {
				attackDir.x = -0.9f;
				attackDir.y = -0.3f;
			}
		} else if (Mathf.Abs(attackDir.x)  < Mathf.Abs(attackDir.y)) {
			if (attackDir.x > 0 && attackDir.y > 0) {
				attackDir.x = 0.3f;
				attackDir.y = -attackDir.y;
			} else if (attackDir.x < 0 && attackDir.y < -0.9f) {
				attackDir.x = -0.3f;
				attackDir.y = -0.9f;	
			}
		}

		float spinTime = 0;
		float waitTime = 0.8f;
		// Zeroes velocity every frame for 0.8 seconds so the enemy hangs in the air during the
		// spin.
		while (spinTime < waitTime) {
			spinTime += Time.deltaTime;
			enemy_.SetVelocity (Vector3.zero);
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
		
		// ActionInterrupted sets this flag, including when called from ActionOnLand, and only the
		// end of JumpEnter clears it, so an interrupted or landed enemy skips the stab.
		if (!checkDiveInterrupted) {
			StartCoroutine ("ShootingJumpAttack");
		}
	}
}
