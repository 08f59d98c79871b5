/*
 * Applies camera settings when a collider tagged Player or Ride enters this trigger. The settings
 * go to the camera of the entering Actor: zoom, follow offsets, view offsets, direction locks,
 * waypoint use and a movement boundary. The boundary is stored relative to this object and drawn
 * as a yellow box in the editor.
 */
using UnityEngine;

public class CameraTrigger : MonoBehaviour
{
	public float zoomFactor = 0f;
	public float zoomUpdateTime;
	
	// view offset relative to the player boundary when left
	public Vector2 viewLeftOffset;
	
	// view offset relative to the player boundary when right
	public Vector2 viewRightOffset;
	
	// change distance of the camera offset from the player
	public Vector3[] camOffsetPos = new Vector3[3];
	public bool enableUpdateOffset = false;
	public bool useCamWaypoint = false;
	public float camHeightDifferent = 20f;
	
	// lock camera at a direction
	public bool lockLeft = false;
	public bool lockRight = false;
	public bool lockUp = false;
	public bool lockDown = false;
	
	public Rect boundary;

	private SaveDataKeyboard tempKBSetting = null;
	
	protected void Start () 
	{

	}
	
	protected void OnDrawGizmos()
	{
	}
	
	protected virtual void OnTriggerEnter(Collider collider)
	{
		if(!collider.CompareTag("Player") && !collider.CompareTag("Ride")) return;
		CameraController cam = collider.GetComponent<Actor>().GetCamera();
		
		// A zoomFactor of zero or less leaves the current zoom unchanged.
		if(zoomFactor>0) cam.SetZoom(zoomFactor, zoomUpdateTime, false);
		if(enableUpdateOffset)cam.offset = camOffsetPos;
		
		cam.viewLeftOffset = viewLeftOffset;
		cam.viewRightOffset = viewRightOffset;
		cam.SetLockDirection(lockLeft, lockRight, lockUp, lockDown);
		cam.useCamWaypoint = useCamWaypoint;
		
		// Example: a boundary centered at (0,0), 40 wide and 20 high, with the trigger at (100,5)
		// and camHeightDifferent 20, gets center (100,25), so the limits are x 80 to 120 and y 15
		// to 35.
		Rect camboundary = boundary;
		Vector2 center = boundary.center + (Vector2)transform.position;
		center.y += camHeightDifferent;
		camboundary.center = center;
		
		cam.SetMoveLimit(camboundary.xMin, camboundary.xMax, camboundary.yMax, camboundary.yMin);
	}
	
	void OnDrawGizmosSelected()
	{
		// The gizmo leaves out camHeightDifferent, so it draws the box lower than the limits sent
		// to the camera.
		Vector3 pos = transform.position + (Vector3)boundary.center;
		Vector3 boxSize = Vector3.one;
		boxSize.x = boundary.width;
		boxSize.y = boundary.height;
		
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(pos, boxSize);
	}
}
