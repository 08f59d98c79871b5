/*
 * Keeps x-ranges (bgcondition) that each choose a material for the scene object named "SniperBG".
 * Pressing P stores the current array in level_sniperbgdata under the loaded level index,
 * replacing any earlier entry. SetupSupporterTerrain applies the material of the first range that
 * contains this object's x position.
 */
using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode]
public class SupporterManager : MonoBehaviour {
	private static SupporterManager instance;
	
	[System.Serializable]
	public class SniperBgChange{
			public float StartX;
			public float EndX;
			public Material snipermaterial;
	}
	
	
	public SniperBgChange[] bgcondition;
	/// <summary>
	/// Not serialized, so Unity does not save this table with the component.
	/// </summary>
	[System.NonSerialized]
	public Dictionary<int, SniperBgChange[]> level_sniperbgdata;
	
	
	public static SupporterManager GetInstance()
	{
		return instance;
	}
	
	private void SaveToArray(){
		if (Input.GetKeyDown (KeyCode.P)) {
			if(level_sniperbgdata.ContainsKey(Application.loadedLevel)){
				level_sniperbgdata[Application.loadedLevel] = bgcondition;
			}else{
				level_sniperbgdata.Add(Application.loadedLevel, bgcondition);
			}
			Debug.Log("The BackgroundInfo is Saved");
		}
	}
	
	private void SetupSupporterTerrain(){
		int length = bgcondition.Length;
		for(int i=0; i< length; i++){
			// Both bounds are exclusive, so an x exactly on StartX or EndX matches no range.
			if(this.transform.position.x > bgcondition[i].StartX){
				if(this.transform.position.x < bgcondition[i].EndX){
					if(bgcondition[i].snipermaterial != null){
						if(GameObject.Find("SniperBG")){
							GameObject.Find("SniperBG").GetComponent<MeshRenderer>().material = bgcondition[i].snipermaterial;
						}else{
							Debug.Log("SniperSupporter not found, drag 1 out to screen");
						}
					}		
					// Stops at the first containing range even when its material is null.
					break;
				}
				
			}
		}
	}
	
	void Update () {
	}
}
