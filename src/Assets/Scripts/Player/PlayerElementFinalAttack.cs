/*
 * Runs a combo's elemental finishing attack. Execute picks the element, loads that element's
 * effect labels, audio clips, camera-shake timing and collider speed, and starts one coroutine for
 * the element. Ice and lightning hook the melee box's own hit event for as long as its collider
 * stays enabled. Fire, wind, earth and black hole detach a dedicated trigger collider, attach a
 * pooled SwfexPlayer effect to it, and step through start, main and exit labels with
 * PlayNextAnimation. The shared isExecuting flag blocks a new attack until the running coroutine
 * clears it, and ProcessElementalClient mirrors each visual step on the other peers.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class PlayerElementFinalAttack : MeleeAttackExtend
{
	/// <summary>
	/// The per-element tuning arrays are indexed as AssignSkillType reads them: fire 0, ice 1, wind
	/// 2, lightning 3, earth 4, black hole 5. Each array therefore needs six entries.
	/// </summary>
	public float[] timeToCameraShake = new float[]{ 0, 0, 0, 0, 0, 0};
	public float[] durationShake = new float[]{ 1, 1, 1, 1, 1, 1};
	public float[] intensityShake = new float[]{ 1, 1, 1, 1, 1, 1};
	/// <summary>
	/// Distance per second added to the collider each frame in the fire and wind loops. A value of
	/// 0 keeps the collider where it spawned. Black hole and earth never read their slot.
	/// </summary>
	public float[] colliderMoveSpeed = new float[]{ 10, 0, 10, 0, 0, 0};
	public AreaDamageTrigger fireCollider;
	public AreaDamageTrigger iceCollider;
	public AreaDamageTrigger windCollider;
	public AreaDamageTrigger lightningCollider;
	public AreaDamageTrigger[] earthCollider;
	public ColliderTrigger blackHoleCollider;
	/// <summary>
	/// Same element order as the tuning arrays. Each list's audioClips is read at index 0 for
	/// start, elementSkillLevel+1 for main and 4 for exit, so every list needs at least five clips.
	/// </summary>
	public AudioList[] audioLists = new AudioList[6];
	
	/// <summary>
	/// Set in Execute and cleared by whichever Process coroutine runs. DrawToPlayer keeps pulling
	/// targets only while it is true.
	/// </summary>
	bool isExecuting = false;
	MeleeBox meleeBox;
	/// <summary>
	/// effectKeyword is the pool key from the effect controller. Every PoolManager Retrieve/Store
	/// call in this class uses it.
	/// </summary>
	string effectKeyword = "", currentEffectBase = "";
	DamageData currentDamageData;
	GameObject lastEffectGo = null;
	int currentColliderTransformIndex = 0;
	
	/// <summary>
	/// In each effect table, index 0 is the start label and indices 1 to 3 are the main label for
	/// skill levels 0 to 2. The matching post table is indexed directly by level, so levels above 2
	/// run past the tables.
	/// </summary>
	private string[] fireEffect = new string[] {
		"FireBallEnter", 
		"FireBall_lvl1", 
		"FireBall_lvl2", 
		"FireBall_lvl3"
	};
	
	private string[] firePostEffect = new string[]{
		"FireBall_lvl1Exit", 
		"FireBall_lvl2Exit", 
		"FireBall_lvl3Exit"
	};
	
	private string[] windEffect = new string[]{ 
		string.Empty, 
		"Tornadolvl1", 
		"Tornadolvl2", 
		"Tornadolvl3"
	};
	
	/// <summary>
	/// An empty exit label makes PlayNextAnimation clear the slot when the main label ends, without
	/// spawning an exit effect.
	/// </summary>
	private string[] windPostEffect = new string[]{
		string.Empty, 
		string.Empty, 
		string.Empty
	};
	
	private string[] earthEffect = new string[]{ 
		string.Empty, 
		"RockSpawn_lvl1", 
		"RockSpawn_lvl1", 
		"TitanSpawn_Lvl3"
	};
	
	private string[] earthPostEffect = new string[]{ 
		string.Empty, 
		string.Empty, 
		string.Empty
	};
	
	private string[] blackHoleEffect = new string[]{ 
		"BlackHole_Enter", 
		"BlackHole_lvl1", 
		"BlackHole_lvl2", 
		"BlackHole_lvl3"
	};
	
	private string[] blackHolePostEffect = new string[]{ 
		"BlackHole_Exit", 
		"BlackHole_ExplodeLVL2", 
		"BlackHole_ExplodeLVL3"
	};
	
	/// <summary>
	/// Label each slot is waiting on. string.Empty marks the slot finished, and the Process and
	/// CheckEffectAnimationEnd loops spin until their slot reaches that state. Three slots fit
	/// earth's maximum of three rocks.
	/// </summary>
	private string[] currentEffectPlaying = new string[]{ "", "", "" };
	/// <summary>
	/// Collider transform that each slot's effect follows. Earth fills slots 0..level in order, and
	/// the other elements use slot 0 only.
	/// </summary>
	private Transform[] currentColliderTransform = new Transform[3];
	
	Actor actor;
	/// <summary>
	/// Taken from save data in Execute. It offsets into the effect and audio tables, sets the
	/// collider size, and sets the rock count for earth.
	/// </summary>
	int elementSkillLevel = 0;
	string elementSkillLevelPostFix = "";
	string elementSkillLevelEndEfectPostFix = "";

	string skillStartEffect = "";
	string skillMainEffect = "";
	string skillExitEffect = "";
	
	AudioClip skillAudioStart;
	AudioClip skillAudioMain;
	AudioClip skillAudioExit;
	
	float timeToShake = 0;
	float shakeDuration = 0;
	float shakeIntensity = 0;
	float moveSpeed = 0;
	/// <summary>
	/// Cleared when the main label ends, so a travelling collider stops where it is while its exit
	/// effect plays.
	/// </summary>
	bool moving = true;
	
	/// <summary>
	/// Hides every attack collider until it is needed. NetworkInterpolatedTransform is enabled only
	/// on clients, so only they smooth the collider's position. Each assigned collider, including
	/// every earthCollider entry, must have that component, or the .enabled access throws.
	/// </summary>
	void Awake() 
	{ 
		if(fireCollider != null)
		{
			fireCollider.gameObject.SetActive(false);
			fireCollider.GetComponent<NetworkInterpolatedTransform>().enabled = Network.isClient;
		}
		
		if(iceCollider != null)
		{
			iceCollider.gameObject.SetActive(false);
			iceCollider.GetComponent<NetworkInterpolatedTransform>().enabled = Network.isClient;
		}

		if(windCollider != null)
		{
			windCollider.gameObject.SetActive(false);
			windCollider.GetComponent<NetworkInterpolatedTransform>().enabled = Network.isClient;
		}
			
		if(lightningCollider != null)
		{
			lightningCollider.gameObject.SetActive(false);
			lightningCollider.GetComponent<NetworkInterpolatedTransform>().enabled = Network.isClient;
		}
		
		if(earthCollider != null)
		{
			for (int i = 0; i < earthCollider.Length; ++i) 
			{
				earthCollider[i].gameObject.SetActive(false);
				earthCollider[i].GetComponent<NetworkInterpolatedTransform>().enabled = Network.isClient;
			}
		}
		
		if(blackHoleCollider != null)
		{
			blackHoleCollider.gameObject.SetActive(false);
			blackHoleCollider.GetComponent<NetworkInterpolatedTransform>().enabled = Network.isClient;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
    }
	
	public override void End ()
	{
        Debug.Log("~~~~~~~~~~~~~~~~~~~~~~ ending extend attack " + isExecuting);
	}
	
	/// <summary>
	/// Execute must run AssignSkillType before starting a coroutine, because the coroutines read
	/// the skill fields it fills.
	/// </summary>
	public override void Execute( MeleeBox meleeBox, DamageData damageData, int charID, float delayDuration )
	{
		ElementType element = damageData.elementType;
		
		// Drops calls that arrive while an attack is still running, and drops attacks with no
		// element.
		if( isExecuting || element == ElementType.None )
			return;
		
		isExecuting = true;
		actor = meleeBox.GetActor();
        elementSkillLevel = GetElementSkillLevel(damageData, charID);
		
		AssignSkillType(element, elementSkillLevel);
		
		currentDamageData = damageData;
		// Storing the level on the damage data carries it to the targets' TakeDamage along with
		// the damage.
		currentDamageData.elementSkillLevel = elementSkillLevel;
		// Both are reset for each attack: earth advances the slot index, and the end of a main
		// label clears moving.
		currentColliderTransformIndex = 0;
		moving = true;

		this.meleeBox = meleeBox;
		effectKeyword = meleeBox.effectController.GetElementKeyword(element);
		
		switch(element)
		{
			case ElementType.Ice: StartCoroutine(ProcessIce( delayDuration )); break;
			case ElementType.Wind: StartCoroutine(ProcessWind( delayDuration )); break;
			case ElementType.Fire: StartCoroutine(ProcessFire( delayDuration )); break;
			case ElementType.Earth: StartCoroutine(ProcessEarth( delayDuration )); break;
			case ElementType.Blackhole: StartCoroutine(ProcessBlackHole( delayDuration )); break;
			case ElementType.Lightning: StartCoroutine(ProcessLightning( delayDuration )); break;
			// Any other element type has no handler, so the flag is released at once.
			default: isExecuting = false; break;
		}
	}
	
	/// <summary>
	/// Copies one element's settings into the skill fields. For example, fire at level 1 gives
	/// start "FireBallEnter", main fireEffect[2] "FireBall_lvl2", exit firePostEffect[1]
	/// "FireBall_lvl2Exit", and clips 0, 2 and 4 of audioLists[0]. Element types with no case leave
	/// the previous attack's values in place.
	/// </summary>
	void AssignSkillType (ElementType element, int elementSkillLevel)
	{
        switch (element)
        {
			// Ice spawns no effect object, so its labels are empty. Only shake, audio and speed
			// are used.
			case ElementType.Ice:
				skillStartEffect = string.Empty; 
				skillMainEffect = string.Empty; 
				skillExitEffect = string.Empty;
				
				timeToShake = timeToCameraShake[1];
				shakeDuration = durationShake[1];
				shakeIntensity = intensityShake[1];
				
				skillAudioStart = audioLists[1].audioClips[0];
				skillAudioMain = audioLists[1].audioClips[elementSkillLevel+1];
				skillAudioExit = audioLists[1].audioClips[4];
				moveSpeed = colliderMoveSpeed[1];
				break;
			case ElementType.Wind: 
				skillStartEffect = windEffect[0]; 
				skillMainEffect = windEffect[elementSkillLevel+1]; 
				skillExitEffect = windPostEffect[elementSkillLevel];
				
				timeToShake = timeToCameraShake[2];
				shakeDuration = durationShake[2];
				shakeIntensity = intensityShake[2];
				
				skillAudioStart = audioLists[2].audioClips[0];
				skillAudioMain = audioLists[2].audioClips[elementSkillLevel+1];
				skillAudioExit = audioLists[2].audioClips[4];
				moveSpeed = colliderMoveSpeed[2];
				break;
			case ElementType.Fire: 
				skillStartEffect = fireEffect[0]; 
				skillMainEffect = fireEffect[elementSkillLevel+1]; 
				skillExitEffect = firePostEffect[elementSkillLevel]; 
				
				timeToShake = timeToCameraShake[0];
				shakeDuration = durationShake[0];
				shakeIntensity = intensityShake[0];
				
				skillAudioStart = audioLists[0].audioClips[0];
				skillAudioMain = audioLists[0].audioClips[elementSkillLevel+1];
				skillAudioExit = audioLists[0].audioClips[4];
				moveSpeed = colliderMoveSpeed[0];
				break;
			case ElementType.Earth: 
				skillStartEffect = earthEffect[0]; 
				skillMainEffect = earthEffect[elementSkillLevel+1]; 
				skillExitEffect = earthPostEffect[elementSkillLevel];
				
				timeToShake = timeToCameraShake[4];
				shakeDuration = durationShake[4];
				shakeIntensity = intensityShake[4];
								
				skillAudioStart = audioLists[4].audioClips[0];
				skillAudioMain = audioLists[4].audioClips[elementSkillLevel+1];
				skillAudioExit = audioLists[4].audioClips[4];
				moveSpeed = colliderMoveSpeed[4];
				break;
			case ElementType.Blackhole: 
				skillStartEffect = blackHoleEffect[0]; 
				skillMainEffect = blackHoleEffect[elementSkillLevel+1]; 
				skillExitEffect = blackHolePostEffect[elementSkillLevel]; 
				
				timeToShake = timeToCameraShake[5];
				shakeDuration = durationShake[5];
				shakeIntensity = intensityShake[5];
				
				skillAudioStart = audioLists[5].audioClips[0];
				skillAudioMain = audioLists[5].audioClips[elementSkillLevel+1];
				skillAudioExit = audioLists[5].audioClips[4];
				moveSpeed = colliderMoveSpeed[5];
				break;
			case ElementType.Lightning: 
				skillStartEffect = string.Empty; 
				skillMainEffect = string.Empty; 
				skillExitEffect = string.Empty; 
				
				timeToShake = timeToCameraShake[3];
				shakeDuration = durationShake[3];
				shakeIntensity = intensityShake[3];
				
				skillAudioStart = audioLists[3].audioClips[0];
				skillAudioMain = audioLists[3].audioClips[elementSkillLevel+1];
				skillAudioExit = audioLists[3].audioClips[4];
				moveSpeed = colliderMoveSpeed[3];
				break;
		}
	}
	
	#region Ice
	/// <summary>
	/// delayDuration is not used. After the shake and resize, the attack rides on the melee box.
	/// </summary>
	IEnumerator ProcessIce( float delayDuration )
	{
		StartCoroutine(ShakeCamera());
		
		UpdateColliderSize(iceCollider);

        if (skillAudioMain)
        {
            SoundManager.PlayAudio(skillAudioMain, meleeBox.transform.position, true);
        }

		// Hits are handled only while this listener is attached, so it must stay on for the whole
		// time the box's collider is enabled.
		meleeBox.AddOnHitListener( OnIceHit );
		
		// The first loop waits for the melee box to switch on, and the second holds until it
		// switches off. The listener is removed only after both.
		while(!meleeBox.GetComponent<Collider>().enabled)
			yield return new WaitForEndOfFrame();
			
		while(meleeBox.GetComponent<Collider>().enabled)
			yield return new WaitForEndOfFrame();
		
		meleeBox.RemoveOnHitListener( OnIceHit );
		
		isExecuting = false;
	}
	
	void OnIceHit( Transform hitTr)
	{
		// DontRequireReceiver lets the message pass silently over hit objects that have no
		// TakeDamage method.
		hitTr.SendMessage("TakeDamage", currentDamageData, SendMessageOptions.DontRequireReceiver);
	}
	#endregion
	
	#region Wind
	/// <summary>
	/// Prepares the wind collider, waits delayDuration, then waits for the actor's current
	/// animation label to end. ProcessWind2 does the actual launch.
	/// </summary>
	IEnumerator ProcessWind( float delayDuration )
	{
		Vector3 meleePos = meleeBox.transform.position;
		
		currentColliderTransform[currentColliderTransformIndex] = windCollider.transform;
		
		UpdateColliderSize(windCollider);
		
		yield return new WaitForSeconds( delayDuration );
		
		// If there is no actor, no listener is attached and ProcessWind2 never starts.
		if((bool)actor)
			actor.swfAnimation.AddOnLabelEndListener(OnWindWaitAnimationEnd);

	}
	
	/// <summary>
	/// Launches the tornado. The pooled effect is parented to the wind collider, the collider is
	/// detached into world space at the actor's animation position, and it slides along the facing
	/// direction until PlayNextAnimation clears slot 0.
	/// </summary>
	IEnumerator ProcessWind2()
	{
		StartCoroutine(ShakeCamera());
		
		GameObject effectGo = PoolManager.Retrieve(effectKeyword);
		SwfexPlayer swf = effectGo.GetComponent<SwfexPlayer>();
	
		// A negative x scale on the actor means it is facing left, so the collider travels toward
		// -x.
		Vector3 movingVec = actor.transform.localScale.x < 0 ? Vector3.left : Vector3.right;
		Vector3 meleePos = actor.swfAnimation.transform.position;
		
		effectGo.transform.parent = currentColliderTransform[currentColliderTransformIndex];
		effectGo.transform.localPosition = Vector3.zero;
		effectGo.transform.rotation = Quaternion.identity;
		effectGo.transform.localScale = Vector3.one;
	
		windCollider.transform.parent = null;
		windCollider.transform.position = meleePos;
		windCollider.transform.localScale = Vector3.one;
		windCollider.gameObject.SetActive(true);
		windCollider.Activate();

		currentEffectBase = "Tornado";
		currentEffectPlaying[0] = skillMainEffect;

		swf.AddOnLabelEndListener(OnEffectAnimationEnd);
		
		// The start label is tried first. If it plays, PlayNextAnimation switches to the main
		// label when it ends. Otherwise the main label is played directly, and if that also fails
		// the slot is cleared so the loop below exits at once.
		if(!PlayEffect(swf, skillStartEffect, skillAudioStart, meleePos))
		{
			if(PlayEffect(swf, skillMainEffect, skillAudioMain, meleePos))
			{
				if(Network.peerType != NetworkPeerType.Disconnected)
					GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, true, effectKeyword, skillMainEffect, (int)ElementType.Wind, false, meleePos, 0);
			}
			else
			{
				currentEffectPlaying[0] = string.Empty;
			}
		}
		else
		{
			if(Network.peerType != NetworkPeerType.Disconnected)
				GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, true, effectKeyword, skillStartEffect, (int)ElementType.Wind, false, meleePos, 0);
		}
		
		while(currentEffectPlaying[0] != string.Empty)
		{
			// Per-frame step is moveSpeed × deltaTime. For example, at speed 10 and 60 fps the
			// collider moves about 0.167 units each frame.
			if(moving)
				windCollider.transform.position += movingVec * Time.deltaTime * moveSpeed;
		
			yield return new WaitForEndOfFrame();
		}
		
		// Puts the collider back under this object so the next attack starts from the same
		// hierarchy.
		windCollider.Deactivate();
		windCollider.transform.parent = transform;
		
		if(Network.peerType != NetworkPeerType.Disconnected)
			GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, false, string.Empty, currentEffectPlaying[0], (int)ElementType.Wind, true, meleePos, 0 );
		
		isExecuting = false;

	}
	
	/// <summary>
	/// Removes itself so it runs only once per attack. The wind launch is cancelled, and the flag
	/// released, if the actor is dead or damaged by then.
	/// </summary>
	void OnWindWaitAnimationEnd(string label, int frame)
	{
		if((bool)actor)
			actor.swfAnimation.RemoveOnLabelEndListener(OnWindWaitAnimationEnd);
		
		if(actor.IsDeadOrDamaged())
		{
			isExecuting = false;
			return;
		}
		
		StartCoroutine(ProcessWind2());
	}
	#endregion
	
	#region Fire
	/// <summary>
	/// The spawn point is computed before the delay, from the facing at the time of the call. As an
	/// example, local offset (2,1,0) facing left becomes (-2,1,0). Adding actor position (5,0,0)
	/// and box center (0,0.5,0) gives (3,1.5,0).
	/// </summary>
	IEnumerator ProcessFire( float delayDuration )
	{
		Vector3 colliderCenter = fireCollider.GetComponent<BoxCollider>().center;
		Vector3 movingVec = actor.transform.localScale.x < 0 ? Vector3.left : Vector3.right;
		
		// The original size is saved so ResetColliderSize can undo UpdateColliderSize after the
		// fireball ends.
		Vector3 originalColliderSize = fireCollider.GetColliderSize();
		
		Vector3 localPosition = fireCollider.transform.localPosition;
		Vector3 adjustedLocalPosition = localPosition;
		adjustedLocalPosition.x *= movingVec.x;
		Vector3 meleePos = adjustedLocalPosition + actor.transform.position;
		meleePos += colliderCenter;

		currentColliderTransform[currentColliderTransformIndex] = fireCollider.transform;

		yield return new WaitForSeconds( delayDuration );
		
		StartCoroutine(ShakeCamera());
		
		GameObject effectGo = PoolManager.Retrieve(effectKeyword);
		SwfexPlayer swf = effectGo.GetComponent<SwfexPlayer>();
		
		fireCollider.transform.parent = null;
		fireCollider.transform.position = meleePos;
		fireCollider.transform.localScale = Vector3.one;
		fireCollider.transform.rotation = Quaternion.identity;
		// The hit listener is attached before activation, so no hit from the first active frame is
		// missed.
		fireCollider.AddOnHitListener(OnFireHit);
		fireCollider.gameObject.SetActive(true);

		
		fireCollider.Activate();
		
		effectGo.transform.parent = currentColliderTransform[currentColliderTransformIndex];
		effectGo.transform.localPosition = Vector3.zero;
    	effectGo.transform.rotation = Quaternion.identity;
		effectGo.transform.localScale = Vector3.one;

		currentEffectBase = "FireBall";
		currentEffectPlaying[0] = skillMainEffect;

		swf.AddOnLabelEndListener(OnEffectAnimationEnd);
		
		if(!PlayEffect(swf, skillStartEffect, skillAudioMain, meleePos))
		{
			if(PlayEffect(swf, skillMainEffect, skillAudioMain, meleePos))
			{
				if(Network.peerType != NetworkPeerType.Disconnected)
					GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, true, effectKeyword, skillMainEffect, (int)ElementType.Fire, true, meleePos, 0 );
			}
			else
			{
				// When neither label can play, the pooled effect is returned and the collider
				// hidden right away, and the loop below is skipped because the slot is already
				// empty.
				currentEffectPlaying[0] = string.Empty;
				PoolManager.Store(effectKeyword, effectGo);
				swf.RemoveOnLabelEndListener(OnEffectAnimationEnd);
				lastEffectGo = null;
				currentColliderTransform[0].gameObject.SetActive(false);
			}
		}
		else
		{
			if(Network.peerType != NetworkPeerType.Disconnected)
				GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, true, effectKeyword, skillStartEffect, (int)ElementType.Fire, true, meleePos, 0 );
		}
		
		UpdateColliderSize(fireCollider);
		
		while(currentEffectPlaying[0] != string.Empty)
		{
			if(moving)
				fireCollider.transform.position += movingVec * Time.deltaTime * moveSpeed;
			
			yield return new WaitForEndOfFrame();
		}
		
		// Restores the size, parent and original local position, so the next cast computes its
		// spawn point from the same offset.
		ResetColliderSize(fireCollider, originalColliderSize);
		
		fireCollider.Deactivate();
		fireCollider.transform.parent = transform;
		fireCollider.transform.localPosition = localPosition;
		fireCollider.transform.localScale = Vector3.one;
		fireCollider.transform.rotation = Quaternion.identity;
		
		if(Network.peerType != NetworkPeerType.Disconnected)
			GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, false, string.Empty, currentEffectPlaying[0], (int)ElementType.Fire, true, meleePos, 0 );
		
		currentColliderTransform[currentColliderTransformIndex] = null;
		fireCollider.RemoveOnHitListener(OnFireHit);
		
		isExecuting = false;
		
		yield return null;	
	}
	
	void OnFireHit(Transform hitTr, DamageData data)
	{
		// Sends the damage data supplied by the trigger, not currentDamageData.
		hitTr.SendMessage("TakeDamage", data, SendMessageOptions.DontRequireReceiver);
	}
	#endregion
	
	#region Earth
	/// <summary>
	/// Spawns elementSkillLevel+1 rocks in a row, one slot and one earthCollider entry each, so
	/// earthCollider needs at least that many entries. Each rock is followed by its own
	/// CheckEffectAnimationEnd coroutine. isExecuting is cleared as soon as all rocks are spawned,
	/// not when they finish.
	/// </summary>
	IEnumerator ProcessEarth( float delayDuration )
	{
		Vector3 meleePos = meleeBox.transform.position;
		// Rock spacing comes from the first collider's width.
		float width = earthCollider[0].GetColliderWidth();
		
		yield return new WaitForSeconds( delayDuration );
		
		StartCoroutine(ShakeCamera());
		
		for(int i = 0; i < elementSkillLevel+1; ++i)
		{
			// The slot index advances once per rock, so rock i always sits in slot i.
			currentColliderTransform[currentColliderTransformIndex] = earthCollider[i].transform;
			
			UpdateColliderSize(earthCollider[i]);
			
			GameObject effectGo = PoolManager.Retrieve(effectKeyword);
			SwfexPlayer swf = effectGo.GetComponent<SwfexPlayer>();
			
			effectGo.transform.parent = currentColliderTransform[currentColliderTransformIndex];
			effectGo.transform.localPosition = Vector3.zero;
    		effectGo.transform.rotation = Quaternion.identity;
			effectGo.transform.localScale = Vector3.one;
			
			earthCollider[i].transform.parent = null;
			earthCollider[i].transform.position = meleePos;
			earthCollider[i].transform.localScale = Vector3.one;
			earthCollider[i].transform.rotation = Quaternion.identity;
			earthCollider[i].gameObject.SetActive(true);
				
			earthCollider[i].Activate();
			
			currentEffectBase = "Rock";
			currentEffectPlaying[currentColliderTransformIndex] = earthEffect[i+1];
			
			if(Network.peerType != NetworkPeerType.Disconnected)
				GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, true, effectKeyword, currentEffectPlaying[0], (int)ElementType.Earth, true, meleePos, i );
	
			if(!PlayEffect(swf, skillStartEffect, skillAudioMain, meleePos))
			{
				if(PlayEffect(swf, earthEffect[i+1], skillAudioMain, meleePos))
				{
					if(Network.peerType != NetworkPeerType.Disconnected)
						GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, false, effectKeyword, earthEffect[i+1], (int)ElementType.Earth, true, meleePos, 0 );
				}
				else
				{
					currentEffectPlaying[currentColliderTransformIndex] = string.Empty;
				}
			}
			else
			{
				if(Network.peerType != NetworkPeerType.Disconnected)
					GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, false, effectKeyword, skillStartEffect, (int)ElementType.Earth, true, meleePos, 0 );
			}
			
			// Each rock is polled through its own slot index rather than through a label-end
			// listener. OnEffectAnimationEnd would only see the shared
			// currentColliderTransformIndex.
			StartCoroutine(CheckEffectAnimationEnd(swf, currentColliderTransformIndex, i, skillStartEffect, earthEffect[i], earthPostEffect[i]));
				
			currentColliderTransformIndex++;
			
			// Rocks step away from the damage source. With width 2, meleePos.x 0 and source x 3,
			// the sign is -1, and the rocks land at 0, -2 and -4.
			int sign = 1;
			if(currentDamageData.sourcePos.x > meleePos.x) sign = -1;
			
			meleePos.x += width * sign;
			
		}
		
		// Clears the slot after the last rock when one exists. At level 2 all three slots are used
		// and nothing is written.
		if(currentColliderTransformIndex < currentColliderTransform.Length)
			currentColliderTransform[currentColliderTransformIndex] = null;
		
		isExecuting = false;
	}
	
	/// <summary>
	/// Polls one rock's player every frame. When the player reports an ended label,
	/// PlayNextAnimation advances it and may return a different player, such as the exit effect,
	/// which is polled from then on. Once the slot empties, the rock collider is disabled and
	/// reparented, and the peers hide their copy.
	/// </summary>
	IEnumerator CheckEffectAnimationEnd(SwfexPlayer swf, int currentIndex, int colliderIndex, string startEffect, string mainEffect, string exitEffect)
	{
		while(currentEffectPlaying[currentIndex] != string.Empty)
		{
			if(swf && swf.endLabel)
			{
				swf = PlayNextAnimation(swf, swf.currentLabel, currentIndex, startEffect, mainEffect, exitEffect, colliderIndex); 	
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		earthCollider[colliderIndex].Deactivate();
		earthCollider[colliderIndex].transform.parent = transform; 
		earthCollider[colliderIndex].gameObject.SetActive(false);
		
		if(Network.peerType != NetworkPeerType.Disconnected)
			GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, false, string.Empty, currentEffectPlaying[currentIndex], (int)ElementType.Earth, true, Vector3.zero, colliderIndex );
	}
	#endregion
	
	#region Black Hole
	/// <summary>
	/// Placed like the fireball, using the same facing-mirrored offset math, but the collider stays
	/// in place. While the effect plays, OnBlackholeHit pulls targets toward its x position.
	/// </summary>
	IEnumerator ProcessBlackHole( float delayDuration )
	{
		Vector3 colliderCenter = fireCollider.GetComponent<BoxCollider>().center;
		Vector3 movingVec = actor.transform.localScale.x < 0 ? Vector3.left : Vector3.right;
		
		Vector3 originalColliderSize = blackHoleCollider.GetColliderSize();
		
		Vector3 localPosition = blackHoleCollider.transform.localPosition;
		Vector3 adjustedLocalPosition = localPosition;
		adjustedLocalPosition.x *= movingVec.x;
		Vector3 meleePos = adjustedLocalPosition + actor.transform.position;
		meleePos += colliderCenter;

		currentColliderTransform[currentColliderTransformIndex] = blackHoleCollider.transform;
		
		UpdateColliderSize(blackHoleCollider);
		
		yield return new WaitForSeconds( delayDuration );
		
		StartCoroutine(ShakeCamera());
		
		GameObject effectGo = PoolManager.Retrieve(effectKeyword);
		SwfexPlayer swf = effectGo.GetComponent<SwfexPlayer>();
		
		blackHoleCollider.transform.parent = null;
		blackHoleCollider.transform.position = meleePos;
		blackHoleCollider.transform.localScale = Vector3.one;
		blackHoleCollider.transform.rotation = Quaternion.identity;
		blackHoleCollider.gameObject.SetActive(true);

		blackHoleCollider.Activate();
		blackHoleCollider.AddOnHitListener(OnBlackholeHit);
		
		effectGo.transform.parent = currentColliderTransform[currentColliderTransformIndex];
		effectGo.transform.localPosition = Vector3.zero;
    	effectGo.transform.rotation = Quaternion.identity;
		effectGo.transform.localScale = Vector3.one;

		currentEffectBase = "BlackHole";
		currentEffectPlaying[0] = skillMainEffect;

		swf.AddOnLabelEndListener(OnEffectAnimationEnd);
		
		if(!PlayEffect(swf, skillStartEffect, skillAudioStart, meleePos))
		{
			if(PlayEffect(swf, skillMainEffect, skillAudioMain, meleePos))
			{
				if(Network.peerType != NetworkPeerType.Disconnected)
					GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, true, effectKeyword, skillMainEffect, (int)ElementType.Blackhole, true, meleePos, 0 );
			}
			else
			{
				currentEffectPlaying[0] = string.Empty;
			}
		}
		else
		{
			if(Network.peerType != NetworkPeerType.Disconnected)
				GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, true, effectKeyword, skillStartEffect, (int)ElementType.Blackhole, true, meleePos, 0 );
		}
		
		// The black hole never moves, so the loop only waits for PlayNextAnimation to empty slot
		// 0.
		while(currentEffectPlaying[0] != string.Empty)
		{
			yield return new WaitForEndOfFrame();
		}
		
		ResetColliderSize(blackHoleCollider, originalColliderSize);
		
		blackHoleCollider.Deactivate();
		blackHoleCollider.transform.parent = transform;
		blackHoleCollider.transform.localPosition = localPosition;
		blackHoleCollider.transform.localScale = Vector3.one;
		blackHoleCollider.transform.rotation = Quaternion.identity;
		
		if(Network.peerType != NetworkPeerType.Disconnected)
			GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, false, string.Empty, currentEffectPlaying[0], (int)ElementType.Blackhole, true, meleePos, 0 );
		
		currentColliderTransform[currentColliderTransformIndex] = null;
		blackHoleCollider.RemoveOnHitListener(OnBlackholeHit);
		
		isExecuting = false;
	}
	
	void OnBlackholeHit(Transform hitTr, DamageData data)
	{
		// Each hit report starts a pull coroutine that lasts until the attack ends.
		StartCoroutine(DrawToPlayer(hitTr));
	}
	
	/// <summary>
	/// Once per physics step, moves the hit object's parent a fraction of the way toward the black
	/// hole's x. With fixedDeltaTime 0.02 and a 5-unit gap, it moves 0.1 units. y and z are left
	/// alone.
	/// </summary>
	IEnumerator DrawToPlayer(Transform hitTr)
	{
		while(isExecuting)
		{
			Rigidbody r = hitTr.GetComponent<Rigidbody>();
			// A pull applies only to hit transforms that have a Rigidbody and a parent. The parent
			// must carry an Actor, and dead actors are left where they are.
			if(r && hitTr.parent)
			{
				Actor actor = hitTr.parent.GetComponent<Actor>();
				
				if(!actor.isDead)
				{
					Vector3 pos = hitTr.parent.gameObject.transform.position;
					pos.x = blackHoleCollider.transform.position.x;
					
					hitTr.parent.gameObject.transform.position = Vector3.Lerp(hitTr.parent.gameObject.transform.position, pos, Time.fixedDeltaTime);
				}
			}
			
			yield return new WaitForFixedUpdate();
		}
	}
	#endregion
	
	#region Lightning
	/// <summary>
	/// Mirrors ProcessIce: delayDuration is unused, and damage flows through the melee box's hit
	/// event while its collider is enabled.
	/// </summary>
	IEnumerator ProcessLightning( float delayDuration )
	{
		StartCoroutine(ShakeCamera());
		
		UpdateColliderSize(lightningCollider);

        if (skillAudioMain)
        {
            SoundManager.PlayAudio(skillAudioMain, meleeBox.transform.position, true);
        }

		meleeBox.AddOnHitListener( OnLightntingHit );
		
		while(!meleeBox.GetComponent<Collider>().enabled)
			yield return new WaitForEndOfFrame();
			
		while(meleeBox.GetComponent<Collider>().enabled)
			yield return new WaitForEndOfFrame();
		
		meleeBox.RemoveOnHitListener( OnLightntingHit );
		
		isExecuting = false;
	}
	
	void OnLightntingHit( Transform hitTr)
	{
		hitTr.SendMessage("TakeDamage", currentDamageData, SendMessageOptions.DontRequireReceiver);
	}
	#endregion
	
	#region RPC Call
	/// <summary>
	/// Runs on remote peers and recreates one step of an effect. The element picks the collider,
	/// and index picks which earth rock. With enable set, a pooled effect shows swfName either
	/// attached to the collider at pos or free at pos. Without it, the collider is hidden and
	/// reparented to this object.
	/// </summary>
	[RPC] void ProcessElementalClient(bool enable, string effectKeyword, string swfName, int elementType, bool parentEffect, Vector3 pos, int index = 0)
	{
		Transform tr = null;

		switch(elementType)
		{
			case (int)ElementType.Fire: tr = fireCollider.transform; break;
			case (int)ElementType.Wind: tr = windCollider.transform; break;
			case (int)ElementType.Lightning: tr = lightningCollider.transform; break;
			case (int)ElementType.Ice: tr = iceCollider.transform; break;
			case (int)ElementType.Blackhole: tr = blackHoleCollider.transform; break;
			case (int)ElementType.Earth: tr = earthCollider[index].transform; break;
		}
		
		
		if(enable)
		{
			GameObject effectGo = PoolManager.Retrieve(effectKeyword);
			SwfexPlayer swf = effectGo.GetComponent<SwfexPlayer>();
			
			effectGo.transform.parent = parentEffect ? tr : null;
			
			if(parentEffect)
				effectGo.transform.localPosition = Vector3.zero;
			else
				effectGo.transform.position = pos;
			
			effectGo.transform.rotation = Quaternion.identity;
			effectGo.transform.localScale = Vector3.one;

			// When the effect is parented, the collider itself is detached and moved to pos so the
			// effect appears in the same place as on the sender.
			if(parentEffect)
			{
				Debug.Log(pos + " " + swfName);
				
				tr.parent = null;
				tr.position = pos;
				tr.localScale = Vector3.one;
				tr.rotation = Quaternion.identity;
			}
			
			tr.gameObject.SetActive(true);
			
			swf.gotoAndStop(swfName, false);
		}
		else
		{
			tr.gameObject.SetActive(false);
			tr.parent = transform;
		}
	}
	#endregion
	
	
	#region Other Funcs
	/// <summary>
	/// Label-end listener for single-collider attacks. It always works on the current slot with
	/// this attack's start, main and exit labels.
	/// </summary>
	void OnEffectAnimationEnd(string label, int frame)
	{
		Debug.Log(this + "~~~~~~~~~~ on effect animation end " + label + " " + currentEffectPlaying[currentColliderTransformIndex] + " " +  effectKeyword);
		PlayNextAnimation(null, label, currentColliderTransformIndex, skillStartEffect, skillMainEffect, skillExitEffect);
	}
	
	/// <summary>
	/// Decides what follows a finished label. If the main label ends, movement stops and a
	/// free-standing exit effect spawns at the collider's world position; when there is no exit
	/// label or it fails to play, the slot is cleared. If the start label ends, a new pooled object
	/// plays the slot's main label on the collider. If the exit label ends, the collider is hidden
	/// and the slot is cleared. Returns the player that should be watched next.
	/// </summary>
	SwfexPlayer PlayNextAnimation(SwfexPlayer _swf, string label, int currentIndex, string startEffect, string mainEffect, string endEffect, int colliderIndex = 0)
	{
		SwfexPlayer swf = _swf;
		
		if(currentEffectPlaying[currentIndex] == label)
		{
			moving = false;
			
			
			// Whether an exit effect runs is decided by this attack's skillExitEffect, but the
			// label played is the endEffect argument.
			if(skillExitEffect.Length > 0)
			{
				GameObject effectGo = PoolManager.Retrieve(effectKeyword);
				effectGo.transform.parent = null;
				effectGo.transform.position = currentColliderTransform[currentIndex].position;
    			effectGo.transform.rotation = Quaternion.identity;
				effectGo.transform.localScale = Vector3.one;
				
				lastEffectGo = effectGo;
				
				swf = effectGo.GetComponent<SwfexPlayer>();
				// The listener is removed before it is added because pooled objects are reused,
				// which avoids registering the handler twice on the same player.
				swf.RemoveOnLabelEndListener(OnEffectAnimationEnd);
				swf.AddOnLabelEndListener(OnEffectAnimationEnd);
				
				if(!PlayEffect(swf, endEffect, skillAudioExit, currentColliderTransform[currentIndex].position))
				{
					PoolManager.Store(effectKeyword, effectGo);
					swf.RemoveOnLabelEndListener(OnEffectAnimationEnd);
					lastEffectGo = null;
					currentColliderTransform[currentIndex].gameObject.SetActive(false);
					currentEffectPlaying[currentIndex] = string.Empty;
				}
				else
				{
					if(Network.peerType != NetworkPeerType.Disconnected)
						GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, true, effectKeyword, endEffect, (int)currentDamageData.elementType, false, (Vector3)currentColliderTransform[currentIndex].position, colliderIndex );
				}
			}
			else
			{
				currentEffectPlaying[currentIndex] = string.Empty;
			}
		}
		else if(label == startEffect)
		{
			GameObject effectGo = PoolManager.Retrieve(effectKeyword);
			effectGo.transform.parent = currentColliderTransform[currentIndex];
			effectGo.transform.localPosition = Vector3.zero;
    		effectGo.transform.rotation = Quaternion.identity;
			effectGo.transform.localScale = Vector3.one;
			
			swf = effectGo.GetComponent<SwfexPlayer>();
			swf.RemoveOnLabelEndListener(OnEffectAnimationEnd);
			swf.AddOnLabelEndListener(OnEffectAnimationEnd);
			
			PlayEffect(swf, currentEffectPlaying[currentIndex], skillAudioMain, currentColliderTransform[currentIndex].position);
			if(Network.peerType != NetworkPeerType.Disconnected)
				GetComponent<NetworkView>().RPC("ProcessElementalClient", RPCMode.Others, true, effectKeyword, currentEffectPlaying[currentIndex], (int)currentDamageData.elementType, false, (Vector3)currentColliderTransform[currentIndex].position, colliderIndex );
		}
		else if(label == endEffect)
		{
			moving = false;
			// The exit-end case finishes the slot only when an exit effect was actually spawned
			// and stored in lastEffectGo.
			if(lastEffectGo != null)
			{
				currentColliderTransform[currentIndex].gameObject.SetActive(false);
				swf = lastEffectGo.GetComponent<SwfexPlayer>();
				swf.RemoveOnLabelEndListener(OnEffectAnimationEnd);
				currentEffectPlaying[currentIndex] = string.Empty;
			}
		}
		
		return swf;
	}
	
	/// <summary>
	/// A negative playerID gives level 0. Otherwise the level is read from the player's save data:
	/// ice from elementLevel[0], black hole from [1], lightning from [2], and wind, fire and earth
	/// from [3].
	/// </summary>
	int GetElementSkillLevel ( DamageData damageData, int charID )
	{
		int elementLevel = 0;
		
		if(damageData.playerID > -1)
		{
			SaveDataCharacter saveData = PlayerManager.GetInstance().GetPlayerData(damageData.playerID).playerObject.GetCharacterSaveData();
		
			switch(damageData.elementType)
			{
				case ElementType.Ice: elementLevel = saveData.elementLevel[0]; break;
				case ElementType.Wind: elementLevel = saveData.elementLevel[3]; break;
				case ElementType.Fire: elementLevel = saveData.elementLevel[3]; break;
				case ElementType.Earth: elementLevel = saveData.elementLevel[3]; break;
				case ElementType.Blackhole: elementLevel = saveData.elementLevel[1]; break;
				case ElementType.Lightning: elementLevel = saveData.elementLevel[2]; break;
			}
		}
		
		return elementLevel;
	}
	
	/// <summary>
	/// A null collider is skipped, so elements without an assigned collider can still run.
	/// </summary>
	void UpdateColliderSize(ColliderTrigger collider)
	{
		if(collider == null)
			return;
		
		collider.SetColliderSize(elementSkillLevel);
	}
	
	void ResetColliderSize(ColliderTrigger collider, Vector3 size)
	{
		if(collider == null)
			return;
		
		collider.ResetColliderSize(size);	
	}
	
	/// <summary>
	/// Waits the element's shake delay, then sends the RPC with RPCMode.All, so every peer, this
	/// one included, shakes with the same uniform intensity and duration.
	/// </summary>
	IEnumerator ShakeCamera()
	{
		yield return new WaitForSeconds(timeToShake);
		CameraController.GetInstance().GetComponent<NetworkView>().RPC("NetworkCameraShake", RPCMode.All, new Vector3(shakeIntensity,shakeIntensity,shakeIntensity), shakeDuration);
	}
	
	/// <summary>
	/// Plays the sound only when gotoAndStop succeeds. The returned flag lets callers fall back
	/// from the start label to the main label, or abandon the effect.
	/// </summary>
	bool PlayEffect(SwfexPlayer swf, string skillEffect, AudioClip skillAudio, Vector3 pos)
	{
		bool ret = false;
		
		if(swf.gotoAndStop(skillEffect, false))
		{
			SoundManager.PlayAudio(skillAudio, pos, true);
			ret = true;
		}
		
		return ret;
	}
	#endregion
}
