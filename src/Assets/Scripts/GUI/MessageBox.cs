/*
 * A Unity screen that asks one activating player a question, either as Yes/No or as a single OK
 * warning, under a text description or one of two exit titles. Key input or a mouse release moves
 * that player's selector and then calls HandleSelected. HandleSelected starts a coroutine that
 * waits for the selector flicker and half a second, then stores the answer in ScreenManager's
 * mbAccept. On the server or offline, that coroutine then closes the screen. The public Set and
 * Update methods apply display changes locally and repeat them to other peers by RPC when
 * networked, and currentTitle records the visible title so it can be hidden later.
 */
using UnityEngine;
using System.Collections;



public class MessageBox : ScreenBase
{
	public tk2dSprite messageTitleExitGame;
	public tk2dSprite messageTitleExitStage;
	public tk2dTextMesh _description;
	
	//variables to control buttons on click
	public GameObject YesButton;
	public GameObject NoButton;
	public GameObject OkButton;
	
	//Prevent two textbox title from appearing
	private tk2dSprite	currentTitle;
	
	/// <summary>
	/// Only button visibility changes here; the selector stays wherever it was.
	/// </summary>
	public void SetModeYesNo()
	{
		YesButton.SetActive(true);
		NoButton.SetActive(true);
		OkButton.SetActive(false);
	}
	
	public void SetModeWarning()
	{
		YesButton.SetActive(false);
		NoButton.SetActive(false);
		OkButton.SetActive(true);
		
		//put all selector to Cancel since messageBox does not need default selection
		selector[activaterID].GoTo((int)MessageBoxOptions.MessageBox_Cancel);
	}

	/// <summary>
	/// Setting this changes only the text, unlike UpdateDescription, which also shows the text,
	/// hides both titles and reaches other peers.
	/// </summary>
	public string description
	{
		get
		{
			return _description.text;
		}

		set
		{
			_description.text = value;
		}
	}

	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
		// Every player's selector starts hidden; OnScreenActivate turns on only the activating
		// player's selector.
		for(int i = 0; i < GlobalVar.MAX_PLAYER; ++i)
			selector[i].gameObject.SetActive(false);

		currentTitle = null;
	}

	protected override void OnScreenActivate()
	{
		// ShowScreen runs before the range check, so with activaterID -1 the box still appears but
		// gets no selector, flags or mouse setting.
		ShowScreen(true);
		//if no activator id is set or more than max player, just exit this function to prevent BUG
		if(activaterID == -1 || activaterID >= GlobalVar.MAX_PLAYER) return;

		//Set exist flag to true (prevent escape pressed)
		ScreenManager.GetInstance().mbExist = true;
		// Clearing mbAccept means an earlier answer never carries over; only choosing Yes sets it
		// true again.
		ScreenManager.GetInstance().mbAccept = false;
		
		selector[activaterID].gameObject.SetActive(true);

		// The selector is bound to this box's toggle buttons before No is picked as the default.
		selector[activaterID].SetList(tk2dBtnGrp.ToggleBtns);
		
		SelectItem((int)MessageBoxOptions.MessageBox_No, selector[activaterID]);

		//allow mouse if it is keyboard | Local game
		allowMouse = (PlayerManager.GetInstance().GetPlayerData(activaterID).controlType == ControlType.Control_Keyboard) || (Network.peerType == NetworkPeerType.Disconnected);
		// Mouse input is turned off unless the activating player uses a keyboard or the game is
		// offline; OnUIButtonRelease also checks allowMouse.
		DisableUIMouse(!allowMouse);
	}

	protected override void OnScreenDeactivate()
	{
		ShowScreen (false);
		//if no activator id is set or more than max player, just exit this function to prevent BUG
		if(activaterID == -1 || activaterID >= GlobalVar.MAX_PLAYER) return;
		
		//clear exist flag to false (allow escape pressed)
		ScreenManager.GetInstance().mbExist = false;
		
		selector[activaterID].gameObject.SetActive(false);
		
		//To update textTitle to display nothing when message box dectivated
		if(currentTitle != null)
		{
			currentTitle.GetComponent<MeshRenderer>().enabled = false;
			currentTitle.gameObject.SetActive(false);
		}

		// Buffered, so peers that connect later also hide this player's selector.
		if(Network.peerType != NetworkPeerType.Disconnected)
			networkView.RPC("NetworkShowSelector", RPCMode.OthersBuffered, false, activaterID);
		
	}

	override public void HandleInputEvent(int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed)
	{
		// Input is blocked while ProcessSelected runs, so a second accept during the flicker
		// cannot start another result.
		if(disableInput[activaterID]) return;
		
		if(activaterID != playerID) return;
		
		// Left, Right and Accept act on key press, while Cancel and Menu act on release.
		if(keypressed)
		{
			switch(inputID)
			{
			case ActorInputEnum.Input_Left:
				selector[activaterID].GoLeft();
				// Sends the new index so the other peers' copy of the selector matches.
				networkView.RPC ("NetworkSelectorGoTo", RPCMode.Others, activaterID, selector[activaterID].GetSelectedID());
				break;
			case ActorInputEnum.Input_Right:
				selector[activaterID].GoRight();
				networkView.RPC ("NetworkSelectorGoTo", RPCMode.Others, activaterID, selector[activaterID].GetSelectedID());
				break;
			case ActorInputEnum.Input_Accept:
				HandleSelected(selector[activaterID].GetSelectedID());
				break;
			}
		}
		else
		{
			switch(inputID)
			{
			// Cancel or Menu forces the answer No through the same path as accepting No.
			case ActorInputEnum.Input_Menu:
			case ActorInputEnum.Input_Cancel:
				selector[activaterID].GoTo((int)MessageBoxOptions.MessageBox_No);
				networkView.RPC ("NetworkSelectorGoTo", RPCMode.Others, activaterID, selector[activaterID].GetSelectedID());
				HandleSelected((int)MessageBoxOptions.MessageBox_No);
				break;
			}
		}
	}

	[RPC]
	private void HandleSelected(int id)
	{
		// Processing starts locally, and then the other peers are asked to play the flicker for
		// this player.
		StartCoroutine(ProcessSelected(id));
		if(Network.peerType != NetworkPeerType.Disconnected)
			networkView.RPC("WaitForFlicker", RPCMode.OthersBuffered, activaterID);
	}
	
	IEnumerator ProcessSelected(int id)
	{
		disableInput[activaterID] = true;
		
		yield return StartCoroutine(selector[activaterID].WaitForFlicker());
		// The answer is recorded after the flicker plus 0.5 seconds.
		yield return StartCoroutine(GlobalFunction.DelayForSeconds(0.5f));
		
		// Ids other than Yes or No, such as Cancel from warning mode or -1 from a mouse miss,
		// leave mbAccept false as set on activation.
		switch((MessageBoxOptions)id)
		{
		case MessageBoxOptions.MessageBox_Yes:
			ScreenManager.GetInstance().mbAccept = true;
			break;
		case MessageBoxOptions.MessageBox_No:
			ScreenManager.GetInstance().mbAccept = false;
			break;
		}

		// Clients do not close the box here; they leave that to the server.
		if(Network.isServer || Network.peerType == NetworkPeerType.Disconnected)
			ScreenManager.GetInstance().ScreenActivate(activaterID, "MessageBox", false);
		
		disableInput[activaterID] = false;
	}

	public void SetMessageTitleExitGame()
	{
		// Not buffered, unlike UpdateDescription, so only peers connected now get the title.
		NetworkSetMessageTitleExitGame();

		if(Network.peerType != NetworkPeerType.Disconnected)
			networkView.RPC("NetworkSetMessageTitleExitGame", RPCMode.Others);
	}

	[RPC]
	public void NetworkSetMessageTitleExitGame()
	{
		// The description is hidden so that only the title shows.
		if(_description != null)
		{
			_description.GetComponent<MeshRenderer>().enabled = false;
			_description.gameObject.SetActive(false);
		}

		if(messageTitleExitGame != null)
		{
			currentTitle = messageTitleExitGame;
			currentTitle.GetComponent<MeshRenderer>().enabled = true;
			currentTitle.gameObject.SetActive(true);
		}
	}
	
	public void SetMessageTitleExitStage()
	{
		NetworkSetMessageTitleExitStage();
		
		if(Network.peerType != NetworkPeerType.Disconnected)
			networkView.RPC("NetworkSetMessageTitleExitStage", RPCMode.Others);
	}
	
	[RPC]
	public void NetworkSetMessageTitleExitStage()
	{
		if(_description != null)
		{
			_description.GetComponent<MeshRenderer>().enabled = false;
			_description.gameObject.SetActive(false);
		}
		
		if(messageTitleExitStage != null)
		{
			currentTitle = messageTitleExitStage;
			currentTitle.GetComponent<MeshRenderer>().enabled = true;
			currentTitle.gameObject.SetActive(true);
		}
	}

	public void UpdateDescription(string text) 
	{
		NetworkUpdateDescription(text);
		if(Network.peerType != NetworkPeerType.Disconnected)
			networkView.RPC("NetworkUpdateDescription", RPCMode.OthersBuffered, text);
	}

	[RPC]
	public void NetworkUpdateDescription(string text)
	{
		// The text is set, the text mesh is shown and both titles are hidden.
		description = text;
		
		if(_description != null)
		{
			_description.GetComponent<MeshRenderer>().enabled = true;
			_description.gameObject.SetActive(true);
		}

		if(messageTitleExitStage != null)
		{
			messageTitleExitStage.GetComponent<MeshRenderer>().enabled = false;
			messageTitleExitStage.gameObject.SetActive(false);
		}

		if(messageTitleExitGame != null)
		{
			messageTitleExitGame.GetComponent<MeshRenderer>().enabled = false;
			messageTitleExitGame.gameObject.SetActive(false);
		}
		
		//clear currentTitle to prevent two or more title showing at the same time
		currentTitle = null;
	}

	void OnUIButtonRelease(tk2dUIItem item)
	{
		if(!allowMouse)
			return;
		
		// A click on a button that is not selected only moves the selection; a click on the
		// selected button accepts it.
		if(selector[activaterID].GetSelectedObject().uiItem != item)
		{
			selector[activaterID].GoTo(item.GetComponent<tk2dUIToggleControl>());
			networkView.RPC ("NetworkSelectorGoTo", RPCMode.Others, activaterID, selector[activaterID].GetSelectedID());
		}
		else
		{
			// The index of the released item in ToggleBtns is found; it stays -1 when no button
			// matches.
			int selectedID = -1;
			for(int i = 0; i < tk2dBtnGrp.ToggleBtns.Length; ++i)
			{
				if(tk2dBtnGrp.ToggleBtns[i].uiItem == item)
				{
					selectedID = i;
					break;
				}
			}
			HandleSelected(selectedID);
			
		}
	}
}
