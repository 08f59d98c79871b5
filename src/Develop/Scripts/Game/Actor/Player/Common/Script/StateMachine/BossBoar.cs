/*
 * Drives a boss enemy that, on the server, runs a state machine starting in a Phase1 state that
 * calls back into the boss. Each Phase1 tick searches for a player. If one is within detection
 * range, the boss tries to line up a melee attack by facing, approaching or backing off along X;
 * otherwise it asks for the Walk state. Walk picks a random nearby ground point and moves toward
 * it while no target is within detection range, and switches to Idle on arrival. All movement goes
 * through BossMove, and the runaway vector is kept across ticks so later calls can reuse it.
 */
using UnityEngine;

public class BossBoar : BossEnemy<BossBoar>
{
    /// <summary>
    /// Ground-plane point chosen in OnWalkEnter; OnWalkExecute and the gizmos measure against it.
    /// </summary>
    private Vector3 _walkDestination = new Vector3();
    /// <summary>
    /// Direction last chosen to reposition relative to the player; after Start only x and z are
    /// written, so y stays zero, and it persists between ticks so the facing-away case can reuse
    /// it.
    /// </summary>
    private Vector3 _runawayVec = new Vector3();

    /// <summary>
    /// Attack window: melee is allowed only when the ground distance to the target lies strictly
    /// between this and _maxAttackDistance (10 and 30).
    /// </summary>
    private float _attackDistance = 10.0f;
    private float _maxAttackDistance = 30.0f;
    /// <summary>
    /// Beyond this range the boss stops chasing, and Phase1 chooses Walk instead of attacking.
    /// </summary>
    private float detectPlayerDistance_ = 50.0f;
    /// <summary>
    /// How close, in the XZ plane, the boss must get to _walkDestination before Walk ends in Idle.
    /// </summary>
    private float destAllowance_ = 1.0f;

    protected override void Awake()
    {
        base.Awake();

        // Only the server builds the state machine, so on other peers fsm is not created here.
        if (Network.isServer)
        {
            fsm = new FiniteStateMachine<BossBoar>();
            fsm.Init(this, BossBoarPhase1.Instance);
        }
    }

    protected override void Start()
    {
        base.Start();
        if (bodyBox)
            bodyBox.SetCollisionState("Default");

        // Every movement calculation reads _myTransform, so the movement methods rely on Start
        // having run first.
        _myTransform = transform;
        _walkDestination = Vector3.zero;
        targetAttackOffset = Vector3.zero;
        _runawayVec = Vector3.zero;

        NetworkInterpolatedTransform net = GetComponent("NetworkInterpolatedTransform") as NetworkInterpolatedTransform;

        if (net)
            net.enabled = false;

        LogMessage(gameObject + " Start");
    }

    /// <summary>
    /// Editor drawing: detection sphere, ray toward the target, facing ray, runaway ray and the
    /// path to the walk destination.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, detectPlayerDistance_);

        Vector3 targetpos = targetPlayer ? targetPlayer.transform.position : Vector3.zero;
        Vector3 targetdir = targetpos - transform.position;
        targetdir.y = 0;

        Vector3 targetdirnord = targetdir.normalized;
        Vector3 mydir = IsFlipped() ? Vector3.right * -1f : Vector3.right;

        Gizmos.color = Color.red;
        Gizmos.DrawRay(transform.position, targetdirnord * _maxAttackDistance);
        Gizmos.color = Color.green;
        Gizmos.DrawRay(transform.position, mydir * 10f);
        Gizmos.color = Color.white;
        Gizmos.DrawRay(transform.position, _runawayVec.normalized * 20f);

        Vector3 orgpos = Vector3.Scale(transform.position, new Vector3(1, 0, 1));
        Vector3 posTodest = _walkDestination - orgpos;
        Vector3 nordpostodest = posTodest.normalized;

        Gizmos.color = Color.blue;
        Gizmos.DrawRay(transform.position, nordpostodest * posTodest.magnitude);
    }

    /// <summary>
    /// Returns 1 when the boss is placed to attack and -1 otherwise, including when there is no
    /// target.
    /// </summary>
    int AttackTargetPlayer()
    {
        LogMessage(gameObject + " Attack target player <" + targetPlayer + ">");
        
        if (targetPlayer)
            return MeleeAttackPlayer();

        return -1;
    }

    int MeleeAttackPlayer()
    {
        bool playerflip = targetPlayer.IsFlipped();
        bool myflip = IsFlipped();

        // Both directions are plus or minus X, so playerdot below is always +1 or -1.
        Vector3 playerdir = playerflip ? Vector3.right * -1f : Vector3.right;
        Vector3 mydir = IsFlipped() ? Vector3.right * -1f : Vector3.right;

        // distAttack is the middle of the attack window, (30 + 10) / 2 = 20; the sign puts the
        // offset on the boss's side of the player, so a player left of the boss gives +20.
        float distAttack = (_maxAttackDistance + _attackDistance) / 2f;
        float lx = targetPlayer.transform.position.x < _myTransform.position.x ? distAttack : -distAttack;
        targetAttackOffset.x = lx;

        Vector3 targetdir = targetPlayer.transform.position - _myTransform.position;
        targetdir.y = 0;

        Vector3 targetdirnord = targetdir.normalized;
        
        float facingdotvalue = Vector3.Dot(mydir, targetdirnord);
        float playerdot = Vector3.Dot(playerdir, mydir);
        bool candoattack = false;
        int retvalue = -1;

        // Since playerdot is never zero, this reduces to facingdotvalue > 0.9, meaning the target
        // lies within about 26 degrees of the boss's facing.
        if (playerdot > 0f && facingdotvalue > 0.9f || playerdot < 0f && facingdotvalue > 0.9f)
        {
            LogMessage("--- attack player " + facingdotvalue + " : " + targetdir.magnitude + targetdirnord);
            
            if (targetdir.magnitude > _attackDistance && targetdir.magnitude < _maxAttackDistance)
            {
                candoattack = true;
            }
            else if(targetdir.magnitude > detectPlayerDistance_)
            {
                _runawayVec = Vector3.zero;
                BossMove(0f, 0f, 0f);
            }
            else
            {
                // Reached when the target is at most 10 or between 30 and 50 away. destpos is 10
                // units along X away from the player, so destnorm is a unit X vector pointing
                // away; for example, a player at x=-5 and the boss at x=0 give (1,0,0).
                Vector3 off = Vector3.right * _attackDistance;
                Vector3 destpos = targetPlayer.transform.position.x < _myTransform.position.x ? 
                                _myTransform.position + off : _myTransform.position - off;
                Vector3 dirvec = destpos - _myTransform.position;
                dirvec.y = 0;

                Vector3 destnorm = dirvec.normalized;

                // Farther than the window, the boss heads straight at the target instead of
                // backing off.
                if (targetdir.magnitude > _maxAttackDistance)
                {
                    _runawayVec.x = targetdirnord.x;
                    _runawayVec.z = targetdirnord.z;
                }
                else
                {
                    _runawayVec.x = destnorm.x;
                    _runawayVec.z = destnorm.z;
                }

                LogMessage(gameObject + " _runawayVec " + _runawayVec + destpos + _myTransform.position);
            }

            if (candoattack)
            {
                _runawayVec = Vector3.zero;
                retvalue = 1;
            }
            else
            {
                BossMove(_runawayVec.x, 0f, _runawayVec.z);
            }
        }
        else if(facingdotvalue < 0.9f && facingdotvalue > -0.9f) // move towards player
        {
            LogMessage("--- move towards player " + targetdir.magnitude + " : " + facingdotvalue + mydir + targetdirnord);
            
            if (targetdir.magnitude > detectPlayerDistance_)
            {
                _runawayVec = Vector3.zero;
                BossMove(0f, 0f, 0f);
            }
            else
            {
                // Aims at a point 10 units from the player on the boss's side along X; movedest
                // simplifies to destpos minus the boss position. For example, boss at (0,0,0) and
                // player at (-5,0,20) give destpos (5,0,20) and that direction.
                Vector3 off = Vector3.right * _attackDistance;
                Vector3 destpos = targetPlayer.transform.position.x < _myTransform.position.x ? 
                                targetPlayer.transform.position + off : targetPlayer.transform.position - off;

                Vector3 movedest = targetdir + (destpos - targetPlayer.transform.position);
                movedest.y = 0;
                Vector3 movenorm = movedest.normalized;

                BossMove(movenorm.x, 0f, movenorm.z);
            }
        }
        else
        {
            LogMessage("--- flip towards player " + facingdotvalue + " : " + targetdir.magnitude + _runawayVec + targetdir);

            // Target is behind the boss. A fresh random threshold in [10, 30] each call decides:
            // when the target is closer, the boss moves without turning, reusing _runawayVec when
            // it is set; when farther, it turns around and stops.
            if(facingdotvalue < -0.9f)
            {
                float distTorunaway = Random.Range(_attackDistance, _maxAttackDistance);
                
                if(targetdir.magnitude < distTorunaway)
                {
                    if(_runawayVec.magnitude > 0f)
                    {
                        BossMove(_runawayVec.x, 0f, _runawayVec.z);
                    }
                    else
                    {
                        BossMove(targetdirnord.x, 0f, targetdirnord.z);
                    }
                }
                else
                {
                    BossFlipped(!myflip);
                    BossMove(0f, 0f, 0f);
                }
            }
        }
        
        return retvalue;
    }

    /// <summary>
    /// Restores default collision and halts movement on entering Idle.
    /// </summary>
    protected override void OnIdleEnter()
    {
        if (bodyBox)
            bodyBox.SetCollisionState("Default");
        
        base.OnIdleEnter();
        BossMove(0f, 0f, 0f);

        LogMessage(gameObject + " ------ on Idle Enter");
    }

    protected override void OnIdleExecute()
    {
        base.OnIdleExecute();
    }

    protected override void OnWalkEnter()
    {
        if (bodyBox)
            bodyBox.SetCollisionState("Default");
        
        base.OnWalkEnter();

        // Run is started unless the current animation label, trimmed, is Walk.
        if (GetAnimation().GetCurrentLabel().Trim() != "Walk")
            PlayAnimation("Run", true, false, false, false, 0, 0);

        // Destination is a random point up to 10 units each way in X and Z; only Z is clamped, to
        // plus or minus depthMoveLimit.
        targetDestination.x = _myTransform.position.x + Random.Range(-10f, 10f);
        targetDestination.z = _myTransform.position.z + Random.Range(-10f, 10f);

        if(targetDestination.z > depthMoveLimit)
        {
            targetDestination.z = depthMoveLimit;   
        }
        else if(targetDestination.z < -depthMoveLimit)
        {
            targetDestination.z = -depthMoveLimit;
        }

        _walkDestination = targetDestination;
        LogMessage(gameObject + " OnWalkEnter: " + _walkDestination);
    }

    protected override void OnWalkExecute()
    {
        Vector3 targetpos = targetPlayer ? targetPlayer.transform.position : Vector3.zero;
        
        Vector3 targetdir = targetpos - _myTransform.position;
        // orgpos drops the height so the distance to the destination is taken on the ground plane,
        // while targetdir keeps its y.
        Vector3 orgpos = Vector3.Scale(_myTransform.position, new Vector3(1, 0, 1));
        Vector3 posTodest = _walkDestination - orgpos;
        Vector3 nordpostodest = posTodest.normalized;
        
        LogMessage(gameObject + " OnWalkExecute: " + posTodest.magnitude + nordpostodest + " motor: " 
                   + motor.GetDirection() + " dest: " + _walkDestination + " refpos : " + orgpos + " mag: " + targetdir.magnitude);
        
        // While the target is within detection range, Walk issues no movement here.
        if(targetdir.magnitude < detectPlayerDistance_)
        {
        }
        else if (posTodest.magnitude < destAllowance_)
        {
            LogMessage(gameObject + " walk executer less than dest allownace");
            BossMove(0f, 0f, 0f);
            BossChangeState("Idle");
        }
        else
        {
            BossMove(nordpostodest.x, 0f, nordpostodest.z);
            LogMessage(gameObject + " walk execute just move " + nordpostodest + " " + (motor.GetDirection().x == 0 && motor.GetDirection().z == 0));
            base.OnWalkExecute();
        }
    }

    protected override void OnDieEnter()
    {
        base.OnDieEnter();
    }

    protected override void OnDieExecute()
    {
        
    }

    /// <summary>
    /// Called by name through Invoke from BossBoarPhase1, so renaming it breaks the state's entry
    /// without a compile error.
    /// </summary>
    public void EnterPhase1()
    {
        LogMessage(gameObject + " enter phase 1 " + GetAnimation().GetCurrentLabel());
    }

    public void ExecutePhase1()
    {
        LogMessage(gameObject + " executingPhase1 " + GetAnimation().GetCurrentLabel());
        // SearchForPlayer runs first so targetPlayer is current before distances are taken.
        SearchForPlayer();

        // With no target, the distance is measured to the world origin.
        Vector3 targetpos = targetPlayer ? targetPlayer.transform.position : Vector3.zero;
        
        Vector3 targetdir = targetpos - _myTransform.position;
        
        if(targetdir.magnitude < detectPlayerDistance_)
        {
            int i = AttackTargetPlayer();
            
            // A result of 1 leaves the state unchanged; without an attack, the boss drops to Idle
            // only once the motor direction is near zero in X and Z.
            if(i > -1)
            {
            }
            else
            {
                Vector3 currdir = motor.GetDirection();
                
                LogMessage(gameObject + " not attacking at phase1 " + currdir + " " + Mathf.Approximately(currdir.x, 0) + " " + Mathf.Approximately(currdir.z, 0));
                
                if(Mathf.Approximately(currdir.x, 0) && Mathf.Approximately(currdir.z, 0))
                    BossChangeState("Idle"); 
            }
        }
        else
        {
            // Out of range, Walk is requested through SetNextState rather than BossChangeState.
            SetNextState("Walk");
        }
    }

    /// <summary>
    /// Like EnterPhase1, this is reached only through Invoke by name.
    /// </summary>
    public void ExitPhase1()
    {
        LogMessage(gameObject + " exit phase 1 " + GetAnimation().GetCurrentLabel());
    }
}

/// <summary>
/// Stateless singleton state shared by every BossBoar; all per-boss data lives on the boss itself.
/// </summary>
public class BossBoarPhase1 : IStates<BossBoar>
{
    private static readonly BossBoarPhase1 instance = new BossBoarPhase1();
    public static BossBoarPhase1 Instance
    {
        get { return instance; }
    }

    public void Enter(BossBoar t)
    {
        // Invoke looks the method up by name, so the string must match EnterPhase1 exactly.
        t.Invoke("EnterPhase1", 0.0f);
    }

    public void Execute(BossBoar t)
    {
        // Unlike Enter and Exit, Execute calls the boss method directly.
        t.ExecutePhase1();
    }

    public void Exit(BossBoar t)
    {
        t.Invoke("ExitPhase1", 0.0f);
    }
}
