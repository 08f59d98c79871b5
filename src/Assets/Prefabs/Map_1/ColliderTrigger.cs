/*
 * Wraps a trigger collider that reports tag-filtered contacts to subscribers of HitEvent, and
 * offers helpers to grow, reset and read an attached BoxCollider. Listeners register through
 * AddOnHitListener. Activate and Deactivate then switch the Collider on and off, and disabling the
 * component also switches it off. On enter, stay and exit, each tag in collidable that the other
 * collider carries raises HitEvent with that collider's transform and null damage data, but only
 * when the matching callBack flag is set.
 */
using UnityEngine;

public class ColliderTrigger : MonoBehaviour
{
	public delegate void HitHandler (Transform hit, DamageData data);
	
	public event HitHandler HitEvent;
	
	/// <summary>
	/// A tag listed twice raises HitEvent twice for the same contact, because the loop checks every
	/// entry.
	/// </summary>
	public string[] collidable;
	/// <summary>
	/// Step increments used by SetColliderSize.
	/// </summary>
	public Vector3[] colliderDeltaSize;
	public bool callBackOnEnter = true;
	public bool callBackonStay = true;
	public bool callBackonExit = true;
	
	void Start () {}
	
	void OnDisable () {
		Deactivate();
	}
	
	public void Activate()
	{
		ActivateTrigger();
	}
	
	public void Deactivate()
	{
		DeactivateTrigger();
	}
	
	protected virtual void ActivateTrigger()
	{
		if (GetComponent<Collider>().enabled)
			return;
		
		GetComponent<Collider>().enabled = true;
	}
	
	protected virtual void DeactivateTrigger()
	{
		GetComponent<Collider>().enabled = false;
	}
	
	public void AddOnHitListener (HitHandler listener)
	{
		HitEvent += listener;
	}
	
	public void RemoveOnHitListener (HitHandler listener)
	{
		HitEvent -= listener;
	}
	
	protected virtual void OnTriggerEnter (Collider col)
	{
		foreach (string tag in collidable)
		{
			if (col.CompareTag(tag) && callBackOnEnter && HitEvent != null)
			{
				HitEvent (col.transform, null);
			}
		}
	}
	
	// triggered whenever stay within the trigger
	protected virtual void OnTriggerStay (Collider col)
	{
		foreach (string tag in collidable)
		{
			if (col.CompareTag(tag) && callBackonStay && HitEvent != null)
			{
				HitEvent (col.transform, null);
			}
		}
	}
	
	protected virtual void OnTriggerExit (Collider col)
	{
		foreach (string tag in collidable)
		{
			if (col.CompareTag(tag) && callBackonExit && HitEvent != null)
			{
				HitEvent (col.transform, null);
			}
		}
	}
	
	protected virtual void OnHitEvent (Transform collider, DamageData data)
	{		
		HitHandler handler = HitEvent;
		if (handler != null) 
		{
    		handler(collider, data);
		}
	}
	
	/// <summary>
	/// Adds one delta to the current box size, and an index past the end uses the last entry: with
	/// three deltas, index 5 adds entry 2. Deltas build up over repeated calls, so
	/// ResetColliderSize is the way back to a base size. With no BoxCollider or an empty array,
	/// nothing changes.
	/// </summary>
	public void SetColliderSize (int index)
	{
		int colliderIndex = index;
		BoxCollider b = GetComponent<BoxCollider>();
		if (b && colliderDeltaSize.Length > 0)
		{
			if (colliderDeltaSize.Length <= index)
			{
				colliderIndex = colliderDeltaSize.Length - 1;
			}
			b.size += colliderDeltaSize[colliderIndex];
		}
	}
	
	public void ResetColliderSize (Vector3 size)
	{
		BoxCollider b = GetComponent<BoxCollider>();
		if (b)
		{
			b.size = size;
		}
	}
	
	public float GetColliderWidth ()
	{
		float w = 0;
		BoxCollider b = GetComponent<BoxCollider>();
		if (b)
		{
			w = b.size.x;
		}
		return w;
	}
	
	public Vector3 GetColliderSize ()
	{
		// Gives Vector3.one when no BoxCollider is attached.
		Vector3 size = Vector3.one;
		BoxCollider b = GetComponent<BoxCollider>();
		if (b)
		{
			size = b.size;
		}
		return size;
	}
}
