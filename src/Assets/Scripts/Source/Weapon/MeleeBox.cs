/*
 * Runs the melee hitbox of its parent Actor: it chooses an attack datablock from input, plays that
 * attack's animation, switches a trigger collider on and off by animation frame, and sends damage
 * to tagged colliders it touches. OnAttack picks a datablock in ProcessDirectAttackInput, and
 * AttackDatablockSetup stores it in preMeleeAttack and restarts the AttackDatablockSetup2
 * coroutine, which waits for a usable actor state before making it currentMeleeAttack. FixedUpdate
 * follows the current animation frame to size the box, shake the camera, pause for hit-stop, apply
 * dashes and reopen re-hits. When an animation label ends, OnAnimationEndRoutine calls
 * OnAttackEnd, which either sets up the queued nextMeleeAttack or finishes the combo with a
 * recovery animation or Reset. Awake must find the Actor before OnEnable registers the animation
 * callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MeleeBox : MonoBehaviour
{
    /// <summary>
    /// The three events are private, so outside code subscribes only through the Add/Remove methods
    /// below, and those ignore null listeners.
    /// </summary>
    public delegate void OnAttackEndHandler(MeleeAttackDatablock datablock);
    private event OnAttackEndHandler OnAttackEndEvent;
    public delegate void OnAttackSetup(MeleeAttackDatablock datablock);
    private event OnAttackSetup OnAttackSetupEvent;
    public delegate void OnHitObjectHandler(Transform objTr);
    private event OnHitObjectHandler OnHitObjectEvent;

    /// <summary>
    /// Optional; every use below checks it for null first.
    /// </summary>
    public ElementEffectControllerBase effectController = null;

    /// <summary>
    /// A collider is a target only if its tag equals one of these strings.
    /// </summary>
    public string[] attackableTypes;
    /// <summary>
    /// Hold window after an attack starts. Example: an attack starts at t=2.0 with minWaitTime 0.5
    /// and ends at 2.3, so OnAttackEnd keeps it in onHoldMeleeAttack for 0.2 s and a press in that
    /// time chains from it.
    /// </summary>
    public float minWaitTime;

    /// <summary>
    /// Transforms already hit by the current attack. It is cleared at each setup and every
    /// hitInterval, so a target is damaged at most once per interval.
    /// </summary>
    private List<Transform> attackedList = new List<Transform>();

    private Actor actor;
    /// <summary>
    /// The actor's own BodyBox object; both trigger handlers skip it so the actor never hits
    /// itself.
    /// </summary>
    private GameObject actorBodybox;

    public MeleeAttackDatablock groundAttackLight;	//normal attack on ground, when pressed Light
    public MeleeAttackDatablock groundAttackHeavy;	//normal attack on ground, when presser Heavy
    public MeleeAttackDatablock groundAttackExtra;	//normal attack on ground, when presser Extra

    public MeleeAttackDatablock airAttackLight;	//in air attack, when presser Light
    public MeleeAttackDatablock airAttackHeavy;	//in air attack, when presser Heavy
    public MeleeAttackDatablock airAttackExtra;	//in air attack, when presser Extra

    public MeleeAttackDatablock runAttackLight;	  //attack when running, when press Light
    public MeleeAttackDatablock runAttackHeavy;	  //attack when running, when press Heavy

    public MeleeAttackDatablock backAttackLight;//backward attack on ground, when pressed Light
    public MeleeAttackDatablock backAttackHeavy;//backward attack on ground, when pressed Heavy

    public MeleeAttackDatablock rollAttackLight;//rolling attack on ground, when pressed Light
    public MeleeAttackDatablock rollAttackHeavy;//rolling attack on ground, when pressed Heavy

    /// <summary>
    /// The attack now running. FixedUpdate and the trigger handlers act only while it is set and
    /// its animation label is playing.
    /// </summary>
    private MeleeAttackDatablock currentMeleeAttack;
    /// <summary>
    /// The follow-up queued by input during an attack; OnAttackEnd sets it up when the current
    /// attack's animation ends.
    /// </summary>
    private MeleeAttackDatablock nextMeleeAttack;
    /// <summary>
    /// A finished attack still inside its minWaitTime window; a press during the window chains
    /// straight from it.
    /// </summary>
    private MeleeAttackDatablock onHoldMeleeAttack;
    // the back attacks' own next attacks: a back attack within a combo takes the combo's
    private MeleeAttackDatablock[] backAttackNext;

    /// <summary>
    /// Datablock waiting in the AttackDatablockSetup2 coroutine; it becomes currentMeleeAttack only
    /// once that coroutine gets past its waits.
    /// </summary>
    private MeleeAttackDatablock preMeleeAttack;

    /// <summary>
    /// Label played after the last attack of a combo; when it ends, OnAnimationEndRoutine clears
    /// attacking and restores gravity.
    /// </summary>
    private string recoveryAnimation;
    /// <summary>
    /// True when the chain began in the air; this stops FixedUpdate's stayInAir step from switching
    /// gravity off.
    /// </summary>
    private bool isAirCombo;
    private bool isAttacking;
    private bool isLanding; //the attack box has hit, waiting for animation to end	
    private bool hasHit;
    private bool comboHasEnded;

    /// <summary>
    /// Countdown to the next re-hit, reloaded from the datablock's hitInterval.
    /// </summary>
    private float hitInterval;
    private float attackStartTime;
    private ElementType element;
    private string preElementName = string.Empty;
    private float preventLandTime;

    /// <summary>
    /// Hit-stop deadline; FixedUpdate keeps the movie clip paused until Time.time passes it.
    /// </summary>
    private float endFreezeTime;
    private ComboCounter comboCounter;

    //*** MonoBehaviour function */
    void Awake()
    {
        //specific code to reset weapon rotation (if it's parented to character does not work)
        this.transform.rotation = Quaternion.identity;
        // Requires this box to be a direct child of an Actor that has a BodyBox in its children;
        // otherwise the following lines throw.
        actor = this.transform.parent.GetComponent<Actor>();
        actorBodybox = actor.GetComponentInChildren<BodyBox>().gameObject;
        // Saves the back attacks' own follow-ups, in the order light-light, light-heavy,
        // heavy-light, heavy-heavy. A back attack used inside a combo overwrites these fields, and
        // ProcessDirectAttackInput restores them from this array when a new combo opens with a
        // back attack.
        if (backAttackLight && backAttackHeavy)
            backAttackNext = new MeleeAttackDatablock[] { backAttackLight.nextAttackLight, backAttackLight.nextAttackHeavy, backAttackHeavy.nextAttackLight, backAttackHeavy.nextAttackHeavy };
        if (effectController != null)
            effectController.SetTarget(actor.swfAnimation.transform);
    }

    void OnEnable()
    {
        // Label-end and frame-enter callbacks drive attack endings and frame-timed audio.
        // OnDisable removes them, so a disabled box gets no calls.
        actor.swfAnimation.AddOnLabelEndListener(OnAnimationEnd);
        actor.swfAnimation.AddOnFrameEnterListener(OnFrameEnter);
    }

    void OnDisable()
    {
        actor.swfAnimation.RemoveOnLabelEndListener(OnAnimationEnd);
        actor.swfAnimation.RemoveOnFrameEnterListener(OnFrameEnter);
    }

    public void AddOnHitListener(OnHitObjectHandler listener)
    {
        if (listener != null) OnHitObjectEvent += listener;
    }

    public void RemoveOnHitListener(OnHitObjectHandler listener)
    {
        if (listener != null) OnHitObjectEvent -= listener;
    }

    public void AddOnAttackSetupListener(OnAttackSetup listener)
    {
        if (listener != null) OnAttackSetupEvent += listener;
    }

    public void RemoveOnAttackSetupListener(OnAttackSetup listener)
    {
        if (listener != null) OnAttackSetupEvent -= listener;
    }

    public void AddOnAttackEndListener(OnAttackEndHandler listener)
    {
        if (listener != null) OnAttackEndEvent += listener;
    }

    public void RemoveOnAttackEndListener(OnAttackEndHandler listener)
    {
        if (listener != null) OnAttackEndEvent -= listener;
    }

    /// <summary>
    /// Sets up the effect controller for the element, passing a fixed 5 with it.
    /// </summary>
    public void SetupElementEffect(ElementType type)
    {
        if (effectController != null)
            effectController.InitElement(type, 5);
    }

    //setting for element on Melee is set during attack setup
    public void SetElement(ElementType type)
    {
        element = type;
    }

    public ElementType GetElement()
    {
        return element;
    }

    public void SetPreElementName(string name)
    {
        preElementName = name;
    }

    public Actor GetActor()
    {
        return actor;
    }

    /// <summary>
    /// Stops the current attack at once. The end event and the extendAttack's End run only when
    /// there is both a listener and a current attack. After that, the collider, queued attacks,
    /// recovery label and combo flag are all cleared.
    /// </summary>
    public void Reset()
    {
        if (OnAttackEndEvent != null && currentMeleeAttack != null)
        {
            OnAttackEndEvent(currentMeleeAttack);
            if (currentMeleeAttack.extendAttack != null)
                currentMeleeAttack.extendAttack.End();
        }

        // Together with the zero scale below, this keeps the hitbox from touching anything until
        // the next setup sizes it.
        this.GetComponent<Collider>().enabled = false;

        currentMeleeAttack = null;
        nextMeleeAttack = null;
        recoveryAnimation = null;

        isAttacking = false;
        // Clearing this makes EndOfCombo return false until a new press finds no follow-up.
        comboHasEnded = false;

        this.transform.localScale = Vector3.zero;

        if (effectController != null)
            effectController.Dismount();

        // The element effect is cancelled only when the actor is about to enter the Damaged state;
        // in other cases it is only dismounted.
        if (actor.nextState == "Damaged" && effectController)
            effectController.CancelEffect();

        // Undoes the motor lock taken for disableDashForceReset attacks and any pause left by
        // hit-stop.
        if (actor.IsMotorControlDisabled())
            actor.SetDisableMotorControl(false);

        if (actor.swfAnimation.movieClip.IsPaused())
            actor.swfAnimation.movieClip.Resume();
    }

    void FixedUpdate()
    {
        // With no attack, or once the animation has moved to another label, only an expired
        // hit-stop pause is released and no frame logic runs.
        if (!currentMeleeAttack || currentMeleeAttack.animationName != actor.swfAnimation.GetCurrentLabel())
        {
            if (endFreezeTime < Time.time && actor.swfAnimation.movieClip.IsPaused())
                actor.swfAnimation.movieClip.Resume();

            return;
        }

        // Frame events form an else-if chain, so at most one of start, shake and end acts per
        // step. The start frame enables and sizes the box once. A start frame of 0 means
        // AttackDatablockSetup2 already did this.
        if (currentMeleeAttack.attackStartFrame != 0 && actor.swfAnimation.GetCurrentFrame() == currentMeleeAttack.attackStartFrame && !this.GetComponent<Collider>().enabled)
        {
            this.GetComponent<Collider>().enabled = true;
            this.transform.localScale = currentMeleeAttack.size;
            hitInterval = currentMeleeAttack.hitInterval;
        }
        else if (currentMeleeAttack.attackShakeFrame != 0 && actor.swfAnimation.GetCurrentFrame() == currentMeleeAttack.attackShakeFrame)
        {
            // Sends the shake RPC to all peers through the camera's NetworkView with a fixed
            // magnitude and duration.
            if (currentMeleeAttack.allowCameraShake)
                actor.GetCamera().GetComponent<NetworkView>().RPC("NetworkCameraShake", RPCMode.All, new Vector3(3, 3, 3), 0.5f);
        }
        else if (currentMeleeAttack.attackEndFrame != 0 && actor.swfAnimation.GetCurrentFrame() == currentMeleeAttack.attackEndFrame && this.GetComponent<Collider>().enabled)
        {
            this.GetComponent<Collider>().enabled = false;
        }

        // During hit-stop the clip is paused and the method returns early, so dashes, gravity
        // changes and the re-hit countdown all wait until the freeze ends.
        if (endFreezeTime > Time.time)
        {
            if (!actor.swfAnimation.movieClip.IsPaused())
                actor.swfAnimation.movieClip.Pause();

            return;
        }
        else if (actor.swfAnimation.movieClip.IsPaused())
            actor.swfAnimation.movieClip.Resume();

        // Steerable attacks take speed from the first dash setting, so dashSetting needs at least
        // one entry. Example: dashForce 300 and fixedDeltaTime 0.02 give 6, scaled by each axis of
        // the pressed direction.
        if (currentMeleeAttack.enableMovementControl)
        {
            Player player = actor.GetComponent<Player>();
            if (player != null)
            {
                Vector2 dir = player.GetDirectionKeyPressed();
                float speed = currentMeleeAttack.dashSetting[0].dashForce * Time.fixedDeltaTime;
                player.GetActorMotor().inputMoveDirection.x = dir.x * speed;
                player.GetActorMotor().inputMoveDirection.z = dir.y * speed;
            }
        }
        else
        {
            // Otherwise each dash window that covers the current frame and has non-zero force
            // bounces the actor, with the angle negated when the actor is flipped.
            foreach (DashSetting dash in currentMeleeAttack.dashSetting)
            {
                if (dash.dashStart <= actor.swfAnimation.GetCurrentFrame() && actor.swfAnimation.GetCurrentFrame() <= dash.dashEnd && dash.dashForce != 0)
                {
                    int flip = actor.IsFlipped() ? -1 : 1;
                    actor.Bounce(dash.dashAngle * flip, dash.dashForce);
                }
            }
        }

        // stayInAir switches gravity off once a ground-started attack begins to fall. OnAttackEnd
        // and the recovery path switch it back on.
        if (currentMeleeAttack.stayInAir && !isAirCombo && actor.GetGravityState() && actor.IsFalling())
        {
            actor.SetGravity(false);
        }

        // While the box is active, every hitInterval seconds attackedList is emptied so targets
        // still inside can be hit again through OnTriggerStay. Example: 0.25 allows up to four
        // hits a second on one target.
        if (this.GetComponent<Collider>().enabled && currentMeleeAttack.hitInterval > 0)
        {
            hitInterval -= Time.fixedDeltaTime;
            if (hitInterval <= 0)
            {
                attackedList.Clear();
                hitInterval = currentMeleeAttack.hitInterval;
            }
        }
    }

    /// <summary>
    /// Plays the attack's sound when its audioStartFrame is entered, and only for the current
    /// attack's own label.
    /// </summary>
    void OnFrameEnter(string label, int frame)
    {
        if (!currentMeleeAttack)
            return;

        if (currentMeleeAttack.animationName != label)
            return;

        if (currentMeleeAttack.sfxList.Length > 0 && currentMeleeAttack.audioStartFrame == frame)
        {
            // No sound is played while the root's first MeshRenderer is not visible to any camera.
            MeshRenderer meshRender = transform.root.GetComponentInChildren<MeshRenderer>();
            if (!meshRender.GetComponent<Renderer>().isVisible) { return; }

            // rand picks from sfxList. rand2 stays -1 when sfxList2 is empty, which tells the
            // receivers to skip the second clip.
            int rand = 0;
            if (currentMeleeAttack.sfxList.Length > 1)
                rand = Random.Range(0, currentMeleeAttack.sfxList.Length);

            int rand2 = -1;
            if (currentMeleeAttack.sfxList2.Length > 0)
                rand2 = Random.Range(0, currentMeleeAttack.sfxList2.Length);

            // The sound is placed at the camera's position but moved to this box's x.
            Vector3 soundPosition = actor.GetCamera().transform.position;
            soundPosition.x = transform.position.x;

            // Only the server picks the random indices and broadcasts them, so every peer plays
            // the same clips.
            if (Network.isServer)
                this.GetComponent<NetworkView>().RPC("NetworkPlayAudio", RPCMode.All, ((Object)currentMeleeAttack).name, rand, rand2, soundPosition);
        }
    }

    /// <summary>
    /// Finds the datablock by name. It uses the current attack if the names match, otherwise a
    /// child transform of that name carrying a MeleeAttackDatablock. If neither is found, nothing
    /// plays.
    /// </summary>
    [RPC]
    protected void NetworkPlayAudio(string name, int id, int id2, Vector3 pos)
    {
        if (currentMeleeAttack && ((Object)currentMeleeAttack).name == name)
        {
            SoundManager.PlayAudio(currentMeleeAttack.sfxList[id], pos);
            if (id2 >= 0)
                SoundManager.PlayAudio(currentMeleeAttack.sfxList2[id2], pos);
        }
        else
        {
            Transform t = transform.Find(name);
            if (t)
            {
                MeleeAttackDatablock tmp = t.GetComponent<MeleeAttackDatablock>();
                if (tmp)
                {
                    SoundManager.PlayAudio(tmp.sfxList[id], pos);
                    if (id2 >= 0)
                        SoundManager.PlayAudio(tmp.sfxList2[id2], pos);
                }
            }
        }
    }

    void OnAnimationEnd(string label, int frame)
    {
        // Runs as a coroutine so that holdTillLand can wait across frames before ending the
        // attack.
        StartCoroutine(OnAnimationEndRoutine(label, frame));
    }

    IEnumerator OnAnimationEndRoutine(string label, int frame)
    {
        // Any label end finishes an active bounce.
        if (actor.IsBouncing())
            actor.BounceDone();

        if (currentMeleeAttack)
        {
            // Kept in a local because currentMeleeAttack can change while the routine waits for
            // landing.
            MeleeAttackDatablock tempDatablock = currentMeleeAttack;

            if (tempDatablock.holdTillLand)
                while (!actor.IsGrounded())
                    yield return new WaitForEndOfFrame();

            // The attack's own label, or its "_Land" variant, ending leads to the normal end and
            // combo path.
            if (label == tempDatablock.animationName || label == tempDatablock.animationName + "_Land")
            {
                StartCoroutine(OnAttackEnd(label));
            }
            else if (isAttacking && actor.GetAnimation().CheckHasEnded(tempDatablock.animationName))
            {
                Reset();
            }
            else if (isLanding && label == tempDatablock.GetComponent<Animation>() + "_Land")
            {
                isLanding = false;
            }
        }
        else if (label == recoveryAnimation)
        {
            recoveryAnimation = null;
            isAttacking = false;
            actor.SetGravity(true);
        }
    }

    /// <summary>
    /// Called by the Invoke timer set in OnAttackEnd when the hold window runs out.
    /// </summary>
    void RemoveOnHoldAttack()
    {
        onHoldMeleeAttack = null;
    }

    /// <summary>
    /// Contains no yield before its end, so StartCoroutine runs it to completion at once. It does
    /// the end-of-attack work first and then either chains the queued attack or finishes.
    /// </summary>
    IEnumerator OnAttackEnd(string label)
    {
        // The effect is stopped only when element is not the enum's zero value.
        if (effectController != null && element != 0)
            effectController.StopEffect();        

        if (currentMeleeAttack)
        {
            // Movement is locked as such an attack ends. AttackDatablockPostSetup, started during
            // setup, unlocks it for datablocks with the same flag.
            if (currentMeleeAttack.overrideMovementLock)
                actor.SetDisableMove(true);
            // Releases the motor lock that AttackDatablockSetup2 took for this flag.
            if (currentMeleeAttack.disableDashForceReset)
                actor.SetDisableMotorControl(false);

            if (OnAttackEndEvent != null)
                OnAttackEndEvent(currentMeleeAttack);
        }

        if (nextMeleeAttack)
        {
            // This reads currentMeleeAttack without a null check, so a queued attack assumes a
            // current one.
            if (currentMeleeAttack.stayInAir)
                actor.SetGravity(true);
            AttackDatablockSetup(nextMeleeAttack);
            nextMeleeAttack = null;
        }
        else
        {
            // Example: attackStartTime 2.0, minWaitTime 0.5 and Time.time 2.3 schedule
            // RemoveOnHoldAttack after 0.2 s. Cancelling first leaves only one timer pending.
            if (attackStartTime + minWaitTime > Time.time)
            {
                CancelInvoke("RemoveOnHoldAttack");
                Invoke("RemoveOnHoldAttack", attackStartTime + minWaitTime - Time.time);
                onHoldMeleeAttack = currentMeleeAttack;
            }

            if (currentMeleeAttack)
                recoveryAnimation = currentMeleeAttack.recoveryAnimation;

            // Finishing the combo: box off, current cleared, gravity on. The recovery label is
            // played if there is one and the actor is grounded; otherwise Reset runs.
            this.gameObject.GetComponent<Collider>().enabled = false;
            currentMeleeAttack = null;
            actor.SetGravity(true);

            if (recoveryAnimation != string.Empty && actor.IsGrounded())
            {
                actor.PlayAnimation(recoveryAnimation);
            }
            else
                Reset();
        }
        yield break;
    }

    /// <summary>
    /// Landing callback. Within 0.1 s of the attack's start, or with no attack, it does nothing.
    /// </summary>
    public void OnLand()
    {
        if (attackStartTime + 0.1f > Time.time)
        {
            return;
        }

        if (currentMeleeAttack == null) return;

        if (currentMeleeAttack.allowCameraShake)
            actor.GetCamera().GetComponent<NetworkView>().RPC("NetworkCameraShake", RPCMode.All, new Vector3(3, 3, 3), 0.5f);

        //if land animation present, stop the old animation and play  the landing animation on top	
        if (actor.swfAnimation.GetAnimationData(currentMeleeAttack.animationName + "_Land") != null)
            isLanding = actor.swfAnimation.PlayAnimation(currentMeleeAttack.animationName + "_Land", false, true, false);

        if (effectController != null)
            effectController.PlayEffect(element, currentMeleeAttack.animationName, preElementName, "_Land");
    }

    /// <summary>
    /// Each tag match not yet in attackedList is hit once. Damage is built from the current
    /// datablock, listeners are told, the combo counter and hit-stop are updated, the hit effect
    /// plays unless the target blocks, and TakeDamage is sent to the collider.
    /// </summary>
    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject == actorBodybox) return;

        foreach (string attackableType in attackableTypes)
        {
            if (collider.CompareTag(attackableType))
            {
                // If attackableTypes lists a tag twice, this check stops the same collider from
                // being hit twice in one call.
                if (attackedList.Contains(collider.transform))
                    continue;

                //damage will be sent from here               
                DamageData damagePack = new DamageData(transform.parent.transform.position,
                                                       currentMeleeAttack.damage, currentMeleeAttack.hitForce, currentMeleeAttack.hitAngle,
                                                       currentMeleeAttack.KnockedDown,
                                                       currentMeleeAttack.ShakeDuration, currentMeleeAttack.StunDuration,
                                                       element, currentMeleeAttack.attackStyle,
                                                       false, 0);

                if (OnHitObjectEvent != null) OnHitObjectEvent(collider.transform);

                hasHit = true;

                Player player = transform.parent.GetComponent<Player>();
                // The combo counter only advances when one was given through AssignComboCounter.
                // This line needs the hit collider to carry a BodyBox and this box's parent to
                // have a Player.
                if (comboCounter && !collider.transform.GetComponent<BodyBox>().actor.isDead)
                    player.UpdateComboCounter();

                // Hit-stop is set only when no freeze is running, so more hits do not extend it.
                // Example: endDelayDuration 0.1 and a hit at t=5.0 freeze until 5.1, and a second
                // hit at 5.05 leaves that unchanged.
                if (endFreezeTime < Time.time)
                    endFreezeTime = Time.time + currentMeleeAttack.endDelayDuration;

                // Blocking is read from the collider's parent Actor. It only suppresses the hit
                // effect; the damage is still sent.
                bool isBlocking = false;
                Transform collParent = collider.transform.parent;
                if (collParent != null)
                {
                    Actor collActor = collParent.GetComponent<Actor>();
                    if (collActor != null)
                        isBlocking = collActor.IsBlocking();
                }

                //hit impact effect                
                if (!isBlocking && effectController != null && element != 0)
                    effectController.PlayHitEffect(element, collider.transform);

                // The attacking player's id is added to the damage so the receiver can tell who
                // dealt it.
                if (actor.CompareTag("Player"))
                {
                    Player pl = actor.gameObject.GetComponent<Player>();
                    if (pl)
                        damagePack.playerID = pl.GetPlayerID();
                }

                // SendMessage calls TakeDamage on every script of the collider's GameObject that
                // has it.
                collider.SendMessage("TakeDamage", damagePack);
                attackedList.Add(collider.transform);
            }
        }
    }

    /// <summary>
    /// Repeats hits on targets that stay inside, only for attacks with a positive hitInterval, and
    /// it relies on FixedUpdate clearing attackedList. Unlike OnTriggerEnter it adds no combo
    /// count, hit-stop or block check.
    /// </summary>
    void OnTriggerStay(Collider collider)
    {
        if (currentMeleeAttack.hitInterval <= 0)
            return;

        if (collider.gameObject == actorBodybox) return;

        foreach (string attackableType in attackableTypes)
        {
            if (collider.CompareTag(attackableType))
            {
                if (attackedList.Contains(collider.transform))
                    continue;

                //damage will be sent from here               
                DamageData damagePack = new DamageData(transform.parent.transform.position,
                                                       currentMeleeAttack.damage, currentMeleeAttack.hitForce, currentMeleeAttack.hitAngle,
                                                       currentMeleeAttack.KnockedDown,
                                                       currentMeleeAttack.ShakeDuration, currentMeleeAttack.StunDuration,
                                                       element, currentMeleeAttack.attackStyle,
                                                       false, 0);

                if (OnHitObjectEvent != null) OnHitObjectEvent(collider.transform);

                hasHit = true;

                //hit impact effect                
                if (effectController != null && element != 0)
                    effectController.PlayHitEffect(element, collider.transform);

                if (actor.CompareTag("Player"))
                {
                    Player pl = actor.gameObject.GetComponent<Player>();
                    if (pl)
                        damagePack.playerID = pl.GetPlayerID();
                }

                collider.SendMessage("TakeDamage", damagePack);
                attackedList.Add(collider.transform);
            }
        }
    }

    /// <summary>
    /// Returns the first collider whose matching tag is not yet in attackedList, or null. A
    /// collider already hit moves the search on to the next collider.
    /// </summary>
    Collider GetValidTarget(Collider[] colliders)
    {
        foreach (Collider collider in colliders)
        {
            foreach (string attackableType in attackableTypes)
            {
                if (collider.CompareTag(attackableType))
                {
                    if (!attackedList.Contains(collider.transform))
                        return collider;
                    else break;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Entry point for starting an attack. It asks for the MeleeAttack state unless the actor is in
    /// Action, then restarts the setup coroutine by name. Only one setup is pending at a time, and
    /// a later call replaces the datablock it will use.
    /// </summary>
    public void AttackDatablockSetup(MeleeAttackDatablock datablock)
    {
        if (datablock == null) return;

        // Flipping stays locked until the attack's animation starts, or until the setup is
        // abandoned.
        if (datablock.fixedDirection)
            actor.disableFlip = true;

        if (actor.currentState != "Action")
            actor.SetNextState("MeleeAttack");

        preMeleeAttack = datablock;

        StopCoroutine("AttackDatablockSetup2");
        StartCoroutine("AttackDatablockSetup2");
    }

    IEnumerator AttackDatablockSetup2()
    {
        //wait till is in the right state to attack
        while (actor.currentState != "MeleeAttack" && actor.currentState != "Action")
        {
            if (actor.nextState != "MeleeAttack" && actor.nextState != "Action")
            {
                actor.disableFlip = false;
                yield break;
            }

            yield return new WaitForEndOfFrame();
        }

        //wait till is grounded for the attack that need to be grounded
        while (preMeleeAttack.grounded && !actor.IsGrounded() && !isLanding)
        {
            yield return new WaitForEndOfFrame();
        }

        //force stop setting up this attack if get hit during above yield
        if (actor.GetAnimation().GetCurrentLabel() == "Damage" || actor.GetAnimation().GetNextLabel() == "Damage" ||
           actor.GetAnimation().GetCurrentLabel() == "HeavyDamage" || actor.GetAnimation().GetNextLabel() == "HeavyDamage" ||
           actor.currentState == "Damaged")
        {
            if (actor.currentState != "Action")
                yield break;
        }

        // From here the attack is live, and any follow-up queued for the previous one is dropped.
        currentMeleeAttack = preMeleeAttack;
        if (nextMeleeAttack != null)
            nextMeleeAttack = null;

        // The box is switched off first so that a start frame of 0 switches it on fresh; otherwise
        // FixedUpdate turns it on at the start frame.
        if (this.GetComponent<Collider>().enabled)
            this.GetComponent<Collider>().enabled = false;

        //enable collider right away if attackStartFrame = 0
        if (preMeleeAttack.attackStartFrame == 0)
        {
            this.GetComponent<Collider>().enabled = true;
        }

        // Per-attack state is reset. attackStartTime is the base for OnLand's 0.1 s guard and the
        // minWaitTime hold window.
        isAttacking = true;
        attackStartTime = Time.time;
        attackedList.Clear();
        hasHit = false;

        // The motor lock lasts until OnAttackEnd or Reset releases it.
        if (currentMeleeAttack.disableDashForceReset)
            actor.SetDisableMotorControl(true);

        if (OnAttackSetupEvent != null)
            OnAttackSetupEvent(currentMeleeAttack);

        this.transform.localPosition = currentMeleeAttack.offset;

        //don't change the scale of the collider if attack start frame is not 0
        //so it won't overwrite when getting hit
        if (preMeleeAttack.attackStartFrame == 0)
            this.transform.localScale = currentMeleeAttack.size;

        hitInterval = currentMeleeAttack.hitInterval;

        // In the air, an attack without a fixed direction turns the actor around when the pressed
        // horizontal input points away from its facing.
        bool flipActor = currentMeleeAttack.flipActor;
        if (!actor.IsGrounded() && !currentMeleeAttack.fixedDirection) // according other actor, weapon is set to be always facing the enemy (in air attack)
        {
            if ((actor.IsFlipped() && actor.GetActorInputState(ActorInputEnum.Input_Right)) ||
                (!actor.IsFlipped() && actor.GetActorInputState(ActorInputEnum.Input_Left)))
            {
                flipActor = true;
            }
        }

        actor.PlayAnimation(currentMeleeAttack.animationName, false, true, true, flipActor);

        // Waits until the sign of the actor's x scale changes, so the effect and extend-attack
        // steps below run after the flip is in place.
        if (flipActor)
        {
            float lastScaleX = actor.transform.localScale.x;
            while (((lastScaleX < 0) == (actor.transform.localScale.x < 0)))
            {
                yield return new WaitForEndOfFrame();
            }
        }

        //spawn charge/status/ready to fire effect on the weapon trail
        //fire line slash effect delayed to limit duration timedifferent to melee animation
        float duration = 0f;
        if (effectController != null && currentMeleeAttack != null)
        {
            // This duration is passed to the extend attack's Execute below.
            duration = effectController.GetAnimationDuration(element, preElementName + currentMeleeAttack.animationName);
            effectController.PlayEffect(element, currentMeleeAttack.animationName, preElementName,
                                        string.Empty, currentMeleeAttack.mountEffect, currentMeleeAttack.holdEffect,
                                        currentMeleeAttack.cancelableEffect);
        }

        if (currentMeleeAttack != null && currentMeleeAttack.extendAttack != null)
        {
            // The extend attack gets its own damage data: no knockdown, attack style None, and the
            // true flag. charID stays -1 unless the actor is a Player.
            DamageData dData = new DamageData(transform.parent.transform.position,
                                              currentMeleeAttack.damage, currentMeleeAttack.hitForce, currentMeleeAttack.hitAngle,
                                              false,
                                              currentMeleeAttack.ShakeDuration, currentMeleeAttack.StunDuration,
                                              element, AttackStyleType.None,
                                              true, 0);
            int charID = -1;
            if (actor.CompareTag("Player"))
            {
                Player pl = actor.gameObject.GetComponent<Player>();
                if (pl)
                {
                    dData.playerID = pl.GetPlayerID();
                    charID = pl.GetCharID();
                }
            }

            currentMeleeAttack.extendAttack.Execute(this, dData, charID, duration);
        }

        // Once the animation has been started, a fixed-direction attack frees flipping again.
        if (currentMeleeAttack && currentMeleeAttack.fixedDirection)
        {
            actor.disableFlip = false;
        }

        //reset movement lock after the current attack animation ended
        if (preMeleeAttack.overrideMovementLock)
            StartCoroutine(AttackDatablockPostSetup(preMeleeAttack));
    }

    /// <summary>
    /// Waits until the actor is in MeleeAttack or Action, then unlocks movement for datablocks that
    /// override the movement lock.
    /// </summary>
    public IEnumerator AttackDatablockPostSetup(MeleeAttackDatablock datablock)
    {
        while (actor.GetCurrentState() != "MeleeAttack" && actor.currentState != "Action")
            yield return new WaitForEndOfFrame();

        if (datablock.overrideMovementLock)
            actor.SetDisableMove(false);
    }

    /// <summary>
    /// Reports whether an attack or its recovery is still running.
    /// </summary>
    public bool IsActivate()
    {
        return isAttacking;
    }

    /// <summary>
    /// Per the field comments, attackID 0 is Light, 1 Heavy and 2 Extra; other ids do nothing. Only
    /// presses, where activate is true, have an effect.
    /// </summary>
    public virtual void OnAttack(int attackID, bool activate)
    {
        ProcessDirectAttackInput(attackID, activate);
    }

    void ProcessDirectAttackInput(int attackID, bool activate)
    {
        if (activate)
        {
            // With no attack running and none on hold, a new combo starts. It is chosen by ground
            // or air, then Run/Dash, then Roll, then a backward press, then plain ground. Only the
            // ground and air sets answer id 2.
            if (!currentMeleeAttack && !onHoldMeleeAttack)
            {
                isAirCombo = !actor.IsGrounded();
                if (actor.IsGrounded())
                {
                    if (actor.GetCurrentState() == "Run" || actor.GetCurrentState() == "Dash")
                    {
                        switch (attackID)
                        {
                            case 0:
                                if (!CheckMoveRequirement(runAttackLight))
                                    return;
                                AttackDatablockSetup(runAttackLight); break;
                            case 1:
                                if (!CheckMoveRequirement(runAttackHeavy))
                                    return;
                                AttackDatablockSetup(runAttackHeavy); break;
                        }
                    }
                    else if (actor.GetCurrentState() == "Roll")
                    {
                        switch (attackID)
                        {
                            case 0:
                                if (!CheckMoveRequirement(rollAttackLight))
                                    return;
                                AttackDatablockSetup(rollAttackLight); break;
                            case 1:
                                if (!CheckMoveRequirement(rollAttackHeavy))
                                    return;
                                AttackDatablockSetup(rollAttackHeavy); break;
                        }
                    }
                    else if ((actor.IsFlipped() && actor.GetActorInputState(ActorInputEnum.Input_Right)) ||
                             (!actor.IsFlipped() && actor.GetActorInputState(ActorInputEnum.Input_Left)))
                    {
                        // Puts back the back attacks' original follow-ups, since an earlier
                        // in-combo back attack may have replaced them.
                        if (backAttackNext != null)
                        {
                            backAttackLight.nextAttackLight = backAttackNext[0];
                            backAttackLight.nextAttackHeavy = backAttackNext[1];
                            backAttackHeavy.nextAttackLight = backAttackNext[2];
                            backAttackHeavy.nextAttackHeavy = backAttackNext[3];
                        }
                        switch (attackID)
                        {
                            case 0:
                                //CheckMoveRequirement not needed, no energy consumpsion for basic attack
                                Debug.Log("BACK attack light");
                                AttackDatablockSetup(backAttackLight); break;
                            case 1:
                                //CheckMoveRequirement not needed, no energy consumpsion for basic attack
                                Debug.Log("BACK attack heavy");
                                AttackDatablockSetup(backAttackHeavy); break;
                        }
                    }
                    else
                    {
                        switch (attackID)
                        {
                            case 0:
                                if (!CheckMoveRequirement(groundAttackLight))
                                    return;
                                AttackDatablockSetup(groundAttackLight); break;
                            case 1:
                                if (!CheckMoveRequirement(groundAttackHeavy))
                                    return;
                                AttackDatablockSetup(groundAttackHeavy); break;
                            case 2:
                                if (!CheckMoveRequirement(groundAttackExtra))
                                    return;
                                AttackDatablockSetup(groundAttackExtra); break;
                        }
                    }
                }
                else
                {
                    switch (attackID)
                    {
                        case 0:
                            // An empty air slot is skipped. Otherwise gravity is switched off for
                            // the attack unless its datablock overrides the gravity lock.
                            if (airAttackLight == null) break;
                            if (!CheckMoveRequirement(airAttackLight))
                                return;
                            if (!airAttackLight.overrideGravityLock)
                                actor.SetGravity(false);
                            AttackDatablockSetup(airAttackLight); break;
                        case 1:
                            if (airAttackHeavy == null) break;
                            if (!CheckMoveRequirement(airAttackHeavy))
                                return;
                            if (!airAttackHeavy.overrideGravityLock)
                                actor.SetGravity(false);
                            AttackDatablockSetup(airAttackHeavy); break;
                        case 2:
                            if (airAttackExtra == null) break;
                            if (!CheckMoveRequirement(airAttackExtra))
                                return;
                            if (!airAttackExtra.overrideGravityLock)
                                actor.SetGravity(false);
                            AttackDatablockSetup(airAttackExtra); break;
                    }
                }
            }
            else
            {
                // A backward press during a grounded attack queues the back attack and gives it
                // the current attack's follow-ups, so the combo goes on after it.
                if (currentMeleeAttack && actor.IsGrounded())
                {
                    if ((actor.IsFlipped() && actor.GetActorInputState(ActorInputEnum.Input_Right)) ||
                        (!actor.IsFlipped() && actor.GetActorInputState(ActorInputEnum.Input_Left)))
                    {
                        switch (attackID)
                        {
                            case 0:
                                backAttackLight.nextAttackLight = currentMeleeAttack.nextAttackLight;
                                backAttackLight.nextAttackHeavy = currentMeleeAttack.nextAttackHeavy;
                                nextMeleeAttack = backAttackLight; break;
                            case 1:
                                backAttackHeavy.nextAttackLight = currentMeleeAttack.nextAttackLight;
                                backAttackHeavy.nextAttackHeavy = currentMeleeAttack.nextAttackHeavy;
                                nextMeleeAttack = backAttackHeavy; break;
                        }

                        if (nextMeleeAttack != null)
                            return;
                    }
                }

                // Within the hold window the follow-up comes from the held attack and is set up at
                // once; a null follow-up makes AttackDatablockSetup return with nothing started.
                if (onHoldMeleeAttack)
                {
                    switch (attackID)
                    {
                        case 0: nextMeleeAttack = onHoldMeleeAttack.nextAttackLight; break;
                        case 1: nextMeleeAttack = onHoldMeleeAttack.nextAttackHeavy; break;
                    }
                    CancelInvoke("RemoveOnHoldAttack");
                    RemoveOnHoldAttack();
                    AttackDatablockSetup(nextMeleeAttack);
                    nextMeleeAttack = null;
                }
                else
                {
                    // Otherwise the current attack's follow-up is queued for OnAttackEnd to start
                    // when the animation ends.
                    switch (attackID)
                    {
                        case 0:
                            if (!CheckMoveRequirement(currentMeleeAttack.nextAttackLight))
                                return;
                            nextMeleeAttack = currentMeleeAttack.nextAttackLight;
                            break;
                        case 1:
                            if (!CheckMoveRequirement(currentMeleeAttack.nextAttackHeavy))
                                return;
                            nextMeleeAttack = currentMeleeAttack.nextAttackHeavy;
                            break;
                    }
                }

                // With no follow-up the combo is marked ended, and EndOfCombo reports it once
                // isAttacking goes false.
                if (nextMeleeAttack == null)
                    comboHasEnded = true;
                else
                    comboHasEnded = false;
            }
        }
    }

    /// <summary>
    /// Returns true for every datablock, null included, so no attack is refused here.
    /// </summary>
    private bool CheckMoveRequirement(MeleeAttackDatablock attacktype)
    {
        return true; //default
    }

    /// <summary>
    /// True only after a press found no follow-up and the attack, along with any recovery, has
    /// finished.
    /// </summary>
    public bool EndOfCombo()
    {
        return comboHasEnded && !isAttacking;
    }

    /// <summary>
    /// Giving a counter here is what lets OnTriggerEnter advance the player's combo count on hits.
    /// </summary>
    public void AssignComboCounter(ComboCounter cc)
    {
        comboCounter = cc;
    }
}
