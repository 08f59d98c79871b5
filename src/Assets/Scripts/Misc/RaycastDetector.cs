/*
 * Casts a ray forward from the object every intervalCheckTime seconds, but only while detection is
 * active. Each hit is passed to the subscribed listeners. Detection runs as a coroutine:
 * ActivateDetection starts it and DeactivateDetection lets the loop end on its next wake-up.
 */
using UnityEngine;
using System.Collections;

public class RaycastDetector : MonoBehaviour {
	public delegate void OnDetectHandler(RaycastDetector detector, RaycastHit hitInfo);
	public LayerMask layerMask;
	protected bool isActivate = false;
	public float dist = 1.0f;
	public float intervalCheckTime = 0.3f;
	
	protected event OnDetectHandler OnDetectEvent = null;
	
	public void AddDetectionListener(OnDetectHandler listener)
	{
		if(listener != null)
		{
			OnDetectEvent += listener;
		}
	}
	
	public void RemoveDetectionListener(OnDetectHandler listener)
	{
		if(listener != null)
		{
			OnDetectEvent -= listener;
		}
	}
	
	public void ActivateDetection()
	{
		// Avoids starting a second polling coroutine while one is already running.
		if(!isActivate)
		{
			StartCoroutine(DetectionProcess());
		}
	}
	
	protected IEnumerator DetectionProcess()
	{
		isActivate = true;
		while(isActivate)
		{
			// With no listeners the raycast is skipped, but the loop keeps waiting and polling.
			if(OnDetectEvent != null)
			{
				RaycastHit hitInfo = new RaycastHit();
				if(Physics.Raycast(transform.position, transform.forward, out hitInfo, dist, layerMask))
				{
					OnDetectEvent(this, hitInfo);
				}
			}

			yield return new WaitForSeconds(intervalCheckTime);	
		}
		
	}
	
	public void DeactivateDetection()
	{
		isActivate = false;
	}
	
	/// <summary>
	/// Draws the probe's reach in the editor, running from the object's position along forward for
	/// dist units.
	/// </summary>
	protected void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(transform.position, transform.position + transform.forward * dist);
	}
}
