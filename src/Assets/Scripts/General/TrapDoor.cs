/*
 * Makes a platform vanish fallTime seconds after a player body touches it, then reappear resetTime
 * seconds later. Two flags and one shared timer drive this in Update.
 */
using UnityEngine;

public class TrapDoor : MonoBehaviour {
	
	private bool isFalling = false;
	private bool isResetting = false;
	
	private float time = 0f;
	private Quaternion initRot;
	
	public float fallTime = 0f;
	public float resetTime = 0f;
	
	void Start () {
	}
	
	void Update () {
		
		if(isFalling){
			
			time+=Time.deltaTime;
			
			if(time>=fallTime){
				
				isResetting = true;
				isFalling = false;
				
				transform.GetComponent<Collider>().enabled = false;
                transform.GetComponent<Renderer>().enabled = false;

                time = 0f;
			}
		}
		
		// This block also runs in the frame the fall ends, so the reset timer already includes
		// that frame's deltaTime.
		if(isResetting){
			
			time+=Time.deltaTime;
			
			if(time>=resetTime){
				
				isResetting = false;
				time = 0f;
				
				transform.GetComponent<Collider>().enabled = true;
                transform.GetComponent<Renderer>().enabled = true;
			}
		}
	}
	
	void OnTriggerEnter(Collider col){
		
		if(col.transform.CompareTag("PlayerBodyBox"))
		{
			isFalling = true;
		}
	}
}
