/*
 * When a player enters, and only on an instance that is not a network client, spawns prefabObject
 * over the network. It pushes the object toward the target with rigidbody acceleration every
 * frame, then destroys it and activates the next event. The target position is cached in Start, so
 * later moves of the target are ignored, and a missing target aims at the world origin.
 */
using UnityEngine;
using System.Collections;

public class MovingObjectTrigger : EventInterface
{
	public GameObject prefabObject;
	public Transform target;
	Vector3 targetPos;
	public float moveSpeed = 100;

	void OnTriggerEnter (Collider other)
	{
		if (isActivated || Network.isClient)
			return;
		
		if (other.CompareTag("Player"))
		{
			Activate();
		}
	}
	
	public override void Activate()
	{
		isActivated = true;
		StartCoroutine(ActivateRoutine());
	}
	
	// Use this for initialization
	void Start () {
		
		targetPos = target != null ? target.transform.position : Vector3.zero;
	}
	
	IEnumerator ActivateRoutine()
	{
		// If the spawn yields nothing, the routine ends without activating the next event.
		GameObject obj = (GameObject) Network.Instantiate (prefabObject, transform.position, Quaternion.identity, 0);
			
		if (obj)
		{
			Vector3 currentPos = obj.transform.position;
			Vector3 targetPos = this.targetPos;
			Vector3 dir = targetPos - currentPos;
			
			obj.GetComponent<Rigidbody>().AddForce(dir.normalized * moveSpeed,ForceMode.Acceleration);
			// The loop ends once the object is within the square root of 5 (about 2.24 units) of
			// the target. The force is re-aimed every frame, so an overshoot is pulled back.
			while (dir.sqrMagnitude > 5)
			{			
				currentPos = obj.transform.position;
				dir = targetPos - currentPos;
				obj.GetComponent<Rigidbody>().AddForce(dir.normalized * moveSpeed,ForceMode.Acceleration);
				
				yield return new WaitForEndOfFrame();
			}
			
			Network.Destroy(obj);
			ActivateNextEvent();
		}
	}
	
	IEnumerator FlyToTarget(GameObject obj)
	{
		Vector3 currentPos = obj.transform.position;
		Vector3 targetPos = target.transform.position;
		Vector3 dir = targetPos - currentPos;
		
		obj.GetComponent<Rigidbody>().AddForce(dir.normalized * moveSpeed,ForceMode.Acceleration);
		while (dir.sqrMagnitude > 5)
		{			
			currentPos = obj.transform.position;
			dir = targetPos - currentPos;
			obj.GetComponent<Rigidbody>().AddForce(dir.normalized * moveSpeed,ForceMode.Acceleration);
			
			yield return new WaitForEndOfFrame();
		}
		
		Network.Destroy(obj);
		ActivateNextEvent();
	}
}
