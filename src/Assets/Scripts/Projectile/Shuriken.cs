/*
 * Server-side thrown projectile that flies out, holds, then returns. Start aims at a point
 * `distance` units along displacementVector. TossShuriken moves the object there over timeToReach,
 * or stops early when the endToss flag is set. After timeToHold, ReturnShuriken restarts the clock
 * and WithdrawShuriken moves it back to its owner, or to its start point if it has none. The
 * object is then destroyed on all peers by RPC. Triggers deal damage at most once per
 * nextHitInterval, timed by intervalDT, which Update advances. Helper methods spawn networked
 * chain links parented to the projectile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class Shuriken : ProjectileLite 
{
	/// <summary>
	/// Public variables
	/// </summary> 
	public float SpinSpeed;
	
	//Private var
	private float startTime;
	//Public var
	public float distance = 100.0f;
	public float timeToReach = 1.0f;
	public float timeToHold = 1.0f;
	private Vector3 startPos = Vector3.zero;
	private Vector3 currentPos = Vector3.zero;
	public float clonesspawndist = 1.0f;
	public float clonesspawndistleftover;
	private Vector3 currentPosA = Vector3.zero;
	private Vector3 currentPosB = Vector3.zero;
	public bool Right = true;
	private float clonechecker = 0.0f;
	
	/// <summary>
	/// For use in Unity Editor
	/// </summary>
	public bool ReachedEnd = false;
	public bool IsChain = false;
	
	//cloners
	public GameObject clones;
	public Transform firstspawnlocation;
	public Transform handlocation;
	private GameObject tempParent;
	protected List<GameObject> cloneList = new List<GameObject>();
	
	//damage timer
	public float nextHitInterval = 0.2f;
	protected float intervalDT = 0f;
	private bool firstHit = true;

	private bool endToss = false;
	private bool withdrawingToss = false;

	/// <summary>
	/// percent = elapsed / timeToReach, so with timeToReach 1, after 0.5 s the object is halfway.
	/// Lerp clamps at 1, so the position lands exactly on endpos and the loop ends. endToss, set by
	/// an obstacle trigger, stops the flight early, and currentPos then records where it stopped.
	/// </summary>
	IEnumerator TossShuriken(Vector3 startpos, Vector3 endpos)
	{
		endToss = false;
		withdrawingToss = false;
		while(!endToss && transform.position != endpos)
		{
			float timeElasped = Time.time - startTime;
			float percent = timeElasped / timeToReach;	
			transform.position = Vector3.Lerp(startpos, endpos, percent);
			yield return new WaitForEndOfFrame();
		}

		if(!endToss)
		{
			currentPos = endpos;		
		}
		else
		{
			currentPos = transform.position;		
		}

		// If there is an owner, a fallback return is also scheduled at 1.5 × (hold + reach)
		// seconds. With both times at 1 that is 3 s. WithdrawShuriken cancels it if the object
		// arrives first.
		Invoke("ReturnShuriken", timeToHold);

		if(ReturnToOwner)
		{
			Invoke("AlertReturnToOwner", (timeToHold + timeToReach) * 1.5f);	
		}
	}

	IEnumerator WithdrawShuriken()
	{
		endToss = false;
		withdrawingToss = true;
		// When an owner exists, reachTime is recomputed each frame from the owner's distance to
		// the hold point, relative to the toss distance. For example, an owner 50 units away with
		// distance 100 and timeToReach 1 gives 0.5 s. The target also follows the owner as it
		// moves.
		float reachTime = timeToReach;
		Vector3 returnPos = (ReturnToOwner == null) ? startPos : ReturnToOwner.transform.position;
		while(transform.position != returnPos)
		{
			float timeElasped = Time.time - startTime;
			float percent = timeElasped / reachTime;
			transform.position = Vector3.Lerp(currentPos, returnPos, percent);
			yield return new WaitForEndOfFrame();
			returnPos = (ReturnToOwner == null) ? startPos : ReturnToOwner.transform.position;
			reachTime = (ReturnToOwner == null) ? reachTime : ((Vector3)(returnPos - currentPos)).magnitude / distance * timeToReach;
		}

		ReachedEnd = true;
		if(ReturnToOwner)
		{
			if(IsInvoking("AlertReturnToOwner"))
			{
				CancelInvoke("AlertReturnToOwner");
			}
			ReturnToOwner.ProjectileReturn();		
		}
		// RPCDestroy runs on every peer, and destroyFlag marks the object locally.
		GetComponent<NetworkView>().RPC("RPCDestroy", RPCMode.All, new object[0]);
		destroyFlag = true;
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// Timeout path: notifies the owner and destroys the object even if the withdrawal has not
	/// finished.
	/// </summary>
	void AlertReturnToOwner()
	{
		if(ReturnToOwner)
		{
			ReturnToOwner.ProjectileReturn();		
		}
		GetComponent<NetworkView>().RPC("RPCDestroy", RPCMode.All, new object[0]);
		destroyFlag = true;
	}

	void ReturnShuriken()
	{	
		// The clock is restarted so that the withdrawal percentage begins at 0.
		startTime = Time.time;
		StartCoroutine(WithdrawShuriken());
	}

	protected override void Start()
	{
		// Only the server runs the throw. On clients, base.Start is skipped as well.
		if(!Network.isServer) {
			return;
		}

		base.Start();
		// A zero displacementVector normalizes to zero, so endpos equals the start position and
		// the toss ends at once.
		Vector3 endpos = transform.position + (Vector3)(displacementVector.normalized * distance);
		startPos = transform.position;
		// Seeds the distance measurement that SpawnClones uses to space chain links.
		currentPosA = transform.position;
		startTime = Time.time;
		firstHit = true;
		StartCoroutine(TossShuriken(startPos,endpos));
	}

	/// <summary>
	/// Damage comes from inherited fields, with the element effect off and skill level 0. For enemy
	/// body boxes, a user name containing "fox" or "deer" maps to the player holding char ID 1 or
	/// 2. Otherwise playerID stays -1. The target receives the data through
	/// SendMessage("TakeDamage").
	/// </summary>
	protected void ResolveDamage(Collider collider)
	{
		OnHitObjectCallback(collider.transform);
		DamageData data = new DamageData(transform.position, damage, hitForce, hitAngle, knockedDown, 
		                                 shakeDuration, stunDuration, elementType, attackStyleType, false, 0);
		if(collider.CompareTag("EnemyBodyBox"))
		{
			string userName = user.name.ToLower();
			if(userName.Contains("fox"))
			{
				data.playerID = PlayerManager.GetInstance().GetPlayerIDFromCharID(1);
			}
			else if(userName.Contains("deer"))
			{
				data.playerID = PlayerManager.GetInstance().GetPlayerIDFromCharID(2);
			}
		}

		collider.SendMessage("TakeDamage", data);

		if(allowCameraShake)
		{
			NetworkView nView = CameraController.GetInstance().GetComponent<NetworkView>();
			nView.RPC("NetworkCameraShake", RPCMode.All, new Vector3(3f, 3f, 3f), 0.5f);
		}
	}

	/// <summary>
	/// An Obstacle whose name lacks "enemy" ends the outward flight, but not during withdrawal. Any
	/// other matching tag deals damage right away on the first hit. Later hits need intervalDT to
	/// exceed nextHitInterval (0.2 s by default), a single timer shared by all colliders.
	/// </summary>
	protected override void OnTriggerEnter(Collider collider)
	{
		foreach(string type in attackableTypes)
		{
			
			if(collider.CompareTag(type))
			{
				if(type == "Obstacle")
				{	
					if(!(collider.gameObject.name.ToLower().Contains("enemy")) && !withdrawingToss)
					{
						endToss = true;
					}
				}
				else if(firstHit || intervalDT > nextHitInterval)
				{
					firstHit = false;
					intervalDT = 0f;
					ResolveDamage(collider);
					// Counts toward the combo only if the target's BodyBox actor is still alive
					// after the damage, so a killing hit adds nothing.
					Player player = comboCounter ? (user.transform).GetComponent<Player>() : null;
					if(comboCounter && !(collider.transform).GetComponent<BodyBox>().actor.isDead)
						player.UpdateComboCounter();
				}
			}
		}
	}
	/// <summary>
	/// Same rules as on enter but without the combo update, so a shuriken resting inside a target
	/// keeps hitting it once per interval.
	/// </summary>
	protected virtual void OnTriggerStay(Collider collider)
	{
		foreach(string type in attackableTypes)
		{
			
			if(collider.CompareTag(type))
			{
				if(type == "Obstacle")
				{	
					if( ! (collider.gameObject.name.ToLower().Contains("enemy")) && !withdrawingToss)
					{
						endToss = true;
					}
				}
				else if(firstHit || intervalDT > nextHitInterval )
				{
					firstHit = false;
					intervalDT = 0f;
					ResolveDamage(collider);
				}
			}
		}
	}


	/// <summary>
	/// Hides the sprites of links lying behind the hand on the throw side. When Right is set, those
	/// are links whose x is less than the hand's x.
	/// </summary>
	void DeleteClones()
	{
		if(Right)
		{
			foreach (GameObject clone in cloneList)
			{
				if (clone.transform.position.x < handlocation.position.x)
				{
					clone.GetComponent<SpriteRenderer>().enabled = false;
				}
			}
		}
		else if (!Right)
		{
			foreach (GameObject clone in cloneList)
			{
				if (clone.transform.position.x > handlocation.position.x)
				{
					clone.GetComponent<SpriteRenderer>().enabled = false;
				}
			}
		}
	}
	//initial chains spawn
	void SpawnInitialChains()
	{
		// Spawns four links at firstspawnlocation as children of the projectile. Every link after
		// the first adds the previous link's local position, with x zeroed, to its own, so links
		// stack along y and z.
		for (int i = 0; i < 4; ++i)
		{
			GameObject clone = (GameObject)Network.Instantiate(clones,firstspawnlocation.position,Quaternion.identity, 0);
			clone.GetComponent<BoarChefChain>().Cast(this.GetComponent<NetworkView>().viewID);
			clone.transform.parent = transform;
			if (tempParent == null)
			{
				tempParent = clone;
			}
			else
			{
					Vector3 local = tempParent.transform.localPosition;			
					local.x = 0f;
					clone.transform.localPosition += local;
					tempParent = clone; 
			}
			cloneList.Add(clone);
		}
	}
	//chain spawn
	void SpawnClones()
	{	
		currentPosB = transform.position;
		// Spawns a link once the distance moved, minus the spacing, plus the leftover is at least
		// 0. With spacing 1 and leftover 0, a move of 1.2 spawns a link and sets leftover to 0.2.
		// A next move of 0.9 gives 0.1, spawns again, and sets leftover to -0.1.
		if(Vector3.Distance(currentPosA, currentPosB) - clonesspawndist + clonesspawndistleftover >= 0.0f)
		{
			clonesspawndistleftover = (Vector3.Distance(currentPosA, currentPosB) - clonesspawndist);
			GameObject clone = (GameObject)Network.Instantiate(clones,firstspawnlocation.position,Quaternion.identity, 0);
			clone.GetComponent<BoarChefChain>().Cast(this.GetComponent<NetworkView>().viewID);
			clone.transform.parent = transform;
			if (tempParent == null)
			{
				tempParent = clone;
			}
			else
			{
				Vector3 local = tempParent.transform.localPosition;
				local.x = 0f;
				// Unlike the initial chain, z is zeroed here as well, so these links stack only
				// along y.
				local.z = 0f;
				clone.transform.localPosition += local;
				tempParent = clone; 
			}
			cloneList.Add(clone);
			currentPosA = currentPosB;
		}
	}

	protected override void Update()
	{
		if(!Network.isServer) {
			return;
		}
		intervalDT += Time.deltaTime;
		if (!IsChain)
		{
			// Spins around the local forward axis, except when the object acts as a chain.
			transform.Rotate(Vector3.forward,SpinSpeed * Time.deltaTime);
		}
	}
	
	/// <summary>
	/// endpos is fixed in Start from distance, so calling this later changes only the withdrawal
	/// timing. timeToReach, by contrast, is read every frame.
	/// </summary>
	public void SetShurikenInfo(float _distance, float _timeToReach, float _spinSpeed,float _timeToHold)
	{
		distance = _distance;
		timeToReach = _timeToReach;
		SpinSpeed = _spinSpeed;
		timeToHold = _timeToHold;
	}
}
