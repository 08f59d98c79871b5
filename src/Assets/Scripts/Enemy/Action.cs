using UnityEngine;

[RequireComponent(typeof(EnemyLite))]
public abstract class Action : MonoBehaviour
{
    public string label = "unnamedAction";
    public float executionWeight = 1;       // determines order in which the action is at priority,
    // if two actions are at same time

    //execution range is affected by distance from enemylite.targetPlayer
    public float rangeNearX = 1; //executable when distance is closer than this 
    public float rangeFarX = 4; //executable when distance is further than this
    public float rangeZ = 4;     //executable up to this (Z does not have near and far,
    //so player will just have to be estimated to be "Near" the enemy

    // Hp condition determines once HP is below a certain threshold
    public float MinHealthCondition = 0; //executable when higher than this
    public float currentVariance;                       // to prevent armies of same mobs from spamming a single move, adjusted at start
    public float MaxHealthCondition = 1; //executable when lower than this
    public float RechargeTime = 2;            // FAILURE TO INITIALIZE WILL BE BAD, trust me	       
    public float RechargeTimeVariance = 1;      // range +- recharge will be picked at creation

    public float dmgBreak;
    protected float cooldownDT;                     //for RechargeTime, set to < in order to reduce calcs
    protected EnemyLite enemy_;                     // component
    public bool executedMove;

    public abstract bool CheckToExecute();

    // range is just the distance between finalxposition and enemy transform position.x
    // return if the move would be executable, given distance given by target
    public bool CheckInActionRange(float _rangeX)
    {
        if (rangeNearX < _rangeX && _rangeX < rangeFarX)
            return true;
        else
            return false;
    }

    public bool CheckHPCondition()
    {
        if (enemy_.GetHealthPercent() > MinHealthCondition &&
            enemy_.GetHealthPercent() <= MaxHealthCondition)
            return true;
        else
            return false;
    }

    // all things must be non rigidbody based or else this will not work
    public bool CheckInActionRange(float _rangeX, float _rangeZ)
    {
        if (rangeNearX <= _rangeX && _rangeX < rangeFarX &&
            rangeZ > _rangeZ)
            return true;
        else
            return false;
    }

    public bool CheckCooldown()
    {
        if (RechargeTime + currentVariance < cooldownDT)
        {
            cooldownDT = 0;
            executedMove = false;
            return true;
        }
        else
            return false;
    }

    protected void UpdateCoolDown()
    {
        if (!executedMove)
            cooldownDT += Time.deltaTime;
    }

    protected virtual void Update()
    {
        UpdateCoolDown();
    }

    protected virtual void Start()
    {
        executedMove = false;
        cooldownDT = RechargeTime / 2;
        if (RechargeTimeVariance > 0.0f)
            currentVariance = Random.Range(-RechargeTimeVariance, RechargeTimeVariance);
        enemy_ = GetComponent<EnemyLite>();
        if (!enemy_)
            Debug.Log("Component EnemyLite cannot be found");

    }

    // based off algorithm I use for anim flip
    protected void ActionFlipEnemy()
    {
        enemy_.noTurning = true;
        if (!enemy_.targetPlayer)
            return;
        if (enemy_.targetPlayer.transform.position.x - transform.position.x < 0)
            enemy_.SetFlip(true);
        else
            enemy_.SetFlip(false);
        enemy_.noTurning = false;
    }



    public virtual void ActionInterrupted()
    {
        executedMove = false;
        cooldownDT = 0;
        enemy_.dmgBreak = 0;
    }

    public virtual void ActionTerminated()
    {
        ActionInterrupted();
    }

    public virtual void ActionOnLand()
    {
    }

    public virtual void ActionUpdate()
    {
        WakeRigidBody();
    }

    // to keep DX from going to sleep
    protected void WakeRigidBody()
    {
        if (enemy_.targetPlayer && (enemy_.targetPlayer.bodyBox).GetComponent<Rigidbody>().IsSleeping())
            (enemy_.targetPlayer.bodyBox).GetComponent<Rigidbody>().WakeUp();
    }

    public virtual void ActionAnimationEnd(string animlabel, int frame)
    {

    }

    public virtual void ActionFrameEnter(string animlabel, int frame)
    {

    }

    public virtual void EventTriggerCallback()
    {
    }

    // executes the move
    public virtual bool Execute()
    {
        cooldownDT = 0;
        executedMove = true;
        return true;
    }
}
