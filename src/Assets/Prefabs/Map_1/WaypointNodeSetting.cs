/*
 * Defines an editor-placed AI waypoint, chained through nextWaypoint and prevWaypoint and queried
 * at runtime for the reach, target and withdraw ranges. OnDrawGizmos gives new nodes a name,
 * appends each one to the last node created and fills the next node's back link once.
 * OnDrawGizmosSelected keeps targetRange no larger than withdrawRange and draws the range spheres.
 */
using UnityEngine;

public class WaypointNodeSetting : MonoBehaviour {
		
	/// <summary>
	/// Shared by all nodes for the editor session; each rename bumps it, giving names wp1, wp2 and
	/// so on.
	/// </summary>
	protected static int WaypointNodeNameCounter = 0;
	protected static WaypointNodeSetting lastCreatedWaypointNode;
	
	public WaypointNodeSetting nextWaypoint;
	public WaypointNodeSetting prevWaypoint;
	public bool autoPrevWaypoint = true;
	public AiDoneEnum whenDone;
	public AiDirectionEnum direction;
	public AiActionEnum action = AiActionEnum.Guard;
	public Transform target;
	public float waypointRange = 10f;
	public float targetRange = 50f;
	public float withdrawRange = 80f;
	/// <summary>
	/// Holds targetRange as it was at the previous selected-gizmo draw, so the code can tell which
	/// of the two ranges was just edited.
	/// </summary>
	protected float targetRangePeek;
	
	
	void OnDrawGizmosSelected()
	{
		// If targetRange is unchanged since the last draw, then withdrawRange was lowered and
		// targetRange follows it down (target 50, withdraw set to 40 gives target 40). Otherwise
		// targetRange was raised and withdrawRange follows it up.
		if (targetRange > withdrawRange)
		{
			if (targetRange == targetRangePeek)
			{
				targetRange = withdrawRange;
			}
			else
			{
				withdrawRange = targetRange;
			}
			pd.SetDirty(this);
		}
		targetRangePeek = targetRange;
		
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere(transform.position, waypointRange);
		
		if (action == AiActionEnum.Guard)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(transform.position, targetRange);
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(transform.position, withdrawRange);
		}
	}
	
	void OnDrawGizmos()
	{
		// Only nodes still carrying the default name are handled, and renaming them stops this
		// block from running again.
		if (name == "WaypointNode")
		{
			WaypointNodeNameCounter++;
			name = "wp" + WaypointNodeNameCounter;
			if (lastCreatedWaypointNode && !lastCreatedWaypointNode.nextWaypoint)
			{
				lastCreatedWaypointNode.nextWaypoint = this;
			}
			lastCreatedWaypointNode = this;
			pd.SetDirty(this);
		}
		
		// autoPrevWaypoint is cleared on the next node the first time this runs, so its
		// prevWaypoint is filled at most once, and only if it is empty.
		if (nextWaypoint && nextWaypoint.GetIsAutoSetPrev())
		{
			nextWaypoint.SetIsAutoSetPrev(false);
			if (!nextWaypoint.prevWaypoint)
			{
				nextWaypoint.prevWaypoint = this;
			}
			pd.SetDirty(this);
		}
		
		//By setting the color of Gizmos
		//We can either call Gizmos.DrawCube() or Gizmos.DrawWireCube()  

		//Draw a tall blue cube at the position of the waypoint
		Gizmos.color = Color.blue;
		Gizmos.DrawCube(transform.position, new Vector3(0.9f, 20f, 0.9f));
		
		//Draw a cyan wire cube at the position of the waypoint
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireCube(transform.position, new Vector3(2.5f, 2.5f, 2.5f));
		

		if (nextWaypoint != null)
		{
			Gizmos.color = Color.cyan;
			Vector3 offset = new Vector3(0, 5f, 0.3f);
			Gizmos.DrawLine(transform.position + offset, nextWaypoint.transform.position + offset);
		}
		
		if (prevWaypoint != null)
		{
			Gizmos.color = Color.blue;
			Vector3 offset = new Vector3(0, 5f, -0.3f);
			Gizmos.DrawLine(transform.position + offset, prevWaypoint.transform.position + offset);
		}
		
		if (target != null)
		{
			Gizmos.color = Color.red;
			Vector3 offset = new Vector3(0, 5f, 0f);
			Gizmos.DrawLine(transform.position + offset, target.transform.position);
			Gizmos.DrawWireCube(target.transform.position, new Vector3(6f, 6f, 6f));
		}
	}
	
	void SetIsAutoSetPrev(bool value)
	{
		autoPrevWaypoint = value;
	}
	
	bool GetIsAutoSetPrev()
	{
		return autoPrevWaypoint;
	}
	
	/// <summary>
	/// For Guard, measures the target's distance from this waypoint. For Patrol, measures it from
	/// the subject. Any other action returns false. CheckWithdrawRange uses the same rule with
	/// withdrawRange.
	/// </summary>
	public bool CheckTargetRange(Transform subject, Transform target)
	{
		switch (action)
		{
		case AiActionEnum.Guard:
		{
			Vector3 diff = target.position - transform.position;
			if (diff.magnitude < targetRange)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		case AiActionEnum.Patrol:
		{
			Vector3 diff = target.position - subject.position;
			if (diff.magnitude < targetRange)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		default:
			return false;
		}
	}
	
	public bool CheckWithdrawRange(Transform subject, Transform target)
	{
		switch (action)
		{
		case AiActionEnum.Guard:
		{
			Vector3 diff = target.position - transform.position;
			if (diff.magnitude < withdrawRange)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		case AiActionEnum.Patrol:
		{
			Vector3 diff = target.position - subject.position;
			if (diff.magnitude < withdrawRange)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		default:
			return false;
		}
	}
	
	public bool CheckReachDestination(Transform subject)
	{
		if ((pd.XZtoV2(transform.position-subject.transform.position)).magnitude < waypointRange)
		return true;
		else
		return false;
	}
}
