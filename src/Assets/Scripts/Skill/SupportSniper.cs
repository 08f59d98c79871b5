/*
 * A support skill lets its owner steer an aiming reticle (target) across the camera view and fire
 * hitscan shots through it. HandleInput either fires a single shot or starts a coroutine that
 * keeps firing while the attack button stays held; skilltype starts as MACHINEGUN and nothing here
 * changes it. Each shot casts a ray through the reticle, sends TakeDamage to every hit collider
 * whose tag is in attackableTypes, then broadcasts the Shoot RPC so every peer shows the spark,
 * animation, sound and reticle bloom. On the owning peer, FixedUpdate moves, clamps and shrinks
 * the reticle, and the end of the Shoot animation deactivates the skill once the ammo is spent.
 */
using System;
using System.Collections;
using UnityEngine;

public class SupportSniper : Supporter
{
    private enum SniperSkillType
    {
        SNIPER,
        MACHINEGUN
    }

    /// <summary>
    /// sourcePos, playerID and attackStyleType are overwritten before every hit is sent, so
    /// inspector values for those fields are replaced.
    /// </summary>
    public DamageData damageData;
    public LayerMask mask;
    public SwfexPlayer sparkEff;
    /// <summary>
    /// Serves three roles: the reticle scale set after a machine-gun shot, the maximum spread
    /// multiplier, and the shrink rate per second in RescaleCursor. With 3, the reticle jumps to
    /// scale 3 and takes (3-1)/3 ≈ 0.67 s to return to 1.
    /// </summary>
    public float riflerecoil=3f;
    /// <summary>
    /// World point of the latest shot, where Shoot places the spark effect.
    /// </summary>
    private Vector3 recoilposition;
    private SupportSniper.SniperSkillType skilltype=SupportSniper.SniperSkillType.MACHINEGUN;
    private Ray ray;
    private bool machinegunfire;

    protected override void Start()
    {
        base.Start();
        if (sparkEff)
        {
            sparkEff.AddOnLabelEndListener(new SwfexPlayer.OnLabelEndDelegate(OnAnimationEnd));
        }
    }

    #region implemented abstract members of Supporter

    protected override void Initialize()
    {
        base.Initialize();
        Vector3 position = this.cam.transform.position;
        // Places the reticle one world unit past the camera on z, so it starts in front of the
        // view.
        position.z += 1f;
        target.position  = position;
        return;
    }

    protected override void OnActivate(Player player)
    {
        this.machinegunfire = false;
        target.gameObject.SetActive(true);
        base.PlayAnimationLoop("Idle");
    }

    protected override void OnDeactivate()
    {
        this.machinegunfire = false;
        base.PlayAnimationLoop("Idle");
        target.gameObject.SetActive(false);
    }

    protected override void OnNetworkActivate(Vector3 pos)
    {
        OnActivate(null);
    }

    protected override void OnNetworkDeactivate()
    {
        OnDeactivate();
    }

    /// <summary>
    /// When EFX_SniperHit ends, the spark is hidden. When Shoot ends on the owner with all ammo
    /// used, the skill deactivates, and any pending invoked Deactivate is cancelled so it does not
    /// run a second time.
    /// </summary>
    protected override void OnAnimationEnd(string label, int frame)
    {
        string str = label;
        if (str != null)
        {
            if (!(str == "Shoot"))
            {
                if (str == "EFX_SniperHit")
                {
                    sparkEff.gameObject.SetActive(false);
                }
                return;
            }
            if (!GetComponent<NetworkView>().isMine)
            {
                return;
            }
            if (this.currentShotCount >= base.perActivationAmmoCount)
            {
                PlayAudio(sfxRecoil);
                CancelInvoke("Deactivate");
                Deactivate();
            }
        }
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
                    if (this.skilltype == SupportSniper.SniperSkillType.SNIPER)
                    {
                        Attack();
                    }
                    else
                    {
                        StartCoroutine(FireMachineGun());
                    }
                    break;
            }
        }
        else
        {
            switch (input)
            {
                case ActorInputEnum.Input_Attack0:
                    if (this.skilltype == SupportSniper.SniperSkillType.MACHINEGUN)
                    {
                        // Clearing the flag ends the FireMachineGun loop at its next check.
                        machinegunfire = false;
                    }
                    break;
            }

        }
    }

    private void Attack()
    {
        // Held-fire calls that arrive after the ammo runs out do nothing.
        if (this.currentShotCount >= base.perActivationAmmoCount)
        {
            return;
        }
        this.currentShotCount++;
        Vector3 screenPoint = new Vector3();
        if (this.skilltype == SupportSniper.SniperSkillType.SNIPER)
        {
            screenPoint = this.cam.WorldToScreenPoint(target.position);
            this.recoilposition = target.position;
        }
        else
        {
            Vector3 targetpos = target.position;
            // The spread scales with (scale - 1), so a fully shrunk reticle fires exactly at its
            // center. Right after a shot with riflerecoil 3, the offset can reach ±(3-1)*3 = ±6
            // units. localScale.x drives both axes because y is kept equal to x.
            targetpos.x += (target.localScale.x - 1f) * UnityEngine.Random.Range(-riflerecoil, riflerecoil);
            targetpos.y += (target.localScale.x - 1f) * UnityEngine.Random.Range(-riflerecoil, riflerecoil);
            recoilposition = targetpos;
            screenPoint = this.cam.WorldToScreenPoint(targetpos);
        }
        this.ray = mainCam.GetComponent<Camera>().ScreenPointToRay(screenPoint);
        // RaycastAll does not stop at the first hit, so one shot can damage every tagged collider
        // along the ray.
        RaycastHit[] array = Physics.RaycastAll(this.ray, float.PositiveInfinity, this.mask);
        if (array.Length > 0)
        {
            RaycastHit[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                RaycastHit hitinfo = array2[i];
                string[] array3 = this.attackableTypes;
                for (int j = 0; j < array3.Length; j++)
                {
                    string value = array3[j];
                    if (hitinfo.transform.CompareTag(value))
                    {
                        this.damageData.sourcePos = this.transform.position;
                        this.damageData.playerID = base.player.GetPlayerID();
                        this.damageData.attackStyleType = AttackStyleType.SniperHit;
                        hitinfo.collider.SendMessage("TakeDamage", this.damageData, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }
        // RPCMode.All also runs Shoot on the sender, which gives the local effects.
        GetComponent<NetworkView>().RPC("Shoot", RPCMode.All, new object[0]);
    }

    [RPC]
    private void Shoot()
    {
        if (sparkEff)
        {
            sparkEff.transform.position = recoilposition;
            this.sparkEff.gameObject.SetActive(true);
            this.sparkEff.gotoAndStop("EFX_SniperHit", false);
        }
        PlayAnimation("Shoot", 0, false);
        if (this.skilltype == SupportSniper.SniperSkillType.MACHINEGUN)
        {
            target.localScale = new Vector3(this.riflerecoil, this.riflerecoil, 1f);
        }
        PlayAudio(sfxFire);
    }

    private IEnumerator FireMachineGun()
    {
        machinegunfire = true;
        // Starting above the 0.2 threshold makes the first shot fire on the first frame; after
        // that, shots come about every 0.2 s.
        float firerate = 0.3f;
        while (machinegunfire)
        {
            firerate += Time.deltaTime;
            if (firerate > 0.2f)
            {
                firerate = 0f;
                Attack();
            }
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }

    private void RescaleCursor()
    {
        if (target.localScale.x > 1f)
        {
            Vector3 localScale = target.localScale;
            // Shrinks at riflerecoil units per second and stops at 1, which removes the spread.
            localScale.x -= Time.deltaTime * this.riflerecoil;
            if (localScale.x < 1f)
            {
                localScale.x = 1f;
            }
            localScale.y = localScale.x;
            target.localScale = localScale;
        }
    }

    private void FixedUpdate()
    {
        if (!GetComponent<NetworkView>().isMine)
        {
            return;
        }
        Vector3 p = target.position;
        p.x = target.position.x + (moveDirection.x * moveSpeed);
        p.y = target.position.y + (moveDirection.y * moveSpeed);
        bool flag = false;
        // The move is checked in viewport space, where 0–1 is on screen. An off-screen axis is
        // clamped, for example x 1.05 becomes 1, the right edge, and converted back to world
        // space, so the reticle stops at the edge instead of leaving the view.
        Vector3 screenpos = this.cam.WorldToViewportPoint(p);
        if ((screenpos.x < 0f) || (screenpos.x > 1f))
        {
            screenpos.x = Mathf.Clamp01(screenpos.x);
            flag = true;
        }
        if ((screenpos.y < 0f) || (screenpos.y > 1f))
        {
            screenpos.y = Mathf.Clamp01(screenpos.y);
            flag = true;
        }
        this.RescaleCursor();
        target.position = flag ? this.cam.ViewportToWorldPoint(screenpos) : p;
    }
}
