/*
 * Runs a kangaroo charge as a chain of animations. Execute fixes a target point, clamps it in
 * depth and plays "ChargeReady"; when that ends, a delayed coroutine turns on Checkbox and sets
 * the charge velocity. ChargeUpdate re-applies that velocity until a stop test passes, then arms
 * the melee box and eases the speed to zero. The ends of "ChargeAttack" and "ChargeToIdle" stop
 * the enemy and return it to Idle.
 */
using UnityEngine;
using System.Collections;

class ActionKangarooCharge : ActionWildBeastCharge
{
	public float delay = 0.5f;
	
	public override void ActionAnimationEnd (string animlabel, int frame)
	{
		if(!executedMove)
			return;
		if(animlabel == "ChargeReady")
		{
			StartCoroutine(DelayPlayChargeAnimation(delay));
		}
		else if(animlabel == "ChargeAttack")
		{
			enemy_.SetVelocityMove(Vector3.zero);
			enemy_.OnMove(0f, 0f);
			enemy_.PlayAnimation("ChargeToIdle", false, true, false);
		}
		else if(animlabel == "ChargeToIdle")
		{
			enemy_.SetNextState("Idle");
			executedMove = false;
		}
	}
	
	protected override void ChargeUpdate()
	{
		enemy_.SetVelocityMove(diff);
		Vector3 diff_new = EndPosition - enemy_.transform.position;
		float distance = diff_new.magnitude;
		// The charge stops at a level edge, within stopDistance of EndPosition, once EndPosition's
		// x side flips against moveLeft (it was passed), or when the motor's x speed is zero.
		if(enemy_.hitEdge || distance < stopDistance || (diff_new.x < 0f && !moveLeft) || (diff_new.x >= 0f && moveLeft) || enemy_.GetMotorVector().x == 0f)
		{
			Checkbox.enabled = false;
			chargeState = ChargeStateEnum.ChargeHit;
			enemy_.meleeBox[0].AttackDatablockSetup(melee);
            StartCoroutine(LerpVelocity(0.5f));
		}
	}
	
	public override void ActionInterrupted ()
	{
		chargeState = ChargeStateEnum.None;
		enemy_.SetNextState("Idle");
		base.ActionInterrupted();
	}
	
	public override bool Execute() 
	{
		// A charge starts only from None, and ActionInterrupted is what resets chargeState to
		// None.
		if(ChargeStateEnum.None != chargeState)
			return false;
		
		cooldownDT = 0f;
		executedMove = true;
		activateCharge = true;
		enemy_.dmgBreak = dmgBreak;
		chargeState = ChargeStateEnum.ChargeEnter;
		
		ActionFlipEnemy();
		
		if(RechargeTimeVariance > 0f)
			currentVariance = Random.Range(-RechargeTimeVariance, RechargeTimeVariance);
		
		EndPosition = enemy_.transform.position;
		Vector3 diff = enemy_.targetPlayer.transform.position - enemy_.transform.position;
		diff.y = 0f;
		diff.Normalize();
		// The charge aims chargeDistance along the flat (y-free) direction to the player, with z
		// then kept within depthMoveLimit of the camera's zCenterPos.
		EndPosition += diff * chargeDistance;
		float depthMin = enemy_.GetCamera().zCenterPos - enemy_.depthMoveLimit;
		float depthMax = enemy_.GetCamera().zCenterPos + enemy_.depthMoveLimit;
		if(EndPosition.z > depthMax)
			EndPosition.z = depthMax;
		else if(EndPosition.z < depthMin)
			EndPosition.z = depthMin;
		
		enemy_.PlayAnimation("ChargeReady", false, true, true);
		return true;
	}

    protected IEnumerator LerpVelocity(float duration)
    {
        Vector3 currSpeed = enemy_.GetVelocity();
        float originalDur = duration;
        while (true)
        {
            duration -= Time.deltaTime;
            // The slowdown is linear: with duration 0.5 and a speed of 60, after 0.25s t is 0.5
            // and the speed is 30. t is set to exactly 0 once time runs out, so the loop ends.
            float t = (duration > 0f) ? duration / originalDur : 0f;
            Vector3 speed = Vector3.Lerp(Vector3.zero, currSpeed, t);
            enemy_.SetVelocityMove(speed);
            if (t == 0) yield break;
            yield return new WaitForEndOfFrame();
        }
    }




	protected IEnumerator DelayPlayChargeAnimation(float duration)
	{
		yield return new WaitForSeconds(duration);
		
		if(!executedMove)
			yield break;
		Checkbox.enabled = true;
		chargeState = ChargeStateEnum.Charge;
		// This overwrites the inherited diff with the direction to EndPosition scaled by
		// chargeSpeed. moveLeft records its x sign for the passing test in ChargeUpdate.
		diff = EndPosition - transform.position;
		diff.y = 0f;
		diff.Normalize();
		float speed = chargeSpeed;
		diff *= speed;
		if(diff.x < 0f)
			moveLeft = true;
		else
			moveLeft = false;
		enemy_.PlayAnimation("Charge", false, false);
		
	}
}
