/*
 * Runs a rideable vehicle actor that players mount through entrance objects. Start sizes a rider
 * slot for each entrance, and Init subscribes the ground detectors after a short delay.
 * PlayerEnter and PlayerExit fill and clear those slots, and slot 0, the driver, is the only one
 * whose input HandleInput accepts. That input becomes joystickDpad, which the Walk state reads to
 * move, turn or stop. The server clamps the ride to the camera view and tilts it to match the
 * ground. TakeDamage drives the low-health flash and the Die state, which throws the driver off.
 * The state names passed to SetNextState match the On…Enter and On…Execute handlers at the end of
 * the class.
 */
using UnityEngine;
using System.Collections;

public class Ride : Actor {
    
    public RideEntrance[] entrances;
    public RaycastDetector[] groundDetectors;
    public AreaDamageTrigger damageTrigger;

    public Vector3[] customDamageTriggerPositions;

    /// <summary>
    /// One slot per entrance at the same index; slot 0 is the driver, and only the driver steers,
    /// attacks, and stops the ride by leaving.
    /// </summary>
    protected Player[] riders;
    /// <summary>
    /// Held direction built from the driver's input, with each axis -1, 0 or 1; x is horizontal,
    /// and y is passed to OnMove as the second axis.
    /// </summary>
    protected Vector2 joystickDpad;
    /// <summary>
    /// Last ground hit point from the first and second ground detector; Vector2.zero means no hit
    /// has been recorded yet.
    /// </summary>
    protected Vector2[] groundPoint = new Vector2[2];
    protected int riderID;
    protected int exp;

    /// <summary>
    /// Chooses between the Walk and Walk_Back animations; input against this facing sends the ride
    /// into Turn.
    /// </summary>
    protected bool isForwardFacing = true;
    /// <summary>
    /// Set when the flash coroutine starts, so TakeDamage stops sending the flash RPC once it is
    /// running on this instance.
    /// </summary>
    protected bool isPlayingLowHealthFlash;

    protected override void Start() {
        // Sized from entrances so a rider's index always matches the entrance they used.
        riders = new Player[entrances.Length];

        base.Start();

        ((NetworkInterpolatedTransform)GetComponent("NetworkInterpolatedTransform")).enabled = !Network.isServer;
        name += (GetComponent<NetworkView>().isMine ? "Local" : "Remote");

        StartCoroutine(Init());

        if (damageTrigger != null) {
            damageTrigger.AddOnHitListener(OnDamageTriggerHit);
        }
    }

    protected void OnDamageTriggerHit(Transform hit, DamageData data) {
        hit.SendMessage("TakeDamage", data, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Waits half a second before listening to the ground detectors and entering Waiting.
    /// </summary>
    protected IEnumerator Init() {
        yield return new WaitForSeconds(0.5f);
        foreach (RaycastDetector rd in groundDetectors) {
            rd.AddDetectionListener(HandleGroundDetection);
        }
        SetNextState("Waiting");
    }

    /// <summary>
    /// Unsubscribes so the detectors stop calling back into this destroyed ride.
    /// </summary>
    protected void OnDestroy() {
        foreach (RaycastDetector rd in groundDetectors) {
            rd.RemoveDetectionListener(HandleGroundDetection);
        }
    }

    protected override void Update() {
        // Clients neither clamp nor run the base update; they follow the server's transform.
        if (!Network.isServer) return;
        // While a driver is aboard and the camera locks players, the ride is pushed back inside
        // the view. For example, a viewport x of 1.2 becomes 1, which puts the ride on the right
        // edge. Only the top edge is clamped in y, so the ride can still leave through the bottom.
        if (riders[0] != null && cam.lockPlayers && !isDead) {
            bool shouldClampPas = false;
            Vector3 clampPos = cam.GetComponent<Camera>().WorldToViewportPoint(transform.position);

            // camera limited for hit
            if (clampPos.x < 0 || clampPos.x > 1) {
                clampPos.x = Mathf.Clamp01(clampPos.x);
                shouldClampPas = true;
            }

            if (clampPos.y > 1) {
                clampPos.y = Mathf.Clamp01(clampPos.y);
                shouldClampPas = true;
            }

            if (shouldClampPas) {
                // The viewport z, the distance from the camera, is kept, so the ride moves only
                // sideways or down and keeps its depth.
                transform.position = cam.GetComponent<Camera>().ViewportToWorldPoint(clampPos);
            }
        }

        base.Update();
    }

    /// <summary>
    /// Rereads the driver's held direction and applies it, so movement goes on after a pause; a
    /// driver must be present.
    /// </summary>
    public void OnResume() {
        joystickDpad = riders[0].GetDirectionKeyPressed();
        OnMove(joystickDpad.x, joystickDpad.y);
    }

    /// <summary>
    /// Records the hit point for the matching detector among the first two; a report from any other
    /// detector changes nothing. When a height has changed, the ride is rolled about z to follow
    /// the line from point 0 to point 1.
    /// </summary>
    protected void HandleGroundDetection(RaycastDetector detector, RaycastHit hitInfo) {
        bool shouldRotate = false;

        for (int i = 0; i < 2; ++i) {
            if (detector == groundDetectors[i]) {
                // The first report for a point, when it is still zero, and height changes of 0.1
                // or less do not rotate the ride. For example, going from y 2.0 to 2.05 keeps the
                // rotation, while going to 2.3 rotates it.
                if (Mathf.Abs(groundPoint[i].y - hitInfo.point.y) > 0.1f && groundPoint[i] != Vector2.zero) {
                    shouldRotate = true;
                }

                groundPoint[i].x = hitInfo.point.x;
                groundPoint[i].y = hitInfo.point.y;
                break;
            }
        }

        if (shouldRotate) {
            float angle = GlobalFunction.Vector2ToAngle(groundPoint[1] - groundPoint[0]) - 90;
            angle = -angle;
            transform.rotation = Quaternion.Euler(0, 0, angle);
        }
    }

    public virtual bool PlayerEnter(RideEntrance rideEntrance, Player rider) {
        // The player must accept the ride first; if they refuse, no slot is changed.
        if (!rider.RideEnter(this)) return false;

        for (int i = 0; i < entrances.Length; ++i) {
            RideEntrance entrance = entrances[i];
            // Stores the rider in the slot of the matching entrance.
            if (entrance == rideEntrance) riders[i] = rider;
        }

        rider.transform.parent = transform;
        rider.transform.position = rideEntrance.transform.position;

        // setup actor
        if (riders[0] != rider) return true;

        joystickDpad = rider.GetDirectionKeyPressed();

        SetNextState("Idle");

        foreach (RaycastDetector rd in groundDetectors) {
            rd.ActivateDetection();
        }

        if (damageTrigger != null) {
            damageTrigger.Activate();
        }

        return true;
    }

    /// <summary>
    /// Finds the player's slot and returns if they are not aboard. It detaches and restores the
    /// rider and turns their entrance back on. If the driver leaves, damage and ground detection
    /// are switched off, movement stops and the ride plays Dismount.
    /// </summary>
    public virtual void PlayerExit(Player p) {
        int entranceID = -1;
        for (int i = 0; i < entrances.Length; ++i) {
            if (p == riders[i]) {
                entranceID = i;
                break;
            }
        }
        if (entranceID == -1) return;

        riders[entranceID].transform.rotation = Quaternion.identity;
        riders[entranceID].transform.parent = null;
        riders[entranceID].RideExit();
        riders[entranceID] = null;

        entrances[entranceID].gameObject.SetActive(true);

        if (entranceID == 0) {
            if (damageTrigger != null) {
                damageTrigger.Deactivate();
            }

            foreach (RaycastDetector rd in groundDetectors) {
                rd.DeactivateDetection();
            }

            joystickDpad = Vector2.zero;
            OnMove(0, 0);
            SetNextState("Dismount");
        }
    }

    /// <summary>
    /// Only driver input is handled. A press sets one axis, Jump makes the driver leave, the attack
    /// keys go to OnAttack with isKeyDown true, and Input_Test deals 10 damage to the ride itself.
    /// </summary>
    public virtual void HandleInput(Player p, ActorInputEnum input, bool btnPressed, ControlType type) {
        if (p != riders[0]) return;

        if (btnPressed) {
            switch (input) {
                case ActorInputEnum.Input_Up:
                    joystickDpad.y = 1;
                    break;

                case ActorInputEnum.Input_Down:
                    joystickDpad.y = -1;
                    break;

                case ActorInputEnum.Input_Left:
                    joystickDpad.x = -1;
                    break;

                case ActorInputEnum.Input_Right:
                    joystickDpad.x = 1;
                    break;

                case ActorInputEnum.Input_Jump:
                    PlayerExit(riders[0]);
                    break;

                case ActorInputEnum.Input_Attack0:
                    OnAttack(riders[0], 0, true);
                    break;

                case ActorInputEnum.Input_Attack1:
                    OnAttack(riders[0], 1, true);
                    break;

                case ActorInputEnum.Input_Test:
                    TakeDamage(-1, 10, transform.position + transform.localScale, 0, 0);
                    break;
            }
        }

        // On release, the axis falls back to the opposite key if it is still held. For example, if
        // Left and Right are both down and Right is released, x becomes -1 rather than 0.
        if (!btnPressed) {
            switch (input) {
                case ActorInputEnum.Input_Up:
                    if (riders[0].GetActorInputState(ActorInputEnum.Input_Down)) {
                        joystickDpad.y = -1;
                    } else {
                        joystickDpad.y = 0;
                    }
                    break;

                case ActorInputEnum.Input_Down:
                    if (riders[0].GetActorInputState(ActorInputEnum.Input_Up)) {
                        joystickDpad.y = 1;
                    } else {
                        joystickDpad.y = 0;
                    }
                    break;

                case ActorInputEnum.Input_Left:
                    if (riders[0].GetActorInputState(ActorInputEnum.Input_Right)) {
                        joystickDpad.x = 1;
                    } else {
                        joystickDpad.x = 0;
                    }
                    break;

                case ActorInputEnum.Input_Right:
                    if (riders[0].GetActorInputState(ActorInputEnum.Input_Left)) {
                        joystickDpad.x = -1;
                    } else {
                        joystickDpad.x = 0;
                    }
                    break;

                case ActorInputEnum.Input_Attack0:                    
                    OnAttack(riders[0], 0, false);
                    break;

                case ActorInputEnum.Input_Attack1:
                    OnAttack(riders[0], 1, false);
                    break;

                case ActorInputEnum.Input_Menu:
                    riders[0].PauseGame();
                    break;
            }
        }
    }

    /// <summary>
    /// Movement is refused while ScreenManager reports that a screen is open.
    /// </summary>
    public override bool OnMoveX(float xAxis) {
        if (ScreenManager.GetInstance().IsInScreen()) return false;
        return base.OnMoveX(xAxis);
    }

    public override bool OnMoveZ(float zAxis) {
        if (ScreenManager.GetInstance().IsInScreen()) return false;
        return base.OnMoveZ(zAxis);
    }

    /// <summary>
    /// While airborne, ground detection is off and the ride is upright, so no tilt is applied in
    /// the air.
    /// </summary>
    protected override void OnFall() {
        foreach (RaycastDetector detector in groundDetectors) {
            detector.DeactivateDetection();
        }

        transform.rotation = Quaternion.identity;
    }

    protected override void OnLand() {
        foreach (RaycastDetector detector in groundDetectors) {
            detector.ActivateDetection();
        }

        transform.rotation = Quaternion.identity;
        // Detection starts again on landing, and the ride rotates again only from fresh ground
        // points.
        SetNextState("Idle");
    }

    [RPC]
    public override void TakeDamage(int damageSource, float damage, Vector3 sourcePos, float hitForce, float hitAngle, bool knockedDown = false,
                                    float shakeDuration = 0.0f, int elemType = 0, int styleType = 0, bool ApplyElementalEffect = false,
                                    float stunDuration = 0.0f, int skillLevel = 0) {
        // Subtracts damage, marks the actor as damaged and records the source; no further value is
        // applied here.
        healthPoint -= damage;
        isDamaged = true;
        _damageSource = damageSource;

        if (healthPoint <= 0) {
            SetNextState("Die");
        } else {
            // Once health is 30 or lower, every client is told to start the flash.
            if (!isPlayingLowHealthFlash && healthPoint <= 30) {
                GetComponent<NetworkView>().RPC("NetworkShowLowHealthFlash", RPCMode.All);
            }

            // Flickers red on every client for each hit that does not kill.
            swfAnimation.GetComponent<NetworkView>().RPC("NetworkSetFlickerColor", RPCMode.All, 1f, 0f, 0f, 1f, 0.1f, 3);
        }
    }

    /// <summary>
    /// Fades to red and back until death, taking healthPoint / 120 seconds for each half. For
    /// example, at 30 health each fade lasts 0.25 s, so the flashing speeds up as health falls.
    /// </summary>
    protected virtual IEnumerator ShowLowHealthFlash() {
        isPlayingLowHealthFlash = true;
        while (!isDead) {
            float fadeDeltaTime = healthPoint / 120;
            yield return StartCoroutine(swfAnimation.SetFadeColor(Color.red, fadeDeltaTime));            
            yield return StartCoroutine(swfAnimation.SetFadeColor(Color.white, fadeDeltaTime));
        }
    }

    [RPC]
    void NetworkShowLowHealthFlash() {
        StartCoroutine(ShowLowHealthFlash());
    }

    /// <summary>
    /// Counts occupied slots, drivers and passengers alike.
    /// </summary>
    public int GetRiderCount() {
        int count = 0;
        foreach (Player rider in riders) {
            if (rider != null) count++;
        }

        return count;
    }

    //============================================================
    // Attack
    //============================================================
    public virtual void OnAttack(Player rider, int attackID, bool isKeyDown) { }
    
    //============================================================
    // States
    //============================================================
    protected virtual void OnWaitingEnter() {
        PlayAnimation("In", true, true, false);
    }

    protected virtual void OnWaitingExecute() { }

    protected virtual void OnDismountEnter() {
        PlayAnimation("Unmount", false, true, true);
    }

    protected virtual void OnDismountExecute() { }

    protected override void OnWalkEnter() {
        // Picks the animation from the facing and starts moving in the held direction at once.
        PlayAnimation(isForwardFacing ? "Walk" : "Walk_Back", true, false, false);
        OnMove(joystickDpad.x, joystickDpad.y);
    }

    /// <summary>
    /// Checks in order: no input goes to Idle; falling while not grounded goes to Fall; input
    /// against the facing goes to Turn; a changed direction is passed to OnMove.
    /// </summary>
    protected override void OnWalkExecute() {
        if (riders[0] == null) return;

        if (joystickDpad.x == 0 && joystickDpad.y == 0) {
            SetNextState("Idle");
        } else if (actor.velocity.y < 0 && !actor.isGrounded) {
            SetNextState("Fall");
        } else if ((joystickDpad.x < 0 && isForwardFacing) || (joystickDpad.x > 0 && !isForwardFacing)) {
            SetNextState("Turn");
        } else if (currentMoveDirection.x != joystickDpad.x || currentMoveDirection.z != joystickDpad.y) {
            OnMove(joystickDpad.x, joystickDpad.y);
        }
    }

    /// <summary>
    /// Stops movement so no velocity carries into the next state.
    /// </summary>
    protected override void OnWalkExit() {
        OnMove(0, 0);
    }

    protected override void OnDieEnter() {
        base.OnDieEnter();

        // Detaches the driver and deals them 1000000 damage, so the driver dies along with the
        // ride.
        if (riders[0] != null) {
            riders[0].transform.parent = null;
            riders[0].RideExit();
            riders[0].TakeDamage(-1, 1000000, transform.position, 40, 40);
            riders[0] = null;
        }

        // Clears input and movement before playing the explosion.
        joystickDpad = Vector2.zero;
        OnMove(0, 0);

        swfAnimation.PlayAnimation("Explode", true, true, true);
    }
}
