/*
 * Runs one scripted step for a single actor on the server: switching its control state, moving or
 * animating it, destroying it, or spawning a networked actor. Activate stores the target's x and z
 * and, if an actor is set, calls InvokeEvent after delayEventSecond. InvokeEvent then runs
 * EventSequence, which in turn runs ActorScriptedEvent. Control, Idle, Destroy and Spawn steps
 * call ActivateNextEvent at once. Turn, Dash, Walk and Run only start the motion, and the
 * OnAnimationEnd callback later checks whether it is done. If the actor is in the air, the action
 * is deferred through needGroundedBeforeAction and started again from OnLand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Event that will apply a specific movement to an actor eg. player, npc
/// </summary>
public class ActorEvent : EventInterface
{
	/// <summary>
	/// When null, Activate never schedules InvokeEvent, so the step does nothing after isActivated
	/// is set.
	/// </summary>
	protected Actor actor;
	protected bool eventActivated = false;
	/// <summary>
	/// Set when a ground-based action is requested in the air or the actor falls during one. OnLand
	/// clears it and reruns ActorScriptedEvent.
	/// </summary>
	bool needGroundedBeforeAction = false;

	/// <summary>
	/// The actor's position when a Walk or Run starts. It is the start point for the _distance
	/// check when no target is set.
	/// </summary>
	protected Vector3 _refPosition = Vector3.zero;
	/// <summary>
	/// The target's x and z with y set to 0. OnAnimationEnd overwrites y and z with the actor's
	/// values, so only x really differs.
	/// </summary>
	protected Vector3 _targetPosition = Vector3.zero;
	
	/// <summary>
	/// Stays true across repeated Walk/Run calls, so _refPosition is captured only on the first
	/// one.
	/// </summary>
	bool moving = false;
	
	#region INSPECTOR SETTING
	[HideInInspector][SerializeField]
	protected ACTIONEVENTENUM _action = ACTIONEVENTENUM.Action;
	
	[SerializeField][HideInInspector]
	protected string _actionAnimation = "Idle";
	
	[HideInInspector][SerializeField]
	protected Vector3 _speed = Vector3.zero; 
	
	[HideInInspector][SerializeField]
	protected GameObject _target = null; 
	
	[HideInInspector][SerializeField]
	protected int _distance = 0;
	
	[SerializeField][HideInInspector]
	protected float _time = 0;
	
	[SerializeField][HideInInspector]
	protected GameObject _spawnActor = null;
	[HideInInspector][SerializeField]
	protected GameObject _spawnPosition = null;

	static Dictionary<string, int> keyCounts;
	#endregion
	
	#region GETTER & SETTER	

	public ACTIONEVENTENUM Action
	{
		get{	return _action;	}
		set{	_action = value;}
	}
	
	public string ActionAnimation
	{
		get{	return _actionAnimation;}
		set{	_actionAnimation = value;}
	}
	
	public Vector3 Speed
	{
		get{	return _speed;		}
		set{	_speed = value;		}
	}
	
	public GameObject Target
	{
		get{	return _target;		}
		set{	_target = value;		}
	}
	
	public int Distance
	{
		get{	return _distance; 	}
		set{	_distance = value; 	}
	}
	
	public float TimeInSecond
	{
		get{ return _time;	}
		set{	_time = value;	}
	}
	
	public GameObject SpawnActor
	{
		get{	return _spawnActor; 	}
		set{	_spawnActor = value; 	}
	}
	
	public GameObject SpawnPosition
	{
		get{	return _spawnPosition; 	}
		set{	_spawnPosition = value; 	}
	}
	#endregion
	
	/// <summary>
	/// The server sets isActivated before the delay, so callers that check it will not activate the
	/// step twice.
	/// </summary>
	public override void Activate()
	{
		if(!Network.isServer)
			return;

		isActivated = true;
		
		if(_target)
		{
			_targetPosition = new Vector3( _target.transform.position.x, 0, _target.transform.position.z );	
		}
		
		if(actor)
		{
			Invoke("InvokeEvent", delayEventSecond);
		}
		
	}

	// Called when an actor's animation is finish
	public virtual void OnAnimationEnd(string label, GameObject obj)
	{
		// While InvokeEvent is still pending, the step has not started, so callbacks from earlier
		// animations are ignored.
		if( IsInvoking("InvokeEvent") )
			return;
		
		if(label == "Turn")
		{
			if(actor && actor.IsGrounded())
			{
				Debug.Log("************TURN ANIMATION PLAY*****************" );
				// Turn finishes by inverting the current facing. noTurning is raised only around
				// SetFlip.
				bool isFlipped = actor.IsFlipped() ? false : true;
				actor.noTurning = true;
				actor.SetFlip( isFlipped );
				actor.noTurning = false;
				ActivateNextEvent();
			}
		}
		else
		if(label == "Dash")
		{
			if(actor && actor.IsGrounded())
			{
				moving = false;
				actor.SetRunning(false);
				actor.OnMove( 0, 0);
				actor.PlayAnimation( "Idle", true, true, false, false, 0, 0);
				ActivateNextEvent();
			}			
		}
		else
		if(label == "Run" || label.Contains("Walk"))
		{
			// Copying the actor's y and z leaves only x different. For example, target (10,0,5)
			// and actor (4,1,2) give (10,1,2), a distance of 6.
			_targetPosition.y = obj.transform.position.y;
			_targetPosition.z = obj.transform.position.z;
			Vector3 objPosition = _target ? _targetPosition : obj.transform.position;
			Vector3 refPosition = _target ? obj.transform.position : _refPosition;
			float xDiff = Vector3.Distance( objPosition, refPosition );
			
			// only if move more than distance, at the same time, moving left/right direction correctly. 
			bool condition = _target ? 
								( actor.IsFlipped() ? objPosition.x > refPosition.x : objPosition.x < refPosition.x) 
								: xDiff >= _distance;
			
			if(condition)
			{
				moving = false;
				actor.OnMove(0, 0);
				
				if(actor)
				{
					actor.PlayAnimation( "Idle", true, true, false, false, 0, 0);
				}
				
				ActivateNextEvent();
			}			
		}
	}

	// Called when an actor is falling from the ground
	public virtual void OnFall( GameObject obj)
	{
		if( IsInvoking("InvokeEvent") )
			return;
		
		// Only ground-based animations are marked to resume on landing. Jump is not.
		if(ActionAnimation.Contains("Walk") || ActionAnimation == "Run" || ActionAnimation == "Turn" || ActionAnimation == "Dash" || ActionAnimation.Contains("Idle") )
		{
			needGroundedBeforeAction = true;
		}
	}

	// Called when an actor touch the ground
	public virtual void OnLand( GameObject obj)
	{
		if( IsInvoking("InvokeEvent") )
			return;
		
		// A Jump step completes on landing. Ground-based steps restart only if they were deferred,
		// and movement is stopped first.
		if( Action == ACTIONEVENTENUM.Action )
		{
			if(ActionAnimation == "Jump")
			{
				ActivateNextEvent();
			}
			else
			if(ActionAnimation.Contains("Walk") || ActionAnimation == "Run" || ActionAnimation == "Turn" || ActionAnimation == "Dash" || ActionAnimation.Contains("Idle") )
			{
				if(needGroundedBeforeAction)
				{
					actor.OnMove( 0, 0 );
					needGroundedBeforeAction = false;
					StartCoroutine( ActorScriptedEvent() );
				}
			}
		}
	}
	
	protected void InvokeEvent()
	{
		eventActivated = true;
		StartCoroutine( EventSequence() );
	}
	
	protected virtual IEnumerator EventSequence()
	{
		yield return StartCoroutine( ActorScriptedEvent() );
	}
	
	// Command to actor will be execute in OnAnimationEnd()
	protected virtual IEnumerator ActorScriptedEvent()
	{
		// Each case either finishes with ActivateNextEvent or leaves completion to OnAnimationEnd
		// or OnLand. The buffered RPCs also reach clients that join later.
		switch( Action )
		{
		case ACTIONEVENTENUM.DisableControl:
			
			if(actor)
			{
				actor.GetComponent<NetworkView>().RPC("NetworkSetNextState", RPCMode.AllBuffered, new object[]{"Event"} );
				actor.PlayAnimation( "Idle", true, true, false, false, 0, 0);
			}
			ActivateNextEvent();
			break;
			
		case ACTIONEVENTENUM.EnableControl:
			
			if(actor)
			{
				actor.GetComponent<NetworkView>().RPC("NetworkSetNextState", RPCMode.AllBuffered, new object[]{"Default"} );
			}
			ActivateNextEvent();
			break;
			
		case ACTIONEVENTENUM.Action:
			
			switch(ActionAnimation)
			{
				case "Turn":
					
					if(actor)
					{
						if( actor.IsGrounded() )
						{
							actor.SetRunning( false );
							// A false return from PlayAnimation means no Turn animation end will
							// arrive, so the step advances here.
							bool status = actor.PlayAnimation( "Turn", false, true, false, false, 0, 0);
							
							if(status == false)
							{
								ActivateNextEvent();
							}
						}
						else
						{
							needGroundedBeforeAction = true;
						}
					}
					break;
				
				case "TalkIdle":
				case "Idle":
					
					if(actor)
					{
						if( actor.IsGrounded() )
						{
							actor.SetRunning( false );
							actor.PlayAnimation( ActionAnimation, true, false, false, false, 0, 0);
							ActivateNextEvent();
						}
						else
						{
							needGroundedBeforeAction = true;
						}
					}
					break;
					
				case "Walk2":
				case "Walk":
					
					if(actor)
					{
						if( actor.IsGrounded() )
						{
							// Only x reaches OnMove, scaled by frame time and negated when
							// flipped. For example, _speed (2,0,0) at deltaTime 0.02 gives 0.04,
							// or -0.04 when flipped. A zero speed plays Idle and does not advance.
							Vector3 actualSpeed = actor.IsFlipped() ? _speed * -1 * Time.deltaTime : _speed * Time.deltaTime;
							if(actualSpeed.magnitude > 0)
							{
								actor.SetRunning( false );
								actor.OnMove( actualSpeed.x, 0);
								
								if(moving == false)
								{
									_refPosition = actor.gameObject.transform.position;
								}
								actor.PlayAnimation( "Walk", true, true, false, false, 0, 0);
								moving = true;
							}
							else
							{
								actor.PlayAnimation( "Idle", true, true, false, false, 0, 0);
							}
						}
						else
						{
							needGroundedBeforeAction = true;
						}
					}
					break;
					
				case "Dash":
					
					if(actor)
					{
						if( actor.IsGrounded() )
						{
							Vector3 actualSpeed = Vector3.zero;
							// Dash uses a unit direction from facing and ignores _speed.
							actualSpeed.x = actor.IsFlipped() ? -1 : 1;
							
							actor.SetRunning(true);
							actor.OnMove( actualSpeed.x, 0);
							actor.PlayAnimation( "Dash", false, true, true, false, 0, 0);
							moving = true;
						}
						else
						{
							needGroundedBeforeAction = true;
						}
					}
					break;
					
				case "Run":
					
					if(actor)
					{
						Debug.Log("Run: actor event is on ground? " + actor.IsGrounded() );
						if( actor.IsGrounded() )
						{
							Vector3 actualSpeed = actor.IsFlipped() ? _speed * -1 * Time.deltaTime : _speed * Time.deltaTime;
							if(actualSpeed.magnitude > 0)
							{
								actor.SetRunning(true);
								actor.OnMove( actualSpeed.x, 0);
								
								if(moving == false)
								{
									_refPosition = actor.gameObject.transform.position;
								}
								actor.PlayAnimation( "Run", true, true, false, false, 0, 0);
								moving = true;
							}
							else
							{
								actor.PlayAnimation( "Idle", true, true, false, false, 0, 0);
							}
						}
						else
						{
							needGroundedBeforeAction = true;
						}
					}
					break;
					
				case "Jump":
					
					if(actor)
					{
						actor.SetJump( true );
						
						// Cancelling first leaves a single pending reset, so the jump flag is
						// cleared 0.1 s after the latest jump.
						CancelInvoke("ResetJump");
						Invoke("ResetJump", 0.1f);
					}					
					break;
			}
			
			break;
			case ACTIONEVENTENUM.Destroy:
			if(actor)
			{
				// Non-player actors are removed from their lane's camera (support or main) and
				// destroyed after TimeInSecond. Player actors are returned to Default and released
				// from event control.
				if( !actor.CompareTag("Player"))
				{	
					CameraController cam;
					if( actor.isSupporterLane )
						cam = InGameManager.GetInstance().GetCamController("support");
					else
						cam = InGameManager.GetInstance().GetCamController("main");
					if(cam)
						cam.RemoveTarget( actor.transform );
					
					Invoke( "DestroyActor", TimeInSecond );
				}
				else
				{
					actor.GetComponent<NetworkView>().RPC("NetworkSetNextState", RPCMode.All, new object[]{"Default"} );
					actor.GetComponent<NetworkView>().RPC("SetEventControlled", RPCMode.All, new object[]{false} );
				}
			}
			// The next event starts at once and does not wait for the delayed destroy.
			ActivateNextEvent();
			break;
			
		case ACTIONEVENTENUM.Spawn:
			
			if(SpawnActor)
			{
				Debug.Log( "~~~~~~~~~~~~~ Spawning " + SpawnActor);
				// SpawnPosition must be set whenever SpawnActor is. The copy gets an "_spawn" name
				// suffix on every client.
				GameObject spawnedActor = Network.Instantiate( SpawnActor, SpawnPosition.transform.position, Quaternion.identity, 0) as GameObject;
				spawnedActor.GetComponent<NetworkView>().RPC("SetName", RPCMode.AllBuffered, new object[]{spawnedActor.name + "_spawn"});
				
				Player playerActor = spawnedActor.GetComponent<Player>();
				EnemyLite enemyActor = spawnedActor.GetComponent<EnemyLite>();
				
				if(playerActor)
				{
					// Spawned players are retagged so they no longer match "Player".
					spawnedActor.tag = "SpawnPlayer";
					playerActor.GetComponent<NetworkView>().RPC("SetEventControlled", RPCMode.AllBuffered, new object[]{true} );
				}
				else if(enemyActor)
				{
					enemyActor.GetComponent<NetworkView>().RPC("SetEventControlled", RPCMode.AllBuffered, new object[]{true} );
				}
			}
			ActivateNextEvent();
			break;
		}
		
		yield return null;
	}

	protected void ResetJump()
	{
		if(actor)
		{
			actor.SetJump( false );
		}
	}

	protected void DestroyActor()
	{
		// Removes the actor across the network and locally.
		Network.Destroy( actor.gameObject );
		GameObject.Destroy( actor.gameObject );
		
	}
}
