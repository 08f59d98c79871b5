/*
 * Turns a collider on and off as a block: each frame the collider follows enableBlock, and Reset
 * clears the flag while a coroutine sets it again 0.25 seconds later. faceRight sets the yaw at
 * start and which way the gizmo ticks point.
 */
using UnityEngine;
using System.Collections;

public class PlatformClamp : MonoBehaviour {
   Collider col;
   public bool enableBlock = true;
   public bool faceRight=true;
   
   // Use this for initialization
   void Start () {
      this.col = GetComponent<Collider>();
      // A yaw of 90 degrees points forward along +X; 270 points it along -X.
      transform.eulerAngles = Vector3.up * ((this.faceRight) ? 90 : 270);
   }
   
   // Update is called once per frame
   void Update () {
	   // Applied every frame, so ReEnable's change takes effect on the next Update.
	   col.enabled = this.enableBlock;
   }

   public void Reset() {
      // Outside play mode no coroutine would run to restore enableBlock.
      if (!Application.isPlaying) return;
      this.enableBlock = false;
      StartCoroutine("ReEnable");
   }

   public IEnumerator ReEnable() {
      yield return new WaitForSeconds(0.25f);
      this.enableBlock = true;
   }

   protected void OnDrawGizmos() {
      float dist=20;
      Gizmos.color = Color.green;
      Vector3 top = new Vector3(transform.position.x, transform.position.y - dist, transform.position.z);
      Vector3 bot = new Vector3(transform.position.x, transform.position.y + dist, transform.position.z);
      Gizmos.DrawLine(top, bot);
      if (this.faceRight) {
         Gizmos.DrawLine(top, top + transform.forward * 4);
         Gizmos.DrawLine(bot, bot + transform.forward * 4);
      } else {
         Gizmos.DrawLine(top, top - transform.forward * 4);
         Gizmos.DrawLine(bot, bot - transform.forward * 4);
      }
   }
}
