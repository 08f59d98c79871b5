/*
 * Runs a timed sniper mode for the supporting player. On activation it pushes this camera forward,
 * flies a separate support view camera over to the main action lane, and lets the player steer a
 * target reticle and fire up to four raycast shots. ActivateSnipeMode starts the forward push, the
 * lane move and a hold timer. FixedUpdate moves the reticle and relays it and each attack to all
 * peers by RPC. DeactivateSnipeMode starts two return paths in parallel, CameraMoveBack and
 * ReturnToSupporterLane; each sets one bit of tracker, so whichever finishes last ends the mode.
 */
using UnityEngine;
using System.Collections;

public class SupporterView : MonoBehaviour {
    public float timeToReach = 0.5f;
    public float timeToHold = 5f;
    public float timeToReturn = 0.1f;
    public float zOffset;

    public Transform target;
    public SwfexPlayer sparkEff;

    /// <summary>
    /// Tags checked against every raycast hit in Attack; a hit object gets one TakeDamage message
    /// for each entry that matches its tag.
    /// </summary>
    public string[] attackableTypes;
    public DamageData damageData;
    public LayerMask mask;

    private CameraController cam;
    private Player player;
    private Vector2 moveDirection = Vector2.zero;
    public float moveSpeed = 1f;
    /// <summary>
    /// World position the support view camera flies back to. It is refreshed in
    /// MoveToMainActionLane right after the camera is detached, with y taken from defaultLocalPos
    /// mapped through this transform.
    /// </summary>
    private Vector3 defaultPos;
    /// <summary>
    /// Local offset of the support view camera while it is parented to this object. It is captured
    /// in Start and restored on activation and at the end of the mode.
    /// </summary>
    private Vector3 defaultLocalPos;
    public Transform mainViewCamera;
    public Transform supportViewCamera;
    public Renderer fogImage;
    /// <summary>
    /// Resting z of this camera; Update pins the camera to it while inactive, and CameraMoveBack
    /// eases back to it.
    /// </summary>
    private float defaultPositionZ;
    private bool isActivated;
    private bool enableShoot;
    private bool hasAttackButtonPressed;
    /// <summary>
    /// Depth ahead of the camera, used both for the forward push on activation and as the viewport
    /// depth when a clamped reticle position is turned back into a world point.
    /// </summary>
    public float supporterViewTargetZ = 200;
    /// <summary>
    /// Set while a shot's spark is showing; Attack refuses further shots until DeactiveSpark clears
    /// it.
    /// </summary>
    private bool hasShoot;
    /// <summary>
    /// Bit flags for the two return paths: 1 comes from ReturnToSupporterLane and 2 from
    /// EndOfSnipeMode at the end of CameraMoveBack. Only the value 3 finishes the mode, in either
    /// arrival order: for example 2 then 1 gives 3.
    /// </summary>
    private short tracker = 0;
    private int shotCount = 0;
    /// <summary>
    /// Shots allowed per activation; when the last shot's spark ends, deactivation is triggered.
    /// </summary>
    private int maxShots = 4;
    /// <summary>
    /// True from DeactivateSnipeMode until the next activation. It stops reticle input, waypoint
    /// tracking of the support camera and the Transform overload of CameraMoveTo.
    /// </summary>
    private bool returningToSniperLane = false;
    private bool returningToSniperLaneDone = false;
    private bool moveToMainLaneSucceed = false;
    /// <summary>
    /// Starts true, so SetEndofSniperMode only resets poses when no session is open to close.
    /// </summary>
    private bool endOfSnipeMode = true;
    private Vector3 mainLaneTargetPos = Vector3.zero;

    private AudioListener selfAudioListener;
    private AudioListener supportAudioListener;
    private float firstStartY;

    private float sparkEffectDuration;

    // Use this for initialization
    void Start () {
        // Caches components and default poses before any activation; ActivateSnipeMode and the
        // return paths rely on defaultLocalPos and the two listeners set here.
        cam = GetComponent<CameraController>();
        defaultPos = supportViewCamera.position;
        defaultLocalPos = supportViewCamera.localPosition;
        defaultPositionZ = transform.position.z;
        selfAudioListener = GetComponent<AudioListener>();
        supportAudioListener = supportViewCamera.GetComponent<AudioListener>();

        // Interpolated transforms are enabled only on clients, where positions arrive from the
        // network.
        if (supportViewCamera.GetComponent<NetworkInterpolatedTransform>())
        {
            supportViewCamera.GetComponent<NetworkInterpolatedTransform>().enabled = Network.isClient;
        }

        supportViewCamera.GetComponent<Camera>().transparencySortMode = TransparencySortMode.Orthographic;
        if (target.GetComponent<NetworkInterpolatedTransform>()) {
            target.GetComponent<NetworkInterpolatedTransform>().enabled = Network.isClient;
        }

        // Falls back to the main camera controller from InGameManager when none is assigned.
        if (mainViewCamera == null) {
            mainViewCamera = InGameManager.GetInstance().GetCamController("main").gameObject.transform;
        }

        firstStartY = supportViewCamera.position.y;
        enableShoot = false;
        hasAttackButtonPressed = false;
        // The spark is parked on its hit animation and hidden; its total duration later sets how
        // long each shot blocks the next one.
        if (sparkEff)
        {
            sparkEff.gotoAndStop("EFX_SniperHit", false);
            sparkEff.gameObject.SetActive(false);
            sparkEffectDuration = sparkEff.getAnimationTotalDuration("EFX_SniperHit");
        }
	}
	
	void Update () {
        if (isActivated)
        {
            // While active, the support view camera keeps its own z but follows the supporter's x,
            // and waypoint correction applies only until the return begins.
            Vector3 pos = supportViewCamera.position;
            float _z = pos.z;

            pos.x = player.transform.position.x;

            if (!returningToSniperLane && CameraWayPoint.HasWayPoint(false))
            {
                pos = CameraWayPoint.GetNewPosition(pos, false);
                pos.z = _z;
            }

            supportViewCamera.position = pos;

            UpdateSelfCam();
        }
        else {
            // While inactive, the camera is held at its resting z and the reticle is kept centred
            // on this object.
            Vector3 p = transform.position;
            p.z = defaultPositionZ;
            transform.position = p;
            target.localPosition = Vector3.zero;
        }
	}

    void UpdateSelfCam() {
        // velocity is a fresh local on each call, so every frame's SmoothDamp step starts from
        // zero speed instead of carrying momentum over from the last frame.
        Vector3 velocity = Vector3.zero;
        Vector3 pos = transform.position;

        float maxSpeed = player.GetActorMotor().MaxSpeedInDirection(player.transform.localScale);

        // A shorter smoothing time is used during the return so the camera catches up faster: 0.1
        // s instead of 0.5 s with the defaults.
        float time = !returningToSniperLane ?  timeToReach : timeToReturn;

        float px = player.transform.position.x;

        pos.x = Mathf.SmoothDamp(pos.x , px, ref velocity.x, time);

        float _z = pos.z;
        if (CameraWayPoint.HasWayPoint(false))
        {
            pos = CameraWayPoint.GetNewPosition(pos,true);
            pos.z = _z;
        }

        updateTransform = pos;
        transform.position = pos;
    }

    private Vector3 testTransform;
    private Vector3 updateTransform;
    void FixedUpdate() {
        // Only the owning peer reads input and drives the reticle; the other peers receive its
        // position through UpdateTargetPosition.
        if (!GetComponent<NetworkView>().isMine || !isActivated || returningToSniperLane) return;

        moveDirection = player.GetDirectionKeyPressed();

        // The reticle moves moveSpeed units per fixed step on each axis the direction keys report.
        Vector3 tPos = target.position;
        tPos.x += moveDirection.x * moveSpeed;
        tPos.y += moveDirection.y * moveSpeed;

        bool needAdjust = false;
        // The new position is clamped to this camera's viewport. For example, a viewport x of 1.2
        // becomes 1 and is turned back into a world point at depth supporterViewTargetZ, while a
        // position already in view is sent unchanged.
        Vector3 viewportSpace = GetComponent<Camera>().WorldToViewportPoint(tPos);
        viewportSpace.z = supporterViewTargetZ;
        if (viewportSpace.x < 0f || viewportSpace.x > 1f)
        {
            viewportSpace.x = Mathf.Clamp01(viewportSpace.x);
            needAdjust = true;
        }
        if (viewportSpace.y < 0f || viewportSpace.y > 1f)
        {
            viewportSpace.y = Mathf.Clamp01(viewportSpace.y);
            needAdjust = true;
        }

        Vector3 newPosition = needAdjust ? GetComponent<Camera>().ViewportToWorldPoint(viewportSpace) : tPos;
        GetComponent<NetworkView>().RPC("UpdateTargetPosition", RPCMode.All, newPosition);
        // An attack input held over several fixed steps starts several Attacking coroutines; the
        // enableShoot, hasShoot and shot-count checks in Attack keep this to one shot at a time.
        if (player.GetActorInputState(ActorInputEnum.Input_Attack0) || player.GetActorInputState(ActorInputEnum.Input_Attack1))
        {
                StartCoroutine("Attacking");
        }
    }

    IEnumerator Attacking()
    {
        // The Attack RPC goes out at the end of the frame, after the reticle position RPC sent in
        // the same step.
        yield return new WaitForEndOfFrame();
            GetComponent<NetworkView>().RPC("Attack", RPCMode.All);
    }

    [RPC]
    public void UpdateTargetPosition(Vector3 pos)
    {
        target.position = pos;
    }

    [RPC]
    public void ActivateSnipeMode() {
        // Repeated activation RPCs are ignored while a session is running.
        if (isActivated) return;

        // The support camera is re-parented and reset so that the lane move below starts from the
        // same local pose every time.
        supportViewCamera.transform.parent = transform;
        supportViewCamera.localPosition = defaultLocalPos;

        player = SupportManager.GetInstance().GetSupporterPlayer();
        testTransform = Vector3.zero;
        updateTransform = Vector3.zero;
        isActivated = true;
        // All per-session flags are reset here. tracker must start at 0, or a single return path
        // could finish the mode alone.
        tracker = 0;
        hasShoot = false;
        shotCount = 0;
        hasAttackButtonPressed = false;
        returningToSniperLane = false;
        returningToSniperLaneDone = false;
        moveToMainLaneSucceed = false;
        endOfSnipeMode = false;
        enableShoot = false;
        // Player controls are disabled and the player is held in Block; DeactivateSnipeMode
        // reverses both.
        player.DisableControls(true);
        player.SetNextState("Block");
        cam.SetEnableUpdatePos(false);
        cam.lockPlayers = false; // prevent the camera from moving back to the player

        // The current z becomes the resting z that CameraMoveBack returns to. This camera is then
        // pushed supporterViewTargetZ units forward with a 0.2 s smoothing time.
        defaultPositionZ = transform.position.z;
        Vector3 tPos = transform.position;
        tPos.z += supporterViewTargetZ;
        
        StartCoroutine(MoveToMainActionLane());
        StartCoroutine(CameraMoveTo(transform, tPos, 0.2f));

        // If no attack arrives within timeToHold seconds, DeactivatingSniperMode ends the mode;
        // any Attack cancels this timer.
        Invoke("DeactivatingSniperMode", timeToHold);
    }


    IEnumerator MoveToMainActionLane() {
        target.gameObject.SetActive(true);
        if (sparkEff)
        {
            sparkEff.Stop();
        }
        // The reticle is placed 200 units ahead of this camera.
        target.localPosition = new Vector3(0, 0, 200f);
        Vector3 targetPos = transform.position;
        // The destination is the main camera's depth minus zOffset, or the waypoint position minus
        // zOffset when a waypoint exists.
        targetPos.z = mainViewCamera.position.z - zOffset;

        if (CameraWayPoint.HasWayPoint(false))
        {
            targetPos = CameraWayPoint.GetNewPosition(transform.position, false);
            targetPos.z -= zOffset;
        }

        mainLaneTargetPos = targetPos;
        Debug.Log(player + " " + Network.player);
        // This object's listener stays on only when the supporter is not in the supporter lane;
        // the support camera's listener takes over.
        selfAudioListener.enabled = player != null ? !player.isSupporterLane : false;
        supportAudioListener.enabled = true;
        // Detaching first makes the recorded defaultPos a world position the camera can later
        // return to.
        supportViewCamera.transform.parent = null;
        defaultPos = supportViewCamera.position;
        defaultPos.y = transform.TransformPoint(defaultLocalPos).y;

        // Shooting opens at three quarters of the travel time: 0.375 s with the default 0.5 s.
        Invoke("SetToShoot", timeToReach * 0.75f);

        if (fogImage != null)
        {
            StartCoroutine("SetFadeAlpha", new object[] { fogImage, 0f, timeToReach });
        }
        // Started by name so that ReturnToSupporterLane can stop it with StopCoroutine.
        // moveToMainLaneSucceed is set only if the move runs to completion.
        yield return StartCoroutine("CameraMoveTo", new object[] { supportViewCamera, targetPos.x, targetPos.y, targetPos.z, timeToReach });
        Debug.Log("~~~~~~~~~ default pos " + defaultPos);
        moveToMainLaneSucceed = true;
    }

    void SetToShoot() {
        enableShoot = true;
    }

    IEnumerator ReturnToSupporterLane() {
        Debug.Log("~~~~~~~~~~ return to supporter lane " + defaultPos);

        // Stops the named lane move and fade so they do not fight the return move and the reverse
        // fade started below.
        StopCoroutine("CameraMoveTo");
        StopCoroutine("SetFadeAlpha");

        // Marks this path as done for the tracker check, which runs only after the camera arrives.
        tracker |= 1;
        enableShoot = false;
        target.localPosition = Vector3.zero;
        selfAudioListener.enabled = true;
        supportAudioListener.enabled = false;

        if (fogImage != null)
        {
            StartCoroutine(SetFadeAlpha(fogImage, 1f, timeToReturn));
        }
        yield return StartCoroutine("CameraMoveTo", new object[] { supportViewCamera, defaultPos.x, defaultPos.y, defaultPos.z, timeToReturn });
        returningToSniperLaneDone = true;
        // If CameraMoveBack has already set bit 2, this path finishes the mode. The IsInvoking
        // guard keeps SetEndofSniperMode from being queued twice.
        if (tracker == 3) {
            isActivated = false;
            if (!IsInvoking("SetEndofSniperMode")) { 
                Invoke("SetEndofSniperMode", 0f);
            }
        }
    }

    /// <summary>
    /// This overload is started by name with packed arguments: transform, x, y, z and smoothing
    /// time.
    /// </summary>
    IEnumerator CameraMoveTo(object[] parms) {
        Transform tr = (Transform) parms[0];
        Vector3 targetPos = new Vector3((float) parms[1], (float) parms[2], (float)parms[3]);
        float duration = (float) parms[4];

        Vector3 velocity = Vector3.zero;
        // Loops until the camera is within about 3.16 units (squared distance 10), then snaps to
        // the final point. Each frame it re-aims at this object's current x, so the moving camera
        // keeps up with horizontal travel.
        while ((targetPos - tr.position).sqrMagnitude > 10f)
        {
            Vector3 currentPos = tr.position;
            currentPos = Vector3.SmoothDamp(currentPos, targetPos, ref velocity, duration);
            tr.position = currentPos;
            yield return new WaitForEndOfFrame();
            targetPos.x = transform.position.x;
        }
            tr.position = targetPos;
    }
    /// <summary>
    /// Same movement, but once the return has begun it leaves early without snapping. It is started
    /// from an iterator rather than by name, so StopCoroutine("CameraMoveTo") does not reach it,
    /// and this check is what ends it.
    /// </summary>
    IEnumerator CameraMoveTo(Transform tr, Vector3 targetPos , float duration )
    {
        Vector3 velocity = Vector3.zero;
        float z = targetPos.z;
        while ((targetPos - tr.position).sqrMagnitude > 10f)
        {
            Vector3 currentPos = tr.position;
            currentPos = Vector3.SmoothDamp(currentPos, targetPos, ref velocity, duration);
            tr.position = currentPos;
            yield return new WaitForEndOfFrame();
            targetPos.x = transform.position.x;
            if (returningToSniperLane)
            {
                break;
            }
        }
        if (!returningToSniperLane)
        {
            tr.position = targetPos;
        }
        Debug.Log("~~~~~~~~~~ end of camera move to " + targetPos + " " + returningToSniperLane);
    }
    /// <summary>
    /// The target is given in this object's local space and converted to world once. Each frame
    /// only x is re-aimed, and the final snap converts the local target again.
    /// </summary>
    IEnumerator CameraMoveLocalTo(Transform tr, Vector3 targetPos, float duration)
    {
        Vector3 velocity = Vector3.zero;
        Vector3 wp = transform.TransformPoint(targetPos);
        while ((wp - tr.position).sqrMagnitude > 5f)
        {
            Vector3 currentPos = tr.position;
            currentPos = Vector3.SmoothDamp(currentPos, wp, ref velocity, duration);
            tr.position = currentPos;
            yield return new WaitForEndOfFrame();
            wp.x = transform.position.x;
        }
        tr.position = transform.TransformPoint(targetPos);
    }

    /// <summary>
    /// Eases only this camera's z back to defaultPositionZ. It re-reads x and y each frame, so the
    /// horizontal following done by UpdateSelfCam is kept.
    /// </summary>
    IEnumerator CameraMoveBack() {
        Debug.Log("~~~~~ camera move back start");
        Vector3 velocity = Vector3.zero;
        Vector3 targetPos = transform.position;
        targetPos.z = defaultPositionZ;
        while ((targetPos - transform.position).sqrMagnitude > 2.5f) {
            Vector3 currentPos = transform.position;
            currentPos = Vector3.SmoothDamp(currentPos, targetPos, ref velocity, timeToReturn);
            transform.position = currentPos;
            testTransform = currentPos;
            yield return new WaitForEndOfFrame();
            // Once the support camera has arrived, z is snapped and the loop is cut short so both
            // paths finish together.
            if (returningToSniperLane && returningToSniperLaneDone) {
                Debug.Log("~~~ half way break");
                currentPos.z = defaultPositionZ;
                transform.position = currentPos;
                break;
            }
            targetPos = transform.position;
            targetPos.z = defaultPositionZ;
        }
        Debug.Log("~~~~~ camera move back end");
        // Sets bit 2 of tracker and may finish the mode.
        EndOfSnipeMode();
        yield return null;
    }

    void SetEndofSniperMode() {
        // When endOfSnipeMode is already true, this only resets poses. Otherwise it closes the
        // session, re-parents the support camera and hands position updates back to the camera
        // controller.
        if (endOfSnipeMode)
        {
            supportViewCamera.localPosition = defaultLocalPos;
            target.localPosition = Vector3.zero;
        }
        else {
            Debug.Log("~~~~~~~ end of sniper mode " + target.localPosition);
            target.localPosition = Vector3.zero;
            supportViewCamera.transform.parent = transform;
            endOfSnipeMode = true;
            cam.SetEnableUpdatePos(true);
        }
        
    }

    /// <summary>
    /// Waits for the return move to finish, then eases the support camera's local position to the
    /// given x, y and z until within squared distance 0.1, and snaps.
    /// </summary>
    IEnumerator SmoothToLocalPosition(object[] parms) {
        float targetX = (float)parms[0];
        float targetY = (float)parms[1];
        float targetZ = (float)parms[2];

        Vector3 pos = new Vector3(targetX, targetY, targetZ);

        while (!returningToSniperLaneDone) {
            yield return new WaitForEndOfFrame();
        }

        Vector3 velocity = Vector3.zero;
        Vector3 ppos = supportViewCamera.localPosition;
        while ((pos - ppos).sqrMagnitude > 0.1f) {
            ppos = Vector3.SmoothDamp(supportViewCamera.localPosition, pos, ref velocity, Time.deltaTime);
            supportViewCamera.localPosition = ppos;
            yield return new WaitForEndOfFrame();
        }
        supportViewCamera.localPosition = pos;
    }

    void CancelUpdateSelfCam() {
        CancelInvoke("UpdateSelfCam");
    }

    void DeactivatingSniperMode () {
        Debug.Log("~~~~~~~~ deactivating sniper mode " + hasAttackButtonPressed);
        // The hold timer ends the mode only when no shot was taken.
        if (!hasAttackButtonPressed)
        {
            DeactivateSnipeMode();
        }
    }


    public void DeactivateSnipeMode() {
        Debug.Log("~~~~~~~ deactivate sniper mode ");
        // These flags stop reticle input, the activation push and waypoint tracking at once;
        // CameraMoveBack also watches returningToSniperLaneDone.
        returningToSniperLane = true;
        returningToSniperLaneDone = false;

        player.SetNextState("Default");
        player.DisableControls(false);

        // Restarting by name keeps two CameraMoveBack loops from running together.
        StopCoroutine("CameraMoveBack");
        StartCoroutine("CameraMoveBack");
        StartCoroutine(ReturnToSupporterLane());
    }

    void EndOfSnipeMode()
    {
        // Restores lockPlayers so the camera follows players again.
        cam.lockPlayers = true;
        tracker |= 2;
        // Mirrors the check in ReturnToSupporterLane, and re-parents the support camera when this
        // path finishes last.
        if (tracker == 3)
        {
            isActivated = false;
            supportViewCamera.transform.parent = transform;
            if (!IsInvoking("SetEndofSniperMode")) {
                Invoke("SetEndofSniperMode", 0f);
            }
        }
    }

    /// <summary>
    /// Lerps only the alpha of the renderer's material colour over duration seconds, waiting on
    /// GlobalFunction.PauseRoutine before each step. It then sets the exact final alpha.
    /// </summary>
    IEnumerator SetFadeAlpha(object[] parms) {
        Renderer render = (Renderer)parms[0];
        float alpha = (float)parms[1];
        float duration = (float)parms[2];
        float time = 0f;

        Color source = render.material.color;
        Color target = source;
        target.a = alpha;

        while (time <= duration)
        {
            yield return StartCoroutine(GlobalFunction.PauseRoutine());
            float t = time / duration;
            render.material.color = Color.Lerp(source, target, t);
            yield return new WaitForEndOfFrame();
            time+=Time.deltaTime;
        }
        render.material.color = target;
        
    }

    /// <summary>
    /// Same fade with typed arguments, for direct StartCoroutine calls.
    /// </summary>
    IEnumerator SetFadeAlpha(Renderer render, float alpha, float duration)
    {
        float time = 0f;

        Color source = render.material.color;
        Color target = source;
        target.a = alpha;

        while (time <= duration)
        {
            yield return StartCoroutine(GlobalFunction.PauseRoutine());
            float t = time / duration;
            render.material.color = Color.Lerp(source, target, t);
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }
        render.material.color = target;
    }

    public bool IsActivated()
    {
        return isActivated;
    }

    public bool IsEndingSniperMode() {
        return returningToSniperLane;
    }

    /// <summary>
    /// Runs on every peer by RPC, so each peer does its own raycast and sends its own damage
    /// messages.
    /// </summary>
    [RPC]
    void Attack() {
        // Any attack, even a refused one, cancels the hold timer. After the first attack, the mode
        // ends only through the shot limit.
        if (IsInvoking("DeactivatingSniperMode"))
        {
            CancelInvoke("DeactivatingSniperMode");
        }
        // Refused before the lane move opens shooting, after maxShots shots, or while the previous
        // spark is still showing.
        if (!enableShoot) return;
        if (shotCount >= maxShots) return;
        if (hasShoot) return;
        
        hasShoot = true;
        hasAttackButtonPressed = true;
        shotCount++;
        // The reticle is projected to the screen through this camera, then a ray is cast through
        // the support view camera from that same screen point. The shot therefore lands where the
        // reticle appears on screen.
        Vector3 screenPos = GetComponent<Camera>().WorldToScreenPoint(target.position);
        Ray ray = supportViewCamera.GetComponent<Camera>().ScreenPointToRay(screenPos);

        // Every collider on the mask along the ray is considered, not just the nearest.
        RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, mask);
        if (hits.Length > 0)
        {
            foreach (RaycastHit r in hits)
            {
                foreach (string type in attackableTypes)
                {
                    if (r.transform.CompareTag(type))
                    {
                        damageData.sourcePos = transform.position;
                        r.collider.SendMessage("TakeDamage", damageData, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
        Shoot();
    }

    void Shoot() {
        if (sparkEff)
        {
            sparkEff.transform.position = target.position;
            sparkEff.gameObject.SetActive(true);
            sparkEff.gotoAndStop("EFX_SniperHit", false);
        }
        // Without a spark effect the duration stays 0, so the next shot is unblocked almost at
        // once.
        Invoke("DeactiveSpark", sparkEffectDuration);
    }

    IEnumerator WaitToDeactivateSnipeMode()
    {
        // Polls once per frame until the lane move has finished.
        while (!moveToMainLaneSucceed)
        {
            yield return new WaitForEndOfFrame();
        }
        DeactivateSnipeMode();
    }

    void DeactiveSpark() {
        if (sparkEff)
        {
            sparkEff.gameObject.SetActive(false);
        }
        hasShoot = false;
        
        // After the last shot, deactivation waits until the lane move has completed.
        if (shotCount >= maxShots) 
        {
            StartCoroutine("WaitToDeactivateSnipeMode");
        }

    }


}
