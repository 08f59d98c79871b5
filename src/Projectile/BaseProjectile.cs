/*
 * Drives a networked projectile: the owning instance schedules its own timed removal, the server
 * moves and orients it each frame, and server-side trigger hits either spawn an explosion on the
 * ground or deal damage to tagged targets. Spawners configure it through the setters and setForce,
 * which also fires the one-time muzzle effect. Removal goes through the RPCDestroy call sent to
 * all peers, and destroyFlag blocks further hits once that call has been sent. Spawned effects are
 * mirrored to match a negative x scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class ProjectileLite : MonoBehaviour {
	public Vector3 displacementVector = Vector3.zero;
	[HideInInspector]
	public float   aliveTime;
	public Vector3 explosionOffset = Vector3.zero;
	public GameObject explosion;			// 한번 보여주고 사라지는 이펙트
	public bool    explosionRefRotation;
	[HideInInspector]
	public List<Transform> attackedList = new List<Transform>();
	public Vector3 hitFeedbackOffset = Vector3.zero;
	public GameObject hitFeedback;			// 지속적으로 보여주는 이펙트
	public bool    hitFeedbackRefRotation = true;
	public string[]    attackableTypes;
	public bool        allowCameraShake = false;
	public CameraController userCam;
	
	public float lifeTime = 10.0f;
	public bool hitOnce = true;
	/// <summary>
	/// Remaining hits. Each damaging hit decrements it, and reaching zero sends the destroy RPC;
	/// TimedDestroy also skips its RPC once this is zero or below.
	/// </summary>
	public int hitLeft = 1;
	public float damage = 1.0f;
	public float hitForce = 1.0f;
	public float hitAngle;
	public bool  flipped = false;
	
	/// <summary>
	/// Seconds after which, with ignorefirstWall set, the collider disabled at start is turned back
	/// on once the projectile is falling.
	/// </summary>
	public float colliderDelay = .2f;
	public bool  ignorefirstWall = false;
	private float timer;
	/// <summary>
	/// A nonzero value makes Update ease the z position toward it; zero means no z easing.
	/// </summary>
	public float targetZ = 0.0f;
	public bool        knockedDown = false;
	public float       shakeDuration;       // 캐릭터가 맞았을 때 카메라 흔들림 시간
	public float       stunDuration;        // 캐릭터가 맞았을 때 경직당하는 시간
	
	public GameObject MuzzleEffect;
	public Vector3 MuzzleOffset = Vector3.zero;
	protected bool _started = false;
	protected AudioListPlayer audioList;
	protected bool destroyFlag = false;
	public Transform shadowProjector;
	public SwfexPlayer swfPlayer;
	public string swfAnimationLabel = string.Empty;

	protected Actor ReturnToOwner;
	protected ElementType elementType;
	protected AttackStyleType attackStyleType;
	protected bool spawnMuzzleEffect = false;
	protected Actor user;
	protected ComboCounter comboCounter;

	//==================================================================
	// hit function
	//==================================================================
	public virtual void OnHitObjectCallback( Transform objTrans ){
		if( this.hitFeedback ){
			Quaternion hitFeedbackRotation = Quaternion.identity;
			if( this.hitFeedbackRefRotation ){
				hitFeedbackRotation = this.transform.rotation;
			}
			// Mirrors the offset's x when the projectile is flipped: offset (1, 0.5, 0) with x
			// scale -1 spawns at position + (-1, 0.5, 0).
			Vector3 flipOffset = new Vector3( this.transform.localScale.x < 0f? -this.hitFeedbackOffset.x : this.hitFeedbackOffset.x, this.hitFeedbackOffset.y, this.hitFeedbackOffset.z );
			GameObject obj = (GameObject)Network.Instantiate( this.hitFeedback, this.transform.position + flipOffset, hitFeedbackRotation, 0 );
			obj.transform.localScale = this.transform.localScale;
		}
	}
	public virtual void OnHitGroundCallback(){
		if( this.explosion ){
			Quaternion explosionRotation = Quaternion.identity;
			if( this.explosionRefRotation ){
				explosionRotation = this.transform.rotation;
			}
			Vector3 flipOffset = new Vector3( this.transform.localScale.x < 0f? -this.explosionOffset.x : this.explosionOffset.x, this.explosionOffset.y, this.explosionOffset.z );
			GameObject obj = (GameObject)Network.Instantiate( this.explosion, this.transform.position + flipOffset, explosionRotation, 0 );
			obj.transform.localScale = this.transform.localScale;
		}
	}
	
	
	//==================================================================
	// startup
	//==================================================================
	protected virtual void Start() {
		this.audioList = this.GetComponent<AudioListPlayer> ();
		this._started = true;
		// The owning peer's instance keeps its own transform and schedules the lifetime timeout.
		// Remote copies follow network interpolation with their collider off, so triggers fire
		// only on the owner's copy.
		if( this.GetComponent<NetworkView>().isMine ){
			NetworkInterpolatedTransform nit = this.GetComponent( "NetworkInterpolatedTransform" ) as NetworkInterpolatedTransform;
			if( nit ) nit.enabled = false;
			
			this.name += "Local";
			this.StartCoroutine( "TimedDestroy" );
			
			if( this.shadowProjector ){
				nit = this.GetComponent( "NetworkInterpolatedTransform" ) as NetworkInterpolatedTransform;
				if( nit ) nit.enabled = false;
			}
			
			// With ignorefirstWall the collider starts disabled; Update re-enables it after
			// colliderDelay once vertical velocity turns negative.
			if( this.ignorefirstWall && this.GetComponent<Collider>() ){
				this.GetComponent<Collider>().enabled = false;
			}
		}else{
			NetworkInterpolatedTransform nit = this.GetComponent( "NetworkInterpolatedTransform" ) as NetworkInterpolatedTransform;
			if( nit ) nit.enabled = true;
			this.name += "Remote";
			
			if( this.shadowProjector ){
				nit = this.GetComponent( "NetworkInterpolatedTransform" ) as NetworkInterpolatedTransform;
				if( nit ) nit.enabled = true;
			}
			if( this.GetComponent<Collider>() ){
				this.GetComponent<Collider>().enabled = false;
			}
		}
		
		// Plays the sprite animation from its label at time zero, only when both a player and a
		// label are set.
		if (this.swfPlayer && !string.IsNullOrEmpty(this.swfAnimationLabel)) {
			this.swfPlayer.PlayFrom(this.swfAnimationLabel, 0f);
		}
	}
	//==================================================================
	// IEnumerator -- TimedDestory
	//==================================================================
	protected IEnumerator TimedDestroy(){
		yield return new WaitForSeconds( this.lifeTime );
		// Skips the RPC if the projectile has already spent its hits or sent its destroy call, so
		// RPCDestroy is not requested twice.
		if( this.hitLeft <= 0 || this.destroyFlag ) yield break;
		this.GetComponent<NetworkView>().RPC("RPCDestroy", RPCMode.All);
	}
	
	//==================================================================
	// update
	//==================================================================
	protected virtual void Update() {
		// Movement, rotation and collider timing run only on the server.
		if( !Network.isServer ) return;
		if( this.displacementVector != Vector3.zero ){
			// A nonzero displacementVector is reapplied as velocity every frame, so the projectile
			// keeps a straight line at constant speed; otherwise it follows physics and is
			// re-aimed along its velocity.
			this.GetComponent<Rigidbody>().velocity = displacementVector;
		}else{
			UpdateRotation();
		}
		
		if( this.targetZ != 0 ){
			Vector3 target = this.transform.position;
			target.z = this.targetZ;
			// Closes 10% of the remaining z gap per frame: going from z 0 toward 10 it passes 1,
			// 1.9, 2.71 and so on, approaching the target.
			this.transform.position += ( target - this.transform.position ) * 0.1f;
		}
		
		this.timer += Time.deltaTime;
		if( this.timer > this.colliderDelay ){
			// The collider comes back only when the delay has passed and the projectile is
			// descending.
			if( this.GetComponent<Rigidbody>().velocity.y < 0 && this.ignorefirstWall ){
				this.GetComponent<Collider>().enabled = true;
			}
		}
	}
	
	protected virtual void UpdateRotation() {
		// Any vertical motion aims the sprite along the velocity; purely horizontal motion mirrors
		// it through scale instead.
		if( this.GetComponent<Rigidbody>().velocity.y != 0 || this.displacementVector.y != 0 ){
			// 미사일 날라가는 방향으로 총구 바꾸기
			Vector3 pos = this.GetComponent<Rigidbody>().velocity;
			pos.Normalize();
			// 57.29578 converts radians to degrees, so a velocity of (1, 1) gives 45 degrees
			// around z.
			float pivotAngle = 57.29578f * Mathf.Atan2( pos.y, pos.x );
			Quaternion newRotation = Quaternion.identity;
			newRotation.eulerAngles = new Vector3(0f, 0f, pivotAngle);
			this.transform.rotation = newRotation;
			
			if( this.shadowProjector ){
				Quaternion newRotationtoTheShadow = Quaternion.identity;
				// The shadow projector counter-rotates: a 45 degree pivot gives local euler angles
				// (45, 270, 0).
				newRotationtoTheShadow.eulerAngles = new Vector3( 90 - pivotAngle, 270f, 0f );
				this.shadowProjector.localRotation = newRotationtoTheShadow;
			}
		}else{
			// When moving left, the current x scale is negated; otherwise it is kept as is.
			this.transform.localScale = this.GetComponent<Rigidbody>().velocity.x < 0? 
				new Vector3(-this.transform.localScale.x, this.transform.localScale.y, this.transform.localScale.z) : 
					new Vector3(this.transform.localScale.x, this.transform.localScale.y, this.transform.localScale.z);
		}
	}
	
	public void setForce( Vector3 _displacement ){
		this.displacementVector = _displacement;
		// A kinematic body's velocity is left alone here.
		if( !this.GetComponent<Rigidbody>().isKinematic){
			this.GetComponent<Rigidbody>().velocity = this.displacementVector;
		}
		this.UpdateRotation();
		// Orientation is set before the muzzle effect, so the effect's offset and rotation match
		// the firing direction.
		this.SpawnMuzzleEffect();
	}
	
	public void SetReturnToOwner( Actor player ) {
		this.ReturnToOwner = player;
	}
	
	public void SetUser( Actor player ) {
		this.user = player;
	}
	
	protected void SpawnMuzzleEffect(){
		// spawnMuzzleEffect keeps repeated setForce calls from spawning the effect again.
		if( this.MuzzleEffect && !this.spawnMuzzleEffect ){
			Vector3 flipOffset = new Vector3( this.transform.localScale.x < 0f? -this.MuzzleOffset.x : this.MuzzleOffset.x, this.MuzzleOffset.y, this.MuzzleOffset.z );
			GameObject obj = (GameObject)Network.Instantiate( this.MuzzleEffect, this.transform.position + flipOffset, this.transform.rotation, 0 );
			obj.transform.localScale = this.transform.localScale;
			this.spawnMuzzleEffect = true;
		}
	}
	
	//==================================================================
	// OnTriggerEnter -- resolve trigger event
	//==================================================================
	
	
	protected virtual void OnTriggerEnter( Collider collider ) {
		// Hits resolve only on the host, and never after a destroy call has been sent.
		if( Network.isClient || this.destroyFlag ) return;
		foreach( string st in this.attackableTypes ){
			if( collider.CompareTag( st ) ){
				// The Ground tag ends the projectile at once, whatever hitLeft is.
				if( st == "Ground" ){
					this.OnHitGroundCallback();
					// screen shake
					if( this.allowCameraShake ){
						CameraController target = CameraController.GetInstance();
						// A camera assigned in userCam takes precedence over the shared instance.
						if( userCam != null ) target = userCam;
						target.GetComponent<NetworkView>().RPC("NetworkCameraShake", RPCMode.All, new Vector3(3, 3, 3), 0.5f);
					}
					this.GetComponent<NetworkView>().RPC("RPCDestroy", RPCMode.All);
					destroyFlag = true;
					return;
				}else{
					// A transform that was already struck falls through to the remaining tags
					// without taking damage.
					if( !this.attackedList.Contains( collider.transform ) ){
						if( this.hitOnce ){
							this.attackedList.Add( collider.transform );
						}
						this.OnHitObjectCallback( collider.transform );
						// With a combo counter assigned, the user's Player counts the hit only
						// while the struck body's actor is alive; the collider must carry a
						// BodyBox.
						if (comboCounter) {
							Player player = this.user.transform.GetComponent<Player>();
							if (!collider.transform.GetComponent<BodyBox>().actor.isDead) {
								player.UpdateComboCounter();
							}
						}				
						
						// instantiate damage
						DamageData damage = new DamageData(base.transform.position, this.damage, this.hitForce, this.hitAngle, this.knockedDown, this.shakeDuration, this.stunDuration, this.elementType, this.attackStyleType, false, 0);
						// Targets tagged EnemyBodyBox get a playerID from PlayerManager for char
						// ID 0.
						if (collider.CompareTag("EnemyBodyBox")) {
							damage.playerID = PlayerManager.GetInstance().GetPlayerIDFromCharID(0);
						}
						// Damage is delivered by message, so any component on the struck object
						// that has TakeDamage receives the DamageData.
						collider.SendMessage( "TakeDamage", damage );
						// screen shake
						if( this.allowCameraShake ){
							CameraController target = CameraController.GetInstance();
							if( userCam != null ) target = userCam;
							target.GetComponent<NetworkView>().RPC("NetworkCameraShake", RPCMode.All, new Vector3(3, 3, 3), 0.5f);
						}
						// With hitLeft 1 the first damaging hit destroys the projectile; with 3 it
						// passes through two targets first.
						if( (--this.hitLeft) <= 0 ){
							this.GetComponent<NetworkView>().RPC("RPCDestroy", RPCMode.All);
							destroyFlag = true;
						}
						return;
					}
				}
			}
		}
	}
	
	public void SetAttackStyleType(AttackStyleType type)
	{
		this.attackStyleType = type;
	}
	
	public void SetElementType(ElementType type)
	{
		this.elementType = type;
	}
	
	public void SetDamage( float damagevalue ){
		this.damage = damagevalue;
	}
	public void SetHitForceAngle( float _hitforce, float _hitangle ){
		this.hitForce = _hitforce;
		this.hitAngle = _hitangle;
	}
	
	//==================================================================
	// destroying
	//==================================================================
	[RPC]
	public void RPCDestroy(){
		// Stopping the lifetime coroutine first keeps it from sending a second destroy RPC.
		this.StopCoroutine("TimedDestroy");
		if( !this._started ){
			Destroy( this.gameObject );
		}else{
			// On the host, the view's buffered RPCs are removed before destruction; an instance
			// whose Start never ran is destroyed without this.
			if( Network.isServer ){
				Network.RemoveRPCs(this.gameObject.GetComponent<NetworkView>().viewID);
			}
			Destroy( this.gameObject );
		}
	}
	
	/// <summary>
	/// Scans every object tagged ComboCounter. If several share pID the last one found wins, and if
	/// none matches comboCounter is left unchanged.
	/// </summary>
	public void AssignComboCounter(int pID) {
		GameObject[] comboObj = GameObject.FindGameObjectsWithTag("ComboCounter");
		foreach (GameObject combo in comboObj) {
			if (combo.GetComponent<ComboCounter>().playerID == pID) {
				this.comboCounter = combo.GetComponent<ComboCounter>();
			}
		}
	}
}
