using UnityEngine;

//chain projectile for boarchef. doesnt do anything but attached to its game object
public class BoarChefChain : MonoBehaviour
{
		protected bool _started;
	
		void Start ()
		{
				_started = true;
		}
	
		public void Cast (NetworkViewID callerID)
		{
				GetComponent<NetworkView> ().RPC ("RPC_ParentToObject", RPCMode.All, callerID);
		}
		
		[RPC]
		public void RPCHide ()
		{
				GetComponent<SpriteRenderer> ().enabled = false;
		}
	
		//destroy the game object
		[RPC]
		public void RPCDestroy ()
		{
				if (!_started) {
						Destroy (gameObject);
				} else {
						if (Network.isServer)
								Network.RemoveRPCs (gameObject.GetComponent<NetworkView> ().viewID);
						Destroy (gameObject);
				}
		}
	
		//sync parent on all of player side
		[RPC]
		void RPC_ParentToObject (NetworkViewID callerID)
		{
				
				NetworkView callerNetworkView = NetworkView.Find (callerID);
				GameObject caller = callerNetworkView.gameObject;		
				
				transform.parent = caller.transform;		
				
		}
	
		void Update ()
		{
	
		}
}
