using UnityEngine;
using System.Collections;

/// <summary>
/// This enemy jumps back after executed, it will fall back on the ground vertically then will execute an action with a delay.
/// </summary>
class ActionJumpBackAction : Action
{
	public Action action;
	public float JumpDistance = 18f;
	public float JumpHeight = 4f;
	protected Vector3 movement = Vector3.zero;

	protected override void Start()
	{
		base.Start();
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
	
	public override void ActionAnimationEnd (string animlabel, int frame)
	{
		if(!executedMove)
			return;
		
		if(animlabel == "JumpBackwardEnter")
		{
			// Get the opposite direction the enemy is facing
			Vector3 diff = (enemy_.IsFlipped()) ? new Vector3(1f, 0f, 0f) : new Vector3(-1f, 0f, 0f);
			// Get the duration of enemy jumping up and falling
			float gravity = enemy_.GetGravity();
			float upTime = gravity != 0f ? Mathf.Sqrt(JumpHeight / gravity) * 2f : 0f;
			upTime = upTime < 0f ? upTime * -1 : upTime;
			float jumpVel = (JumpHeight + 0.5f * gravity * upTime * upTime) / upTime;
			
			// Full Duration for the enemy's arc to complete
			upTime *= 2f;
			// Get movespd via jump distance
			float movespd = JumpDistance / upTime;
			// Consolidate the x direction and movespd to get final velocity
			movement = diff * movespd;
			movement.y = jumpVel;
			
			enemy_.SetVelocity(movement);
			// Coroutine update to update the upated velocity
			StartCoroutine("UpdateJumpBackward");
			return;
		}
		else if(animlabel == "BLand")
		{
			if(action)
			{
				action.Execute();
				enemy_.currentAction.ActionTerminated();
				enemy_.currentAction = action;
			}
			return;
		}
	}

	public override void ActionOnLand()
	{
		enemy_.SetVelocityMove(Vector3.zero);
	}
	
	/*
	 * Override ActionInterrupted. Turn the melee Collider off so the player will not receive damage.
	 */
	public override void ActionInterrupted()
	{
		if(enemy_.meleeBox[0])
		{
			// Turn the meleebox collider off and reset it to its position the next time the action is Executed.
			enemy_.meleeBox[0].GetComponent<Collider>().enabled = false;
		}
		base.ActionInterrupted();
	}
	
	/*
	 * Update Action, for checking player's distance from attack etc...
	 */
	public override void ActionUpdate () 
	{
		base.ActionUpdate();
	}
	
	/*
	 * Executes "JumpBackward"
	 * Return true if action is executed, else return false.
	 */
	public override bool Execute()
	{
		enemy_.dmgBreak = dmgBreak;
		if(!executedMove)
		{
			base.Execute();
			
			if(enemy_.audioList)
				enemy_.audioList.PlaySFX(AUDIO_ENUM.AUDIO_JUMPBACK);
			enemy_.PlayAnimation("JumpBackward", false, true, true);
			return true;
		}
		return false;
	}

	protected IEnumerator UpdateJumpBackward()
	{
		while(true)
		{
			if(!executedMove)
				yield break;

			// Hit the edge? Stop moving in the x axis
			if(enemy_.hitEdge)
				movement.x = 0.0f;
			
			movement.y = enemy_.GetVelocity().y;
			enemy_.SetVelocityMove(movement);
			
			// When the vertical speed is zero, make it play BFall animation and end the update cycle
			if(enemy_.GetVelocity().y <= 0)
			{
				enemy_.PlayAnimation("BFall", false, true, true);
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		
		// Falling updates
		while(true)
		{
			if(!executedMove)
				yield break;

			// Hit the edge? Stop moving
			if(enemy_.hitEdge)
				movement.x = 0.0f;
			
			movement.y = enemy_.GetVelocity().y;
			enemy_.SetVelocityMove(movement);
			// When grounded, make it play BLand animation, make movement vector zero, and update velocity of the rigidbody
			if(enemy_.IsGrounded())
			{
				enemy_.SetVelocityMove(Vector3.zero);
				enemy_.PlayAnimation("BLand",false, true, false);
				break;
			}
			yield return new WaitForEndOfFrame();
		}
	}
}
