/*
 * When a player or ride enters the trigger, runs that player's camera along a curved path of
 * nodes, on the server only. ActivatePath takes over the camera, turns the nodes into camera
 * positions and seeds four Hermite control points. ProcessPath then runs one curve segment per
 * node, sliding the control window forward each time, and OnPathComplete hands control back.
 * isActivating blocks overlapping runs.
 */
using UnityEngine;
using System.Collections;

public class CameraPathTrigger : CameraTrigger 
{
	public Transform[] nodes;
	/// <summary>
	/// Index into the translated nodes where the camera stops for pauseDuration seconds; -1 matches
	/// no node.
	/// </summary>
	public int pauseNode = -1;
	public float moveSpeed = 0f;
	public float pauseDuration = 0f;
	/// <summary>
	/// When set, the trigger's own position is appended as a final node, so translatedNodes is one
	/// longer than nodes.
	/// </summary>
	public bool isCloseLoop = false;
	public bool disablePlayerControl = true;
	public bool activateOnceOnly = true;
	
	private Vector3[] hermitCurvePt = new Vector3[4];
	private Transform cameraTr;
	private CameraController cam;
	private bool isActivating = false;
	private int currentNodeID;
	private Vector3[] translatedNodes;
	
	// Use this for initialization
	void Start () 
	{
		// Non-server instances deactivate themselves and never move a camera.
		if(!Network.isServer)
		{
			gameObject.SetActive(false);
			return;
		}
		
		int arrayLength = nodes.Length;
		if(isCloseLoop)	arrayLength++;
		translatedNodes = new Vector3[arrayLength];
	}
	
	protected override void OnTriggerEnter(Collider collider)
	{
		if(!collider.CompareTag("Player") && !collider.CompareTag("Ride")) return;
		cam = collider.GetComponent<Actor>().GetCamera();
		cameraTr = cam.transform;
		
		ActivatePath();

		base.OnTriggerEnter(collider);
	}
	
	/// ===========================================================================================
	/// move internal code
	/// ===========================================================================================
	
	private void ActivatePath()
	{
		if(isActivating) return;
		isActivating = true;
		cam.SetEventControl(true);
		cam.lockPlayers = false;
		if(disablePlayerControl)
		{
			PlayerManager.GetInstance().DisableAllPlayersControl(true);
		}
		
		// Nodes are shifted by the camera's current x/y offset, and z is pinned to the camera's
		// current depth so the path never moves in depth.
		Vector3 camOffset = cam.GetCurrentOffset();
		
		// translate camera path
		float cameraCurrentZ = cameraTr.position.z;
		int index = 0;
		foreach(Transform wayPoint in nodes)
		{
			translatedNodes[index] = wayPoint.position;
			translatedNodes[index].x += camOffset.x;
			translatedNodes[index].y += camOffset.y;
			translatedNodes[index].z = cameraCurrentZ; // no z translation
			index++;
		}
		
		// if close loop
		if(isCloseLoop)
		{
			translatedNodes[index] = transform.position;
			translatedNodes[index].x += camOffset.x;
			translatedNodes[index].y += camOffset.y;
			translatedNodes[index].z = cameraCurrentZ; // no z translation
		}
		
		// curved points
		hermitCurvePt[0] = cameraTr.position;
		hermitCurvePt[1] = cameraTr.position;
		hermitCurvePt[2] = translatedNodes[0];
		hermitCurvePt[3] = translatedNodes[Mathf.Min(1, translatedNodes.Length - 1)];
		currentNodeID = 0;

		// start process path
		StartCoroutine(ProcessPath());
	}
	
	private IEnumerator ProcessPath()
	{
		// Segment time is the straight distance from the second to the third control point divided
		// by moveSpeed.
		float timeBetweenNodes = Vector3.Distance(hermitCurvePt[1], hermitCurvePt[2])/moveSpeed;
		float timeTracker = 0f;
		
		while(currentNodeID < translatedNodes.Length)
		{
			float interpolate = (timeTracker/timeBetweenNodes);
			if(interpolate < 1f)
			{
				cameraTr.position = GlobalFunction.CalculateHermitCurve(hermitCurvePt, timeTracker/timeBetweenNodes);
			}
			else
			{
				// Once the segment's time is used up, the camera snaps exactly onto the node
				// before pausing and moving on to the next segment.
				cameraTr.position = translatedNodes[currentNodeID];
				
				// if is in pause node
				if(currentNodeID == pauseNode)
				{
					float waitTime = 0f;
					while(waitTime < pauseDuration)
					{
						yield return new WaitForEndOfFrame();
						waitTime += Time.deltaTime;
					}
				}
				
				// increment
				currentNodeID++;
				
				// check for the last node
				UpdateHermitCurvePt(translatedNodes[Mathf.Min(currentNodeID + 1, translatedNodes.Length - 1)]);
				timeBetweenNodes = Vector3.Distance(hermitCurvePt[1], hermitCurvePt[2])/moveSpeed;
				timeTracker = 0f;
			}
			yield return new WaitForEndOfFrame();
			// Time is added after the yield, so each segment's first evaluation already includes
			// one frame of time.
			timeTracker += Time.deltaTime;
		}

		OnPathComplete();
	}

	private void OnPathComplete()
	{
		cam.SetEventControl(false);
		cam.lockPlayers = true;
		isActivating = false;
		if(disablePlayerControl)
		{
			PlayerManager.GetInstance().DisableAllPlayersControl(false);
		}
		// Without activateOnceOnly the object stays active, and with isActivating cleared the path
		// can run again on the next entry.
		if(activateOnceOnly)
		{
			gameObject.SetActive(false);
		}
	}
	
	private void UpdateHermitCurvePt(Vector3 lastestPt)
	{
		// Shifts the window one place left, dropping the oldest point.
		for(int i = 0; i < (hermitCurvePt.Length - 1); ++i)
		{
			hermitCurvePt[i] = hermitCurvePt[i+1];
		}
		// key in latest pt
		hermitCurvePt[3] = lastestPt;
	}
}
