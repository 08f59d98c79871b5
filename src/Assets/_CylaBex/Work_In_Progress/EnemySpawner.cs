/*
 * A Spawner subclass whose Start does nothing. DuplicateSpawner creates a new sibling object and
 * copies the name, obj, ConditionPlayerCount, local position and local scale, but not swfPlayer or
 * rotation.
 */
using UnityEngine;

public class EnemySpawner : Spawner
{
	public SwfexPlayer swfPlayer;
	
	
	// for dual laned spawner, duplicate both the spawners
	public EnemySpawner DuplicateSpawner()
	{
		GameObject spawnObj = new GameObject("GameObject");
		EnemySpawner spawner = spawnObj.AddComponent<EnemySpawner>();
		spawner.name = name;
		spawner.obj = obj;
		spawner.ConditionPlayerCount = ConditionPlayerCount;
		spawner.transform.parent = transform.parent;
		spawner.transform.localPosition = transform.localPosition;
		spawner.transform.localScale = transform.localScale;
		return spawner;
	}
	
	public override void Start()
	{
	}
}
