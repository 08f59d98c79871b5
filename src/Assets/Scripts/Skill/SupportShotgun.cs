/*
 * Runs a shotgun supporter with a limited number of shots per activation. Initialize restores the
 * shot count and centres the object in the supporter camera. Each press of the attack input sweeps
 * a sphere of radius size from the main camera through the object's screen position, and every
 * swept collider with an attackable tag takes damage. FixedUpdate moves the target marker by input
 * and keeps it inside the supporter camera's viewport. Only the locally owned instance moves the
 * marker.
 */
using UnityEngine;

public class SupportShotgun : Supporter
{
    public float size = 20f;
    public int numberofshots = 3;
    public LayerMask mask;
    public float damage = 100f;
    /// <summary>
    /// Shots left in this activation; reset from numberofshots in Initialize.
    /// </summary>
    private int numshot_;
    private Ray ray;
    private RaycastHit[] hit;

    #region implemented abstract members of Supporter

    protected override void Initialize()
    {
        base.Initialize();
        numshot_ = numberofshots;
        Vector3 center = cam.ScreenToWorldPoint(new Vector3((float)(cam.pixelWidth / 2), (float)(cam.pixelHeight / 2)));
        transform.position = new Vector3(center.x, center.y, transform.position.z);
    }

    protected override void OnNetworkActivate(Vector3 pos)
    {
        moveDirection = Vector2.zero;
        // A network activation resets movement and puts the object back at the centre of the
        // supporter camera, at its current depth.
        Vector3 center=cam.ScreenToWorldPoint( new Vector3((float)(cam.pixelWidth/2), (float)(cam.pixelHeight/2))); 
        transform.position = new Vector3(center.x,center.y, transform.position.z);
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
                    Attack();
                    // The shot fires before the count is checked. With numberofshots 3, the
                    // presses leave 2, 1, 0 and then -1, so the fourth press fires and then
                    // deactivates.
                    this.numshot_--;
                    if (this.numshot_ < 0)
                    {
                        Deactivate();
                    }
                    break;
            }
        }
    }

    private void Attack()
    {
        Vector3 b = this.cam.WorldToScreenPoint(this.transform.position);
        this.ray = UnityEngine.Camera.main.ScreenPointToRay(b);
        // The sphere sweep has no length limit and returns every collider in mask that it touches,
        // not just the first.
        this.hit = Physics.SphereCastAll(this.ray, this.size, float.PositiveInfinity, this.mask);
        if (this.hit.Length > 0)
        {
            RaycastHit[] hit = this.hit;
            for (int i = 0; i < hit.Length; i++)
            {
                RaycastHit hitinfo = hit[i];
                string[] array = this.attackableTypes;
                for (int j = 0; j < array.Length; j++)
                {
                    string str = array[j];
                    // Each collider is checked against each attackable tag, and each matching
                    // entry sends one TakeDamage message with the full damage.
                    if (hitinfo.transform.CompareTag(str))
                    {
                        Debug.Log(hitinfo.collider.tag);
                        DamageData data = new DamageData(this.transform.position, this.damage, 0f, 0f, false, 0f, 0f, ElementType.None, AttackStyleType.None, false, 0);
                        data.playerID = base.player.GetPlayerID();
                        hitinfo.collider.SendMessage("TakeDamage", data);
                    }
                }
            }
        }
    }


    private void FixedUpdate()
    {
        if (!GetComponent<NetworkView>().isMine)
        {
            return;
        }
        // The proposed position starts at the target marker and moves by moveSpeed in the input
        // direction on each physics step.
        Vector3 p = target.position;
        p.x = target.position.x + (moveDirection.x * moveSpeed);
        p.y = target.position.y + (moveDirection.y * moveSpeed);
        bool flag = false;
        Vector3 vpos = this.cam.WorldToViewportPoint(p);
        if ((vpos.x < 0f) || (vpos.x > 1f))
        {
            vpos.x = Mathf.Clamp01(vpos.x);
            flag = true;
        }
        if ((vpos.y < 0f) || (vpos.y > 1f))
        {
            vpos.y = Mathf.Clamp01(vpos.y);
            flag = true;
        }
        // A point outside the viewport is clamped to the edge at its original viewport depth; this
        // moves the target marker, while Attack aims from this object's own position.
        target.position = flag ? this.cam.ViewportToWorldPoint(vpos) : p;
    }

}
