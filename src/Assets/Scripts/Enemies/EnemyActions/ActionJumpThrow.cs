using UnityEngine;

class ActionJumpThrow : Action
{
    public enum JumpThrowState
    {
        JumpOnStart = 0,
        JumpInAir = 1,
    }
    JumpThrowState state = JumpThrowState.JumpOnStart;

    public GameObject projectile;
    public Transform GunPosition;

	public float JumpDistance = 40f;
	public float JumpHeight = 15f;
	public float projectileSpeed = 90f;
	private Vector3 movement = Vector3.zero;
	private bool releasebomb = false;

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
		
	/*
	 * This function is called when animation from swf animation has ended. e.g. "Jump" animation has ended execute the first full movement.
	 */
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
			state = JumpThrowState.JumpInAir;
            if (enemy_.audioList) enemy_.audioList.PlaySFX(AUDIO_ENUM.AUDIO_JUMP);
		}
		
	}

	/*
	 * This will execute the attack via enemy.PlayAnimation();
	 */
	public override bool Execute()
	{
        base.Execute();
		ActionFlipEnemy();

        enemy_.PlayAnimation("Jump", false, true, true);
		return false;
	}
	
	/*
	 * Updates called on Enemy class or another action that is executed.
	 */
	public override void ActionUpdate()
	{
        base.ActionUpdate();
		if(!executedMove)
			return;
		// After enemy has left the ground, update his movement y component so it's not zero
		// If still grounded, no need to update anything

		if(JumpThrowState.JumpOnStart != state)
		{
			movement.y = enemy_.GetVelocity().y;

            if (movement.y < 0 && !releasebomb)
            {
                Debug.Log("throw de bomb");
                releasebomb = true;
                SpawnProjectile();
                enemy_.PlayAnimation("JumpThrow", false, true, true);
            }

			enemy_.SetVelocityMove(movement);
		}
	}

	/*
	 * Override ActionInterrupted. Turn the melee Collider off so the player will not receive damage.
	 * Note: must be careful about calling ActionInterrupted to prevent bugs.
	 */
	public override void ActionInterrupted()
	{
		state = JumpThrowState.JumpOnStart;
		if(enemy_.meleeBox[0])
        {
			// Turn the meleebox collider off and reset it to its position the next time the action is Executed.
			enemy_.meleeBox[0].GetComponent<Collider>().enabled = false;
		}
		base.ActionInterrupted();
        releasebomb = false;
	}
    
    public override void ActionOnLand()
	{
		ActionInterrupted();
		enemy_.SetNextState("Idle");
		enemy_.currentAction = null;
	}
	
    public virtual void SpawnProjectile()
    {
        GameObject inst = (GameObject)Network.Instantiate(projectile, GunPosition.transform.position, transform.rotation, 0);

        Vector3 direction = enemy_.targetPlayer.transform.position - enemy_.transform.position;
        direction.z = 0f;
        direction.Normalize();

        Debug.Log(inst);
        inst.GetComponent<Rigidbody>().velocity = direction * projectileSpeed;
    }
}
