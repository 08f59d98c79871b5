/*
 * Ends the level when a player enters, either at once or after polling until a battle trigger
 * completes or a specific spawned enemy is dead. HandleLevelComplete freezes and saves every
 * player, shows the level-complete image and waits. It then clears the temporary checkpoints and
 * loads the next level, falling back to the first menu level when the next one is past the
 * supported range.
 */
using UnityEngine;
using System.Collections;

public class LevelCompleteTrigger : MonoBehaviour
{
	public enum Condition
	{
		Player,
		AllEnemies,
		SpecificEnemy,
	}
	
	public Condition levelCompleteCondition = Condition.AllEnemies;
	public int nextLevelId = -1;
	public float waitDuration = 1f;
	public EnemySpawner enemySpawner;
	
	public BattleTrigger battleTrigger;
	
	/// <summary>
	/// Set on the first player entry so the check runs only once.
	/// </summary>
	bool isActivated = false;
			
	// Use this for initialization
	void Start () {
	
	}
	
	protected void OnDrawGizmos()
	{
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (isActivated)
			return;
		
		if (other.CompareTag("Player"))
		{
			isActivated = true;
			// The Player condition completes at once unless a battleTrigger is assigned, in which
			// case it waits for that battle just like AllEnemies.
			if (levelCompleteCondition == Condition.Player)
			{
				if (battleTrigger)
				{
					StartCoroutine(CheckCondition());
				}
				else
				{					
					StartCoroutine(HandleLevelComplete(waitDuration, nextLevelId));
				}
			}
			else
			{
				StartCoroutine(CheckCondition());
			}
		}
	}
	
	IEnumerator CheckCondition()
	{
		bool conditionMet = false;
		// Polled once per frame. A missing battleTrigger or enemySpawner counts as met straight
		// away.
		while (!conditionMet)
		{
			if (levelCompleteCondition == Condition.AllEnemies || levelCompleteCondition == Condition.Player)
			{
				if (battleTrigger != null)
				{
					conditionMet = battleTrigger.HasCompleted();
				}
				else
				{
					conditionMet = true;
				}
			}
			else if (levelCompleteCondition == Condition.SpecificEnemy)
			{
				if (enemySpawner != null)
				{
					Transform t = enemySpawner.GetSpawnedObject();
					// A spawned object without EnemyLite counts as met. With no spawned object,
					// the condition is met only after the spawner has spawned, so before the first
					// spawn it keeps waiting.
					if (t)
					{
						EnemyLite el = t.GetComponent<EnemyLite>();
						conditionMet = el != null ? el.isDead : true;
					}
					else
					{
						conditionMet = enemySpawner.HasSpawned() ? true : false;
					}
				}
				else
				{
					conditionMet = true;
				}
			}
			yield return new WaitForEndOfFrame();
		}
		
		if (conditionMet)
		{
			StartCoroutine(HandleLevelComplete(waitDuration, nextLevelId));
		}
	}
	
	public static IEnumerator HandleLevelComplete(float waitTime = 1f, int nextLevelId = -1)
	{	
		PlayerManager.GetInstance().DisableAllPlayersControl(true);
		
		PlayerData[] players = PlayerManager.GetInstance().GetAllPlayerData();
		foreach (PlayerData pd in players)
		{
			if (pd.playerObject == null)
				continue;
			
			pd.playerObject.SavePlayerData(-1, true);
		}
		
		InformationScreen screen = ScreenManager.GetInstance().ScreenActivate(-1, "InformationScreen", true) as InformationScreen;
		screen.ChangeSprite("lvl complete");
		screen.FadeIn();
		screen.FitToScreen(true);
			
		yield return new WaitForSeconds (waitTime);
		
		GlobalValue.tempLastCheckptID = -1;
		GlobalValue.tempLastSupportCheckptID = -1;
		
		// A negative nextLevelId means the stage after the current one. With current stage 3,
		// level 4 loads only if 4 is below supportedNetworkLevels.Length; otherwise the first menu
		// level loads.
		int levelId = nextLevelId >= 0? nextLevelId:GlobalValue.currentStageID + 1;
		NetworkLevelLoad nwLevelLoad = ConnectionManager.GetInstance().GetComponent<NetworkLevelLoad>();
		if (levelId < nwLevelLoad.supportedNetworkLevels.Length)
		{
			PlayerManager.GetInstance().GetComponent<NetworkLevelLoad>().StartLevel(levelId, false);
		}
		else
		{		
			PlayerManager.GetInstance().GetComponent<NetworkLevelLoad>().StartLevel(nwLevelLoad.menuLevels[0], false);
		}
	}
}
