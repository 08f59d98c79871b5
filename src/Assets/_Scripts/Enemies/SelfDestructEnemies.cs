/*
 * An enemy that counts up time while in its Die state. Once past ExplosionDelay, it spawns a
 * swfexExplosion at its position plus explosionOffset, set to hit PlayerBodyBox with the public
 * radius, scale, damage and force values. hasexploded limits this to one explosion. When Die or
 * StunDie ends, the sprite fades over two seconds and OnDeath runs after the same delay; every
 * other label goes to EnemyLite.
 */
using UnityEngine;

public class SelfDestructEnemies : EnemyLite {
	// Self explosion variables //
	private float ExplosionDt = 0;
	private float ExplosionDelay = 1.0f;
	public UnityEngine.GameObject explosion ;
	public float explosionradius = 20.0f;
	public Vector3 explosionscale = new Vector3(2.0f,2.0f,2.0f);
	public Vector3 explosionOffset = Vector3.zero;
	public string ExplosionLabel = "Explosion_M_1";
	public float ExplosionLifetime = 4.0f;
	public float ExplosionColliderDuration = 1.5f;
	public float ExplosionDamage = 25.0f;
	public float ExplosionHitAngle = 0.0f;
	public float ExplosionHitForce = 0.0f;
	public bool ExplosionKnockback = true;
	private bool hasexploded = false;
	
	protected override void Start(){
		base.Start();
	}
	
	protected override void OnAnimationEnd (string label, int frame){
		
		// Server only code//
		if (Network.isClient) { return; }
		
		if (label == EnemyAnimationLabel.Die || (label == EnemyAnimationLabel.StunDie)){
			if (audioList){ audioList.PlaySFX(AUDIO_ENUM.AUDIO_DIE); }
			swfAnimation.GetComponent<NetworkView>().RPC("NetworkSetFadeColor", RPCMode.AllBuffered, 0f, 0f, 0f, 0f, 2.0f);
			StartCoroutine(OnDeath(2.0f));
		}else{
			base.OnAnimationEnd(label,frame);
		}
	}
	
	protected override void OnDieExecute ()
	{
		// Make the ExplosionEnemy blowing up after death//
		SetVelocityMove(Vector3.zero);
		ExplosionDt += Time.deltaTime;
		// Every call sets the dead flag and the Die state again.
		isDead = true;
		SetNextState("Die");
		
		if (ExplosionDt > ExplosionDelay && !hasexploded ){
			Debug.Log("****************Spawn Explosion************************");
			hasexploded = true;
			Vector3 spawnpos =  transform.position + explosionOffset;
			
			// Uses Instantiate rather than Network.Instantiate, so the explosion object exists
			// only on this peer.
			GameObject sp = (GameObject)Instantiate(explosion,spawnpos,transform.rotation);
			swfexExplosion swfe = sp.GetComponent<swfexExplosion>();
			// This overwrites the first attackable type of the spawned copy, so its array needs at
			// least one entry.
			swfe.attackableTypes[0] = "PlayerBodyBox";
			swfe.Init(ExplosionLabel,ExplosionLifetime,ExplosionColliderDuration,explosionscale,explosionradius,ExplosionDamage,ExplosionHitAngle,ExplosionHitForce,ExplosionKnockback);

			if (audioList){ audioList.PlaySFX(AUDIO_ENUM.AUDIO_DIE); }
		}
	}
}
