/*
 * Ensures the object has a SwfexPlayer when Start runs, keeping an assigned or attached one and
 * adding one only if neither exists.
 */
using UnityEngine; 

public class SwfexImporter :MonoBehaviour{
	 public SwfexPlayer swfexPlayer;
	public SwfexImporter():base(){
		
	}
	public void Start(){
		if(swfexPlayer==null){
			swfexPlayer=gameObject.GetComponent("SwfexPlayer")as SwfexPlayer;
			if(swfexPlayer==null)
			{
				swfexPlayer=gameObject.AddComponent<SwfexPlayer>();
			}
		}
	}
}
