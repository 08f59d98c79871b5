/*
 * Chains a sequence of melee attacks: Execute loads comboSeq[0] into the enemy's first melee box,
 * and each animation end moves to the next datablock until the last one's animation ends, which
 * returns the enemy to Idle.
 */
using UnityEngine;

class ActionCombo : Action
{
	public MeleeAttackDatablock[] comboSeq;
	
	protected int executionIndex;
	
	protected override void Start ()
	{
		executedMove = false;
		base.Start ();
	}
	
	public override void ActionAnimationEnd (string animlabel, int frame)
	{
		
		if (!executedMove) {
			return;	
		}
		// Before the last step, any animation end advances the combo whether or not its label
		// matches; with three entries, ends move the index 0 to 1 to 2, and only an end labelled
		// comboSeq[2].animationName finishes the combo.
		if (executionIndex != comboSeq.Length - 1 && animlabel == comboSeq [executionIndex].animationName) {
			executionIndex++;
			enemy_.meleeBox [0].AttackDatablockSetup (comboSeq [executionIndex]);
		} else if (executionIndex == comboSeq.Length - 1 && animlabel == comboSeq [comboSeq.Length - 1].animationName) {
			executedMove = false;
			enemy_.SetNextState ("Idle");
		} else if (executionIndex != comboSeq.Length - 1 && animlabel != comboSeq [executionIndex].animationName) {
			executionIndex++;
			enemy_.meleeBox [0].AttackDatablockSetup (comboSeq [executionIndex]);
		}
		
	}
	
	public override bool CheckToExecute ()
	{
		//perform parameter checking
   		return CheckInActionRange (enemy_.distanceFromTargetXAxis, enemy_.distanceFromTargetZAxis) && CheckHPCondition () && CheckCooldown ();
	}

	public override void ActionInterrupted ()
	{
		if (enemy_.meleeBox [0]) {
			enemy_.meleeBox [0].GetComponent<Collider> ().enabled = false;	
		}
		base.ActionInterrupted ();
	}

	public override void ActionUpdate ()
	{
		base.ActionUpdate ();
	}

	public override bool Execute ()
	{
		base.Execute ();
		enemy_.dmgBreak = dmgBreak;
		ActionFlipEnemy ();
		enemy_.attackSlotSetting = (enemy_.IsFlipped ()) ? InteractableObject.AttackSlotEnum.Left : InteractableObject.AttackSlotEnum.Right;

		if (RechargeTimeVariance > 0.0f) {
			// Picks a random offset within plus or minus RechargeTimeVariance; a variance of zero
			// or less leaves currentVariance as it was.
			currentVariance = Random.Range (-RechargeTimeVariance, RechargeTimeVariance);
		}

		// comboSeq must hold at least one entry here.
		enemy_.meleeBox [0].AttackDatablockSetup (comboSeq [0]);
			
		executionIndex = 0;
		return true;
	}

}
