/*
 * Drives a character's ranged attacks. Player input picks an attack datablock by ground, movement
 * and air state, and a coroutine commits that attack once the actor enters the attack state.
 * Animation callbacks then fire bursts of networked projectiles, repeat the shot while the key is
 * held, chain combo follow-ups, or end the attack into recovery. OnAttack feeds ProcessAttack,
 * which calls AttackDatablockSetup and AttackDatablockSetup2; FixedUpdate, OnAnimationEndRoutine
 * and ShootOrEnd run the attack loop, and OnAttackEnd or Reset close it. The flags keyIsDown,
 * projectileSpawned, currentBurstCount and comboHasEnded are shared across these paths, and
 * several coroutines are started by name so they can be stopped by name elsewhere.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Range : MonoBehaviour {

	/// <summary>
	/// Air shots allowed per jump: OnAttack ignores presses once shootCycleCount reaches 2, and the
	/// count returns to 0 only through ResetShootCycle after landing.
	/// </summary>
	private const int ShootCycleLimit = 2;
	/// <summary>
	/// Seconds gravity stays off after the first air attack of a jump, through the ResetGravity
	/// coroutine started in ProcessAttack.
	/// </summary>
	private const float jumpRangeOnGravityTime = 2.0f;

	#region Datablocks

	public string[] attackableTypes;

	/// <summary>
	/// Seconds after an attack starts during which, if it ends with no follow-up queued, it is kept
	/// as onHoldRangeAttack so a late press can still chain from it.
	/// </summary>
	public float minWaitTime;
	/// <summary>
	/// Seconds a press stays registered in keyIsDown before ResetKeyDown clears it; also the delay
	/// after landing before the shoot cycle count resets.
	/// </summary>
	private float inputStateStoreTime = 0.25f;
	/// <summary>
	/// Seconds a key must stay down before HoldKeyDown raises the attack id by one.
	/// </summary>
	private float holdKeyStoreTime = 0.4f;
	/// <summary>
	/// ProcessAttack chooses among these twelve slots by grounded state, horizontal movement and
	/// attack id 0 to 3; a null slot makes that input do nothing.
	/// </summary>
	public RangeAttackDatablock groundAttackLight;
	public RangeAttackDatablock groundAttackHeavy;
	public RangeAttackDatablock groundUpAttackLight;
	public RangeAttackDatablock groundUpAttackHeavy;
	public RangeAttackDatablock airAttackLight;
	public RangeAttackDatablock airAttackHeavy;
	public RangeAttackDatablock airDownAttackLight;
	public RangeAttackDatablock airDownAttackHeavy;
	public RangeAttackDatablock walkAttackLight;
	public RangeAttackDatablock walkAttackHeavy;
	public RangeAttackDatablock walkUpAttackLight;
	public RangeAttackDatablock walkUpAttackHeavy;
	#endregion
	
	#region Actor Manipulation
	/// <summary>
	/// Awake takes this from the parent object, so this component must sit on a child of an Actor.
	/// </summary>
	private Actor actor;

	/// <summary>
	/// True while a recent press should repeat or chain the attack; ShootOrEnd reads it to replay
	/// the shot instead of ending.
	/// </summary>
	private bool keyIsDown;
	/// <summary>
	/// True while HoldKeyDown is timing a press, so a release during that time resolves as a tap
	/// rather than a hold.
	/// </summary>
	private bool resolveHoldKeyDown;

	private List<Transform> attackedList = new List<Transform>();
	#endregion

	#region Attack Logic
	/// <summary>
	/// Set by SpawnProjectile; it keeps FixedUpdate and ShootOrEnd from starting a second burst for
	/// the same play of the animation.
	/// </summary>
	private bool projectileSpawned;
	private bool isAttacking;

	private bool isTurning;
	private bool isLanding;

	private bool hasHit;
	
	private bool canShoot;

	/// <summary>
	/// Shots left in the running burst: -1 before any burst, 0 when none is running.
	/// </summary>
	private int currentBurstCount;
	private int shootCycleCount;

	private float attackStartTime;

	#region Attack Datablocks	
	/// <summary>
	/// currentRangeAttack is the attack actually playing. preRangeAttack is the latest one
	/// requested, committed only after AttackDatablockSetup2 passes its checks. nextRangeAttack is
	/// a queued combo follow-up.
	/// </summary>
	private RangeAttackDatablock currentRangeAttack;
	private RangeAttackDatablock nextRangeAttack;
	private RangeAttackDatablock preRangeAttack;

	
	// certain attack combo requires the player to hold the button to do 
	// future combos, in that case, we use onHoldRangeAttack to store 
	private RangeAttackDatablock onHoldRangeAttack; 
	#endregion
	
	// this is for recovery animations after an attack has been performed
	private string recoveryAnimation; 

	/// <summary>
	/// While Time.time is below this, FixedUpdate keeps the animation paused.
	/// </summary>
	private float endFreezeTime;
	/// <summary>
	/// True when no combo is in progress, so the next input starts a fresh attack instead of
	/// chaining.
	/// </summary>
	private bool comboHasEnded;
	#endregion

	private GameObject parent;
	private int parentID;
	
	/// <summary>
	/// Combo state starts as ended and shooting as allowed, so the first input starts a fresh
	/// attack.
	/// </summary>
	void Awake(){
		actor = transform.parent.GetComponent<Actor>();
		resolveHoldKeyDown = false;
		isTurning = false;
		currentBurstCount = -1;
		canShoot = true;
		comboHasEnded = true;
	}
	// Use this for initialization
	void Start () {
		
	}

	/// <summary>
	/// These listeners are paired with the removals in OnDisable, so a disabled component stops
	/// reacting to animation callbacks.
	/// </summary>
	void OnEnable() {
		actor.swfAnimation.AddOnLabelEndListener(OnAnimationEnd);
		actor.swfAnimation.AddOnFrameEnterListener(OnFrameEnter);
	}
	void OnDisable() {
		actor.swfAnimation.RemoveOnLabelEndListener(OnAnimationEnd);
		actor.swfAnimation.RemoveOnFrameEnterListener(OnFrameEnter);
	}

	public delegate void OnAttackEndHandler(RangeAttackDatablock datablock);
	public delegate void OnAttackSetup(RangeAttackDatablock datablock);
	
	private event OnAttackEndHandler OnAttackEndEvent;
	private event OnAttackSetup OnAttackSetupEvent;
	
	public void AddOnAttackSetupListener(OnAttackSetup listener) {
		if(listener != null) { OnAttackSetupEvent += listener; }
	}
	public void RemoveOnAttackSetupListener(OnAttackSetup listener) {
		if(listener != null) { OnAttackSetupEvent -= listener; }
	}
	
	public void AddOnAttackEndListener (OnAttackEndHandler listener) {
		if(listener != null) { OnAttackEndEvent += listener; }
	}
	public void RemoveOnAttackEndListener (OnAttackEndHandler listener) {
		if(listener != null) { OnAttackEndEvent -= listener; }
	}
	
	public Actor GetActor(){
		return actor;
	}

	/// <summary>
	/// Returns the requested attack, which can differ from the one playing while
	/// AttackDatablockSetup2 is still waiting.
	/// </summary>
	public RangeAttackDatablock GetCurrentAttackDatablock()
	{
		return preRangeAttack;
	}
	
	/// <summary>
	/// Runs the per-step attack logic only while the actor's animation label matches the current
	/// attack.
	/// </summary>
	void FixedUpdate() {
		if(!currentRangeAttack) { return; }
		if(currentRangeAttack.animationName != actor.swfAnimation.GetCurrentLabel()) { return; }
		
		// A burst starts when the animation reaches attackStartFrame, or at once when that frame
		// is 0; projectileSpawned, set by the first spawn, stops later steps from starting it
		// again.
		if(currentRangeAttack.attackStartFrame != 0 && actor.swfAnimation.GetCurrentFrame() == currentRangeAttack.attackStartFrame && !projectileSpawned) {
			object[] parms = new object[2] {currentRangeAttack.BurstInterval, currentRangeAttack.BurstCount};
			StartCoroutine("BurstShoot", parms);
		}
		else if(currentRangeAttack.attackStartFrame == 0 && !projectileSpawned) {
			object[] parms = new object[2] {currentRangeAttack.BurstInterval, currentRangeAttack.BurstCount};
			StartCoroutine("BurstShoot", parms);
		}
		// The early return keeps a frozen attack from turning, repeating or ending until the
		// freeze passes.
		if(endFreezeTime > Time.time) {
			if(!actor.swfAnimation.movieClip.IsPaused()) { actor.swfAnimation.movieClip.Pause(); }
			return;	
		}
		else if(actor.swfAnimation.movieClip.IsPaused()) {
			actor.swfAnimation.movieClip.Resume();
		}
		
		// Attacks marked stayInAir hold the actor aloft by switching gravity off once it starts
		// falling.
		if(currentRangeAttack.stayInAir && actor.GetGravityState() && actor.IsFalling()) {
			actor.SetGravity(false);	
		}
		// When grounded and free to turn, standing still while holding the direction opposite to
		// facing plays the turn animation and skips the rest of the step; OnAnimationEndRoutine
		// resumes the attack when that animation ends.
		if(actor.IsGrounded() && !currentRangeAttack.fixedDirection) {
			if(!actor.IsMoving()) {
				if((actor.IsFlipped() && actor.GetActorInputState(ActorInputEnum.Input_Right)) || 
				   (!actor.IsFlipped() && actor.GetActorInputState(ActorInputEnum.Input_Left))) {
				
					isTurning = true;
					actor.PlayAnimation("ShootLight_Turn", false, true, true, false, 0.0f, 0);
				
					return;
				}
			}
			// Both halves reduce to the key not being held, so on the ground a released key
			// finishes or ends the shot.
			if((!actor.IsMoving() && !keyIsDown) || (actor.IsMoving() && !keyIsDown)) {
				ShootOrEnd(actor.GetAnimation().GetCurrentLabel(), currentRangeAttack);
			}
		}
	}

	/// <summary>
	/// Only the server picks and sends the sound; the listening position takes the camera's height
	/// and depth with this object's x.
	/// </summary>
	void OnFrameEnter(string label, int frame) {
		if(!currentRangeAttack) { return; }
		if(currentRangeAttack.animationName != label) { return; }
		if(currentRangeAttack.sfxList.Length > 0 && currentRangeAttack.audioStartFrame == frame) {
			int id = 0;
			if(currentRangeAttack.sfxList.Length > 1){
				// Integer Random.Range excludes its maximum, so id stays a valid index into
				// sfxList; id2 stays -1 when there is no second sound.
				id = Random.Range(0, currentRangeAttack.sfxList.Length);
			}
			int id2 = -1;
			if(currentRangeAttack.sfxList2.Length > 0){
				id2 = Random.Range(0, currentRangeAttack.sfxList2.Length);
			}

			Vector3 pos = actor.GetCamera().transform.position;
			pos.x = transform.position.x;
			if(Network.isServer)
				GetComponent<NetworkView>().RPC("NetworkPlayAudio", RPCMode.Others, currentRangeAttack.name, id, id2, pos);
		}
	}

	/// <summary>
	/// Plays the sound the server picked. If the named attack is not the current one here, it is
	/// looked up as a child object of that name.
	/// </summary>
	[RPC]
	protected void NetworkPlayAudio(string name, int id, int id2, Vector3 pos){
		if(currentRangeAttack && currentRangeAttack.name == name){
			SoundManager.PlayAudio(currentRangeAttack.sfxList[id], pos, false);
			if(id2 >= 0){
				SoundManager.PlayAudio(currentRangeAttack.sfxList2[id2], pos, false);					
			}
		}else{
			Transform child = transform.Find(name);
			if(child){
				RangeAttackDatablock datablock = child.GetComponent<RangeAttackDatablock>();
				if(datablock){
					SoundManager.PlayAudio(datablock.sfxList[id], pos, false);
					if(id2 >= 0){
						SoundManager.PlayAudio(datablock.sfxList2[id2], pos, false);					
					}						
				}
			}
		}
	}

	void OnAnimationEnd(string label, int frame) {
		// Runs as a coroutine so an attack that must finish on the ground can wait for landing.
		StartCoroutine(OnAnimationEndRoutine(label, frame));
	}
	
	IEnumerator OnAnimationEndRoutine(string label, int frame) {
		if(actor.IsBouncing()) {
			actor.BounceDone();	
		}
		
		if(currentRangeAttack != null) {
			
			// Gravity comes back at once and is set again after 0.1 seconds; any pending
			// ResetGravity is stopped first so an older, longer one cannot fire later.
			if(!actor.GetGravityState())
			{
				StopCoroutine("ResetGravity");
				actor.SetGravity(true);
				
				object[] parms = new object[2] {0.1f, true};
				StartCoroutine("ResetGravity", parms);
			}
			// The attack is copied before the wait because currentRangeAttack can change or clear
			// while waiting.
			RangeAttackDatablock tempDatablock = currentRangeAttack;
			if(tempDatablock.holdTillLand) {
				while(!actor.IsGrounded()) {
					yield return new WaitForEndOfFrame();	
				}
			}
			
			// Branches on which animation ended. The attack itself repeats or ends, and the turn
			// animation resumes the attack or resets. An attack whose animation already ended
			// resolves by label. A landing only clears its flag, and any other shooting label that
			// is not an entry animation ends the shot.
			if(label == tempDatablock.animationName) {
				ShootOrEnd(label, tempDatablock);
			}
			else if(label == "ShootLight_Turn") {
				isTurning = false;
				if(isAttacking) {
					
					actor.PlayAnimation(tempDatablock.animationName, false, false, true, true, 0.0f, 0);	
				}
				else { Reset(); }
			}
			else if(isAttacking && actor.GetAnimation().CheckHasEnded(tempDatablock.animationName)) {
				if(!label.Contains("Shoot")) { Reset(); }
				else {
					ShootOrEnd(tempDatablock.animationName, tempDatablock);
				}
			}
			else if(isLanding) {
				isLanding = false;
			}
			else if(label.Contains("Shoot") && !label.Contains("Enter")){ // must be shooting
				ShootOrEnd(tempDatablock.animationName , tempDatablock);
			}
			
		}
		else if(label == recoveryAnimation) {
			recoveryAnimation = null;
			isAttacking = false;
			projectileSpawned = false;
			actor.SetGravity(true);
		}
	}

	//-------------------
	//	shootOrEnd
	//-------------------
	void ShootOrEnd(string label, RangeAttackDatablock tempDatablock) {
		// A held key repeats the shot unless the attack is a hold-button one, a follow-up is
		// queued, or a returning shuriken is still out; in the air each repeat counts toward the
		// shoot cycle limit.
		if(keyIsDown && !tempDatablock.holdbuttonAttack && nextRangeAttack == null && canShoot) {
			if(!actor.IsGrounded()) {
				shootCycleCount++;
			}	
			PlayRangeAnimation(tempDatablock, true);
			// With start frame 0, FixedUpdate will not fire again after the first spawn, so the
			// burst starts here once the previous one has finished. Otherwise clearing the flag
			// lets FixedUpdate fire again at the start frame.
			if(tempDatablock.attackStartFrame == 0) {
				if(currentBurstCount == 0) {
					object[] parms = new object[2] {tempDatablock.BurstInterval, tempDatablock.BurstCount};
					StartCoroutine("BurstShoot", parms);
				}
			}
			else {
				projectileSpawned = false;
			}
		}
		else if(currentBurstCount > 0) {
			// this helps to cancel work porperly.
			projectileSpawned = false;
			currentBurstCount = 0;
			StopCoroutine("BurstShoot");
			StartCoroutine(OnAttackEnd(label));
		}
		else if(!projectileSpawned) {
			// Nothing has fired yet, for example when the animation ended before its start frame,
			// so the burst is fired anyway and then the attack ends.
			object[] parms = new object[2] {tempDatablock.BurstInterval, tempDatablock.BurstCount};
			StartCoroutine("BurstShoot", parms);
			StartCoroutine(OnAttackEnd(label));
		}
		else {
			StartCoroutine(OnAttackEnd(label));
		}
	}
	
	/// <summary>
	/// Air attacks that are not fixed-direction flip when the opposite direction is held, so the
	/// shot can be turned mid-air; forceplay restarts the same animation for repeat shots.
	/// </summary>
	void PlayRangeAnimation(RangeAttackDatablock tempDatablock, bool forceplay = false) {
		bool flipActor = tempDatablock.flipActor;
		if(!actor.IsGrounded() && !tempDatablock.fixedDirection) {
			if((actor.IsFlipped() && actor.GetActorInputState(ActorInputEnum.Input_Right)) || 
			   (!actor.IsFlipped() && actor.GetActorInputState(ActorInputEnum.Input_Left))) {
				
				flipActor = true;
			}
		}
		
		actor.PlayAnimation(tempDatablock.animationName, false, forceplay, true, flipActor, 0.0f, 0);
	}
	
	/// <summary>
	/// Raises the end event only while an attack is current; OnAttackEnd clears currentRangeAttack
	/// before calling this, so one attack does not raise the event twice.
	/// </summary>
	public void Reset() {
		if(OnAttackEndEvent != null && currentRangeAttack != null) {
			OnAttackEndEvent(currentRangeAttack);	
		}
		
		if(preRangeAttack && preRangeAttack.fixedDirection) {
			actor.disableFlip = false;
		}
		projectileSpawned = false;
		currentRangeAttack = null;
		onHoldRangeAttack = null;
		nextRangeAttack = null;
		recoveryAnimation = null;
		isAttacking = false;
		comboHasEnded = true;
		transform.localScale = Vector3.zero;
		if(actor.IsMotorControlDisabled()) {
			actor.SetDisableMotorControl(false);
		}
		if(actor.swfAnimation.movieClip.IsPaused()) { actor.swfAnimation.movieClip.Resume(); }
	}
	
	/// <summary>
	/// The shoot cycle resets 0.25 seconds after landing rather than at once; a landing within 0.1
	/// seconds of the attack start skips the attack's own landing handling.
	/// </summary>
	public void OnLand() {
		if(!IsInvoking("ResetShootCycle")) {
			Invoke("ResetShootCycle", inputStateStoreTime);
		}
		
		if(attackStartTime + 0.1f > Time.time) { return; }
		if(currentRangeAttack == null) { return; }
			
		if(currentRangeAttack.allowCameraShake) {
			actor.GetCamera().GetComponent<NetworkView>().RPC("NetworkCameraShake", RPCMode.Others, new Vector3(3f, 3f, 3f), 0.5f);
		}
		
		// An attack-specific landing animation is preferred, and isLanding then reflects whether
		// it started. Otherwise the generic Land plays, and the actor moves to the Land state only
		// if it did start.
		if(actor.swfAnimation.GetAnimationData(currentRangeAttack.animationName + "_Land") != null) {
			isLanding = actor.swfAnimation.PlayAnimation(currentRangeAttack.animationName + "_Land", false, true, false, false, 0.0f, 0);
		}
		else {
			isLanding = true;
			if(actor.swfAnimation.PlayAnimation("Land", false, true, true, false, 0.0f, 0)) {
				actor.SetNextState("Land");	
			}
		}
	}
	
	/// <summary>
	/// Stays true through recovery until the recovery animation ends or Reset runs.
	/// </summary>
	public bool IsActivate() {
		return isAttacking;	
	}
	
	/// <summary>
	/// A press while idle starts HoldKeyDown: releasing within holdKeyStoreTime is a tap with
	/// attackID, and holding past it gives attackID + 1. For example, id 0 tapped picks a light
	/// slot, and id 0 held for 0.4 seconds picks the heavy one. A press during an attack chains or
	/// repeats at once.
	/// </summary>
	public virtual void OnAttack(int attackID, bool isKeyDown) {
		if(isKeyDown) {
			if(shootCycleCount < ShootCycleLimit) {
				if(IsInvoking("ResetKeyDown")) { CancelInvoke("ResetKeyDown"); }
				
				if(isAttacking) {
					if(canShoot) {
						keyIsDown = isKeyDown;
						
						ProcessAttack(attackID, isKeyDown);
						
						if(!IsInvoking("ResetKeyDown")) {
							Invoke("ResetKeyDown", inputStateStoreTime);
						}
					}
				}
				else {
					// keyIsDown stays false while the hold is being timed, so this press cannot
					// also count as a repeat.
					keyIsDown = false;

					object[] parms = new object[2] {attackID, isKeyDown};
					if(!resolveHoldKeyDown){
						StartCoroutine("HoldKeyDown", parms);
					}
				}
			}
			else {
				keyIsDown = false;
			}
		}
		else {
			// After a release the press still counts for inputStateStoreTime, so a quick tap can
			// still repeat the shot.
			if(IsInvoking("ResetKeyDown")) {
				CancelInvoke("ResetKeyDown");
			}
			// A release while the hold is still being timed resolves as a tap with the original
			// id.
			if(resolveHoldKeyDown) {
				resolveHoldKeyDown = false;
				StopCoroutine("HoldKeyDown");
				if(shootCycleCount < ShootCycleLimit && canShoot) {
					keyIsDown = true;
					ProcessAttack(attackID, true);
				}
			}
			
			if(!IsInvoking("ResetKeyDown")) {
				Invoke("ResetKeyDown", inputStateStoreTime);
			}
		}
	}
	
	/// <summary>
	/// Started by name so that a release in OnAttack can stop it before it fires.
	/// </summary>
	IEnumerator HoldKeyDown(object[] parms) {
		resolveHoldKeyDown = true;
		yield return StartCoroutine(GlobalFunction.DelayForSeconds(holdKeyStoreTime));
		resolveHoldKeyDown = false;
		
		int attackID = (int)parms[0];
		bool keyDown = (bool)parms[1];
		
		keyIsDown = keyDown;
		ProcessAttack(attackID + 1, keyDown);
	}
	
	void ResetKeyDown() {
		keyIsDown = false;
	}
	
	/// <summary>
	/// When no combo is running, a fresh attack picks its datablock. Otherwise the input only
	/// queues the current attack's light or heavy follow-up, or immediately starts the follow-up of
	/// an attack kept in onHoldRangeAttack.
	/// </summary>
	void ProcessAttack(int attackID, bool activate) {
		if(!activate) { return; }
		if(comboHasEnded && onHoldRangeAttack == null) {
			comboHasEnded = false;

			if(actor.IsGrounded()) {
				if(!isTurning) {
					// Any horizontal movement on the ground selects the walk set; ids outside 0 to
					// 3 select nothing.
					if(actor.GetMovingDirection().x != 0.0f) {
						switch(attackID) {
							case 0: {
								if(walkAttackLight == null) { return; }
								
								AttackDatablockSetup(walkAttackLight);
							}
							break;
							case 1: {
								if(walkAttackHeavy == null) { return; }
								
								AttackDatablockSetup(walkAttackHeavy);
							}
							break;
							case 2: {
								if(walkUpAttackLight == null) { return; }
								
								AttackDatablockSetup(walkUpAttackLight);
							}
							break;
							case 3: {
								if(walkUpAttackHeavy == null) { return; }
								
								AttackDatablockSetup(walkUpAttackHeavy);
							}
							break;
						}
						return;
					}
				}

				switch(attackID) {
					case 0: {
						if(groundAttackLight == null) { return; }
						
						AttackDatablockSetup(groundAttackLight);
					}
					break;
					case 1: {
						if(groundAttackHeavy == null) { return; }
						
						AttackDatablockSetup(groundAttackHeavy);
					}
					break;
					case 2: {
						if(groundUpAttackLight == null) { return; }
						
						AttackDatablockSetup(groundUpAttackLight);
					}
					break;
					case 3: {
						if(groundUpAttackHeavy == null) { return; }
						
						AttackDatablockSetup(groundUpAttackHeavy);
					}
					break;
				}
	
			}
			else { // in the air
				// Only the first air attack of a jump (shootCycleCount 0) locks gravity, for
				// jumpRangeOnGravityTime seconds, unless the datablock opts out.
				switch(attackID) {
					case 0: {
						if(airAttackLight == null) { return; }
	
						if(!airAttackLight.overrideGravityLock && shootCycleCount == 0) {
							StopCoroutine("ResetGravity");
							actor.SetGravity(false);
							
							object[] parms = new object[2] {jumpRangeOnGravityTime, true};
							StartCoroutine("ResetGravity", parms);	
						}
						AttackDatablockSetup(airAttackLight);
					}
					break;
					case 1: {
						if(airAttackHeavy == null) { return; }
						
						if(!airAttackHeavy.overrideGravityLock && shootCycleCount == 0) {
							StopCoroutine("ResetGravity");
							actor.SetGravity(false);
							
							object[] parms = new object[2] {jumpRangeOnGravityTime, true};
							StartCoroutine("ResetGravity", parms);	
						}
						AttackDatablockSetup(airAttackHeavy);
					}
					break;
					case 2: {
						if(airDownAttackLight == null) { return; }
						
						if(!airDownAttackLight.overrideGravityLock && shootCycleCount == 0) {
							StopCoroutine("ResetGravity");
							actor.SetGravity(false);
							
							object[] parms = new object[2] {jumpRangeOnGravityTime, true};
							StartCoroutine("ResetGravity", parms);	
						}
						AttackDatablockSetup(airDownAttackLight);
					}
					break;
					case 3: {
						if(airDownAttackHeavy == null) { return; }
						
						if(!airDownAttackHeavy.overrideGravityLock && shootCycleCount == 0) {
							StopCoroutine("ResetGravity");
							actor.SetGravity(false);
							
							object[] parms = new object[2] {jumpRangeOnGravityTime, true};
							StartCoroutine("ResetGravity", parms);	
						}
						AttackDatablockSetup(airDownAttackHeavy);
					}
					break;
				}
			}
		}
		else {
			
			// on hold key start
			if(onHoldRangeAttack) {
				switch(attackID) {
				case 0:
				case 2:
					// Ids 0 and 2 take the light follow-up, and 1 and 3 take the heavy one.
					nextRangeAttack = onHoldRangeAttack.nextAttackLight;
						break;
				case 1:
				case 3:
					nextRangeAttack = onHoldRangeAttack.nextAttackHeavy;
						break;
					
				}
	
				// we don't need this anymore
				CancelInvoke("RemoveOnHoldAttack");
				RemoveOnHoldAttack();
	
				AttackDatablockSetup(nextRangeAttack);
				nextRangeAttack = null;
			}
			else {
				switch(attackID) {
				case 0:
				case 2:
					nextRangeAttack = currentRangeAttack ? currentRangeAttack.nextAttackLight : null;
						break;
				case 1:
				case 3:
					nextRangeAttack = currentRangeAttack ? currentRangeAttack.nextAttackHeavy : null;
						break;
				}

			}
			// Becomes true when no follow-up was found, and also after the onHold path, which
			// clears nextRangeAttack once it has started that follow-up.
			comboHasEnded = nextRangeAttack ? false : true;			
		}
	}

	/// <summary>
	/// Locks flipping for fixed-direction attacks and locks movement. It requests the RangeAttack
	/// state unless the actor is already in it or in Action. Restarting AttackDatablockSetup2
	/// leaves only the latest request pending.
	/// </summary>
	public void AttackDatablockSetup(RangeAttackDatablock datablock)
	{
		if(datablock == null) { return; }
		if(datablock.fixedDirection) {
			actor.disableFlip = true;	
		}
		
		if(actor.currentState != "Action" && actor.currentState != "RangeAttack") {
			actor.SetDisableMove(true);
			actor.SetNextState("RangeAttack");
		}
		preRangeAttack = datablock;

		StopCoroutine("AttackDatablockSetup2");
		StartCoroutine("AttackDatablockSetup2");
	}

	/// <summary>
	/// Commits preRangeAttack once the state change takes effect. It gives up and releases the flip
	/// and move locks if the state request was replaced. It also gives up while the actor is taking
	/// damage outside Action, and skips an attack whose animation is already playing.
	/// </summary>
	IEnumerator AttackDatablockSetup2()
	{
		while(actor.currentState != "RangeAttack" && actor.currentState != "Action") {
			if(actor.nextState != "RangeAttack" && actor.nextState != "Action"){
				actor.disableFlip = false;
				actor.SetDisableMove(false);

				yield break;
			}
			yield return new WaitForEndOfFrame();	
		}
		
		// Attacks marked grounded wait until the actor touches down or is landing.
		while(preRangeAttack.grounded && (!actor.IsGrounded() && !isLanding)) {
			yield return new WaitForEndOfFrame();	
		}
		if(actor.GetAnimation().GetCurrentLabel() == "Damage" || 
		   actor.GetAnimation().GetNextLabel() == "Damage" || 
		   actor.GetAnimation().GetCurrentLabel() == "HeavyDamage" || 
		   actor.GetAnimation().GetNextLabel() == "HeavyDamage" || 
		   actor.currentState == "Damage") {
			if(actor.currentState != "Action"){
				yield break;	
			}
		}
		
		if(currentRangeAttack && preRangeAttack.animationName == currentRangeAttack.animationName) { 
			yield break; 
		}
		currentRangeAttack = preRangeAttack;
		// this is a sanity check,
		if(nextRangeAttack != null) {
			nextRangeAttack = null;
		}
		if(projectileSpawned) {
			projectileSpawned = false;
		}
		
		isAttacking = true;
		attackStartTime = Time.time;
		attackedList.Clear();

		hasHit = false;
		
		if(OnAttackSetupEvent != null) {
			OnAttackSetupEvent(currentRangeAttack);	
		}
		
		// When the attack flips the actor, the loop waits until the x scale changes sign before
		// releasing the direction lock, so the lock covers the flip itself.
		bool flipActor = currentRangeAttack.flipActor;
		PlayRangeAnimation(currentRangeAttack, true);
		
		if(flipActor) {
			float lastScaleX = actor.transform.localScale.x;
			while((lastScaleX < 0.0f) == (actor.transform.localScale.x < 0.0f)) {
				yield return new WaitForEndOfFrame();	
			}
		}
		// we have flipped the char, release the lock;
		if(currentRangeAttack.fixedDirection) {
			actor.disableFlip = false;	
		}
		
		// Attacks that allow movement unlock it once the state is confirmed; all others keep the
		// actor locked.
		if(preRangeAttack.overrideMovementLock) {
			StartCoroutine(AttackDatablockPostSetup(preRangeAttack));
		}
		else {
			actor.SetDisableMove(true);	
		}
	}
	
	public IEnumerator AttackDatablockPostSetup(RangeAttackDatablock datablock) {
		while(actor.GetCurrentState() != "RangeAttack" && actor.currentState != "Action") {
			yield return new WaitForEndOfFrame();	
		}
		if(datablock.overrideMovementLock) {
			actor.SetDisableMove(false);	
		}
		else {
			actor.SetDisableMove(true);	
		}
	}
	
	void RemoveOnHoldAttack() {
		onHoldRangeAttack = null;
	}

	/// <summary>
	/// With a follow-up queued, it starts that attack and adds a bounce on the ground. Otherwise it
	/// keeps the attack for late combo input if minWaitTime has not passed, then plays recovery on
	/// the ground or resets. Example: an attack started at 10.0 with minWaitTime 0.5 that ends at
	/// 10.3 stays in onHoldRangeAttack for 0.2 more seconds.
	/// </summary>
	IEnumerator OnAttackEnd(string label) {
		if(currentRangeAttack) {
			if(currentRangeAttack.overrideMovementLock){
				actor.SetDisableMove(true);
			}
			if(OnAttackEndEvent != null) {
				OnAttackEndEvent(currentRangeAttack);	
			}
		}
		if(nextRangeAttack) {
			if(currentRangeAttack.stayInAir){
				actor.SetGravity(true);	
			}
			AttackDatablockSetup(nextRangeAttack);	
			nextRangeAttack = null;
			if(actor.IsGrounded()) {
				float angle = actor.IsFlipped() ? -90.0f : 90.0f;
				actor.Bounce(angle, 25.0f);
			}
			yield break;
		}
		else {
			if(attackStartTime + minWaitTime > Time.time) {
				CancelInvoke("RemoveOnHoldAttack");
				Invoke("RemoveOnHoldAttack", attackStartTime + minWaitTime - Time.time);
				onHoldRangeAttack = currentRangeAttack;
			}
				
			if(currentRangeAttack) {
				recoveryAnimation = currentRangeAttack.recoveryAnimation;
			}
			
			if(!actor.IsGrounded()) {
				shootCycleCount++;	
			}
			
			currentRangeAttack = null;
			actor.SetGravity(true);

			actor.OnMoveX(0.0f);
			
			// OnAnimationEndRoutine handles the end of the recovery animation and clears
			// isAttacking then; in the air or without a recovery animation, Reset ends everything
			// now.
			if(recoveryAnimation != string.Empty && actor.IsGrounded()) {
				actor.PlayAnimation(recoveryAnimation, false, true, true, false, 0.0f, 0);
			}
			else {
				Reset();
			}
		}
		
		yield break;
	}
	
	// for now this only works for fixed throwing angles.
	public void SpawnProjectile() {
		if(currentRangeAttack == null) { return; }

		projectileSpawned = true;

		Vector3 directionVector;
		directionVector.z = 0.0f;
		// Only the vertical part follows shootAngle, and x is always ±1. With shootAngle 30 facing
		// right the vector is (1, 0.5, 0) before multiplying by projectileSpeed, so steeper angles
		// also give a faster shot.
		directionVector.y = Mathf.Sin(Mathf.Deg2Rad * currentRangeAttack.shootAngle);
		directionVector.x = actor.IsFlipped() ? -1 : 1;
		
		Vector3 spawnPosition = currentRangeAttack.GunPosition.transform.position;
		spawnPosition.z = actor.transform.position.z;
		
		// Spawned over the network, then configured by the component it carries, checked in the
		// order Shockwave, Shuriken, ProjectileLite.
		GameObject tempProjectile = (GameObject)Network.Instantiate(currentRangeAttack.projectile, spawnPosition, transform.rotation, 0);
		if(tempProjectile.GetComponent<Shockwave>()) {
			if(actor.IsFlipped()) {
				tempProjectile.transform.localScale = new Vector3(-1, 1, 1);	
			}
			tempProjectile.GetComponent<DamageCollider>().SetUser(actor);
			tempProjectile.GetComponent<DamageCollider>().SetDamage(currentRangeAttack.damage);
			tempProjectile.GetComponent<DamageCollider>().SetHitForceAngle(currentRangeAttack.hitForce, currentRangeAttack.hitAngle);
			tempProjectile.GetComponent<DamageCollider>().SetAttackStyleType(currentRangeAttack.attackStyle);
			
			// setup hitbox!
			if(!currentRangeAttack.heavyAttackAttribute.useDefault) {
				tempProjectile.GetComponent<BoxCollider>().center = currentRangeAttack.heavyAttackAttribute.center;
				tempProjectile.GetComponent<BoxCollider>().size = currentRangeAttack.heavyAttackAttribute.size;
			}
		}
		else if(tempProjectile.GetComponent<Shuriken>()) {
			tempProjectile.GetComponent<Shuriken>().SetUser(actor);
			tempProjectile.GetComponent<Shuriken>().SetDamage(currentRangeAttack.damage);
			tempProjectile.GetComponent<Shuriken>().SetHitForceAngle(currentRangeAttack.hitForce, currentRangeAttack.hitAngle);
			tempProjectile.GetComponent<Shuriken>().SetAttackStyleType(currentRangeAttack.attackStyle);
			tempProjectile.GetComponent<Shuriken>().setForce(directionVector * currentRangeAttack.projectileSpeed);
			
			parent = transform.parent.gameObject;
			parentID = -1;
			// Finds which of player slots 0 to 2 owns this attacker. Slots without a player object
			// are skipped, and -1 means no owner was found, so no combo counter is assigned.
			for(int i = 0; i < 3; ++i) {
				PlayerData playerData = PlayerManager.GetInstance().GetPlayerData(i);
				if(playerData.playerObject==null) continue;
				if(playerData.playerObject.gameObject == parent) { 
					parentID = i;	
				}
			}
			if(parentID >= 0) { 
				tempProjectile.GetComponent<Shuriken>().AssignComboCounter(parentID);
			}
			
			// setup hold and timing for the shuriken
			if(!currentRangeAttack.shurikenAttackAttribute.useDefault) {
				tempProjectile.GetComponent<Shuriken>().SetShurikenInfo(currentRangeAttack.shurikenAttackAttribute.distance, 
					currentRangeAttack.shurikenAttackAttribute.timeToReach, 
					currentRangeAttack.shurikenAttackAttribute.SpinSpeed, 
					currentRangeAttack.shurikenAttackAttribute.timeToHold);
				if(currentRangeAttack.shurikenAttackAttribute.returnToOwner) {
					tempProjectile.GetComponent<ProjectileLite>().SetReturnToOwner(actor);	
				}
			}
		}
		else if(tempProjectile.GetComponent<ProjectileLite>()) {
			tempProjectile.GetComponent<ProjectileLite>().SetUser(actor);	
			tempProjectile.GetComponent<ProjectileLite>().SetDamage(currentRangeAttack.damage);
			tempProjectile.GetComponent<ProjectileLite>().SetHitForceAngle(currentRangeAttack.hitForce, currentRangeAttack.hitAngle);
			tempProjectile.GetComponent<ProjectileLite>().setForce(directionVector * currentRangeAttack.projectileSpeed);
			tempProjectile.GetComponent<ProjectileLite>().SetAttackStyleType(currentRangeAttack.attackStyle);

			parent = transform.parent.gameObject;
			parentID = -1;
			for(int i = 0; i < 3; ++i) {
				PlayerData playerData = PlayerManager.GetInstance().GetPlayerData(i);
				if(playerData.playerObject==null) continue;
				if(playerData.playerObject.gameObject == parent) { 
					parentID = i;	
				}
			}
			if(parentID >= 0) { 
				tempProjectile.GetComponent<ProjectileLite>().AssignComboCounter(parentID);
			}
		}
	}

	/// <summary>
	/// Spawns burstCount shots interval seconds apart, the first at once. With 3 and 0.1 they fire
	/// at 0, 0.1 and 0.2 seconds, and the routine ends at 0.3. Attacks whose shuriken returns to
	/// its owner then block shooting until ProjectileReturn.
	/// </summary>
	IEnumerator BurstShoot(object[] parms) {
		float interval = (float)parms[0];
		int burstCount = (int)parms[1];
		
		currentBurstCount = burstCount;
		while(currentBurstCount > 0) {
			SpawnProjectile();
			currentBurstCount--;
			yield return StartCoroutine(GlobalFunction.DelayForSeconds(interval));
		}
		
		currentBurstCount = 0;
		canShoot = preRangeAttack.shurikenAttackAttribute.returnToOwner ? false : true;
	}
	
	/// <summary>
	/// Started by name so that later gravity changes can stop a pending reset.
	/// </summary>
	IEnumerator ResetGravity(object[] parms) {
		float wait = (float)parms[0];
		bool reset = (bool)parms[1];
		
		yield return StartCoroutine(GlobalFunction.DelayForSeconds(wait));
		actor.SetGravity(reset);
	}
	
	void ResetShootCycle() {
		shootCycleCount = 0;	
	}

	/// <summary>
	/// Clears the shooting block that BurstShoot sets for attacks whose shuriken returns to its
	/// owner.
	/// </summary>
	public void ProjectileReturn() {
		canShoot = true;	
	}
}
