using UnityEngine;
using System;
using System.Collections;

class ActionJumpMelee : Action
{
	public MeleeAttackDatablock melee;
    public float JumpDistance = 40f;
    public float JumpHeight = 15f;
    public float durationDelay = 0.1f;

    #region Instance variables
	protected Vector3 movement = Vector3.zero;
    public enum JumpMeleeState
	{
		JumpMeleeStateStart = 0,
		JumpMeleeStateInAir = 1,
		JumpMeleeStateInAttack = 2
	}   
	protected JumpMeleeState state = JumpMeleeState.JumpMeleeStateStart;
    #endregion
	
	protected override void Start()
	{
		base.Start();
	}
	
	public override void ActionAnimationEnd (string animlabel, int frame)
	{
		if(!executedMove)
			return;
		// After "Jump" animation,assign velocity to the enemy 
		if(animlabel == "JumpEnter")
		{
			Vector3 targetpos = enemy_.targetPlayer.transform.position;
			// Calculate a vector from enemy to player in x axis.
			Vector3 diff = targetpos - enemy_.transform.position;
			diff.y = 0.0f;
			diff.Normalize();
			// Get the time of enemy reaching the player vertically via velocity formula: Vf2 = Vi2 + 2 * a * s
			// This is the vertical distance between the player and enemy
			float gravity = enemy_.GetGravity();
			float upTime = gravity != 0.0f ? Mathf.Sqrt(JumpHeight / gravity) * 2.0f : 0.0f;
			upTime = upTime < 0.0f ? upTime * -1 : upTime;
			float jumpVel = (JumpHeight + 0.5f * gravity * upTime * upTime) / upTime;
			
			// Full Duration for the enemy's arc to complete
			upTime *= 2f;
			// Recalculate the movespd via jump distance
			float movespd = JumpDistance / upTime;
			// Consolidate the x direction and movespd to get final velocity
			movement = diff * movespd;
			movement.y = jumpVel;
			
			// Set the jumpattack's velocity (starting vel)
			enemy_.SetVelocity(movement);
			
			// Start jump attack state
			state = JumpMeleeState.JumpMeleeStateInAir;
            if (enemy_.audioList) enemy_.audioList.PlaySFX(AUDIO_ENUM.AUDIO_JUMP);
        }
		else if(animlabel == "JumpAttackHold")
		{		
			StartCoroutine("DelayedJumpAttack");
		}
	}
	

	/*
	 * Executes "Jump"
	 */
	public override bool Execute()
	{
        base.Execute();
		ActionFlipEnemy();

        Debug.Log("PLAY JUMP");
		enemy_.PlayAnimation("Jump", false, true, true);
		return false;
	}

	
	/*
	 * Called in Enemy's class Update, for checking player's distance from attack etc...
	 */
	public override void ActionUpdate()
	{
        base.ActionUpdate();
		if(!executedMove)
			return;
		// Check for change in state
		if(state == JumpMeleeState.JumpMeleeStateInAir)
		{
			// When vertical velocity is negative, change state to "In Attack state"
			if(enemy_.GetVelocity().y < 0f)
			{
				enemy_.PlayAnimation("JumpAttackHold", false, true, true);
				state = JumpMeleeState.JumpMeleeStateInAttack;
			}
		}
		// After enemy has left the ground, update his movement y component so it's not zero
		// If still grounded, no need to update anything
		if(JumpMeleeState.JumpMeleeStateStart != state)
		{
			movement.y = enemy_.GetVelocity().y;
			enemy_.SetVelocityMove(movement);
		}
	}
	
	/*
	 * Interrupt the jump attack midair, returning to its original setting 
	 */
	public override void ActionInterrupted ()
	{
		state = JumpMeleeState.JumpMeleeStateStart;
		if(enemy_.meleeBox[0])
			enemy_.meleeBox[0].GetComponent<Collider>().enabled = false;

		base.ActionInterrupted();
	}
	
	/*
	 * For when enemy Lands on ground, most actions will return back to its original state
	 */
	public override void ActionOnLand ()
	{
		ActionInterrupted();
		enemy_.SetNextState("Idle");
		enemy_.currentAction = null;
	}
	
	/*
	 * Compressed conditions for Execute()
	 */
	public override bool CheckToExecute()
	{
		return CheckInActionRange(enemy_.distanceFromTargetXAxis, enemy_.distanceFromTargetZAxis) &&
				CheckHPCondition() &&
				CheckCooldown();
	}
	
	/*
	 * Coroutine after jumping has finished, Execute attack and assign the attack's Datablock (melee stats)
	 */
	protected virtual IEnumerator DelayedJumpAttack()
	{
		// Wait for the desired moment for the attack to run.
		yield return new WaitForSeconds(durationDelay);
		if(!executedMove)
			yield break;
		enemy_.meleeBox[0].AttackDatablockSetup(melee);
	}

}
