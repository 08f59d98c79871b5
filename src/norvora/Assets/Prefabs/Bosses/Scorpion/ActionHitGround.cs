/*
 * Plays a ground-hit animation, then spawns a shockwave when that animation ends and returns the
 * enemy to idle when its exit animation ends. CheckToExecute allows the move only in range, under
 * the HP condition and off cooldown. ActionAnimationEnd ignores animation events unless the move
 * is running.
 */
using UnityEngine;

/*!
\brief Enemy action, this is the Hit ground/shockwave action
*/

class ActionHitGround : Action
{
	public GameObject ShockwaveInst;
	public Transform ShockwavePosition;
	public string ActionAnimLabel = "HitGround" ;
	public float damage = 15f;
	public float hitForce = 100;
	public float hitAngle = 25;
	public int spawnCount = 3;
	protected GameObject shockwave;
	
	protected override void Start()
	{
		base.Start();	
	}//fn start
	
	public override bool CheckToExecute()
	{
		return  (CheckInActionRange(enemy_.distanceFromTargetXAxis,enemy_.distanceFromTargetZAxis)		
		&& CheckHPCondition() && CheckCooldown());
	}//checktoexecute
	
	public override void ActionAnimationEnd(string animlabel,int frame)
	{
		if(!executedMove)
			return;
		if(animlabel == ActionAnimLabel) {
			// Group 0 of Unity's legacy networking creates the shockwave on connected peers, at
			// the anchor's world position with no rotation.
			GameObject s = (GameObject)Network.Instantiate(ShockwaveInst, ShockwavePosition.position, Quaternion.identity,0);
			if(enemy_.IsFlipped())
			{
				// A negative x scale mirrors the shockwave so it faces the same way as the flipped
				// enemy.
				s.transform.localScale = new Vector3(-1,1,1);
			}
			enemy_.PlayAnimation(enemy_.EnemyAnimationLabel.Idle, true, false);
			// The parameters are set after spawning, so they are 15 damage, 100 force, 25 angle
			// and 3 spawns unless changed in the Inspector.
			s.GetComponent<Shockwave>().SetParam(damage, hitForce, hitAngle, spawnCount);
		}
		else if(animlabel == ActionAnimLabel + "Exit")
		{
			// Clearing the flag first makes any later events from this animation fall through.
			executedMove = false;
			enemy_.SetNextState("Idle");
		}	
	}//fn
	
	public override bool Execute()
	{
		// A second call while the move runs returns false, so the sound and animation do not
		// restart.
		if(!executedMove)
		{
			base.Execute();
			enemy_.dmgBreak = dmgBreak;
			ActionFlipEnemy();
			//flip. 
			//play animation
			if(enemy_.audioList) {
				enemy_.audioList.PlaySFX(AUDIO_ENUM.AUDIO_HITGROUND);
			}
			enemy_.PlayAnimation(ActionAnimLabel, false, true);
			return true;
		}//if executedmove false
		else	
			return false;
	}//fn execute
	
}//endclass actionhitground
