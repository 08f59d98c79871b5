/*
 * Moves a highlight marker across menu toggle controls. The Go methods follow the focus links of
 * the highlighted control. GoTo puts this object over the target and records it. GetSelectedID
 * maps the highlight back to its index in the array given to SetList.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSelector : MonoBehaviour {

	/// <summary>
	/// Null until the first GoTo, and while it is null every directional move returns null without
	/// moving.
	/// </summary>
	private tk2dUIToggleControl highlightedObject;
	private tk2dUIToggleButton[] highlightList;
	public Vector2 offset;
	public bool isKeyboardControlled;
	public int joystickID = -1;
	

	public void SetList(tk2dUIToggleButton[] list)
	{
		highlightList = list;
	}

	public tk2dUIToggleButton GoLeft()
	{
		if(highlightedObject == null)
			return null;
		GameObject temp = highlightedObject.focusLeft;
		if(temp == null)
                    return null;
		else
			return GoTo(temp.GetComponent<tk2dUIToggleControl>());
	}

	public tk2dUIToggleButton GoRight()
	{
		if(highlightedObject == null)
			return null;
		GameObject temp = highlightedObject.focusRight;
		if(temp == null)
                    return null;
		else return GoTo(temp.GetComponent<tk2dUIToggleControl>());
	}

	public tk2dUIToggleButton GoUp()
	{
		if(highlightedObject == null)
			return null;
		GameObject temp = highlightedObject.focusUp;
		if(temp == null)
                    return null;
		else return GoTo(temp.GetComponent<tk2dUIToggleControl>());
	}
	

	public tk2dUIToggleButton GoDown()
	{
		if(highlightedObject == null)
			return null;
		GameObject temp = highlightedObject.focusDown;
		if(temp == null)
                    return null;
		else return GoTo(temp.GetComponent<tk2dUIToggleControl>());
	}

	public tk2dUIToggleButton GoTo(tk2dUIToggleControl ctrl)
	{
		if(highlightedObject == ctrl)
			return ctrl;
		highlightedObject = ctrl;
		// The marker lands at the control's position plus offset in x and y but keeps its own z,
		// so a control at (2,3,0) with offset (0.5,-1) and marker z -1 gives (2.5,2,-1).
		Vector3 temp = highlightedObject.transform.position + (Vector3) offset;
		temp.z = transform.position.z;
		transform.position = temp;
		return ctrl;
	}

	public tk2dUIToggleButton GoTo(int id)
	{
		// id must be a valid index into the SetList array, and that element must be a
		// tk2dUIToggleControl, or this throws.
		tk2dUIToggleControl te =  (tk2dUIToggleControl) highlightList[id];
		return GoTo(te);
	}

	public tk2dUIToggleButton GetSelectedObject()
	{
		return highlightedObject;
	}

	public int GetSelectedID()
	{
		// This is a linear search, and -1 means nothing is highlighted or the highlight isn't in
		// the list.
		for(int i = 0; i < highlightList.Length; i++)
		{
			if(highlightList[i] == highlightedObject)                
			{
				return i;
			}
		}

		return -1;
                
	}

	public IEnumerator WaitForFlicker()
	{
		if(highlightedObject == null)
			yield break;
		// Three 0.05 s off/on cycles take about 0.3 s. They are timed on real time, so
		// Time.timeScale doesn't stretch them, and the renderer ends enabled.
		for(int i = 0; i < 3; i ++)
		{
			GetComponent<Renderer>().enabled = false;
			float endTime = Time.realtimeSinceStartup + 0.05f;
			while(endTime > Time.realtimeSinceStartup)
				yield return new WaitForEndOfFrame();
                        
			GetComponent<Renderer>().enabled = true;
			endTime = Time.realtimeSinceStartup + 0.05f;
			while(endTime > Time.realtimeSinceStartup)
				yield return new WaitForEndOfFrame();
		}
	}
}
