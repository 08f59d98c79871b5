using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//simple pool manager
public class PoolManager : MonoBehaviour
{
		//this manager contains a hashtable of pool GameObjectList for each different prefab;
		//use a static member here allows access globally
		private static PoolManager mine;
		
		private class PoolCollection
		{
				public GameObject prefab;
				//hash set contains if the object is inused or not
				private HashSet<int> poolObjectInused = new HashSet<int> ();
				private Stack<GameObject> poolObjectFree = new Stack<GameObject> ();
				
				//initialize
				public PoolCollection (GameObject go, int initPoolCount = 1)
				{
						prefab = go;
						//instantiate instances based on prefab
						for (int i = 0; i < initPoolCount; i++) {
								GameObject newGo = (GameObject)GameObject.Instantiate (prefab, prefab.transform.position, prefab.transform.rotation);
								//turn it hidden
								newGo.transform.parent = PoolManager.mine.holder;
								newGo.SetActive (false);
								poolObjectFree.Push (newGo);
						}

				}
				
				//if no free object, create new object. otherwise use free object
				public GameObject Retrieve ()
				{
						
						GameObject go = null;
						if (poolObjectFree.Count > 0) {
								go = poolObjectFree.Pop ();
						} else {
								go = (GameObject)GameObject.Instantiate (prefab, prefab.transform.position, prefab.transform.rotation);
						}
						
						//hash set of in used consider gameObject by its hash code
						poolObjectInused.Add (go.GetHashCode ());
						
						go.SetActive (true);
						return go;
				}

				//store the current object and make it unused
				public void Store (GameObject go)
				{
						//here we dont actually destroy the object, we stored it . . make it inactive and push it to the free list
						if (poolObjectInused.Contains (go.GetHashCode ())) {
								//reset the stuff
								go.transform.localScale = Vector3.one;
								go.transform.rotation = Quaternion.identity;
								//store it
								go.transform.parent = PoolManager.mine.holder;
								go.transform.localPosition = Vector3.zero;
								go.SetActive (false);
				
								poolObjectInused.Remove (go.GetHashCode ());
								poolObjectFree.Push (go);
						}
				}

				//check if the object is exist in the current pool collection
				public bool Contains (GameObject go)
				{
						return poolObjectInused.Contains (go.GetHashCode ());
				}

		}
	
		public PoolObjectWrapper[] prefabList;
		//holder for sotring all of the pool GameObject instance
		private Transform holder;
	
		//pool collection for each different prefab
		private Dictionary<string, PoolCollection> poolCollectionList = new Dictionary<string, PoolCollection> ();
	
		void Awake ()
		{
				mine = this;
				holder = new GameObject ().transform;
				holder.name = "PoolHolder";
		
				//populate pool object and freeObjectsList based on prefablist
				//this makes it none empty when we start
				foreach (PoolObjectWrapper pobj in prefabList) {
						PoolObject (pobj.keyword, pobj.poolObject, 1);
				}
		}

		void Start ()
		{
		
				//semi-position the holder far away since we may not instantiate them far away when create new instance, if it is active. 
				holder.transform.position = new Vector3 (10000, 10000, 10000);
		
		}
	
		//-----------------
		//create a new pool collection using specific prefab based on unique keyword and how many instance we want to create for this pool collection
		//-----------------
		public static void PoolObject (string keyword, GameObject prefab, int initPoolCount = 1)
		{
				if (keyword == String.Empty) {
						Debug.Log ("Keyword is needed for pooling");
						return;
				}
				if (!mine.poolCollectionList.ContainsKey (keyword)) {
						mine.poolCollectionList.Add (keyword, new PoolCollection (prefab, initPoolCount));
				}
		}
	
		public static GameObject RetrievePrefab (string keyword)
		{
				if (mine.poolCollectionList.ContainsKey (keyword)) {
						return mine.poolCollectionList [keyword].prefab;
				} else {
						Debug.LogWarning ("Pool Manager do not have " + keyword + " as collection");
				}
				return null;
		}

		public static GameObject Retrieve (string keyword)
		{
				if (mine.poolCollectionList.ContainsKey (keyword)) {
						return mine.poolCollectionList [keyword].Retrieve ();
				} else {
						Debug.LogWarning ("Pool Manager do not have " + keyword + " as collection");
				}
				return null;
		}

		public static GameObject Retrieve (string keyword, NetworkViewID viewID)
		{
				if (mine.poolCollectionList.ContainsKey (keyword)) {
						GameObject go = mine.poolCollectionList [keyword].Retrieve ();
						//asign view id to it
						if (go.GetComponent<NetworkView> () != null) {
								go.GetComponent<NetworkView> ().viewID = viewID;
						}
						return go;
				} else {
						Debug.LogWarning ("Pool Manager do not have " + keyword + " as collection");
				}
				return null;
		}
	
		//--------------------
		// Store (to allow it to be reused) 
		//--------------------
		public static bool Store (string keyword, GameObject go)
		{
				if (mine.poolCollectionList.ContainsKey (keyword)) {
						mine.poolCollectionList [keyword].Store (go);						
						return true;
				}
				return false;
		}
	
		public static bool Store (GameObject go)
		{
				foreach (KeyValuePair<string, PoolCollection> pair in mine.poolCollectionList) {
						if (pair.Value.Contains (go)) {
								pair.Value.Store (go);
								return true;
						}
				}
				return false;
		}
}

//prefab container
[Serializable]
public class PoolObjectWrapper
{
		public string keyword;
		public GameObject poolObject;
}
