using UnityEngine;
using System.Collections;

/// <summary>
/// Kangaroo version of ActionJumpAttack, jump attack + slam.
/// </summary>
class ActionJumpAttackKangaroo : ActionJumpMelee
{
    public GameObject shockwaveInst;
    public Transform pounceWavePosition;
    protected bool jumpAtkAnimComplete;

	protected override void Start()
	{
		base.Start();
	}

	public override void ActionAnimationEnd (string animlabel, int frame)
	{
		if(!executedMove)
			return;
		
		if(animlabel == "JumpAttackHoldEnter")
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
			state = ActionJumpMelee.JumpMeleeState.JumpMeleeStateInAir;	
		}
		else if(animlabel == "JumpAttackHold")
		{
			StartCoroutine("DelayedJumpAttack");
		}
		else if(animlabel == "JumpAttack")
		{
			jumpAtkAnimComplete = true;
		}
		else if(animlabel == "JumpAttackRecover")
		{
			enemy_.SetNextState("Idle");
			executedMove = false;
		}
	}

	/*
	 * Executes "JumpAttackHold"
	 */
	public override bool Execute()
	{
        executedMove = true;
		cooldownDT = 0;	
		
		ActionFlipEnemy();
		
		enemy_.PlayAnimation("JumpAttackHold", false, true, true);
		return true;
	}
	
	public override void ActionOnLand()
	{
        if (state == JumpMeleeState.JumpMeleeStateStart) return;

		state = JumpMeleeState.JumpMeleeStateStart;
			
		GameObject obj = (GameObject)Network.Instantiate(shockwaveInst, pounceWavePosition.position, Quaternion.identity, 0);
		DamageCollider coll = obj.GetComponent<DamageCollider>();
		coll.damage = melee.damage;
		coll.hitForce = melee.hitForce;
		coll.hitAngle = melee.hitAngle;
		enemy_.SetVelocityMove(Vector3.zero);
		StopCoroutine("JumpAttackRecover");
		StartCoroutine("JumpAttackRecover");
	}

	/*
	 * Called in Enemy's class Update, for checking player's distance from attack etc...
	 */
	public override void ActionUpdate()
	{
		WakeRigidBody();
		if(!executedMove)
			return;
		// Check for change in state
		if(state == JumpMeleeState.JumpMeleeStateInAir)
		{
			// When vertical velocity is negative, change state to "In Attack state"
			if(enemy_.GetVelocity().y < 0f)
			{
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

    protected IEnumerator JumpAttackRecover()
    {
        while (true)
        {
            if (!executedMove) yield break;
            if (jumpAtkAnimComplete)
            {
                jumpAtkAnimComplete = false;
                enemy_.PlayAnimation("JumpAttackRecover", false, true, true);
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    protected override IEnumerator DelayedJumpAttack()
    {
        while (true)
        {
            if (!executedMove) yield break;
            if (state == JumpMeleeState.JumpMeleeStateInAttack)
            {
                // Wait for the desired moment for the attack to run.
                yield return new WaitForSeconds(durationDelay);
                enemy_.meleeBox[0].AttackDatablockSetup(melee);
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
