using UnityEngine;
using System.Collections;

//controls player model position for every frame in animation

public class PerFramePositioning : MonoBehaviour {

	[System.Serializable]
	public class PositionData {
		public string animLabel;
		public FramePosData[] framePosition;

		[System.Serializable]
		public class FramePosData {
			public int frameNum;
			public Vector3 framePosition;
		}
	}

	//list of anim setting for each frame, We can set any frame ( by frame number ) we want to move the model around.
	public PositionData[] positionSetting;
	
	private Hashtable htPosSetting = new Hashtable();
	
	private string lastAnimLabel;
	private int lastFrame;

	void Awake ( ){
		//do all hash table operation for calculating next position
		
		foreach( PositionData posData in positionSetting ){
			
			Hashtable framePositionList = new Hashtable();
			foreach( PositionData.FramePosData framePosData in posData.framePosition ){
				
				framePositionList[ framePosData.frameNum ] = framePosData.framePosition;
			}
			
			htPosSetting[ posData.animLabel ] = framePositionList;
		}
	}

	public void UpdatePosition ( string animLabel, int frame ){
		
		//no need to change
		if(animLabel==lastAnimLabel && frame==lastFrame){
			return;
		}

		if(htPosSetting.ContainsKey( animLabel )){
			Hashtable framePositionList = (Hashtable)htPosSetting[ animLabel ];
			if( framePositionList.ContainsKey( frame ) ){
				lastAnimLabel = animLabel;
				lastFrame = frame;
				
				Vector3 pos = (Vector3)framePositionList[ frame ];
				transform.localPosition = pos;
			}
		}
	}

}
