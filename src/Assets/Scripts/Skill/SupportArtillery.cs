/*
 * Runs an artillery supporter whose player tilts a launch angle and fires one lobbed physics
 * projectile per ammo slot. Each physics step the owning instance changes the angle from
 * horizontal input and redraws a predicted arc, which is also redrawn on the other peers through
 * an RPC. The arc is built by GetTrajectoryPoint from the velocity that GetTrajectoryVelocity
 * returns, and Attack launches the real projectile with that same velocity. Non-client instances
 * turn the arc's first segment into an Aim animation frame. Firing sets isAttacking, which stops
 * aiming until the supporter is deactivated or moves out.
 */
using UnityEngine;

public class SupportArtillery : Supporter {

	public Transform muzzlePoint;
	public Rigidbody projectile;
	public LineRenderer predictionLine;
	public float lob  = 2.5f;
	public float damage = 10f;
	public LayerMask mask;
	public float muzzleScreenDepth = 100f;
	public float leftLimit = 0.3f;
	public int minShootAngle = 45;
	public int maxShootAngle = 90;
	public float impulseForce;
	
	/// <summary>
	/// The first two sampled arc points, which UpdatePredictionLine uses to measure the direction
	/// of the arc's first segment.
	/// </summary>
	private Vector3[] startPointTracker = new Vector3[2] ;
	private int tileSpread = 50;
	private Vector3 startingVelocity;
	private Vector3 targetRaycastStartPt ;
	private RaycastHit targetHitInfo;
	private RaycastHit predictHitInfo;
	/// <summary>
	/// Set true by Attack so that FixedUpdate stops changing the angle and redrawing the arc after
	/// a shot.
	/// </summary>
	private bool isAttacking = false;
	public float minAngle = 25f; //25
	public float maxAngle = 40f; //40
	/// <summary>
	/// Current launch angle in degrees, kept between minAngle and maxAngle by FixedUpdate and sent
	/// to other peers by OnSerializeNetworkView.
	/// </summary>
	private float angle = 30f; //30
	private Vector3 previousTargetPoint;
	private int animAimFrameCount;
	/// <summary>
	/// Aim animation frame derived from the arc direction, also sent to other peers.
	/// </summary>
	private float frame;

	protected override void Start() {
		base.Start();
		
		// The last frame index is stored so that a fully clamped arc angle maps onto the final Aim
		// frame. Only non-clients set it, matching the only place it is read.
		if (!Network.isClient)
			animAimFrameCount = anim.getAnimationTotalFrame("Aim") - 1;
	}
	
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) {
		// With legacy network serialization the same calls write when sending and read when
		// receiving, so the two fields must keep this order on every peer.
		stream.Serialize(ref angle);
		stream.Serialize(ref frame);
	}

	
	protected override void Initialize() {
		base.Initialize();
		
		// The main camera's position, moved to the player's depth.
		targetRaycastStartPt = mainCam.transform.position;
		targetRaycastStartPt.z = player.transform.position.z;
		previousTargetPoint = targetRaycastStartPt;
		// Draws the first arc right away, before any input arrives.
		SetTargetPos();
	}
	
	protected override void OnActivate(Player player) 	{
		target.gameObject.SetActive(true);
	}
	
	protected override void OnDeactivate() 	{
		predictionLine.gameObject.SetActive(false);
		target.gameObject.SetActive(false);
		isAttacking = false;
	
	}
	
	protected override void OnNetworkActivate(Vector3 pos) {
		OnActivate(null);
	}
	
	protected override void OnNetworkDeactivate() {
		OnDeactivate();
	}
	
	protected override void OnAnimationEnd(string label, int frame) {
		switch(label) {
		case "Shoot":
			if ( GetComponent<NetworkView>().isMine ) {
				PlayAnimationLoop("Idle");
				// A Deactivate call scheduled elsewhere is cancelled so that it does not run a
				// second time after this one.
				CancelInvoke("Deactivate");
				Deactivate();
			}
			break;
		}
	}

	protected override void OnAnimationMovedIn() {
		predictionLine.gameObject.SetActive(true);
	}
	
	protected override void OnAnimationMovedOut() {
		predictionLine.gameObject.SetActive(false);
		target.gameObject.SetActive(false);
		isAttacking = false;
	}

	public override void HandleInput(ActorInputEnum input, bool btnPressed, ControlType type) {
		base.HandleInput(input, btnPressed, type);
		
		if (btnPressed) {
			switch(input) {
			case ActorInputEnum.Input_Attack0:
				// Only a press of the first attack input fires, and releases are ignored.
				Attack();
				break;
			}
		}
	}
	
	void Attack() {
		// Each activation allows at most perActivationAmmoCount shots; extra presses do nothing.
		if ( currentShotCount >= perActivationAmmoCount )
			return;

		currentShotCount++;

		// The muzzle position seen by the supporter camera is mapped into the main camera's view
		// at muzzleScreenDepth, so the shot starts where the drawn arc starts.
		Vector3 fireballFired = GlobalFunction.GetCameraToCameraPoint(muzzlePoint.position, cam, mainCam.GetComponent<Camera>(), muzzleScreenDepth);
		Rigidbody fireball = Network.Instantiate(projectile, base.transform.position, projectile.rotation, 0) as Rigidbody;
		fireball.GetComponent<ProjectileLite>().userCam = mainCam;
		
		// position projectile
		
		fireball.transform.position = fireballFired;
		
		// move the fireball
		
		startingVelocity = GetTrajectoryVelocity( impulseForce, angle); 

		// An impulse on a rigidbody changes its velocity by force divided by mass. The shot
		// matches the drawn arc only if its mass is 1 and it starts on a fixed physics step.
		fireball.AddForce(startingVelocity, ForceMode.Impulse);
		
		isAttacking = true;
		predictionLine.gameObject.SetActive(false);
		target.gameObject.SetActive(false);

		// AllBuffered plays Shoot on the other peers and on peers that join later. The local call
		// plays it on this peer directly.
		GetComponent<NetworkView>().RPC( "PlayAnimation", RPCMode.AllBuffered, "Shoot", 0, false);
		PlayAnimation("Shoot", 0, false);
		PlayAudio(sfxFire);
	}

	void FixedUpdate() {
		if (!GetComponent<NetworkView>().isMine)
			return;
	
		if (player == null || isAttacking)
			return;
		
		// Each physics step moves the angle by 0.4 degrees per unit of horizontal input. For
		// example, at 39.8 with full right input it becomes 40.2 and is clamped back to maxAngle,
		// 40.
		angle += moveDirection.x * 0.4f;
		
		if(angle > maxAngle)
		{
			angle = maxAngle;	
		}
		else if(angle < minAngle)
		{
			angle = minAngle;	
		}	
		
		// The arc is redrawn on every physics step while aiming, even when the angle has not
		// changed.
		SetTargetPos();
	}
	
	
	void SetTargetPos() {
		UpdatePredictionLine();
		// Other peers redraw the arc with their own copy of angle, which arrives through
		// serialization.
		GetComponent<NetworkView>().RPC("UpdatePredictionLine", RPCMode.Others);
	}
	
	[RPC]
	void UpdatePredictionLine() {

		// Get the starting position.
		Vector3 startingPosition = GlobalFunction.GetCameraToCameraPoint(muzzlePoint.position, cam, mainCam.GetComponent<Camera>(), muzzleScreenDepth);
		
		startingVelocity = GetTrajectoryVelocity( impulseForce, angle);

		// The line first gets 180 vertices, one per sampled physics step, and is shortened if the
		// arc hits something.
		predictionLine.SetVertexCount(180);
		
		Vector3 previousPoint = startingPosition;
		
		int i = 0;
		for (i = 0; i < 180; i++) {

			// Get a prediction of the trajectory for display.
			Vector3 trajectoryPoint = GetTrajectoryPoint (startingPosition, startingVelocity, i);
			
			Vector3 normal = (trajectoryPoint - previousPoint);
			normal.Normalize();
			
			// Calculate the distance between the two trajectory points.
			float distance = Vector3.Distance (trajectoryPoint, previousPoint);
			
			Vector3 predictionRayStartPt = previousPoint;
			// Every test ray starts at depth 33, the depth the arc reaches in GetTrajectoryPoint,
			// so the ray follows the arc's x and y path in that plane.
			predictionRayStartPt.z = 33f;
			
			// A ray from the previous point along the segment, as long as the segment, finds the
			// first surface in mask that the arc crosses between two samples.
			if (Physics.Raycast(predictionRayStartPt, normal, out predictHitInfo, distance, mask)) {
				Vector3 newTargetPosition = predictHitInfo.point;
				newTargetPosition.y += 0.05f;
				// The target marker sits 0.05 above the hit point.
				target.position = newTargetPosition;
				
				
				if(startPointTracker.Length > i)
					startPointTracker[i] = predictHitInfo.point;
				
				predictionLine.SetPosition(i, predictHitInfo.point);
				// The hit truncates the line to i vertices, and the break leaves i at the hit
				// index.
				predictionLine.SetVertexCount(i);
				break;
				
			}	
			
			// Only indices 0 and 1 are stored, which fits the two-element array.
			if(startPointTracker.Length > i)
				startPointTracker[i] = trajectoryPoint;
			
			previousPoint = trajectoryPoint;
			
			predictionLine.SetPosition(i, trajectoryPoint);
		}


		// The texture repeat grows with the line's vertex count and the angle. For example, with
		// no hit i is 180, and at angle 30 with minAngle 25 the scale is (180 - 10 + 2.5) * 0.5 =
		// 86.25.
		predictionLine.GetComponent<Renderer>().material.mainTextureScale = new Vector2((i - 10 + (angle - minAngle)*0.5f) * 0.5f, 1f); 
		
		
		if ( !Network.isClient ) {
			float trajectoryAngle = GlobalFunction.Vector2ToAngle(startPointTracker[1]-startPointTracker[0]);
			// The first segment's angle is clamped to 45..90 and scaled by 90 onto the Aim frames.
			// For example, 60 degrees with a last frame of 29 gives 60 / 90 * 29 ≈ 19.3, which is
			// sent as frame 19.
			frame = (Mathf.Clamp(trajectoryAngle, minShootAngle, maxShootAngle) / (float)maxShootAngle) * animAimFrameCount;
			// RPCMode.All also runs the animation on this peer.
			GetComponent<NetworkView>().RPC( "PlayAnimation", RPCMode.All, "Aim", (int)frame, true);
		}
	}
	
	/// <summary>
	/// <param name ="startingPosition">Projectile starting position</param>
	/// <param name ="initialVelocity">Initial velocity</param>
	/// <param name ="timestep">Time elapsed after the lauch</param>
	/// </summary>
	Vector3 GetTrajectoryPoint(Vector3 startingPosition, Vector3 initialVelocity, float timestep) 
	{
		// The name aside, this is the length of one physics step in seconds, and timestep counts
		// those steps.
		float physicsFrameRate = Time.fixedDeltaTime;
		Vector3 stepVelocity = initialVelocity * physicsFrameRate;
		Vector3 stepGravity = Physics.gravity * physicsFrameRate * physicsFrameRate;
		
		// The point's depth ramps from 0 at launch to 33 after angle - minAngle + 20 steps and
		// then stays there. For example, at angle 30 and minAngle 25 it reaches 33 after 25 steps.
		float depth = startingPosition.z - 33f * Mathf.Clamp(timestep / (angle - minAngle + 20) , 0, 1);
		
		// The x and y terms equal the position after timestep steps of integration in which
		// gravity updates the velocity before the velocity moves the point, which gives the
		// n(n+1)/2 factor. The forward term replaces the starting z with the ramped depth.
		return startingPosition + timestep * stepVelocity + (timestep * timestep + timestep) * stepGravity / 2f - Vector3.forward * depth; 
		
	}
	
	/// <summary>
	/// <param name ="constantForce"> force to fire the bullet</param>
	/// </summary>
	public Vector3 GetTrajectoryVelocity(float constantForce, float shootingAngle) {
		// The direction lies in the x-y plane at shootingAngle, and the speed grows by 3 for each
		// degree above 20. For example, at 30 degrees the speed is constantForce + 30.
		return new Vector3(Mathf.Cos(shootingAngle*Mathf.Deg2Rad) , Mathf.Sin(shootingAngle * Mathf.Deg2Rad)) * (constantForce + (shootingAngle - 20) * 3 );
		
	}
}
