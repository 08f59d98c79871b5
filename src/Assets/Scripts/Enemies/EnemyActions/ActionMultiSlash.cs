using UnityEngine;
using System.Collections;
/*
 *Comment: This enemy attack will behave just like an wall slide.
 First, he will teleport beside the player.
 Next, he will "inherit" the player's move by disabling his attack, disabling his move, and disabling his gravity.
 Next, he will teleport his way around and cut.
 Next, he will release the player and fall down the ground
 Next, he will return to idle
 */
public class ActionMultiSlash : Action
{
	enum EnemyState
	{
		teleportstart = 0,
		multiattack = 1,
		inair = 2
	}
	EnemyState state = EnemyState.teleportstart;
	
	public MeleeAttackDatablock melee;
	public string MeleeAnimLabel = "Melee5";
	public int num_of_slashes = 4;
	public float ydifference = 10f;
	public float dashspeed = 50f;

	private Vector3 movement = Vector3.zero;

	private Player target_toMultislash;
	private bool multiexecuting = false;
	private Coroutine multislashRoutine;
	
	protected override void Start()
	{
		base.Start();
	}
	
	void OnDestroy()
	{
		// This releases the player if the enemy is destroyed mid-combo.
		if(target_toMultislash != null)
		{
			//Re-Enable everything on player
			SetImpair(false);
		}
	}
	
	public override void ActionAnimationEnd (string animlabel, int frame)
	{
		if(!executedMove)
			return;
		
		// Any animation end other than the melee label ends the action.
		if(animlabel != MeleeAnimLabel )
		{
			executedMove = false;
			enemy_.SetNextState("Idle");
		}
	}
	
	/*
	 * Executes the multislash
	 */
	public override bool Execute()
	{
		base.Execute();
		if(enemy_.targetPlayer)
		{
			bool isgrounded = enemy_.targetPlayer.GetComponent<Player>().IsGrounded();
			if(isgrounded)
			{
				enemy_.SetNextState("Idle");
				return true;
			}
			else if(!isgrounded && !multiexecuting)
			{
				multislashRoutine = StartCoroutine(MultiSlash(num_of_slashes));
				return false;
			}
		}
		return true;
	}
	
	/*
	 * Called in Enemy's class Update, for checking player's distance from attack etc...
	 */
	public override void ActionUpdate()
	{
		base.ActionUpdate();
		if(!executedMove)
			return;
		if(state == EnemyState.inair)
		{
			// Vertical velocity is kept from the current motion while the stored dash is applied.
			movement.y = enemy_.GetVelocity().y;
			enemy_.SetVelocityMove(movement);
		}
	}
	
	/*
	 * Interrupt the jump attack midair, returning to its original setting 
	 */
	public override void ActionInterrupted ()
	{
		state = EnemyState.teleportstart;
		base.ActionInterrupted();
		if(enemy_.meleeBox[0])
			enemy_.meleeBox[0].GetComponent<Collider>().enabled = false;
		
		if(target_toMultislash != null)
		{
			// The routine is stopped before releasing the player. Otherwise its loop would call
			// SetImpair(true) again on the next frame.
			if(multislashRoutine != null)
				StopCoroutine(multislashRoutine);
			SetImpair(false);
			target_toMultislash = null;
		}
		multiexecuting = false;
		enemy_.SetNextState("Idle");
		executedMove = false;
		enemy_.currentAction = null;
	}
	
	/*
	 * For when enemy Lands on ground, most actions will return back to its original state
	 */
	public override void ActionOnLand ()
	{
		ActionInterrupted();
	}
	
	/*
	 * Compressed conditions for Execute()
	 */
	public override bool CheckToExecute()
	{
		// The vertical gap must exceed ydifference, with the target either above or below.
		return CheckInActionRange(enemy_.distanceFromTargetXAxis, enemy_.distanceFromTargetZAxis) && CheckHPCondition() && CheckCooldown() && Mathf.Abs(enemy_.transform.position.y - enemy_.targetPlayer.transform.position.y) > ydifference;
	}
	//For locking all impair
	void SetImpair(bool lockmove)
	{
		target_toMultislash.SetDisableAttack(lockmove);
		target_toMultislash.SetDisableMove(lockmove);
		// Gravity is turned off while the player is locked.
		target_toMultislash.SetGravity(!lockmove);
	}
	/*
	 * Multislash
	 */
	IEnumerator MultiSlash(int numofhits)
	{
		multiexecuting = true;
		Debug.Log ("Play Multislash");
		state = EnemyState.multiattack;
		bool isleft = true;
		int hitcount = 0;
		float attacktimer = 0.0f;
		Vector3 playerpos = enemy_.targetPlayer.transform.position;
		target_toMultislash = enemy_.targetPlayer;

		while(hitcount < numofhits)
		{
			//Must check if enemy is still alive, else stop the combo;
			if(!CheckHPCondition())break;

			//Start the combo
			enemy_.PlayAnimation(MeleeAnimLabel);
			enemy_.meleeBox[0].AttackDatablockSetup(melee);

			if(!isleft)
				enemy_.transform.position = new Vector3 (target_toMultislash.transform.position.x + 10f, target_toMultislash.transform.position.y - 10, target_toMultislash.transform.position.z);
			else
				enemy_.transform.position = new Vector3 (target_toMultislash.transform.position.x - 10f, target_toMultislash.transform.position.y - 10, target_toMultislash.transform.position.z);
			
			ActionFlipEnemy();
			
			Vector3 vec = enemy_.targetPlayer.transform.position - enemy_.transform.position;
			vec.z = 0f;
			vec.Normalize ();
			movement = vec * dashspeed;
			//This is the teleport time, multislash while the player's allexecute is false, to give illusion of stick to player
			while(attacktimer < 0.3f)
			{
				//Important. Ensure these boys dont move.
				SetImpair(true);
				target_toMultislash.transform.position = playerpos;
				enemy_.SetVelocityMove (movement);
				attacktimer += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			//Reset attack timer
			attacktimer = 0f;
			//Count attack done
			hitcount += 1;
			//Change teleport side (left to right);
			isleft = !isleft;
			yield return new WaitForEndOfFrame();
		}
		// The player is released and target_toMultislash is nulled before ActionInterrupted.
		// Because of this, ActionInterrupted skips StopCoroutine on this routine, which is still
		// running.
		SetImpair(false);
		target_toMultislash = null;
		state = EnemyState.inair;
		ActionInterrupted();
		// This is requested after ActionInterrupted has set Idle, so Fall is the last state
		// requested.
		enemy_.SetNextState("Fall");
		yield return null;
	}
}
