/*
 * Boss enemy that turns per-phase strings into melee box ids, wait times and ranges, then runs
 * timed attack coroutines on the server through a finite state machine. Each frame, Update hides
 * the renderer and body collider when the boss is well off screen. On clients, Update then only
 * forces a ClientAI state. On the server, it also runs the base logic and the state machine.
 * Flipping, movement, state changes, attacks and damage all check for the server first. The phase
 * index and the attack index together choose which parsed entry the next attack uses.
 */
using UnityEngine;
using System.Collections;

public class BossEnemy<TComponent> : Enemy where TComponent : class
{
    protected Transform _myTransform;
    protected FiniteStateMachine<TComponent> fsm;
    protected bool visible = false;
    protected int _hitcount = 0;

    /// <summary>
    /// Row index into the parsed per-phase arrays and into RandomAttack and AttackToBeUsed.
    /// </summary>
    protected int PhaseNumber = 0;
    /// <summary>
    /// Position within the current phase's attack pattern, advanced by AttackInterval and
    /// ComboCheck.
    /// </summary>
    protected int _attackindex = 0;
    protected bool _routineStarted = false;
    /// <summary>
    /// Records whether the last attack was the random one, so ComboCheck repeats the same melee box
    /// while a combo continues.
    /// </summary>
    protected bool _randomAttack = false;

    private uint _currentMeleeBoxId = 0;
    private Transform currentEfx;

    /// <summary>
    /// One string per phase, split on spaces, commas, colons or tabs by convertAttackPattern; needs
    /// at least numberofPhases entries.
    /// </summary>
    public string[] PhaseAttackPattern;
    public string[] IntervalTime;
    public string[] Range;
    /// <summary>
    /// Per-phase chance for the random attack, compared against a roll from 0 to 99.
    /// </summary>
    public int[] RandomAttack;
    public int[] AttackToBeUsed;
    public int[] RangeofAttack;

    public bool displayLogMessage = true;
    public int numberofPhases = 3;

    protected float[][] timeInterval_;
    protected float[][] attackRange_;
    protected uint[][] attackPattern_;
    
    protected virtual void Awake()
    {
         
    }

    protected override void Start()
    {
        base.Start();
        visible = true;
        _myTransform = transform;
        GetAnimation().AddOnFrameEnterListener(OnFrameEnter);
        _hitcount = 0;
        
        // Must run before any attack coroutine indexes attackPattern_.
        convertAttackPattern();
    }

    protected override void Update()
    {
        LogMessage(gameObject
                   + " Update. state: " + GetCurrentState()
                   + " next state: " + nextState
                   + " animation: " + GetAnimation().GetCurrentLabel().Trim()
                   + " Onground: " + IsGrounded()
                   + " move: " + motor.GetDirection()
                   + " rotation: " + transform.rotation
                   );
        
        // Sets ready once the boss has landed and reached its Idle animation; nothing here sets it
        // back to false.
        if (IsGrounded() && GetAnimation().GetCurrentLabel().Trim () == "Idle" && !_isReady)
        {
            _isReady = true;
        }
        
        Vector3 posInView = Camera.main.WorldToViewportPoint(transform.position);

        // Half a viewport of margin on every side, so a boss just off screen stays visible and
        // collidable.
        if(posInView.x > -0.5f && posInView.x < 1.5f && posInView.y > -0.5f && posInView.y < 1.5f)
        {
            visible = true;   
        }
        else
        {
            visible = false;   
        }

        Transform swfanim = _myTransform.Find("Animation");
        swfanim.GetComponent<Renderer>().enabled = visible;

        bodyBox.GetComponent<Collider>().enabled = visible;

        // Clients stop here, so only the server runs the base update and the state machine.
        if(!Network.isServer)
        {
            if(currentState != "Die")
                SetClientCurrentState("ClientAI");
            
            return;
        }
        
        GetComponent<NetworkView>().enabled = visible;
        
        base.Update();
        fsm.Update();
    }

    bool RandomAttackFlag(int index)
    {
        int randomvlue = Random.Range(0, 100);
        
        // Example: RandomAttack 30 accepts rolls 0 through 30, a 31 in 100 chance.
        return randomvlue <= RandomAttack[index] ? true : false;
    }

    void convertAttackPattern()
    {
        attackPattern_ = new uint[numberofPhases][];
        timeInterval_ = new float[numberofPhases][];
        attackRange_ = new float[numberofPhases][];
        char[] sep = new char[]{' ', ',', ':', '\t'};

        for(int i = 0; i < numberofPhases; i++)
        {
            string[] phaseAttack = PhaseAttackPattern[i].Split(sep, System.StringSplitOptions.RemoveEmptyEntries);
            string[] intervaltime = IntervalTime[i].Split(sep, System.StringSplitOptions.RemoveEmptyEntries);
            string[] vrange = Range[i].Split(sep, System.StringSplitOptions.RemoveEmptyEntries);
            // Entries past the shortest list are dropped; three attacks, two intervals and three
            // ranges keep two columns. A non-numeric token makes Parse throw.
            int length = Mathf.Min(phaseAttack.Length, intervaltime.Length, vrange.Length);

            attackPattern_[i] = new uint[length];
            timeInterval_[i] = new float[length];
            attackRange_[i] = new float[length];
            
            for(int x = 0; x < length; x++)
            {
                attackPattern_[i][x] = uint.Parse(phaseAttack[x]);
                timeInterval_[i][x] = float.Parse(intervaltime[x]);
                attackRange_[i][x] = float.Parse(vrange[x]);
            }
        }
    }
         
    protected void BossFlipped(bool flipped)
    {
        if(!Network.isServer)
            return;

        SetFlip(flipped);
    }

    protected void BossMove(float x, float y, float z)
    {
        if(!Network.isServer)
            return;

        OnMove(x, z);
    }

    protected void BossChangeState(string state)
    {
        if(!Network.isServer)
            return;

        SetNextState(state);
    }

    protected void BossAttack(uint meleeBoxId, int attackId = 0, bool activate = true)
    {
        if(!Network.isServer)
            return;

        AttackMethod(meleeBoxId, attackId, activate);
    }

    protected virtual void OnFrameEnter(string label, int frameIndex)
    {
        LogMessage(gameObject + " OnFrameEnter: animation <" + label + "> index: " + frameIndex);
    }
    
    /// <summary>
    /// Attack id 0 uses the light ground attack and 1 the heavy one; any other id leaves the melee
    /// box shape unchanged.
    /// </summary>
    protected override void ProcessClientAttack(uint meleeBoxId, int attackId, bool activate)
    {
        MeleeBox mb = meleeBox[meleeBoxId];
        MeleeAttackDatablock attack = null;

        LogMessage(gameObject + " time to attack " + Time.timeSinceLevelLoad + " with meleeboxid " + meleeBoxId + " " + mb);

        switch(attackId)
        {
        case 0: 
            attack = mb.groundAttackLight; 
            break;
        case 1:
            attack = mb.groundAttackHeavy;
            break;
        }

        if(attack != null)
        {
            mb.transform.localPosition = attack.offset;
            mb.transform.localScale = attack.size;
        }
    }
    
    protected virtual IEnumerator AttackInterval(float waitTime, int maxSize)
    {
        // The boss sits in Idle during the wait, then attacks from the current phase.
        BossChangeState("Idle");
        yield return new WaitForSeconds(waitTime);
     
        if(RandomAttackFlag(PhaseNumber))
        {
            BossAttack((uint) AttackToBeUsed[PhaseNumber], 0, true);
            _randomAttack = true;
        }
        else
        {
            BossAttack(attackPattern_[PhaseNumber][_attackindex], 0, true);
            _randomAttack = false;
        }
        
        // The index wraps only after reaching maxSize: with maxSize 3 it runs 0, 1, 2, 3, 0.
        if(!isComboing)
             _attackindex = _attackindex >= maxSize ? 0 : _attackindex + 1;
    }

    protected virtual IEnumerator AttackInterval(int index, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);

        // Skips the attack if the boss died during the wait.
        if(GetCurrentState() == "Die")
        { 
            yield return null;
        }
        else
        {
            BossAttack((uint) index, 0, true);
        }
    }
    
    protected void ComboCheck()
    {
        if(ComboHasEnded())
        {
            // Wraps at the last pattern entry: with three entries, index 2 goes back to 0.
            _attackindex = _attackindex >= attackPattern_[PhaseNumber].Length-1 ? 0 : _attackindex + 1;
            _routineStarted = false;
        }
        else if(isComboing)
        {
            if(_randomAttack)
                BossAttack((uint) AttackToBeUsed[PhaseNumber], 0, true);
            else
                BossAttack(attackPattern_[PhaseNumber][_attackindex], 0, true);
            
            return;
        }
    }

    protected virtual void OnClientAIEnter()
    {
        
    }

    protected virtual void OnClientAIExecute()
    {
        
    }

    protected virtual void OnClientAIExit()
    {
        
    }

    /// <summary>
    /// Unity message; the server drops the current target and looks for another player.
    /// </summary>
    void OnPlayerDisconnected(NetworkPlayer player)
    {
        if (!Network.isServer)
            return;

        targetPlayer = null;
        SearchForPlayer();
    }
    
    public override void LogMessage(string msg)
    {
        if (displayLogMessage)
            Debug.Log(Time.time + " >> " + msg);
    }

    [RPC]
    public override void TakeDamage(int damageSource, float damage, Vector3 sourcePos, float hitForce, float hitAngle, bool knockedDown = false, float shakeDuration = 0, int elemType = (int) ElementType.NONE, int styleType = (int) AttackStyleType.NONE,
                            bool ApplyElementalEffect = false, float stunTime = 0.0f, int skillLevel = 0)
    {
        if (!Network.isServer)
            return;

        if(isInvincible) return;

        // Blocking halves damage; a dying boss ignores hits.
        if(currentState == "Block")
        {
            damage /= 2.0f;
        }
        else if(currentState == "Die")
        {
            return;
        }

        _damageSource = damageSource;
        healthPoint -= damage;

        // Surviving hits are counted and flash the sprite on every peer.
        if (healthPoint > 0)
        {
            _hitcount++;
            swfAnimation.GetComponent<NetworkView>().RPC("NetworkSetFlickerColor", RPCMode.All, 1f, 0f, 0f, 1f, 0.1f, 3);
        }
        else
        {
            LogMessage(gameObject + "Going To Die");

            // Pushes the boss away from the damage source: flip is 1 when the source is to its
            // left.
            int flip = sourcePos.x < transform.position.x ? 1 : -1;
            Bounce(hitAngle * flip, hitForce);
            
            BossChangeState("Die");
        }
    }
}
