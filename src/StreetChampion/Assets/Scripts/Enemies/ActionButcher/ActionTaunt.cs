/*
 * Plays a taunt animation at random, limited to MaxActivateCount uses per component, then returns
 * to Idle; nothing in this class resets the count.
 */
using UnityEngine;

class ActionTaunt : Action
{
	public string TauntAnimLabel = "Taunt";

	public float activationChance=0.25f;
	public int MaxActivateCount=1;
	
	protected int activationCount=0;
	
	protected override void Start ()
	{
		base.Start ();
	}
	
	public override bool CheckToExecute ()
	{
		if(!CheckInActionRange(enemy_.distanceFromTargetXAxis,enemy_.distanceFromTargetZAxis))
			return false;
		
		if(!CheckHPCondition())
			return false;
		
		if(!CheckCooldown())
			return false;
		
		if(activationCount >= MaxActivateCount)
			return false;
		
		// Passes only when the roll falls below activationChance, so 0.25 lets about one check in
		// four through.
		if(activationChance<=Random.Range(0.0f,1.0f))
			return false;

		return true;
	}
	
	public override void ActionAnimationEnd (string animlabel,int frame)
	{
		if(!executedMove)
		{
			return;
		}
		
		if(animlabel == TauntAnimLabel ){
			
			enemy_.SetNextState("Idle");
			executedMove =false;
		}
	}
	
	/// <summary>
	/// Left empty, so the base ActionUpdate does not run while taunting.
	/// </summary>
	public override void ActionUpdate ()
	{

	}
	
	public override bool Execute ()
	{
		activationCount++;
		base.Execute ();
		enemy_.PlayAnimation (TauntAnimLabel, false, true);
		return true;
	}
	
	protected override void Update ()
	{
		base.Update ();
	}
}
