/*
 * Runs a scorpion boss on top of EnemyLite's state machine. Idle picks Chase or Flee from the
 * horizontal gap to the target and which half of the battleground the boss stands in. Flee moves
 * away along x and turns back at walls or edges. Every frame, each player is pushed back so no one
 * passes 20 units left of the boss. Damage styles set a hit flag or count shots. On a non-client,
 * Start spawns networked HP and image GUIs, and animation ends drive recovery into Idle before
 * being forwarded to event objects and the current action.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

public class scorpionboss : EnemyLite
{
    /// <summary>
    /// Filled once in Start and read every frame by clampplayer; null entries are skipped there.
    /// </summary>
    private PlayerData[] playerdata; 
    public GameObject BossGUIHP;
    public GameObject BossGUIImage;
    public Vector3 BossGUIHPPosition = new Vector3(0, -7, 0);
    public int shotshit = 0;
    /// <summary>
    /// Set by style 1 or 2 hits and cleared on each Idle tick that gets past its guards.
    /// </summary>
    public bool ishit = false;
    protected BossHPGUI bossHPGUI;

    /// <summary>
    /// With the defaults, midground is -450 + (-100 - -450) * 0.5 = -275.
    /// </summary>
    public float battlegroundend = -100;
    public float battlegroundstart = -450;
    private float midground;
    private Player lastencountered;

    public int dmgtype = -1;

    [RPC]
    public override void TakeDamage(int damageSource, float damage, Vector3 sourcePos,
                                    float hitForce, float hitAngle, bool knockedDown = false, float shakeDuration = 0,
                                    int elemType = 0, int styleType = 0, bool applyElementalEffect = false, float stunDuration = 0,
                                    int skillLevel = 0)
    {
            // The base damage handling runs first; the switch below only records the hit style,
            // and any other style value changes nothing here.
            base.TakeDamage(damageSource, damage, sourcePos, hitForce, hitAngle, knockedDown, shakeDuration,
                                  elemType, styleType, applyElementalEffect, stunDuration);
            switch (styleType)
            {
                case 1:
                    ishit = true;

                    break;
                case 2:
                    ishit = true;
                    break;
                case 3:
                    shotshit++;
                 
                    break;
            }
        }



    protected override void Start()
    {
        base.Start();


        playerdata = PlayerManager.GetInstance().GetAllPlayerData();

        isFlipped = true;
        // Negative x scale mirrors the sprite to match isFlipped.
        transform.localScale = new Vector3(-1, transform.localScale.y, transform.localScale.z);

        midground = battlegroundstart + (battlegroundend - battlegroundstart) * .5f;


        // Create Boss GUI
        if (!Network.isClient)
        {
         // Network.Instantiate replicates the GUI objects, so only the non-client side creates
         // them.
         StartCoroutine(CreateBossImageGUI());
         StartCoroutine(CreateBossHPGUI(this));
        }
    }





    protected override void OnAnimationEnd(string label, int frame)
    {
        // Clients skip every animation-driven transition; only the non-client side changes state
        // here.
        if (Network.isClient)
            return;

        // In the Event state, animation ends are swallowed entirely, including the forwarding
        // below.
        if (currentState == "Event")
        {
            Debug.Log("Entered Event");
            return;
        }



        if (HandleDeathAnimation(label))
            return;

        // BeamHold returns before any forwarding, so neither event objects nor the current action
        // see its end.
        if(label == "BeamHold")
        {
            return;
        }


        // LightHitRecover makes the boss hittable again and returns it to Idle; GetUp also goes to
        // Idle, where OnIdleEnter clears the invincibility set during stun recovery.
        if (label == EnemyAnimationLabel.LightHitRecover)
        {        
            Debug.Log("LIGHT RECOVER TRIGGERED");
            Debug.Log("Lightrecover" + label);
            SetInvincible(false);
            SetNextState("Idle");
            isDamaged = false;
        }
        else if (label == EnemyAnimationLabel.GetUp)
        {
            SetNextState("Idle");
        }



        // Forwarding order is eventObj, then each event enemy, then the current action.
        if (eventObj)
        {
            eventObj.OnAnimationEnd(label, gameObject);
        }

        for (int i = 0; i < eventEnemyObjList.Count; i++)
        {
            eventEnemyObjList[i].OnAnimationEnd(label, gameObject);
        }

        if (currentAction)
        {
            currentAction.ActionAnimationEnd(label, frame);
        }

    }

    private void clampplayer()
    {
        // Example: boss at x = -200 gives a limit of -220, so a player at -210 moves to -220 and
        // one at -300 stays put.
        var pos = transform.position.x - 20;
       
        for (int i = 0; i < playerdata.Length; i++)
        {
            if (playerdata[i] == null)
            {
                continue;
            }
            
            if (playerdata[i].playerObject)
            {
                var posplayer = playerdata[i].playerObject.transform.position;

               if (posplayer.x > pos)
                {
                    posplayer.x = pos ;
                }
                // transform.position returns a copy, so the edited vector must be assigned back.
                playerdata[i].playerObject.transform.position = posplayer;


            }
        }
    }

    private void Update()
    {
        // Runs every frame on every peer, with no client check.
        clampplayer();
    }


    bool isleaningleft()
    {
 // True when the boss is in the right half, e.g. x = -200 > -275.
 return  transform.position.x > midground ;
    }

    protected override void OnIdleEnter()
    {
   
            // While flipcoroutine is set, entering Idle skips all resets.
            if (flipcoroutine)
            return;

        if ( currentAction)
        {
            currentAction = null;
        }

            SetInterruptableAttack(true);
            isDamaged = false;
            SetInvincible(false);
            HitAnimationOff = false;
            SetVelocityMove(Vector3.zero);
            PlayAnimation(EnemyAnimationLabel.Idle, true, true);
       
    

    }


    protected override void OnDamagedEnter()
    {
        // The current action is told it was interrupted before it is cleared, so it can react
        // before the reference is dropped.
        motor.canControl = false;


            if (currentAction)
            {
                currentAction.ActionInterrupted();
                currentAction = null;
            }
    }

    protected override void OnIdleExecute()
    {
        if (isDead)
            return;

        // Try to at least finish the intro state first before switching for each round
        // Follow player now
        if (!isSpawned)
        {
            // Idle hands off to Spawn until the boss has spawned.
            SetNextState("Spawn");
            return;
        }        

        if (isEventControlled)
            return;

   

        if (flipcoroutine)
        {
            return;
        }

        ishit = false;


        if (targetPlayer)
        {
            lastencountered = targetPlayer;

            // A delayDT of zero or less means no wait; otherwise DelayBetweenAction seconds must
            // pass since delayDT.
            bool allowDelay = delayDT > 0 ? Time.time - delayDT > DelayBetweenAction : true;
            if (allowDelay)
            {
           
                float distx = Mathf.Abs(targetPlayer.transform.position.x - transform.position.x);
     


                // Example: a target 150 units away gives Chase; at 50 units the boss chases if x >
                // -275 and flees otherwise.
                if(distx > 100)
                {
                    Debug.Log("CHASE");
                    SetNextState("Chase");
                }
                else if (isleaningleft())
                {
                    SetNextState("Chase");

                }
                else              
                {
                    SetNextState("Flee");
                }
            }
        }
        else
        {
            CheckForPlayer();
            if (targetPlayer == null)
            {
                // If no player is found, the last target is restored so the boss keeps tracking
                // it.
                targetPlayer = lastencountered;
                
            }

        }


    }

    protected override void OnFleeEnter()
    {
        noTurning = false;
        PlayAnimation(EnemyAnimationLabel.Flee, true, true);

        if (audioList)
        {
            audioList.PlaySFX(AUDIO_ENUM.AUDIO_RUN);
        }
    }

    protected override void OnFleeExecute()
    {
        if (isDead)
            return;

        if (targetPlayer)
        {
            MoveAwayFromPlayer();
            // Each tick checks range so Flee can switch into an action.
            CheckInRangeForAction();
        }

    }

    protected override void OnFleeExit()
    {
        // Force velocity/motor reset
        SetVelocityMove(Vector3.zero);
        OnMove(0, 0);
        // Resetting fleeState makes the next flee choose its direction afresh.
        fleeState = FleeState.Flee_Null;
        audioList.StopSFX(AUDIO_ENUM.AUDIO_RUN);
    }

    protected virtual void MoveAwayFromPlayer()
    {
        if (targetPlayer)
        {
            float x = 0; float z = 0;

            // Initial Flee flag
            if (fleeState == FleeState.Flee_Null)
            {
                // Player to the right gives x = -1 and Flee_Left; otherwise the boss flees right.
                x = targetPlayer.transform.position.x > transform.position.x ? -1 : 1;
                fleeState = x < 0 ? FleeState.Flee_Left : FleeState.Flee_Right;
            }
            else
            {
                x = fleeState == FleeState.Flee_Left ? -1 : 1;

                RaycastHit hitInfo;
                // A 5-unit ray along the flee direction; an edge or an Obstacle-tagged hit
                // reverses direction.
                bool hitWall = Physics.Raycast(transform.position, new Vector3(x, 0, 0), out hitInfo, 5);
                if (hitWall || hitEdge)
                {
                    if (hitEdge || hitInfo.collider.CompareTag("Obstacle"))
                    {
                        fleeState = fleeState == FleeState.Flee_Left ? FleeState.Flee_Right : FleeState.Flee_Left;
                        x = -x;
                    }
                }
            }

            // z moves toward the player in depth and is zeroed once within closestDistFromTargetZ.
            z = targetPlayer.transform.position.z > transform.position.z ? 1 : -1;

            // only use x axis
            if (Mathf.Abs(targetPlayer.transform.position.z - transform.position.z) < closestDistFromTargetZ)
                z = 0;

            OnMove(x, z);
        }
    }

    protected override void OnStunEnter()
    {
        Debug.Log("Scorpion Stun enter");
        HitAnimationOff = false;
        // Stun timing restarts from zero on each stun entry.
        StunDT = 0;
        SetInvincible(false);
    }

    protected override void OnStunExecute()
    {
        if (isDead)
            return;

        StunDT += Time.deltaTime;
        if (StunDT > StunDuration)
        {
            // Invincible for the GetUp animation once the stun runs out.
            SetInvincible(true);
            StunDT = 0;


                if (audioList)
                {
                    audioList.PlaySFX(AUDIO_ENUM.AUDIO_RECOVER);
                }



            PlayAnimation(EnemyAnimationLabel.GetUp, true, false);
        }
    }

    protected override void OnActionEnter()
    {
        // Lifecycle: Execute on enter, ActionUpdate each tick, ActionTerminated on exit.
        if (currentAction)
            currentAction.Execute();
    }

    protected override void OnActionExecute()
    {
        if (currentAction)
            currentAction.ActionUpdate();
    }

    protected override void OnActionExit()
    {
        if (currentAction)
            currentAction.ActionTerminated();

        // Cleared on exit so later states do not reuse a finished action.
        currentAction = null;
    }


    // *** Boss Health Bar ***
    protected IEnumerator CreateBossHPGUI(EnemyLite enemy)
    {

        // Spawned at BossGUIHPPosition in network group 0; the coroutine ends once the health bar
        // is built.
        GameObject bossUIGO = Network.Instantiate(BossGUIHP,BossGUIHPPosition,Quaternion.identity,0) as GameObject ;
        bossHPGUI = bossUIGO.GetComponent<BossHPGUI>();
        yield return StartCoroutine(bossHPGUI.CreateHealthBar(enemy));


    }
    protected IEnumerator CreateBossImageGUI()
    {
     
    
        GameObject bossUIGO = Network.Instantiate(BossGUIImage, Vector3.zero, Quaternion.identity, 0) as GameObject;
        EffectPlayer fxPlayer = bossUIGO.GetComponent<EffectPlayer>();
        // Play starts in its own coroutine while this one waits for the animation to end.
        StartCoroutine(fxPlayer.DelayedPlayAnimation());
        yield return StartCoroutine(fxPlayer.WaitForAnimationEnd());
    }


}
