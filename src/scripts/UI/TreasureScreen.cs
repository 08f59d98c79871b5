/*
 * Shows a treasure screen that only the player who opened it can drive; pausing hides it, and
 * closing it restores game time and that player's input.
 */
using UnityEngine;

public class TreasureScreen : ScreenBase {
	protected override void Awake() {
		base.Awake();
	}

	protected override void Start() {
		base.Start();
	}
		
	public override void HandleInputEvent(int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed) {
		if (disableInput[activaterID]) {
			return;
		}

		if (activaterID != playerID) {
			return;
		}
				
		if (keypressed) {
			switch(inputID) {
			case ActorInputEnum.Input_Accept:
				ScreenManager.GetInstance().ScreenActivate(activaterID, "TreasureNotice", false);
				break;
			}
		}
	}
	
	protected override void OnScreenActivate() {
		ShowScreen(true);
	}
	
	protected override void OnScreenDeactivate() {
		ShowScreen(false);
		
		// Only activator IDs 0 to 2 have time, input and the selector restored.
		if (activaterID == -1 || activaterID >= 3) {
			return;
		}
		
		Time.timeScale = 1f;
		disableInput[activaterID] = false;
		// Buffered, so peers that join later also hide this player's selector.
		GetComponent<NetworkView>().RPC("NetworkShowSelector", RPCMode.OthersBuffered, false, activaterID);
	}
	
	public override void OnScreenPause() {		
		disableInput[activaterID] = true;
		ShowScreen(false);
	}
	
	public override void OnScreenResume() {				
		disableInput[activaterID] = false;
		ShowScreen(true);
	}

	
}
