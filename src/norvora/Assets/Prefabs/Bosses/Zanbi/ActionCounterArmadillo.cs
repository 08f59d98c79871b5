/*
 * Runs a charging counter attack as a small state machine kept in chargeState. Execute fixes an
 * end point chargeDistance toward the target, clamped to the camera's depth band, and enters
 * ChargeEnter, during which ActionUpdate holds the enemy still. The end of "BlockAttackEnter"
 * starts Charge, in which ChargeUpdate drives the enemy at chargeSpeed until it reaches or passes
 * the end point or hits an edge; EventTriggerCallback can also end it early. Both endings arm the
 * melee box and go to ChargeHit, which resets the machine on the next update, and the end of
 * "BlockAttackExit" returns to Idle.
 */
using UnityEngine;

class ActionCounterArmadillo : Action
{
	
	public MeleeAttackDatablock melee;
	/// <summary>
	/// Gates ActionUpdate's state dispatch and is cleared together with chargeState on a hit or an
	/// interruption.
	/// </summary>
	protected bool activateCharge = false;
	protected bool moveLeft = false;
	
	public float chargeSpeed = 50f;
	public float chargeDistance = 50f;
	protected Vector3 EndPosition = Vector3.zero;
	protected Vector3 diff = Vector3.zero;
	/// <summary>
	/// Enabled only for the Charge state and disabled when it ends.
	/// </summary>
	public BoxCollider Checkbox;
	
	[HideInInspector]
	public ActionCharge.ChargeStateEnum chargeState = ActionCharge.ChargeStateEnum.None;
	
	protected override void Start()
	{
		base.Start();
	}//fn Start
	
	
	public override bool CheckToExecute()
	{
		return  (CheckInActionRange(enemy_.distanceFromTargetXAxis, enemy_.distanceFromTargetZAxis) && CheckHPCondition() && CheckCooldown());
	}//checktoexecute
	
	public override void ActionInterrupted()
	{
		
		if (enemy_.audioList)
		{
			enemy_.audioList.StopSFX(AUDIO_ENUM.AUDIO_COUNTERATK);
			enemy_.audioList.StopSFX(AUDIO_ENUM.AUDIO_CHARGELOOP);
		}
		activateCharge = false;
		chargeState = ActionCharge.ChargeStateEnum.None;
		if(enemy_.meleeBox[0])
			enemy_.meleeBox[0].GetComponent<Collider>().enabled = false;
		
		base.ActionInterrupted();
	}//fn
	
	public override void ActionAnimationEnd(string animlabel,int frame)
	{
		if(!executedMove)
			return;
		if(animlabel == "BlockAttackEnter")
		{
			Checkbox.enabled = true;
			chargeState = ActionCharge.ChargeStateEnum.Charge;
			diff = EndPosition - transform.position;
			diff.y = 0;
			diff.Normalize();
			diff = diff * chargeSpeed;
			// Records the starting side so ChargeUpdate can tell when the end point has been
			// passed.
			moveLeft = diff.x < 0 ? true : false;
			
			if(enemy_.audioList)
			{
				enemy_.audioList.PlaySFX(AUDIO_ENUM.AUDIO_CHARGELOOP);//sound charging
			}
		}
		else if(animlabel == "BlockAttackExit")
		{
			executedMove = false;
			enemy_.SetNextState("Idle");		
		}
	}//fn
	
	public override bool Execute()
	{
		// A charge still in progress blocks a new Execute, which returns false without resetting
		// anything.
		if(chargeState != ActionCharge.ChargeStateEnum.None)
			return false;
		activateCharge = true;
		ActionFlipEnemy();
		enemy_.dmgBreak = dmgBreak;
		base.Execute();
		if(RechargeTimeVariance > 0)//if cooldown time is more than 0
			currentVariance = Random.Range(-RechargeTimeVariance, RechargeTimeVariance);//give random cooldown time
		
		EndPosition = enemy_.transform.position;
		Vector3 diffr = enemy_.targetPlayer.transform.position - enemy_.transform.position;
		diffr.y = 0;
		diffr.Normalize();
		// For example, from x=0 with the target at x=-20 on the same depth, the end point is x=-50
		// with the default distance.
		EndPosition += diffr * chargeDistance;
		float zmin = enemy_.GetCamera().zCenterPos - enemy_.depthMoveLimit;
		float zmax = enemy_.GetCamera().zCenterPos + enemy_.depthMoveLimit;
		if(EndPosition.z > zmax)
			EndPosition.z = zmax;
		else if(EndPosition.z < zmin)
			EndPosition.z = zmin;
		
		chargeState = ActionCharge.ChargeStateEnum.ChargeEnter;
		
		if(enemy_.audioList)
		{
			enemy_.audioList.PlaySFX(AUDIO_ENUM.AUDIO_COUNTERATK);//sound charge start
		}
		enemy_.PlayAnimation("BlockAttack", true);
		return true;
	}//fn
	
	protected virtual void ChargeEnterUpdate()
	{
		enemy_.SetVelocityMove(Vector3.zero);
		enemy_.OnMove (0, 0);
	}//fn
	
	protected virtual void ChargeHitUpdate()
	{
		// Returns the machine to None one update after a hit, so Execute can be accepted again.
		chargeState = ActionCharge.ChargeStateEnum.None;
		activateCharge = false;
	}//fn
	
	public override void EventTriggerCallback()
	{
		if(executedMove && chargeState == ActionCharge.ChargeStateEnum.Charge)
		{
			chargeState = ActionCharge.ChargeStateEnum.ChargeHit;//press the charge state to hit state
			Checkbox.enabled = false;
			enemy_.OnMove (0, 0);
			enemy_.SetVelocityMove(Vector3.zero);
			if(enemy_.audioList)
				enemy_.audioList.StopSFX(AUDIO_ENUM.AUDIO_CHARGELOOP);
			enemy_.meleeBox[0].AttackDatablockSetup(melee);
		}
	}//fn
	
	protected virtual void ChargeUpdate()
	{
		enemy_.SetVelocityMove(diff);

		Vector3 lengthdiff = EndPosition - enemy_.transform.position;
		float length = lengthdiff.magnitude; 
		// Stops on an edge, within 0.5 units, or once the remaining x offset flips sign. In the
		// example, moving left toward x=-50 stops as soon as the enemy is at x >= -50.
		if(enemy_.hitEdge || length < 0.5f || (lengthdiff.x < 0 && !moveLeft) || (lengthdiff.x >= 0 && moveLeft))	
		{
			Checkbox.enabled = false;
			chargeState = ActionCharge.ChargeStateEnum.ChargeHit;//cancel charge state action	
			enemy_.OnMove (0, 0);
			if(enemy_.audioList)
				enemy_.audioList.StopSFX(AUDIO_ENUM.AUDIO_CHARGELOOP);
			enemy_.meleeBox[0].AttackDatablockSetup(melee);
			enemy_.SetVelocityMove(Vector3.zero);
		}
	}//fn

	public override void ActionUpdate()
	{
		base.ActionUpdate();
		
		if(activateCharge)
		{
			switch(chargeState)
			{
			case ActionCharge.ChargeStateEnum.ChargeEnter:
				ChargeEnterUpdate();
				break;
			case ActionCharge.ChargeStateEnum.Charge:
				ChargeUpdate();
				break;
			case ActionCharge.ChargeStateEnum.ChargeHit:
				ChargeHitUpdate();
				break;
			default:break;
			}
		}
	}//fn
}//class
