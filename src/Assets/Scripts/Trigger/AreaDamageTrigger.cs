/*
 * On the server, damages colliders with the listed tags while they are inside the volume, hitting
 * each object at most once per cycleTiming seconds while it stays. A damage list records who was
 * hit, and a coroutine clears it every cycle for as long as the collider is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AreaDamageTrigger : ColliderTrigger
{
    public float cycleTiming = 0.5f;

    public float damagePoint;
    public float damageForce;
    public float damageAngle;
    public bool damageKnockdown;
    public float damageShakeDuration = 0.1f;
    public float damageStunDuration = 0.5f;
    public ElementType damageElementType;
    public AttackStyleType damageStyleType;
    public bool ApplyElementalEffect;

    private List<GameObject> damageList = new List<GameObject>();

    void Start()
    {
        if (GetComponent<Collider>().enabled)
        {
            StartCoroutine(ResetDamageList());
        }
    }

    protected override void ActivateTrigger()
    {
        // Returning when the collider is already enabled keeps a second clearing coroutine from
        // starting.
        if (GetComponent<Collider>().enabled == true) { return; }
            
        GetComponent<Collider>().enabled = true;
        StartCoroutine(ResetDamageList());
    }

    protected override void DeactivateTrigger()
    {
        GetComponent<Collider>().enabled = false;
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        if (!Network.isServer)
        {
            return;
        }
        
        // collidable holds the tag names from ColliderTrigger. Entering hits at once without
        // checking the list, even if the object was hit earlier this cycle.
        foreach (var i in collidable)
        {
            if (collider.CompareTag(i))
            {
                damageList.Add(collider.gameObject);

                DamageData data = new DamageData(transform.position, damagePoint, damageForce, damageAngle, damageKnockdown, damageShakeDuration, damageStunDuration, damageElementType, damageStyleType, ApplyElementalEffect);
                OnHitEvent(collider.transform, data);
            }
        }
    }

    protected override void OnTriggerStay(Collider collider)
    {
        if (!Network.isServer)
        {
            return;
        }
                        
        foreach (var i in collidable)
        {
            if (collider.CompareTag(i))
            {
                // Skipping listed objects limits stay damage to one hit per cycle; with
                // cycleTiming 0.5, an object standing inside is hit about twice per second.
                if (damageList.Contains(collider.gameObject)) { continue; }
                damageList.Add(collider.gameObject);

                DamageData data = new DamageData(transform.position, damagePoint, damageForce, damageAngle, damageKnockdown, damageShakeDuration, damageStunDuration, damageElementType, damageStyleType, ApplyElementalEffect);
                OnHitEvent(collider.transform, data);
            }
        }
    }

    private IEnumerator ResetDamageList()
    {
        // The condition is checked after each clear, so after deactivation the list is cleared
        // once more before the coroutine ends.
        while (GetComponent<Collider>().enabled == true)
        {
            yield return new WaitForSeconds(cycleTiming);
            damageList.Clear();
        }
    }
}
