/*
 * Timer-driven shockwave chain. Each wave waits spawntimer seconds after starting and then, on the
 * server only, spawns the next wave once. The next wave receives the same damage, the same delay
 * and a count lowered by one, exactly as in the count rule shared with Shockwave. A negative x
 * scale is carried over as a flipped (-1,1,1) scale on the next wave. OnFrameEnter only turns off
 * the collider on the chosen frame.
 */
using UnityEngine;

internal class ShockwaveStomp : EffectPlayer {
    public float shakeDuration = 0.1f;

    public GameObject nextShockwave;

    public Transform nextShockwavePosition;

    public bool CreateShockWaveOnFrameEnter;

    public int frame;

    public bool allowCameraShakeOnCreate;

    protected int spawnCount;

    protected DamageCollider dmgCollider;

    public float spawnnexttime = 0.5f;
    /// <summary>
    /// This initial value is overwritten in Start and in SetParam.
    /// </summary>
    private float spawntimer = .1f;
    /// <summary>
    /// Cleared on the first spawn so each wave spawns at most one successor.
    /// </summary>
    private bool SpawnOnce = true;

    protected override void Start() {
        base.Start();

        if (GetComponent<NetworkView>().isMine) {
            name += "Local";
        }
        else {
            name += "Remote";
            BoxCollider collider = GetComponent<BoxCollider>();
            if (collider) {
                collider.enabled = false;
            }
        }
        // SetParam also stores the delay in spawnnexttime, so this reset gives the same delay
        // whether it runs before or after SetParam.
        spawntimer = spawnnexttime;
        if (allowCameraShakeOnCreate) {
            CameraController.GetInstance().GetComponent<NetworkView>().RPC("NetworkCameraShake", RPCMode.All, new Vector3(3, 3, 3), shakeDuration);
        }
    }

    /// <summary>
    /// Counts down on every peer, but CreateShockwave returns on clients; with a delay of 0.5 the
    /// next wave appears about half a second after Start.
    /// </summary>
    private void Update() {
        spawntimer -= Time.deltaTime;
        if (spawntimer <= 0 && SpawnOnce) {
            SpawnOnce = false;
            CreateShockwave();
        }
    }

    /// <summary>
    /// Unlike Shockwave, this spawns nothing; on the chosen frame on the server it only disables
    /// the collider.
    /// </summary>
    public virtual void OnFrameEnter(string label, int frameIndex) {
        if (Network.isClient
            || !CreateShockWaveOnFrameEnter
            || frame != frameIndex) {
            return;
        }

        if (GetComponent<Collider>()) {
            GetComponent<Collider>().enabled = false;
        }
    }

    public override void OnAnimationEnd(string label, int frameIndex) {
        base.OnAnimationEnd(label, frameIndex);
    }

    protected void CreateShockwave() {
        if (Network.isClient) return;

        if (spawnCount > 0) {
            GameObject wave = (GameObject)Network.Instantiate(nextShockwave, nextShockwavePosition.position, Quaternion.identity, 0);
            // A mirrored wave passes a flip on, while an unflipped wave leaves the prefab's own
            // scale on the next one.
            if (transform.localScale.x < 0) {
                wave.transform.localScale = new Vector3(-1, 1, 1);
            }
            wave.GetComponent<ShockwaveStomp>().SetParam(dmgCollider.damage, dmgCollider.hitForce, dmgCollider.hitAngle, spawnCount, spawnnexttime);
        }
    }

    public void SetParam(float dmg, float force, float angle, int count, float delay) {
        dmgCollider = GetComponent<DamageCollider>();
        spawnnexttime = delay;
        spawntimer = delay;
        if (dmgCollider) {
            dmgCollider.damage = dmg;
            dmgCollider.hitForce = force;
            dmgCollider.hitAngle = angle;
        }
        else {
            Debug.Log("Missing Damage Collider component. Unable to deal damage");
        }

        // A count of 1 stores 0, which makes this wave the last in the chain.
        spawnCount = count - 1;
    }

    protected override void OnEnable() {
        animationController.AddOnLabelEndListener(OnAnimationEnd);
        animationController.AddOnFrameEnterListener(OnFrameEnter);
    }

    protected override void OnDisable() {
        animationController.RemoveOnLabelEndListener(OnAnimationEnd);
        animationController.RemoveOnFrameEnterListener(OnFrameEnter);
    }
}
