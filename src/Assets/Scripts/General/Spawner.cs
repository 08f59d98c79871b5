/*
 * Spawns a prefab over the network when enough players are alive, and can also require a living
 * supporter-lane player. Each SpawnObject overload runs the same ConditionCheck and records the
 * outcome in spawned. On success it instantiates obj at this object's position, at a given point,
 * or at a random point in a box.
 */
using UnityEngine;

public class Spawner : MonoBehaviour 
{
    public Transform obj;
    public int ConditionPlayerCount;
    public bool requiredPlayerInSupportLane;
    private Transform spawnedObj;    
    private bool spawned = false;
	
	public virtual void Start () 
	{
        if (Application.isPlaying)
        {
            // The marker's renderer is hidden only while the game runs, so it stays visible in the
            // editor.
            GetComponent<Renderer>().enabled = false;
        }
    }

    protected bool ConditionCheck()
    {                
        // Example: ConditionPlayerCount 2 with only one living player fails, whatever the lane
        // requirement.
        return PlayerManager.GetInstance().GetAlivePlayerList().Count >= ConditionPlayerCount &&
            (requiredPlayerInSupportLane ? CheckForAliveSupporter() : true);
    }

    protected bool CheckForAliveSupporter()
    {
        var playerList = PlayerManager.GetInstance().GetAlivePlayerList();
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i].isSupporterLane)
            {
                return true;
            }
        }

        return false;
    }
        
    public Transform SpawnObject()
    {
        Vector3 pos = transform.position;

        // spawned is overwritten on every call, but spawnedObj keeps the last successful spawn.
        // After a failed call, GetSpawnedObject can still return an earlier object while
        // HasSpawned is false.
        spawned = ConditionCheck() ? true : false;
        
        if (spawned == true)
        {
            spawnedObj = (Transform)Network.Instantiate(obj, pos, obj.rotation, 0);
        }                        
        
        return (spawned ? spawnedObj : null);
    }

    public Transform SpawnObject(ref Vector3 position)
    {
        spawned = ConditionCheck() ? true : false;

        if (spawned == true)
        {
            spawnedObj = (Transform)Network.Instantiate(obj, position, obj.rotation, 0);
        }

        return (spawned ? spawnedObj : null);
    }

    public Transform SpawnObject(ref Vector3 minPos, ref Vector3 maxPos)
    {
        Vector3 randPos;
        // Each axis is drawn independently, so the point lies anywhere in the box between minPos
        // and maxPos.
        randPos.x = Random.Range(minPos.x, maxPos.x);
        randPos.y = Random.Range(minPos.y, maxPos.y);
        randPos.z = Random.Range(minPos.z, maxPos.z);

        spawned = ConditionCheck() ? true : false;

        if (spawned == true)
        {
            spawnedObj = (Transform)Network.Instantiate(obj, randPos, obj.rotation, 0);
        }

        return (spawned ? spawnedObj : null);
    }

    public Transform GetSpawnedObject()
    {
        return spawnedObj;
    }
    
    public bool HasSpawned()
    {
        return spawned;
    }
}
