/*
 * Runs a chain weapon on the host that flies out along its displacement direction, holds, then
 * reels back to its owner or launch point, dealing repeated damage throttled by one shared
 * interval. Start launches TossShuriken, which schedules ReturnShuriken and a fallback
 * AlertReturnToOwner. Either WithdrawShuriken or the fallback notifies the owner and destroys the
 * chain. Obstacles cut the outward flight short.
 */
using UnityEngine;
using System.Collections;

class ChainProjectile : ProjectileLite {
	private Vector3 startPos = Vector3.zero;
	private Vector3 currentPos = Vector3.zero;
	public float distance = 100f;
	public float timeToReach = 1f;
	public float timeToHold = 1f;
	public float SpinSpeed;
	private float startTime;
	/// <summary>
	/// Set once the return trip arrives.
	/// </summary>
	public bool ReachedEnd = false;
	public float nextHitInterval = 0.2f;
	/// <summary>
	/// One timer shared by all targets, so at most one target takes damage per interval.
	/// </summary>
	protected float intervalDT = 0;
	private bool endToss = false;
	private bool withdrawingToss = false;
	/// <summary>
	/// Lets the very first contact deal damage without waiting for the interval.
	/// </summary>
	private bool firstHit = true;

	//==================================================================
	// IEnumerator
	//==================================================================
	private IEnumerator TossShuriken( Vector3 startpos, Vector3 endpos ){
		endToss = false;
		withdrawingToss = false;
		// Vector3.Lerp clamps the fraction at 1, so the chain lands exactly on endpos once
		// timeToReach has passed and the loop ends. An obstacle setting endToss ends it early.
		while( !endToss && this.transform.position != endpos ){
			float timeElasped = Time.time - startTime;
			float percent = timeElasped / timeToReach;
			this.transform.position = Vector3.Lerp(startpos, endpos, percent);
			yield return new WaitForEndOfFrame();
		}
		// The hold starts from wherever the chain stopped, and that point becomes the start of the
		// return lerp.
		if( !endToss) currentPos = endpos;
		else currentPos = this.transform.position;
		this.Invoke( "ReturnShuriken", this.timeToHold);
		if( this.ReturnToOwner ){
			// Fallback in case the return never arrives: with timeToHold 1 and timeToReach 1 it
			// fires after 3 seconds.
			this.Invoke( "AlertReturnToOwner", ( timeToHold + timeToReach ) * 1.5f );
		}
	}

	private IEnumerator WithdrawShuriken( ){
		endToss = false;
		// withdrawingToss makes obstacles ignored for the rest of the flight.
		withdrawingToss = true;
		float reachTime = timeToReach;

		Vector3 returnPos = ReturnToOwner==null? startPos : ReturnToOwner.transform.position;
		while( this.transform.position != returnPos ){
			float timeElasped = Time.time - startTime;
			float percent = timeElasped / reachTime;
			this.transform.position = Vector3.Lerp(currentPos, returnPos, percent);
			yield return new WaitForEndOfFrame();
			returnPos = ReturnToOwner==null? startPos : ReturnToOwner.transform.position;
			// With an owner, the duration scales with the gap: 50 units away, with distance 100
			// and timeToReach 1, gives 0.5 seconds. Without an owner it stays timeToReach.
			reachTime = ReturnToOwner==null? reachTime : ( returnPos - currentPos).magnitude / distance * timeToReach;
		}

		ReachedEnd = true;
		if( ReturnToOwner ){
			// The fallback is cancelled so the owner is notified only once.
			if( IsInvoking( "AlertReturnToOwner" ) ) CancelInvoke( "AlertReturnToOwner" );
			ReturnToOwner.ProjectileReturn();
		}
		GetComponent<NetworkView>().RPC("RPCDestroy", RPCMode.All);
		destroyFlag = true;
	}

	//==================================================================
	// start function
	//==================================================================
	protected override void Start() {
		// Clients skip all setup, including base.Start, so _started stays false and RPCDestroy
		// destroys their copy directly.
		if( !Network.isServer ) return;
		base.Start();
		// Position (0,0,0), displacement (3,4,0) and distance 100 give endPos (60,80,0).
		Vector3 endPos = this.transform.position + this.displacementVector.normalized * this.distance;
		startPos = this.transform.position;
		startTime = Time.time;
		this.firstHit = true;
		this.StartCoroutine( this.TossShuriken( this.startPos, endPos ) );
	}

	//==================================================================
	// Destroy
	//==================================================================
	private void AlertReturnToOwner(){
		if( ReturnToOwner ){
			ReturnToOwner.ProjectileReturn();
		}
		GetComponent<NetworkView>().RPC("RPCDestroy", RPCMode.All);
		destroyFlag = true;
	}
	private void ReturnShuriken(){
		// Resets the clock so the return lerp starts at zero.
		startTime = Time.time;
		StartCoroutine( WithdrawShuriken( ) );
	}

	//==================================================================
	// Resolve Damage
	//==================================================================
	protected void ResolveDamage( Collider collider ){
		this.OnHitObjectCallback( collider.transform );

		// instantiate damage
		DamageData damage = new DamageData(base.transform.position, this.damage, this.hitForce, this.hitAngle, this.knockedDown, this.shakeDuration, this.stunDuration, this.elementType, this.attackStyleType, false, 0);
		if (collider.CompareTag("EnemyBodyBox")) {
			// The user's lowercase name selects the char ID passed to PlayerManager; a name
			// matching neither leaves playerID as constructed.
			string userName = this.user.name.ToLower();
			if (userName.Contains("fox"))
			{
				damage.playerID = PlayerManager.GetInstance().GetPlayerIDFromCharID(1);
			} else if (userName.Contains("deer"))
			{
				damage.playerID = PlayerManager.GetInstance().GetPlayerIDFromCharID(2);
			}
		} 

		collider.SendMessage( "TakeDamage", damage );
		
		if( this.allowCameraShake ){
			// This shake always targets the shared camera instance; userCam is not consulted.
			CameraController.GetInstance().GetComponent<NetworkView>().RPC("NetworkCameraShake", RPCMode.All, new Vector3(3, 3, 3), 0.5f);
		}
	}
	//==================================================================
	// on hit???
	//==================================================================
	protected override void OnTriggerEnter( Collider collider ){
		foreach( string st in this.attackableTypes ){
			if( collider.CompareTag( st ) ){
				// Obstacles whose name lacks "enemy" end the outward flight and take no damage.
				if( st == "Obstacle" ){
					if( !collider.gameObject.name.ToLower().Contains( "enemy" ) && !this.withdrawingToss ){
						this.endToss = true;
					}
				}else{
					// With two overlapping enemies and a 0.2 second interval, whichever is
					// processed first resets intervalDT, so the other waits for the next window.
					if( firstHit || intervalDT > nextHitInterval ){
						firstHit = false;
						intervalDT = 0;
						ResolveDamage( collider );
					}
				}
			}
		}
	}
	/// <summary>
	/// Repeats the enter logic every physics step while overlapping, which keeps damaging targets
	/// that stay inside the chain.
	/// </summary>
	protected virtual void OnTriggerStay( Collider collider ){
		foreach( string st in this.attackableTypes ){
			if( collider.CompareTag( st ) ){
				if( st == "Obstacle" ){
					if( !collider.gameObject.name.ToLower().Contains( "enemy" ) && !this.withdrawingToss ){
						this.endToss = true;
					}
				}else{
					if( firstHit || intervalDT > nextHitInterval ){
						firstHit = false;
						intervalDT = 0;
						ResolveDamage( collider );
					}
				}
			}
		}
	}


	//==================================================================
	// update
	//==================================================================
	protected override void Update() {
		if( !Network.isServer ) return;
		// base.Update is not called, so displacementVector, targetZ and the collider delay have no
		// effect here; position comes only from the coroutines.
		intervalDT += Time.deltaTime;
		this.transform.Rotate( Vector3.forward, this.SpinSpeed * Time.deltaTime );
	}

	//==================================================================
	// set shuriken info
	//==================================================================
	public void SetShurikenInfo(float _distance, float _timeToReach, float _spinSpeed, float _timeToHold){
		this.distance = _distance;
		this.timeToReach = _timeToReach;
		this.SpinSpeed = _spinSpeed;
		this.timeToHold = _timeToHold;
	}
}
