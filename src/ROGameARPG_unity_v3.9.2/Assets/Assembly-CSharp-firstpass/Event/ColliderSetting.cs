/*
 * Sets every listed collider's enabled flag, then advances at once, on clients too.
 */
using UnityEngine;

public class ColliderSettingEvent : EventInterface
{
	public Collider[] colliders;
	public bool enableCollision;

	public ColliderSettingEvent()
	{
	}
	
	public override void Activate()
	{
		isActivated = true;
		
		foreach(Collider col in colliders)
		{
			col.enabled = enableCollision;
		}
		
		ActivateNextEvent();
	}
}
