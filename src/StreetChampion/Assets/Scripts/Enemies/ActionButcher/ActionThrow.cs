/*
 * Reuses the shoot action's burst flow without its height check, but replaces the projectile with
 * a bomb tossed across the player's horizontal offset over timeToTarget seconds.
 */
using UnityEngine;


//Assumed that throwing speed will not change.
class ActionThrow : ActionShoot
{
	public float timeToTarget=1.5f;
	protected override void Start ()
	{
		base.Start ();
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
	
	public override void SpawnProjectile()
    {
		GameObject Instance = (GameObject) Network.Instantiate(projectile,GunPosition.transform.position,Quaternion.identity,0);
		
		float distFromTarget = enemy_.targetPlayer.transform.position.x - enemy_.transform.position.x;
		
		//check the direction
		if(enemy_.IsFlipped()){
			Instance.GetComponent<BombProjectile>().Toss(shootAngle+180.0f,distFromTarget,timeToTarget);
		}else{
			Instance.GetComponent<BombProjectile>().Toss(shootAngle,distFromTarget,timeToTarget);
		}
	}
}
