/*
 * Holds two inspector settings for an obstacle: a pathway value from PathEnum and the canJumpOver
 * flag.
 */
using UnityEngine;

public class ObstacleSetting : MonoBehaviour {

   public enum PathEnum {
      None,
      UpOrDown,
      Up,
      Down
   }

   public PathEnum pathway = PathEnum.UpOrDown;
   public bool canJumpOver = true;
}
