/*
 * Shows a credits screen. On Menu or Cancel press, or any button release, after a 0.1 s pause the
 * server or an offline game calls ScreenActivate for CreditsScreen with false.
 */
using UnityEngine;
using System.Collections;

public class CreditsScreen : ScreenBase {
	
	protected override void Start () {
		base.Start();
	}
	
	protected override void OnScreenActivate () {
		Debug.Log("SHOW SCREEN SET TRUE");
		ShowScreen(true);
	}
	
	protected override void OnScreenDeactivate () {
		ShowScreen(false);
	}
	
	public override void HandleInputEvent (
			int playerID, ControlType device, int joystickID,
			ActorInputEnum inputID, bool keypressed
		) {
		// Menu and Cancel act on press here, and input from any player is handled.
		if(keypressed) {
			switch(inputID) {
				case ActorInputEnum.Input_Menu:
				case ActorInputEnum.Input_Cancel:
					HandleSelected(-1);
					break;
			}
		}
	}
	
	[RPC]
	void HandleSelected (int id) {
		StartCoroutine( ProcessSelected(id) );
	}
	
	IEnumerator ProcessSelected (int id) {
		disableInput[activaterID] = true;
		
		yield return StartCoroutine( GlobalFunction.DelayForSeconds(0.1f) );
		
		switch(id) {
			case -1:
				if(Network.isServer || Network.peerType == NetworkPeerType.Disconnected) {
					ScreenManager.GetInstance().ScreenActivate(activaterID, "CreditsScreen", false);
				}
				break;
		}
	}
	
	void OnUIButtonRelease (tk2dUIItem item) {
		// Any button release is handled as cancel.
		HandleSelected(-1);
	}
}
