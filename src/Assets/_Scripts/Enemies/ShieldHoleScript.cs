/*
 * A hole in an enemy's shield. Only a sniper hit on the server destroys it, which tells the parent
 * ShieldScript and removes the hole on all peers. The RPCs hide or show the hole by toggling its
 * collider and fading its sprite over one second.
 */
using UnityEngine;

class ShieldHoleScript : MonoBehaviour
{
	public tk2dSprite sprite;
	
	void TakeDamage(DamageData data)
	{
		if (Network.isClient || data.attackStyleType != AttackStyleType.SniperHit)
			return;
		
			
		if (transform.parent != null)
		{
			ShieldScript script = transform.parent.GetComponent<ShieldScript>();
			script.HoleDestroyed();
			
			GetComponent<NetworkView>().RPC("NetworkDestroy", RPCMode.All);
		}

	}
	
	[RPC]
	public void HideShieldHole()
	{
		GetComponent<Collider>().enabled = false;
		if(sprite != null)
			StartCoroutine(GlobalFunction.FadeTo(sprite, new Color(1,1,1,0), 1.0f));
	}
	
	[RPC]
	public void ShowShieldHole()
	{
		GetComponent<Collider>().enabled = true;
		if(sprite != null)
			StartCoroutine(GlobalFunction.FadeTo(sprite, new Color(1,1,1,1), 1.0f));
	}

  [RPC]
	public void NetworkDestroy()
	{
		if (Network.isServer)
		{
			// The server also clears this view's buffered RPCs, so peers that join later are not
			// sent calls for a removed hole.
			Network.RemoveRPCs(GetComponent<NetworkView>().viewID);
		}
		
		Destroy(gameObject);
      
  }
}
