using UnityEngine;

/*!
\brief Enemy action, this is the Melee Action for a Heavy Counter Attack
*/
class ActionHeavyCounter:Action
{
	public MeleeAttackDatablock melee;
	public string MeleeAnimLabel = "HeavyCounter";
	
	protected override void Start()
	{
		base.Start();
	}//fn start
	
	public override void ActionAnimationEnd(string animlabel,int frame)
	{
		if(!executedMove)
			return;
		if(animlabel == MeleeAnimLabel)
		{	
			executedMove = false;
			enemy_.SetNextState("Idle");
		}
	}//fn
	
	public override bool CheckToExecute()
	{
		return  (CheckInActionRange(enemy_.distanceFromTargetXAxis,enemy_.distanceFromTargetZAxis)		
		&& CheckHPCondition() && CheckCooldown());
	}//checktoexecute
	
	public override void ActionInterrupted()
	{
		if(enemy_.meleeBox[0])
			enemy_.meleeBox[0].GetComponent<Collider>().enabled = false;
		base.ActionInterrupted();
	}//fn
	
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
		enemy_.PlayAnimation(MeleeAnimLabel);
		return true;
	}//fn
}//class
