/*
 * Tracks a camera position along chains of waypoints, with one main lane and one support lane.
 * Each waypoint links to next and previous waypoints, and at a fork it uses heightCheck to choose
 * a branch. The first Awake builds static per-lane lists from every waypoint in the scene.
 * SetStartPoint then picks a current waypoint by nearest distance, and GetPosition advances or
 * steps back from it as the point moves in x. GetPosition and GetNewPosition both interpolate
 * between a pair of waypoints.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CameraWayPoint : MonoBehaviour, IComparable
{
	public CameraWayPoint[] nextList;
	public CameraWayPoint[] previous;
	
	public bool isSupporterLane = false;
	public GameObject heightCheck;
	
	public static CameraWayPoint[] fullList;
	public static CameraWayPoint[] fullMainList;
	public static CameraWayPoint[] fullSupportList;
	/// <summary>
	/// Shared by all instances; OnDestroy clears it during a level load so the next scene rebuilds
	/// the lists.
	/// </summary>
	static bool initialized = false;
	
	static CameraWayPoint currentMainWayPoint;
	static CameraWayPoint currentSupportWayPoint;
	static Vector2 targetPos;
	
	void Awake()
	{
		if(!initialized)
		{
			initialized = true;
			CameraWayPoint[] tempFullList = (CameraWayPoint[])FindObjectsOfType(typeof(CameraWayPoint));
			
			List<CameraWayPoint> mList = new List<CameraWayPoint>();
			List<CameraWayPoint> sList = new List<CameraWayPoint>();
			
			foreach(CameraWayPoint wp in tempFullList)
			{
				if(!wp.isSupporterLane)
				{
					mList.Add(wp);
				}
				else
				{
					sList.Add(wp);
				}
			}
			
			fullMainList = mList.ToArray();
			fullSupportList = sList.ToArray();
		}
	}
	
	public int CompareTo(object other)
	{
		Vector2 otherPos = ((CameraWayPoint)other).transform.position;
		// Orders waypoints by squared distance to the static targetPos, which FindWayPoint sets
		// just before sorting.
		float dist1 = (((Vector2)transform.position) - targetPos).sqrMagnitude;
		float dist2 = (otherPos - targetPos).sqrMagnitude;
		return dist1.CompareTo(dist2);
	}
	
	static CameraWayPoint FindWayPoint(Vector2 pt, bool supportLane = false)
	{
		targetPos = pt;
		CameraWayPoint[] tempList = supportLane?fullSupportList:fullMainList;
		if(tempList == null || tempList.Length <= 0) return null;

		// Sorts the shared lane array in place, so afterwards its order reflects the last query
		// point.
		Array.Sort(tempList);
		return tempList[0];
	}

	public static void SetStartPoint(Vector2 pt, bool supportLane = false)
	{
		CameraWayPoint temp = FindWayPoint(pt, supportLane);
		if(temp == null) return;
		
		CameraWayPoint prevWay, nextWay;
		GetConnectingWaypoint(pt, temp, out prevWay, out nextWay);
		
		// Stores the left waypoint of the pair around pt, or the right one when no left exists.
		temp = (prevWay == null)? nextWay: prevWay;
		if(!supportLane)
		{
			currentMainWayPoint = temp;
		}
		else
		{
			currentSupportWayPoint = temp;
		}
	}
	
	public static Vector3 GetPosition(Vector3 pt, bool supportLane = false)
	{
		CameraWayPoint tempWay =  supportLane?currentSupportWayPoint:currentMainWayPoint;
		CameraWayPoint nextWay = GetNearestRightWaypoint(pt, tempWay);
					
		// The point has passed the next waypoint in x, so the current waypoint advances. At a fork
		// it takes nextList[0] when the point is above heightCheck and nextList[1] when it is
		// below.
		if(nextWay!=null && nextWay.transform.position.x < pt.x) 
		{
			if(tempWay.nextList.Length > 1)
			{
				if(pt.y > tempWay.heightCheck.transform.position.y)
				{
					nextWay = tempWay;
					tempWay = nextWay.nextList[0];
				}
				else
				{
					nextWay = tempWay;
					tempWay = tempWay.nextList[1];
				}
			}
			else
			{
				nextWay = tempWay;
				tempWay = nextWay.nextList[0];
			}
			
			if(supportLane)
			{
				currentSupportWayPoint = tempWay;
			}
			else
			{
				currentMainWayPoint = tempWay;
			}					
		}
		else if(tempWay && tempWay.transform.position.x > pt.x)
		{
			if(tempWay.previous.Length>1)
			{
				if(pt.y > tempWay.heightCheck.transform.position.y)
				{
					Debug.Log ("going up");
					nextWay = tempWay;
					tempWay = nextWay.previous[0];
				}
				else 
				{
					Debug.Log ("going down");
					nextWay = tempWay;
					tempWay = nextWay.previous[1];
				}
			}
			else 
			{
				nextWay = tempWay;
				tempWay = tempWay.previous[0];
			}
			
			if(tempWay!=null)
			{
				if(supportLane)
				{
					currentSupportWayPoint = tempWay;
				}
				else
				{
					currentMainWayPoint = tempWay;
				}
			}
		}
		
		
		return FindInterpolatePosition(pt, tempWay, nextWay);
	}
	
	public static Vector3 GetNewPosition(Vector2 pt, bool supportLane = false)
	{
		CameraWayPoint temp = FindWayPoint(pt, supportLane);
		
		CameraWayPoint prevWay, nextWay;
		GetConnectingWaypoint(pt, temp, out prevWay, out nextWay);
		return FindInterpolatePosition(pt, prevWay, nextWay);
	}
	
	static void GetConnectingWaypoint(Vector2 pt, CameraWayPoint wp, out CameraWayPoint left, out CameraWayPoint right)
	{
		// If the nearest waypoint is left of pt, it becomes the left end and its successor the
		// right. Otherwise it is the right end and previous[0] is the left.
		if(wp.transform.position.x < pt.x)
		{
			left = wp;
			right = GetNearestRightWaypoint(pt, wp);
		}
		else
		{
			right = wp;
			left = wp.previous[0];
		}
	}
	
	static CameraWayPoint GetNearestRightWaypoint(Vector2 pt, CameraWayPoint wp)
	{
		CameraWayPoint t = null;
		// Here's a trick to find the next one. Nextlist have one element OR have two elements
		
		if (wp == null)
			return t;
			
		    if(wp.nextList.Length == 1)
			{
				t = wp.nextList[0];
			}
			else if(wp.nextList.Length > 1)
			{
				if(pt.y > wp.heightCheck.transform.position.y)
				{
		          t = wp.nextList[0];
				}
				else
				{
				  t = wp.nextList[1];
				}
			}
		
		return t;
	}
	
	static Vector3 FindInterpolatePosition(Vector2 pt, CameraWayPoint left, CameraWayPoint right)
	{
		// With no pair, the point itself is returned with z 0; with one end missing, the other
		// end's position is used.
		if (left==null && right==null)
			return pt;
		
		if (left==null)
			return right.transform.position;
		
		if (right==null)
			return left.transform.position;
		
		float lX = left.transform.position.x;
		float rX = right.transform.position.x;
		float lY = left.transform.position.y;
		float rY = right.transform.position.y;
		float lZ = left.transform.position.z;
		float rZ = right.transform.position.z;				
		
		float mainX = pt.x;			
		// Keeps pt.x and linearly interpolates y and z by x. For example, left (0,10,5), right
		// (20,30,15) and pt.x 5 give ratio 0.25 and the result (5,15,7.5).
		float ratio = (mainX - lX)/(rX - lX);
		float mainY = (rY - lY) * ratio + lY;
		float mainZ = (rZ - lZ) * ratio + lZ;
		
		return new Vector3(mainX, mainY, mainZ);
	}
	
	public static bool HasWayPoint(bool supportLane = false)
	{
		CameraWayPoint[] tempList = supportLane?fullSupportList:fullMainList;
		return tempList.Length > 0;
	}
	
	void OnDestroy()
	{
		if(Application.isLoadingLevel) 
		{
			initialized=false;
			return ;
		}
	}
}
