/*
 * Drives a pounce in which the enemy crouches, waits, then leaps at where the target stood when
 * the action started. On landing it spawns a networked shockwave that carries this action's
 * damage, force and angle. Execute precomputes the launch velocity, animation-end callbacks move
 * the state from None to Ready and from Attack into recovery, and ActionUpdate steps through
 * Ready, Up and Down. These callbacks share the state, movement and pounceDt fields, so Execute
 * has to run first.
 */
using UnityEngine;

/// <summary>
/// This is a wildbeast like action. He will jump towards the player and slam the ground on landing.
/// </summary>
class ActionPounce : Action
{
    /// <summary>
    /// Stages in the order the pounce passes through them; Pounce_None means the crouch animation
    /// is still playing.
    /// </summary>
    public enum PounceState
    {
        Pounce_None = 0,
        Pounce_Ready = 1,
        Pounce_Up = 2,
        Pounce_Down = 3,
        Pounce_Attack = 4
    }

    public GameObject shockwaveInst;
    public Transform pounceWavePosition;
    public float hitForce;
    public float hitAngle;
	public float damage = 10f;
	public float speed = 100f;
	public float pounceDelayTime = 0.3f;
	
	/// <summary>
	/// The target's position is sampled once in Execute, so the leap does not follow a player who
	/// moves afterwards.
	/// </summary>
	protected Vector3 destination;
	protected Vector3 dir;
	protected float jumpVel;
	
	protected Vector3 movement;   
	public PounceState state;
	protected float pounceDt;
	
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
	 * This function is called when animation from swf animation has ended. e.g. "attackonce" animation has ended execute the first full movement.
	 */
	public override void ActionAnimationEnd (string animlabel, int frame)
	{
		if(!executedMove)
			return;
		
		if(state == PounceState.Pounce_Attack)
		{
			if(animlabel == "PounceAttack")
			{
                if (enemy_.audioList)
                    enemy_.audioList.PlaySFX(AUDIO_ENUM.AUDIO_POUNCEATTACK_LAND);

				GameObject obj = (GameObject)Network.Instantiate(shockwaveInst, pounceWavePosition.position, Quaternion.identity, 0);
				DamageCollider coll = obj.GetComponent<DamageCollider>();
				coll.damage = damage;
				coll.hitForce = hitForce;
				coll.hitAngle = hitAngle;
				enemy_.PlayAnimation("PounceRecover",false, false);
            }
			else if(animlabel == "PounceRecover")
			{
				executedMove = false;
				enemy_.SetNextState("Idle");		
			}
		}
		else if(state == PounceState.Pounce_None && animlabel == "PounceReady")
		{
			state = PounceState.Pounce_Ready;
		}
	}
	
	/*
	 * This will execute the attack via enemy.PlayAnimation();
	 */
	public override bool Execute()
	{
		if(!executedMove)
		{
			base.Execute();

			ActionFlipEnemy();
			
			destination = enemy_.targetPlayer.transform.position;
			destination.y = 0f;
			state = PounceState.Pounce_None;
            if (enemy_.audioList)
                enemy_.audioList.PlaySFX(AUDIO_ENUM.AUDIO_POUNCEATTACK_JUMP);
			enemy_.PlayAnimation("PounceReady", false, true, true);
			dir = destination - enemy_.transform.position;
			dir.y = 0f;
			dir.Normalize();
			movement = dir * speed;
			
			// For example, a target 50 units away along x with speed 100 gives movement.x = 100
			// and timeToLand = 0.5.
			float timeToLand = (destination.x - base.transform.position.x) / movement.x;
			float gravity = enemy_.GetGravity();
			// The t*t/t reduces to 0.5 * gravity * timeToLand; with timeToLand = 0.5 this is 0.25
			// * gravity.
			jumpVel = 0.5f * gravity * timeToLand * timeToLand / timeToLand;
			movement.y = jumpVel;
            return true;
		}
		return false;
	}
	
	/// <summary>
	/// Does the same as the grounded branch of Pounce_Down, so either landing path enters
	/// Pounce_Attack.
	/// </summary>
	public override void ActionOnLand()
	{
		enemy_.SetVelocityMove(Vector3.zero);
		enemy_.PlayAnimation("PounceAttack", false, true);
		state = PounceState.Pounce_Attack;
	}
	
	public override void ActionInterrupted()
	{
        // Resetting the timer and state keeps a later Execute from resuming partway through a
        // pounce.
        pounceDt = 0f;
        state = PounceState.Pounce_None;
        if (enemy_.audioList)
        {
            enemy_.audioList.StopSFX(AUDIO_ENUM.AUDIO_POUNCEATTACK_JUMP);
            enemy_.audioList.StopSFX(AUDIO_ENUM.AUDIO_POUNCEATTACK_LAND);
        }
        base.ActionInterrupted();
	}
	
	public override void ActionUpdate()
	{
		base.ActionUpdate();
		switch(state)
		{
		case PounceState.Pounce_None: break;
		case PounceState.Pounce_Ready:
			// Waits until more than pounceDelayTime has passed since PounceReady ended before
			// launching.
			pounceDt += Time.deltaTime;
			if(pounceDelayTime < pounceDt)
			{
				pounceDt = 0f;
				enemy_.SetVelocity(movement);
				// The launch speed is applied once; zeroing y lets the Pounce_Up check pass on its
				// first frame.
				movement.y = 0f;
				state = PounceState.Pounce_Up;
				enemy_.PlayAnimation("PounceUp", false, true, true);
			}
			break;
		case PounceState.Pounce_Up:
			// From here on movement.y holds the previous frame's vertical velocity, so this fires
			// when the enemy moves from rising to falling.
			if(movement.y >= 0f)
			{
				if(enemy_.GetVelocity().y < 0f)
				{
					enemy_.PlayAnimation("PounceDown", false, true, true);
					state = PounceState.Pounce_Down;
				}
			}
			movement.y = enemy_.GetVelocity().y;
			enemy_.SetVelocityMove(movement);
			
			break;
		case PounceState.Pounce_Down:
			// Polls for ground contact in addition to ActionOnLand.
			if(enemy_.IsGrounded())
			{
				enemy_.SetVelocityMove(Vector3.zero);
				enemy_.PlayAnimation("PounceAttack", false, true);
				state = PounceState.Pounce_Attack;
			}
			movement.y = enemy_.GetVelocity().y;
			enemy_.SetVelocityMove(movement);
		
			break;
		}
	}
}
