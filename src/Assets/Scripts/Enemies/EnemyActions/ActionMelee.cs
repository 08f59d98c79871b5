using UnityEngine;

class ActionMelee : Action
{
	public MeleeAttackDatablock melee;
	public bool ShowDebug = false;
	public Color debugcolor = Color.yellow;
	
	public float debugYoffset = 0f;
	public string debugtext="DebugAtkname";
	public string MeleeAnimLabel = "MeleeAttack";
	public bool isInterruptable = true;
	protected override void Start()
	{
		base.Start();
	}
	
	public override void ActionAnimationEnd (string animlabel, int frame)
	{
		if(!executedMove) return;
		if(animlabel == MeleeAnimLabel)
		{
            string ename = animlabel + "Exit";
            if (enemy_.swfAnimation.GetAnimationData(ename) != null)
            {
                enemy_.PlayAnimation(ename, false, true);
            }
            else
            {
                executedMove = false;
                enemy_.SetInterruptableAttack(true);
                enemy_.SetNextState("Idle");
            }
		}	
		else if(animlabel == MeleeAnimLabel + "Exit")
		{
			executedMove = false;
			enemy_.SetInterruptableAttack(true);
            enemy_.SetNextState("Idle");
		}
	}
	
	/*
	 * Compressed conditions for Execute()
	 */
	public override bool CheckToExecute()
	{
		return CheckInActionRange(enemy_.distanceFromTargetXAxis, enemy_.distanceFromTargetZAxis) &&
				CheckHPCondition() &&
				CheckCooldown();
	}
	
	
	public override void ActionInterrupted ()
	{
		if(enemy_.meleeBox[0])
		{
			// Turn the meleebox collider off and reset it to its position the next time the action is Executed.
			enemy_.meleeBox[0].GetComponent<Collider>().enabled = false;
		}
		base.ActionInterrupted();
	}
	
	public override bool Execute()
	{
		enemy_.SetInterruptableAttack(isInterruptable);
		base.Execute();
		enemy_.dmgBreak = dmgBreak;
		// Flip enemy facing
		ActionFlipEnemy();
        // Set attack slot setting ( left or right )
		enemy_.attackSlotSetting = (enemy_.IsFlipped()) ? InteractableObject.AttackSlotEnum.AttackSlotLeft : InteractableObject.AttackSlotEnum.AttackSlotRight;
        // Apply random cooldown for the melee	
		if(RechargeTimeVariance > 0f)
			currentVariance = Random.Range(-RechargeTimeVariance, RechargeTimeVariance);
        // Show melee hit box
		enemy_.meleeBox[0].AttackDatablockSetup(melee);
        // Play animation melee
		enemy_.PlayAnimation(MeleeAnimLabel);
		
		return true;
	}

}
