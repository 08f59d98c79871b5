/*
 * Moves this object each physics step along a linked chain of waypoint nodes, beginning at
 * waypointStart. FixedUpdate calls ProcessWaypoint, which adopts the start node on the first step,
 * then steps toward the current node until it is within range. On arrival, ProcessWaypointDone
 * reads that node's direction and whenDone settings to pick its next or previous link. The travel
 * sense persists in isWaypointForward from node to node.
 */
using UnityEngine;

public class MovingPlatformSetting : MonoBehaviour
{
    public WaypointNodeSetting waypointStart;
    /// <summary>
    /// Stays null until ProcessWaypoint copies waypointStart into it.
    /// </summary>
    protected WaypointNodeSetting waypointCurrent;

    public float speed = 6f;
    protected float waypointRange = 0.01f;
    /// <summary>
    /// Kept between nodes, so an Inverse node flips whatever sense the previous nodes left.
    /// </summary>
    protected bool isWaypointForward = true;

    public bool isPlatformHeightConstant = false;

    void FixedUpdate()
    {
        ProcessWaypoint();
    }

    protected void OnDrawGizmos()
    {
        if ( waypointCurrent ) {
            Gizmos.color = Color.yellow;
            // The gizmo line ends 5 units above the node rather than at it.
            Vector3 t = new Vector3( 0f, 5f, 0f );
            Gizmos.DrawLine( transform.position, waypointCurrent.transform.position + t );
        } else if ( waypointStart ) {
            Gizmos.color = Color.yellow;
            Vector3 t = new Vector3( 0f, 5f, 0f );
            Gizmos.DrawLine( transform.position, waypointStart.transform.position + t );
        }
    }

    public AiActionEnum GetAiAction()
    {
        if ( waypointCurrent ) {
            return waypointCurrent.action;
        }
        // Guard is reported while no node has been adopted yet.
        return AiActionEnum.Guard;
    }

    public void SetWaypoint( WaypointNodeSetting node )
    {
        // Null is ignored, so at a chain end the platform keeps its final node and arrival
        // handling repeats every step.
        if ( node ) {
            waypointCurrent = node;
        }

    }

    public bool CheckReachDestination()
    {
        if ( waypointCurrent ) {
            if ( pd.XZtoV2(waypointCurrent.transform.position - transform.position).magnitude < waypointRange ) {
                return true;
            }
        }

        return false;
    }

    public void ProcessWaypointDone() {
        if( waypointCurrent ) {
            // Direction is settled before whenDone, so Continue uses the updated sense; for
            // example, forward at an Inverse node becomes reverse and prevWaypoint is chosen.
            switch ( waypointCurrent.direction ) {
                case AiDirectionEnum.Forward:
                    isWaypointForward = true;
                    break;
                case AiDirectionEnum.Reverse:
                    isWaypointForward = false;
                    break;
                case AiDirectionEnum.Inverse:
                    isWaypointForward = !isWaypointForward;
                    break;
            }

            switch ( waypointCurrent.whenDone ) {
                case AiDoneEnum.Continue:
                    if ( isWaypointForward ) {
                        SetWaypoint( waypointCurrent.nextWaypoint );
                    } else {
                        SetWaypoint( waypointCurrent.prevWaypoint );
                    }
                    break;
                // These cases leave the current node unchanged, so the platform stays put and
                // re-enters this method each step.
                case AiDoneEnum.WaitForContainment:
                    break;
                case AiDoneEnum.WaitForTrigger:
                    break;
                case AiDoneEnum.Suicide:
                    break;
            }
        }
    }

    public void ProcessWaypoint() {
        if ( waypointCurrent ) {
            // Any other action neither moves nor advances.
            switch ( waypointCurrent.action ) {
                case AiActionEnum.Move:
                case AiActionEnum.Guard:
                case AiActionEnum.Patrol:
                    if ( CheckReachDestination() ) {
                        ProcessWaypointDone();
                    } else {
                        if ( isPlatformHeightConstant ) {
                            Vector2 direction = pd.XZtoV2(waypointCurrent.transform.position - transform.position);
                            // ClampMagnitude caps the step so it never overshoots; with speed 6
                            // and a 0.02 s step, at most 0.12 units.
                            transform.position += pd.XZtoV3(Vector2.ClampMagnitude(direction, speed * Time.deltaTime));
                        } else {
                            // MoveTowards also stops exactly on the target position.
                            transform.position = Vector3.MoveTowards( transform.position, waypointCurrent.transform.position, speed * Time.fixedDeltaTime );
                        }
                    }
                    break;
            }
        } else if ( waypointStart ) {
            // This step only adopts the node; movement begins on the next step.
            SetWaypoint( waypointStart );
        }
    }

    public Vector3 getCurrentMoveDirection() {
        // Returns the raw offset, whose length is the remaining distance.
        return waypointCurrent.transform.position - transform.position;
    }
}
