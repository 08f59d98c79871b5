/*
 * Runs a melee counter attack. Execute faces the target and picks the left or right attack slot
 * from that facing. It then re-rolls the recharge variance, loads the melee datablock into the
 * first melee box and plays the counter clip. When that clip ends the enemy returns to Idle. An
 * interruption disables the melee box collider so the swing stops hitting.
 */
using UnityEngine;
using Object = UnityEngine.Object;

class ActionBoarBlockCounter : Action
{
  public MeleeAttackDatablock melee;
  public string MeleeAnimLabel = "BlockCounter";

  protected override void Start()
  {
    base.Start();
  }

  public override void ActionAnimationEnd(string animlabel, int frame)
  {
    if (!executedMove)
      return;

    if (animlabel == MeleeAnimLabel)
    {
      executedMove = false;
      enemy_.SetNextState("Idle");
    }
  }

  public override bool CheckToExecute()
  {
    return 
      CheckInActionRange(enemy_.distanceFromTargetXAxis, enemy_.distanceFromTargetZAxis) &&
      CheckHPCondition() && CheckCooldown();
  }

  public override void ActionInterrupted()
  {
    if (enemy_.meleeBox[0])
      enemy_.meleeBox[0].GetComponent<Collider>().enabled = false; //interrupt any attacks
    base.ActionInterrupted();
  }

  public override bool Execute()
  {
    base.Execute();
    enemy_.dmgBreak = dmgBreak;
    ActionFlipEnemy();
    //other setup depending on flip 
    enemy_.attackSlotSetting = enemy_.IsFlipped() ? InteractableObject.AttackSlotEnum.LEFT_IDLE_SLOT : InteractableObject.AttackSlotEnum.RIGHT_IDLE_SLOT;
    // The variance is re-rolled on each run, so repeated counters do not keep the same recharge
    // time.
    if (RechargeTimeVariance > 0.0f)
      currentVariance = Random.Range(-RechargeTimeVariance, RechargeTimeVariance);

    enemy_.meleeBox[0].AttackDatablockSetup(melee);
    enemy_.PlayAnimation(MeleeAnimLabel, false, true, false);

    return true;
  }
}
