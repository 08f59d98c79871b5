/*
 * A heavy variant of EnemyLite with its own hit, freeze and death handling, run by the server.
 * TakeDamage lowers health and stores the damage source, skill level and element. It then stops in
 * ResolveDamageDeathCase or on a damage-break check, or it staggers, flickers colour, or starts a
 * damage-state coroutine. ResolveNormalTypeDamage and ResolveIceTypeDamage later play
 * LightHitRecover, and OnAnimationEnd turns that label back into Idle and clears invincibility and
 * isDamaged. The end of Die or StunDie fades the sprite and calls OnDeath with the same
 * five-second delay.
 */
using UnityEngine;
using System.Collections;

class HeavyEnemy : EnemyLite {

	protected override void OnAnimationEnd (string label, int frame){
	
		// Server only code//
		if (Network.isClient) { return; }
		
		if (label == EnemyAnimationLabel.LightHitRecover){
			SetInvincible(false);
			SetNextState("Idle");
			isDamaged = false;
		}
		else if (label == EnemyAnimationLabel.Land){
			SetNextState("Idle");
		}
		else if(label == EnemyAnimationLabel.Turn){
			if (currentState == "Chase") {
				PlayAnimation (EnemyAnimationLabel.Run, true, true, false, false, 0, 0);
			}
			else {
				PlayAnimation (EnemyAnimationLabel.Walk, true, true, false, false, 0, 0);
			}
		}
		else if (label == EnemyAnimationLabel.Die || (label == EnemyAnimationLabel.StunDie)){
			if (audioList){ audioList.PlaySFX(AUDIO_ENUM.AUDIO_DIE); }
			// AllBuffered keeps this call for peers that connect later, and its five-second
			// argument matches the OnDeath delay on the next line.
			swfAnimation.GetComponent<NetworkView>().RPC("NetworkSetFadeColor", RPCMode.AllBuffered, 0.5f, 0.5f, 0.5f, 0f, 5.0f);
			StartCoroutine(OnDeath(5.0f));
		}
		
		if (currentAction){
			currentAction.ActionAnimationEnd(label,frame);
		}
		
	}
	
	[RPC]
	public override void TakeDamage(int damageSource, float damage, Vector3 sourcePos, float hitForce, float hitAngle, bool knockedDown = false, float shakeTime = 0f, int elemType = 0, int styleType = 0, bool ApplyElementalEffect = false, float stunTime = 0f, int skillLevel = 0){
		// Hits on an invincible, dead or already-zero-health enemy are ignored, and clients never
		// apply damage themselves.
		if (isInvincible || healthPoint <= 0 || isDead || Network.isClient) { return; }
	
		// Play damage sound effects
		if (GlobalAudioPlayer.instance) {
			if (knockedDown)
				GlobalAudioPlayer.instance.PlayGlobalSFX (GLOBAL_AUDIO_ENUM.AUDIO_HIT_HEAVY, this);
			else
				GlobalAudioPlayer.instance.PlayGlobalSFX (GLOBAL_AUDIO_ENUM.AUDIO_HIT_NORMAL, this);
		}

		// Make enemies inmobile when they get hit// 
		SetVelocityMove(Vector3.zero);
		
		healthPoint -= damage;
		isDamaged = true;
		_damageSource = damageSource;
		_damageSkillLevel = skillLevel;
		// The element only counts when ApplyElementalEffect is set, and IgnoreFreeze then
		// downgrades Ice to None so the frozen handling is skipped.
		DamageResponseID = (ElementType)(ApplyElementalEffect ? elemType : 0);
		if (IgnoreFreeze && DamageResponseID == ElementType.Ice) {
			DamageResponseID = ElementType.None;
		}
		
		
		// Check if the enemies is death and show the death animation //
		if (ResolveDamageDeathCase (sourcePos, hitForce, hitAngle)){ return; }
		
		// Add elemental damage break
		if (DamageResponseID != ElementType.Ice){
			// A true result from the break check ends the hit here, before any action interrupt or
			// stagger.
			if (HelperFunctionDamageBreakCheck(damage)){ return; }

		}
		else { // Ice-element cannot break by stagger damage
			// Ice hits skip the break check entirely and zero dmgBreak instead.
			dmgBreak = 0;
		}

		// Being hit during an action cancels that action and forces the stagger branch below, even
		// when the caller passed knockedDown as false.
		if (currentAction){
			currentAction.ActionInterrupted();
			knockedDown = true;
		}
			
		shakeDuration = shakeTime;
		
		// Stagger damage event
		if (knockedDown){
			
			// Normal hit animation //
			if (audioList) { audioList.PlaySFX(AUDIO_ENUM.AUDIO_HIT);}
			if (shakeDuration > 0 ) { Shake (shakeDuration); }
			PlayAnimation (EnemyAnimationLabel.LightHit, false, true, true, false, 0, 0);
			SetNextState("Damaged");

		}
		else if(!isElementalHit && DamageResponseID != ElementType.Ice ){
			// A plain hit with no stagger and no ice only flickers the colour and returns, so no
			// damage-state coroutine starts.
			SetDamageFlickerColor(elemType); return;
		}
		
		// This is reached by staggered hits, by Ice hits, and by hits landing while an elemental
		// effect is active.
		ActivateDamageStateCoroutine(elemType);
	}
	
	protected override IEnumerator ResolveNormalTypeDamage(){
		// Waits once per frame, or once per shakeDuration while shaking, and ends only once
		// LightHit is the current label.
		while(true ){
			if (shakeDuration > 0){
				yield return new WaitForSeconds( shakeDuration );
			}
			else{
				yield return new WaitForEndOfFrame();
			}
			
			if (GetAnimation().GetCurrentLabel() == EnemyAnimationLabel.LightHit){
				
				PlayAnimation(EnemyAnimationLabel.LightHitRecover,false,true,false,false);
				// The bounce uses the stored receivedHitAngle and receivedHitForce and is skipped
				// while an elemental effect holds the enemy.
				if (!isElementalHit){ Bounce(receivedHitAngle,receivedHitForce); }
			
				break;
			}
		}
		DamageResponseID = ElementType.None;
	}
	
	protected override IEnumerator ResolveIceTypeDamage(){
	
		// Play ice freeze effect and animation //
		if (freezeEffect[_damageSkillLevel] && freezePosition[_damageSkillLevel]){
			// Both the effect and its position are looked up by the hit's skill level, and both
			// must be set before the ice is spawned on every peer.
			GetComponent<NetworkView>().RPC("InstantiateIce", RPCMode.All);
		}
		PlayAnimation (EnemyAnimationLabel.LightHit, false, true, true, false, 0, 0);
		// Tints the sprite light blue on every peer; the all-zero colour call at the end of this
		// coroutine is sent after the freeze.
		swfAnimation.GetComponent<NetworkView>().RPC("NetworkSetColor", RPCMode.All, 0.52156f, 0.78823f, 0.92156f, 1f);
		
		// Make enemies stand still when they get frozen //
		SetVelocityMove(Vector3.zero);
		OnMove(0,0);
		isElementalHit = true;
		// Gravity is off while frozen, so the enemy holds its place mid-air until freezeDuration
		// for this skill level has passed.
		SetGravity(false);
		
		// Wait for a moment for the ice to break //
		yield return new WaitForSeconds(freezeDuration[_damageSkillLevel]);
		SetGravity(true);		
		if (GetAnimation().GetCurrentLabel() == EnemyAnimationLabel.LightHit){
			PlayAnimation (EnemyAnimationLabel.LightHitRecover, false, true, true, false, 0, 0);				
		}
		
		Bounce(receivedHitAngle, receivedHitForce);
		isElementalHit = false;
		DamageResponseID = ElementType.None;
		swfAnimation.GetComponent<NetworkView>().RPC("NetworkSetColor", RPCMode.All, 0f, 0f, 0f, 0f);
		
	}
	
	// Elemental response //
	/** Damage logic need to do the following in order:
	 * 1) HealthPoint -= damage.
	 * 2) Check if healthPoint <= 0.
	 */
	protected override bool ResolveDamageDeathCase (Vector3 sourcePos, float hitForce, float hitAngle)
	{
		// Returns true so that TakeDamage stops after the death setup.
		if (healthPoint <= 0)
		{
			// Interrupt the attack action
			if (currentAction){ 
				currentAction.ActionInterrupted();
			}
			PlayAnimation (EnemyAnimationLabel.Die, false, true, true, false, 0, 0);
				
			isDamaged = true;
			// state transition
			SetNextState("Die");
			isDead = true;
			
			return true;
		}
		
		return false;
	}
	
	
}
