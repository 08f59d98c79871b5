using UnityEngine;

class ActionArcProjectile : Action
{
	public GameObject projectile = null;
	public Transform GunPosition = null;
  // Animation Settings
  public string shootAnimLabel = "Shoot";
  // Move Settings
  public float shootAngle = 30;
	public float projectileSpeed = 90;      //speed of projectile
	public float BurstInterval = 0.1f;      //time inbetween shots
	public int BurstCount = 3;              //number of shots
	public bool ShootOnFrameTrigger;                // frame for shooting, if animation controlled  
	public int Frame;

	public float MaxRangeY = 15;            //check if player is within axis range before execute
	public float MinRangeY = 5;	            //check if player is within axis range before execute

  public AUDIO_ENUM ShootAudioEnum = AUDIO_ENUM.AUDIO_SHOOT;

	protected float currentBurstCount;
	protected Vector3 dir;

	protected override void Start() {
		base.Start();
	}

	// This will need to be re-done with enemyanim/enemymove changes
	public override void ActionAnimationEnd(string animlabel, int frame){
    if (animlabel == shootAnimLabel)
    {
      enemy_.PlayAnimation(shootAnimLabel + "Recover", false, true, true);
      SpawnProjectile();
    }
    else
    {
      executedMove = false;
      enemy_.SetNextState("Idle");
    }
	}

  public override bool CheckToExecute()
  {
    return 
      CheckInActionRange(enemy_.distanceFromTargetXAxis, enemy_.distanceFromTargetZAxis) &&
      CheckHPCondition() && CheckCooldown();
  }

	public override bool Execute (){
    enemy_.dmgBreak = dmgBreak;
		base.Execute();
		dir = enemy_.targetPlayer.transform.position - transform.position;
		dir.z = 0;
		bool Right = dir.x > 0 ? true : false;
		dir.y = Mathf.Sin(Mathf.Deg2Rad * shootAngle);
		dir.x = Mathf.Cos(Mathf.Deg2Rad * shootAngle);
		dir.x *=  Right ? 1:-1;
		ActionFlipEnemy();
    enemy_.PlayAnimation(shootAnimLabel, false, true, true);
		return true;
	}

  public override void ActionInterrupted()
  {
    base.ActionInterrupted();
  }

  public virtual void SpawnProjectile()
  {
    // play the audio!
    if (enemy_.audioList)
      enemy_.audioList.PlaySFX(ShootAudioEnum);

    GameObject projectileClone =
      (GameObject)Network.Instantiate(projectile,
        GunPosition.transform.position, transform.rotation, 0);
		projectileClone.GetComponent<Rigidbody>().velocity = dir * projectileSpeed;
    projectileClone.GetComponent<ArcProjectile>().InitStuff();
    projectileClone.GetComponent<ArcProjectile>().StartFlashing();
  }
}
