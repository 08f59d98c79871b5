/*
 * Swings the object about the Z axis like a pendulum, angle = initialAngle * cos(2π t / period),
 * starting at initialAngle and reaching -initialAngle each half period.
 */
using UnityEngine;

public class Swing : MonoBehaviour {

   float period;
   float startTime;
   public float initialAngle = 90;
   public float gravity = 9.81f;
   public float length=10;
   // Use this for initialization
	void Start () {
      transform.rotation = Quaternion.AngleAxis(this.initialAngle, new Vector3(0, 0, 1));
      // Pendulum period 2π√(length/gravity); with 10 and 9.81 it is about 6.34 seconds.
      this.period = 2 * Mathf.PI * Mathf.Sqrt(this.length / this.gravity);
      this.startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
      float timePeriod = Time.time - this.startTime;
      if (timePeriod <= 0) {
         Debug.Log("Division By 0");
         timePeriod = Mathf.Epsilon;
      }
      float currAngle = this.initialAngle * Mathf.Cos((2 * Mathf.PI) * timePeriod / this.period);

      transform.rotation = Quaternion.AngleAxis(currAngle, new Vector3(0, 0, 1));
	}
}
