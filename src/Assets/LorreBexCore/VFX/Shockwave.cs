/*
 * Chain of shockwaves spawned on the server. A wave network-instantiates the next prefab either
 * when its animation ends or on one chosen frame, and passes on its damage values with a count
 * lowered by one. SetParam with count 3 stores 2, the next wave stores 1, and the one after stores
 * 0 and spawns nothing. A wave that never receives SetParam has spawnCount 0 and so ends the
 * chain. Remote copies disable their BoxCollider, leaving hits to the owner's copy.
 */
using UnityEngine;

internal class Shockwave : EffectPlayer {
    public float shakeDuration = 0.1f;

    public GameObject nextShockwave;

    public Transform nextShockwavePosition;

    public bool CreateShockWaveOnFrameEnter;

    public int frame;

    public bool allowCameraShakeOnCreate;

    protected int spawnCount;

    protected DamageCollider dmgCollider;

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

        if (allowCameraShakeOnCreate) {
            // Shakes the camera on all peers with a fixed magnitude of (3,3,3) for shakeDuration.
            CameraController.GetInstance().GetComponent<NetworkView>().RPC("NetworkCameraShake", RPCMode.All, new Vector3(3, 3, 3), shakeDuration);
        }
    }

    /// <summary>
    /// Runs only on the server in frame mode, and only on the chosen frame; after spawning it turns
    /// off its own collider so the wave stops hitting.
    /// </summary>
    public virtual void OnFrameEnter(string label, int frameIndex)
    {
        if (Network.isClient 
            || !CreateShockWaveOnFrameEnter 
            || frame != frameIndex ) 
        {
            return;
        }

        CreateShockwave();

        if (GetComponent<Collider>())
        {
            GetComponent<Collider>().enabled = false;
        }    
    }

    /// <summary>
    /// In end mode this runs on every peer, but CreateShockwave returns at once on clients.
    /// </summary>
    public override void OnAnimationEnd(string label, int frameIndex) {
        if (!CreateShockWaveOnFrameEnter) {
            CreateShockwave();
        }

        base.OnAnimationEnd(label, frameIndex);
    }

    protected void CreateShockwave() {
        if (Network.isClient) return;

        if (spawnCount > 0) {
            // The next wave appears at nextShockwavePosition's world position with no rotation.
            GameObject wave = (GameObject)Network.Instantiate(nextShockwave, nextShockwavePosition.position, Quaternion.identity, 0);
            wave.GetComponent<Shockwave>().SetParam(dmgCollider.damage, dmgCollider.hitForce, dmgCollider.hitAngle, spawnCount);
        }
    }

    public void SetParam(float dmg, float force, float angle, int count) {
        dmgCollider = GetComponent<DamageCollider>();

        if (dmgCollider) {
            dmgCollider.damage = dmg;
            dmgCollider.hitForce = force;
            dmgCollider.hitAngle = angle;
        }
        else {
            Debug.Log("Missing Damage Collider component. Unable to deal damage");
        }

        // Stores one less than the count received, so each hop shortens the chain by one.
        spawnCount = count - 1;
    }

    /// <summary>
    /// These overrides register only this class's listeners and do not call the base versions.
    /// </summary>
    protected override void OnEnable() {
        animationController.AddOnLabelEndListener(OnAnimationEnd);
        animationController.AddOnFrameEnterListener(OnFrameEnter);
    }

    protected override void OnDisable() {
        animationController.RemoveOnLabelEndListener(OnAnimationEnd);
        animationController.RemoveOnFrameEnterListener(OnFrameEnter);
    }
}
