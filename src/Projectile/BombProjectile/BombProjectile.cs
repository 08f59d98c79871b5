/*
 * Runs a tossed bomb that flickers red while alive, stops on touching the ground, and after
 * ignitionDuration spawns a networked Shockwave explosion carrying its damage, force and angle
 * before destroying itself on every peer. Only the owner's copy keeps its box collider, while
 * remote copies follow interpolation. Toss sets the launch velocity, and non-ground tags only
 * spawn hit feedback.
 */
using UnityEngine;
using System.Collections;

class BombProjectile : MonoBehaviour {
	public Vector3 explosionOffset = Vector3.zero;
	public GameObject explosion;
	public GameObject hitFeedback;
	public Vector3 hitFeedbackOffset = Vector3.zero;
	public float   ignitionDuration = 1.0f;
	public float   flickerInterval  = 0.2f;
	public float   damage           = 10.0f;
	public float   hitForce         = 65.0f;
	public string[]    attackableTypes;
	public tk2dSprite  spriteObj;
	public float       hitAngle;

	protected bool _started = false;
	protected AudioListPlayer audioList;

	//==================================================================
	// startup
	//==================================================================
	protected virtual void Start() {
		this.audioList = this.GetComponent<AudioListPlayer> ();
		this._started = true;
		if( this.GetComponent<NetworkView>().isMine ){
			NetworkInterpolatedTransform nit = this.GetComponent( "NetworkInterpolatedTransform" ) as NetworkInterpolatedTransform;
			if( nit ) nit.enabled = false;
			this.name += "Local";
		}else{
			NetworkInterpolatedTransform nit = this.GetComponent( "NetworkInterpolatedTransform" ) as NetworkInterpolatedTransform;
			if( nit ) nit.enabled = true;
			this.name += "Remote";
			BoxCollider collider = this.GetComponent<BoxCollider>();
			if( collider ) collider.enabled = false;
		}
		// The flicker runs on every copy, owner or remote, until the object is destroyed.
		this.StartCoroutine( this.FlickerLocal( this.flickerInterval ) );
	}

	public void Toss( float tossAngle, float xDisplacement, float timeToTarget ){
		// 포물선으로 날라갈 때 쓰는 함수
		float disX = xDisplacement;
		Vector3 vel = Vector3.zero;
		// Horizontal speed covers xDisplacement in timeToTarget: 10 units over 2 seconds gives 5
		// per second.
		vel.x = disX / timeToTarget;
		// The vertical launch speed works out to -0.5 * gravity.y * timeToTarget: with gravity y
		// of -9.81 and 2 seconds it is 9.81 upward.
		vel.y = -0.5f * Physics.gravity.y * timeToTarget * timeToTarget / timeToTarget;
		this.GetComponent<Rigidbody>().velocity = new Vector3( vel.x, vel.y, 0f);
	}

	//==================================================================
	// IEnumerator -- FlickerLocal
	//==================================================================
	protected IEnumerator FlickerLocal( float interval ){
		while( true ){
			yield return new WaitForSeconds( interval );
			// Alternates a red tint and plain white, each held for interval seconds.
			this.spriteObj.color = new Color( 1, 0.5f, 0.5f, 1 );
			yield return new WaitForSeconds( interval );
			this.spriteObj.color = new Color( 1, 1, 1, 1 );
		}
	}

	//==================================================================
	// IEnumerator -- IgniteBomb
	//==================================================================
	protected IEnumerator IgniteBomb( float duration ){
		yield return new WaitForSeconds( duration );
		GameObject expl = (GameObject)Network.Instantiate( this.explosion, this.transform.position + this.explosionOffset, Quaternion.identity, 0 );
		// The bomb deals no damage itself; the explosion's Shockwave receives the bomb's damage,
		// force and angle.
		expl.GetComponent<Shockwave>().SetParam(this.damage, this.hitForce, this.hitAngle, 1);
		// RPCDestroy
		this.GetComponent<NetworkView>().RPC("RPCDestroy", RPCMode.AllBuffered);
	}

	//==================================================================
	// Hit Functions
	//==================================================================
	public virtual void OnHitObjectCallback( Transform objTrans ){
		if( this.hitFeedback ){
			Network.Instantiate( this.hitFeedback, this.transform.position + this.hitFeedbackOffset, Quaternion.identity, 0 );
		}
	}
	public virtual void OnHitGroundCallback(){
		// Each ground trigger entry starts its own countdown. The rigidbody is then frozen so the
		// bomb waits where it landed.
		StartCoroutine( this.IgniteBomb( this.ignitionDuration ) );
		// Velocity is zeroed only on a non-kinematic body, before the body is switched to
		// kinematic.
		if( !this.GetComponent<Rigidbody>().isKinematic ) this.GetComponent<Rigidbody>().velocity = Vector3.zero;
		this.GetComponent<Rigidbody>().isKinematic = true;
		this.GetComponent<Rigidbody>().useGravity = false;
	}

	//==================================================================
	// OnTriggerEnter
	//==================================================================
	protected void OnTriggerEnter( Collider collider ){
		// check objectType
		foreach( string st in this.attackableTypes ){
			// Every matching tag triggers its callback; there is no host check or hit limit here.
			if( collider.CompareTag( st ) ){
				if( st == "Ground" ){
					this.OnHitGroundCallback();
				}else{
				// hit other object
					this.OnHitObjectCallback( collider.transform );
				}
			}
		}
	}
	//==================================================================
	// destroying
	//==================================================================
	[RPC]
	public void RPCDestroy(){
		if( !this._started ){
			Destroy( this.gameObject );
		}else{
			if( Network.isServer ){
				// The host removes the view's buffered RPCs, which include the buffered destroy
				// call sent from IgniteBomb.
				Network.RemoveRPCs(this.gameObject.GetComponent<NetworkView>().viewID);
			}
			Destroy( this.gameObject );
		}
	}
}
