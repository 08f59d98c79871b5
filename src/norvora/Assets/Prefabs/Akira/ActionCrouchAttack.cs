using UnityEngine;

/*!
\brief Enemy action Ability, this is the Crouch Melee Attack action
*/
public class ActionCrouchAttack : Action
{
	/*! \brief MeleeAttackDatablock, the melee datablock for the attack. 
	*/	
	public MeleeAttackDatablock melee;
	public string MeleeAnimLabel = "CrouchAttack";
	public float executionRate = 0.5f; //!< Variable used to check 
	
	protected override void Start()
	{
		executedMove = false;
		base.Start();
	}//fn start
	
	public override void ActionAnimationEnd(string animlabel,int frame)
	{
		if(executedMove)
		{
			if(animlabel == MeleeAnimLabel)
			{
				enemy_.SetInvincible(false);
				executedMove = false;
				enemy_.SetNextState("Idle");
			}
		}
	}//fn
	
	public override void ActionInterrupted()
	{
		enemy_.SetInvincible(false);
		if(enemy_.meleeBox[0])
			enemy_.meleeBox[0].GetComponent<Collider>().enabled = false;
		base.ActionInterrupted();
	}//fn
	
	public override bool CheckToExecute()
	{
		float rnd = Random.Range(0,1.0f);
		return CheckInActionRange(enemy_.distanceFromTargetXAxis,enemy_.distanceFromTargetZAxis) && 
			CheckHPCondition() && CheckCooldown() && rnd < executionRate;
	}//checktoexecute
	
	public override bool Execute()
	{
		base.Execute();
		enemy_.dmgBreak = dmgBreak;
		ActionFlipEnemy();
		enemy_.attackSlotSetting = (InteractableObject.AttackSlotEnum)(enemy_.IsFlipped() ? InteractableObject.AttackSlotEnum.MELEERIGHT : InteractableObject.AttackSlotEnum.MELEELEFT);
		if(RechargeTimeVariance > 0)//if cooldown time is more than 0
		{
			currentVariance = Random.Range(-RechargeTimeVariance,RechargeTimeVariance);//give random cooldown time
		}
		enemy_.meleeBox[0].AttackDatablockSetup(melee);
		return true;
	}//fn execute
}//class actioncrouchattack
