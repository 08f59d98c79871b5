/*
 * Enemy action that may run only when the target is within range on the X and Z axes, the HP
 * condition holds, and the cooldown has elapsed. Its lifecycle overrides defer to the base, and
 * its event hooks do nothing.
 */
using UnityEngine;

public class TemplateAction : Action
{
    protected override void Start()
    {
        base.Start();
    }

    public override bool CheckToExecute()
    {
        // The && chain short-circuits, so the HP and cooldown checks are skipped when the range
        // check fails.
        return CheckInActionRange(enemy_.distanceFromTargetXAxis, 
            enemy_.distanceFromTargetZAxis) 
            && CheckHPCondition() 
            && CheckCooldown();
    }

    public override bool Execute()
    {
        base.Execute();
        // Reports success every time once the base execution has run.
        return true;
    }

    public override void ActionUpdate()
    {
        base.ActionUpdate();
    }

    public override void ActionInterrupted()
    {
        base.ActionInterrupted();
    }

    public override void ActionTerminated()
    {
        base.ActionTerminated();
    }

    // Events
    public override void ActionOnLand() { }

    public override void ActionAnimationEnd(string animlabel, int frame) { }

    public override void ActionFrameEnter(string animlabel, int frame) { }

    public override void EventTriggerCallback() { }
}
