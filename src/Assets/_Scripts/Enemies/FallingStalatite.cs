using UnityEngine;

public class FallingStalactite : CollisionTriggerEffectPlayer {

	public GameObject StalactiteSprite;
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	public override void OnAnimationEnd(string label, int frame){
		if(label == "StalatitieDropEnter"){
			// Added stalatite gravity after the drop
			if(GetComponent<Rigidbody>())
				GetComponent<Rigidbody>().useGravity = true;
		}
		base.OnAnimationEnd(label,frame);
	}

	protected override void CollisionResponse (Collider collider)
	{
		if(! Network.isServer){ return; }
		if(GetComponent<Rigidbody>()){
			GetComponent<Rigidbody>().useGravity = false;
			GetComponent<Rigidbody>().velocity = Vector3.zero;
		}

		// Added stabbing into ground animation & collision check
		animationController.transform.localPosition = Vector3.zero; // reset the y-axis of the sprite
		Network.Destroy(StalactiteSprite);
		base.CollisionResponse (collider);

	}

}
