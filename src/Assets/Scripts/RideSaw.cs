/*
 * Implements a ride whose turns are animated and whose damage trigger moves through five stored
 * positions as a turn plays. Index 0 is the forward-facing position and 4 the backward one, with 1
 * to 3 in between. Idle input starts Turn or Walk. The turn animation's end picks Walk or Idle,
 * and leaving Turn flips isForwardFacing.
 */
using UnityEngine;

public class RideSaw : Ride
{
    protected override void OnAnimationEnd(string label, int frame)
    {
        switch (label)
        {
        case "Turn_Back":
        case "Turn_Front":
            // After either turn finishes, held input continues into Walk and none returns to Idle;
            // OnTurnExit flips the facing on the way out.
            if (joystickDpad.x != 0.0f || joystickDpad.y != 0.0f)
            {
                SetNextState("Walk");
            }
            else
            {
                SetNextState("Idle");
            }
            break;
        case "Unmount":
            SetNextState("Waiting");
            break;
        // Mount ends in Idle, which drops to Waiting if there is no pilot.
        case "Mount":
            SetNextState("Idle");
            break;
        }
    }

    protected override void OnIdleEnter()
    {
        if (riders[0] == null)
        {
            SetNextState("Waiting");
            return;
        }

        PlayAnimation(isForwardFacing ? "Idle" : "Idle_Back", true);
        // Uses index 0 when facing forward and 4 when facing back, matching the ends of the turn
        // sequences.
        damageTrigger.transform.localPosition = customDamageTriggerPositions[isForwardFacing ? 0 : 4];
    }

    protected override void OnIdleExecute()
    {
        if (!disableMove)
        {
            if (joystickDpad.x != 0.0f || joystickDpad.y != 0.0f)
            {
                if (joystickDpad.x < 0 && isForwardFacing || joystickDpad.x > 0 && !isForwardFacing)
                {
                    SetNextState("Turn");
                }
                else
                {
                    SetNextState("Walk");
                }
            }
        }
    }

    private void OnTurnEnter()
    {
        // Facing forward plays Turn_Back and facing back plays Turn_Front; facing flips only in
        // OnTurnExit.
        PlayAnimation(isForwardFacing ? "Turn_Back" : "Turn_Front", false, true, true);
    }

    private void OnTurnExecute()
    {
        // Checked on each frame of the turn state. Turn_Back steps the trigger through 1, 2, 3 and
        // 4 at frames 3, 4, 5 and 7, and Turn_Front reverses through 3, 2, 1 and 0 at frames 3, 5,
        // 6 and 8. Other frames leave the trigger where it is.
        if (swfAnimation.GetCurrentLabel() == "Turn_Back")
        {
            switch (swfAnimation.GetCurrentFrame())
            {
            case 3:
                damageTrigger.transform.localPosition = customDamageTriggerPositions[1];
                break;
            case 4:
                damageTrigger.transform.localPosition = customDamageTriggerPositions[2];
                break;
            case 5:
                damageTrigger.transform.localPosition = customDamageTriggerPositions[3];
                break;
            case 7:
                damageTrigger.transform.localPosition = customDamageTriggerPositions[4];
                break;
            }
        }
        else if (swfAnimation.GetCurrentLabel() == "Turn_Front")
        {
            switch (swfAnimation.GetCurrentFrame())
            {
            case 3:
                damageTrigger.transform.localPosition = customDamageTriggerPositions[3];
                break;
            case 5:
                damageTrigger.transform.localPosition = customDamageTriggerPositions[2];
                break;
            case 6:
                damageTrigger.transform.localPosition = customDamageTriggerPositions[1];
                break;
            case 8:
                damageTrigger.transform.localPosition = customDamageTriggerPositions[0];
                break;
            }
        }
    }

    private void OnTurnExit()
    {
        isForwardFacing = !isForwardFacing;
    }
}
