/*
 * On the server, and only while activate is set, moves the object one unit up over one second,
 * then one unit back down, and repeats; tagged colliders entering its trigger take damage. Update
 * picks the next leg from the isMoving and hasReached flags, and each coroutine clears its own
 * isMoving flag and flips hasReached when it lands, so only one leg runs at a time.
 */
using UnityEngine;
using System.Collections;

public class DamageObstacle : Obstacle {

   public bool activate = false;
   private float timeToComplete = 1f;
   private float timeStarted;

   /// <summary>
   /// Index 0 is the upward leg and index 1 the downward leg.
   /// </summary>
   private bool[] isMoving = new bool[2];
   private bool[] hasReached = new bool[2];

   private Vector3 startPos, endPos;

   IEnumerator UpMovement() {
      Debug.Log("Up Movement");
      if (!this.isMoving[0]) {
         this.timeStarted = Time.time;
         this.startPos = transform.position;
         this.endPos = transform.position + Vector3.up;
         this.isMoving[0] = true;
      }

      float timeElapsed = 0;
      // Percent passes 1 on the last frame, but Vector3.Lerp clamps it, and the position is then
      // set exactly to endPos.
      while (timeElapsed < this.timeToComplete) {
         timeElapsed = Time.time - this.timeStarted;
         float percent = timeElapsed / this.timeToComplete;
         transform.position = Vector3.Lerp(this.startPos, this.endPos, percent);

         yield return new WaitForEndOfFrame();
      }
      transform.position = this.endPos;
      this.hasReached[0] = true;
      this.hasReached[1] = false;
      this.isMoving[0] = false;
   }

   IEnumerator DownMovement() {
      Debug.Log("Down Movement");
      if (!this.isMoving[1]) {
         this.timeStarted = Time.time;
         this.startPos = transform.position;
         this.endPos = transform.position + Vector3.down;
         this.isMoving[1] = true;
      }

      float timeElapsed = 0;
      while (timeElapsed < this.timeToComplete) {
         timeElapsed = Time.time - this.timeStarted;
         float percent = timeElapsed / this.timeToComplete;
         transform.position = Vector3.Lerp(this.startPos, this.endPos, percent);

         yield return new WaitForEndOfFrame();
      }
      transform.position = this.endPos;
      this.isMoving[1] = false;
      this.hasReached[1] = true;
      this.hasReached[0] = false;
   }

   // Use this for initialization
   void Start () {
      for (int i = 0; i < this.isMoving.Length; ++i) {
         this.isMoving[i] = false;
      }
      for (int i = 0; i < this.hasReached.Length; ++i) {
         this.hasReached[i] = false;
      }
   }
	
   // Update is called once per frame
   void Update () {
      if (!Network.isServer)
         return;
      if (!this.activate)
         return;
      // After landing at the top, hasReached[0] is true and isMoving[1] false, so the down leg
      // starts; after landing at the bottom, hasReached[0] is false again and the up leg restarts.
      if (!this.hasReached[0] && !this.isMoving[0]) {
         StartCoroutine(this.UpMovement());
      } else if (this.hasReached[0] && !this.isMoving[1]) {
         StartCoroutine(this.DownMovement());
      }
   }

   void OnTriggerEnter(Collider collide) {
      foreach (string a in this.attackableTypes) {
         if (collide.CompareTag(a)) {
            DamageData data = new DamageData(transform.position, this.damage, this.hitForce, this.hitAngle, false, 0f, 0f, 
                                       ElementType.None, AttackStyleType.None, false, 0);
            collide.SendMessage("TakeDamage", data);
         }
      }
   }
}
