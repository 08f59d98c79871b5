/*
 * When a player enters the volume, the server fires every listed Spawner. With triggerOnce it then
 * destroys itself; otherwise it re-enables the collider after a ten-second wait.
 */
using UnityEngine;
using System.Collections;

class SpawnerTrigger : MonoBehaviour 
{
	public bool triggerOnce = false;
    public Spawner[] SpawnerList;
	
	void Start () 
	{
        if (Application.isPlaying)
        {
            GetComponent<Renderer>().enabled = false;
        }
	}

	void OnTriggerEnter(Collider collider)
	{
        if (collider.CompareTag("Player"))
        {
            // The collider is disabled before the server check, so on clients it stays off.
            GetComponent<Collider>().enabled = false;

            if (!Network.isServer)
            {
                return;
            }

            if (!triggerOnce)
			    StartCoroutine(SpawnCoroutine());
            else
                SpawnOnce();
        }
	}

	private IEnumerator SpawnCoroutine()
	{		
		yield return StartCoroutine(Spawn());
		GetComponent<Collider>().enabled = true;
	}

	private IEnumerator Spawn()
	{
		foreach (var spawn in SpawnerList)
		{
			Debug.Log("Spawn object " + spawn.name + " " + spawn.obj);
			spawn.SpawnObject();
		}
		yield return new WaitForSeconds(10f);
	}

    private void SpawnOnce()
    {
        foreach (var spawn in SpawnerList)
        {
            Debug.Log("Spawn object " + spawn.name + " " + spawn.obj);
            spawn.SpawnObject();
            // Destroy takes effect at the end of the frame, so the loop still reaches every
            // spawner.
            Destroy(gameObject);
        }        
    }
}
