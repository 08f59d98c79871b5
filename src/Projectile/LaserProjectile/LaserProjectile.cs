/*
 * A laser beam projectile for networked play. Each frame it casts a ray from the owner's muzzle
 * toward its own position, snaps to the nearest wall or ground hit, and stretches a detached beam
 * object to fit. Trigger callbacks and the raycast both run the same two steps: update the trail,
 * then apply damage on the server. Damage is gated by a timer that Update advances and, when
 * hitOnce is set, by a list of targets already hit.
 */
using UnityEngine;

class LaserProjectile : ProjectileLite {
	public float MaxRangeY = 15f;
	public float MinRangeY = 5f;
	public float DamageInterval = 1f;
	[HideInInspector]
	public Transform ownerMuzzle;
	public GameObject beamBody;
	public AnimationController beamTip;
	public TrailRenderer trailRender;
	public float raylength = -1f;
	public float beamwidth = -1f;
	public float trailStart = 3f;
	public float trailEnd = 1f;
	/// <summary>
	/// Seconds since the last damage. Update adds frame time, and each hit resets it to 0.
	/// </summary>
	protected float DamageDT;

	private tk2dSprite laserobj;

	//==================================================================
	// OnDestroy
	//==================================================================
	protected void OnDestroy() {
		// Start unparents beamBody, so it is not destroyed along with this object and must be
		// destroyed here.
		Destroy( this.beamBody );
	}

	//==================================================================
	// startup
	//==================================================================
	protected override void Start() {
		this._started = true;

		// 자기가 쏜놈이라면 로컬에 레이저 하나만 있으면 됨
		if( this.GetComponent<NetworkView>().isMine ){
			// The owning side drives the transform itself, so interpolation is turned off here.
			// Remote copies turn it on and disable their BoxCollider, so only the owner's copy
			// gets trigger contacts.
			NetworkInterpolatedTransform nit = this.GetComponent( "NetworkInterpolatedTransform" ) as NetworkInterpolatedTransform;
			if( nit ) nit.enabled = false;

			if( this.beamBody ){
				nit = this.beamBody.GetComponent( "NetworkInterpolatedTransform" ) as NetworkInterpolatedTransform;
				if( nit ) nit.enabled = false;
				this.laserobj = this.beamBody.transform.GetChild(0).GetComponent<tk2dSprite>();
			}
			this.name += "Local";
		}else{
			NetworkInterpolatedTransform nit = this.GetComponent( "NetworkInterpolatedTransform" ) as NetworkInterpolatedTransform;
			if( nit ) nit.enabled = true;
			this.name += "Remote";
			if( this.beamBody ){
				nit = this.beamBody.GetComponent( "NetworkInterpolatedTransform" ) as NetworkInterpolatedTransform;
				if( nit ) nit.enabled = true;
			}
			this.laserobj = this.beamBody.transform.GetChild(0).GetComponent<tk2dSprite>();
			BoxCollider collider = this.GetComponent<BoxCollider>();
			if( collider ) collider.enabled = false;
		}

		// Once detached, the world scale and rotation set in Update are not affected by this
		// object's transform.
		this.beamBody.transform.parent = null;
		// A beamwidth of 0 or less keeps the prefab's y scale.
		if( this.beamwidth > 0 ){
			Vector3 tempVec = this.beamBody.transform.localScale;
			tempVec.y = this.beamwidth;
			this.beamBody.transform.localScale = tempVec;
		}

		if( this.trailRender ){
			this.trailRender.startWidth = this.trailStart;
			this.trailRender.endWidth = this.trailEnd;
		}
	}

	//==================================================================
	// OnTrigger
	//==================================================================
	protected void OnTriggerStay( Collider obj ){
		this.UpdateAnimation( obj );
		this.ResolveDamage( obj );
	}
	protected void UpdateAnimation( Collider obj ){
		string typecase = "";
		if( obj.CompareTag( "PlayerBodyBox" ) ) typecase = "ownerBody";
		else if( obj.CompareTag( "Obstacle" ) ) typecase = "wall";
		else if( obj.CompareTag( "Ground" ) ) typecase = "ground";
		// update animation
		this.trailRender.enabled = false;
		switch( typecase ){
		case "ownerBody":
			break;
		case "wall":
		case "ground":
			this.trailRender.enabled = true;
			break;
		default:
			break;
		}
		// Any contact stops the projectile moving.
		this.GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	//==================================================================
	// resolveDamage
	//==================================================================
	protected void ResolveDamage( Collider obj ){
		// Damage is applied only on the server.
		if( !Network.isServer ) return;
		foreach( string st in this.attackableTypes ){
			if( obj.CompareTag( st ) ){
				// With hitOnce, a new target is hit at once whatever the timer says, then
				// recorded. Without it, the list stays empty, so hits wait for the timer. With
				// DamageInterval 1, contact hits once DamageDT passes 1 s, then resets it.
				if( ( this.attackedList.Count == 0 || !this.attackedList.Contains( obj.transform ) ) && ( this.hitOnce || this.DamageDT > this.DamageInterval ) ){
					this.DamageDT = 0;
					if( this.hitOnce ){
						this.attackedList.Add( obj.transform );
					}
					this.OnHitObjectCallback( obj.transform );
					DamageData damage = new DamageData(transform.position, this.damage, this.hitForce, this.hitAngle, this.knockedDown, this.shakeDuration, this.stunDuration, ElementType.None, AttackStyleType.None, false, 0);
					obj.SendMessage( "TakeDamage", damage );
					if( this.allowCameraShake ){
						// Sends the shake by RPC to every client.
						CameraController.GetInstance().GetComponent<NetworkView>().RPC("NetworkCameraShake", RPCMode.All, new Vector3(3, 3, 3), 0.5f);
					}
					// After a hit, no further tags are checked for this collider.
					break;
				}else{
					// A target that is already listed can still take timed damage, but without the
					// hit callback or camera shake.
					if( this.DamageDT > this.DamageInterval ){
						this.DamageDT = 0;
						DamageData damage = new DamageData(transform.position, this.damage, this.hitForce, this.hitAngle, this.knockedDown, this.shakeDuration, this.stunDuration, ElementType.None, AttackStyleType.None, false, 0);
						obj.SendMessage( "TakeDamage", damage );
					}
				}
			}
		}
	}
	protected override void OnTriggerEnter( Collider obj ){
		UpdateAnimation( obj );
		this.ResolveDamage( obj );
	}

	//==================================================================
	// update
	//==================================================================
	protected override void Update() {
		base.Update();
		this.DamageDT += Time.deltaTime;
		if( this.ownerMuzzle ){
			Vector3 diffVec = this.transform.position - this.ownerMuzzle.position;
			float tLength = 0;
			// A raylength of 0 or less measures the ray as the current muzzle-to-projectile
			// distance.
			if( this.raylength <= 0 ) tLength = diffVec.magnitude;
			else tLength = this.raylength;
			diffVec.Normalize();
			RaycastHit[] rh = Physics.RaycastAll( this.ownerMuzzle.position, diffVec, tLength );
			Collider hitObj = null;

			if( rh.Length > 0 ){
				float minDistance = 9999999f;
				for( int i = 0 ; i < rh.Length ; i++ ){
					if( rh[i].collider.CompareTag("PlayerBodyBox") || rh[i].collider.CompareTag("Ground") || rh[i].collider.CompareTag("Obstacle")){
						if( rh[i].distance < minDistance ){
							// Skips targets that were already hit.
							if( attackedList.Contains( rh[i].collider.transform ) == true )
								continue;
							hitObj = rh[i].collider;
							// Player body boxes become the hit target but do not shorten the beam.
							// Only walls or ground clip it, moving the projectile to the hit
							// point.
							if( !rh[i].collider.CompareTag("PlayerBodyBox") ){
								minDistance = rh[i].distance;
								this.transform.position = rh[i].point;
								tLength = minDistance;
							}

						}
					}
				}
			}
			if( hitObj ){
				UpdateAnimation( hitObj );
				ResolveDamage( hitObj );
			}

			this.transform.rotation = Quaternion.identity;
			this.beamBody.transform.position = this.transform.position;
			// The x scale is the beam length, so the beam reaches the clip point.
			this.beamBody.transform.localScale = new Vector3(tLength, this.beamBody.transform.localScale.y, this.beamBody.transform.localScale.z);
			// For a direction of (1,0), acos gives 0°. For (0,1) it gives 90°, so z becomes -90.
			this.beamBody.transform.eulerAngles = new Vector3(0f, 0f, -Mathf.Acos( diffVec.x ) * Mathf.Rad2Deg );
		}
	}
}
