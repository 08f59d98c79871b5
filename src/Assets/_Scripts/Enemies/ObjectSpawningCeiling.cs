/*
 * A server-side trigger volume that drops spawnObj at random points across its x/z footprint. This
 * starts when a collider with one of the listed tags enters. Each entry adds spawnCount to a
 * pending count, which one coroutine drains. Each drop shakes the main or support camera for the
 * interval, spawns the object at the volume's height, and places a warning indicator above the
 * ground found beneath it.
 */
using UnityEngine;
using System.Collections;

public class ObjectSpawningCeiling : MonoBehaviour
{
	public GameObject spawnObj;
	public GameObject warningIndicator;
	
	public float spawnInterval = 2.0f;
	public float spawnIntervalVariance = 0.5f;
	
	public int spawnCount = 3;
	
	public bool isSupportLane;
	
	// For trigger detection
	public string[] colliderType;
	
	// Tracking variables
	protected Vector3 spawnPositionStart = Vector3.zero;
	protected Vector3 spawnPositionEnd = Vector3.zero;

	protected int currentCount = 0;
	protected float currentVariance;
	
	// Use this for initialization
	void Start ()
	{
	    if (Network.isClient) return; // Server Code only

	    spawnPositionEnd = spawnPositionStart = transform.position;
		
		// localScale is taken as the full size, so the bounds are the centre plus or minus half of
		// it: x 10 with scale 4 gives 12 and 8.
		spawnPositionStart.x += transform.localScale.x * 0.5f;
		spawnPositionEnd.x -= transform.localScale.x * 0.5f;
		spawnPositionStart.z += transform.localScale.z * 0.5f;
		spawnPositionEnd.z -= transform.localScale.z * 0.5f;

        currentVariance = UnityEngine.Random.Range(-spawnIntervalVariance, spawnIntervalVariance);
	}
	
	protected void OnTriggerEnter(Collider collider)
	{
		if (Network.isClient) return; // Server Code only

		if (colliderType != null)
		{
			for(int i =0; i < colliderType.Length; i ++)
			{
				if( collider.CompareTag(colliderType[i]) )
				{
					// Only an entry while idle starts the coroutine; an entry during a run adds
					// spawnCount more, so with 3 a second entry mid-run makes three more drops.
					if (currentCount == 0)
						StartCoroutine(SpawningObject());
					else
						currentCount += spawnCount;
				}	
			}
		}
	}
	
	protected IEnumerator SpawningObject()
	{
		currentCount += spawnCount;
		
		while(currentCount != 0)
		{
			// The wait is the interval plus a variance drawn in plus or minus
			// spawnIntervalVariance, so 2 with 0.5 gives 1.5 to 2.5 s, and the camera shake lasts
			// the same time.
			float time = spawnInterval + currentVariance;
			CameraController cam = 	isSupportLane ? InGameManager.GetInstance().GetCamController("support") : InGameManager.GetInstance().GetCamController("main");
			cam.GetComponent<NetworkView>().RPC("NetworkCameraShake", RPCMode.All, new Vector3(1.5f,1.5f,1.5f), time);
			yield return new WaitForSeconds(time);
	
			currentVariance = UnityEngine.Random.Range(-spawnIntervalVariance, spawnIntervalVariance);
			Vector3 randomPosition = new Vector3(UnityEngine.Random.Range (spawnPositionStart.x, spawnPositionEnd.x), transform.position.y, UnityEngine.Random.Range (spawnPositionStart.z, spawnPositionEnd.z));
			Network.Instantiate(spawnObj, randomPosition, Quaternion.identity, 0);
			
			currentCount --;
			
			RaycastHit[] info = Physics.RaycastAll(randomPosition, new Vector3(0,-1,0),999);
				for (int i=0;i < info.Length; i++)
				{
					if (info[i].collider.CompareTag("Ground"))
					{
						// The indicator sits 5 units above the position of the first Ground
						// collider in the downward ray results; with none, it stays at the
						// volume's height.
						randomPosition.y = (info[i].collider.transform.position.y+5);
						break;
					}
				}
				Network.Instantiate(warningIndicator, randomPosition, Quaternion.identity, 0);
		} 
		
	}
	
}
