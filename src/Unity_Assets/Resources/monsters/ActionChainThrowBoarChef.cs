/*
 * Throws a chain projectile from the boar chef at the target player. Execute fixes the direction
 * and plays the throw; when the enter animation ends, a networked Shuriken is spawned and set up
 * as a chain, and the exit animation returns the enemy to Idle. Spawned chains are kept in
 * shurikenList so that ActionInterrupted, or WaitForShuriken once the newest chain reaches its
 * end, can destroy them on all clients by RPC.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class ActionChainThrowBoarChef : ActionShoot
{
	public GameObject chain;
	public Transform chainstartpos;
	public bool ShowDebug;
	public float debugYoffset;

	public float chefbladedist = 35f;
	public float chainsdist = 3.15f;
	public Color debugcolor = Color.yellow;
	public string debugtext = "DebugAtkname";

	protected List<Shuriken> shurikenList = new List<Shuriken> ();

	void Awake ()
	{
		// ActionAnimationEnd builds its Enter and Exit labels from this value.
		shootAnimLabel = "ThrowChain";	
	}

	public override bool CheckToExecute ()
	{
		//perform parameter checking
		if (!enemy_) {
			Debug.Log ("enemy myself not found");
			return false;
		}

		//check cooldown
		return CheckInActionRange (enemy_.distanceFromTargetXAxis, enemy_.distanceFromTargetZAxis) && CheckHPCondition () && CheckCooldown ();
	}

	public override void ActionAnimationEnd (string animlabel, int frame)
	{
		if (!executedMove) {
			return;	
		}

		//check for shooting anim end
		if (animlabel == shootAnimLabel + "Enter") {
			SpawnProjectile ();			
		} else if (animlabel == shootAnimLabel) {
		} else if (animlabel == shootAnimLabel + "Exit") {
			enemy_.SetNextState ("Idle");
		}
	}

	private void ShowInitialChains (bool right)
	{
		
	}

	private void HideInitialChains (bool right)
	{
		
	}

	private void SpawnInitialChains ()
	{
		
	}

	public override void SpawnProjectile ()
	{
		if (enemy_.audioList) {
			enemy_.audioList.PlaySFX (ShootAudioEnum);
		}
		
		//shoot from center pos
		GameObject instance = (GameObject)Network.Instantiate (projectile, GunPosition.transform.position, transform.rotation, 0);
		//this sucks, but whatever, for instance to be +90
		if (transform.localScale.x < 0) {
			// With a negative x scale the projectile turns a quarter turn one way; otherwise it
			// turns a quarter turn the other way plus a half turn about up.
			instance.transform.Rotate(Vector3.forward, -90);
		} else {
			instance.transform.Rotate(Vector3.forward, 90);
			instance.transform.Rotate(Vector3.up, 180);
		}
		Shuriken shurik = instance.GetComponent<Shuriken> ();
		shurik.setForce (dir * projectileSpeed);
		shurik.IsChain = true;
		
		shurik.handlocation = chainstartpos;
		Vector3 dist = enemy_.targetPlayer.transform.position - enemy_.transform.position;
		shurik.Right = dist.x > 0;
		shurik.clonesspawndist = chainsdist;
		shurik.distance = chefbladedist;
		// Tracking every chain lets cleanup destroy it on all clients, and AllBuffered also
		// reaches clients that connect later.
		shurikenList.Add (shurik);
	}

	public override void ActionInterrupted ()
	{
		//remove old behaviours
		for (int i = 0; i < shurikenList.Count; i++) {
			if (shurikenList [i] != null && shurikenList [i].gameObject) {
				shurikenList [i].GetComponent<NetworkView> ().RPC ("RPCDestroy", RPCMode.AllBuffered);
			}
		}
		shurikenList.Clear ();
		base.ActionInterrupted ();
	}

	public override bool Execute ()
	{
		
		enemy_.dmgBreak = dmgBreak;
		cooldownDT = 0.0f;
		executedMove = true;
		//hold off spawnign projectile, leave time for anim etc

		dir = enemy_.targetPlayer.transform.position - enemy_.transform.position;
		dir.z = 0;
		// 0.0174532925 converts degrees to radians, so shootAngle 30 gives y = 0.5; with x forced
		// to ±1 by the target's side, a target on the left gives dir (-1, 0.5, 0) before
		// projectileSpeed scales it.
		dir.y = Mathf.Sin (shootAngle * 0.0174532925f);
		dir.x = (dir.x < 0) ? -1 : 1;
		
		//flip when it needs flipping lol
		ActionFlipEnemy ();
		enemy_.PlayAnimation (shootAnimLabel, false, true, true, false, 0.0f, 0.0f);
		return true;
	}

	protected IEnumerator WaitForShuriken (string label, int number)
	{
		// Polls once per frame until the newest chain reports ReachedEnd; an empty list ends the
		// wait at once.
		while (shurikenList.Count > 0 && !shurikenList [shurikenList.Count - 1].ReachedEnd) {
			yield return new WaitForEndOfFrame ();
		}

		if (executedMove) {
			//remove old behaviours
			enemy_.PlayAnimation (label, false, true, false, false, 0.0f, 0.0f);
			for (int i = 0; i < shurikenList.Count; i++) {
				if (shurikenList [i] != null && shurikenList [i].gameObject) {
					shurikenList [i].GetComponent<NetworkView> ().RPC ("RPCDestroy", RPCMode.AllBuffered);
				}
			}
			shurikenList.Clear ();
		}
	}
}
