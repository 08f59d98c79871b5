/*
 * Moves this object toward a target over a set time. While moving, it sets the material's _Level
 * property from how far its z has gone past the starting depth.
 */
using UnityEngine;
using System.Collections;

public class BlurByDepth : MonoBehaviour 
{
	public float maxDistance = 100;
	
	// move
	private float startDepth, finishTime;
	private Vector3 endPoint;
	
	// Use this for initialization
	void Start () 
	{
		startDepth = transform.position.z;
	}
	
	public void Move(Vector3 targetPos, float timeToFinish)
	{
		endPoint = targetPos;
		finishTime = timeToFinish;
		// Stopping the coroutine by name first keeps only one move running at a time.
		StopCoroutine("MoveEvent");
		StartCoroutine("MoveEvent");
	}
	
	private IEnumerator MoveEvent()
	{
		Vector3 startPoint = transform.position;
		float timeTaken = 0;
		
		while(timeTaken < finishTime)
		{
			transform.position = Vector3.Lerp(startPoint, endPoint, timeTaken/finishTime);

			if(GetComponent<Renderer>().material.HasProperty("_Level"))
			{
				float deltaDepth = transform.position.z - startDepth;
				// Maps 0 to maxDistance of added depth onto 0 to 0.005. For example, with
				// maxDistance 100, being 50 units deeper gives 0.0025, and moving to a smaller z
				// gives 0.
				deltaDepth = Mathf.Clamp(deltaDepth, 0, maxDistance)/maxDistance * 5e-3f;
	
				if(deltaDepth != GetComponent<Renderer>().material.GetFloat("_Level"))
				{
					GetComponent<Renderer>().material.SetFloat("_Level", deltaDepth);	
				}
			}

			yield return new WaitForEndOfFrame();
			timeTaken += Time.deltaTime;
		}
		
		transform.position = endPoint;
	}
}
