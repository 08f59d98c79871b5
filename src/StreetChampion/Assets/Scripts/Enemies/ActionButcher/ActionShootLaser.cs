/*
 * Runs a sweeping laser attack. Execute aims and plays a wind-up, and when that ends the enemy
 * loops a laser idle while FireLaser spawns one networked beam per muzzle and starts ChasePlayer.
 * For shotDuration seconds ChasePlayer walks the enemy so the first beam tracks the player,
 * dragging every beam along by the enemy's own movement. Afterwards, or on interruption, the beams
 * are destroyed on all clients through an RPC and the list is emptied, which also ends the chase
 * loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class ActionShootLaser : Action
{
	//specialized settings
	public Transform[] GunPosition = null;
	public GameObject projectile = null;
	public float shotDuration = 2.0f;
	public float shootAngle = 45.0f;
    public float projectileSpeed = 90f;
	public float Damage = 15.0f;
	public bool knockedDown = true;

	public float MaxRangeY=15.0f;
	public float MinRangeY=5.0f;

    public float ChaseBias = 0.5f;

	public AUDIO_ENUM ShootAudioEnum = AUDIO_ENUM.AUDIO_SHOOT;

	/// <summary>
	/// Holds the live beams spawned by this action; ChasePlayer steers by the first entry and keeps
	/// running only while the list is non-empty.
	/// </summary>
	protected List<GameObject> proj = new List<GameObject>();
    protected Vector3 dir;

	protected override void Start () {
		base.Start ();
	}
	
	public override void ActionAnimationEnd (string animlabel,int frame)
	{
		if(!executedMove)
		{
			return;
		}
		
        if(animlabel == "IdleToLaser"){
			enemy_.PlayAnimation("LaserIdle",true,true);
			StartCoroutine(FireLaser());
        }else if(animlabel == "LaserToIdle"){
				executedMove=false;
				enemy_.SetNextState ("Idle");
        }
	}

	/// <summary>
	/// Compares the player's height above the enemy with the aim: an upward angle (over 10°) is
	/// refused when the player is lower, and a downward one (under −10°) when higher. With the
	/// default 45° and the player 8 units up, the check is 15 &gt; 8 and 5 &lt; 8, so it passes.
	/// </summary>
	protected bool CheckHeightDifference(){
		float tempDiff = enemy_.targetPlayer.transform.position.y-enemy_.transform.position.y;
		if(tempDiff<0f){//player is below enemy
			//shoot angle must be within something
			if (shootAngle>10.0f)//prevent player from shooting up
				return false;
			if (shootAngle<-10.0f)//We want to shoot down
				return(MaxRangeY < tempDiff && MinRangeY > tempDiff);
			
			return(tempDiff>MinRangeY);
		}else{//player above also
			if(shootAngle < -10.0f)//prevent player from shooting down
				return false;
			
			if(shootAngle > 10.0f)
				return (MaxRangeY>tempDiff && MinRangeY<tempDiff);
			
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

		return true;
	}

	public override bool Execute ()
	{
		enemy_.dmgBreak = dmgBreak;
		
		
		base.Execute ();
		
		dir = enemy_.targetPlayer.transform.position-enemy_.transform.position;
	    dir.z = 0; 
		// Only the sign of the horizontal offset is kept, so at 45° the direction is about (±1,
		// 0.707, 0) and the beam force at speed 90 is roughly (±90, 63.6, 0).
		dir.y = Mathf.Sin (Mathf.Deg2Rad*shootAngle);
		dir.x = dir.x<0?-1:1; //normalize the original velocity
	
		
		ActionFlipEnemy ();
		
		enemy_.PlayAnimation ("IdleToLaser", false, true, true);
		
		return true;
	}

	public override void ActionInterrupted ()
	{
		base.ActionInterrupted ();
		
		// Restores turning, because ChasePlayer holds it off while the beams are live.
		enemy_.noTurning=false;

		if(proj.Count>0){
			for(int i=0;i<proj.Count;i++){
				proj[i].GetComponent<NetworkView>().RPC("RPCDestroy",RPCMode.All,new object[]{});
			
			}
		}
		
		proj.Clear();
	}
	
	public virtual void SpawnProjectile(){
		if(enemy_.audioList){
			enemy_.audioList.PlaySFX (ShootAudioEnum);
		}
		// Each beam is tied to its muzzle and mirrored through the sign of its x scale so it faces
		// the side the enemy aimed at.
		for(int i=0;i<GunPosition.Length;i++)
		{
			proj.Add ((GameObject)Network.Instantiate(projectile,GunPosition[i].transform.position,transform.rotation,0));
			LaserProjectile tempProj = proj[i].GetComponent<LaserProjectile>();
			tempProj.setForce (dir*projectileSpeed);
	        tempProj.ownerMuzzle = GunPosition[i];
			tempProj.damage = Damage;
			tempProj.knockedDown = knockedDown;
			if(dir.x>0)
				tempProj.transform.localScale = new Vector3(tempProj.transform.localScale.x>0?tempProj.transform.localScale.x:tempProj.transform.localScale.x*-1,tempProj.transform.localScale.y,tempProj.transform.localScale.z);
			else
				tempProj.transform.localScale = new Vector3(tempProj.transform.localScale.x>0?tempProj.transform.localScale.x*-1:tempProj.transform.localScale.x,tempProj.transform.localScale.y,tempProj.transform.localScale.z);
		}
	}

	protected IEnumerator FireLaser()
	{	
		SpawnProjectile ();
		StartCoroutine ("ChasePlayer");
		yield return new WaitForSeconds (shotDuration);
		enemy_.PlayAnimation ("LaserToIdle", false, true);
		
		// Clearing the list after the RPCs stops ChasePlayer at its next loop check.
		if(proj.Count>0){
			for(int i=0;i<proj.Count;i++){
                proj[i].GetComponent<NetworkView>().RPC("RPCDestroy", RPCMode.All, new object[] { });
			}
		}
		proj.Clear ();
	}

    protected IEnumerator ChasePlayer()
    {
        
        Vector3 offset = Vector3.zero;
        Vector3 prevPos = Vector3.zero;
        bool think = false;
        float timer=0f;
        enemy_.noTurning = true;
        while (proj.Count > 0 && executedMove && enemy_.targetPlayer)
        {
            // In the pause state the enemy stands still for just over 2 seconds of accumulated
            // frame time before steering resumes.
            if(think){
                timer += Time.deltaTime;
                if(timer>2f){
                    think =false;
                    timer =0f;
                }
                enemy_.OnMove(0f,0f);
                yield return new WaitForEndOfFrame();
            }else{
                float tempHorizontal = 0f;
                float tempVertical = 0f;
                // ChaseBias is a dead zone. With bias 0.5 and the first beam at x 10, a player at
                // x 9 gives 9.5 > 9 and a step left, while a player between 9.5 and 10.5 gives no
                // horizontal input. Depth works the same way on z.
                if (proj[0].transform.position.x - ChaseBias > enemy_.targetPlayer.transform.position.x)
                {
                    tempHorizontal = -1f;
                } else if (proj[0].transform.position.x  + ChaseBias< enemy_.targetPlayer.transform.position.x)
                {
                    tempHorizontal = 1f;
                }

                if (proj[0].transform.position.z - ChaseBias > enemy_.targetPlayer.transform.position.z)
                {
                    tempVertical = -1f;
                }
                else if (proj[0].transform.position.z + ChaseBias < enemy_.targetPlayer.transform.position.z)
                {
                    tempVertical = 1f;
                }
                // Within 0.5 units of either horizontal containment edge the enemy switches to the
                // pause state, though this frame's move is still sent.
                if (enemy_.containment)
                {
                    float absXleft = Mathf.Abs(enemy_.containment.absoluteBlockLeft - enemy_.transform.position.x);
                    float absXRight = Mathf.Abs(enemy_.containment.absoluteBlockRight - enemy_.transform.position.x);
                    if (absXleft < .5f || absXRight < .5f )
                    {
                        Debug.Log("Set think true");
                        think = true;
                    }
                }
                enemy_.OnMove(tempHorizontal, tempVertical);
                prevPos = enemy_.transform.position;
                yield return new WaitForEndOfFrame();
                // The enemy's actual movement over the frame, with height dropped, is added to
                // every beam so they stay fixed to it. Each beam's x scale follows the direction
                // of that movement, and zero horizontal movement leaves the scale alone.
                offset = enemy_.transform.position - prevPos;
                offset.y = 0;
                for (int i = 0; i < proj.Count; i++)
                {
                    proj[i].transform.position += offset;
                    if(offset.x>0){
                        proj[i].transform.localScale = new Vector3(proj[i].transform.localScale.x>0?proj[i].transform.localScale.x:proj[i].transform.localScale.x*-1,proj[i].transform.localScale.y,proj[i].transform.localScale.z);
                    }else if(offset.x<0){
                        proj[i].transform.localScale = new Vector3(proj[i].transform.localScale.x>0?proj[i].transform.localScale.x*-1:proj[i].transform.localScale.x,proj[i].transform.localScale.y,proj[i].transform.localScale.z);
                    }
                }
            }
        }
        enemy_.noTurning = false;
    }
}
