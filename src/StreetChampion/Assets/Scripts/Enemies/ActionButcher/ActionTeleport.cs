/*
 * Teleports the enemy in stages driven by animation callbacks. The vanish animation's end makes it
 * invincible, hides its shadow and starts TeleportTo. That coroutine waits, moves it, restores the
 * shadow, plays a fall and lifts invincibility. Landing during the fall plays the land animation,
 * whose end returns to Idle.
 */
using UnityEngine;
using System.Collections;

class ActionTeleport : Action
{
	public Transform[] TeleportPoint;
	public Projector shadowProjector;
	
	public bool TeleportToPlayer = true;
	public float TeleportToPlayerRate = 0.4f;
	
	public float delay=2.0f;
	public float delayVariance = 1.0f;

	protected override void Start ()
	{
		base.Start ();
	}
	
	public override void ActionAnimationEnd (string animlabel,int frame)
	{
		if(!executedMove)
		{
			return;
		}
		if(animlabel=="Teleport"){
			
			enemy_.SetInvincible(true);
		
			if(shadowProjector)
			{
				shadowProjector.enabled = false;

			}
			StartCoroutine ("TeleportTo");


        }else if(animlabel=="TeleportLand"){
			executedMove = false;
			enemy_.SetNextState ("Idle");
            enemy_.PlayAnimation("Idle", true, true);
        }
	}

	public override bool CheckToExecute ()
	{
		if(!CheckInActionRange(enemy_.distanceFromTargetXAxis,enemy_.distanceFromTargetZAxis))
			return false;
		
		if(!CheckHPCondition())
			return false;
		
		if(!CheckCooldown())
			return false;

		return true;
	}
	
	public override void ActionInterrupted ()
	{
		base.ActionInterrupted ();

	}
	
	public override void ActionUpdate ()
	{
		base.ActionUpdate();
	}
	
	public override bool Execute ()
	{
		base.Execute();

		enemy_.dmgBreak = dmgBreak;
		
		enemy_.PlayAnimation ("Teleport", false, true,true);
		
		return true;
	}

	public override void ActionOnLand ()
	{

		// Landing only counts while the fall animation is current, so ordinary landings leave it
		// alone.
		if(enemy_.GetAnimation().GetCurrentLabel() == "TeleportFall")
		{
			
			enemy_.PlayAnimation ("TeleportLand", false, false);
		}
	}

	protected IEnumerator TeleportTo(){

		// With the defaults this waits a random time between 1 and 3 seconds.
		yield return new WaitForSeconds(delay + Random.Range(-delayVariance,delayVariance));

		// With no points it always drops 6 units above the player. With points and
		// TeleportToPlayer set, a roll at or below TeleportToPlayerRate (about 40% at 0.4) chooses
		// the player, else a random point. The integer range excludes its upper bound, so the
		// index stays valid.
		if(TeleportPoint.Length==0){
			transform.position = enemy_.targetPlayer.transform.position+new Vector3(0,6.0f,0.0f);
		}else if(TeleportToPlayer){
			if(TeleportToPlayerRate >= Random.Range(0.0f,1.0f)){

				if(enemy_.targetPlayer){
					transform.position = enemy_.targetPlayer.transform.position+new Vector3(0,6.0f,0.0f);
				}
			}else{
				int temp = Random.Range(0,TeleportPoint.Length);
				transform.position = TeleportPoint[temp].position;
			}
		}else{
			int temp = Random.Range(0,TeleportPoint.Length);
			transform.position = TeleportPoint[temp].position;
		}
		
		
		if(shadowProjector)
		{
			shadowProjector.enabled = true;

		}

		enemy_.PlayAnimation ("TeleportFall", false, true,true);

		enemy_.SetInvincible(false);
		yield break;



	}
	


}
