using UnityEngine;
using System.Collections;

class ActionShoot : Action
{
	//specialized settings
	public string shootAnimLabel = "Shoot";
	public GameObject projectile = null;
	public Transform GunPosition = null;
	public float shootAngle = 30.0f;
	public float projectileSpeed = 90f;
    public float BurstInterval = 0.1f;
    public int BurstCount = 3;
	public int Frame=0;
    public float MaxRangeY=15.0f;
    public float MinRangeY=5.0f;
    public bool ShootOnFrameTrigger = false;
	public AUDIO_ENUM ShootAudioEnum = AUDIO_ENUM.AUDIO_SHOOT;
    protected float currentBurstCount = 0;

    protected Vector3 dir;
    
	protected override void Start () {
		base.Start ();
	}

	public override void ActionFrameEnter(string animlabel,int frame)
	{
		//we are only concerned with shoot anims
		if(!executedMove || !ShootOnFrameTrigger)
			return;

		if(Frame!=frame)
			return;
		
        if(animlabel == shootAnimLabel){
			currentBurstCount--;
			SpawnProjectile();
		}
		
	}

	public override void ActionAnimationEnd (string animlabel,int frame)
	{
		if(!executedMove)
		{
			return;
		}

        if (animlabel == shootAnimLabel + "Enter")
        {
			
			if(!ShootOnFrameTrigger)
				StartCoroutine (BurstShoot (BurstInterval, BurstCount));

        }
        else if (animlabel == shootAnimLabel)
        {
			if(currentBurstCount>0){
                enemy_.PlayAnimation(shootAnimLabel, false, true);
			}else{
				executedMove=false;
				enemy_.SetNextState ("Idle");
			}
        }
	}

	protected bool CheckHeightDifference(){
		// if there are no height factoring, return true, since it doesnt matter if player is above or below;
		if(shootAngle==0f)
			return true;
		float tempDiff = enemy_.targetPlayer.transform.position.y-enemy_.transform.position.y;
		if(tempDiff<0f){//Enemy is Above Player
			//Enemy is above player and shoot direction is upward
			if(shootAngle > 10.0f){
				return false;//Dont Shoot
			}
			//check if the shoot angle is horizontal or downward
			if(shootAngle < -10f){//we want to shoot downward
				return(MaxRangeY<tempDiff && MinRangeY>tempDiff);
			}
			return (tempDiff>MinRangeY);
		}else{//Enemy is Below Player
			//Enemy is below player and shoot direction is downward
			if (shootAngle < -10.0f){
				return false;
			}
			//check if the shoot angle is horizontal or upward
			if(shootAngle > 10.0f){//we want to shoot upward
				return (MaxRangeY>tempDiff && MinRangeY<tempDiff);
			}
			return (tempDiff<MaxRangeY);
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
        return CheckHeightDifference();
    }

	public override bool Execute ()
	{
        
        //this is to set if this behaviour will break when the enemy takes a lot of damage
		enemy_.dmgBreak = dmgBreak;
		
		base.Execute ();
		dir = enemy_.targetPlayer.transform.position-enemy_.transform.position;
	    dir.z = 0; 
		
		dir.y = Mathf.Sin (Mathf.Deg2Rad*shootAngle);
		dir.x = dir.x<0?-1:1; //normalize the original velocity
		ActionFlipEnemy();

		enemy_.PlayAnimation (shootAnimLabel, true, true);
		currentBurstCount = BurstCount;

        //If AnimationHasEnter is true, on enter animation will handle the next anim label
		if (!ShootOnFrameTrigger && enemy_.GetAnimation().GetAnimationData(shootAnimLabel + "Enter") == null) 
		{
            StartCoroutine (BurstShoot (BurstInterval, BurstCount));
		}

        return true;
	}

	//doesnt matter with this behaviour
	public override void ActionInterrupted ()
	{
		base.ActionInterrupted ();
	}

	public virtual void SpawnProjectile(){
		if(enemy_.audioList){
			enemy_.audioList.PlaySFX (ShootAudioEnum);
		}
		GameObject Instance = (GameObject) Network.Instantiate(projectile,GunPosition.transform.position,transform.rotation,0);
		Instance.GetComponent<ProjectileLite>().setForce (dir*projectileSpeed);
        Instance.GetComponent<ProjectileLite>().SetUser(transform.root.GetComponent<Actor>());
	}

	protected IEnumerator BurstShoot(float interval,int burstCount)
	{	
		enemy_.OnMove (0, 0);
		enemy_.SetVelocityMove (Vector3.zero);
		for (int i = 0; i < burstCount; i++) {
			if(!executedMove)
			{
				enemy_.SetNextState ("Idle");
				yield break;
			}
			
			SpawnProjectile();
			yield return new WaitForSeconds (interval);
		}
		
		
			
		executedMove=false;
		enemy_.SetNextState ("Idle");
	}
}
