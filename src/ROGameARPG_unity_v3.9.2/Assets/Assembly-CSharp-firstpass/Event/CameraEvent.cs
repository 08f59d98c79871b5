/*
 * Hands a camera over to event control and applies the inspector's zoom, offsets, locks and
 * waypoint flag, on the server only. Activate schedules these settings and ActivateNextEvent with
 * the same delay, so the sequence does not wait for the zoom. Zoom applies only when zoomFactor is
 * positive, and offsets only when enableUpdateOffset is set. Locks and view offsets are applied
 * every time.
 */
using UnityEngine;

public class CameraEvent : EventInterface
{
	public Camera camera;
	public float zoomFactor;
	public float zoomUpdateTime;
	public Vector2 viewLeftOffset;
	public Vector2 viewRightOffset;
	public bool enableUpdateOffset;
	public bool lockLeft = false;
	public bool lockRight = false;
	public bool lockUp = false;
	public bool lockDown = false;
	public bool useCamWaypoint = true;
	
	public Vector3[] camOffsetPos = new Vector3[3];
	
	public Transform targetPosition;
	public bool useTargetPosition;
	
	public CameraEvent()
	{
	}
	
	public override void Activate()
	{
		if(!Network.isServer)
			return;
		
		isActivated = true;

		Invoke("InvokeEvent", delayEventSecond );
		Invoke("ActivateNextEvent", delayEventSecond);
	}
	
	void InvokeEvent()
	{
		CameraController cam = camera.GetComponent<CameraController>();
		cam.SetEventControl(true);
		
		Debug.Log("camera controller " + cam);
	
		if(zoomFactor > 0)
		{
			cam.SetZoom( zoomFactor, zoomUpdateTime, false );
		}
		
		if(enableUpdateOffset)
		{    
			cam.offset = camOffsetPos;    
		}    
		
		if(useTargetPosition)
		{            
			cam.SetPosition( (Vector2)targetPosition.transform.position, true );
		}

		cam.viewLeftOffset = viewLeftOffset;
		cam.viewRightOffset = viewRightOffset;
		cam.SetLockDirection(lockLeft, lockRight, lockUp, lockDown);

		cam.useCamWaypoint = useCamWaypoint;
	}	
}
