/*
 * Runs a two-slot networked character select screen on Unity's legacy NetworkView RPCs. Each
 * joined player gets a selector over the shared character icons and moves through selectionMode 0
 * (slot shown empty), 1 (choosing a character and profile) and 2 (profile confirmed). Once every
 * occupied slot reaches mode 2, the stage select screen is activated. Input events and mouse
 * callbacks mostly broadcast RPCs, so each peer updates its own copies of selectionMode,
 * playerSelectedChar and charTaken. Clients ask the server for the other slots' state through
 * ReportAssignPlayerID. Player slots and save profiles live in PlayerManager and GameSaveManager,
 * and the chosen profile name is carried in the txtProfiles text and parsed back out of it.
 */
using System;
using System.Collections;
using UnityEngine;

public class CharacterSelectScreen : ScreenBase
{
	const int PlayerCount = 2;
	/// <summary>
	/// Per-slot mode that HandleInputEvent, HandleBackSelect and CheckAllPlayersHaveSelected branch
	/// on: 0 draws the slot as empty, 1 means the player is picking a character and profile, 2
	/// means the profile is confirmed.
	/// </summary>
	private int[] selectionMode = new int[PlayerCount];
	/// <summary>
	/// Index of the slot's character inside its icon's toggle group, or -1 when none is set; it is
	/// also used to index charTaken, so it must be in 0..2 wherever it is read for that.
	/// </summary>
	private int[] playerSelectedChar = new int[PlayerCount] { -1, -1};
	/// <summary>
	/// One flag per character index: 1 once some slot has locked that character in.
	/// NetworkSetAssignCharacter sets it to 1 and SelectingPlayer clears it to 0.
	/// </summary>
	private int[] charTaken = new int[3];
	/// <summary>
	/// One icon per slot, also handed to the base button list and to each selector; child objects
	/// are looked up by the names EmptySlot, CharacterSelection, CharacterImage and
	/// SupportSelection.
	/// </summary>
	public tk2dUIToggleControl[] charIcons;
	public tk2dSprite[] protraits;
	public tk2dTextMesh[] txtDescriptions; 	
	public tk2dTextMesh[] txtProfiles;
	 
	/// <summary>
	/// Hands the icons to the base button list and to each selector, and keeps the selectors hidden
	/// until a player joins. It then asks ScreenManager to activate this screen by name in the
	/// STARTUP array.
	/// </summary>
	protected override void Start() 
	{
		base.Start();
		
		tk2dBtnList = charIcons;
		
		for(int i = 0;i < PlayerCount;++i)
		{
			selector[i].SetList(charIcons);
			selector[i].gameObject.SetActive(false);
		}
		
		ScreenManager.GetInstance().ScreenActivate((int)ActiveScreenArray.STARTUP,
												   "CharacterSelectScreen",
												   true);
	}
	
	/// <summary>
	/// Registers the joined player in every peer's PlayerManager, buffered so that later joiners
	/// also receive it. Profile 0 is copied into the slot on the owning peer, and a local owner is
	/// given control of the clickable UI. Finally the slot's selector is shown on all peers.
	/// Example: a keyboard player on a client joining slot 1 gets CopyProfile and
	/// DisableUIMouseClient through RPCs addressed only to that client.
	/// </summary>
	public override void OnSetupNewPlayer(int playerID, ControlType controlType, int joystickID, NetworkPlayer nwPlayer)
	{
		Debug.Log(Network.peerType + " ~~~~~~~~~~ on set up new player");
		PlayerManager.GetInstance().GetComponent<NetworkView>().RPC("SetupPlayerData",
										RPCMode.AllBuffered,
										playerID,
										-1,
									    nwPlayer,
									    (int) controlType,
									    joystickID,
									    true);
										
		// CopyProfile must run on the peer that owns the player: it is called directly when that
		// peer is this one, otherwise through an RPC addressed to it.
		if(nwPlayer == Network.player)
			CopyProfile(0, playerID);
		else
			GetComponent<NetworkView>().RPC("CopyProfile", nwPlayer, 0, playerID);
			
		// Only a player owned by this peer becomes activaterID, the slot whose player drives the
		// mouse handlers at the end of the class. DisableUIMouse(false) is called only for
		// keyboard owners.
		if(controlType == ControlType.Control_Keyboard)
		{
			if(nwPlayer == Network.player)
			{
				activaterID = playerID;
				DisableUIMouse( false );
			}
			else
				GetComponent<NetworkView>().RPC("DisableUIMouseClient", nwPlayer, false, playerID);
		}
		else if(controlType == ControlType.Control_Joystick)
		{
			if(nwPlayer == Network.player)
			{
				activaterID = playerID;
			}
		}
		MonoBehaviour.print("~~~~~~~~~~~~~ on new setup player");
		// Sent to all peers without buffering, unlike the SetupPlayerData call above.
		GetComponent<NetworkView>().RPC ("SelectNewPlayer", RPCMode.All, playerID);
	}
	
	
	/// <summary>
	/// Unity calls this on the server when a peer leaves. It walks the first three PlayerManager
	/// entries and frees every one owned by that peer. Only the first PlayerCount slots have screen
	/// UI, which is why UpdateScreen and HandleBackSelect are guarded by i &lt; PlayerCount.
	/// </summary>
	private void OnPlayerDisconnected(NetworkPlayer nwPlayer)
	{
		PlayerData[] playerData = PlayerManager.GetInstance().GetAllPlayerData ();
		
		for(int i = 0;i < 3;++i)
		{
			int unoccupyID = 0;
			if(playerData[i].networkPlayer == nwPlayer)
			{
				unoccupyID = playerData[i].playerID;
				if(i < PlayerCount)
					GetComponent<NetworkView>().RPC("UpdateScreen", RPCMode.All, unoccupyID, false);
				
				// Because the reset comes first, the HandleBackSelect call below sees the slot's
				// reset PlayerData while selectionMode[i] still holds the old mode.
				PlayerManager.GetInstance().ResetPlayerData(i);
				
				if(playerData[i].controlType == ControlType.Control_Keyboard)
				{
					activaterID = -1;
					DisableUIMouse( true );
				}
				if(i < PlayerCount)
					HandleBackSelect(i);
			}
		}
		
		// Drops the buffered RPCs the departed peer sent in group 0, so they are not replayed to
		// peers that connect later.
		Network.RemoveRPCs(nwPlayer, 0);
		
		// Allows connections again, up to three, whenever at least one player slot is free.
		if(PlayerManager.GetInstance().GetAvailableSlotCount() >= 1)
			Network.maxConnections = 3;
	}	
	
	[RPC]
	private void NetworkDisconnect()
	{
		Network.Disconnect();
	}
	
	protected override void OnScreenActivate()
	{
		ShowScreen( true );
		// Setup runs as a coroutine because it has to wait across frames for player data to
		// arrive.
		StartCoroutine(SetupScreen());
	}
	
	/// <summary>
	/// Waits until slot 0 is occupied, then turns on new-player detection. A client claims the next
	/// free slot using its current input device, and waits for slot 1 or 2 to fill, giving up after
	/// 60 seconds. Every slot is then drawn from its PlayerData.
	/// </summary>
	protected IEnumerator SetupScreen()
	{
		PlayerData[] data = PlayerManager.GetInstance().GetAllPlayerData ();
		while(!data[0].isOccupied)
		{	
			yield return new WaitForEndOfFrame();
		}	
		
		ScreenManager.GetInstance().checkForNewPlayer = true;
		
		if(Network.isClient)
		{	
			int pID =  PlayerManager.GetInstance().GetNextAvailableSlot();
			if(ScreenManager.GetInstance().IsKeyboardControlled)
			{
				// GetNextAvailableSlot returns -1 when no slot is free; in that case this client
				// joins nothing.
				if(pID != -1)
				{
					OnSetupNewPlayer(pID, ControlType.Control_Keyboard, -1, Network.player);
				}
			}
			else
			{
				if(pID != -1)
					OnSetupNewPlayer(pID, ControlType.Control_Joystick, ScreenManager.GetInstance().CurrentJoyId, Network.player);
			}
			
			float startWaitTimeInSecond = Time.time;
			// Ends as soon as either slot 1 or slot 2 is occupied, or once Time.time is more than
			// 60 seconds past the start; it checks once per frame.
			while(!data[1].isOccupied && !data[2].isOccupied)
			{
				yield return new WaitForEndOfFrame();
				Debug.Log("waiting " + Time.time + " " + startWaitTimeInSecond);
				if(Time.time - startWaitTimeInSecond > 60.0f)
					break;
			}
		}
	
		// activaterID is rebuilt from scratch: it ends as the last occupied slot that is
		// keyboard-controlled and owned by this peer, or stays -1, in which case mouse UI is
		// disabled after the loop.
		activaterID = -1;
		for(int i = 0;i < PlayerCount;++i)
		{
			// Either branch makes a single SelectItem call for an active slot: UpdateScreen
			// selects before delegating, while UpdateScreenClient selects by itself only on a
			// client.
			if(Network.isServer)
				UpdateScreen(i, data[i].isOccupied);
			else
				UpdateScreenClient(i, data[i].isOccupied);
					
			
			MonoBehaviour.print("selection mode " + i + " selectionmode? " + selectionMode[i] + " occupied? " + data[i].isOccupied);
			if(data[i].isOccupied)
			{
				if(data[i].controlType == ControlType.Control_Keyboard && data[i].networkPlayer == Network.player)
				{
					activaterID = i;
					DisableUIMouse( false );
				}
				string name = GameSaveManager.GetInstance().GetAssignedProfileName(i);
				NetworkProfileButtonText( i, name, false);	
			}
			else
				NetworkSetAssignPlayerID(data[i].playerID, i, false);
			bool currentVisible = data[i].isSupporter;
			// The slot index i is passed as the icon index, so the support marker on each icon
			// follows the stored isSupporter flag.
			ShowSupport(data[i].playerID, i, currentVisible);
		}	
		
		if(activaterID < 0)
			DisableUIMouse( true );
	}
	
	/// <summary>
	/// Hides the screen, stops new-player detection and hides both selectors.
	/// </summary>
	protected override void OnScreenDeactivate()
	{
		ShowScreen( false );
		ScreenManager.GetInstance().checkForNewPlayer = false;
		for(int i = 0;i < PlayerCount;++i)
		{
			selector[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Blocks input for every slot while another screen is on top.
	/// </summary>
	public override void OnScreenPause()
	{
		ScreenManager.GetInstance().checkForNewPlayer = false;
		for(int i = 0;i < PlayerCount;++i)
		{
			disableInput[i] = true;
		}
		ShowScreen( false );
	}
	
	public override void OnScreenResume()
	{
		ScreenManager.GetInstance().checkForNewPlayer = true;
		for(int i = 0;i < PlayerCount;++i)
		{
			disableInput[i] = false;
		}
		ShowScreen( true );
		// On the server, resuming sends slot 0 through HandleBackSelect, whose effect depends on
		// selectionMode[0]; from mode 2 it reopens profile selection.
		if(Network.isServer)
			HandleBackSelect(0);
	}
	
	
	/// <summary>
	/// Confirms slot 0 with icon 0, the same calls an Accept in mode 1 makes, but without the
	/// charTaken check.
	/// </summary>
	public void ForceSelect()
	{
		HandledCharSelect(0, 0);
		HandleProfileSelected(0);
	}
	
	
	[RPC]
	private void SelectNewPlayer( int playerID)
	{
		Debug.Log("~~~~~~~~~~~~ select new player " + playerID);
		SelectItem(playerID, selector[playerID]);		
		selector[playerID].gameObject.SetActive(true);		
		txtProfiles[playerID].gameObject.SetActive(true);	
		AssignPlayerID(playerID, selector[playerID].GetSelectedID());
	}
	
	[RPC]
	private void UpdateScreen(int playerID, bool activate)
	{
		if(activate)
			SelectItem(playerID, selector[playerID]);
		
		UpdateScreenClient(playerID, activate);
	}
	
	/// <summary>
	/// Shows or hides the slot's selector and profile text. On activation a client also moves the
	/// selector, and the icon is then handled through HandleSelected.
	/// </summary>
	private void UpdateScreenClient(int playerID, bool activate)
	{
		Debug.Log("PlayerID:" + playerID);
		selector[playerID].gameObject.SetActive(activate);	
		txtProfiles[playerID].gameObject.SetActive(activate);
		if(activate)
		{
			MonoBehaviour.print("updte screen client " + playerID + " " + activate);
			if(Network.isClient)
				SelectItem(playerID, selector[playerID]);
			 
			HandleSelected(playerID, selector[playerID].GetSelectedID());
		}
	}
	
	/// <summary>
	/// Key-down events act according to the slot's mode, while a key-up of Cancel or Menu backs out
	/// in any mode. Mode 0: Accept or Start activates the slot. Mode 1: Accept locks the character
	/// and confirms the profile; Left/Right cycle characters, Up/Down cycle profiles, and Support
	/// toggles the support marker. Mode 2 ignores key-down input.
	/// </summary>
	public override void HandleInputEvent( int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed)
	{
		if(disableInput[playerID]) return;
		
		if(keypressed)
		{
			switch(selectionMode[playerID])
			{
			case 0:
				switch(inputID)
				{
				case ActorInputEnum.Input_Accept:
				case ActorInputEnum.Input_Start:
					UpdateScreen(playerID, true);
					UpdatePlayerImage(playerID, selector[playerID].GetSelectedID());							
					break;
				}
				break;			
				
			case 1:
				switch(inputID)
				{
				case ActorInputEnum.Input_Accept:
					// This check uses this peer's copy of charTaken; AssignCharacter checks again
					// against the PlayerData charIDs.
					if(charTaken[playerSelectedChar[playerID]] == 0)
					{
						HandledCharSelect(playerID, selector[playerID].GetSelectedID());
						HandleProfileSelected(playerID);
					}
					break;
				case ActorInputEnum.Input_Right:
					SearchNextCharacter( playerID,  selector[playerID].GetSelectedID(), 1);
					break;
				case ActorInputEnum.Input_Left:
					SearchNextCharacter( playerID,  selector[playerID].GetSelectedID(), -1);
					break;
				
				case ActorInputEnum.Input_Up:
					SearchNextProfile( playerID, -1);
					break;
				case ActorInputEnum.Input_Down:
					SearchNextProfile( playerID, 1);
					break;
				
				case ActorInputEnum.CHAR_Support:
					// The stored isSupporter flag decides the direction. Example: false on icon 1
					// shows the marker and calls SetSASupport(1, playerID); true hides it and
					// sends -1 to clear support.
					bool currentVisible = PlayerManager.GetInstance().GetPlayerData(playerID).isSupporter;
					MonoBehaviour.print("character support activated " + playerID + " " + selector[playerID].GetSelectedID() + " " + currentVisible);
					ShowSupport(playerID, selector[playerID].GetSelectedID(), !currentVisible);
					if(currentVisible)
						SetSASupport(-1, playerID);
					else
						SetSASupport(selector[playerID].GetSelectedID(), playerID);
					break;
				}
				break;	
				
			}
		}
		else
		{		
			switch(inputID)
			{
			case ActorInputEnum.Input_Cancel:
			case ActorInputEnum.Input_Menu:
				HandleBackSelect(playerID);
				break;		
			}
			
			
		}
	}
	
	/// <summary>
	/// Backing out depends on the mode. In mode 1, if this peer owns the slot, slot 0 leaves the
	/// network and any other slot is unassigned, hidden and reset. If another peer owns it, that
	/// peer is told to disconnect when this was its only occupied slot; otherwise the slot is
	/// hidden everywhere and reset. In mode 2 the profile is reopened and the character choice is
	/// released.
	/// </summary>
	private void HandleBackSelect(int playerID)
	{
		Debug.Log("~~~~~~~~~~~~~~~~~~~~~~~~~ handle back select " + playerID + " " + selectionMode[playerID]);
		switch(selectionMode[playerID])
		{
		case 1:
			if(Network.player == PlayerManager.GetInstance().GetPlayerData(playerID).networkPlayer)
			{	
				if(playerID == 0)
					Network.Disconnect();
				else
				{
					int selectedID = selector[playerID].GetSelectedID();
					NetworkAssignPlayerID(playerID, selectedID, false);
					UpdateScreen(playerID, false);
					if(PlayerManager.GetInstance().GetPlayerData(playerID).controlType == ControlType.Control_Keyboard)
					{	
						activaterID = -1;
						DisableUIMouse( true );
					}
					PlayerManager.GetInstance().ResetPlayerData(playerID);
				}
			}
			else
			{
				Debug.Log("~~~~~~~~~~~~~ going to disconnect " + playerID);
				int selectedID = selector[playerID].GetSelectedID();
				NetworkAssignPlayerID( playerID, selectedID, false);
				
				PlayerData player = PlayerManager.GetInstance().GetPlayerData(playerID);
				
				// Counts the occupied screen slots owned by the same peer as this slot. Example: a
				// client holding only this slot gives 1, so it is told to disconnect instead of
				// only losing the slot.
				int occupiedSlotInTheSameClient = 0;
				for(int i = 0;i < PlayerCount;++i)
				{
					PlayerData controlledPlayer = PlayerManager.GetInstance().GetPlayerData(i);
					if(player.networkPlayer == controlledPlayer.networkPlayer && controlledPlayer.isOccupied)
						occupiedSlotInTheSameClient++;				
				}
				MonoBehaviour.print("going to disconnect? " + occupiedSlotInTheSameClient);
				if(occupiedSlotInTheSameClient == 1)
					GetComponent<NetworkView>().RPC("NetworkDisconnect", PlayerManager.GetInstance().GetPlayerData(playerID).networkPlayer);
				else
				{
					GetComponent<NetworkView>().RPC("UpdateScreen", RPCMode.All, playerID, false);
					if(PlayerManager.GetInstance().GetPlayerData(playerID).controlType == ControlType.Control_Keyboard)
					{
						activaterID = -1;
						DisableUIMouse( true );
					}
					PlayerManager.GetInstance().ResetPlayerData(playerID);
				}
			}
			break;
		case 10:
			Debug.Log("~~~~~~~~~~~~~ un assign player iD " + playerID);
			int selectedOccupiedID = selector[playerID].GetSelectedID();
			NetworkAssignPlayerID(playerID, selectedOccupiedID, false);
			UpdateScreen(playerID, false);
			break;
		case 2:
			Debug.Log("~~~~~~~~~ unselecting the player " + playerID);
			// Both RPCs set the mode back to 1 on every peer. The first restarts the profile
			// flashing, and the second frees the locked character and redraws the icon as
			// selecting.
			GetComponent<NetworkView>().RPC("NetworkProfileSelected", RPCMode.All, playerID, false);
			GetComponent<NetworkView>().RPC("SelectingPlayer", RPCMode.All, playerID);
			break;
		}
	}
	
	[RPC]
	private void HandledCharSelect(int playerID, int selectedID)
	{
		StartCoroutine(ProcessCharSelected(playerID, selectedID));
	}
	
	/// <summary>
	/// Blocks the slot's input while the lock is sent. Only in mode 1 is AssignCharacter broadcast
	/// and input unblocked again; in any other mode input for the slot stays disabled.
	/// </summary>
	private IEnumerator ProcessCharSelected(int playerID, int selectedID)
	{
		disableInput[playerID] = true;
						
		if(selectionMode[playerID] == 1)
		{
			GetComponent<NetworkView>().RPC("AssignCharacter", RPCMode.All, playerID, selectedID);
			disableInput[playerID] = false;
		}
		yield return null;
	}
	
	[RPC]
	private void HandleSelected(int playerID, int selectedID)
	{
		if(disableInput[playerID])
			return ;
		
		StartCoroutine(ProcessSelected(playerID, selectedID));
		GetComponent<NetworkView>().RPC("WaitForFlicker", RPCMode.OthersBuffered, playerID);
	}	
	
	/// <summary>
	/// After 0.5 seconds, the server assigns the icon as selecting when the slot is still in mode 0
	/// and unblocks input; in other modes it restores the previous block state. A client that owns
	/// activaterID asks the server for the other slots' state, then restores its block state.
	/// </summary>
	private IEnumerator ProcessSelected(int playerID, int selectedID)
	{
		bool previousState = disableInput[playerID];
		disableInput[playerID] = true;
		
		yield return new WaitForSeconds(0.5f);
		MonoBehaviour.print(Network.peerType + " Process selected " + playerID + " " + selectedID + " selectionMode? " + selectionMode[playerID] + " " + previousState);
		if(Network.peerType == NetworkPeerType.Server)
		{	
			if(selectionMode[playerID] == 0)
			{	
				AssignPlayerID(playerID, selectedID);
				disableInput[playerID] = false;
			}
			else
			{
				disableInput[playerID] = previousState;
			}
		}
		else
		{
			Debug.Log("~~~~~~~~~~~ client getting info from server " + activaterID + " " + Network.player + " " + PlayerManager.GetInstance().GetPlayerData(activaterID).networkPlayer);
			if(activaterID > -1 && PlayerManager.GetInstance().GetPlayerData(activaterID).networkPlayer == Network.player)
				GetComponent<NetworkView>().RPC("ReportAssignPlayerID", RPCMode.Server, Network.player);
			disableInput[playerID] = previousState;
		}
	}
	
	/// <summary>
	/// Passes the toggle group's selected index straight to PlayerManager as the support choice.
	/// </summary>
	private void OnSASToggle(tk2dUIToggleButtonGroup grp)
	{
		PlayerManager.GetInstance().SetSASupport(grp.SelectedIndex);
	}
	
	public void UpdatePlayerImage(int playerID, int charID)
	{	
		GetComponent<NetworkView>().RPC("NetworkUpdatePlayerImage", RPCMode.All, playerID, charID);
		
	}
	
	[RPC]
	private void SelectingPlayer(int playerID)
	{
		selectionMode[playerID] = 1;
		charTaken[playerSelectedChar[playerID]]  = 0;
		Debug.Log("SelectingPlayer ~~~~~~~~~~~~~~ selecting player " + playerID + " " + playerSelectedChar[playerID]);
		PlayerManager.GetInstance().GetPlayerData(playerID).charID = -1;
		int selectedID = selector[playerID].GetSelectedID();
		NetworkAssignPlayerID(playerID, selectedID, true);
	}
	
	[RPC]
	public void NetworkUpdatePlayerImage(int playerID, int charID)
	{
		if(!txtProfiles[playerID].gameObject.activeSelf)
			txtProfiles[playerID].gameObject.SetActive(true);
	}
	
	[RPC]
	private bool AssignCharacter(int playerID, int selectedID)
	{
		PlayerData[] allPlayerData = PlayerManager.GetInstance().GetAllPlayerData();
		for(int i = 0;i < PlayerCount;++i)
		{
			if(allPlayerData[i].charID == playerSelectedChar[playerID])
				return false;
		}
		allPlayerData[playerID].charID = playerSelectedChar[playerID];
		NetworkAssignCharacter(playerID, true);
		return true;
	}
	
	private void NetworkAssignCharacter(int playerID, bool value)
	{
		GetComponent<NetworkView>().RPC("NetworkSetAssignCharacter", RPCMode.All, playerID, value);
	}
	
	[RPC]
	private void NetworkSetAssignCharacter(int playerID, bool value)
	{
		// true marks the character as taken; false leaves the flag unchanged, since clearing
		// happens in SelectingPlayer.
		charTaken[playerSelectedChar[playerID]] = value ? 1 : charTaken[playerSelectedChar[playerID]];
		// Switches the on-state object of the icon's selected CharacterImage toggle between its
		// child checked, meaning locked, and selected, meaning browsing.
		Transform buttonTrans = charIcons[selector[playerID].GetSelectedID()].transform.Find("CharacterImage");
		tk2dUIToggleButtonGroup grp = buttonTrans.gameObject.GetComponent<tk2dUIToggleButtonGroup>();
		if(grp.SelectedToggleButton)
		{		
			grp.SelectedToggleButton.onStateGO.SetActive(false);
		
			if(value)
				buttonTrans = grp.SelectedToggleButton.uiItem.transform.Find("checked");		
			else
				buttonTrans = grp.SelectedToggleButton.uiItem.transform.Find("selected");
			grp.SelectedToggleButton.onStateGO = buttonTrans.gameObject;
			grp.SelectedToggleButton.onStateGO.SetActive(true);
		}
	}
	
	[RPC]
	private void ReportAssignPlayerID(NetworkPlayer nwplayer)
	{
		for(int i = 0;i < PlayerCount;++i)
		{
			if(PlayerManager.GetInstance().GetPlayerData(i).networkPlayer == nwplayer)
			{
				continue;
			} 
			GetComponent<NetworkView>().RPC("NetworkAssignSelection", nwplayer, i, selectionMode[i], playerSelectedChar[i], charTaken[0], charTaken[1], charTaken.Length > 2 ? charTaken[2] : 0);	
		
		}
	}

	
	[RPC]
	private void NetworkAssignSelection(int index, int _selectionMode, int _selectedChar, int _charTaken1, int _charTaken2, int _charTaken3)
	{
		selectionMode[index] = _selectionMode;
		playerSelectedChar[index] = _selectedChar;
		charTaken[0] = _charTaken1;
		charTaken[1] = _charTaken2;
		if(_selectionMode < 2)
		{
			if(selector[index].GetSelectedID() >= 0)
				NetworkSetAssignPlayerID(index, selector[index].GetSelectedID(), true);
		}
		else
		{
			
			int selectedID = selector[index].GetSelectedID();
			
			Transform buttonTrans = charIcons[selectedID].transform.Find("EmptySlot");	
			buttonTrans.transform.gameObject.SetActive(false);	

			buttonTrans = charIcons[selectedID].transform.Find("CharacterSelection");	
			buttonTrans.transform.gameObject.SetActive(true);	
			
			buttonTrans = charIcons[selectedID].transform.Find("CharacterImage");	
			buttonTrans.transform.gameObject.SetActive(true);	

			if(playerSelectedChar[index] > -1)
				NetworkSetAssignCharacter(index, false);
			NetworkSetDefaultCharacter(index, selectedID);
			NetworkProfileSelected( index, false);				
			NetworkSetAssignCharacter(index, true);
			StopFlashing(txtProfiles[index], Color.green);
		}
	}
	
	/// <summary>
	/// Always returns true; it only broadcasts the selecting state.
	/// </summary>
	private bool AssignPlayerID(int playerID, int selectedID)
	{
		NetworkAssignPlayerID(playerID, selectedID, true);
		return true;
	}
	
	private void NetworkAssignPlayerID(int playerID, int selectedID, bool selecting)
	{
		GetComponent<NetworkView>().RPC("NetworkSetAssignPlayerID", RPCMode.All, playerID, selectedID, selecting);
	}
	
	[RPC]
	private void NetworkSetAssignPlayerID(int playerID, int selectedID, bool selecting)
	{
		if(playerID == activaterID)
			DisableUIMouse(selecting);
		
		if(selecting)
		{	
			selectionMode[playerID] = 1;	
			Transform buttonTrans = charIcons[selectedID].transform.Find("EmptySlot");	
			buttonTrans.transform.gameObject.SetActive(false);	

			buttonTrans = charIcons[selectedID].transform.Find("CharacterSelection");	
			buttonTrans.transform.gameObject.SetActive(true);	
			
			buttonTrans = charIcons[selectedID].transform.Find("CharacterImage");	
			buttonTrans.transform.gameObject.SetActive(true);	

			if(playerSelectedChar[playerID] > -1)
				NetworkSetAssignCharacter(playerID, false);
			// Keeps the slot's earlier character index; -1 becomes 0 in
			// NetworkSetDefaultCharacter.
			NetworkSetDefaultCharacter(playerID, selectedID);	
						
			NetworkProfileSelected( playerID, false);				
		}
		else
		{
			Transform buttonTrans = charIcons[selectedID].transform.Find("EmptySlot");		
			buttonTrans.transform.gameObject.SetActive(true);	

			buttonTrans = charIcons[selectedID].transform.Find("CharacterSelection");	
			buttonTrans.transform.gameObject.SetActive(false);	
			
			buttonTrans = charIcons[selectedID].transform.Find("CharacterImage");	
			buttonTrans.transform.gameObject.SetActive(false);	
			
			if(playerID > -1)											
			{						
				selectionMode[playerID] = 0;
				if(playerSelectedChar[playerID] > -1)
				{
					NetworkSetAssignCharacter(playerID, false);
					playerSelectedChar[playerID] = -1;
				}			
			}
		}
	}
	
	/// <summary>
	/// Exits at once if any occupied slot is not yet in mode 2. Otherwise it waits one second and
	/// activates StageSelectScreen. It is started on every profile confirmation, so the coroutine
	/// started by the last confirmation is the one that reaches the switch.
	/// </summary>
	private IEnumerator CheckAllPlayersHaveSelected()
	{
		PlayerData[] playerDatas = PlayerManager.GetInstance().GetAllPlayerData();
		for(int i = 0;i < PlayerCount;++i)
		{
			if(playerDatas[i].isOccupied && selectionMode[i] != 2)
				yield break;
		} 
		yield return new WaitForSeconds(1.0f);
		ScreenManager.GetInstance().ScreenActivate((int)ActiveScreenArray.STARTUP, "StageSelectScreen", true);
	}
	
	public void SetSASupport(int id, int playerId)
	{
		GetComponent<NetworkView>().RPC("NetworkSetSASupport", RPCMode.All, id, playerId);
	}	
	
	[RPC]
	private void NetworkSetSASupport(int id, int playerId)
	{
		if(PlayerManager.GetInstance().GetPlayerData(playerId).networkPlayer == Network.player)
			PlayerManager.GetInstance().SetSASupport(id);
		if(Network.peerType == NetworkPeerType.Server)
			PlayerManager.GetInstance().GetPlayerData(playerId).isSupporter =  id > - 1 ? true : false;
	}
	
	/// <summary>
	/// playerID is not used; only the icon index and the wanted visibility are broadcast.
	/// </summary>
	public void ShowSupport(int playerID, int selectedID, bool currentVisible)
	{
		GetComponent<NetworkView>().RPC("NetworkSetShowSupport", RPCMode.All, selectedID, currentVisible);
	}
	
	[RPC]
	private void NetworkSetShowSupport(int selectedID, bool currentVisible)
	{
		// Toggles the SupportSelection child only when its current state differs, so repeated
		// calls with the same value change nothing.
		Transform buttonTrans = charIcons[selectedID].transform.Find("SupportSelection");	
		bool activeSelf = buttonTrans.transform.gameObject.activeSelf;
		if(currentVisible != activeSelf)
			buttonTrans.transform.gameObject.SetActive(!activeSelf);
	}
	
	[RPC]
	private void CopyProfile(int fromPlayerID, int toPlayerID)
	{
		GameSaveManager.GetInstance().CopyProfile(fromPlayerID, toPlayerID);
		string name = GameSaveManager.GetInstance().GetAssignedProfileName(toPlayerID);
		GetComponent<NetworkView>().RPC("NetworkProfileButtonText", RPCMode.All, toPlayerID, name, false);
	}
	
	[RPC]
	private void NetworkProfileButtonText(int playerID, string name, bool isSelected)
	{
		// This "Profile:\n" prefix is what SearchNextProfile and NetworkProfileSelected strip to
		// get the name back.
		txtProfiles[playerID].text = "Profile:\n" + name;
		txtProfiles[playerID].color = isSelected ? Color.green : Color.white; 
	}
	
	public void SearchNextProfile(int playerID, int increment)
	{
		// Strips the prefix by its length only, so the lowercase literal removes the same
		// characters. The step then runs on the owning peer.
		string name = txtProfiles[playerID].text.Remove(0, "profile:\n".Length);
		NetworkPlayer nwp = PlayerManager.GetInstance().GetPlayerData(playerID).networkPlayer;
		if(Network.player != nwp)
			GetComponent<NetworkView>().RPC("NetworkSearchNextProfile", nwp, playerID, increment, name);
		else
			NetworkSearchNextProfile(playerID, increment, name);
		
	}
	
	[RPC]
	public void NetworkSearchNextProfile(int playerID, int increment, string name)
	{
		// Wraps within the profile list. Example with 3 profiles: ID 0 with increment -1 gives -1
		// + 3 = 2, and 2 % 3 = 2; ID 2 with +1 gives 3 % 3 = 0.
		int currentProfileID = GameSaveManager.GetInstance().GetProfileNameID(name) + increment;
		int profileCount = GameSaveManager.GetInstance().GetProfileCount();
		if(currentProfileID < 0)
			currentProfileID += profileCount;
		currentProfileID %= profileCount;
		name = GameSaveManager.GetInstance().GetProfileName(currentProfileID);
		GetComponent<NetworkView>().RPC("NetworkProfileButtonText", RPCMode.All, playerID, name, false);
	}
	
	[RPC]
	public void HandleProfileSelected(int playerID)
	{
		GetComponent<NetworkView>().RPC("NetworkProfileSelected", RPCMode.All, playerID, true);
		StartCoroutine(CheckAllPlayersHaveSelected());
	}
	
	[RPC]
	private void NetworkProfileSelected(int playerID, bool isSelected)
	{
		if(isSelected)
		{
			selectionMode[playerID] = 2;
			StopFlashing(txtProfiles[playerID], Color.green);
			
			string name = txtProfiles[playerID].text.Remove(0, "profile:\n".Length);
			int currentProfileID = GameSaveManager.GetInstance().GetProfileNameID(name);
			PlayerManager.GetInstance().SetProfileName(playerID, name);
			GameSaveManager.GetInstance().LoadProfile(currentProfileID, playerID);			
		}
		else
		{
			selectionMode[playerID] = 1;
			txtProfiles[playerID].color = Color.white;
			StartCoroutine(StartFlashing(txtProfiles[playerID], Color.white, Color.gray, 1.0f, -1));
		}
	}
	
	public void SetDefaultCharacter(int playerID, int selectedID)
	{
		NetworkPlayer nwp = PlayerManager.GetInstance().GetPlayerData(playerID).networkPlayer;
		if(Network.player != nwp)
			GetComponent<NetworkView>().RPC("NetworkSetDefaultCharacter", nwp, playerID, selectedID);
		else
			NetworkSetDefaultCharacter(playerID, selectedID);
	}
	
	[RPC]
	public void NetworkSetDefaultCharacter(int playerID, int selectedID)
	{
		int selectedIndex = playerSelectedChar[playerID];
		if(selectedIndex < 0) 
			selectedIndex = 0;
		NetworkSetCharacterDefaultSelection			(playerID, selectedID, selectedIndex);
	}
	
	[RPC]
	private void NetworkSetCharacterDefaultSelection(int playerID, int selectedID, int selectedIndex)
	{
		tk2dUIToggleButtonGroup[] grps = charIcons[selectedID].GetComponentsInChildren<tk2dUIToggleButtonGroup>();
		foreach (tk2dUIToggleButtonGroup grp in grps)
			grp.SelectedIndex = selectedIndex;
		
		playerSelectedChar[playerID] = selectedIndex;
	}
	
	/// <summary>
	/// Routes the step to the owning peer, whose toggle group index is taken as the starting point.
	/// </summary>
	public void SearchNextCharacter(int playerID, int selectedID, int increment)
	{
		NetworkPlayer nwp = PlayerManager.GetInstance().GetPlayerData(playerID).networkPlayer;
		if(Network.player != nwp)
			GetComponent<NetworkView>().RPC("NetworkSearchNextCharacter", nwp, playerID, selectedID, increment);
		else
			NetworkSearchNextCharacter(playerID, selectedID, increment);
	}
	
	[RPC]
	public void NetworkSearchNextCharacter(int playerID, int selectedID, int increment)
	{
		Transform buttonTrans = charIcons[selectedID].transform.Find("CharacterSelection");	
		tk2dUIToggleButtonGroup grp = buttonTrans.gameObject.GetComponentInChildren<tk2dUIToggleButtonGroup>();
		int selectedIndex = grp.SelectedIndex;
		Debug.Log("network search next character " + selectedIndex);
		GetComponent<NetworkView>().RPC("NetworkSetCharacter", RPCMode.All, playerID, selectedID, increment, selectedIndex);
	}
	
	[RPC]
	private void NetworkSetCharacter(int playerID, int selectedID, int increment, int selectedIndex)
	{
		Transform buttonTrans = charIcons[selectedID].transform.Find("CharacterSelection");	
		tk2dUIToggleButtonGroup grp = buttonTrans.gameObject.GetComponentInChildren<tk2dUIToggleButtonGroup>();		
		int toggleBtnCount = grp ? grp.ToggleBtns.Length : 0;
		
		selectedIndex += increment;
		
		PlayerData[] allPlayers = PlayerManager.GetInstance().GetAllPlayerData();
		int occupiedSlot = 0;
		for(int i = 0;i < toggleBtnCount;++i)
		{
			if(allPlayers[i].isOccupied)
				occupiedSlot++;
		}
		
		while(occupiedSlot-- > 0)
		{
			if(selectedIndex > toggleBtnCount - 1)
				selectedIndex = 0;
			else if(selectedIndex < 0)
				selectedIndex = toggleBtnCount - 1;
			
			if(charTaken[selectedIndex] == 1)
			{
				if(increment > 0)
					selectedIndex = (selectedIndex + 1) > toggleBtnCount - 1 ? (selectedIndex + 1 - toggleBtnCount)  : (selectedIndex + 1);
				else
					selectedIndex = (selectedIndex - 1) < 0 ? (toggleBtnCount - 1)  : (selectedIndex - 1);
			}
		}
		grp.SelectedIndex = grp ? selectedIndex : -1;
		playerSelectedChar[playerID] = selectedIndex;
		
		// Mirrors the same index on the CharacterImage group so both rows show the same character.
		buttonTrans = charIcons[selectedID].transform.Find("CharacterImage");	
		grp = buttonTrans.gameObject.GetComponentInChildren<tk2dUIToggleButtonGroup>();
		if(grp)
			grp.SelectedIndex = selectedIndex;
	}
	
	private void OnProfileUISelect(tk2dUIItem item)
	{
		
	}
	#region Event handlers
    // Override this function for the hover effect
    protected override void OnUIHoverItem(tk2dUIHoverItem item)
    {
    }
	
	/// <summary>
	/// Mouse path for the local activater slot: a button whose name contains Next confirms like
	/// Accept in mode 1, and one containing Back backs out like Cancel.
	/// </summary>
	protected void OnUIButtonCharacterSelect(tk2dUIItem item)
    {	
		if(activaterID < 0)
			return ;
			
		// confirm the character
		
		if(item.gameObject.name.Contains("Next"))
		{
			if(charTaken[playerSelectedChar[activaterID]] == 0)
			{
				HandledCharSelect(activaterID, selector[activaterID].GetSelectedID());
				HandleProfileSelected(activaterID);
			}
		}
		else if(item.gameObject.name.Contains("Back"))
		{
			HandleBackSelect(activaterID);			
		}
    }
	
	/// <summary>
	/// Ignored with no local activater or once confirmed. The clicked icon found by the loop is
	/// only logged; the selector's icon is used. With increment 0, SearchNextCharacter takes the
	/// index the click left in the toggle group and broadcasts it, still stepping past taken
	/// characters.
	/// </summary>
	protected void OnUIButtonCharacterSelecting(tk2dUIItem item)
	{
		if(activaterID < 0)
			return ;
		
		if(selectionMode[activaterID] == 2) // confirmed
			return;
			
		// move the character
		int selectedID = -1;		
		for(int i = 0;i < charIcons.Length;++i)
		{
			if(charIcons[i].uiItem == item.ParentUIItem)
			{
				selectedID = i;
				break;
			}
		}		
		Debug.Log("OnUIButtonCharacterSelecting " + selectedID + " " + activaterID);
		
		selectedID = selector[activaterID].GetSelectedID();
		Transform buttonTrans = charIcons[selectedID].transform.Find("CharacterSelection");	
		tk2dUIToggleButtonGroup grp = buttonTrans.gameObject.GetComponentInChildren<tk2dUIToggleButtonGroup>();
		
		if(grp)
		{
			int result = grp.SelectedIndex - playerSelectedChar[activaterID];
			int increment = 0;
			MonoBehaviour.print("item selected " + grp.SelectedIndex + " " + playerSelectedChar[activaterID] + " " + increment + " " + activaterID);
			SearchNextCharacter(activaterID, selector[activaterID].GetSelectedID(), increment);
		}
	}

	#endregion
	
}
