using UnityEngine;
using System.Collections;

class FlyingEnemy : EnemyLite {
	
	// Flying animation variables //
	public float InitialHeight;
	
	// Flying enemy stucked timer: Force flying enemy to fly out from stucked case //
	private float stucktimer = 0; 
	
	// Flying enemy Explosion variables //
	protected float ExplosionDt = 0;
	public float ExplosionDelay = 1.0f;
	
	// FlyUp logic variables //
	public float distanceXFlyUp = 25f;
	public float maxYFromInitialPosition = 10f;
	
	protected override void Start(){
		base.Start();
		InitialHeight = transform.position.y;
		SetGravity(false);
		StartCoroutine(FlyRoutine());
	}
	
	protected virtual void OnMoveY (float value)
	{		
		
		if (Network.isClient) { return; }
		
		transform.position = new Vector3(transform.position.x, transform.position.y + value * Time.deltaTime, transform.position.z);
		
	}
	
	protected IEnumerator FlyRoutine()
	{
		while(!isDead)
		{
			if (!isElementalHit)
			{
				if (targetPlayer && !currentAction) // in combat state
				{
					if (distanceFromTargetXAxis > distanceXFlyUp)
					{
						if (transform.position.y - InitialHeight > -maxYFromInitialPosition){
							OnMoveY(-10);
						}
						
					}
					else if(distanceFromTargetXAxis <= distanceXFlyUp)
					{
						if (transform.position.y - InitialHeight < maxYFromInitialPosition){
							OnMoveY(10);
						}
					}
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}
	
	protected override void OnAnimationEnd (string label, int frame){
		
		// Server only code//
		if (Network.isClient) { return; }
		
		if (label == "LightHitRecover"){
			SetInvincible(false);
			SetNextState("Idle");
			isDamaged = false;
		}
		else if (label == "Turn"){
			if (currentState == "Chase") {
				PlayAnimation (EnemyAnimationLabel.Chase, true, true, false, false, 0, 0);
			}
		}
		else if(label == "Explode"){
			StartCoroutine(OnDeath(0f));
		}
		
		if (currentAction){
			currentAction.ActionAnimationEnd(label,frame);
		}
		
	}
	
	protected override void OnFall ()
	{
	}
	
	protected override void OnLand ()
	{
	}
	
	protected override IEnumerator ResolveIceTypeDamage(){
		
		// On Ice elemental damage effect, make flying enemy turn on gravity //
		SetGravity(true);
		yield return StartCoroutine(base.ResolveIceTypeDamage());
		SetGravity(false);
		
	}
	
	protected override bool ResolveDamageDeathCase (Vector3 sourcePos, float hitForce, float hitAngle)
	{
		if (healthPoint <= 0)
		{
			// Interrupt the attack action
			if (currentAction){ 
				currentAction.ActionInterrupted();
			}
			
			// Make flying enemies blowing up //
			PlayAnimation ("ExplodeReady", false, true, true, false, 0, 0);
			SetVelocityMove(Vector3.zero);
			SetNextState("Die");
			isDead = true;
			return true;
		}
		
		return false;
	}
	
	void Update(){
		// Flying enemy Stucked Timer //
		if (currentState == "Damaged")
		{
			stucktimer += Time.deltaTime;
			if(stucktimer > 4)
			{
				stucktimer = 0;
				SetNextState("Idle");
			}
		}
		else
		{
			stucktimer = 0f;
		}
	}
	
	protected override void OnDieExecute ()
	{
		// Make the flying enemy blowing up after death//
		SetVelocityMove(Vector3.zero);
		ExplosionDt += Time.deltaTime;
		if (ExplosionDt > ExplosionDelay)
		{
			ExplosionDt = 0;
			PlayAnimation ("Explode", false, true, true, false, 0, 0);
			if (audioList){ audioList.PlaySFX(AUDIO_ENUM.AUDIO_DIE); }
		}
	}
}
