using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//used by boar chef, mr radd and lancer 2 of them, maybe we can make it simplier

internal class ArcProjectile : ProjectileLite
{
	
	//basic setting
	public float ExplosionTime = 3.0f;
	public float StartToFlashTime = 0.5f;
	public float OverlayAmount = 0.5f;
	public float HackDownSpeed = 100.0f;
	
	//flashing effect to simulate as bomb
	
	private SpriteRenderer myrenderer;
	
	private float flashtimer;
	private float intervaltimer;
	private float flashlength = 1.0f;
	private float flashstart = 0.3f;
	private float flashend = 0.05f;
	private float flashintensity = 0.2f;
	private float flickerinterval = 0.2f;
	
	private bool StartFlash = false;
	
	//custom init method
	public void InitStuff ()
	{
		myrenderer = GetComponentInChildren<SpriteRenderer> (); 
	}
	
	//dont collide with anything simply trigger player hit detection
	public void Awake ()
	{
		GameObject[] gameObjects = GameObject.FindGameObjectsWithTag ("Enemy");
		
		foreach (GameObject gameObject in gameObjects) {
			if (gameObject.GetComponent<Collider> ().enabled && GetComponent<Collider> ().enabled) {
				Physics.IgnoreCollision (GetComponent<Collider> (), gameObject.GetComponent<Collider> ());
			}
		}
		
		gameObjects = GameObject.FindGameObjectsWithTag ("Player");
		
		foreach (GameObject gameObject in gameObjects) {
		    	Physics.IgnoreCollision (GetComponent<Collider> (), gameObject.GetComponent<Collider> (), true);
		}	
	}
	
	//spawning explosion effect
	protected IEnumerator IgniteBomb (float duration)
	{	
		yield return new WaitForSeconds (duration);
		GameObject go = (GameObject)Network.Instantiate (explosion, transform.position+explosionOffset, Quaternion.identity, 0);
		go.GetComponent<DamageCollider> ().damage = damage;
		go.GetComponent<DamageCollider> ().hitForce = hitForce;
		go.GetComponent<DamageCollider> ().hitAngle = hitAngle; 
		
		GetComponent<NetworkView> ().RPC ("RPCDestroy", RPCMode.AllBuffered);
	}
	
	protected void TimeCheck ()
	{
		flashtimer += Time.deltaTime;
		
		//start flashing the light
		if (flashtimer >= StartToFlashTime && !StartFlash) {
			StartFlash = true;
		}
		
		//controls the flashing intervals and intensity
		if (StartFlash)
			intervaltimer += Time.deltaTime;
		
		//destroy and spawn explosion effect.
		if (flashtimer >= ExplosionTime) {
			destroyFlag = true;
			StartCoroutine (IgniteBomb (0.0f));
		}
	}
	
	private void CheckInterval ()
	{
		if (flashintensity >= flashend) {
			flashintensity = Mathf.Lerp (flashstart, flashend, intervaltimer / flashlength);
		}
	}
	
	protected IEnumerator FlickerLocal ()
	{
		while (true) {
			yield return new WaitForSeconds (flashintensity);
			CheckInterval ();
			if (myrenderer) {
				myrenderer.material.SetFloat ("_FlashAmount", OverlayAmount);
			} else
				break;
			
			yield return new WaitForSeconds (flashintensity);
			CheckInterval ();
			if (myrenderer) {
				myrenderer.material.SetFloat ("_FlashAmount", 0.0f);		
			} else
				break;
		}
	}
	
	public void StartFlashing ()
	{
		StartCoroutine (FlickerLocal ());
	}
	
	
	//method for hacking gravity
	private void FixedUpdate ()
	{
		GetComponent<Rigidbody> ().AddForce (Vector3.down * HackDownSpeed); 
	}
	
	protected override void Update ()
	{
		base.Update ();	
		TimeCheck ();
	}
	
	protected override void UpdateRotation ()
	{
		//don't update rotation
	}
	
	//just hit player
	protected override void OnTriggerEnter (Collider collider)
	{
		if (Network.isClient || destroyFlag) {
			return;
		}

		if (collider.gameObject.tag == "Enemy") {
			Physics.IgnoreCollision (GetComponent<Collider> (), collider);
			return;
		}

		foreach (string attackableType in attackableTypes) {
			if (collider.CompareTag (attackableType)) {
			
				//if hit ground
				if (attackableType == "Ground") {		
					if (allowCameraShake) {
						//define parent camera ( used in multi camera with drone? ) if camera"claim" this projectile then use the claim camera as parent otherwise use main camera
						CameraController cameraController = CameraController.GetInstance ();
						if (userCam != null)
							cameraController = userCam;
						cameraController.GetComponent<NetworkView> ().RPC ("NetworkCameraShake", RPCMode.All, new Vector3 (3.0f, 3.0f, 3.0f), 0.5f);
					}
					return;
				} else {
					if (!attackedList.Contains (collider.transform)) {
					
						//add gameobject to attacked list for multihit detection
						if (hitOnce) {
							attackedList.Add (collider.transform);
						}
						OnHitObjectCallback (collider.transform);
						
						//called when hit a player or an enemy
						DamageData damageData = new DamageData (transform.position, damage, hitForce, hitAngle, knockedDown, shakeDuration, stunDuration, elementType, attackStyleType, false, 0);
						//enemy body box instead of body box
						if (collider.CompareTag("EnemyBodyBox")){
							damageData.playerID = PlayerManager.GetInstance().GetPlayerIDFromCharID(0);
						}
						collider.SendMessage ("TakeDamage", damageData);
					
						//shake camera
						if (allowCameraShake) {
							CameraController cameraController = CameraController.GetInstance ();
							if (userCam != null)
								cameraController = userCam;
							
							cameraController.GetComponent<NetworkView> ().RPC ("NetworkCameraShake", RPCMode.All, new Vector3 (3.0f, 3.0f, 3.0f), 0.5f);
						}
					
						//decrease hit left. and destroy the projectile if the hit left == 0
						if (--hitLeft <= 0) {
							GetComponent<NetworkView> ().RPC ("RPCDestroy", RPCMode.All);
						}
						
						destroyFlag = true;
						return;
					}
				}
			}
		}
	}
}
