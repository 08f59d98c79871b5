/*
 * Lets one player rebind ten controller buttons on a menu screen, keeping the edited bindings in
 * tempJoySetting until SaveConfig writes them into that player's profile. Activation loads the
 * profile's joystick bindings on the peer that owns the player, shows them on the ten toggle
 * buttons, and sends them to other peers by RPC. Accepting a row starts a capture that runs on the
 * owning peer and waits for the next button-down from that player's controller, then stores it in
 * the row's field. The waiting side polls capturingInput until it clears. Cancel, Menu or row 10
 * saves, and on the server or offline also asks ScreenManager to switch to JoystickScreen.
 */
using UnityEngine;
using System.Collections;

public class ConfigJoystickScreen : ScreenBase {
	
	/// <summary>
	/// True while a rebind waits for a button; cleared by CaptureButtonEvent or the
	/// CaptureInputDone RPC, and polled by both capture coroutines.
	/// </summary>
	private bool			capturingInput		= false;
	/// <summary>
	/// Button taken by CaptureButtonEvent; reset to NONE at the start of each capture.
	/// </summary>
	private OuyaSDK.KeyEnum	capturedInput;
	
	/// <summary>
	/// Bindings being edited and shown on the labels; set from the profile on the owning peer and
	/// rebuilt from RPC ints on other peers.
	/// </summary>
	private SaveDataJoystick	tempJoySetting	= null;
	
	protected override void Start () {
		base.Start();
		
		// Hides the selectors of all three player slots; activation later shows only the
		// activating player's one.
		for( int i = 0; i < 3; i++)
			selector[i].gameObject.SetActive(false);
	}
	
	protected override void OnScreenActivate () {
		ShowScreen(true);
		
		// activaterID indexes the three selector slots, so -1 or 3 and above leave only the screen
		// shown.
		if(activaterID == -1 || activaterID >= 3)	return;
		
		selector[activaterID].gameObject.SetActive(true);
		// The selector is given the toggle buttons before row 0 is selected.
		selector[activaterID].SetList( tk2dBtnGrp.ToggleBtns );
		SelectItem(0, selector[activaterID]);
		
		PlayerData data = PlayerManager.GetInstance().GetPlayerData(activaterID);
		// Mouse is allowed for the local keyboard player, or for anyone when offline; a remote
		// player's screen on this peer gets allowMouse false.
		allowMouse = (data.networkPlayer == Network.player && data.controlType == ControlType.Control_Keyboard) || Network.peerType == NetworkPeerType.Disconnected;
		DisableUIMouse(!allowMouse);
		
		UpdateConfigText();
	}
	
	protected override void OnScreenDeactivate () {
		ShowScreen(false);
		
		if(activaterID == -1 || activaterID >= 3)	return;
		
		selector[activaterID].gameObject.SetActive(false);
		
		// Tells other peers to hide their view of this player's selector.
		if(Network.peerType != NetworkPeerType.Disconnected)
			GetComponent<NetworkView>().RPC("NetworkShowSelector", RPCMode.Others, false, activaterID);
	}
	
	private void UpdateConfigText () {
		PlayerData data = PlayerManager.GetInstance().GetPlayerData(activaterID);
		// Only the owning peer, or an offline game, reads the profile; other peers get the values
		// through NetworkUpdateConfigText.
		if(Network.peerType != NetworkPeerType.Disconnected && data.networkPlayer != Network.player)	return;
		
		tempJoySetting = GameSaveManager.GetInstance().GetProfile(activaterID).system.joystick;
		
		SetupKeyConfig();
		
		// Sends the ten bindings as ints, in the same order NetworkUpdateConfigText takes its
		// parameters.
		GetComponent<NetworkView>().RPC(
				"NetworkUpdateConfigText", 
				RPCMode.Others, 
				(int) tempJoySetting.attack0,
				(int) tempJoySetting.attack1,
				(int) tempJoySetting.attack2,
				(int) tempJoySetting.support1,
				(int) tempJoySetting.support2,
				(int) tempJoySetting.jump,
				(int) tempJoySetting.element1,
				(int) tempJoySetting.element2,
				(int) tempJoySetting.element3,
				(int) tempJoySetting.element4
			);
	}
	
	/// <summary>
	/// Runs on peers that do not own the player: casts the ints back to the key enum into a new
	/// object and redraws the labels.
	/// </summary>
	[RPC]
	void NetworkUpdateConfigText (
			int attack0, int attack1, int attack2,
			int support1, int support2, int jump,
			int element1, int element2, int element3, int element4
		) {
		tempJoySetting = new SaveDataJoystick();
		tempJoySetting.attack0		= (OuyaSDK.KeyEnum) attack0;
		tempJoySetting.attack1		= (OuyaSDK.KeyEnum) attack1;
		tempJoySetting.attack2		= (OuyaSDK.KeyEnum) attack2;
		tempJoySetting.support1		= (OuyaSDK.KeyEnum) support1;
		tempJoySetting.support2		= (OuyaSDK.KeyEnum) support2;
		tempJoySetting.jump			= (OuyaSDK.KeyEnum) jump;
		tempJoySetting.element1		= (OuyaSDK.KeyEnum) element1;
		tempJoySetting.element2		= (OuyaSDK.KeyEnum) element2;
		tempJoySetting.element3		= (OuyaSDK.KeyEnum) element3;
		tempJoySetting.element4		= (OuyaSDK.KeyEnum) element4;
		
		SetupKeyConfig();
	}
	
	private void SetupKeyConfig () {
		// Rows 0 to 9 use the same field order as the RPC and NetworkCaptureNewInput; row 10 is
		// the exit row handled in ProcessSelected.
		for(int i = 0; i < 10; i++) {
			string key = string.Empty;
			
			switch(i) {
				case 0: key = tempJoySetting.attack0.ToString();		break;
				case 1: key = tempJoySetting.attack1.ToString();		break;
				case 2: key = tempJoySetting.attack2.ToString();		break;
				case 3: key = tempJoySetting.support1.ToString();		break;
				case 4: key = tempJoySetting.support2.ToString();		break;
				case 5: key = tempJoySetting.jump.ToString();			break;
				case 6: key = tempJoySetting.element1.ToString();		break;
				case 7: key = tempJoySetting.element2.ToString();		break;
				case 8: key = tempJoySetting.element3.ToString();		break;
				case 9: key = tempJoySetting.element4.ToString();		break;
			}
			
			// Drops the first seven characters of the enum name, so only the rest is shown as the
			// label.
			key = key.Remove(0, 7);
			tk2dBtnGrp.ToggleBtns[i].descriptionTextMesh.text = key;
		}
	}
	
	public override void HandleInputEvent (
			int playerID, ControlType device, int joystickID,
			ActorInputEnum inputID, bool keypressed
		) {
		// Input is ignored while a selection is being processed or captured, and from any player
		// other than the one who opened the screen.
		if(disableInput[activaterID])	return;
		
		if(activaterID != playerID)	return;
		
		if(keypressed) {
			// Each move updates the local selector and, when networked, reports the new row index
			// to the server via NetworkSelectorGoTo.
			switch(inputID) {
				case ActorInputEnum.Input_Up:
					selector[activaterID].GoUp();
					if(Network.peerType != NetworkPeerType.Disconnected)
						GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Server, activaterID, selector[activaterID].GetSelectedID());
					break;
				
				case ActorInputEnum.Input_Down:	
					selector[activaterID].GoDown();
					if(Network.peerType != NetworkPeerType.Disconnected)
						GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Server, activaterID, selector[activaterID].GetSelectedID());
					break;
					
				case ActorInputEnum.Input_Left:	
					selector[activaterID].GoLeft();
					if(Network.peerType != NetworkPeerType.Disconnected)
						GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Server, activaterID, selector[activaterID].GetSelectedID());
					break;
				
				case ActorInputEnum.Input_Right:	
					selector[activaterID].GoRight();
					if(Network.peerType != NetworkPeerType.Disconnected)
						GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Server, activaterID, selector[activaterID].GetSelectedID());
					break;
				
				case ActorInputEnum.Input_Accept:
					HandleSelected(selector[activaterID].GetSelectedID());
					break;
			}
		}
		else {
			// Menu and Cancel act on release, not press, and use id -1, which ProcessSelected
			// treats like the exit row.
			switch(inputID) {
				case ActorInputEnum.Input_Menu:
				case ActorInputEnum.Input_Cancel:
					HandleSelected(-1);
					break;
			}
		}
	}
	
	/// <summary>
	/// Also reached by RPC from a client's mouse click; when networked it also syncs the selected
	/// row to the server and has other peers run WaitForFlicker.
	/// </summary>
	[RPC]
	void HandleSelected (int id) {
		StartCoroutine( ProcessSelected(id) );
		
		if(Network.peerType != NetworkPeerType.Disconnected) {
			GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Server, activaterID, selector[activaterID].GetSelectedID());
			GetComponent<NetworkView>().RPC("WaitForFlicker", RPCMode.Others, activaterID);
		}
	}
	
	IEnumerator ProcessSelected (int id) {
		// This player's input stays blocked through the flicker, a 0.5 s pause and any capture.
		disableInput[activaterID] = true;
		
		yield return StartCoroutine( selector[activaterID].WaitForFlicker() );
		yield return StartCoroutine( GlobalFunction.DelayForSeconds(0.5f) );
		
		switch(id) {
			// -1 (cancel) and 10 (exit row) save and leave, but only the server or an offline game
			// saves and switches screens; a client just unlocks input.
			case -1:
			case 10:
				if(Network.isServer || Network.peerType == NetworkPeerType.Disconnected) {
					SaveConfig();
					ScreenManager.GetInstance().ScreenActivate(activaterID, "JoystickScreen", false);
				}
				disableInput[activaterID] = false;
				yield break;
		}
		
		// capture input process
		if(!capturingInput)	{
			yield return StartCoroutine( CaptureNewInput(id) );
		}
		
		disableInput[activaterID] = false;
	}
	
	IEnumerator CaptureNewInput (int id) {
		// Set here as well so the wait loop below holds even when the capture runs on another
		// peer.
		capturingInput = true;
		
		PlayerData data = PlayerManager.GetInstance().GetPlayerData(activaterID);
		// Capture runs where the player's controller is: locally when this peer owns the player or
		// offline, otherwise by RPC on the owning peer.
		if(data.networkPlayer == Network.player || Network.peerType == NetworkPeerType.Disconnected)
			StartCoroutine( NetworkCaptureNewInput(id) );
		else
			GetComponent<NetworkView>().RPC("NetworkCaptureNewInput", data.networkPlayer, id);
		
		// Polls every 0.3 s until the flag clears, either locally or through CaptureInputDone.
		while(capturingInput)
			yield return StartCoroutine( GlobalFunction.DelayForSeconds(0.3f) );
	}
	
	[RPC]
	void CaptureInputDone () {
		capturingInput = false;
	}
	
	/// <summary>
	/// Blinks the row's label between a bar and a space every 0.3 s until CaptureButtonEvent clears
	/// the flag, then stores the button.
	/// </summary>
	[RPC]
	IEnumerator NetworkCaptureNewInput (int id) {
		capturingInput = true;
		capturedInput = OuyaSDK.KeyEnum.NONE;
		
		// The listener exists only for this capture and is removed right after the loop.
		OuyaInputManager.OuyaButtonEvent.addButtonEventListener(CaptureButtonEvent);
		
		tk2dTextMesh selectedMesh = tk2dBtnGrp.ToggleBtns[id].descriptionTextMesh;
		while(capturingInput) {
			selectedMesh.text  = selectedMesh.text != "|" ? "|" : " ";
			yield return StartCoroutine( GlobalFunction.DelayForSeconds(0.3f) );
		}
		
		OuyaInputManager.OuyaButtonEvent.removeButtonEventListener(CaptureButtonEvent);
		
		string keyName = capturedInput.ToString();
		// Same seven-character trim as SetupKeyConfig.
		keyName = keyName.Remove(0, 7);
		selectedMesh.text = keyName;
		
		// Row index picks the binding field, in SetupKeyConfig's order.
		switch(id) {
			case 0:		tempJoySetting.attack0		= capturedInput;	break;
			case 1:		tempJoySetting.attack1		= capturedInput;	break;
			case 2:		tempJoySetting.attack2		= capturedInput;	break;
			case 3:		tempJoySetting.support1		= capturedInput;	break;
			case 4:		tempJoySetting.support2		= capturedInput;	break;
			case 5:		tempJoySetting.jump			= capturedInput;	break;
			case 6:		tempJoySetting.element1		= capturedInput;	break;
			case 7:		tempJoySetting.element2		= capturedInput;	break;
			case 8:		tempJoySetting.element3		= capturedInput;	break;
			case 9:		tempJoySetting.element4		= capturedInput;	break;
		}
		
		// A client that captured the button tells every peer to clear capturingInput, which ends
		// the server's waiting CaptureNewInput.
		if(Network.isClient)
			GetComponent<NetworkView>().RPC("CaptureInputDone", RPCMode.All);
	}
	
	void CaptureButtonEvent( OuyaSDK.OuyaPlayer joyID, OuyaSDK.KeyEnum btn, OuyaSDK.InputAction btnState )
	{
		PlayerData data = PlayerManager.GetInstance().GetPlayerData(activaterID);
		// When networked, only events from this player's joystick count; offline any controller is
		// accepted.
		if(Network.peerType != NetworkPeerType.Disconnected && data.joystickID != (int) joyID)	return;
		
		// Only KeyDown events end the capture; other states are ignored.
		if(btnState != OuyaSDK.InputAction.KeyDown)	return;
		
		capturedInput = btn;
		capturingInput = false;
	}
	
	/// <summary>
	/// Saving must run on the owning peer: any other peer forwards the call there by RPC and
	/// returns.
	/// </summary>
	[RPC]
	void SaveConfig () {
		PlayerData data = PlayerManager.GetInstance().GetPlayerData(activaterID);
		if(data.networkPlayer != Network.player) {
			GetComponent<NetworkView>().RPC("SaveConfig", data.networkPlayer);
			return;
		}
		
		// Puts the edited bindings into the profile before asking GameSaveManager to save it.
		GameSaveManager.GetInstance().GetProfile(activaterID).system.joystick = tempJoySetting;
		GameSaveManager.GetInstance().SaveProfile(activaterID);
	}
	
	/// <summary>
	/// The first click on another row only moves the selector there; a click on the already
	/// selected row acts like Accept.
	/// </summary>
	void OnUIButtonRelease (tk2dUIItem item) {
		if(!allowMouse)	return;
		
		if(selector[activaterID].GetSelectedObject().uiItem != item) {
			selector[activaterID].GoTo(item.GetComponent<tk2dUIToggleControl>());
			GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Server, activaterID, selector[activaterID].GetSelectedID());
			return;
		}
		
		int id = -1;
		// Finds the clicked button's row; if none matches, id stays -1 and ProcessSelected treats
		// it as cancel.
		for(int i = 0; i < tk2dBtnGrp.ToggleBtns.Length; i++) {
			if(tk2dBtnGrp.ToggleBtns[i].uiItem == item) {
				id = i;
				break;
			}
		}
		
		// A client sends both the move and the selection to all peers, so the server also runs
		// HandleSelected and can save and switch screens.
		if(Network.isClient) {
			GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.All, activaterID, id);
			GetComponent<NetworkView>().RPC("HandleSelected", RPCMode.All, id);
		}
		else {
			HandleSelected(id);
		}
	}
}
