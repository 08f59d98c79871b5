/*
 * Sends TakeDamage, carrying this object's position and its damage, force, angle and knockback
 * settings, to each collider that enters the trigger with a tag listed in attackableTypes.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

   public float damage = 25f;
   public float hitAngle;
   public float hitForce;
   public bool isknockedback;

   public string[] attackableTypes;
   protected virtual void OnTriggerEnter(Collider collide) {
      foreach (string a in attackableTypes) {
         if (collide.CompareTag(a)) {
            DamageData data = new DamageData(transform.position, damage, hitForce, hitAngle, isknockedback, 0f, 0f, ElementType.None, AttackStyleType.None, false, 0);
            collide.SendMessage("TakeDamage", data);
         }
      }
   }
}
