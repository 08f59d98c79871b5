/*
 * Performs a single counter strike: Execute loads the melee datablock and plays BlockAttack, the
 * end of that animation returns the enemy to Idle, and an interruption disables the melee
 * collider.
 */
using UnityEngine;

class ActionCounter : Action
{
	public MeleeAttackDatablock melee;
	
	protected override void Start ()
	{
		base.Start ();
		
	}
	
	public override bool CheckToExecute ()
	{
   		return CheckInActionRange (enemy_.distanceFromTargetXAxis, enemy_.distanceFromTargetZAxis) && CheckHPCondition () && CheckCooldown ();
	}
	public override void ActionAnimationEnd (string animlabel, int frame)
	{
		if (!executedMove) {
			return;	
		}

		if (animlabel == "BlockAttack") {
			executedMove = false;
			enemy_.SetNextState ("Idle");
		}
	}

	public override void ActionInterrupted ()
	{
		if (enemy_.meleeBox [0]) {
			enemy_.meleeBox [0].GetComponent<Collider> ().enabled = false;	
		}
		base.ActionInterrupted ();
	}
	public override bool Execute ()
	{
		// dmgBreak is copied even when the move is already running and Execute returns false.
		enemy_.dmgBreak = dmgBreak;
		if (!executedMove) {
			base.Execute ();
			enemy_.meleeBox [0].AttackDatablockSetup (melee);
			enemy_.PlayAnimation ("BlockAttack", false, true, false, false, 0.0f, 0.0f);
			
			return true;
		}
			
		return false;
		
	}
}
