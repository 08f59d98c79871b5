/*
 * Runs a networked weapon that an Actor equips, fires, drops or throws. Equip sends a buffered RPC
 * so every peer parents the weapon to its owner, hides its pickup image and picks the hurtbox tag
 * it can damage. OnAttack either throws the weapon on all peers or starts ProcessAttack, which
 * fires raycast shots through ExecuteAttack while keyIsDown stays true. For weapons that are not
 * the holding type, keyIsDown is cleared when the owner's shoot label ends, and that ends the
 * loop. NetworkUnequip and Throw detach the weapon and return it to physics.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Weapon : MonoBehaviour
{
	public string weaponName;
	public float damage = 10f;
	public int ammoCount = 100;
	public float firstDelay = 0.5f;
	public int burstCount = 1;
	public float burstDelay = 1f;
	public float range = 5f;
	public int maxDropCount = 3;
    public float disappearDistance = 100.0f;
	public GameObject image;
    public bool hitNearestOnly;
    public bool enableMobileAttack;
    public bool isHoldingAttackType;
    public ParticleSystem shootParticle;
    public ParticleSystem hitParticle;
    public string[] attackableTypes;
	
	private Actor owner;
	private bool keyIsDown;
    private bool isMoving;
    private string idleAnimation;
    private string walkAnimation;
    private string shootAnimation;
    private string walkShootAnimation;
    private string damageableActor;
	private List<RaycastHit> collisionList = new List<RaycastHit>();
	
	void Start()
	{
        // These labels are matched in OnOwnerAnimationEnd; for example, weaponName "Gun" gives
        // "Shoot_Gun" and "Shoot_Walk_Gun".
        idleAnimation = "Idle_" + weaponName;
		walkAnimation = "Walk_" + weaponName;
		shootAnimation = "Shoot_" + weaponName;
        walkShootAnimation = "Shoot_Walk_" + weaponName;

        // The hit particle is unparented so ExecuteAttack can place it at world hit points without
        // the weapon's transform moving it.
        if (hitParticle != null) { hitParticle.transform.parent = null; }

        // Only non-server peers interpolate the networked transform.
        GetComponent<NetworkInterpolatedTransform>().enabled = !Network.isServer;
        name += (GetComponent<NetworkView>().isMine ? "Local" : "Remote");
	}

    public bool HasOwner()
    {
        return owner != null ? true : false;
    }
	
	public void Equip(NetworkViewID parent)
	{
		// AllBuffered means peers that connect later also run NetworkEquip.
		GetComponent<NetworkView>().RPC("NetworkEquip", RPCMode.AllBuffered, parent);
	}
	
	[RPC]
	public void NetworkEquip(NetworkViewID parent)
	{
		owner = NetworkView.Find(parent).GetComponent<Actor>();
        // The weapon subscribes here and unsubscribes in NetworkUnequip and Throw, so
        // OnOwnerAnimationEnd only runs while it is equipped.
        owner.swfAnimation.AddOnLabelEndListener(OnOwnerAnimationEnd);

		// Kinematic with no gravity, so physics does not pull the weapon away from the owner while
		// it is carried.
		GetComponent<Rigidbody>().useGravity = false;
		GetComponent<Rigidbody>().isKinematic = true;
		transform.parent = owner.transform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

		image.SetActive(false);

        // A Player-owned weapon damages "EnemyBodyBox"; any other owner damages "PlayerBodyBox".
        // ExecuteAttack filters its hits by this tag.
        damageableActor = owner.CompareTag("Player") ? "EnemyBodyBox" : "PlayerBodyBox";
	}
	
	[RPC]
	public IEnumerator NetworkUnequip()
	{
        owner.RemoveWeapon();

        owner.swfAnimation.RemoveOnLabelEndListener(OnOwnerAnimationEnd);
		owner = null;
		transform.parent = null;
		GetComponent<Rigidbody>().useGravity = true;
		GetComponent<Rigidbody>().isKinematic = false;
		GetComponent<Rigidbody>().AddForce(-1f, 10f, 0f, ForceMode.Impulse);

		image.SetActive(true);
		keyIsDown = false;

		// With the default of 3, the third unequip destroys the weapon one second later.
		maxDropCount--;
		if (maxDropCount <= 0)
		{
			yield return new WaitForSeconds(1f);
			Destroy(gameObject);
		}
	}

    public void OnOwnerAnimationEnd(string label, int frame)
    {
        // Holding-type weapons stop only when the key is released, not when an animation ends.
        if (isHoldingAttackType) { return; }

        if (label == shootAnimation || label == walkShootAnimation)
        {
            // Clearing the flag ends the ProcessAttack loop and unblocks the duplicate-press check
            // in OnAttack.
            keyIsDown = false;
            owner.PlayAnimation(owner.IsMoving() ? walkAnimation : idleAnimation);
        }
    }
	
	public void OnAttack(int attackID, bool isKeyDown)
	{
        // prevent duplicate press ipnut
        if (!isHoldingAttackType && keyIsDown) { return; }
        
        // drop weapin by swap input
        if (attackID == 1 && isKeyDown)
        {
            // The swap press throws the weapon on every peer instead of starting an attack.
            GetComponent<NetworkView>().RPC("Throw", RPCMode.All);
            return;
        }

		// For holding types, a release sets this false, which ends the firing loop.
		keyIsDown = isKeyDown;

        if (keyIsDown)
		{
			StartCoroutine(ProcessAttack());
		}
	}
	
	private IEnumerator ProcessAttack()
	{
        owner.SetNextState("WeaponAttack");
        isMoving = false;

        if (enableMobileAttack)
        {
            isMoving = owner.IsMoving();
        }
        else
        {
            // Movement stays locked until the loop ends, where the lock is released.
            owner.SetDisableMove(true);
        }

		owner.PlayAnimation(isMoving ? walkShootAnimation : shootAnimation, isHoldingAttackType, true);

		yield return new WaitForSeconds(firstDelay);
		
		// A countdown of zero makes the first shot fire on the first iteration after firstDelay.
		// With the defaults, one shot fires at 0.5 s, and no further shot follows for that press.
		float nextShotCountdown = 0f;
		int shotCountDown = burstCount;
		while (keyIsDown)
		{
            if (enableMobileAttack)
            {
                if (owner.IsMoving() != isMoving)
                {
                    isMoving = owner.IsMoving();
                    // The animation is switched only when the moving state changes, so it is not
                    // restarted every frame.
                    owner.PlayAnimation(isMoving ? walkShootAnimation : shootAnimation, isHoldingAttackType, true, true);
                }
            }

			nextShotCountdown -= Time.deltaTime;

            if (nextShotCountdown <= 0f)
			{
				nextShotCountdown = burstDelay;
                if (ammoCount > 0)
                {
                    // Holding types ignore burstCount and fire every burstDelay while ammo lasts.
                    // Other types fire at most burstCount shots per press.
                    if (isHoldingAttackType || (!isHoldingAttackType && shotCountDown > 0))
                    {
                        shotCountDown--;
                        ammoCount--;

                        if (shootParticle != null)
                        {
                            // The sign of startSpeed is flipped to match the owner's facing.
                            if ((owner.IsFlipped() && shootParticle.startSpeed > 0f) ||
                                (!owner.IsFlipped() && shootParticle.startSpeed < 0f))
                            {
                                shootParticle.startSpeed = -shootParticle.startSpeed;
                            }
                            shootParticle.Play();
                        }

                        ExecuteAttack();
                    }
                }
                else
                {
                    Debug.Log(weaponName + " out of ammo..");

                    if (shootParticle != null && shootParticle.isPlaying) { shootParticle.Stop(); }
                }
			}
			yield return 0;
		}

        if (shootParticle != null && shootParticle.isPlaying) { shootParticle.Stop(); }
        if (!enableMobileAttack) { owner.SetDisableMove(false); }
	}

	public bool GetAttackDone()
	{
		return !keyIsDown;
	}

	[RPC]
	private IEnumerator Throw()
	{
        owner.RemoveWeapon();
        owner.swfAnimation.RemoveOnLabelEndListener(OnOwnerAnimationEnd);
        owner.SetNextState("Throw");

        yield return new WaitForSeconds(0.2f);

		image.SetActive(true);
				
		transform.parent = null;
		GetComponent<Rigidbody>().isKinematic = false;
		// Freezing Y position and X/Y rotation keeps the thrown weapon sliding and spinning in the
		// horizontal plane.
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
		GetComponent<Rigidbody>().AddForce(100 * (owner.IsFlipped() ? -1 : 1), 0f, 0f, ForceMode.Impulse);
		GetComponent<Rigidbody>().AddTorque(0f, 0f, 100 * (owner.IsFlipped() ? 1 : -1), ForceMode.Impulse);
		GetComponent<Rigidbody>().drag = 0.4f;
		
		// The position is checked every 0.5 s. The loop stops once the weapon is disappearDistance
		// from the owner on X or slows below a squared speed of 5 (about 2.24 units/s).
		while (Mathf.Abs(owner.transform.position.x - transform.position.x) < disappearDistance)
		{
			yield return new WaitForSeconds(0.5f);
			if (GetComponent<Rigidbody>().velocity.sqrMagnitude < 5f)
			{
				break;
			}
		}

		owner = null;
		Destroy(gameObject);
	}

	void ExecuteAttack()
	{
		var dir = new Vector3(owner.IsFlipped() ? -1 : 1, 0f, 0f);
		// Every collider along the facing direction within range is collected.
		var hits = Physics.RaycastAll(transform.position, dir, range);
		foreach (var hit in hits)
		{
			var col = hit.collider;
			if (col.CompareTag(damageableActor))
			{
				collisionList.Add(hit);
			}

            foreach (var attackableType in attackableTypes)
            {
                if (col.CompareTag(attackableType))
                {
                    collisionList.Add(hit);
                }
            }
		}

		// no hitable
		if (collisionList.Count <= 0) { return; }
		
		// remove other tagets and just hit the nearest
        if (hitNearestOnly)
        {
            // RaycastAll results are not sorted, so the smallest distance is searched explicitly.
            var nearest = collisionList[0];
            foreach (var item in collisionList)
            {
                if (nearest.distance > item.distance)
                {
                    nearest = item;
                }
            }
            collisionList.Clear();
            collisionList.Add(nearest);
        }

        DamageData data = new DamageData(owner.transform.position, damage, 0f, 0f, false, 0f, 0f);

        foreach (var hit in collisionList)
        {
            hit.collider.gameObject.SendMessage("TakeDamage", data);

            if (hitParticle != null)
            {
                // A single hitParticle is moved to each hit in turn, so with several hits it is
                // left at the last one.
                hitParticle.transform.position = hit.point;
                hitParticle.Play();
            }
        }
		
        // The list is a reused field, so it is cleared for the next shot.
        collisionList.Clear();
	}
}
