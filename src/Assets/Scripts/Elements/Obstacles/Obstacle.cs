using UnityEngine;

public abstract class Obstacle : MonoBehaviour {

   public float damage;
   public float hitAngle;
   public float hitForce;

   public string[] attackableTypes;
   // Use this for initialization
   void Start () {
	
   }
	
   // Update is called once per frame
   void Update () {
	
   }
}
