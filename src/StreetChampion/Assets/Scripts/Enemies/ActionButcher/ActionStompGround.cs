/*
 * Performs a ground stomp. Execute, which is refused while a stomp is already running, plays the
 * impact sound and animation. When that animation ends, a networked shockwave is spawned, mirrored
 * to the enemy's facing and given the damage, force, angle, spawn count and interval settings
 * before the enemy returns to Idle.
 */
using System;
using UnityEngine;

class ActionStompGround : Action
{
	public GameObject ShockwaveInst;
	public Transform ShockwavePosition;
	public string ActionAnimLabel = "HitGround";
	
	public float damage = 15;
	public float hitForce = 100.0f;
	public float hitAngle = 25.0f;
	public int spawnCount =3;
	public float stompinterval = 1.0f;
	
	protected GameObject shockwave;
	
	public bool ShowDebug = false;
	public float debugYoffset = 0.0f;
	public Color debugcolor = Color.yellow;
	public String debugtext = "DebugAtkname";
	
	protected override void Start () {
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
	
	public override void ActionAnimationEnd (string animlabel,int frame)
	{
		if(!executedMove)
		{
			return;
		}
		
		if(animlabel == ActionAnimLabel){
			GameObject Mshockwave = (GameObject) Network.Instantiate(ShockwaveInst,ShockwavePosition.transform.position,Quaternion.identity,0);
			if(enemy_.IsFlipped())
            {
				// A flipped enemy gets a shockwave scaled −1 on x, mirroring it to the enemy's
				// facing; otherwise the prefab's scale stays.
				Mshockwave.transform.localScale = new Vector3(-1,1,1);
            }
            Mshockwave.GetComponent<ShockwaveStomp>().SetParam(damage, hitForce,hitAngle, spawnCount,stompinterval);
			
            executedMove = false;
            enemy_.SetNextState("Idle");
		}
	}
	
	public override bool Execute ()
	{
		if(!executedMove){
		
			base.Execute ();
			enemy_.dmgBreak = dmgBreak;
			
			ActionFlipEnemy ();
			if(enemy_.audioList){
				enemy_.audioList.PlaySFX (AUDIO_ENUM.AUDIO_HITGROUND);
			}
            enemy_.PlayAnimation(ActionAnimLabel,false, true);
			return true;
		}
		// Returns false while executedMove is still set.
		return false;
	}
	
}
