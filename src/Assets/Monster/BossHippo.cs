using UnityEngine;

public class BossHippo : BossEnemy<BossHippo> {
	
	public Transform weaponObj;
	public Transform bulletObj;
	
	private float attackHoldReleaseTime_ = 0f;
	private float _blockHoldReleaseTime = 0f;
	private float _stunHoldReleaseTime = 0f;
	private Vector3 _walkDestination = Vector3.zero;
	private Vector3 _runawayVec = Vector3.zero;
	private ParticleSystem _aoeEffect = null;
	
	private float _attackDistance = 10f;
	private float _maxAttackDistance = 30f;
	
	private float detectPlayerDistance_ = 50f;
	private float destAllowance_ = 1f;
	
	private ElectricSpawner _electricSpawner = null;
	
	private Vector3 maxPos_;
	private Vector3 minPos_;
	private float e_timeinterval_ = 0;
	
	#region Abstract Overrides

	protected override void Awake() {
		
		base.Awake();
		
		if( Network.isServer ) {
			fsm = new FiniteStateMachine<BossHippo>();
			fsm.Init( this, BossHippoPhase1.Instance );
		}
	}
	
	protected override void Start() {
		
		base.Start();
		
		Debug.Log( "Started" );
		
		if( bodyBox ) {
			bodyBox.SetCollisionState( "Idle" );
		}
		
		_myTransform = transform;
		_walkDestination = Vector3.zero;
		targetAttackOffset = Vector3.zero;
		_runawayVec = Vector3.zero;
		
		// aoe effect hackery
		Transform aoeTrans = _myTransform.Find( "HippoAoeEffect" );
		
		LogMessage( this.gameObject + " aoe effect " + aoeTrans );
		
		if( aoeTrans ) {
			aoeTrans.parent = null;
			_aoeEffect = aoeTrans.GetComponent<ParticleSystem>();
		}
		
		aoeTrans = _myTransform.FindChild( "Electric Spawner" );
		if( aoeTrans ) {
			_electricSpawner = aoeTrans.GetComponent<ElectricSpawner>();	
		}
		
		NetworkInterpolatedTransform networkOldTransform = GetComponent( "NetworkInterpolatedTransform" ) as NetworkInterpolatedTransform;
		if( networkOldTransform ) {
			networkOldTransform.enabled = false;
		}
		
		LogMessage( this.gameObject + " charactercontroller " + actor.enabled + " " + actor.gameObject.activeSelf );
		
		LogMessage( this.gameObject + " Start" );
	}
	
	protected override void Update() {
		
		base.Update();
		
		if( _aoeEffect ) {
			_aoeEffect.GetComponent<Renderer>().enabled = visible;
		}
		
		if( !Network.isServer ) {
			return;
		}
		
		float percent = GetHealthPercent();
		
		LogMessage( this.gameObject + "------------ health Percent " + percent );
		
		if (  percent > 0.75f ) {
			if( !fsm.IsState( BossHippoPhase1.Instance ) ) {
				fsm.ChangeState( BossHippoPhase1.Instance );
			}
		}
		else if ( percent <= 0.75f && percent > 0.5f ) {
			if( !fsm.IsState( BossHippoPhase2.Instance ) ) {
				fsm.ChangeState( BossHippoPhase2.Instance );
			}
		}
		else if ( percent <= 0.5f  && percent > 0.0f) {
			if( !fsm.IsState( BossHippoPhase3.Instance ) ) {
				fsm.ChangeState( BossHippoPhase3.Instance );
			}
		}
		else {
			if( !fsm.IsState( BossHippoPhase4.Instance ) ) {
				fsm.ChangeState( BossHippoPhase4.Instance );
			}
		}
	}
	
	#endregion
	
	#region debug rendering
	
	void OnDrawGizmos() {
		
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere( transform.position, detectPlayerDistance_ );
		
		Vector3 playerPos = targetPlayer ? targetPlayer.transform.position : Vector3.zero;
		
		Vector3 toPlayerVec = playerPos - transform.position;
		toPlayerVec.y = 0;
		Vector3 toPlayerDir = toPlayerVec.normalized;
		
		// show the direction hipo is facing
		Vector3 monsterFacingDir = IsFlipped() ? Vector3.right*-1f : Vector3.right;
		
		Gizmos.color = Color.red;
		Gizmos.DrawRay( transform.position, toPlayerDir*_maxAttackDistance );
		
		Gizmos.color = Color.green;
		Gizmos.DrawRay( transform.position, monsterFacingDir*10 );
		
		Gizmos.color = Color.white;
		Gizmos.DrawRay( transform.position, _runawayVec.normalized*20 );
		
		// show path heading towards
		Vector3 myPos = Vector3.Scale(transform.position,new Vector3(1,0,1));
		Vector3 walkPathVec = _walkDestination - myPos;
		Vector3 walkPathDir = walkPathVec.normalized;
		
		Gizmos.color = Color.blue;
		Gizmos.DrawRay( transform.position, walkPathDir*walkPathVec.magnitude );
	}
	
	#endregion
	
	#region overrides
	
	protected override void OnLand() {
		
		LogMessage( this.gameObject + " onLand: animation " + GetAnimation().GetCurrentLabel() + " bouncing? " + IsBouncing() + " currentstate? " + currentState + " next state: " + nextState );
		
		// if the animation is still playing then it is during the jump slam animation
		if( GetAnimation().GetCurrentLabel().Trim().Contains( "JumpSlam" ) ) {
			isBouncing = false; // stop bouncing end it so we don't bounce again after a bounce
			BossAttack( 4 );
		}
		else if ( currentState != "Die" && nextState != "Die"  ) {
			base.OnLand();
		}
	}
	
	protected override void OnFrameEnter( string label, int frameIndex ) {
		
		LogMessage( this.gameObject + " OnFrameEnter: animation <" + label + "> index: " + frameIndex );
		if( label.Trim() == "JumpSlam Land" ) {
			
			if( frameIndex > 766 && frameIndex < 770 && !_aoeEffect.isPlaying ) {
				
				// set the aoe effect to start at attack location
				_aoeEffect.transform.position = meleeBox[currentAttackMeleeBoxId].GetComponent<Collider>().transform.position;
				_aoeEffect.Play();
				BossAttack( 4 );
			}
			
		}
		else if ( label.Trim() == "Attack2" ) {
			
			if( frameIndex > 174 && frameIndex < 179 && !_aoeEffect.isPlaying ) {
				
				// set the aoe effect to start at attack location
				_aoeEffect.transform.position = meleeBox[currentAttackMeleeBoxId].GetComponent<Collider>().transform.position;
				_aoeEffect.Play();
			}
		}
	}
	
	#endregion
	
	#region helper methods
	
	int AttackTargetPlayer() {
		
		LogMessage( this.gameObject + " Attack target player <" + targetPlayer + ">" );
		// stop and attack the player if in range
		if( !targetPlayer) {
			return -1;
		}
		
		return MeleeAttackPlayer();
	}
	
	int MeleeAttackPlayer() {
		
		
		// directions
		bool playerFlipped = targetPlayer.IsFlipped();
		bool bossFlipped = IsFlipped();
		
		Vector3 playerOrientationDir = playerFlipped ? Vector3.right*-1f : Vector3.right;
		Vector3 orientationDir = IsFlipped() ? Vector3.right*-1f : Vector3.right;
		
		// positions
		float att = ( _maxAttackDistance  + _attackDistance) * 0.5f;
		float closeEnough = (targetPlayer.transform.position.x) < (_myTransform.position.x) ? att : -att;
		
		targetAttackOffset.x = closeEnough;
	
		Vector3 toPlayerVec = targetPlayer.transform.position - _myTransform.position;
		toPlayerVec.y = 0;
		Vector3 toPlayerDir = toPlayerVec.normalized;
		
		// horizontal comparison
		float dotOrientation = Vector3.Dot( orientationDir, toPlayerDir );
		float dotPlayerOr = Vector3.Dot( playerOrientationDir, orientationDir );
		
		bool inRange = false;
		int attackIndex = -1;
		
		//  if the player is facing left and the player is to the right
		if( ( dotPlayerOr > 0 && dotOrientation > 0.9f ) || (dotPlayerOr < 0 && dotOrientation > 0.9f) ){
			
			LogMessage( "--- attack player " + dotOrientation + " : " + toPlayerVec.magnitude + toPlayerDir );
			
			if( toPlayerVec.magnitude < _maxAttackDistance && toPlayerVec.magnitude > _attackDistance ) {
				// if the player is close enough attack the player
				inRange  = true;
			} 
			else if( toPlayerVec.magnitude > detectPlayerDistance_ ) {
				
				_runawayVec = Vector3.zero;
				BossMove( 0, 0, 0 );
			} 
			else {
				
				// if the player is too close, move away
				float away = toPlayerVec.magnitude <= _attackDistance ? -1f : 1f;
				_runawayVec.x = away * toPlayerDir.x;
				_runawayVec.z = away * toPlayerDir.z;
			}
			
			if( inRange ) {
				_runawayVec = Vector3.zero;
				
				int rando = 1;
				attackIndex = rando;
			} else {
				BossMove( _runawayVec.x, 0, _runawayVec.z );
			}
		}
		else	if ( dotOrientation < 0.9f && dotOrientation > -0.9f ) {
			
			LogMessage( "--- move towards player " + toPlayerVec.magnitude + " : " + dotOrientation + orientationDir + toPlayerDir );
			
			// if its not facing at a direct angle; move the full x-z amount; but flip at that point
			if( toPlayerVec.magnitude > detectPlayerDistance_ ) {
				BossMove( 0 , 0,  0 );
			}
			else {
				
				Vector3 tempOffset = Vector3.right*_attackDistance;
				Vector3 runawayDest = targetPlayer.transform.position.x < _myTransform.position.x ? 
					targetPlayer.transform.position + tempOffset : 
					targetPlayer.transform.position - tempOffset;
				
				// make the awnser a little smarter; top it to where its just out of attack range
				Vector3 closeTo = toPlayerVec + (runawayDest - targetPlayer.transform.position );
				closeTo.y = 0;
		
				Vector3 runawayDir = closeTo.normalized;
				BossMove( runawayDir.x, 0, runawayDir.z);
			}
		}
		// facing away; we need to move past the player
		else	if ( dotOrientation < -0.9f) {
			
			if( toPlayerVec.magnitude  <  _attackDistance ) {
				if( _runawayVec.magnitude > 0) {
					BossMove( _runawayVec.x, 0, _runawayVec.z);
				} else {
					BossMove( toPlayerDir.x, 0, toPlayerDir.z);
				}
			}
			else {
				LogMessage( "--- flip towards player " + dotOrientation + " : " + toPlayerVec.magnitude + _runawayVec + toPlayerVec );
				BossFlipped( !bossFlipped );
				BossMove( 0, 0, 0 );
			}
			
		}
		
		return attackIndex;
	}
	
	#endregion
	
	#region states
	
	#region Idle
	
	protected override void OnIdleEnter() {
		
		if( bodyBox ) {
			bodyBox.SetCollisionState( "Idle" );
		}
		
		base.OnIdleEnter();
		BossMove( 0, 0, 0 );
		
		LogMessage( this.gameObject + " ------ on Idle Enter" );
	}
	
	protected override void OnIdleExecute() {
		
		base.OnIdleExecute();
	}
	
	#endregion
	
	#region walk
	
	protected override void OnWalkEnter() {
		
		if( bodyBox ) {
			bodyBox.SetCollisionState( "Idle" );
		}
		
		base.OnWalkEnter();
		
		LogMessage( this.gameObject + " onWalkEnter: " + GetAnimation().GetCurrentLabel() );

		// only apply this transition base don the animation
		if( GetAnimation().GetCurrentLabel().Trim() != "Walk" ) {
			// start the run animation with some transition
			PlayAnimation( "Run", true );
		}

		// smarter walking , find a location to roam
		targetDestination.x = _myTransform.position.x + Random.Range( -10f, 10f );
		targetDestination.z = _myTransform.position.z + Random.Range( -10f, 10f );
		
		if( targetDestination.z > depthMoveLimit ) {
			targetDestination.z = depthMoveLimit;
		} else if( targetDestination.z < -depthMoveLimit ) {
			targetDestination.z = -depthMoveLimit;
		}
		
		_walkDestination = targetDestination;
		
		LogMessage( this.gameObject + " OnWalkEnter: " + _walkDestination );
	}
	
	protected override void OnWalkExecute() {
		
		// determine horizontal move
		Vector3 playerPos = targetPlayer ? targetPlayer.transform.position : Vector3.zero;
		Vector3 toPlayerVec = playerPos - _myTransform.position;
		Vector3 myPos = Vector3.Scale( _myTransform.position,new Vector3(1,0,1) );
		Vector3 walkPathVec = _walkDestination - myPos;
		Vector3 walkPathDir = walkPathVec.normalized;
	
		LogMessage( this.gameObject + " OnWalkExecute: " + walkPathVec.magnitude + walkPathDir + " motor: " + motor.GetDirection() + " dest: " + _walkDestination + " refpos : " + myPos + " mag: " + toPlayerVec.magnitude );
		
		
		// if we reached the destination; stop
		if( toPlayerVec.magnitude < detectPlayerDistance_ ) {
		}
		else if ( walkPathVec.magnitude < destAllowance_ ) {
			LogMessage( this.gameObject + " walk executer less than dest allownace" );
			BossMove( 0, 0, 0 );
			BossChangeState( "Idle" );
		}
		else {
			BossMove( walkPathDir.x,0, walkPathDir.z );
			LogMessage( this.gameObject + " walk execute just move " + walkPathDir + " " + ( motor.GetDirection().x == 0 && motor.GetDirection().z == 0 ) );
			base.OnWalkExecute();
		}
	}
	
	#endregion
	
	#region die
	
	protected override void OnDieEnter() {
		
		PlayAnimation( "Dead Pause", false, true);
		base.OnDieEnter();
	}
	
	protected override void OnDieExecute() {
		

		if( GetAnimation().GetCurrentLabel().Trim() == "Dead Pause" && 
		   GetAnimation().IsAtEndofFrame( "Dead Pause") && currentState == "Die" ) {
			
			PlayAnimation( "Hit Land", false, false);
		}
	}
	
	#endregion
	
	#region block
	
	void OnBlockEnter() {
		
		PlayAnimation( "Idle to Block" );
		_blockHoldReleaseTime = Time.time + 2.0f;
		BossMove( 0, 0, 0 );
	}
	
	void OnBlockExecute() {
		
		LogMessage( this.gameObject + " block execute " + Time.time + " " + _blockHoldReleaseTime );
		if( GetAnimation().GetCurrentLabel().Trim() == "Idle to Block" && 
		   GetAnimation().IsAtEndofFrame( "Idle to Block" ) ) {
			PlayAnimation( "Block" , false, true);
			base.BossAttack( 6 );
			
		}
		else if ( GetAnimation().GetCurrentLabel().Trim() ==  "Block" && 
		   Time.time > _blockHoldReleaseTime ) {
			base.BossAttack( 6 );
		}
		else if ( (GetAnimation().GetCurrentLabel().Trim() ==  "Block to Idle" && 
					GetAnimation().IsAtEndofFrame( "Block to Idle" ) ) || 
					GetAnimation().GetCurrentLabel().Trim() ==  "Block Attack" && 
					GetAnimation().IsAtEndofFrame( "Block Attack" )	) {
			
			isInvincible = false;
			SetNextState( "Idle" );
		}
	}
	
	void OnBlockExit() {
		_hitcount = 0;
	}
	
	#endregion
	
	#region stunned
	
	private void OnStunnedEnter() {
		
		PlayAnimation( "HeavyDamage_idle", false, true, true );
		_stunHoldReleaseTime = Time.time + 3f;
		BossMove( 0, 0, 0 );
	}
	
	private void OnStunnedExecute() {
		
		if( GetAnimation().GetCurrentLabel().Trim() == "HeavyDamage_idle" && 
		   Time.time > _stunHoldReleaseTime ) {
			BossChangeState( "Idle" );
		}
	}
	
	private void OnStunnedExit() {
		
		LogMessage( this.gameObject + " HeavyDamage_idle " );
	}
	
	#endregion
	
	#region range
	
	void OnRangeAttackEnter() {
		
		PlayAnimation( "Gun Shot"  );
		BossMove( 0, 0, 0 );
	}
	
	void OnRangeAttackExecute() {
		
		if( GetAnimation().GetCurrentLabel().Trim() == "Gun Shot") {
			 if( GetAnimation().GetCurrentFrame() == 862  ) {
				
				// spawn the shot
				Transform e = (Transform)Network.Instantiate( bulletObj, weaponObj.position, bulletObj.rotation, 0 );
				
				// attach a force to it in the right direction
				if( e ) {
					ProjectileLite rocket = e.GetComponent<ProjectileLite>() as ProjectileLite;
					
					Vector3 dir = targetPlayer.transform.position - transform.position;	
					dir.y = 0;

					rocket.setForce( dir );
				}
				
				 SetNextState( "Idle" );
			 }
		}
		
	}
	
	void OnRangeAttackExit() {
		
		LogMessage( this.gameObject + " Range attack exit" );	
	}
	
	#endregion
	
	#region electric attack
	void OnElectricAttackEnter() {
		
	}
	
	void OnElectricAttackExecute() {
		
		// continue to spawn lightning strikes
		_electricSpawner.CallForthLightning();
		
		if(_electricSpawner.lightningstrikes_ <= 0)
		{
			_electricSpawner.lightningstrikes_ = 5;
		}
		// if current animation complete; set next state
		if( GetAnimation().IsAtEndofFrame( GetAnimation().GetCurrentLabel() ) ) {
			BossChangeState ("Stunned");
		}
	}
	
	void OnElectricAttackExit() {
		
		LogMessage( this.gameObject + "ElectricAttack Ended" );
	}
	
	#endregion
	
	#region attack
	
	protected override void OnMeleeAttackEnter() {
		
		base.OnMeleeAttackEnter();

	}
	
	protected override void OnMeleeAttackExecute() {
		
		string label = GetAnimation().GetCurrentLabel().Trim();
		int frameIndex = GetAnimation().GetCurrentFrame();
		
		// late in the electricity animation switch to the electric attack
		if(label == "Electricity attack" && frameIndex>1029)
		{
			BossChangeState("ElectricAttack");
		}
		
		// check if the melee box is done
		if( !meleeBox[meleeBoxId].IsActivate() ) {
		
			string transition = string.Empty ;
			if( GetAnimation().IsAtEndofFrame( label ) ) {
				
				// attack2 holds an idle manuever for more time
				if( label == "Attack2" ) {
					transition = "Attack2_hold" ;
				}
				else {
					transition = "Idle";
				}
				
				SetNextState( transition );
			}
		}
	}
	
	protected override void OnMeleeAttackExit() {
		
		base.OnMeleeAttackExit();
		
		// extra hippo hackery for optimization reasons
		_routineStarted = false;
		
		LogMessage( this.gameObject + " melee attack exit");
	}
	
	#endregion
	
	#region attack2_hold
	void OnAttack2_holdEnter() {
		PlayAnimation( "Attack2_hold", true, true );
		attackHoldReleaseTime_ = Time.time + 1.0f;
		BossMove( 0, 0, 0 );
	}
	
	void OnAttack2_holdExecute() {
		
		LogMessage( this.gameObject + " Attack2_hold execute " + Time.time + " " + 
		               attackHoldReleaseTime_ + " move: " + motor.GetDirection() );
		
		// stall a bit
		if( Time.time > attackHoldReleaseTime_ ) {
			if( GetAnimation().GetCurrentLabel().Trim() == "Attack2toIdle" && 
			   GetAnimation().IsAtEndofFrame( "Attack2toIdle" ) ) {
				SetNextState( "Idle" );
			}		
			else if ( GetAnimation().GetCurrentLabel().Trim() != "Attack2toIdle" ) {
				PlayAnimation( "Attack2toIdle", false, false );
			}
		}
	}
	
	#endregion
	
	#region jump
	
	void OnJumpSlamEnter() {
		
		PlayAnimation( "JumpSlam" );
		int dir = IsFlipped() ? 1 : -1;
		Bounce( 0 * dir, 60 );
	}
	
	void OnJumpSlamExecute() {
		
		LogMessage (  this.gameObject + " velocity " + actor.velocity + " ground? " + IsGrounded() + " falling " + IsFalling());
		if( actor.velocity.y > 0 && !IsGrounded() && GetAnimation().IsAtEndofFrame( "JumpSlam") &&  GetAnimation().GetCurrentLabel().Trim() != "JumpSlam InAir" ) {
			PlayAnimation( "JumpSlam InAir", false, true);
		}
	}
	
	#endregion
	
	#endregion
	
	#region Phase Specific Action
	#region phase 1
	public void EnterPhase1() {
		
		LogMessage(  this.gameObject + " enter phase 1 " + GetAnimation().GetCurrentLabel() );
		_routineStarted = false;
		PhaseNumber = 0;
	}
	public void ExecutePhase1() {
		
		// the when the animation is hurting the monster; treat the integrity of the actions
		if( !isComboing ) {
			if( currentState == "MeleeAttack" || 
			   currentState == "Attack2_hold"
			  ) {
				return;
			}
		}
		// search for the nearest player
		SearchForPlayer();
		
		Vector3 playerPos = targetPlayer ? targetPlayer.transform.position : Vector3.zero;
		Vector3 toPlayerVec = playerPos - _myTransform.position;
		
		//if player is close to boss then decide whether to run away or attack else force walk to PC
		if( (toPlayerVec.magnitude < detectPlayerDistance_) && 
		   _routineStarted == false ) {
			
			// if I am not attacking lets attack the player
			int attackIndex = AttackTargetPlayer();
			
			// if its -1, then we have been ordered to move, if we are facing the play then start attacking
			if( attackIndex > -1 ) {
				BossMove( 0, 0, 0);
				_routineStarted = true;
				StartCoroutine(AttackInterval(timeInterval_[0][_attackindex] , (attackPattern_[0].Length - 1)));
			}
			// not in range, check to see if its at a halt
			else {
				
				Vector3 vel = motor.GetDirection();
				LogMessage( this.gameObject + " not attacking at phase1 " + vel + " " + Mathf.Approximately( vel.x , 0 ) + " " + Mathf.Approximately( vel.z , 0 ) );
				
				// if the player is still and there is no velocity then we are still; need to change to idle mode
				if( ( Mathf.Approximately( vel.x , 0 ) && Mathf.Approximately( vel.z , 0 ) ) || 
				   Mathf.Approximately( motor.movement.velocity.magnitude, Mathf.Epsilon ) ) {
					LogMessage( this.gameObject + " changing to idle" );
					BossChangeState("Idle");
				}
			}
		}
	}
	public void ExitPhase1() {
		
		LogMessage(  this.gameObject + " exit phase 1 " + GetAnimation().GetCurrentLabel() );
		_attackindex = 0;
	}
	#endregion	
	
	#region phase 2
	public void EnterPhase2() {
		
		LogMessage(  this.gameObject + " enter phase 2 " + GetAnimation().GetCurrentLabel() );
		_routineStarted = false;
		PhaseNumber = 1;
	}
	public void ExecutePhase2() {
		
		// the when the animation is hurting the monster; treat the integrity of the actions
		if( !isComboing ) {
			if( currentState == "Block" || 
			   currentState == "MeleeAttack" ||
			   currentState == "Die" ) {
				return;
			}
		}
		
		// fight back 
		if ( !isComboing && ( _hitcount > 5 ) && !_routineStarted ) {
			BossChangeState("Block");
			return;
		}
		
		// if player is close to boss then decide whether to run away or attack else force walk to PC
		SearchForPlayer();
		
		Vector3 playerPos = targetPlayer ? targetPlayer.transform.position : Vector3.zero;
		Vector3 toPlayerVec = playerPos - _myTransform.position;
		
		if( (toPlayerVec.magnitude < detectPlayerDistance_) && 
		   _routineStarted == false ) {
			
			// if I am not attacking lets attack the player
			int attackIndex = AttackTargetPlayer();
			
			// if its -1, then we have been ordered to move, if we are facing the play then start attacking
			if( attackIndex > -1 ) {
				BossMove( 0, 0, 0);
				_routineStarted = true;
				StartCoroutine(AttackInterval(timeInterval_[1][_attackindex] , (attackPattern_[1].Length - 1)));
			}
			// not in range, check to see if its at a halt
			else {
				
				Vector3 vel = motor.GetDirection();
				LogMessage( this.gameObject + " not attacking at phase2 " + vel + " " + Mathf.Approximately( vel.x , 0 ) + " " + Mathf.Approximately( vel.z , 0 ) );
				
				// if the player is still and there is no velocity then we are still; need to change to idle mode
				if( Mathf.Approximately( vel.x , 0 ) && Mathf.Approximately( vel.z , 0 ) ) {
					BossChangeState("Idle");
				}
			}
			
		}
	}
	public void ExitPhase2() {
		
		LogMessage(  this.gameObject + " exit phase 2 " + GetAnimation().GetCurrentLabel() );
		_attackindex = 0;
	}
	#endregion	
	
	#region phase 3
	public void EnterPhase3() {
				
				LogMessage(  this.gameObject + " enter phase 3 " + GetAnimation().GetCurrentLabel() );
				_routineStarted = false;
				PhaseNumber = 2;
	}
	public void ExecutePhase3() {
		
		LogMessage(  this.gameObject + " executingPhase3; animation " + GetAnimation().GetCurrentLabel()  );
		
		// the when the animation is hurting the monster; treat the integrity of the actions
		if( !isComboing ) {
			if( currentState == "MeleeAttack" || 
			   currentState == "Stunned" ||
				currentState == "ElectricAttack" ||
				currentState == "Attack2_hold" ||
				currentState == "Die"
			  ) {
				return;
			}
		}
		// if player is close to boss then decide whether to run away or attack else force walk to PC
		SearchForPlayer();
		
		Vector3 playerPos = targetPlayer ? targetPlayer.transform.position : Vector3.zero;
		Vector3 toPlayerVec = playerPos - _myTransform.position;
				
		//if player is close to boss then decide whether to run away or attack else force walk to PC
		if( toPlayerVec.magnitude < detectPlayerDistance_ && IsGrounded() && 
		   _routineStarted == false) {
			
			// if I am not attacking lets attack the player
			int attackIndex = AttackTargetPlayer();
			
			// if its -1, then we have been ordered to move, if we are facing the play then start attacking
			if( attackIndex > -1 ) {
				BossMove( 0, 0, 0);
				_routineStarted = true;
				StartCoroutine(AttackInterval(timeInterval_[2][_attackindex] , (attackPattern_[2].Length - 1)));
			}
			// not in range, check to see if its at a halt
			else {
				
				Vector3 vel = motor.GetDirection();
				LogMessage( this.gameObject + " not attacking at phase2 " + vel + " " + Mathf.Approximately( vel.x , 0 ) + " " + Mathf.Approximately( vel.z , 0 ) );
				
				// if the player is still and there is no velocity then we are still; need to change to idle mode
				if( Mathf.Approximately( vel.x , 0 ) && Mathf.Approximately( vel.z , 0 ) ) {
					LogMessage( this.gameObject + " changing to idle" );
					BossChangeState("Idle");
				}
			}
			
		}
	}
	public void ExitPhase3() {
			
			LogMessage(  this.gameObject + " exit phase 3 " + GetAnimation().GetCurrentLabel() );
			_attackindex = 0;
	}
	#endregion	
	
	#region phase 4
	public void EnterPhase4() {
		
		LogMessage(  this.gameObject + " enter phase 4 " + GetAnimation().GetCurrentLabel() + " currentState? " + GetCurrentState() );
	}
	public void ExecutePhase4() {
		
		LogMessage(  this.gameObject + " executingPhase4; animation " + GetAnimation().GetCurrentLabel()  );
	}
	public void ExitPhase4() {
			
		LogMessage(  this.gameObject + " exit phase 4 " + GetAnimation().GetCurrentLabel() );
	}
	#endregion	
	#endregion
}

public class BossHippoPhase1: IStates<BossHippo>
{
	private static readonly BossHippoPhase1 instance = new BossHippoPhase1();
    public static BossHippoPhase1 Instance
    {
        get
        { 
			return instance;
		}
    }
	
	public void Enter( BossHippo t ) {
		 t.Invoke( "EnterPhase1", 0.0f ); 
	}
	public void Execute( BossHippo t ) { 
		t.ExecutePhase1() ; 
	}
	public void Exit( BossHippo t ) {
		 t.Invoke( "ExitPhase1", 0.0f ); 
	}
}

public class BossHippoPhase2: IStates<BossHippo>
{
	private static readonly BossHippoPhase2 instance = new BossHippoPhase2();
    public static BossHippoPhase2 Instance
    {
        get
        { 
			return instance;
		}
    }
	
	public void Enter( BossHippo t ) {
		 t.Invoke( "EnterPhase2", 0.0f ); 
	}
	public void Execute( BossHippo t ) { 
		t.ExecutePhase2() ; 
	}
	public void Exit( BossHippo t ) {
		 t.Invoke( "ExitPhase2", 0.0f ); 
	}
}

public class BossHippoPhase3: IStates<BossHippo>
{
	private static readonly BossHippoPhase3 instance = new BossHippoPhase3();
    public static BossHippoPhase3 Instance
    {
        get
        { 
			return instance;
		}
    }
	
	public void Enter( BossHippo t ) {
		 t.Invoke( "EnterPhase3", 0.0f ); 
	}
	public void Execute( BossHippo t ) { 
		t.ExecutePhase3() ; 
	}
	public void Exit( BossHippo t ) {
		 t.Invoke( "ExitPhase3", 0.0f ); 
	}
}

public class BossHippoPhase4: IStates<BossHippo>
{
	private static readonly BossHippoPhase4 instance = new BossHippoPhase4();
    public static BossHippoPhase4 Instance
    {
        get
        { 
			return instance;
		}
    }
	
	public void Enter( BossHippo t ) {
		 t.Invoke( "EnterPhase4", 0.0f ); 
	}
	public void Execute( BossHippo t ) { 
		t.ExecutePhase4() ; 
	}
	public void Exit( BossHippo t ) {
		 t.Invoke( "ExitPhase4", 0.0f ); 
	}
}
