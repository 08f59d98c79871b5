/*
 * Drives a two-seat ride. Seat 0 steers it and holds a repeating machine gun, while seat 1 aims
 * and fires a cannon. On the server, Update moves a raycast detector by the operator's held
 * directions, keeps it within a depth band and a 40-unit radius, and re-aims the cannon. The
 * detector's ground-hit callback places the visible target marker, and the cannon fires
 * projectiles toward the last aimed position. Clients only re-aim toward the networked target.
 * Entering and leaving toggle per-seat entrance indicators and switch target detection on while
 * anyone rides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RideBeetle : Ride
{
    public string[] attackableTypes;
    public Transform machineGunMuzzle;
    public SwfexPlayer machineGunSmoke;
    public GameObject cannon;
    public Transform cannonTarget;
    public Transform cannonTargetDetector;
    public Transform cannonMuzzle;
    public SwfexPlayer cannonSmoke;
    public Rigidbody cannonProjectile;
    public float machineGunDamage = 10;
    public float machineGunFirstDelay = 0.5f;
    public float machineGunBurstDelay = 1;
    public float machineGunRange = 5;
    /// <summary>
    /// Reused buffer of tagged ray hits for one burst; ExecuteAttack1 clears it after dealing
    /// damage.
    /// </summary>
    private List<RaycastHit> machineGunCollisionList = new List<RaycastHit>();
    public float cannonCooldown = 1;
    private PerFramePositioning cannonPosData;
    /// <summary>
    /// Each axis holds -1, 0 or 1 from the operator's held directions; x and z step the target
    /// detector every server frame.
    /// </summary>
    private Vector3 cannonDeltaPosition = new Vector3();
    /// <summary>
    /// Last target position the cannon was aimed at; OnAttack uses it to size the projectile
    /// impulse.
    /// </summary>
    private Vector3 cannonTargetPosition;
    /// <summary>
    /// Time.time before which cannon shots are ignored.
    /// </summary>
    private float cannonEnableShootTime = 0;
    /// <summary>
    /// Pilot's attack key state; ProcessAttack1 keeps firing while it is true.
    /// </summary>
    private bool isWeapon1Activate = false;
    /// <summary>
    /// One indicator per seat, shown only while that seat is empty.
    /// </summary>
    public SwfexPlayer[] enterIndicater = new SwfexPlayer[2];

    protected override void Start()
    {
        base.Start();

        UpdateCannonRotation();
        cannonPosData = cannon.transform.parent.GetComponent<PerFramePositioning>();

        cannonTargetDetector.GetComponent<RaycastDetector>().AddDetectionListener(OnCannonGroundDetect);

        cannonSmoke.AddOnLabelEndListener(new SwfexPlayer.OnLabelEndDelegate(OnCannonSmokeEnd));
        machineGunSmoke.AddOnLabelEndListener(new SwfexPlayer.OnLabelEndDelegate(OnMachineGunSmokeEnd));

        // Interpolation is enabled only on clients; on the server OnCannonGroundDetect sets the
        // target position directly.
        cannonTarget.GetComponent<NetworkInterpolatedTransform>().enabled = Network.isClient;
        // The target marker stays hidden until someone boards.
        cannonTarget.gameObject.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();
        if (Network.isServer)
        {
            // Also rechecked while the ride is steered, because the same local offset maps to a
            // new world position that may cross the depth limit.
            if (cannonDeltaPosition != Vector3.zero || joystickDpad != Vector2.zero)
            {
                // The detector steps one local unit per frame on each held axis. For example,
                // local (30,0,20) plus (1,0,0) gives (31,0,20), whose sqrMagnitude 1361 is under
                // 1600 and is kept.
                Vector3 delta = cannonTargetDetector.localPosition + cannonDeltaPosition;
                Vector3 worldPos = transform.TransformPoint(delta);
                // Keeps the target within depthMoveLimit of the camera's z center in world space,
                // then converts back to local space.
                worldPos.z = Mathf.Clamp(worldPos.z, -depthMoveLimit + cam.zCenterPos, depthMoveLimit + cam.zCenterPos);
                delta = transform.InverseTransformPoint(worldPos);
                // y is zeroed so the 40-unit limit is horizontal only; the detector's own height
                // is restored below.
                delta.y = 0;
                if (delta.sqrMagnitude > 1600)
                {
                    // Example: (35,0,25) has sqrMagnitude 1850 > 1600, so it is scaled to length
                    // 40, giving about (32.6,0,23.3).
                    delta = delta.normalized * 40;
                }
                delta.y = cannonTargetDetector.localPosition.y;
                cannonTargetDetector.localPosition = delta;

                UpdateCannonRotation();
            }
        }
        else
        {
            // If player is not controlling the cannon, rotate it upon network
            UpdateCannonRotation();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        swfAnimation.AddOnFrameEnterListener(new SwfexPlayer.OnFrameEnterDelegate(OnAnimFrameEnter));
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        // A newly built delegate still matches the one added in OnEnable, because delegate
        // equality compares target and method.
        swfAnimation.RemoveOnFrameEnterListener(new SwfexPlayer.OnFrameEnterDelegate(OnAnimFrameEnter));
    }

    public override bool PlayerEnter(RideEntrance rideEntrance, Player rider)
    {
        if (!base.PlayerEnter(rideEntrance, rider))
        {
            return false;
        }

        // Runs only after the base class accepts the rider; it refreshes the indicators for both
        // seats.
        bool seatTaken = false;
        for (int i = 0; i < 2; ++i)
        {
            if (riders[i] != null)
            {
                seatTaken = true;
            }
            enterIndicater[i].gameObject.SetActive(riders[i] == null);
        }
        if (seatTaken)
        {
            // Once any seat is filled, the target marker is shown and ground detection starts
            // feeding OnCannonGroundDetect.
            cannonTarget.gameObject.SetActive(true);
            cannonTargetDetector.GetComponent<RaycastDetector>().ActivateDetection();
        }

        return true;
    }

    public override void PlayerExit(Player p)
    {
        // Exits are resolved only on the server and clients ignore the call.
        if (Network.isClient)
        {
            return;
        }

        int exitEntranceIndex = -1;
        // Finds which seat p occupies; a player not riding leaves the index at -1 and the call
        // does nothing.
        for (int i = 0; i < entrances.Length; ++i)
        {
            if (p == riders[i])
            {
                exitEntranceIndex = i;
                break;
            }
        }
        if (exitEntranceIndex == -1)
        {
            return;
        }

        base.PlayerExit(p);

        if (exitEntranceIndex == 1)
        {
            // Seat 1 leaving clears any held direction so Update stops moving the target.
            cannonDeltaPosition = Vector3.zero;
        }

        bool seatTaken = false;
        for (int i = 0; i < 2; ++i)
        {
            if (riders[i] != null)
            {
                seatTaken = true;
            }
            enterIndicater[i].gameObject.SetActive(riders[i] == null);
        }
        // With both seats empty, detection stops and the marker is hidden, mirroring PlayerEnter.
        if (!seatTaken)
        {
            cannonTargetDetector.GetComponent<RaycastDetector>().DeactivateDetection();
            cannonTarget.gameObject.SetActive(false);
        }
    }

    public override void HandleInput(Player p, ActorInputEnum input, bool btnPressed, ControlType type)
    {
        // Pilot input goes to the base ride handling; any other caller is treated as the cannon
        // operator in seat 1.
        if (p == riders[0])
        {
            base.HandleInput(p, input, btnPressed, type);
            return;
        }

        // Cannon Controls
        if (btnPressed)
        {
            switch (input)
            {
            case ActorInputEnum.Input_Up:
                cannonDeltaPosition.z = 1;
                break;
            case ActorInputEnum.Input_Down:
                cannonDeltaPosition.z = -1;
                break;
            case ActorInputEnum.Input_Left:
                cannonDeltaPosition.x = -1;
                break;
            case ActorInputEnum.Input_Right:
                cannonDeltaPosition.x = 1;
                break;
            case ActorInputEnum.Input_Jump:
                PlayerExit(riders[1]);
                break;
            case ActorInputEnum.Input_Attack0:
                OnAttack(riders[1], 0, true);
                break;
            case ActorInputEnum.Input_Attack1:
                OnAttack(riders[1], 1, true);
                break;
            case ActorInputEnum.Input_Test:
                // Applies 10 damage to the ride itself.
                TakeDamage(-1, 10, new Vector3(), 0, 0, false, 0, 0, 0, false, 0, 0);
                break;
            }
        }
        if (!btnPressed)
        {
            switch (input)
            {
            case ActorInputEnum.Input_Up:
                // On release, if the opposite direction is still held the axis switches to it. For
                // example, holding Up then Down gives z = -1, and releasing Down while Up is held
                // sets z back to 1.
                if (riders[1].GetActorInputState(ActorInputEnum.Input_Down))
                {
                    cannonDeltaPosition.z = -1;
                }
                else
                {
                    cannonDeltaPosition.z = 0;
                }
                break;
            case ActorInputEnum.Input_Down:
                if (riders[1].GetActorInputState(ActorInputEnum.Input_Up))
                {
                    cannonDeltaPosition.z = 1;
                }
                else
                {
                    cannonDeltaPosition.z = 0;
                }
                break;
            case ActorInputEnum.Input_Left:
                if (riders[1].GetActorInputState(ActorInputEnum.Input_Right))
                {
                    cannonDeltaPosition.x = 1;
                }
                else
                {
                    cannonDeltaPosition.x = 0;
                }
                break;
            case ActorInputEnum.Input_Right:
                if (riders[1].GetActorInputState(ActorInputEnum.Input_Left))
                {
                    cannonDeltaPosition.x = -1;
                }
                else
                {
                    cannonDeltaPosition.x = 0;
                }
                break;
            case ActorInputEnum.Input_Attack0:
                OnAttack(riders[1], 0, false);
                break;
            case ActorInputEnum.Input_Attack1:
                OnAttack(riders[1], 1, false);
                break;
            case ActorInputEnum.Input_Menu:
                riders[1].PauseGame();
                break;
            }
        }
    }

    protected override void OnAnimationEnd(string label, int frame)
    {
        switch (label)
        {
        // Only the end of Unmount is handled; it returns the ride to Waiting, and other labels are
        // ignored.
        case "Unmount":
            SetNextState("Waiting");
            break;
        }
    }

    private void OnAnimFrameEnter(string label, int frame)
    {
        // Passes each animation frame to the PerFramePositioning on the cannon's parent so the
        // cannon mount follows the animation.
        cannonPosData.UpdatePosition(label, frame);
    }

    private void OnCannonGroundDetect(RaycastDetector detector, RaycastHit hitInfo)
    {
        Vector3 newTargetPos = hitInfo.point;
        // Lifted 0.1 above the hit point so the marker sits just over the surface.
        newTargetPos.y += 0.1f;
        cannonTarget.position = newTargetPos;
        // On level ground (normal.y == 1) the marker is only tilted 90 on x. On slopes it is
        // turned ±90 on y by the sign of normal.x and its x tilt is scaled by |normal.x|; normal
        // (0.5,0.87,0) gives (45,-90,0).
        Vector3 newTargetRot = new Vector3(90, 0, 0);
        if (hitInfo.normal.y != 1)
        {
            newTargetRot.y = hitInfo.normal.x > 0 ? -90 : 90;
            newTargetRot.x *= Mathf.Abs(hitInfo.normal.x);
        }
        cannonTarget.rotation = Quaternion.Euler(newTargetRot);
    }

    [RPC]
    public override void TakeDamage(int damageSource, float damage, Vector3 sourcePos, float hitForce, float hitAngle, bool knockedDown = false, float shakeDuration = 0, int elemType = 0, int styleType = 0, bool applyElementalEffect = false, float stunDuration = 0, int skillLevel = 0)
    {
        // The caller's skillLevel is not forwarded; 0 is passed instead.
        base.TakeDamage(damageSource, damage, sourcePos, hitForce, hitAngle, knockedDown, shakeDuration, elemType, styleType, applyElementalEffect, stunDuration, 0);
        if (healthPoint > 0)
        {
            // While the ride survives the hit, every peer flickers the cannon sprites red
            // (1,0,0,1) three times at 0.1 s.
            GetComponent<NetworkView>().RPC("NetworkSetFlickerColor", RPCMode.All, new object[] { 1.0f, 0.0f, 0.0f, 1.0f, 0.1f, 3 });
        }
    }

    private void UpdateCannonRotation()
    {
        Vector3 cannonTargetPos = cannonTarget.position;
        if (cannonTargetPos == Vector3.zero)
            return; // something goes wrong
        // The aim vector runs from the cannon to the target with Physics.gravity subtracted, which
        // raises it when gravity points down.
        Vector3 vector = cannonTargetPos - cannon.transform.position - Physics.gravity;
        // Only x and y feed the angle, so target depth does not change the cannon's tilt.
        float angle = -GlobalFunction.Vector2ToAngle(new Vector2(vector.x, vector.y)) + 90;
        // Stopping by name ends the previous turn before a new one starts, so only one coroutine
        // rotates the cannon; the string form is needed because a name-based stop only matches
        // coroutines started by name.
        StopCoroutine("RotateCannon");
        StartCoroutine("RotateCannon", angle);
        cannonTargetPosition = cannonTargetPos;
    }

    private IEnumerator RotateCannon(float angle)
    {
        while (!Mathf.Approximately(cannon.transform.rotation.eulerAngles.z, angle))
        {
            // Turns at most 100 degrees per second toward the target angle along the shorter way
            // round.
            float approachAngle = Mathf.MoveTowardsAngle(cannon.transform.rotation.eulerAngles.z, angle, 100 * Time.deltaTime);
            cannon.transform.rotation = Quaternion.Euler(0.0f, 0.0f, approachAngle);
            yield return new WaitForEndOfFrame();
        }
    }

    protected override IEnumerator ShowLowHealthFlash()
    {
        isPlayingLowHealthFlash = true;
        tk2dSprite cannonSprite = cannon.GetComponent<tk2dSprite>();
        tk2dSprite cannonCoverSprite = cannon.transform.parent.GetComponent<tk2dSprite>();
        while (!isDead)
        {
            // Each fade half-cycle lasts healthPoint/120 seconds, so 60 HP gives 0.5 s and lower
            // health flashes faster.
            float fadeDeltaTime = healthPoint / 120;
            StartCoroutine(GlobalFunction.FadeTo(cannonSprite, Color.red, fadeDeltaTime));
            StartCoroutine(GlobalFunction.FadeTo(cannonCoverSprite, Color.red, fadeDeltaTime));
            // Waiting on the animation fade paces the loop; the two sprite fades run alongside it.
            yield return StartCoroutine(swfAnimation.SetFadeColor(Color.red, fadeDeltaTime));
            StartCoroutine(GlobalFunction.FadeTo(cannonSprite, Color.white, fadeDeltaTime));
            StartCoroutine(GlobalFunction.FadeTo(cannonCoverSprite, Color.white, fadeDeltaTime));
            yield return StartCoroutine(swfAnimation.SetFadeColor(Color.white, fadeDeltaTime));
        }
    }

    [RPC]
    private void NetworkSetFlickerColor(float r, float g, float b, float a, float duration, int flickCount)
    {
        tk2dSprite cannonSprite = cannon.GetComponent<tk2dSprite>();
        tk2dSprite cannonCoverSprite = cannon.transform.parent.GetComponent<tk2dSprite>();
        StartCoroutine(GlobalFunction.SetFlickerColor(cannonSprite, new Color(r, g, b, a), duration, flickCount));
        StartCoroutine(GlobalFunction.SetFlickerColor(cannonCoverSprite, new Color(r, g, b, a), duration, flickCount));
    }

    protected override void OnDismountEnter()
    {
        // When Unmount ends, OnAnimationEnd moves the ride to Waiting.
        PlayAnimation("Unmount", false, true, true);
    }

    protected override void OnIdleEnter()
    {
        // With no pilot the ride falls back to Waiting instead of idling.
        if (riders[0] == null)
        {
            SetNextState("Waiting");
            return;
        }

        PlayAnimation("Idle", true);
    }

    protected override void OnIdleExecute()
    {
        if (!disableMove)
        {
            if (joystickDpad.x != 0.0f || joystickDpad.y != 0.0f)
            {
                // Input against the current facing starts a Turn; any other input walks.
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
        // No turn animation is played here; Turn passes straight to Walk or Idle, and leaving it
        // flips the facing.
        if (joystickDpad.x != 0.0f || joystickDpad.y != 0.0f)
        {
            SetNextState("Walk");
        }
        else
        {
            SetNextState("Idle");
        }
    }

    private void OnTurnExit()
    {
        isForwardFacing = !isForwardFacing;
    }

    protected override void OnDieEnter()
    {
        base.OnDieEnter();
        // Only the cannon operator is handled here: detached, exited, given 1000000 damage from
        // the ride's position, and the seat cleared.
        if (riders[1] != null)
        {
            riders[1].transform.parent = null;
            riders[1].RideExit();
            riders[1].TakeDamage(-1, 1000000.0f, transform.position, 40.0f, 40.0f);
            riders[1] = null;
        }
    }

    public override void OnAttack(Player rider, int attackID, bool isKeyDown)
    {
        // Pilot
        if (riders[0] != null && riders[0] == rider)
        {
            // Each press restarts ProcessAttack1, so the first-shot delay applies again, and each
            // release stops it.
            isWeapon1Activate = isKeyDown;
            StopCoroutine("ProcessAttack1");
            if (isKeyDown)
            {
                StartCoroutine("ProcessAttack1");
            }
            return;
        }

        // Cannon Operator
        if (riders[1] != null && riders[1] == rider && isKeyDown)
        {
            // Presses during the cooldown are ignored; a successful shot pushes the next allowed
            // time forward by cannonCooldown.
            if (cannonEnableShootTime > Time.time)
            {
                return;
            }

            cannonEnableShootTime = Time.time + cannonCooldown;
            cannonSmoke.gameObject.SetActive(true);
            // The smoke is hidden again by OnCannonSmokeEnd when its label ends.
            cannonSmoke.gotoAndStop("END_OF_FRAME");

            // Network.Instantiate in group 0 creates the projectile on all connected peers.
            Rigidbody projectile = (Rigidbody)Network.Instantiate(cannonProjectile, cannonMuzzle.position, cannonMuzzle.rotation, 0);
            Vector3 travelVec = cannonTargetPosition - cannonMuzzle.position;
            travelVec *= 0.9f;
            // The impulse is 90% of the horizontal offset plus a fixed 20 upward. For example, a
            // target 10 units ahead in x gives (9,20,0).
            projectile.AddForce(travelVec.x, 20, travelVec.z, ForceMode.Impulse);
        }
    }

    private void OnCannonSmokeEnd(string label, int frame)
    {
        cannonSmoke.gameObject.SetActive(false);
    }

    private IEnumerator ProcessAttack1()
    {
        yield return new WaitForSeconds(machineGunFirstDelay);
        // Starting at 0 fires the first shot right after the first delay, then one every
        // machineGunBurstDelay seconds while held.
        float nextShotCountdown = 0;

        while (isWeapon1Activate)
        {
            nextShotCountdown -= Time.deltaTime;
            if (nextShotCountdown <= 0)
            {
                nextShotCountdown = machineGunBurstDelay;
                ExecuteAttack1();
            }
            yield return 0;
        }
    }

    private void ExecuteAttack1()
    {
        machineGunSmoke.gameObject.SetActive(true);
        machineGunSmoke.gotoAndStop("END_OF_FRAME");

        // RaycastAll returns every collider along the muzzle's right axis within range, not just
        // the first, so one burst can hit several targets.
        RaycastHit[] rayHits = Physics.RaycastAll(machineGunMuzzle.position, machineGunMuzzle.right, machineGunRange);
        foreach (RaycastHit hitInfo in rayHits)
        {
            Collider other = hitInfo.collider;
            // A hit is added once per matching tag entry, so duplicate entries in attackableTypes
            // add it more than once.
            foreach (string attackableType in attackableTypes)
            {
                if (other.CompareTag(attackableType))
                {
                    machineGunCollisionList.Add(hitInfo);
                }
            }
        }

        if (machineGunCollisionList.Count > 0)
        {
            DamageData damageData = new DamageData(transform.position, machineGunDamage, 0, 0, false, 0, 0, ElementType.None, AttackStyleType.None, false, 0);
            foreach (RaycastHit hitInfo in machineGunCollisionList)
            {
                // Each tagged object receives a TakeDamage message carrying the same DamageData
                // from the ride's position.
                hitInfo.collider.gameObject.SendMessage("TakeDamage", damageData);
            }
            machineGunCollisionList.Clear();
        }
    }

    private void OnMachineGunSmokeEnd(string label, int frame)
    {
        machineGunSmoke.gameObject.SetActive(false);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        // Shows the machine gun ray and range in the editor while the ride is selected.
        Gizmos.DrawLine(machineGunMuzzle.position, machineGunMuzzle.position + machineGunMuzzle.right * machineGunRange);
    }
}
