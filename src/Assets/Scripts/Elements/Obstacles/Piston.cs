/*
 * On the server, rises attackHeight units, slides at that height to the next waypoint when more
 * than one is set, then drops back down, shaking the main camera, and rises again. Update picks
 * the next coroutine from currentAction and the isMoving and hasReached flags, which each
 * coroutine updates when it finishes. Colliders whose tag is in attackableTypes take damage on
 * entering the trigger.
 */
using UnityEngine;
using System.Collections;

public class Piston : Obstacle {

   private enum state {
      ATTACK,
      MOVE
   }

   public float timeToReach = 2f;
   public float attackHeight = 10;
   public float attackSpeed = 5;

   float timeToComplete = 1f;
   float timeStarted;

   /// <summary>
   /// isMoving indexes 0 up, 1 down and 2 horizontal; hasReached indexes 0 top and 1 bottom.
   /// </summary>
   bool[] isMoving = new bool[3];
   bool[] hasReached = new bool[2];

   public Transform[] wayPoints = new Transform[1];

   int currentPoint;

   Vector3 startPos, endPos;

   state currentAction;
	// Use this for initialization
   void Start () {

      if (this.attackSpeed > 0) {
         // Vertical legs take attackHeight / attackSpeed seconds, e.g. 10 / 5 = 2 with the
         // defaults; a non-positive attackSpeed keeps the 1 second default.
         timeToComplete = this.attackHeight / this.attackSpeed;
      }

      for (int i = 0; i < this.isMoving.Length; ++i) {
         this.isMoving[i] = false;
      }
      for (int i = 0; i < this.hasReached.Length; ++i) {
         this.hasReached[i] = false;
      }

      this.currentAction = state.ATTACK;
      this.currentPoint = 0;
   }

   
   /// <summary>
   /// Step added to currentPoint after each horizontal leg: +1 while walking up the waypoint array,
   /// -1 while walking back.
   /// </summary>
   int waypointCounter=0;

   // Update is called once per frame
	void Update () {
      if (!Network.isServer)
         return;
      if (this.currentAction == state.ATTACK) {
         // A rise ends with hasReached[0] true, so when a horizontal leg returns currentAction to
         // ATTACK, this branch starts the descent rather than another rise.
         if (!this.hasReached[0] && !this.isMoving[0]) {
            StartCoroutine(this.UpMovement());
         } else if (this.hasReached[0] && !this.isMoving[1]) {
            StartCoroutine(this.DownMovement());
         }
      } else {
         if (!this.isMoving[2])
            StartCoroutine(this.XZMovement());
      }
	}

   IEnumerator UpMovement() {
      if (!this.isMoving[0]) {
         this.timeStarted = Time.time;
         this.startPos = transform.position;
         this.endPos = transform.position + Vector3.up * this.attackHeight;
         this.isMoving[0] = true;
      }

      float timeElapsed = 0;
      while (timeElapsed < this.timeToComplete) {
         timeElapsed = Time.time - this.timeStarted;
         float percent = timeElapsed / this.timeToComplete;
         transform.position = Vector3.Lerp(this.startPos, this.endPos, percent);

         yield return new WaitForEndOfFrame();
      }
      transform.position = this.endPos;
      this.hasReached[0] = true;
      this.isMoving[0] = false;
      // With a single waypoint the piston stays in ATTACK and rises and falls in place.
      if (this.wayPoints.Length > 1)
         this.currentAction = state.MOVE;
   }

   IEnumerator DownMovement() {
      if (!this.isMoving[1]) {
         this.timeStarted = Time.time;
         this.startPos = transform.position;
         this.endPos = transform.position + Vector3.down * this.attackHeight;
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
      // Each landing runs the CameraShake coroutine of the CameraController on Camera.main, hosted
      // on this component.
      StartCoroutine(Camera.main.GetComponent<CameraController>().CameraShake(new Vector3(0.5f, 0.5f, 0.5f), 1));
      this.isMoving[1] = false;
      this.hasReached[1] = true;
      this.hasReached[0] = false;
   }

   IEnumerator XZMovement() {
      if (!this.isMoving[2]) {
         this.timeStarted = Time.time;
         this.startPos = transform.position;
         this.endPos = this.wayPoints[this.currentPoint].position;
         // Keeps the current height so the horizontal leg moves only in x and z.
         this.endPos.y = this.startPos.y;
         this.isMoving[2] = true;
      }
      float timeElapsed = 0;
      while (timeElapsed < this.timeToReach) {
         timeElapsed = Time.time - this.timeStarted;
         float percent = timeElapsed / this.timeToReach;
         transform.position = Vector3.Lerp(this.startPos, this.endPos, percent);

         yield return new WaitForEndOfFrame();
      }
      transform.position = this.endPos;
      this.isMoving[2] = false;
      // Turning around at either end makes the visits ping-pong: with three waypoints the targets
      // go 0, 1, 2, 1, 0, 1.
      if (this.currentPoint == 0)
         this.waypointCounter = 1;
      else if (this.currentPoint == this.wayPoints.Length - 1)
         this.waypointCounter = -1;
      this.currentAction = state.ATTACK;
      this.currentPoint += this.waypointCounter;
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
