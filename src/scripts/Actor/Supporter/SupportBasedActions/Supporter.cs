/*
 * Drives a player-controlled support unit whose animated overlay slides and fades in and out over
 * the terrain and background masks. On the owning peer, Activate and Deactivate set the active
 * state, start the slide coroutines and send NetworkActivate or NetworkDeactivate to other peers,
 * which run the same slide without a player or timer. Initialize schedules an automatic Deactivate
 * after lastingTime and asks SupportManager for the zoomed camera setting, which Deactivate hands
 * back. Subclasses react through the empty virtual On... hooks. MoveAnim moves the masks between
 * their recorded editor heights and the fixed offset heights that Start applies.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public abstract class Supporter : MonoBehaviour
{
    public SwfexPlayer anim;

    public Vector2 screenPos;
    public Vector2 hidePos;
    public Vector2 camOffset;
    protected bool isActive = false;

    public float lastingTime;
    protected int currentShotCount = 0;

    public string[] attackableTypes;

    protected Camera cam;
    protected CameraController mainCam;
    protected Player player;

    protected int supportID = -1;

    public Transform target;

    public float zoomOutFactor = 1.5f;
    public int perActivationAmmoCount = 20;

    // Movement
    public float moveSpeed = 0.2f;
    protected Vector2 moveDirection = Vector2.zero;

    // SFX
    public AudioClip sfxFire;
    public AudioClip sfxRecoil;

    public MeshRenderer terrain;
    public MeshRenderer[] bgmask;
    float[] maskpos;
    float[] offsetpos;

    protected virtual void Start()
    {
        // The mask arrays have two slots, so Start and MoveAnim position at most the first two
        // masks.
        if(bgmask.Length>0){
            maskpos = new float[2];
            offsetpos = new float[2];
            // maskpos keeps each mask's editor local y, which MoveAnim returns the mask to on
            // move-in.
            maskpos[0] = bgmask[0].transform.localPosition.y;
            if(bgmask.Length>1) maskpos[1] = bgmask[1].transform.localPosition.y;
            offsetpos[0] = maskpos[0];
            offsetpos[0] = 1.7f;
            offsetpos[1] = maskpos[1];
            offsetpos[1] = -1.36f;
            // Masks start at offsetpos, their move-out height, so they begin hidden like the
            // overlay; this sets world y, while MoveAnim later works in local y.
            Vector3 pos = bgmask[0].transform.position;
            pos.y = offsetpos[0];
            bgmask[0].transform.position = pos;
            if(bgmask.Length>1){
                pos = bgmask[1].transform.position;
                pos.y = offsetpos[1];
                bgmask[1].transform.position = pos;
            }
        }
        // The root is placed at screenPos with z fixed at 1.
        Vector3 svpos = screenPos;
        svpos.z = 1f;
        transform.localPosition = svpos;
        if(anim!=null){
            // The end-of-label listener is registered only when this peer is not a client, so
            // OnAnimationEnd overrides run only there.
            if(!Network.isClient) anim.AddOnLabelEndListener(OnAnimationEnd);
            anim.transform.position = hidePos;
        }
        // Calling the hook here lets subclasses start in their inactive state.
        OnDeactivate();
    }

    private void OnNetworkInstantiate (NetworkMessageInfo info)
    {
        // Only copies owned by another peer are registered with the manager here.
        if(!GetComponent<NetworkView>().isMine)
            SupportManager.GetInstance().AddSupporter(this);
        // Interpolation runs only on remote copies, which smooth network updates, while the owner
        // moves the target directly.
        target.GetComponent<NetworkInterpolatedTransform>().enabled = !GetComponent<NetworkView>().isMine;
    }

    [RPC]
    public void NetworkActivate(Vector3 pos)
    {
        this.enabled = true;
        // Starting move-in and then stopping move-out by name cancels a slide-out that is still
        // running.
        StartCoroutine("MoveInAnim");
        StopCoroutine("MoveOutAnim");
        OnNetworkActivate(pos);
    }

    [RPC]
    public void NetworkDeactivate()
    {
        this.enabled = false;
        StartCoroutine("MoveOutAnim");
        StopCoroutine("MoveInAnim");
        OnNetworkDeactivate();
    }

    public void Activate(Player player)
    {
        isActive = true;
        this.player = player;
        this.enabled = true;
        Initialize();
        StartCoroutine("MoveInAnim");
        StopCoroutine("MoveOutAnim");
        // Other peers get the player position so their copies can mirror the activation.
        GetComponent<NetworkView>().RPC("NetworkActivate", RPCMode.Others, player.transform.position);
        OnActivate(player);
    }

    public void Deactivate()
    {
        // Drops the timed call from Initialize so an early manual exit does not trigger a second
        // Deactivate later.
        CancelInvoke("Deactivate");
        isActive = false;
        // player must still be set here, so Deactivate needs a prior Activate; the reference is
        // cleared only after the exit call.
        player.SupportExit();
        this.enabled = false;
        PlayAnimationLoop("Idle");
        StartCoroutine("MoveOutAnim");
        StopCoroutine("MoveInAnim");
        player = null;
        GetComponent<NetworkView>().RPC("NetworkDeactivate", RPCMode.Others);
        OnDeactivate();
        SupportManager.GetInstance().DeactivateCamSetting();
    }

    void Update()
    {
        if(isActive) {
            CameraController mainCamera = SupportManager.GetInstance().mainCamera;

        }
    }

    /** Override Functions **/
    /* Initialize & Derived from Supporter: */
    protected virtual void Initialize() //when supporter activates
    {
        currentShotCount = 0;
        moveDirection = Vector2.zero;

        // Only the owner schedules the timeout; remote copies are switched off by the
        // NetworkDeactivate RPC.
        if(GetComponent<NetworkView>().isMine) {
            CancelInvoke("Deactivate");
            // With lastingTime 10, Deactivate fires about 10 s after activation, and re-activating
            // restarts that count.
            Invoke("Deactivate", lastingTime);
        }
        
        // Zoom Out Manager
        SupportManager.GetInstance().ActivateCamSetting(zoomOutFactor, camOffset);

    }
    protected virtual void OnNetworkActivate(Vector3 pos){}

    protected virtual void OnNetworkDeactivate(){}

    protected virtual void OnActivate(Player player) {}
    protected virtual void OnDeactivate() {} // supporter deactivated

    protected virtual void OnAnimationEnd(string label, int frame){}
    protected virtual void OnAnimationMovedIn(){}
    protected virtual void OnAnimationMovedOut(){}

    public virtual void HandleInput(ActorInputEnum input, bool btnPressed, ControlType type)
    {
        // On press an axis is set outright; on release it falls back to the opposite key if that
        // key is still held, so holding Up and then Down gives y -1, and releasing Down with Up
        // still held gives y 1.
        if(btnPressed) // Key Pressed
        {
            switch(input)
            {
                case ActorInputEnum.Input_Up:   moveDirection.y = 1; break;
                case ActorInputEnum.Input_Down: moveDirection.y = -1; break;
                case ActorInputEnum.Input_Left: moveDirection.x = -1; break;
                case ActorInputEnum.Input_Right:moveDirection.x = 1; break;
                case ActorInputEnum.Input_Support1:  break;
                case ActorInputEnum.Input_Support2:  HandleSupportBtnPressed(1); break;
            }
        }
        else // Key Released
        {
            switch(input)
            {
                case ActorInputEnum.Input_Up:   if(player.GetActorInputState(ActorInputEnum.Input_Down)) moveDirection.y = -1; else moveDirection.y = 0;  break;
                case ActorInputEnum.Input_Down: if(player.GetActorInputState(ActorInputEnum.Input_Up)) moveDirection.y = 1; else moveDirection.y = 0;  break;
                case ActorInputEnum.Input_Left: if(player.GetActorInputState(ActorInputEnum.Input_Right)) moveDirection.x = 1; else moveDirection.x = 0;  break;
                case ActorInputEnum.Input_Right:if(player.GetActorInputState(ActorInputEnum.Input_Left)) moveDirection.x = -1; else moveDirection.x = 0;  break;
            }
        }
    }
    private void HandleSupportBtnPressed(int id){
        // player is saved first because Deactivate clears it; a different id switches to that
        // supporter, while the same id only exits, so a supporter with ID 1 just closes on
        // Support2.
        Player temp = player;
        Deactivate();
        if(supportID != id) temp.SupportEnter(id);
    }

    public void SetID(int id){ supportID = id; }

    public bool IsActive(){ return this.isActive; }

    public void SetCamera(Camera cam, CameraController mainCamera)
    {
        this.cam = cam;
        this.mainCam = mainCamera;
    }

    /** Animation Functions **/
    // Always play to the end of the specified label
    [RPC]
    public void PlayAnimation(string label, int frame, bool pause)
    {
        // In pause mode the label is set directly and the overlay stops on the given frame number
        // within it.
        if(pause) {
            anim.currentLabel = label;
            anim.gotoAndStop(frame);
            return;
        }
        anim.gotoAndStop(label, false);
    }
    
    // If call animation that is currently playing, this will do nothing.
    [RPC]
    public void PlayAnimationLoop(string label)
    {
        anim.gotoAndPlay(label);
    }

    // ANIMATION HELPERS
    public IEnumerator MoveInAnim(){
        // Both slides use SupportManager's zoomTime, so they last as long as the camera zoom.
        yield return StartCoroutine( MoveAnim(hidePos, Vector2.zero, 0, 1, SupportManager.GetInstance().zoomTime));
        OnAnimationMovedIn();
    }

    public IEnumerator MoveOutAnim(){
        yield return StartCoroutine( MoveAnim(Vector2.zero, hidePos, 1, 0, SupportManager.GetInstance().zoomTime, false));
        OnAnimationMovedOut();
    }

    /// <summary>
    /// Moving in fades alpha from 0 to 1 and moving out from 1 to 0, for the overlay, terrain and
    /// masks together.
    /// </summary>
    IEnumerator MoveAnim(Vector2 start, Vector2 end, float alphaStart, float alphaEnd, float duration, bool iszoomin = true)
    {
        float time = 0;
        Color terraincolor = terrain.material.color;
        Color maskcolor = bgmask.Length>0 ? bgmask[0].material.color : Color.white;
        while(time < duration)
        {
            // Waiting before each step means the first step already adds one frame's deltaTime.
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            // With duration 0.5 and 0.1 s frames, mid runs 0.2, 0.4 and so on up to 1; Lerp clamps
            // any overshoot on the last step.
            float mid = time/duration;
            anim.transform.localPosition = Vector2.Lerp(start, end, mid);
            anim.colorTransform.a = Mathf.Lerp(alphaStart, alphaEnd, mid);
            terraincolor.a = Mathf.Lerp(alphaStart, alphaEnd, mid);
            maskcolor.a = Mathf.Lerp(alphaStart, alphaEnd, mid);
            terrain.material.color = terraincolor;
            for(int i=0;i<bgmask.Length;i++){
                bgmask[i].material.color = maskcolor;
                if(iszoomin){
                    Vector3 newpos = bgmask[i].transform.localPosition;
                    newpos.y = maskpos[i];
                    // Each step lerps from the current position rather than from a fixed start, so
                    // the mask eases toward the target and only reaches it once mid reaches 1.
                    bgmask[i].transform.localPosition = Vector3.Lerp(bgmask[i].transform.localPosition, newpos, mid);
                }else{
                    Vector3 newpos = bgmask[i].transform.localPosition;
                    newpos.y = offsetpos[i];
                    bgmask[i].transform.localPosition = Vector3.Lerp(bgmask[i].transform.localPosition, newpos, mid);
                }
            }
        }
        // Only the overlay is snapped to its end state; terrain and mask colours keep the value
        // from the last step.
        anim.transform.localPosition = end;
        anim.colorTransform.a = alphaEnd;
    }

    public void PlayAudio(AudioClip clip)
    {
        if(clip == null)
            return;
        // The sound plays at the camera's height and depth but at the supporter's horizontal
        // position.
        Vector3 soundOrigin = cam.transform.position;
        soundOrigin.x = transform.position.x;
        SoundManager.PlayAudio(clip, soundOrigin, false);
    }
}
