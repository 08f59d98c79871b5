/*
 * Drives a lobbed-barrage attack behind the same range, HP and cooldown gates as the other
 * actions. It plays an intro animation, then repeats the vertical-shot animation once per burst,
 * spawning one networked artillery shell on a chosen frame of each play. It finishes with an outro
 * before returning to Idle. Animation end and frame callbacks carry the sequence, and
 * currentBurstCount, set in Execute and decremented per shot, decides when the loop stops.
 */
using UnityEngine;

class ActionShootUp : Action
{
	//specialized settings
	public Transform GunPosition = null;
	public GameObject projectile = null;

	public float projectileSpeed = 80f;
	public int BurstCount=3;
	public bool ShootOnFrameTrigger=true;
	public int Frame=1;
	public float randomOffset = 15f;
	
	public AUDIO_ENUM ShootAudioEnum = AUDIO_ENUM.AUDIO_SHOOTBOMB;

    protected int currentBurstCount = 0;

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
	/// <summary>
	/// Fires the shell straight up at projectileSpeed and gives it a landing point near the player.
	/// The x lands within randomOffset of the player's x, so a player at 40 with offset 15 gives 25
	/// to 55. The z lands within depthMoveLimit of the camera's z centre, and y is the enemy's own
	/// height.
	/// </summary>
	public virtual void SpawnProjectile(){

		GameObject Instance = (GameObject) Network.Instantiate(projectile,GunPosition.transform.position,transform.rotation,0);
		ArtilleryProjectile tempProj = Instance.GetComponent<ArtilleryProjectile>();
	
	    tempProj.setForce (new Vector3(0.0f,projectileSpeed,0.0f));
		float randomXOffset = Random.Range(enemy_.targetPlayer.transform.position.x - randomOffset,enemy_.targetPlayer.transform.position.x + randomOffset);
		float randomZOffset = Random.Range(enemy_.GetCamera().zCenterPos - enemy_.depthMoveLimit,enemy_.GetCamera().zCenterPos + enemy_.depthMoveLimit);
		tempProj.targetPosition = new Vector3(randomXOffset,enemy_.transform.position.y,randomZOffset);
	}

	public override void ActionAnimationEnd (string animlabel,int frame)
	{
		if(!executedMove)
		{
			return;
		}
        if (animlabel == "IdleToShootVertical")
        {
            if (enemy_.audioList)
            {
                enemy_.audioList.PlaySFX(AUDIO_ENUM.AUDIO_SHOOTBOMB);
            }
            enemy_.PlayAnimation("ShootVertical", false, false);
        }
        else if(animlabel == "ShootVertical"){
			// With BurstCount 3 the frame trigger takes the counter to 2, 1 and 0, so three shells
			// fire before the outro plays.
			if(currentBurstCount>0){
                if (enemy_.audioList)
                {
                    enemy_.audioList.PlaySFX(AUDIO_ENUM.AUDIO_SHOOTBOMB);
                }
                enemy_.PlayAnimation("ShootVertical", false, true);
			}else{

                enemy_.PlayAnimation("ShootVerticalToIdle", false, true);

			}
        }else if(animlabel == "ShootVerticalToIdle"){
            enemy_.SetNextState ("Idle");
			executedMove = false;
        }
	}
	
	public override void ActionFrameEnter (string animlabel,int frame)
	{
		//we are only concerned with shoot anims
		if(!executedMove || !ShootOnFrameTrigger)
			return;
		
		if(Frame!=frame)
			return;
		
        if(animlabel == "ShootVertical"){
			currentBurstCount--;
			SpawnProjectile();
		}
	}

	public override void ActionInterrupted ()
	{
		base.ActionInterrupted ();
	}

	public override bool Execute ()
	{

		base.Execute ();
		enemy_.dmgBreak = dmgBreak;
	    currentBurstCount = BurstCount;
		
		
		ActionFlipEnemy ();
		
		enemy_.dmgBreak = dmgBreak;
		enemy_.PlayAnimation ("IdleToShootVertical", false, true);
		return true;
    }
}
