/*
 * Runs a counter move as a chain of phases, each started by the end of the previous animation: a
 * block-to-idle animation, then a backward jump, a fall, and a landing. On landing it hands
 * control to a follow-up action or goes back to idle. ActionAnimationEnd writes the jump velocity
 * into movement, and the coroutine reads it every frame. Clearing executedMove stops that
 * coroutine.
 */
using UnityEngine;
using System.Collections;

class ActionCounterRat1 : Action
{
	public Action action;
	public float JumpDistance = 18;
	public float JumpHeight = 4;
	protected Vector3 movement = Vector3.zero;
	
	protected override void Start()
	{
		base.Start();	
	}//fn Start
	
	public override bool CheckToExecute()
	{
		return  (CheckInActionRange(enemy_.distanceFromTargetXAxis,enemy_.distanceFromTargetZAxis)		
		&& CheckHPCondition() && CheckCooldown());
	}//checktoexecute
	
	public override void ActionAnimationEnd(string animlabel,int frame)
	{
		if(!executedMove)
			return;
		if(animlabel == "BlockToIdle")
		{
			
			if(enemy_.audioList)
			{
				enemy_.audioList.PlaySFX(AUDIO_ENUM.AUDIO_JUMPBACK);
			}//sound jump backward
			enemy_.PlayAnimation("JumpBackward", false, true, true);	
		}
		else if(animlabel == "JumpBackwardEnter")
		{
			// The enemy jumps away from the way it faces, which is +x when flipped.
			Vector3 dir =  enemy_.IsFlipped()? new Vector3(1,0,0) : new Vector3(-1,0,0);
			float gravity = enemy_.GetGravity();
			// With JumpHeight 4 and gravity 1, timeTaken is 4 and jumpVel is (4 + 8) / 4 = 3.
			// timeTaken is then doubled to 8, which gives a horizontal speed of 18 / 8 = 2.25.
			float timeTaken = (gravity != 0) ? Mathf.Sqrt(JumpHeight/gravity) * 2 : 0;
			timeTaken = timeTaken < 0 ? timeTaken * -1 : timeTaken;
			float jumpVel = (JumpHeight + 0.5f * gravity * timeTaken * timeTaken)/timeTaken;
			timeTaken *= 2;
			float movementSpeed = JumpDistance/timeTaken;
			movement = dir * movementSpeed;
			movement.y = jumpVel;
			enemy_.SetVelocity(movement);
			StartCoroutine("UpdateJumpBackward");
		}
		else if(animlabel == "BLand")
		{
			// The follow-up action is started before this action is terminated and replaced as
			// currentAction.
			if(action && enemy_.targetPlayer)
			{
				if(enemy_.audioList)
				{
					enemy_.audioList.PlaySFX(AUDIO_ENUM.AUDIO_COUNTERATK);//sound counter attack ready
				}//sound jump end
				action.Execute();
				enemy_.currentAction.ActionTerminated();
				enemy_.currentAction = action;
			}
			else
			{
				enemy_.currentAction.ActionTerminated();
				enemy_.SetNextState("Idle");
			}
		}		
	}//fn
	
	public override void ActionOnLand()
	{
		enemy_.SetVelocityMove(Vector3.zero);
	}//fn
	
	public override void ActionInterrupted()
	{
		base.ActionInterrupted();	
	}//fn
	
	public override void ActionUpdate()
	{
		base.ActionUpdate();
	}//fn
	
	public override bool Execute()
	{
		enemy_.dmgBreak = dmgBreak;
		// dmgBreak is set even when the call is refused because the move is already running.
		if(!executedMove)
		{
			base.Execute();
			enemy_.PlayAnimation("BlockToIdle");
			return true;
		}
		return false;
	}//fn
	
	protected IEnumerator UpdateJumpBackward()
	{
		while(true)
		{
			if(!executedMove)
				yield break;
			if(enemy_.hitEdge)
				movement.x = 0;
			// Copying the current vertical velocity leaves gravity in control of y, while x keeps
			// the jump speed. The speed drops to zero once an edge is hit.
			movement.y = enemy_.GetVelocity().y;
			enemy_.SetVelocityMove(movement);
			// When the enemy stops rising, it switches to the fall animation and to the landing
			// loop below.
			if(enemy_.GetVelocity().y <= 0)
			{
				enemy_.PlayAnimation("BFall", false, true, true);
				break;
			}
			yield return new WaitForEndOfFrame();	
		}
		while(true)
		{
			if(!executedMove)
				yield break;
			if(enemy_.hitEdge)
				movement.x = 0;
			movement.y = enemy_.GetVelocity().y;
			enemy_.SetVelocityMove(movement);
			// The landing loop exits only when executedMove is cleared.
			if(enemy_.IsGrounded())
			{
				enemy_.SetVelocityMove(Vector3.zero);
				enemy_.PlayAnimation("BLand");
			}
			yield return new WaitForEndOfFrame();	
		}
	}//fn
	
}//class
