/*
 * Spawns lightning at random points, each preceded by an indicator. Each call to
 * CallForthLightning that passes its checks spawns the indicator at once and the strike after
 * delaybeforezap. Such calls are spaced at least 0.1 seconds apart and only happen while
 * lightningstrikes_ is above zero.
 */
using UnityEngine;
using System.Collections;

class ElectricSpawner : MonoBehaviour
{
	public Spawner _electricSpawner;
	public Spawner _electricIndicator;
	
	public float delaybeforezap;
	public int lightningstrikes_ { get; set; }
	
	private float e_timeinterval_;
	public float timeinterval;
	
	public int numberofZaps = 5;
	
	private Vector3 maxPos_;
	private Vector3 minPos_;
	
	

	private Vector3 GenerateRandomPos()
	{
		e_timeinterval_ = Time.time + this.timeinterval;
		
		// The box spans the spawner's local scale around its position, shifted 24 units toward
		// negative x.
		Vector3 halfScale = _electricSpawner.transform.localScale / 2;
		minPos_ = _electricSpawner.transform.position - halfScale;
		minPos_.x -= 24;
		
		maxPos_ = _electricSpawner.transform.position + halfScale;
		maxPos_.x -= 24;
		
		lightningstrikes_ = numberofZaps;
		
		Vector3 randomPos;
		randomPos.x = Random.Range(minPos_.x, maxPos_.x);
		randomPos.y = Random.Range(minPos_.y, maxPos_.y);
		randomPos.z = Random.Range(minPos_.z, maxPos_.z);
		
		return randomPos;
		
	}
	
	private IEnumerator launchLightning(float seconds,  Vector3 pos)
	{
		yield return new WaitForSeconds(seconds);
		_electricSpawner.SpawnObject( ref pos);

	}
	public void CallForthLightning()
	{
		if ((Time.time > e_timeinterval_) && (lightningstrikes_ > 0))
		{
		   Vector3 pos = GenerateRandomPos();
           StartCoroutine(launchLightning(delaybeforezap, pos));
		   // Vector3 is a value type, so this offset moves only the indicator; the coroutine
		   // already holds the unshifted point.
		   pos.x += 20;
		   pos.y -= 27;
			_electricIndicator.SpawnObject(ref pos);
			
			e_timeinterval_= Time.time + 0.1f;
			lightningstrikes_ --;
		}

	}

}
