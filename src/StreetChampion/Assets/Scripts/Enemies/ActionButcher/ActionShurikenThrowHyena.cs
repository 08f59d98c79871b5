/*
 * Runs a shuriken throw that shields the thrower until its blades come back. The throw animation's
 * end spawns a shuriken, and an exit stage adds a second one when BurstCount is 2. The out stage
 * then raises the shield, loops a single or double idle and starts WaitForShuriken. When the last
 * shuriken reports ReachedEnd, the shield drops, the return animation plays and its end sends the
 * enemy to Idle. Each spawned shuriken is kept in shurikenList so it can be destroyed through
 * buffered RPCs when the throw finishes or is interrupted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class ActionShurikenThrowHyena : ActionShoot
{
    public ShieldScript hyenaShield;
    protected List<Shuriken> shurikenList = new List<Shuriken>();


    public override bool CheckToExecute()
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
        
        
		if(animlabel == shootAnimLabel){
			SpawnProjectile();

		}else if(animlabel == shootAnimLabel + "Exit"){
            if (BurstCount == 2)
            {
                SpawnProjectile();
            }
            enemy_.PlayAnimation(shootAnimLabel + "Out", false, true);

       
		}else if(animlabel == shootAnimLabel + "Out"){
            if (hyenaShield) hyenaShield.ActivateShield();
            if (BurstCount == 1)
            {
                enemy_.PlayAnimation("SingleThrowIdle", true, true);
            }
            else
            {
                enemy_.PlayAnimation("DoubleThrowIdle", true, true);
            }
            
            StartCoroutine(WaitForShuriken(shootAnimLabel + "Return",shurikenList.Count));

		}else if(animlabel == shootAnimLabel +"Return"){
			
				executedMove=false;
				enemy_.SetNextState ("Idle");
			
		}
        else if (enemy_.swfAnimation.GetCurrentLabel() == "Idle")
        {
            executedMove = false;
            enemy_.SetNextState("Idle");
        }
	}
	public override void SpawnProjectile(){
		if(enemy_.audioList){
			enemy_.audioList.PlaySFX (ShootAudioEnum);
		}
		GameObject Instance = (GameObject) Network.Instantiate(projectile,GunPosition.transform.position,transform.rotation,0);
		Shuriken tempShur = Instance.GetComponent<Shuriken>();
		tempShur.setForce (dir*projectileSpeed);
		shurikenList.Add(tempShur);
	}

	public override void ActionInterrupted ()
	{
        for(int i=0;i<shurikenList.Count;i++){
            // Entries whose object is already gone are skipped before the RPC.
            if(shurikenList[i] !=null && (bool)shurikenList[i].gameObject){
                shurikenList[i].GetComponent<NetworkView>().RPC("RPCDestroy",RPCMode.AllBuffered,new object[]{});

            }
        }
        shurikenList.Clear();
		base.ActionInterrupted ();
	}

	public override void ActionUpdate ()
	{
		base.ActionUpdate ();
	}

	public override bool Execute ()
	{
		enemy_.dmgBreak = dmgBreak;
		// Starts the cooldown and marks the move active directly, rather than through the base
		// Execute.
		cooldownDT = 0.0f;
		executedMove = true;
    
		dir = enemy_.targetPlayer.transform.position-enemy_.transform.position;
	    dir.z = 0; 
		
		dir.y = Mathf.Sin (Mathf.Deg2Rad*shootAngle);
		dir.x = dir.x<0?-1:1; //normalize the original velocity
		ActionFlipEnemy();
		
		enemy_.PlayAnimation (shootAnimLabel, false, true, false, false, 0, 0);
		

		return true;
	}

    protected IEnumerator WaitForShuriken(string label, int number)
    {
        // An empty list ends the wait at once; otherwise only the last-thrown shuriken's
        // ReachedEnd is checked each frame.
        while (shurikenList.Count>0 && !shurikenList[shurikenList.Count - 1].ReachedEnd)
        {
            yield return new WaitForEndOfFrame();
        }
        // If executedMove has gone false during the wait, the shield, the animation and the
        // shurikens are left as they are.
        if (executedMove)
        {
            if (hyenaShield) hyenaShield.DeactivateShield();
            enemy_.PlayAnimation(label, false, true, false, false, 0, 0);
            for (int i = 0; i < shurikenList.Count; i++)
            {
                if (shurikenList[i] != null && (bool)shurikenList[i].gameObject)
                {
                    shurikenList[i].GetComponent<NetworkView>().RPC("RPCDestroy", RPCMode.AllBuffered, new object[] { });

                }
            }
            shurikenList.Clear();
        }
       
    }
}
