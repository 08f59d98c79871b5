/*
 * When a Player-tagged collider first enters, it slides LeftDoor along +z and RightDoor along -z
 * at 5 units per second for movetime seconds. It then disables the blocker and destroys the whole
 * root object. istriggered stops later entries from starting the coroutine again.
 */
using UnityEngine;
using System.Collections;

public class DoorTrigger : MonoBehaviour {
	
	public Transform LeftDoor;
	public Transform RightDoor;
	public float movetime = 2;
	public BoxCollider blocker;
	
	bool istriggered = false;

	IEnumerator Dooropen () {
		
		istriggered = true;
		float timer = 0;
		while(timer < movetime)
		{
			Vector3 temp = LeftDoor.position;
			// With movetime 2, each door travels about 10 units.
			temp.z += Time.deltaTime*5;
			LeftDoor.position = temp;
			
			temp = RightDoor.position;
			temp.z -= Time.deltaTime*5;
			RightDoor.position = temp;
			timer += Time.deltaTime;
			
			yield return new WaitForEndOfFrame();
		}
		
		blocker.enabled = false;
		Destroy(transform.root.gameObject);
		yield return null;
	}
	
	void OnTriggerEnter( Collider other )
	{
		if(other.CompareTag("Player") == true && istriggered == false)
		{
			StartCoroutine(Dooropen());
		}
	}
}
