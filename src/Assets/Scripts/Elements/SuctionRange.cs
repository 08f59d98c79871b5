/*
 * Trigger volume placed as a child of a Suction object; colliders whose tag is in attackableTypes
 * are added to or removed from that Suction's list, using the Player component on the collider's
 * parent.
 */
using UnityEngine;

public class SuctionRange : MonoBehaviour {
   public string[] attackableTypes;
   private Suction p_suction;

   // Use this for initialization
   void Start () {
      this.p_suction = transform.parent.GetComponent<Suction>();
      if (!this.p_suction) {
         Debug.Log("Cannot find parent");
      }
   }

   void OnTriggerEnter(Collider collide) {
      foreach (string a in this.attackableTypes) {
         if (collide.CompareTag(a)) {

            Debug.Log("collide: " + collide.tag);

            // A collider matching two listed tags is added twice.
            this.p_suction.AddPlayerList(collide.transform.parent.GetComponent<Player>());
         }
      }
   }

   void OnTriggerExit(Collider collide) {
      foreach (string a in this.attackableTypes) {

         if (collide.CompareTag(a)) {

            Debug.Log("collide: " + collide.tag);

            this.p_suction.RemovePlayerList(collide.transform.parent.GetComponent<Player>());
         }
      }
   }
}
