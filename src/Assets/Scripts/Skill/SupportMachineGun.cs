/*
 * Runs a machine-gun supporter whose crosshair the owning player moves around the supporter
 * camera's view. The crosshair cannot leave the view. While the attack input is held, Update fires
 * a hitscan ray at most every 0.1 seconds. Each shot first jitters the crosshair by a random
 * recoil. When the input is released and the player no longer reports it held, the crosshair
 * returns to where the press began, which undoes the recoil drift. Only the instance whose
 * NetworkView is owned locally moves or shoots.
 */
using System;
using UnityEngine;

public class SupportMachineGun : Supporter {
    private Ray ray;
    public LayerMask mask;
    public float damage = 10f;
    private RaycastHit hit = default(RaycastHit);
    private Vector3 oldTargetPos = Vector3.zero;
    /// <summary>
    /// Time.time before which no further shot fires.
    /// </summary>
    private float bulletinterval_;
    private bool attack_;

    #region implemented abstract members of Supporter

    protected override void Initialize()
    {
        base.Initialize();
        bulletinterval_ = 0.0f;
        attack_ = false;
        oldTargetPos = Vector3.zero;
        // The centre pixel of the supporter camera, converted to world space; the object's own
        // depth is kept.
        Vector3 center = cam.ScreenToWorldPoint(new Vector3( (float)(cam.pixelWidth/2), (float)(cam.pixelHeight/2)) ); 
        transform.position = new Vector3(center.x,center.y, transform.position.z);
        
    }

    protected override void OnNetworkActivate(Vector3 pos)
    {
        moveDirection = Vector2.zero;
        oldTargetPos = Vector3.zero;
        transform.position = pos;
    }
    #endregion

    public override void HandleInput(ActorInputEnum input, bool btnPressed, ControlType type)
    {
        base.HandleInput(input, btnPressed, type);
        if (btnPressed)
        {
            switch (input)
            {
                case ActorInputEnum.Input_Attack0:
                    oldTargetPos = this.transform.position;
                    attack_ = true;
                    break;
            }
        }
        else
        {
            switch (input)
            {
                case ActorInputEnum.Input_Attack0:
                    // A release of this input still keeps firing if the player's input state
                    // reports the attack as held.
                    if (player.GetActorInputState(ActorInputEnum.Input_Attack0))
                    {
                        attack_ = true;
                    }
                    else
                    {
                        attack_ = false;
                        // Putting back the press-time position removes the drift that Recoil added
                        // during the burst.
                        this.transform.position = oldTargetPos;
                    }
                    break;
            }

        }
    }

    private void Recoil()
    {
        float x = UnityEngine.Random.Range(-1f, 1f);
        float y = UnityEngine.Random.Range(-1f, 1f);
        // The offset is at most 1 world unit on each axis and never changes depth, so a long burst
        // can drift the crosshair away from where it was aimed.
        Vector3 recoilDirection = new Vector3(y, x, 0);
        transform.position += recoilDirection;
    }

    private void Attack()
    {
        // Update calls this every frame while attacking, but this time gate limits fire to one
        // shot per 0.1 seconds, and never more than one per frame.
        if (Time.time > bulletinterval_)
        {
            Recoil();
            Vector3 b = this.cam.WorldToScreenPoint(this.transform.position);
            // The crosshair's screen point in the supporter camera becomes a ray from the main
            // camera, so the shot hits what the main camera shows under the crosshair.
            this.ray = UnityEngine.Camera.main.ScreenPointToRay(b);
            if (Physics.Raycast(this.ray, out this.hit, 1E+07f, this.mask))
            {
                string[] array = this.attackableTypes;
                for (int i = 0; i < array.Length; i++)
                {
                    string str = array[i];
                    // One TakeDamage message is sent for each attackableTypes entry equal to the
                    // hit object's tag, so a tag listed twice deals damage twice.
                    if (this.hit.transform.CompareTag(str))
                    {
                        DamageData data = new DamageData(this.transform.position, this.damage, 0f, 0f, false, 0f, 0f, ElementType.None, AttackStyleType.None, false, 0);
                        data.playerID = base.player.GetPlayerID();
                        this.hit.collider.SendMessage("TakeDamage", data);
                    }
                }
            }
            // The cooldown restarts whether the ray hit anything or not.
            this.bulletinterval_ = Time.time + 0.1f;
        }
    }

    private void Update()
    {
        if (!GetComponent<NetworkView>().isMine)
        {
            return;
        }
        if (attack_)
        {
            Attack();
        }
    }

    private void FixedUpdate()
    {
        if (!GetComponent<NetworkView>().isMine)
        {
            return;
        }
        Vector3 p = target.position;
        // The proposed position starts at the target marker, not at this object, and moves by
        // moveSpeed in the input direction on each physics step.
        p.x = (target.position).x + (moveDirection.x * moveSpeed);
        p.y = (target.position).y + (moveDirection.y * moveSpeed);
        bool flag = false;
        Vector3 v = this.cam.WorldToViewportPoint(p);
        if ((v.x < 0f) || (v.x > 1f))
        {
            v.x = Mathf.Clamp01(v.x);
            flag = true;
        }
        if ((v.y < 0f) || (v.y > 1f))
        {
            v.y = Mathf.Clamp01(v.y);
            flag = true;
        }
        // A point outside the viewport is clamped to the edge and converted back to world space at
        // its original viewport depth. A point inside is used as is.
        this.transform.position  = flag ? this.cam.ViewportToWorldPoint(v) : p;
    }
}
