/*
 * Drops a platform after the player touches it, then puts it back. Touching starts a timer, and in
 * the last vibrateTime seconds before fallTime the parent shakes around its start position. Then
 * gravity is enabled on both rigidbodies. After resetTime, gravity is switched off, velocities are
 * cleared and the start pose is restored.
 */
using UnityEngine;

public class DisappearingPlatform : MonoBehaviour
{
	private Vector3 initPos;
	
	public float fallTime;
	public float resetTime;
	public float vibrateTime;
	
	private bool isVibrate;
	private float time;
	private bool isFalling, isResetting;
	private Quaternion initRot;
	
	
	void Start ()
	{
		initPos = transform.parent.position;
		initRot = transform.parent.rotation;
		time = 0;
	}
	
	void Update ()
	{
		if (isFalling)
		{
			time += Time.deltaTime;
			
			// For example, fallTime 2 and vibrateTime 0.5 make the platform shake from 1.5 to 2
			// seconds after contact.
			if (time >= fallTime-vibrateTime)
				isVibrate = true;
			
			if (time >= fallTime)
			{
				transform.parent.GetComponent<Rigidbody>().useGravity = true;
				transform.GetComponent<Rigidbody>().useGravity = true;
				isResetting = true;
				isFalling = false;
				isVibrate = false;
				// Removes the last shake offset so the fall starts from the start position.
				transform.parent.position = initPos;
				time = 0;
			}
		}
		
		if (isResetting)
		{
			time += Time.deltaTime;
			
			if (time >= resetTime)
			{
				transform.parent.GetComponent<Rigidbody>().useGravity = false;
				transform.parent.GetComponent<Rigidbody>().velocity = Vector3.zero;
				transform.GetComponent<Rigidbody>().useGravity = false;
				transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
				isResetting = false;
				time = 0;
				transform.parent.position = initPos;
				transform.parent.rotation = initRot;
				transform.localPosition = Vector3.zero;
			}
		}
		
		if (isVibrate)
		{
			float x = Random.Range(-0.3f, 0.3f);
			float y = Random.Range(-0.3f, 0.3f);
			Vector3 pos;

			pos.x = initPos.x + x;
			pos.y = initPos.y + y;
			pos.z = initPos.z;
			
			transform.parent.position = pos;
		}
	}
	
	void OnTriggerEnter(Collider col)
	{
		if (col.transform.CompareTag("PlayerBodyBox"))
			isFalling = true;
	}
}
