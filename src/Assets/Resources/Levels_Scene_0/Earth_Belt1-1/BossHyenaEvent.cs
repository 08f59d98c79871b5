/*
 * Scripts a two-hyena boss fight as a chain of coroutines. EventSequence spawns the boss and a
 * blue hyena, plays a camera and teleport entrance, then starts later phases as the boss's health
 * drops. The entrance is split between a coroutine and the animation callbacks.
 * HyenaTeleportEntranceEvent keeps replaying Teleport, while OnAnimationEnd advances the shared
 * teleportIndex and moves the boss, so only those callbacks can end the loop. Both enemies stay in
 * Event state until their phase begins, when SetEventEnemyToCombat releases them.
 */
using UnityEngine;
using System.Collections;

internal class BossHyenaEvent : BossEventTrigger
{
	public BossFightBattleTrigger ReferenceBossBattleTrigger;
	public GameObject BossPrefab;
	public GameObject HyenaBluePrefab;
	public Transform SpawnPoint;
	public Transform[] TeleportPoint;
	public Transform[] CameraPoint;
	public bool showDebugLog;
	
	protected EnemyLite blueHyena;
	protected EnemyLite EnemyHyena;
	/// <summary>
	/// Shared by HyenaEvent, HyenaTeleportEntranceEvent and OnAnimationEnd; it starts at 0 and is
	/// clamped to TeleportPoint.Length - 1, the last point.
	/// </summary>
	protected int teleportIndex = 0;

	protected override IEnumerator EventSequence()
	{
		yield return StartCoroutine(MoveAllPlayerForward());

		yield return StartCoroutine(HyenaEvent());
		
		yield return StartCoroutine(EnablePlayerControls());
		
		// Phases by boss health: at 70% or below the battle trigger starts its next wave. At 40%
		// the battle ends and the blue hyena, held in Event state until now, joins combat inside
		// the containment. At 0 the containment unlocks and the blue hyena is frozen idle before
		// the level completes.
		yield return StartCoroutine(EnemyHPListener(EnemyHyena, 0.7f));
		ReferenceBossBattleTrigger.TriggerNextWave();

		yield return StartCoroutine(EnemyHPListener(EnemyHyena, 0.4f));
		ReferenceBossBattleTrigger.TerminateBattle();
		StartCoroutine(SetEventEnemyToCombat(blueHyena));
		ReferenceBossBattleTrigger.AddEnemyToContainment(blueHyena);
		
		yield return StartCoroutine(EnemyHPListener(EnemyHyena, 0.0f));
		
		ReferenceBossBattleTrigger.UnlockContainment();
		
		blueHyena.SetNextState("Event");
		blueHyena.PlayAnimation("Idle", true, true, false, false, 0f, 0f);
		
		yield return StartCoroutine(LevelCompleteTrigger.HandleLevelComplete(1f, -1));
	}

	/// <summary>
	/// With showDebugLog off the base handler is skipped, and only the boss's own animation ends
	/// are acted on.
	/// </summary>
	public override void OnAnimationEnd(string label, GameObject obj)
	{
		// debug
		if(showDebugLog)
		{
			base.OnAnimationEnd(label, obj);
		}
		
		// check if is boss
		if(obj == EnemyHyena.gameObject)
		{
			if(label == "Teleport")
			{
				// Example with four teleport points: the entrance starts at index 0, and each
				// finished Teleport moves the boss to 1, 2, then 3. On reaching 3 the boss is
				// flipped, plays TeleportFall and the index is held at 3, which ends
				// HyenaTeleportEntranceEvent's loop.
				teleportIndex++;				
				if(teleportIndex >= TeleportPoint.Length - 1)
				{
					EnemyHyena.SetFlip(true);
					EnemyHyena.PlayAnimation("TeleportFall", false, true, true, false, 0f, 0f);
					teleportIndex = (TeleportPoint.Length - 1);
				}
				EnemyHyena.transform.position = TeleportPoint[teleportIndex].position;
			}
			else if(label == "TeleportLand")
			{
				// TeleportLand is reached both from a finished TeleportFall and from OnLand, and
				// either way it settles into Idle.
				EnemyHyena.PlayAnimation("Idle", false, false, false, false, 0f, 0f);	
			}
			else if(label == "TeleportFall")
			{
				EnemyHyena.PlayAnimation("TeleportLand", false, false, false, false, 0f, 0f);	
			}
		}
	}
	
	public override void OnFall(GameObject obj)
	{
		// debug
		if(showDebugLog)
		{
			base.OnFall(obj);
		}
	}

	public override void OnLand(GameObject obj)
	{
		if(obj == EnemyHyena.gameObject)
		{
			EnemyHyena.PlayAnimation("TeleportLand", false, true, false, false, 0f, 0f);
		}
		// debug
		if(showDebugLog)
		{
			base.OnLand(obj);
		}
	}

	protected void HyenaBlueEvent()
	{
		GameObject go = Network.Instantiate(HyenaBluePrefab, SpawnPoint.position, Quaternion.identity, 0) as GameObject;
		blueHyena = go.GetComponent<EnemyLite>();
		
		// change the boss detection range to across screen range x2, used for continue in boss fight when knock to the other side
		blueHyena.detectRange = (ReferenceBossBattleTrigger.blockLeft + ReferenceBossBattleTrigger.blockRight) * 2;
		blueHyena.StopChaseRange = (ReferenceBossBattleTrigger.blockLeft + ReferenceBossBattleTrigger.blockRight) * 2;
		
		ApplyHPModification(blueHyena);
		// Started but not awaited, so the boss's setup goes on while the blue hyena is put into
		// Event state.
		StartCoroutine(InitializeEventEnemy(blueHyena));
	}
	
	protected IEnumerator HyenaEvent()
	{
		GameObject go = Network.Instantiate(BossPrefab, SpawnPoint.position, Quaternion.identity, 0) as GameObject;
		EnemyHyena = go.GetComponent<EnemyLite>();
		
		// change the boss detection range to across screen range, used for continue in boss fight when knock to the other side
		EnemyHyena.detectRange = (ReferenceBossBattleTrigger.blockLeft + ReferenceBossBattleTrigger.blockRight);
		EnemyHyena.StopChaseRange = (ReferenceBossBattleTrigger.blockLeft + ReferenceBossBattleTrigger.blockRight);
		
		ApplyHPModification(EnemyHyena);
		
		// blue hyena
		HyenaBlueEvent();
		
		// Awaited so the boss is in Event state before the teleport points are moved and the
		// camera pans.
		yield return StartCoroutine(InitializeEventEnemy(EnemyHyena));
		
		// if 2D game
		if(!EnemyHyena.ZaxisMovement)
		{
			// Only bosses without Z-axis movement need every teleport point pulled to the camera's
			// depth.
			ApplyTeleportPointModification(EnemyHyena);
		}
		
		ActionTeleport teleportAction = EnemyHyena.GetComponent<ActionTeleport>();
		teleportAction.TeleportPoint = TeleportPoint;
		
		// camera movemnt 1
		Vector3 cameraPosition = cam.GetCurrentPosition();
		// Only x comes from CameraPoint, so the camera keeps its current y and z; CameraPoint
		// needs at least two entries.
		cameraPosition.x = CameraPoint[0].position.x;

		// camera event
		yield return StartCoroutine(CameraEvent(cameraPosition, 0.5f));
		
		// hyena appear
		EnemyHyena.transform.position = TeleportPoint[teleportIndex].position;
		EnemyHyena.PlayAnimation("TeleportFall", false, true, true, false, 0f, 0f);
		
		yield return new WaitForSeconds(1.5f);
		
		// camera movement 2
		cameraPosition.x = CameraPoint[1].position.x;
		// Not awaited, so this 3 second pan runs alongside the teleport entrance.
		StartCoroutine(CameraEvent(cameraPosition, 3f));
		
		yield return StartCoroutine(HyenaTeleportEntranceEvent());
		
		yield return StartCoroutine(CreateBossImageGUI());

		CommenceBattle();
		
		yield return StartCoroutine(CreateBossHPGUI(EnemyHyena));

		yield return StartCoroutine(SetEventEnemyToCombat(EnemyHyena));
		
		EnemyHyena.SetNextState("Idle");
		EnemyHyena.PlayAnimation("Idle", true, true, false, false, 0f, 0f);
		
		cam.SetEventControl(false);
		
	}
	
	/// <summary>
	/// Polls every frame and finishes once health percent is at or below percent; a percent of 0
	/// waits for zero health.
	/// </summary>
	protected IEnumerator EnemyHPListener(EnemyLite enemy, float percent)
	{
		while(enemy.GetHealthPercent() > percent)
		{
			yield return new WaitForEndOfFrame();
		}
	}
	
	protected void CommenceBattle()
	{
		if(ReferenceBossBattleTrigger)
		{
			// The battle trigger gets this event's camera before it is activated.
			ReferenceBossBattleTrigger.SetCamera(cam);
			ReferenceBossBattleTrigger.ActivateBattle();
		}
		else
		{
			Debug.Log("Missing Battle Trigger reference. Unable to commence battle.");
		}
	}
	
	protected IEnumerator HyenaTeleportEntranceEvent()
	{
		// Teleport restarts every 0.5 s, but the index only advances in OnAnimationEnd; with a
		// single teleport point the loop never runs.
		while(teleportIndex < TeleportPoint.Length - 1)
		{
			EnemyHyena.PlayAnimation("Teleport", false, true, true, false, 0f, 0f);	
			yield return new WaitForSeconds(0.5f);
		}
	}
	
	protected IEnumerator InitializeEventEnemy(EnemyLite enemy)
	{
		if(!enemy.ZaxisMovement)
		{
			Vector3 pos = enemy.transform.position;
			CameraController camera;
			if(enemy.GetCamera())
			{
				camera = enemy.GetCamera();
			}
			else if(enemy.isSupporterLane)
			{
				camera = InGameManager.GetInstance().GetCamController ("support");
			}
			else 
			{
				camera = InGameManager.GetInstance().GetCamController ("main");
			}
			
			// randomZ is kept once set, so re-initializing keeps the same depth; a fresh enemy
			// gets a random offset plus 1.5 added to the chosen camera's z centre.
			if(enemy.randomZ == 0f)
			{
				enemy.randomZ = GlobalFunction.GetEnemyRandomZ() + 1.5f; // offset 1.5
			}
			pos.z = camera.zCenterPos + enemy.randomZ;
			enemy.transform.position = pos;
			Debug.Log("initialise enemy "+enemy+" "+pos);
		}
		
		enemy.eventObj = this;
		enemy.noTurning = true;
		// The loop asks for Event again every frame until currentState confirms it.
		while(enemy.currentState != "Event")
		{
			enemy.SetNextState("Event");
			yield return new WaitForEndOfFrame();
		}
	}
	
	protected IEnumerator SetEventEnemyToCombat(EnemyLite enemy)
	{
		enemy.noTurning = false;
		enemy.SetNextState("Idle");
		yield return new WaitForEndOfFrame();
	}

	private void ApplyTeleportPointModification(EnemyLite enemy)
	{
		float defaultZPos = 0f;
		if(!enemy.ZaxisMovement)
		{
			CameraController camera;
			if(enemy.GetCamera())
			{
				camera = enemy.GetCamera();
			}
			else if(enemy.isSupporterLane)
			{
				camera = InGameManager.GetInstance().GetCamController ("support");
			}
			else 
			{
				camera = InGameManager.GetInstance().GetCamController ("main");
			}
			// Every teleport point gets the same z, the camera's z centre plus 1. The scene
			// Transforms themselves are moved, since the array holds references.
			defaultZPos = camera.zCenterPos + 1.0f; // offset 1.0f
		}
		
		for(int i=0; i<TeleportPoint.Length; ++i)
		{
			Transform teleportTransform = TeleportPoint[i];
			Vector3 pos = teleportTransform.transform.position;
			pos.z = defaultZPos;
			teleportTransform.transform.position = pos;
			
			// save back
			TeleportPoint[i] = teleportTransform;
		}
	}
}
