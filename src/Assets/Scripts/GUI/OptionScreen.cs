/*
 * Runs an options menu for sound volume, screen resolution and fullscreen, controlled by the one
 * player who opened it, either offline or over Unity's legacy networking. When the screen is
 * activated it loads that player's saved system settings. On the owning machine it reads them
 * directly; otherwise the owner replies through NetworkSendSystemData, which broadcasts
 * SetSystemData. Input moves a shared selector, and volume or resolution changes are forwarded to
 * the machine that owns the player. The resolution list and the index into it are shared by
 * SelectResolution, SetResolution and SaveSystemData. Deactivation saves the settings on the
 * owning machine.
 */
using UnityEngine;
using System.Collections;

public class OptionScreen : ScreenBase
{
	
	/// <summary>
	/// Index 0 is the effects volume and index 1 is the music volume. UpdateVolumeControlBar and
	/// HandleVolumeControl index this array with the selected OptionScreenOptions value, so the Sfx
	/// and Bgm option values must line up with 0 and 1.
	/// </summary>
	public tk2dUIScrollbar[] scrollbars;
	/// <summary>
	/// Index 0 steps to the previous resolution and index 1 to the next one, matching
	/// HandleResolutionButton(0) and HandleResolutionButton(1).
	/// </summary>
	public tk2dUIItem[] 	resolutionArrow;
	public tk2dUIItem		btnResolutionApply;

	public tk2dTextMesh		txtResolution;
	public tk2dUIToggleButtonGroup fullScreenCBox;

	/// <summary>
	/// Position in resList of the resolution being shown. SelectResolution wraps it around, and
	/// SetSystemData points it at the saved resolution, or at 0 if that resolution is not in the
	/// list.
	/// </summary>
	int resID;
	Resolution[] resList;

	/// <summary>
	/// Scale passed to UpdateButtonListToSelect for the highlighted row.
	/// </summary>
	private float	Upsizebutton = 1.2f;

	// Use this for initialization
	protected override void Start ()
	{
		base.Start();
		
		// Every player's selector starts hidden; only the activator's selector is driven later.
		for(int i = 0; i < GlobalVar.MAX_PLAYER; ++i)
			selector[i].gameObject.SetActive(false);

		resList = Screen.resolutions;
		print("resolution length : " + Screen.resolutions.Length);
		// Shows the live screen size until SetSystemData or SelectResolution overwrites the label.
		txtResolution.text = "["+Screen.width + ":" + Screen.height + "]";
		txtResolution.Commit();

	}

	protected override void OnScreenActivate()
	{
		ShowScreen(true);
		
		//if no activator id is set or more than max player, just exit this function to prevent BUG
		if(activaterID == -1 || activaterID >= GlobalVar.MAX_PLAYER) return;
		
		PlayerData player = PlayerManager.GetInstance().GetPlayerData(activaterID);
		
		// Takes the local path when playing offline or when this machine owns the activating
		// player.
		if(Network.peerType == NetworkPeerType.Disconnected || player.networkPlayer == Network.player)
		{
			SaveDataProfile profile = GameSaveManager.GetInstance().GetProfile(activaterID);
			// A missing profile falls back to a default SaveDataProfile, so the screen still has
			// values to show.
			if(profile == null){
				Debug.Log ("Profile is NULL");
				profile = new SaveDataProfile();
			}
			SetSystemData(profile.system.sfxVol, profile.system.musicVol, profile.system.resolution.x, profile.system.resolution.y, profile.system.fullScreen);
		}
		else
		{//if this player is not logged in the local machine, send RPC call to only ower of this stat to retrieve its profile's stat
			// The owner answers through NetworkSendSystemData, which fills in every peer's screen
			// through SetSystemData.
			networkView.RPC("NetworkSendSystemData", player.networkPlayer, activaterID);
		}
		
		// The selector's list is the toggle buttons, and OnUIButtonRelease relies on a button's
		// array index being its option ID.
		selector[activaterID].SetList(tk2dBtnGrp.ToggleBtns);
		
		SelectItem((int)OptionScreenOptions.OptionScreen_Sfx_Vol, selector[activaterID]);
		UpdateButtonListToSelect(selector[activaterID].GetSelectedID(), Upsizebutton);


		//allow mouse if it is keyboard | Server & client can use mouse
		allowMouse = (player.networkPlayer == Network.player && player.controlType == ControlType.Control_Keyboard) || (Network.peerType == NetworkPeerType.Disconnected);
		Debug.Log ("Mouse allowed : " + allowMouse);
		DisableUIMouse(!allowMouse);

		// The count of two covers both scrollbars and both resolution arrows.
		for(int i = 0; i < 2; ++i)
		{
			scrollbars[i].enabled = allowMouse;
			resolutionArrow[i].isHoverEnabled = allowMouse;
			resolutionArrow[i].enabled = allowMouse;
		}
		btnResolutionApply.isHoverEnabled = allowMouse;
		btnResolutionApply.enabled = allowMouse;
		fullScreenCBox.enabled = allowMouse;
		
		// Index 0 means fullscreen and index 1 means windowed. In the remote case the later
		// SetSystemData reply sets this again from the profile.
		if(Screen.fullScreen)
			fullScreenCBox.SelectedIndex = 0;
		else
			fullScreenCBox.SelectedIndex = 1;
		
	}
	
	protected override void OnScreenDeactivate()
	{
		ShowScreen (false);
		
		//if no activator id is set or more than max player, just exit this function to prevent BUG
		if(activaterID == -1 || activaterID >= GlobalVar.MAX_PLAYER) return;
		
		PlayerData player = PlayerManager.GetInstance().GetPlayerData(activaterID);
		
		// Saving happens on the machine that owns the player's profile.
		if(Network.peerType == NetworkPeerType.Disconnected || player.networkPlayer == Network.player)
			SaveSystemData(activaterID);
		else
			networkView.RPC("SaveSystemData", player.networkPlayer, activaterID);

		selector[activaterID].gameObject.SetActive(false);
		
		// Buffered, so peers that connect later also see this selector hidden.
		if(Network.peerType != NetworkPeerType.Disconnected)
			networkView.RPC("NetworkShowSelector", RPCMode.OthersBuffered, false, activaterID);
	}

	public override void  OnScreenPause()
	{
		// Pausing blocks this player's input and hides the screen; OnScreenResume undoes both.
		disableInput[activaterID] = true;
		selector[activaterID].gameObject.SetActive(false);
		ShowScreen(false);
	}

	public override void  OnScreenResume()
	{
		disableInput[activaterID] = false;
		selector[activaterID].gameObject.SetActive(true);
		ShowScreen(true);
	}

	private void OnScrollDrag(tk2dUIScrollbar scrollbar)
	{
		if(disableInput[activaterID]) return;
		
		if(!allowMouse) return;
		
		// Mouse drags count only on the machine that owns the activating player.
		if(Network.peerType != NetworkPeerType.Disconnected && Network.player != PlayerManager.GetInstance().GetPlayerData(activaterID).networkPlayer)
			return;
		
		if(scrollbar == scrollbars[0])
		{
			SoundManager.SetOtherVolume(scrollbars[0].Value);
		}
		else
		{
			SoundManager.SetMusicVolume(scrollbars[1].Value);
		}
	}
	
	private void OnResTouchUpInside(tk2dUIItem btn)
	{
		if(disableInput[activaterID]) return;
		
		if(!allowMouse) return;
		
		if(Network.peerType != NetworkPeerType.Disconnected)
		{
			if(Network.player != PlayerManager.GetInstance().GetPlayerData(activaterID).networkPlayer)
				return;

		}
		
		// Any item other than the first arrow is treated as the "next" arrow.
		if(btn == resolutionArrow[0])
			HandleResolutionButton(0);
		else
			HandleResolutionButton(1);
	}

	override public void HandleInputEvent(int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed)
	{
		// The activator's input is blocked while ProcessSelected is running or while the screen is
		// paused.
		if(disableInput[activaterID]) return;
		
		if(activaterID != playerID) return;
		
		if(keypressed)
		{
			switch(inputID)
			{
			case ActorInputEnum.Input_Up:
				selector[activaterID].GoUp();
				UpdateButtonListToSelect(selector[activaterID].GetSelectedID(),Upsizebutton);
				// Mirrors the new selection on the other peers.
				if(Network.peerType != NetworkPeerType.Disconnected)
					networkView.RPC ("NetworkSelectorGoTo", RPCMode.Others , activaterID, selector[activaterID].GetSelectedID());
				break;
				
			case ActorInputEnum.Input_Down:
				selector[activaterID].GoDown();
				UpdateButtonListToSelect(selector[activaterID].GetSelectedID(),Upsizebutton);
				if(Network.peerType != NetworkPeerType.Disconnected)
					networkView.RPC ("NetworkSelectorGoTo", RPCMode.Others , activaterID, selector[activaterID].GetSelectedID());
				break;
				
			case ActorInputEnum.Input_Left:
				
				switch(selector[activaterID].GetSelectedID())
				{
				case (int)OptionScreenOptions.OptionScreen_Sfx_Vol:
				case (int)OptionScreenOptions.OptionScreen_Bgm_Vol:
					if(Network.peerType != NetworkPeerType.Disconnected)
					{
						// Every peer moves the bar down by 0.1, but the actual volume is set only
						// on the owner's machine. A NetworkPlayer whose string is "0" is handled
						// by a direct call instead of an RPC.
						networkView.RPC("UpdateVolumeControlBar", RPCMode.All, selector[activaterID].GetSelectedID(), -0.1f, true);
						NetworkPlayer player = PlayerManager.GetInstance().GetPlayerData(activaterID).networkPlayer;
						if(player.ToString() != "0")
							networkView.RPC("HandleVolumeControl", player, selector[activaterID].GetSelectedID());
						else
							HandleVolumeControl(selector[activaterID].GetSelectedID());

					}
					else
					{
						UpdateVolumeControlBar(selector[activaterID].GetSelectedID(), -0.1f, true);
						HandleVolumeControl(selector[activaterID].GetSelectedID());
					}
					break;
					
				case (int)OptionScreenOptions.OptionScreen_Resolution:
					// Left on the resolution row steps to the previous entry in resList.
					HandleResolutionButton(0);

					break;
				case (int)OptionScreenOptions.OptionScreen_Fullscreen:
					// Both left and right flip the fullscreen check box.
					ToggleFullScreen();
					break;
				case (int)OptionScreenOptions.OptionScreen_Apply:
					Debug.Log ("Return to apply");
					selector[activaterID].GoLeft();
					UpdateButtonListToSelect(selector[activaterID].GetSelectedID(),Upsizebutton);
					break;
				}
				break;
				
			case ActorInputEnum.Input_Right:
				switch(selector[activaterID].GetSelectedID())
				{
				case (int)OptionScreenOptions.OptionScreen_Sfx_Vol:
				case (int)OptionScreenOptions.OptionScreen_Bgm_Vol:
					
					if(Network.peerType != NetworkPeerType.Disconnected)
					{
						// Same as the left case, but with a step of +0.1.
						networkView.RPC("UpdateVolumeControlBar", RPCMode.All, selector[activaterID].GetSelectedID(), 0.1f, true);
						NetworkPlayer player = PlayerManager.GetInstance().GetPlayerData(activaterID).networkPlayer;
						if(player.ToString() != "0")
							networkView.RPC("HandleVolumeControl", player, 
						            selector[activaterID].GetSelectedID());
						else
							HandleVolumeControl(selector[activaterID].GetSelectedID());
					}
					else
					{
						UpdateVolumeControlBar(selector[activaterID].GetSelectedID(), 0.1f, true);
						HandleVolumeControl(selector[activaterID].GetSelectedID());
					}
					break;
				case (int)OptionScreenOptions.OptionScreen_Resolution:
					HandleResolutionButton(1);
					
					break;
				case (int)OptionScreenOptions.OptionScreen_Fullscreen:
					ToggleFullScreen();
					break;
				// Right from the resolution button moves the selector sideways instead of changing
				// a value.
				case (int)OptionScreenOptions.OptionScreen_Resolution_Btn:
					Debug.Log ("GO RIGHT?!");
					selector[activaterID].GoRight();
					UpdateButtonListToSelect(selector[activaterID].GetSelectedID(), Upsizebutton);
					break;
				}
				break;
				
			// Accept fires on key press, while Menu and Cancel fire on release and go through the
			// same ProcessSelected path with -1.
			case ActorInputEnum.Input_Accept:
				HandleSelected(selector[activaterID].GetSelectedID());
				break;
			}
		}
		else
		{
			switch(inputID)
			{
			case ActorInputEnum.Input_Menu:
			case ActorInputEnum.Input_Cancel:
				HandleSelected(-1);
				break;
			}
		}
	}
	
	/// <summary>
	/// Marked as an RPC so that clients can ask the server to run it (see OnUIButtonRelease).
	/// </summary>
	[RPC]
	private void HandleSelected(int id)
	{
		StartCoroutine(ProcessSelected(id));
	}
	
	IEnumerator ProcessSelected(int id)
	{
		// Input stays blocked until the selector flicker and a 0.1 second delay have finished, so
		// repeated presses are not queued up.
		disableInput[activaterID] = true;
		
		yield return StartCoroutine(selector[activaterID].WaitForFlicker());
		yield return StartCoroutine(GlobalFunction.DelayForSeconds(0.1f));
		
		switch((OptionScreenOptions)id)
		{
		case OptionScreenOptions.OptionScreen_Back:
			// Only the server or an offline game closes the screen through ScreenManager.
			if(Network.isServer || Network.peerType == NetworkPeerType.Disconnected)
				ScreenManager.GetInstance().ScreenActivate(activaterID, "OptionScreen", false);
			break;
			
		// These rows change only with left and right, so Accept does nothing here.
		case OptionScreenOptions.OptionScreen_Resolution:
		case OptionScreenOptions.OptionScreen_Fullscreen:
			break;
			
		case OptionScreenOptions.OptionScreen_Resolution_Btn:
			// Accept on the resolution button applies the chosen resolution.
			HandleResolutionButton(2);
			break;
			
		case OptionScreenOptions.OptionScreen_Apply:
			if(Network.isServer || Network.peerType == NetworkPeerType.Disconnected)
				ScreenManager.GetInstance().ScreenActivate(activaterID, "OptionScreen", false);
			break;
		}
		
		disableInput[activaterID] = false;
	}
	
	[RPC]
	public void UpdateVolumeControlBar(int soundID, float val, bool increment = false)
	{
		// In increment mode the step is added, for example 0.5 + -0.1 = 0.4; otherwise the value
		// is set outright.
		if(increment)
			scrollbars[soundID].Value += val;
		else
			scrollbars[soundID].Value = val;
	}
	
	[RPC]
	public void HandleVolumeControl(int soundID)
	{
		// Reads the bar's current value and pushes it to the SoundManager.
		switch(soundID)
		{
		case (int)OptionScreenOptions.OptionScreen_Sfx_Vol:
			SoundManager.SetOtherVolume(scrollbars[soundID].Value);
			break;
			
		case (int)OptionScreenOptions.OptionScreen_Bgm_Vol:
			SoundManager.SetMusicVolume(scrollbars[soundID].Value);
			break;
		}
	}

	/// <summary>
	/// A btnID of 0 means previous, 1 means next and 2 means apply. The work runs on the machine
	/// that owns the activating player.
	/// </summary>
	private void HandleResolutionButton(int btnID){
		NetworkPlayer player = PlayerManager.GetInstance().GetPlayerData(activaterID).networkPlayer;
		switch(btnID) {
		case 0:
			if(player.ToString() != "0")
				networkView.RPC("SelectResolution", player, -1);
			else
				SelectResolution(-1);
			break;
		case 1:
			if(player.ToString() != "0")
				networkView.RPC("SelectResolution", player, 1);
			else
				SelectResolution(1);
			break;
		case 2:
			if(player.ToString() != "0")						
				networkView.RPC("SetResolution", player);
			else
				SetResolution();
			break;
		}
	}
	[RPC]
	public void SelectResolution(int increment) {
		// Wraps in both directions. With 5 entries, resID 0 with -1 becomes -1, then 4, then 4 % 5
		// = 4; resID 4 with +1 becomes 5 % 5 = 0.
		resID += increment; 
		if(resID<0) 
			resID += resList.Length; 
		resID = resID % resList.Length;
		
		// The label is updated on all peers so everyone sees the chosen size.
		if(Network.peerType != NetworkPeerType.Disconnected)
			networkView.RPC("UpateResolutionText", RPCMode.All, resList[resID].width, resList[resID].height);
		else
			UpateResolutionText(resList[resID].width, resList[resID].height);
	}
	
	[RPC]
	public void UpateResolutionText(int width, int height)
	{
		txtResolution.text = "["+width + ":" + height + "]";
		txtResolution.Commit();
	}

	[RPC]
	public void SetResolution() {
		// Returns early when the size and the fullscreen state already match the current screen.
		if(Screen.width == resList[resID].width && Screen.height == resList[resID].height && Screen.fullScreen == (fullScreenCBox.SelectedIndex == 0)) return;
		
		print("set resolution " + resList[resID].width+ " "  +resList[resID].height );		
		Screen.SetResolution(resList[resID].width,resList[resID].height,(fullScreenCBox.SelectedIndex == 0));
	}
	
	[RPC]
	public void ToggleFullScreen()
	{
		// Changes only the check box; the real fullscreen state changes when SetResolution runs.
		if(fullScreenCBox.SelectedIndex == 0)
			fullScreenCBox.SelectedIndex = 1;
		else
			fullScreenCBox.SelectedIndex = 0;	
		
		print("toggle full screen " + fullScreenCBox.SelectedIndex);
	}

	[RPC]
	private void SetSystemData(float sfxVol, float musicVol, float resX, float resY, bool fullScreen)
	{
		scrollbars[0].Value = sfxVol;
		scrollbars[1].Value = musicVol;
		
		txtResolution.text = "["+(int)resX+":"+(int)resY+ "]";
		txtResolution.Commit();
		// FindIndex gives -1 when there is no match, and Max turns that into 0, so resID can
		// differ from the saved size shown on the label.
		resID = Mathf.Max(0, System.Array.FindIndex(resList, r => r.width == (int)resX && r.height == (int)resY));
		
		fullScreenCBox.SelectedIndex = (fullScreen) ? (0) : (1);
	}
	
	[RPC]
	private void NetworkSendSystemData(int id)
	{
		SaveDataProfile profile = GameSaveManager.GetInstance().GetProfile(id);
		// AllBuffered makes every peer, including ones that join later, show this player's
		// settings.
		networkView.RPC("SetSystemData", RPCMode.AllBuffered, profile.system.sfxVol, profile.system.musicVol,
		               profile.system.resolution.x, profile.system.resolution.y, profile.system.fullScreen);
	}
	
	[RPC]
	private void SaveSystemData(int id)
	{
		SaveDataProfile profile = GameSaveManager.GetInstance().GetProfile(id);
		// Without a profile nothing is saved.
		if(profile == null) return;

		profile.system.sfxVol = scrollbars[0].Value;
		profile.system.musicVol = scrollbars[1].Value;
		profile.system.resolution.x = resList[resID].width;
		profile.system.resolution.y = resList[resID].height;
		// Check-box index 0 is stored as fullscreen.
		profile.system.fullScreen = (fullScreenCBox.SelectedIndex == 0) ? (true) : (false);
		
		GameSaveManager.GetInstance().SaveProfile(profile);
		
	}

	void OnUIButtonRelease(tk2dUIItem item)
	{
		if(!allowMouse)
			return;
		
		// The first click on an item only selects it, and a second click on the already selected
		// item activates it.
		if(selector[activaterID].GetSelectedObject().uiItem != item)
		{
			selector[activaterID].GoTo(item.GetComponent<tk2dUIToggleControl>());
			networkView.RPC ("NetworkSelectorGoTo", RPCMode.Others, activaterID, selector[activaterID].GetSelectedID());
		}
		else
		{
			int selectedID = -1;
			// Finds the clicked item's index in the button list, which is its option ID; it stays
			// -1 if the item is not found.
			for(int i = 0; i < tk2dBtnGrp.ToggleBtns.Length; ++i)
			{
				if(tk2dBtnGrp.ToggleBtns[i].uiItem == item)
				{
					selectedID = i;
					break;
				}
			}
			// Clients forward both the selection and the activation to the server, which runs
			// ProcessSelected.
			if(Network.isClient)
			{
				networkView.RPC ("NetworkSelectorGoTo", RPCMode.Server, activaterID, selectedID);
				networkView.RPC ("HandleSelected", RPCMode.Server, selectedID);
			}
			else
				HandleSelected(selectedID);
		}
	}
}
