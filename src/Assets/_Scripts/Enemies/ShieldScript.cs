/*
 * Drives an enemy shield made of breakable holes. ActivateShield makes the parent EnemyLite
 * invincible. When no holes remain, it has every peer spawn maxNumberOfShieldHole holes at random
 * offsets; otherwise it shows the surviving holes again. Each HoleDestroyed call counts one down,
 * and at zero the shield breaks, invincibility ends and a 20-point staggering hit is dealt.
 * DeactivateShield hides the holes and drops invincibility but keeps the count.
 */
using UnityEngine;
using System.Collections.Generic;

class ShieldScript : MonoBehaviour
{
	
	public AnimationController animationController;
	public GameObject shieldHole;
	
	public EnemyLite enemy;

	public int noOfShieldHole;
	public int maxNumberOfShieldHole = 3;
	
	public float randomHoleRange = 5.0f;
	
	public List<ShieldHoleScript> shieldHoleList = new List<ShieldHoleScript>(); 
	
	// Use this for initialization
	protected void Start ()
	{
		// The shield must be a child of the enemy's object.
		enemy = transform.parent.GetComponent<EnemyLite>();
		animationController.AddOnLabelEndListener(OnAnimationEnd);
	}


	public void OnAnimationEnd(string label, int frame)
	{
		if (label == "ShieldBreak"){
			animationController.GetComponent<NetworkView>().RPC("NetworkSetFadeColor", RPCMode.All, 1f, 1f, 1f, 0f, 1f);
		}
	}
	
	public void ActivateShield()
	{
		enemy.SetInvincible(true);
		animationController.GetComponent<NetworkView>().RPC("NetworkSetFadeColor", RPCMode.All, 1f, 1f, 1f, 1f, 1f);
		animationController.PlayAnimation("Shield", true, true, false, false, 0f, 0f);
		
		if (noOfShieldHole <= 0)
		{
			for(int i = 0; i < maxNumberOfShieldHole; i++)
			{
				float randomX = UnityEngine.Random.Range(-randomHoleRange, randomHoleRange);
				float randomY = UnityEngine.Random.Range(-randomHoleRange, randomHoleRange);
				
				// The view ID is allocated once by the caller and sent with the RPC, so each
				// peer's copy of the hole shares the same ID.
				NetworkViewID id = Network.AllocateViewID();
				
				GetComponent<NetworkView>().RPC("SpawnShieldHole", RPCMode.All, randomX, randomY, id);
			}
			
			noOfShieldHole = maxNumberOfShieldHole;
		}
		else
		{
			for(int i = 0; i < shieldHoleList.Count; i++)
			{
				if (shieldHoleList[i] && shieldHoleList[i].gameObject){
					shieldHoleList[i].GetComponent<NetworkView>().RPC("ShowShieldHole", RPCMode.All);
				}
			}
		}
	}
	
	public void HoleDestroyed()
	{
		noOfShieldHole--;
		
		if (noOfShieldHole <= 0)
		{
			// Emptying the list makes the next ActivateShield spawn a fresh set of holes.
			shieldHoleList.Clear();
			
			animationController.PlayAnimation("ShieldBreak", false, true, true, false, 0f, 0f);
			enemy.SetInvincible(false);
			// isHeavyEnemy is turned off only for this TakeDamage call, with damage source -1, and
			// then set back.
			enemy.isHeavyEnemy = false;
			enemy.TakeDamage(-1, 20f, enemy.transform.position, 0, 0, true, 0.1f);
			enemy.isHeavyEnemy = true;
			
			
		}
	}
	
	public void DeactivateShield()
	{
		// With no holes left there is nothing to hide, and the invincibility is left as it is.
		if(noOfShieldHole <= 0)
			return;
		
		for(int i = 0; i < shieldHoleList.Count; i++)
		{
			if (shieldHoleList[i] && shieldHoleList[i].gameObject){
				shieldHoleList[i].GetComponent<NetworkView>().RPC("HideShieldHole", RPCMode.All);
			}
		}
		animationController.GetComponent<NetworkView>().RPC("NetworkSetFadeColor", RPCMode.All, 1f, 1f, 1f, 0f, 1f);
		
		enemy.SetInvincible(false);
	}
	
	[RPC]
	protected void SpawnShieldHole(float x, float y, NetworkViewID viewId)
	{
		GameObject go = (GameObject)Instantiate(shieldHole, Vector3.zero, Quaternion.identity);
		go.GetComponent<NetworkView>().viewID = viewId;
		go.transform.parent = transform;
		go.transform.localPosition = new Vector3(x, y, 0f);
		shieldHoleList.Add(go.GetComponent<ShieldHoleScript>());
	}
}
