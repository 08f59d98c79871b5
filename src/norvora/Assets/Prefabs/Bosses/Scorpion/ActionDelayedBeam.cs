/*
 * Runs a scorpion boss attack as a chain of coroutines. Execute starts a jump animation, and the
 * end of "JumpEnter" launches JumpAction. On landing, JumpAction starts FireInterruptableBeam,
 * which charges for up to beamholddelay seconds and then calls SpawnProjectile. SpawnProjectile
 * hands off to ManipulateLaserAngle, which sweeps the networked laser and finally plays
 * "BeamExitA". The field dir carries the beam's aim between SpawnProjectile, LerpLaser and the
 * sweep, while proj holds the live laser objects. If the boss's shotshit count passes
 * shots_to_stagger during the charge, the enemy is stunned instead of firing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActionDelayedBeam : Action
{
	/// <summary>
	/// Muzzle transforms handed to each laser as ownerMuzzle, indexed in step with proj, so there
	/// must be at least as many entries as lasers spawned.
	/// </summary>
	public Transform[] GunPosition;
	/// <summary>
	/// Index 0 is where the muzzle is placed when the beam spawns; index 1 is where it drifts early
	/// in the sweep.
	/// </summary>
	public Transform[] TailPosition;
	protected Vector3 dir ;
	public GameObject projectile;
	/// <summary>
	/// Live laser objects, emptied after each sweep so SpawnProjectile can index the new laser from
	/// 0.
	/// </summary>
	protected List<GameObject> proj = new List<GameObject>();
	private float shotDuration = 0.9f;
	public float shotafterdelay = 0.8f;
	private float shootAngle = -85f;
	private float shootendAngle = 45f;
	private float beamholddelay = 4.5f;
	private float falldownduration = 4f;
	public bool isInterruptable = false;
	public float Damage = 15f;
	public bool knockedDown = true;
	public float projectileSpeed = 90f;
	public float beamwidth = 3f;
	
	/// <summary>
	/// The hold breaks only once boss.shotshit is strictly greater than this, so the default of 8
	/// needs a ninth counted hit.
	/// </summary>
	public int shots_to_stagger = 8;
	public float JumpHeight = 7;
	public float JumpDistance = 40;
	public AUDIO_ENUM[] ShootAudioEnum;
	/// <summary>
	/// Values index ShootAudioEnum, so that array must list the hold, beam, jump and land sounds in
	/// this order.
	/// </summary>
	enum SOUNDNAMES{ACTIONBEAMHOLD,ACTIONBEAM,ACTIONJUMP,ACTIONLAND};	//!<sound file names assigned indexly
	
	protected override void Start()
	{
		base.Start();	
	}//fn start
	
	public override void ActionAnimationEnd(string animlabel,int frame)
	{
			
		
		// The chain only advances while executedMove is set; DamagedByInterruption clears it after
		// a stun.
		if(!executedMove)
			return;
		if(animlabel == "JumpEnter")
		{
			StartCoroutine(JumpAction());			
		}	
		if(animlabel == "BeamExitA")
		{
			Debug.Log("END OF BEAMEXIT");
			// Restores the interruptable flag that Execute set from isInterruptable, then hands
			// control back to Idle.
			enemy_.SetInterruptableAttack(true);
			executedMove = false;
			enemy_.SetNextState("Idle");		
		}
	}//fn
	
	public override bool CheckToExecute()
	{
		return  (CheckInActionRange(enemy_.distanceFromTargetXAxis,enemy_.distanceFromTargetZAxis)		
		&& CheckHPCondition() && CheckCooldown());
	}//checktoexecute
	
	public override bool Execute()
	{
		enemy_.SetInterruptableAttack(isInterruptable);
		enemy_.dmgBreak = dmgBreak;
		base.Execute();
		// Only snaps the x sign of the aim to ±1; SpawnProjectile overwrites all of dir before the
		// beam uses it.
		dir.x = dir.x < 0 ? -1 : 1;
		ActionFlipEnemy();
		enemy_.PlayAnimation("Jump", false, true, true);
		
		return true;
	}//fn
	
	public override void ActionInterrupted()
	{
		base.ActionInterrupted();
	}//fn
	
	/// <summary>
	/// Turns the shared aim a fraction starttimer/endtime of the way toward finalpos; because that
	/// fraction grows and the starting point is the already turned dir, the aim closes in on
	/// finalpos as the sweep ends. Each laser then gets the new force, an x scale whose sign
	/// matches dir.x, and its muzzle again.
	/// </summary>
	private void LerpLaser(Vector3 finalpos, float starttimer, float endtime)
	{
		dir = Vector3.Slerp(dir,finalpos,starttimer/endtime);
		
		for(int i = 0;i < proj.Count;i++)
		{
			LaserProjectile projbeam = proj[i].GetComponent<LaserProjectile>();
			projbeam.setForce(dir * projectileSpeed);
			if(dir.x > 0)
			{
				projbeam.transform.localScale = new Vector3(projbeam.transform.localScale.x > 0? projbeam.transform.localScale.x : projbeam.transform.localScale.x * -1,
										projbeam.transform.localScale.y, projbeam.transform.localScale.z);
			}
			else
			{
				projbeam.transform.localScale = new Vector3(projbeam.transform.localScale.x > 0? projbeam.transform.localScale.x * -1 : projbeam.transform.localScale.x,
										projbeam.transform.localScale.y, projbeam.transform.localScale.z);	
			}
			projbeam.ownerMuzzle = GunPosition[i];
		}
	}
	
	private IEnumerator ManipulateLaserAngle(float endtime)
	{
		Vector3 finalpos = new Vector3(-1,0,0);	
		yield return new WaitForSeconds(shotafterdelay);
		enemy_.PlayAnimation("Beam", false, true, true);
		float starttimer = 0f;
		// With the default shotDuration of 0.9, the aim heads for (-1,0,0) until 0.45 s and then
		// turns up toward (-0.1,0.7,0).
		float midtime = endtime * 0.5f;
		float animationtailmovetime = endtime * 0.3f;
		
		while(starttimer < endtime && enemy_.healthPoint > 0)
		{
			// endtime*animationtailmovetime is 0.9*0.27 = 0.243 with defaults, so the muzzle
			// drifts toward TailPosition[1] only in the first 0.243 s.
			if(starttimer < endtime *animationtailmovetime)
				GunPosition[0].transform.position = Vector3.Lerp(GunPosition[0].transform.position,TailPosition[1].transform.position,starttimer/endtime);
			if(starttimer < midtime)
			{
				LerpLaser(new Vector3(-1f,0,0),starttimer,endtime);
			}
			else
			{
				LerpLaser(new Vector3(-0.1f,0.7f,0),starttimer,endtime);
			}
			starttimer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		
		if(proj.Count > 0)
		{
			for(int i = 0;i < proj.Count;i++)
			{
				Debug.Log(proj[i].name);
				// Each laser is destroyed on every peer through an RPC.
				proj[i].GetComponent<NetworkView>().RPC("RPCDestroy",RPCMode.All,new object[0]);
			}
		}
		proj.Clear();
		if(enemy_.healthPoint > 0){
			enemy_.PlayAnimation("BeamExitA", false, true, true);
		}
		// Sets executedMove again so the end of "BeamExitA" is handled by ActionAnimationEnd.
		executedMove = true;
		yield return null;
	}
	
	
	public virtual void SpawnProjectile()
	{
		if(enemy_.audioList)
		{
			enemy_.audioList.PlaySFX(ShootAudioEnum[(int)SOUNDNAMES.ACTIONBEAM]);//sound beam gun
		}
		dir.z = 0;
		dir.x = -0.5f;
		dir.y = -0.5f;
		GunPosition[0].transform.position = TailPosition[0].transform.position;
		// Spawns exactly one laser; proj[i] relies on proj being empty here.
		for(int i = 0;i < 1;i++){
			proj.Add((GameObject)Network.Instantiate(projectile,GunPosition[i].transform.position,transform.rotation,0));
			LaserProjectile projbeam = proj[i].GetComponent<LaserProjectile>();
			projbeam.setForce(dir * projectileSpeed);
			projbeam.ownerMuzzle = GunPosition[i];
			projbeam.damage = Damage;
			projbeam.raylength = 9999;
			projbeam.beamwidth = beamwidth;
			projbeam.knockedDown = knockedDown;
			if(dir.x > 0)
			{
				projbeam.transform.localScale = new Vector3(projbeam.transform.localScale.x > 0? projbeam.transform.localScale.x : projbeam.transform.localScale.x * -1,
										projbeam.transform.localScale.y, projbeam.transform.localScale.z);
			}
			else
			{
				projbeam.transform.localScale = new Vector3(projbeam.transform.localScale.x > 0? projbeam.transform.localScale.x * -1 : projbeam.transform.localScale.x,
										projbeam.transform.localScale.y, projbeam.transform.localScale.z);	
			}	
		}
		StartCoroutine(ManipulateLaserAngle(shotDuration));
	}//fn
	
	private IEnumerator DamagedByInterruption()
    {
		Debug.Log("************DAMAGED BY INTERRUPTION******************");
        enemy_.SetNextState("Stun");
        enemy_.swfAnimation.PlayAnimation("HeavyDamage", false, true, true);
        yield return new WaitForSeconds(enemy_.StunDuration);
        if (!enemy_.isDead)
        {
            executedMove = false;
        }
        yield return null;
    }//fn
	
	private IEnumerator JumpAction()
	{
		if(enemy_.audioList)
		{
			enemy_.audioList.PlaySFX(ShootAudioEnum[(int)SOUNDNAMES.ACTIONJUMP]);//sound jump
		}
		Vector3 dir =  enemy_.IsFlipped()? new Vector3(1,0,0) : new Vector3(-1,0,0);
		float gravity = enemy_.GetGravity();
		// Air time is 2*sqrt(JumpHeight/gravity), and jumpVel solves JumpHeight = v*t - 0.5*g*t²
		// for v. With JumpHeight 7 and a gravity of 10, t = 1.673 s and jumpVel = (7+14)/1.673 =
		// 12.55. t is then doubled to 3.347 s, giving a horizontal speed of 40/3.347 = 11.95.
		float timeTaken = (gravity != 0) ? Mathf.Sqrt(JumpHeight/gravity) * 2 : 0;
		timeTaken = timeTaken < 0 ? timeTaken * -1 : timeTaken;
		float jumpVel = (JumpHeight + 0.5f * gravity * timeTaken * timeTaken)/timeTaken;
		timeTaken *= 2;
		float movementSpeed = JumpDistance/timeTaken;
		Vector3 movement = dir * movementSpeed;
		movement.y = jumpVel;
		enemy_.SetVelocity(movement);
		bool checkground = false;
		// Each frame keeps the horizontal speed, zeroed at an edge, and takes vertical speed from
		// physics. Grounding counts only after the fall has begun, so the take-off frame does not
		// end the jump.
		while(true)
		{
			WakeRigidBody();
			if(enemy_.hitEdge)
				movement.x = 0;
			movement.y = enemy_.GetVelocity().y;
			enemy_.SetVelocityMove(movement);
			if(enemy_.GetVelocity().y <= 0 && !checkground)
			{
				checkground = true;
				enemy_.PlayAnimation("Fall", false, true, true);
			}
			
			if(enemy_.IsGrounded() && checkground)
			{
				enemy_.SetVelocityMove(Vector3.zero);
				break;
			}
			yield return new WaitForEndOfFrame();	
		}
		// Camera shake is sent to all peers on landing.
		CameraController.GetInstance().GetComponent<NetworkView>().RPC("NetworkCameraShake",RPCMode.All,new Vector3(3,3,3),0.5f);
		if(enemy_.audioList)
		{
			enemy_.audioList.PlaySFX(ShootAudioEnum[(int)SOUNDNAMES.ACTIONLAND]);//sound land
		}
		enemy_.PlayAnimation("Land", false, true, true);
		yield return new WaitForSeconds(enemy_.swfAnimation.FrameLength("Land"));
		StartCoroutine(FireInterruptableBeam());
	}//fn
	
	public override void ActionOnLand()
	{
		enemy_.SetVelocityMove(Vector3.zero);
	}//fn
	
	protected IEnumerator FireInterruptableBeam()
	{
		enemy_.PlayAnimation("BeamEnterA", false, true, true);
		yield return new WaitForSeconds(enemy_.swfAnimation.FrameLength("BeamEnterA"));
		enemy_.PlayAnimation("BeamHold",true,false);
		scorpionboss boss = GetComponent<scorpionboss>();
		// Both hit counters are reset so only hits taken during this hold count toward the
		// stagger.
		boss.shotshit=0;
		if(boss.ishit)
			boss.ishit = false;
		float timer = 0;
		bool isInterrupted = false;
		if(enemy_.audioList)
		{
			enemy_.audioList.PlaySFX(ShootAudioEnum[(int)SOUNDNAMES.ACTIONBEAMHOLD]);//sound beam holding
		}
		// The hold ends when time runs out, the stagger threshold is passed, or boss.ishit is set;
		// a set ishit ends the hold but still fires the beam.
		while(timer < beamholddelay && !isInterrupted && !boss.ishit)
		{
			enemy_.SetOffHitAnimation(true);
			if(boss.shotshit > shots_to_stagger)
			{
				isInterrupted = true;
				StartCoroutine(DamagedByInterruption());
				break;
			}
			timer += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
		if(enemy_.audioList)
		{
			enemy_.audioList.StopSFX(ShootAudioEnum[(int)SOUNDNAMES.ACTIONBEAMHOLD]);	//sound beam holding complete
		}
		// No beam is fired after a stagger or if the enemy has no health left.
		if(!isInterrupted && enemy_.healthPoint > 0)
			SpawnProjectile();
	}//fn
	
}//class actiondelayedbeam
