/*
 * Applies damage when this object's particles hit objects whose tag is listed in damagable, and
 * reports each hit to OnHitEvent subscribers; with hitOnceOnly set, the first damaging hit drops
 * all listeners and destroys the object across the network.
 */
using UnityEngine;

public class DamagingParticleSystem : MonoBehaviour {
   public string[] damagable;
   public float damagePoint;
   public float damageForce;
   public float damageAngle;

   public bool hitOnceOnly = false;

   public delegate void OnHitHandler(Transform self, Transform other);
   public event OnHitHandler OnHitEvent;

   // Use this for initialization
   void Start () {
      
   }
   
   /// <summary>
   /// A target matching several tags is damaged and reported once per matching tag;
   /// DontRequireReceiver lets objects without TakeDamage ignore the message without an error.
   /// </summary>
   void OnParticleCollision(GameObject other) {
      bool collided = false;
      foreach(string r in damagable) {
         if(other.CompareTag(r)) {
            DamageData data = new DamageData(transform.position, damagePoint, damageForce, damageAngle, false, 0f, 0f, ElementType.None, AttackStyleType.None, false, 0);
            other.SendMessage("TakeDamage", data, SendMessageOptions.DontRequireReceiver);
            collided = true;

            if(OnHitEvent != null) {
               OnHitEvent(transform, other.transform);
            }
         }
      }

      if(collided && hitOnceOnly ) {
         OnHitEvent = null;
         Network.Destroy(gameObject);
      }
   }

   public void AddListener(OnHitHandler listener) {
      if (listener != null) {
         OnHitEvent += listener;
      }
   }

   public void RemoveListener(OnHitHandler listener) {
      if (listener != null) {
         OnHitEvent -= listener;
      }
   }
}
