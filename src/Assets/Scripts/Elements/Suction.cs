/*
 * Pulls each player in its list toward this object every frame by overwriting that player's
 * CharacterMotor.externalForce; SuctionRange adds and removes players, and removal resets the
 * force to zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class Suction : MonoBehaviour {
   public float range=10f;
   public float strength=1f;
   public float strfactor = 0.1f;
   public bool activate = true;
   private List<Player> players = new List<Player>();

   float SlowVelocity(float strength, float distance) {
      return strength * this.strfactor;
   }
	
   // Use this for initialization
   void Start () {
	
   }
	
   // Update is called once per frame
   void Update () {
      if (!this.activate)
         return;
      if (this.players.Count == 0)
         return;

      foreach (Player player in this.players) {
         Vector3 dir = transform.position - player.transform.position;

         float str = this.strength;
         // Players nearer than range get strength * strfactor instead, e.g. 1 * 0.1 = 0.1, so the
         // pull weakens close in.
         if (dir.magnitude < this.range)
            str = this.SlowVelocity(this.strength, dir.magnitude);

         dir.Normalize();


         CharacterMotor motor = player.GetComponent<CharacterMotor>();
         Vector3 moveDirection = Vector3.zero;

         // Only the signs of x and y matter: each axis gets plus or minus str, z stays 0, and an
         // exactly zero component counts as negative.
         moveDirection.x = dir.x > 0 ? str : -str;
         moveDirection.y = dir.y > 0 ? str : -str;

         motor.externalForce = moveDirection;
      }
   }

   public void AddPlayerList(Player player) {
      if (!player) {
         Debug.Log("Warning, Player assigned is Null");
         return;
      }
      this.players.Add(player);
   }

   public void RemovePlayerList(Player player) {
      foreach (Player p in this.players) {
         if (p.Equals(player)) {
            CharacterMotor motor = p.GetComponent<CharacterMotor>();
            motor.externalForce = Vector3.zero;
            // Returning right after Remove stops the foreach from continuing over the changed
            // list; a player added twice loses only one entry.
            this.players.Remove(player);
            Debug.Log("player removed");
            return;
         }
      }
      Debug.Log("unable to find Player");
   }
}
