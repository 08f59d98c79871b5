/*
 * Runs a locked arena fight: once every living player of the matching lane has entered the
 * trigger, it holds the camera between two x bounds, takes in enemies already inside them and
 * spawns enemies wave by wave from spawners. Spawned enemies report deaths through OnEnemyDead,
 * which drops them from enemyDeadList; when that list empties the next wave is scheduled, or after
 * the last wave the containment is unlocked. Unlocking restores the camera's lock flag, zooms back
 * out, clears the move limit and calls ActivateNextEvent. A static reference to the running battle
 * stops another trigger from starting alongside it and lets CheatUnlockContainment end it. Player
 * entry is processed only on the network server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
public class BattleTrigger : EventInterface
{
	/// <summary>
	/// ALLDEADTHENSPAWN spawns batches of up to perWaveLimit after the previous batch has all died;
	/// CONTINUOUS spawns one spawner per call, and Update tops up while fewer than perWaveLimit
	/// spawned enemies remain.
	/// </summary>
	public enum SPAWNTYPE
	{
		ALLDEADTHENSPAWN,
		CONTINUOUS
	}
	
	/// <summary>
	/// Setting this while a battle is active makes the next Update reset it and unlock the
	/// containment.
	/// </summary>
	public bool unlockBoundary = false;
	/// <summary>
	/// Distances from the trigger's x; a value of zero or less gives an absolute bound of 0.
	/// Example: trigger at x=50 with blockLeft=10 gives absoluteBlockLeft=40.
	/// </summary>
	public float blockLeft = 0f;
	public float blockRight = 0f;
	public float camLockZoom = 1.0f;
	public float camUnlockZoom = 1.0f;
	/// <summary>
	/// Zero or less, or at least the wave's spawner count, spawns the whole wave at once.
	/// </summary>
	public int perWaveLimit = 0;
	public int depthMoveLimit = 12;
	
	public WaveData[] waveList;
	public bool isSupportLane;
	public AudioClip hasMusic;
	
	/// <summary>
	/// Applied only when exactly two or three players are alive; other counts leave health
	/// unchanged.
	/// </summary>
	public float twoPlayerHPMultiplier = 1.8f;
	public float threePlayerHPMultiplier = 2.6f;
	
	public float spawnInterval = 0;
	/// <summary>
	/// Indexed by wave, with effect and offset arrays parallel to that wave's spawner array.
	/// </summary>
	public DeadEventData[] deadEventList;
	
	protected List<Player> collidedPlayerList = new List<Player>();
	/// <summary>
	/// enemyList also holds enemies already in the arena, while enemyDeadList holds only spawned
	/// enemies still alive, so only spawned ones decide when a wave ends. deadEffect and
	/// deadEffectOffset gain one entry per enemy added to enemyList so their indices match.
	/// </summary>
	protected List<EnemyLite> enemyList = new List<EnemyLite>();
	protected List<EnemyLite> enemyDeadList = new List<EnemyLite>();
	protected List<EventInterface> deadEffect = new List<EventInterface>();
	protected List<Vector3> deadEffectOffset = new List<Vector3>();
	
	/// <summary>
	/// currentWave indexes waveList; currentIndex is the next spawner within the wave when it is
	/// spawned in parts.
	/// </summary>
	protected int currentWave = 0;
	protected int currentIndex = 0;
	
	protected bool activeContainment = false;
	[HideInInspector]
	public float absoluteBlockLeft = 0f;
	[HideInInspector]
	public float absoluteBlockRight = 0f;
	
	protected CameraController cam;
	
	/// <summary>
	/// The battle currently running, or null; cleared on unlock.
	/// </summary>
	private static BattleTrigger me;
	
	/// <summary>
	/// The camera's lockPlayers value before the battle, restored on unlock.
	/// </summary>
	private bool currentCameraLockPlayer = true;
	private bool battleCompleted = false;
	/// <summary>
	/// True when an EventManager is set, in which case the battle waits for Activate and its delay.
	/// </summary>
	private bool isEventTriggered = false;
	private bool hasTriggerEnter = false;
	private bool isEventReady = false;
	
	private bool isspawning = false;
	
	private float unlocktimer = 0f;
	
	public float spawnvariance = 0f;
	
	public SPAWNTYPE spawntype = SPAWNTYPE.ALLDEADTHENSPAWN;
	
	protected virtual void Start()
	{
		// Hides the trigger volume during play.
		if (Application.isPlaying)
		{
			if (GetComponent<Renderer>())
				GetComponent<Renderer>().enabled = false;
		}
		
		absoluteBlockLeft = blockLeft > 0 ? transform.position.x - blockLeft : 0;
		absoluteBlockRight = blockRight > 0 ? transform.position.x + blockRight : 0;
		
		isEventTriggered = EventManager != null;
		isEventReady = false;
	}
	
	/// <summary>
	/// Draws the two bounds as vertical yellow lines reaching 10 units above and below the trigger.
	/// </summary>
	protected void OnDrawGizmos()
	{
		float height = 10.0f;
		Gizmos.color = Color.yellow;
		
		Vector3 p1 = new Vector3(transform.position.x - blockLeft, transform.position.y - height, transform.position.z);
		Vector3 p2 = new Vector3(transform.position.x - blockLeft, transform.position.y + height, transform.position.z);
		Gizmos.DrawLine(p1, p2);
		
		p1 = new Vector3(transform.position.x + blockRight, transform.position.y - height, transform.position.z);
		p2 = new Vector3(transform.position.x + blockRight, transform.position.y + height, transform.position.z);
		Gizmos.DrawLine(p1, p2);
	}
	
	/// <summary>
	/// isEventReady becomes true only after delayEventSecond, through InvokeEvent.
	/// </summary>
	public override void Activate()
	{
		isActivated = true;
		isEventReady = false;
		Invoke("InvokeEvent", (delayEventSecond));
	}
	
	private void InvokeEvent()
	{
		isEventReady = true;
	}
	
	protected void OnTriggerEnter(Collider collider)
	{
		// Entries are ignored once the battle is tracking enemies.
		if (enemyList.Count > 0)
			return;
		
		if (collider.CompareTag("Player"))
		{
			// in case that it is already in queue, we dont add again
			hasTriggerEnter = true;
			
			// hasTriggerEnter is set before this check, so clients record entry too.
			if (!Network.isServer)
				return;
			
			// A player already counted is not added twice.
			if (collidedPlayerList.Count > 0)
			{
				for (int i = 0; i < collidedPlayerList.Count; ++i)
				{
				  if (collidedPlayerList[i] == collider.GetComponent<Player>())
					return;
				}	
			}
				
			collidedPlayerList.Add(collider.gameObject.GetComponent<Player>());
			
			//check if all players are in box, then spawn remaining enemies
			List<Player> tempAllPlayerList = PlayerManager.GetInstance().GetAlivePlayerList();
			
			List<Player> allplayersMain = new List<Player>();
			List<Player> allplayersSupport = new List<Player>();
			for (int i = 0; i < tempAllPlayerList.Count; ++i)
			{
				if (tempAllPlayerList[i].isSupporterLane)
				{
					allplayersSupport.Add(tempAllPlayerList[i]);
				} else {
					allplayersMain.Add(tempAllPlayerList[i]);
				}
			}
			
			// The entered count is compared with the living players of this trigger's lane.
			// Example: two main and one support player alive; a main-lane battle starts when the
			// second entry arrives.
			if ((isSupportLane && collidedPlayerList.Count == allplayersSupport.Count) ||
				(!isSupportLane && collidedPlayerList.Count == allplayersMain.Count))
			{
				// Uses the camera of the player whose entry completed the count, and disables the
				// collider so the battle starts only once.
				cam = collider.GetComponent<Player>().GetCamera();
				currentCameraLockPlayer = cam.lockPlayers;
				cam.lockPlayers = true;
				GetComponent<Collider>().enabled = false;
				
				if (isEventTriggered)
				{
					// Starts at once only if activated, the delay has passed and no other battle
					// is running; otherwise WaitForActivate polls the two flags each frame.
					if (isActivated && isEventReady && me == null)
						ActivateBattle();
					else
						StartCoroutine(WaitForActivate());
				} else 
					ActivateBattle();
			}
		}
	}
	
	private IEnumerator WaitForActivate()
	{
		while (!isActivated || !isEventReady)
			yield return new WaitForEndOfFrame();
		
		ActivateBattle();
	}
	
	/// <summary>
	/// On the server, for a battle with no enemies yet, takes the lane's camera by tag and starts
	/// the battle if a player has entered and none is running.
	/// </summary>
	private void ActivateRoutine()
	{
		//no enemy in scene, we just end it
		if (enemyList.Count == 0 && Network.isServer)
		{
			if (!isSupportLane)
			{
				cam = InGameManager.GetInstance().GetCamController("main");
				currentCameraLockPlayer = cam.lockPlayers;
				cam.lockPlayers = true;
			} else {
				cam = InGameManager.GetInstance().GetCamController("support");
				if (cam)
				{
					currentCameraLockPlayer = cam.lockPlayers;
					cam.lockPlayers = true;	
				}
			}
			Debug.Log("~~~~~~~~~~~ activate routine " +hasTriggerEnter + " " +me);
			if (me == null && hasTriggerEnter)
				ActivateBattle();
		}
	}
	
	protected void InitEnemy(EnemyLite enemy, Spawner spawner)
	{
		// The depth offset is placed relative to the camera's zCenterPos.
		enemy.randomZ = GlobalFunction.GetEnemyRandomZ() + 1.5f;
		
		Vector3 position = enemy.transform.position;
		
		CameraController targetCam = enemy.GetCamera();
		
		
			// Prefers the battle's camera, falling back to the lane's camera by tag.
			if (cam != null)
			{
				targetCam = cam;
			} else {
				string camTag = enemy.isSupporterLane ? "support" : "main";
				targetCam = InGameManager.GetInstance().GetCamController(camTag);
			}
		
		position.z = targetCam.zCenterPos + enemy.randomZ;
		enemy.transform.position = position;
		
		
		int playerCount = PlayerManager.GetInstance().GetAlivePlayerList().Count;
		
		// maxHealthPoint itself is multiplied, then copied to healthPoint. Example: max 100 with
		// two players gives 180 for both.
		switch(playerCount)
		{
			case 2:
				enemy.healthPoint = (enemy.maxHealthPoint *= twoPlayerHPMultiplier);
				break;
			case 3:
				enemy.healthPoint = (enemy.maxHealthPoint *= threePlayerHPMultiplier);
				break;
		}
		
		AddEnemyToContainment(enemy);
		// Hides the enemy on all peers; it starts unspawned with JumpToPoint at its spawner. The
		// cast requires the spawner to be an EnemySpawner.
		enemy.GetComponent<NetworkView>().RPC("EnableRenderer", RPCMode.All, false);
		enemy.isEventControlled = false;
		enemy.isSpawned = false;
		enemy.JumpToPoint = spawner.transform.position;
		enemy.mySpawner = (EnemySpawner)spawner;
		
		enemy.waveNumber = currentWave;
		
		// Enemies from spawners right of the trigger are flipped, with noTurning held around
		// SetFlip.
		if (spawner.transform.position.x > transform.position.x)
		{
			enemy.noTurning = true;
			enemy.SetFlip(true);
			enemy.noTurning = false;
		}
	}
	
	/// <summary>
	/// Spawns every spawner of the current wave; a null SpawnObject result adds nothing, and
	/// effects are read by spawner index.
	/// </summary>
	protected void SpawnAllEnemy()
	{
		Transform tempObj;
		EnemyLite enemy;
		
		Spawner[] spawners = waveList[currentWave].enemyList;
		
		// When deadEventList is non-empty it needs an entry for the current wave, with arrays at
		// least as long as its spawners.
		EventInterface[] effects = deadEventList != null ? (deadEventList.Length > 0 ? deadEventList[currentWave].deadEffectList : null) : null;
		Vector3[] offset = deadEventList != null ? (deadEventList.Length > 0 ? deadEventList[currentWave].value : null) : null;
		
		
		for (int i=0; i<spawners.Length; ++i)
		{
			tempObj = spawners[i].SpawnObject();
			if (tempObj)
			{
				enemy = tempObj.GetComponent<EnemyLite>();
				
				InitEnemy(enemy, spawners[i]);
				
				enemyList.Add(enemy);
				enemyDeadList.Add(enemy);
				
				if (effects != null)
				{
					deadEffectOffset.Add(offset[i]);
					deadEffect.Add(effects[i]);
				} else {
					deadEffect.Add(null);
					deadEffectOffset.Add(Vector3.zero);
				}
			}
		}
	}
	
	/// <summary>
	/// cam must already be set. Records this as the running battle, overrides the camera lock
	/// direction and limits movement to the bounds.
	/// </summary>
	public virtual void ActivateBattle()
	{
		me = this;	
		
		
		activeContainment = true;
		// to not engage with imaginary hit enemy, we have to add out the enemy nearby and change the container
		
		cam.SetOverrideLockDirection(true);
		cam.SetMoveLimit(absoluteBlockLeft, absoluteBlockRight, 0, 0);
		
		// Enemies strictly between the bounds in the same lane join enemyList only, so they never
		// hold back wave progress.
		EnemyLite[] enemies = FindObjectsOfType(typeof(EnemyLite)) as EnemyLite[];
		foreach(EnemyLite enemy in enemies)
		{
			if (enemy.transform.position.x > absoluteBlockLeft)
			{
				if (enemy.transform.position.x < absoluteBlockRight)
				{
					if (enemy.isSupporterLane == isSupportLane)
					{
						enemyList.Add(enemy);
						enemy.containment = this;
						deadEffect.Add(null);
						deadEffectOffset.Add(Vector3.zero);
					}
				}
			}
		}
		
		if (camLockZoom > 0)
			cam.SetZoom(camLockZoom, 1.0f);
		
		SpawnEnemies();
		
	}
	
	/// <summary>
	/// Detection and chase ranges are twice the arena width. Example: blockLeft 10 and blockRight
	/// 15 give 50.
	/// </summary>
	public void AddEnemyToContainment(EnemyLite enemy)
	{
		enemy.leftBlockdist = absoluteBlockLeft;
		enemy.rightBlockdist = absoluteBlockRight;
		enemy.containment = this;
		
		enemy.detectRange = (blockLeft + blockRight) * 2;
		enemy.StopChaseRange = (blockLeft + blockRight) * 2;
		
		enemy.depthMoveLimit = depthMoveLimit;
		enemy.isSupporterLane = isSupportLane;
	}
	
	/// <summary>
	/// Guarded by activeContainment, so repeat calls do nothing; clearing me lets another battle
	/// start.
	/// </summary>
	public void UnlockContainment()
	{
		Debug.Log ("UnlockContainment");
		if (activeContainment)
		{
			activeContainment = false;
			StartCoroutine(UnlockContainmentCamZoom());
			me = null;
			if (cam != null)
				cam.lockPlayers = currentCameraLockPlayer;
			battleCompleted = true;
			
			if (hasMusic != null)
				SoundManager.GetInstance().FadeOutBgmForSfx(hasMusic);
			
			ActivateNextEvent();
		}
	}
	
	/// <summary>
	/// Three paths: whole wave at once, a batch, or one continuous spawn. Each advances currentWave
	/// once the wave's spawners are used up.
	/// </summary>
	protected void SpawnEnemies()
	{
		Transform tempObj;
		EnemyLite enemy;
		
		Spawner[] spawners = waveList[currentWave].enemyList;
		
		EventInterface[] effects = deadEventList != null ? (deadEventList.Length > 0 ? deadEventList[currentWave].deadEffectList : null) : null;
		Vector3[] offset = deadEventList != null ? (deadEventList.Length > 0 ? deadEventList[currentWave].value : null) : null;
		
		if (perWaveLimit <= 0 || 
			 perWaveLimit >= spawners.Length)
		{
			SpawnAllEnemy();
			currentWave++;
		} else {
			
			
			if (spawntype == SPAWNTYPE.ALLDEADTHENSPAWN)
			{
				// Example: five spawners with limit 2 give indices 0–1, then 2–3, then 4, where
				// the loop reaches the end and moves to the next wave.
				int counter = currentIndex + perWaveLimit;
				while (currentIndex < counter)
				{
					if (currentIndex >= spawners.Length)
					{
						currentWave++;
						currentIndex = 0;
						return;
					}
					
					tempObj = spawners[currentIndex].SpawnObject();
					if (tempObj)
					{
						enemy = tempObj.GetComponent<EnemyLite>();
						
						InitEnemy(enemy, spawners[currentIndex]);
						
						enemyList.Add(enemy);
						enemyDeadList.Add(enemy);
						
						if (effects != null)
						{
							deadEffectOffset.Add(offset[currentIndex]);
							deadEffect.Add(effects[currentIndex]);
						} else {
							deadEffect.Add(null);
							deadEffectOffset.Add(Vector3.zero);
						}
					}
					
					currentIndex++;
				}
				
				// Advances when a batch ends exactly on the last spawner, e.g. four spawners with
				// limit 2 after the second batch.
				if (currentIndex >= spawners.Length)
				{
					currentWave++;
					currentIndex = 0;
				}
			} else if (spawntype == SPAWNTYPE.CONTINUOUS) {
				Debug.Log("ENTER CONTINUOUS SPAWN");
				
				// A call after the last spawner only advances the wave and spawns nothing.
				if (currentIndex >= spawners.Length)
				{
					Debug.Log("*********currentIndex exceeded**************");
					currentWave++;
					currentIndex = 0;
					return;
				}
				
				tempObj = spawners[currentIndex].SpawnObject();
				if (tempObj)
				{
					enemy = tempObj.GetComponent<EnemyLite>();
					
					InitEnemy(enemy, spawners[currentIndex]);
					
					enemyList.Add(enemy);
					enemyDeadList.Add(enemy);
					
					if (effects != null)
					{
						deadEffectOffset.Add(offset[currentIndex]);
						deadEffect.Add(effects[currentIndex]);
					} else {
						deadEffect.Add(null);
						deadEffectOffset.Add(Vector3.zero);
					}
				}
				
				currentIndex++;
				
			}
		}
	}
	
	/// <summary>
	/// Finds the enemy by instance id; index stays -1 when it is not tracked. Plays its death
	/// effect, removes it from enemyDeadList and handles the wave once that list is empty.
	/// </summary>
	public virtual void OnEnemyDead(EnemyLite enemy)
	{
		Debug.Log ("*************ENTER ENEMY DEAD******************");
		int index = -1;
		if (enemyList.Count > 0)
		{
		    index = enemyList.FindIndex(x=>x.GetInstanceID() == enemy.GetInstanceID());
		}
		
		Debug.Log ("*************CHECK INDEX******************");
		
		if ( index > -1)
		{
			// effect for death
			if (deadEffect.Count > 0 && deadEffect[index] != null)
			{
				Vector3 offset = deadEffectOffset[index];
				// The offset's x is mirrored for flipped enemies.
				offset.x = enemy.IsFlipped() ? offset.x * -1 : offset.x;
				deadEffect[index].transform.position = enemy.transform.position + offset;
				deadEffect[index].Activate();
			}
		}
		
		Debug.Log ("*************CHECK ENEMYDEAD******************");
		
		if (enemy != null)
		{
			enemyDeadList.Remove(enemy);
		}
		
		if (enemyDeadList.Count == 0)
		{
			HandleWaveSpawn(index);
		}
	}
	
	/// <summary>
	/// Both lists are cleared, dropping arena enemies too. If currentWave has passed the last wave,
	/// unlocks immediately when index is -1, or waits for that enemy's death effect; otherwise
	/// resets the timer and schedules the next spawn.
	/// </summary>
	private void HandleWaveSpawn(int index)
	{
		if (enemyDeadList.Count == 0)
		{
			enemyDeadList.Clear();
			enemyList.Clear();
			
			if (currentWave >= waveList.Length)
			{
				// if it is the last wave, we determine the death animation is finish
				if (index > -1)
				{
					if (deadEffect != null)
					{
						if (deadEffect[index] != null)
						{
							StartCoroutine(DelayUnlockContainment(index));
						}
					}
				} else {
					UnlockContainment();
				}
				
			} else {
				// if there is still wave remaining, we start new wave
				deadEffect.Clear();
				deadEffectOffset.Clear();
				unlocktimer = 0;
				StartCoroutine(DelaySpawnEnemies());
			}
		}
	}
	
	/// <summary>
	/// Waits frame by frame until the effect completes or is destroyed.
	/// </summary>
	private IEnumerator DelayUnlockContainment(int index)
	{
		while(deadEffect[index] != null && !deadEffect[index].HasCompleted())
		{
			if (deadEffect[index] == null)
				break;
			yield return new WaitForEndOfFrame();	
		}
		
		UnlockContainment();
	}
	
	/// <summary>
	/// isspawning stops Update from starting another spawn during the wait, which lasts
	/// spawnInterval plus a random value between 0 and spawnvariance.
	/// </summary>
	protected IEnumerator DelaySpawnEnemies()
	{
		Debug.Log("Enter delay spawn enemies");
		isspawning = true;
		
		if (spawnInterval > 0)
		{
			float randtime = Random.Range(0,spawnvariance);
			yield return new WaitForSeconds(spawnInterval + randtime);
		}
		
		isspawning = false;
		SpawnEnemies();
	}
	
	/// <summary>
	/// Zooms 0.12 past the target over half a second, settles, clears the move limit and eases
	/// smoothTime from 1.5 back to its previous value over 4 seconds.
	/// </summary>
	protected IEnumerator UnlockContainmentCamZoom()
	{
		float zoomValue = 	camUnlockZoom > 0 ? camUnlockZoom : 1.0f;
		
		cam.SetZoom(zoomValue + 0.12f, 0.50f);
		yield return new WaitForSeconds(0.5f);
		
		cam.SetZoom(zoomValue, 0.5f);
		
		cam.SetMoveLimit(0, 0, 0, 0);
		
		StartCoroutine(InterpolateSmoothTime(1.5f, cam.smoothTime, 4.0f));
		cam.SetOverrideLockDirection(false);
	}
	
	/// <summary>
	/// Mathf.Lerp clamps t/duration; the final assignment sets the exact value, and a duration of
	/// zero or less jumps straight to it.
	/// </summary>
	protected IEnumerator InterpolateSmoothTime(float startValue, float currentValue, float duration)
	{
		cam.smoothTime = startValue;
		float t = 0;
		if (duration > 0)
		{
			while(true)
			{
				t += Time.deltaTime;
				cam.smoothTime = Mathf.Lerp(startValue, currentValue, t / duration);
				yield return new WaitForEndOfFrame();
				
				if (t >= duration)
					break;
			}
		}
		
		cam.smoothTime = currentValue;
		
	}
	
	public bool HasCompleted()
	{
		return battleCompleted;
	}

	/// <summary>
	/// While active: honours unlockBoundary; every 3.5 seconds prunes destroyed or under-1-HP
	/// enemies from enemyList; unlocks once enemyList has stayed empty for more than 3.5 seconds.
	/// </summary>
	protected void Update()
	{
		if (activeContainment)
		{
			if (unlockBoundary)
			{
				unlockBoundary = false;
				UnlockContainment();
				return;
			}
			
			if (enemyList.Count > 0)
			{
				unlocktimer += Time.deltaTime;
				
				if (unlocktimer > 3.5f)
				{
					for (int i = 0; i < enemyList.Count; ++i)
					{
						if (enemyList[i] == null)
							enemyList.Remove(enemyList[i]);
						else if (enemyList[i].healthPoint < 1)
							enemyList.Remove(enemyList[i]);
					}
					
					unlocktimer = 0;
				}
			} else {
				unlocktimer += Time.deltaTime;
				
				if (unlocktimer > 3.5f)
				{
					UnlockContainment();
				}
			}
			
			
			// Continuous mode starts a spawn whenever none is pending and fewer than perWaveLimit
			// spawned enemies are alive.
			if (spawntype == SPAWNTYPE.CONTINUOUS)
			{
				if (!isspawning && enemyDeadList.Count < perWaveLimit)
				{
					StartCoroutine(DelaySpawnEnemies());
				}
				
			}
			
		}
	}
	
	/// <summary>
	/// Ends the running battle, if any.
	/// </summary>
	public static void CheatUnlockContainment()
	{
		if (me == null)
			return;
		
		if (me.activeContainment)
		{
			me.UnlockContainment();
		}
	}
	
}
