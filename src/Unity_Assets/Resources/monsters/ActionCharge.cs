/*
 * Runs an enemy charge attack as a small state machine. Execute aims at a point chargeDistance
 * away toward the target, plays ChargeReady and sets ChargeEnter. When that animation ends, a
 * coroutine waits Delay seconds and switches to Charge. ChargeUpdate then moves the enemy until it
 * arrives, overshoots, hits an edge or times out, or EventTriggerCallback fires, and sets
 * ChargeHit. The next ActionUpdate resets the state to None through ChargeHitUpdate. The steps
 * share chargeState, EndPosition, diff and moveLeft.
 */
using UnityEngine;
using System.Collections;

class ActionCharge : Action
{
	
	public enum ChargeStateEnum
	{
		None,
		ChargeEnter,
		Charge,
		ChargeHit,
	}
	[HideInInspector]
	public ChargeStateEnum chargeState;
	public MeleeAttackDatablock melee;

	public float chargeSpeed = 50.0f;
	public float chargeDistance = 50.0f;
	public float stopDistance = 0.5f;
	public bool loopChargeAnimation = true;
	public int stopFrame;
	
	/// <summary>
	/// Gates the state switch in ActionUpdate and stays true from Execute until ChargeHitUpdate or
	/// an interruption.
	/// </summary>
	protected bool activateCharge;
	/// <summary>
	/// Set from the sign of the launch velocity's x, and compared with the remaining distance to
	/// detect overshoot.
	/// </summary>
	protected bool moveLeft;
	protected Vector3 EndPosition = Vector3.zero;
	protected Vector3 diff = Vector3.zero;
	
	public BoxCollider Checkbox;


	
	/// <summary>
	/// Seconds spent in Charge; at MaxHoverTime the run ends even if EndPosition was not reached.
	/// </summary>
	protected float myhovertimer;
	public float MaxHoverTime = 1.0f;
	public float Delay;
	public bool ShowDebug;
	public float debugYoffset;
	public Color debugcolor = Color.yellow;
	public string debugtext = "DebugAtkname";
	
	protected override void Start ()
	{
		base.Start ();
		
	}
	/// <summary>
	/// The velocity comes from the direction to EndPosition, flattened on y, normalised and scaled
	/// by chargeSpeed. For example, an offset of 30,0,40 gives 0.6,0,0.8, which times 50 gives
	/// 30,0,40 per second with moveLeft false.
	/// </summary>
	protected IEnumerator DelayPlayBasicChargeAnimation (float duration)
	{
		yield return new WaitForSeconds (duration);
		Checkbox.enabled = true;
		chargeState = ChargeStateEnum.Charge;
		diff = EndPosition - transform.position;
		diff.y = 0;
		diff.Normalize ();
		float speed = chargeSpeed;
		diff *= speed;
		moveLeft = (diff.x < 0) ? true : false;
		
		if (enemy_.audioList) {
			enemy_.audioList.PlaySFX (AUDIO_ENUM.AUDIO_CHARGELOOP);
		}

		enemy_.PlayAnimation ("Charge", loopChargeAnimation, true, false, false, 0.0f, 0.0f);
	}
	public override void ActionInterrupted ()
	{
		activateCharge = false;
		chargeState = ChargeStateEnum.None;
	
		if (enemy_.audioList) {
			enemy_.audioList.StopSFX (AUDIO_ENUM.AUDIO_CHARGEREADY);
			enemy_.audioList.StopSFX (AUDIO_ENUM.AUDIO_CHARGELOOP);
			enemy_.audioList.StopSFX (AUDIO_ENUM.AUDIO_CHARGEREADY);
		}

		if (enemy_.meleeBox [0]) {
			enemy_.meleeBox [0].GetComponent<Collider> ().enabled = false;	
		}
		enemy_.SetVelocityMove (Vector3.zero);
		enemy_.OnMove (0, 0);
		base.ActionInterrupted ();
	}
	public override void ActionAnimationEnd (string animlabel, int frame)
	{	
		if (!executedMove) {
			return;
			
		}
		if (animlabel == "ChargeReady") {
			enemy_.PlayAnimation ("Charge", true, true, false, false, 0.0f, 0.0f);
			StartCoroutine(DelayPlayBasicChargeAnimation(Delay));	
		} else if (animlabel == "ChargeAttack") {
			enemy_.SetNextState ("Idle");
			executedMove = false;
		}
	}
	public override bool CheckToExecute ()
	{
		//perform parameter checking
   		return CheckInActionRange (enemy_.distanceFromTargetXAxis, enemy_.distanceFromTargetZAxis) && CheckHPCondition () && CheckCooldown ();
	}

	public override bool Execute ()
	{
		// A charge still under way, including the single-frame ChargeHit state, blocks a new one.
		if (chargeState != ChargeStateEnum.None) {
			return false;	
		}
		base.Execute ();
		activateCharge = true;
		enemy_.dmgBreak = dmgBreak;
		chargeState = ChargeStateEnum.ChargeEnter;
		myhovertimer = 0.0f;
		ActionFlipEnemy ();

		if (RechargeTimeVariance > 0.0f) {
			currentVariance = Random.Range (-RechargeTimeVariance, RechargeTimeVariance);
		}

		
		// Example: enemy at the origin and target at 3,0,4 gives the unit direction 0.6,0,0.8,
		// which times chargeDistance 50 gives an EndPosition of 30,0,40.
		EndPosition = enemy_.transform.position;
		Vector3 dist = enemy_.targetPlayer.transform.position - enemy_.transform.position;
		dist.y = 0;
		dist.Normalize ();
		EndPosition += dist * chargeDistance;
		
		//where there is ZaxisMovement, allow charge to be in z axis as well
		float a1 = ((enemy_.GetCamera().zCenterPos - enemy_.depthMoveLimit));
		float a2 = ((enemy_.GetCamera().zCenterPos + enemy_.depthMoveLimit));
		// With depth movement the end z is clamped to zCenterPos plus or minus depthMoveLimit, so
		// 40 with a centre of 0 and a limit of 10 becomes 10. Otherwise the run stays on the
		// centre line.
		if (enemy_.targetPlayer.ZaxisMovement) {
			if (EndPosition.z > ((enemy_.GetCamera().zCenterPos + enemy_.depthMoveLimit))) {
				EndPosition.z = (enemy_.GetCamera().zCenterPos + enemy_.depthMoveLimit);
			} else if (EndPosition.z < ((enemy_.GetCamera().zCenterPos - enemy_.depthMoveLimit))) {
				EndPosition.z = (enemy_.GetCamera().zCenterPos - enemy_.depthMoveLimit);
			}
		} else {
			EndPosition.z = enemy_.GetCamera().zCenterPos;
		}
		
		
		if (enemy_.audioList)
			enemy_.audioList.PlaySFX (AUDIO_ENUM.AUDIO_CHARGEREADY);
		enemy_.PlayAnimation ("ChargeReady", false, true, true, false, 0.0f, 0.0f);
		
		return true;
	}
	protected virtual void ChargeEnterUpdate ()
	{
		enemy_.SetVelocityMove (Vector3.zero);
		enemy_.OnMove (0, 0);
		
	}
	
	protected virtual void ChargeHitUpdate ()
	{
		// Runs on the first update after ChargeHit is set, so Execute can start a new charge after
		// that.
		chargeState = ChargeStateEnum.None;
		activateCharge = false;
		enemy_.OnMove (0, 0);
		enemy_.SetVelocityMove (Vector3.zero);
	}

	public override void EventTriggerCallback ()
	{
		// Only a running charge reacts, and the trigger is ignored in every other state.
		if (!executedMove || chargeState != ChargeStateEnum.Charge) {
			return;	
		}
		chargeState = ChargeStateEnum.ChargeHit;		
		Checkbox.enabled = false;
		if (enemy_.audioList)
			enemy_.audioList.StopSFX (AUDIO_ENUM.AUDIO_CHARGELOOP);
		enemy_.meleeBox [0].AttackDatablockSetup (melee);
		enemy_.OnMove (0, 0);
		enemy_.SetVelocityMove (Vector3.zero);
	}
		
	protected virtual void ChargeUpdate ()
	{
		myhovertimer += Time.deltaTime;
		if (myhovertimer >= MaxHoverTime) {
			Checkbox.enabled = false;
			chargeState = ChargeStateEnum.ChargeHit;
			if (enemy_.audioList)
				enemy_.audioList.StopSFX (AUDIO_ENUM.AUDIO_CHARGELOOP);
			enemy_.meleeBox [0].AttackDatablockSetup (melee);
		}
			
		// The velocity is reapplied every frame, with its direction fixed at launch.
		enemy_.SetVelocityMove (diff);
			

		Vector3 dist = EndPosition - enemy_.transform.position;
			
		float distance = dist.magnitude;
		Debug.Log ("dist" + distance);
		// If the remaining x distance changes sign relative to moveLeft, the enemy has passed
		// EndPosition.
		if (enemy_.hitEdge || distance < stopDistance || (dist.x < 0 && !moveLeft) || (dist.x >= 0 && moveLeft)) {
			Checkbox.enabled = false;
			chargeState = ChargeStateEnum.ChargeHit;
			if (enemy_.audioList)
				enemy_.audioList.StopSFX (AUDIO_ENUM.AUDIO_CHARGELOOP);
			enemy_.meleeBox [0].AttackDatablockSetup (melee);
		}
	}

	public override void ActionUpdate ()
	{
		base.ActionUpdate ();
		if (!activateCharge) {
			return;
		}
		
		switch (chargeState) {
		case ChargeStateEnum.ChargeEnter:
			ChargeEnterUpdate ();	
			break;
		case ChargeStateEnum.Charge:
			ChargeUpdate ();
			break;
		case ChargeStateEnum.ChargeHit:
			ChargeHitUpdate ();
			break;
		}
	}

}
