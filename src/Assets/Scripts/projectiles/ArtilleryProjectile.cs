using UnityEngine;
using System.Collections;

//used by boar. the only difference with arc projectile is based on the given predicated time. projectile will be fall at the target position, and hit the ground after the given amount of time
internal class ArtilleryProjectile : ProjectileLite
{
		public float TimeToTarget = 3.0f;

		[HideInInspector]
		public Vector3 targetPosition = Vector3.zero;
	
		protected override void Start ()
		{
				base.Start ();
				if (Network.isServer) {
						//50% time as falling at the same position and 50% time as at target position so we have a fixed time to target.
						StartCoroutine (ProjectileFall (TimeToTarget * 0.5f));
				}
		}
	
	
		protected override void UpdateRotation ()
		{
				if (GetComponent<Rigidbody> ().velocity.y != 0) {
						//assign vector to normalized vector.
						Vector3 compute = GetComponent<Rigidbody> ().velocity;
						compute.Normalize ();
						//rotate projectile and allign it based on direction of velocity
						var targetAngle = Mathf.Atan2 (compute.y, compute.x) * Mathf.Rad2Deg;
						Quaternion targetRotation = Quaternion.identity;
						targetRotation.eulerAngles = new Vector3 (0, 0, targetAngle);
						transform.rotation = targetRotation;
				} else {
						transform.localScale = GetComponent<Rigidbody> ().velocity.x < 0 ? (new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z)) : new Vector3 (transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}
		}
	
		protected virtual IEnumerator ProjectileFall (float waitTime)
		{
				yield return new WaitForSeconds (waitTime);
				//set new position
				transform.position = new Vector3 (targetPosition.x, transform.position.y, targetPosition.z);
				setForce (new Vector3 (0.2f, -displacementVector.y, 0));

		}
	
		protected override void Update ()
		{
				base.Update ();
		}
}
