/*
 * Bull variant of the charge. When the ready animation ends, it starts the run at once through the
 * enemy's motor instead of waiting in a delay coroutine. It ends the run when the motor's x speed
 * also drops to zero. It finishes on the MeleeAttack or ChargeExit animation.
 */
using UnityEngine;

class ActionBullCharge : ActionCharge
{
	
	protected override void Start ()
	{
		// Reset before the base start so that Execute, which refuses unless the state is None,
		// accepts the first charge.
		chargeState = ChargeStateEnum.None;
		base.Start ();
	}
	
	public override void ActionAnimationEnd (string animlabel, int frame)
	{	
		if (!executedMove) {
			return;
			
		}
		if (animlabel == "ChargeReady") {
			Checkbox.enabled = true;
			Vector3 diff = EndPosition - transform.position;
			diff.y = 0;
			diff.Normalize ();
			float speed = chargeSpeed;
			diff *= speed;
			moveLeft = (diff.x < 0) ? true : false;
			// Speed is handed to the motor once here, and ChargeUpdate below never reapplies a
			// velocity each frame.
			enemy_.OnMove (diff.x, diff.z);
			if (enemy_.audioList) {
				enemy_.audioList.PlaySFX (AUDIO_ENUM.AUDIO_CHARGELOOP);
			}
			((ActionCharge)enemy_.currentAction).chargeState = ActionCharge.ChargeStateEnum.Charge;
			enemy_.PlayAnimation ("Charge", true, true, false, false, 0.0f, 0.0f);
		} else if (animlabel == "MeleeAttack") {
			enemy_.SetNextState ("Idle");
			executedMove = false;
			
		} else if (animlabel == "ChargeExit") {
			enemy_.SetNextState ("Idle");
			executedMove = false;
		}
	}
	protected override void ChargeUpdate ()
	{
		myhovertimer += Time.deltaTime;
		if (myhovertimer >= MaxHoverTime) {
			Checkbox.enabled = false;
			chargeState = ActionCharge.ChargeStateEnum.ChargeHit;
			if (enemy_.audioList)
				enemy_.audioList.StopSFX (AUDIO_ENUM.AUDIO_CHARGELOOP);
			enemy_.meleeBox [0].AttackDatablockSetup (melee);
		}
		Vector3 dist = EndPosition - enemy_.transform.position;
		
		float distance = dist.magnitude;
		// Besides the edge, arrival and overshoot tests, a zero motor x speed means the run was
		// blocked.
		if (enemy_.hitEdge || distance < stopDistance || (dist.x < 0 && !moveLeft) || (dist.x >= 0 && moveLeft) || enemy_.GetMotorVector().x == 0) {
			Checkbox.enabled = false;
						
			enemy_.OnMove (0, 0);
			chargeState = ActionCharge.ChargeStateEnum.ChargeHit;
			if (enemy_.audioList)
				enemy_.audioList.StopSFX (AUDIO_ENUM.AUDIO_CHARGELOOP);

			// The melee data is set up whichever stop condition fired, so the hit follows every
			// ended run.
			enemy_.meleeBox [0].AttackDatablockSetup (melee);
			enemy_.SetVelocityMove (Vector3.zero);
			
		}

	}
}
