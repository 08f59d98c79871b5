/*
 * Lets one player rebind sixteen keyboard keys on a menu screen, keeping the edited bindings in
 * tempKBSetting until SaveConfig writes them into that player's profile. Activation loads the
 * profile's keyboard bindings on the owning peer and puts them on the sixteen toggle labels. It
 * sends them to other peers by RPC, or offline runs the RPC method directly. Accepting a row
 * starts a capture on the owning peer that ends on the next key or mouse-button press, read in
 * OnGUI with Update catching the shift keys, and stores it in that row's field. Cancel, Menu or
 * row 16 saves, and on the server or offline also asks ScreenManager to switch to KeyboardScreen.
 */
using UnityEngine;
using System.Collections;

public class ConfigKeyboardScreen : ScreenBase {
	
	/// <summary>
	/// True while a rebind waits for a key; cleared by OnGUI, Update or the CaptureInputDone RPC,
	/// and polled by both capture coroutines.
	/// </summary>
	private bool		capturingInput	= false;
	/// <summary>
	/// Key or mouse button recorded by OnGUI or Update during a capture.
	/// </summary>
	private KeyCode		capturedInput;
	
	/// <summary>
	/// Bindings being edited and shown on the labels; rebuilt from the RPC ints by
	/// NetworkUpdateConfigText.
	/// </summary>
	private SaveDataKeyboard	tempKBSetting	= null;
	
	protected override void Start () {
		base.Start();
		
		// Each slot's selector gets the button list once here and is then hidden until its player
		// activates the screen.
		for( int i = 0; i < 3; i++) {
			selector[i].SetList(tk2dBtnList);
			selector[i].gameObject.SetActive(false);
		}
	}
	
	protected override void OnScreenActivate () {
		ShowScreen(true);
		
		// activaterID indexes the three selector slots, so -1 or 3 and above leave only the screen
		// shown.
		if(activaterID == -1 || activaterID >= 3)	return;
		
		selector[activaterID].gameObject.SetActive(true);
		SelectItem(0, selector[activaterID]);
		
		PlayerData data = PlayerManager.GetInstance().GetPlayerData(activaterID);
		// Mouse is allowed for the local keyboard player, or for anyone when offline.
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
		// Only the owning peer, or an offline game, reads the profile; other peers wait for
		// NetworkUpdateConfigText.
		if(Network.peerType != NetworkPeerType.Disconnected && data.networkPlayer != Network.player)	return;
		
		tempKBSetting = GameSaveManager.GetInstance().GetProfile(activaterID).system.keyboard;
		
		SetupKeyConfig();
		
		// Networked, the values go to other peers; offline, NetworkUpdateConfigText is called
		// directly, which replaces tempKBSetting with a new SaveDataKeyboard built from the same
		// values and redraws the labels.
		if(Network.peerType != NetworkPeerType.Disconnected)
		GetComponent<NetworkView>().RPC("NetworkUpdateConfigText", RPCMode.Others, 
								(int) tempKBSetting.left,
								(int) tempKBSetting.right,
								(int) tempKBSetting.up,
								(int) tempKBSetting.down,
								(int) tempKBSetting.roll,
								(int) tempKBSetting.attack0,
								(int) tempKBSetting.attack1,
								(int) tempKBSetting.attack2,
								(int) tempKBSetting.attack3,
								(int) tempKBSetting.jump,
								(int) tempKBSetting.support1,
								(int) tempKBSetting.support2,
								(int) tempKBSetting.element1,
								(int) tempKBSetting.element2,
								(int) tempKBSetting.element3,
								(int) tempKBSetting.element4
							);
		else
		NetworkUpdateConfigText((int) tempKBSetting.left, (int) tempKBSetting.right, (int) tempKBSetting.up,
								(int) tempKBSetting.down, (int) tempKBSetting.roll, (int) tempKBSetting.attack0,
								(int) tempKBSetting.attack1, (int) tempKBSetting.attack2, (int) tempKBSetting.attack3,
								(int) tempKBSetting.jump, (int) tempKBSetting.support1, (int) tempKBSetting.support2,
								(int) tempKBSetting.element1, (int) tempKBSetting.element2, (int) tempKBSetting.element3,
								(int) tempKBSetting.element4
							);
	}
	
	/// <summary>
	/// Parameters come in RPC order, with attack3 before jump; that differs from the row order in
	/// SetupKeyConfig, where jump is row 8 and attack3 is row 15.
	/// </summary>
	[RPC]
	void NetworkUpdateConfigText (
			int left, int right, int up, int down,
			int roll, int attack0,
			int attack1, int attack2, int attack3,
			int jump,
			int support1, int support2,
			int element1, int element2, int element3, int element4
		) {
		tempKBSetting = new SaveDataKeyboard();
		tempKBSetting.left			= (KeyCode) left;
		tempKBSetting.right			= (KeyCode) right;
		tempKBSetting.up			= (KeyCode) up;
		tempKBSetting.down			= (KeyCode) down;
		tempKBSetting.roll			= (KeyCode) roll;
		tempKBSetting.attack0		= (KeyCode) attack0;
		tempKBSetting.attack1		= (KeyCode) attack1;
		tempKBSetting.attack2		= (KeyCode) attack2;
		tempKBSetting.attack3		= (KeyCode) attack3;
		tempKBSetting.jump			= (KeyCode) jump;
		tempKBSetting.support1		= (KeyCode) support1;
		tempKBSetting.support2		= (KeyCode) support2;
		tempKBSetting.element1		= (KeyCode) element1;
		tempKBSetting.element2		= (KeyCode) element2;
		tempKBSetting.element3		= (KeyCode) element3;
		tempKBSetting.element4		= (KeyCode) element4;
		
		SetupKeyConfig();
	}
	
	private void SetupKeyConfig () {
		// Rows 0 to 15, with attack3 last at row 15; row 16 is the exit row. KeyCode names are
		// shown whole, with no trim.
		for(int i = 0; i < 16; i++) {
			string key = string.Empty;
			
			switch(i) {
				case 0: key = tempKBSetting.left.ToString();		break;
				case 1: key = tempKBSetting.right.ToString();		break;
				case 2: key = tempKBSetting.up.ToString();			break;
				case 3: key = tempKBSetting.down.ToString();		break;
				case 4: key = tempKBSetting.roll.ToString();		break;
				case 5: key = tempKBSetting.attack0.ToString();		break;
				case 6: key = tempKBSetting.attack1.ToString();		break;
				case 7: key = tempKBSetting.attack2.ToString();		break;
				case 8: key = tempKBSetting.jump.ToString();		break;
				case 9: key = tempKBSetting.support1.ToString();	break;
				case 10: key = tempKBSetting.support2.ToString();	break;
				case 11: key = tempKBSetting.element1.ToString();	break;
				case 12: key = tempKBSetting.element2.ToString();	break;
				case 13: key = tempKBSetting.element3.ToString();	break;
				case 14: key = tempKBSetting.element4.ToString();	break;
				case 15: key = tempKBSetting.attack3.ToString();	break;
			}
			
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
			// to the server.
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
			// Menu and Cancel act on release and use id -1, which ProcessSelected treats like the
			// exit row.
			switch(inputID) {
				case ActorInputEnum.Input_Menu:
				case ActorInputEnum.Input_Cancel:
					HandleSelected(-1);
					break;
			}
		}
	}
	
	/// <summary>
	/// Also reached by RPC from a client's mouse click; when networked it also syncs the row to the
	/// server and has other peers run WaitForFlicker.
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
			// -1 (cancel) and 16 (exit row) save and leave on the server or offline only; a client
			// just unlocks input.
			case -1:
			case 16:
				if(Network.isServer || Network.peerType == NetworkPeerType.Disconnected) {
					SaveConfig();
					ScreenManager.GetInstance().ScreenActivate(activaterID, "KeyboardScreen", false);
				}
				disableInput[activaterID] = false;
				yield break;
		}
		
		// capture input process
		if(!capturingInput) {
			yield return StartCoroutine( CaptureNewInput(id) );
		}
		
		disableInput[activaterID] = false;
	}
	
	IEnumerator CaptureNewInput (int id) {
		// Set here as well so the wait loop below holds when the capture runs on another peer.
		capturingInput = true;
		
		PlayerData data = PlayerManager.GetInstance().GetPlayerData(activaterID);
		// Capture runs where the player's keyboard is: locally when this peer owns the player or
		// offline, otherwise by RPC on the owning peer.
		if(data.networkPlayer == Network.player || Network.peerType == NetworkPeerType.Disconnected)
			StartCoroutine( NetworkCaptureNewInput(id) );
		else
			GetComponent<NetworkView>().RPC("NetworkCaptureNewInput", data.networkPlayer, id);
		
		// Polls every 0.3 s until the flag clears, locally or through CaptureInputDone.
		while(capturingInput)
			yield return StartCoroutine( GlobalFunction.DelayForSeconds(0.3f) );
	}
	
	[RPC]
	void CaptureInputDone () {
		capturingInput = false;
	}
	
	/// <summary>
	/// Blinks the row's label every 0.3 s until OnGUI or Update records a press and clears the
	/// flag; no event listener is involved here.
	/// </summary>
	[RPC]
	IEnumerator NetworkCaptureNewInput (int id) {
		capturingInput = true;
		// Reset to KeyCode value 0 at the start of each capture.
		capturedInput = (KeyCode) 0;
		
		tk2dTextMesh selectedMesh = tk2dBtnGrp.ToggleBtns[id].descriptionTextMesh;
		while(capturingInput) {
			selectedMesh.text  = selectedMesh.text != "|" ? "|" : " ";
			yield return StartCoroutine( GlobalFunction.DelayForSeconds(0.3f) );
		}
		
		// Shows the full KeyCode name as the new label.
		selectedMesh.text = capturedInput.ToString();
		
		// Row index picks the binding field in SetupKeyConfig's order, so id 15 sets attack3.
		switch(id) {
			case 0:		tempKBSetting.left			= capturedInput;	break;
			case 1:		tempKBSetting.right			= capturedInput;	break;
			case 2:		tempKBSetting.up			= capturedInput;	break;
			case 3:		tempKBSetting.down			= capturedInput;	break;
			case 4:		tempKBSetting.roll			= capturedInput;	break;
			case 5:		tempKBSetting.attack0		= capturedInput;	break;
			case 6:		tempKBSetting.attack1		= capturedInput;	break;
			case 7:		tempKBSetting.attack2		= capturedInput;	break;
			case 8:		tempKBSetting.jump			= capturedInput;	break;
			case 9:		tempKBSetting.support1		= capturedInput;	break;
			case 10:	tempKBSetting.support2		= capturedInput;	break;
			case 11:	tempKBSetting.element1		= capturedInput;	break;
			case 12:	tempKBSetting.element2		= capturedInput;	break;
			case 13:	tempKBSetting.element3		= capturedInput;	break;
			case 14:	tempKBSetting.element4		= capturedInput;	break;
			case 15:	tempKBSetting.attack3		= capturedInput;	break;
		}
		
		// A client that captured the key tells every peer to clear capturingInput, which ends the
		// server's waiting CaptureNewInput.
		if(Network.isClient)
			GetComponent<NetworkView>().RPC("CaptureInputDone", RPCMode.All);
	}
	
	/// <summary>
	/// While capturing, the first KeyDown or MouseDown event seen by OnGUI ends the capture.
	/// </summary>
	void OnGUI () {
		if(!capturingInput)	return;
		
		Event currentEvent = Event.current;
		switch(currentEvent.type) {
			case EventType.KeyDown:
				// A KeyDown whose key code is 310 is skipped, and capture keeps waiting.
				if((int) currentEvent.keyCode == 310)	return;
				capturedInput	= currentEvent.keyCode;
				capturingInput	= false;
				break;
			
			case EventType.MouseDown:
				// The mouse button index is added to 323 to form the KeyCode, e.g. button 1 gives
				// (KeyCode)324.
				capturedInput	= (KeyCode) (323 + currentEvent.button);
				capturingInput	= false;
				break;
		}
	}
	
	/// <summary>
	/// Left and right shift are polled here each frame while capturing; whichever is pressed first
	/// ends the capture.
	/// </summary>
	void Update () {
		if(!capturingInput)	return;
		
		if(Input.GetKeyDown(KeyCode.LeftShift)) {
			capturedInput = KeyCode.LeftShift;
			capturingInput = false;
		}
		else if(Input.GetKeyDown(KeyCode.RightShift)) {
			capturedInput = KeyCode.RightShift;
			capturingInput = false;
		}
	}
	
	[RPC]
	void SaveConfig () {
		PlayerData data = PlayerManager.GetInstance().GetPlayerData(activaterID);
		if(data.networkPlayer != Network.player) {
			GetComponent<NetworkView>().RPC("SaveConfig", data.networkPlayer);
			return;
		}
		
		// Puts the edited bindings into the profile before asking GameSaveManager to save it.
		GameSaveManager.GetInstance().GetProfile(activaterID).system.keyboard = tempKBSetting;
		GameSaveManager.GetInstance().SaveProfile(activaterID);
	}
	
	/// <summary>
	/// The first click on another row only moves the selector; a click on the selected row acts
	/// like Accept.
	/// </summary>
	void OnUIButtonRelease (tk2dUIItem item) {
		if(!allowMouse)	return;
		
		if(selector[activaterID].GetSelectedObject().uiItem != item) {
			selector[activaterID].GoTo(item.GetComponent<tk2dUIToggleControl>());
			GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.Server, activaterID, selector[activaterID].GetSelectedID());
			return;
		}
		
		int id = -1;
		// Finds the clicked button's row; if none matches, id stays -1 and is treated as cancel.
		for(int i = 0; i < tk2dBtnGrp.ToggleBtns.Length; i++) {
			if(tk2dBtnGrp.ToggleBtns[i].uiItem == item) {
				id = i;
				break;
			}
		}
		
		// A client sends the move and the selection to all peers, so the server also runs
		// HandleSelected.
		if(Network.isClient) {
			GetComponent<NetworkView>().RPC("NetworkSelectorGoTo", RPCMode.All, activaterID, id);
			GetComponent<NetworkView>().RPC("HandleSelected", RPCMode.All, id);
		}
		else {
			HandleSelected(id);
		}
	}
}
