/*
 * Blocks for a randomized time and hands off to a separate counter action by chance. Execute
 * starts the block and plays the Block clip. ActionUpdate then drives the block each frame while
 * isBlocking is set: it rolls for a counter, and when time runs out it plays BlockEnd.
 * ActionAnimationEnd reacts to the BlockEnd and BlockHit clips, and an interruption clears the
 * block flags before the base reset.
 */
using UnityEngine;

public class ActionBoarBlock : Action
{
    public Action CounterAction;

    public float BlockDuration = 2;
    public float BlockVariance = 1;
    public float DamageReduction = 0.5f;
    public float BlockHitThreshold = 50;
    public float CounterChance = 0.5f;

    [HideInInspector]
    public bool counterFlag = false;
    [HideInInspector]
    public bool breakable = false;

    protected float currentBlockVariance;
    [SerializeField]
    protected float BlockDT;
    [HideInInspector]
    public bool isBlocking = false;

    protected override void Start()
    {
        executedMove = false;
        base.Start();
    }

    //these methods would be too specific to be part of the base class
    public override bool Execute()
    {
        // base.Execute sets executedMove, so while a block is running another call returns false
        // and restarts nothing.
        if (!executedMove)
        {
            base.Execute();
            this.ActionFlipEnemy();
            BlockDT = 0;
            isBlocking = true;
            // The block lasts BlockDuration plus this roll. With BlockDuration 2 and BlockVariance
            // 1 it ends somewhere between 1 and 3 seconds.
            currentBlockVariance = Random.Range(-BlockVariance, BlockVariance);
            enemy_.PlayAnimation("Block", true, true, false);
            return true;
        }
        return false;
    }

    public override bool CheckToExecute()
    {
        return
          CheckInActionRange(enemy_.distanceFromTargetXAxis, enemy_.distanceFromTargetZAxis)
          && CheckHPCondition() && CheckCooldown();
    }

    // returns whether a counter was successful or not
    protected bool Counter()
    {
        if (!CounterAction)
        {
            Debug.Log("no counter");
            return false;
        }
            

        // CheckToExecute on the counter also runs its CheckCooldown, which resets that cooldown
        // when it passes. The chance roll only happens when range, health and cooldown all allow
        // it.
        if (CounterAction.CheckToExecute())
        {
            float rand = Random.Range(0.0f, 1.0f);
            counterFlag = false;
            // ActionUpdate calls Counter every frame while blocking, so this is a fresh roll each
            // frame. With CounterChance 0.5, a roll of 0.3 counters and a roll of 0.7 keeps
            // blocking.
            if (rand <= CounterChance)
            {
                enemy_.isDamaged = false;
                // Making the counter the current action and clearing executedMove ends this block,
                // so this action's cooldown restarts from zero.
                enemy_.currentAction = CounterAction;
                CounterAction.Execute();
                executedMove = false;
                breakable = false;
                cooldownDT = 0;
                return true;
            }
        }
        return false;
    }

    public override void ActionAnimationEnd(string animlabel, int frame)
    {
        if (!executedMove)
            return;
        if (animlabel == "Block")
        {

        }

        else if (animlabel == "BlockEnd")
        {
            executedMove = false;
            breakable = false;
            enemy_.SetNextState("Idle");
        }

        else if (animlabel == "BlockHit")
        {
            ((ActionBoarBlock)enemy_.currentAction).breakable = false;
            // After the hit reaction the Block clip loops again. Just before this, breakable is
            // cleared on whatever action is current, which is cast to a block.
            enemy_.PlayAnimation("Block", true, true, false);
        }

    }


    public override void ActionInterrupted()
    {
        this.isBlocking = false;
        counterFlag = false;
        breakable = false;
        base.ActionInterrupted();
    }

    public override void ActionUpdate()
    {
        if (isBlocking)
        {
            base.ActionUpdate();
            if (Counter())
            {
                Debug.Log("Calling counter");
                this.isBlocking = false;
                return;
            }

            BlockDT += Time.deltaTime;
            // On timeout the damage break is cleared, BlockEnd plays, and the enemy state is set
            // to Action.
            if (BlockDT > BlockDuration + currentBlockVariance)
            {
                this.isBlocking = false;
                enemy_.dmgBreak = 0;
                enemy_.PlayAnimation("BlockEnd", false, true, false);
                executedMove = false;
                GetComponent<EnemyLite>().SetNextState("Action");
            }
        }
        else
        {
        }
    }
}
