/*
 * Runs the networked stage picker: buttons 0 to 11 are stages labelled with the network level
 * names, 12 is back and 13 is difficulty. Player 0's input and mouse releases both go to
 * HandleSelected, which runs ProcessSelected locally and mirrors the flash to other peers.
 * Choosing a stage sends LoadLevelCutScene to every peer, which plays a matching movie through
 * VideoScreen, if one exists, before starting the level. Joining clients ask the server for the
 * screen, difficulty and unlocked-stage bitmask.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class StageSelectScreen : ScreenBase {
	const int NumberOfStages = 6;
	/// <summary>
	/// Bitmask of unlocked stages where bit i unlocks button i; for example 0b101 unlocks buttons 0
	/// and 2.
	/// </summary>
	int stageAvailable;
	
	/// <summary>
	/// Held in fields so the movie loader stays alive until videoScreen_OnCompleteEvent disposes of
	/// it.
	/// </summary>
	WWW www;
	MovieTexture movie;
	int difficultyLevel = 1;	// 0 = easy, 1 = normal, 2 = hard
	protected override void Start() {
		base.Start();
		SelectItem(currentSelectedId);
		NetworkLevelLoad LevelLoader = PlayerManager.GetInstance().GetComponent<NetworkLevelLoad>();
		
		// Needs at least twelve buttons and twelve level names; button i shows level i, the same
		// index that LoadLevelCutScene receives.
		for (int i=0; i<12; i++) {
			tk2dTextMesh desc = ((tk2dUIToggleControl)tk2dBtnList[i]).descriptionTextMesh;
			desc.text = LevelLoader.supportedNetworkLevels[i];
		}
				
		// The client sends its own NetworkPlayer so that the server can answer that client alone.
		if (Network.isClient) {
			GetComponent<NetworkView>().RPC("RequestStageSelected", RPCMode.Server, Network.player);
		}
	}
	
	protected override void OnScreenActivate() {
		ShowScreen(true);
		
		PlayerData playerData = PlayerManager.GetInstance().GetPlayerData(0);
		// Mouse UI is turned off when player slot 0 belongs to another peer or is not on the
		// keyboard.
		DisableUIMouse(playerData.networkPlayer != Network.player || playerData.controlType != ControlType.Control_Keyboard);
	}
	
	protected override void OnScreenDeactivate() {
		ShowScreen(false);
	}
	
	public override void OnScreenPause() {		
		disableInput[0] = true;
	}
	
	public override void OnScreenResume() {		
		disableInput[0] = false;
	}
	
	
	public override void HandleInputEvent(int playerID, ControlType device, int joystickID, ActorInputEnum inputID, bool keypressed) {
		if (disableInput[0]) {
				return;
		}
		if (playerID != 0) {
			return;
		}

		if (keypressed) {
			switch(inputID) {
			case ActorInputEnum.Input_Left:
				SelectItem(currentSelectedBtn.focusLeft);
				break;
			case ActorInputEnum.Input_Right:
				SelectItem(currentSelectedBtn.focusRight);
				break;
			case ActorInputEnum.Input_Up:
				SelectItem(currentSelectedBtn.focusUp);
				break;
			case ActorInputEnum.Input_Down:
				SelectItem(currentSelectedBtn.focusDown);
				break;
			case ActorInputEnum.Input_Accept:				
				HandleSelected(currentSelectedId);
				break;
			}
		}
		else {
			// Menu and Cancel act on release rather than on press, and go to the back button at
			// index 12.
			switch(inputID) {
			case ActorInputEnum.Input_Menu:
			case ActorInputEnum.Input_Cancel:				
				HandleSelected(12);
				break;
			}
		}
	}
	   
	public void ForceStageSelect(int num) {
		StartCoroutine( ProcessSelected(num) );
	}
	
	/// <summary>
	/// The buffered RPC lets peers that connect later replay the flash as well.
	/// </summary>
	[RPC]
	void HandleSelected(int selectedID) {
		StartCoroutine( ProcessSelected(selectedID) );
		GetComponent<NetworkView>().RPC("UpdateSelectedBtnClient", RPCMode.OthersBuffered, selectedID);
	}
	
	/// <summary>
	/// Resets the previously focused label to white, then flashes the chosen one without acting on
	/// the choice.
	/// </summary>
	[RPC]
	void UpdateSelectedBtnClient(int selectedID) {
		currentSelectedBtn.descriptionTextMesh.color = Color.white;
		StartCoroutine(StartFlashing(tk2dBtnList[selectedID].descriptionTextMesh, Color.white, Color.yellow, 0.05f, 3));
	}
	
	IEnumerator ProcessSelected(int selectedID) {
		disableInput[0] = true;
			
		yield return StartCoroutine(StartFlashing(tk2dBtnList[selectedID].descriptionTextMesh, Color.white, Color.yellow, 0.05f, 3));
					
		// 13 cycles the difficulty, 12 leaves the screen, and any other ID is a stage index.
		if (selectedID == 13) {
			UpdateDifficulty(-1);
		}
		else if (selectedID == 12) {
			ScreenManager.GetInstance().ScreenActivate(0, "StageSelectScreen", false);
		}
		else {
			GlobalValue.tempLastCheckptID = -1;
			GlobalValue.tempLastSupportCheckptID = -1;
			
			Debug.Log("stage " +  (selectedID+1) + " selected!");
			// RPCMode.All includes this peer, so the sender loads through the same path as
			// everyone else.
			GetComponent<NetworkView>().RPC("LoadLevelCutScene", RPCMode.All, selectedID);
		} 
		
		disableInput[0] = false;
	}
	
	[RPC]
	IEnumerator LoadLevelCutScene(int levelID) {
		
		// Stored because videoScreen_OnCompleteEvent needs this level index after the movie ends.
		currentSelectedId = levelID;
		string levelName = ((NetworkLevelLoad)PlayerManager.GetInstance().GetComponent<NetworkLevelLoad>()).supportedNetworkLevels[levelID];
		string mediaNameMP4 = levelName + ".mp4";
		string mediaNameOGV = levelName + ".ogv";
		// A level named X looks for X.mp4 and X.ogv in the data path's Streaming Assets/Movies
		// folder; MP4 wins when both exist.
		string pathMP4 = Path.Combine(Application.dataPath + "/Streaming Assets/Movies/", mediaNameMP4);
		string pathOGV = Path.Combine(Application.dataPath + "/Streaming Assets/Movies/", mediaNameOGV);
		
		FileInfo fileInfoMP4 = new FileInfo(pathMP4);
		FileInfo fileInfoOGV = new FileInfo(pathOGV);
		bool mediaMP4Exists = (fileInfoMP4 != null && fileInfoMP4.Exists) ? true : false;
		bool mediaOGVExists = (fileInfoOGV != null && fileInfoOGV.Exists) ? true : false;
		
		if (!mediaMP4Exists && !mediaOGVExists) {
			Debug.Log("~~~~~~~~~~~~ there is no level cut scene " + pathMP4 + " " + pathOGV);
			((NetworkLevelLoad)PlayerManager.GetInstance().GetComponent<NetworkLevelLoad>()).StartLevel(levelID);
		}
		
		else {
			
			string pathMedia = string.Empty;
			if (mediaMP4Exists)
				pathMedia = Path.Combine(Application.dataPath + "/Streaming Assets/Movies/", mediaNameMP4);
			else if (mediaOGVExists)
				pathMedia = Path.Combine(Application.dataPath + "/Streaming Assets/Movies/", mediaNameOGV);

			if (pathMedia != string.Empty) {
				// The movie is loaded from a local file URL, and the coroutine yields once per
				// frame until it can play.
				www = new WWW("file:///" + pathMedia);
			    movie = www.movie;
			    while (!movie.isReadyToPlay)
       				yield return null;
				
				// StartLevel runs from the completion event, so on this path the level starts only
				// after playback.
				VideoScreen videoScreen = (VideoScreen)ScreenManager.GetInstance().ScreenActivate(0, "VideoScreen", true);
				videoScreen.OnCompleteEvent += new VideoScreen.OnComplete(videoScreen_OnCompleteEvent);
				videoScreen.moviePC = movie;
				videoScreen.PlayMovie();
			}
			else {
				((NetworkLevelLoad)PlayerManager.GetInstance().GetComponent<NetworkLevelLoad>()).StartLevel(levelID);
			}
			yield return null;
		}
	}	
	
	void videoScreen_OnCompleteEvent() {
		www.Dispose();
		www = null;
		
		((NetworkLevelLoad)PlayerManager.GetInstance().GetComponent<NetworkLevelLoad>()).StartLevel(currentSelectedId);	
	}
	
	/// <summary>
	/// Waits frame by frame until VideoScreen is active on a client or disconnected peer, then
	/// hooks up the same completion handler and plays the loaded movie.
	/// </summary>
	IEnumerator CheckVideoScreenInView() {
		Debug.Log("CheckVideoScreenInView " + Network.isClient + " " + Network.peerType);
		if (Network.peerType == NetworkPeerType.Client || Network.peerType == NetworkPeerType.Disconnected) {
			while (!ScreenManager.GetInstance().CheckScreenIsActivate("VideoScreen")) {
				yield return null;
			}
			
			VideoScreen videoScreen = (VideoScreen)ScreenManager.GetInstance().GetCurrentScreen();
			videoScreen.OnCompleteEvent += new VideoScreen.OnComplete(videoScreen_OnCompleteEvent);
			videoScreen.moviePC = movie;

			videoScreen.PlayMovie();
		}
	}
	
	void LoadStageStatus() {
		stageAvailable |= 0x01;
	}
	
	/// <summary>
	/// Checks only the first NumberOfStages buttons; set bits hide the Graphic/locked child, and
	/// clear bits leave it unchanged.
	/// </summary>
	void UpdateStage() {
		for (int i=0; i<NumberOfStages; i++) {
			if ((stageAvailable & (0x01 << i)) != 0) {
				Transform stageLocked = ((tk2dUIToggleControl)tk2dBtnList[i]).transform.Find("Graphic/locked");
				stageLocked.transform.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The switch advances difficultyLevel by one, wrapping from 2 to 0, and shows the sprite of
	/// the new level. The server broadcasts the value it has before advancing, so each client gets
	/// it as mode and advances to the same result; -1 only advances.
	/// </summary>
	[RPC]
	void UpdateDifficulty(int mode = -1) {		
		if (mode != -1) difficultyLevel = mode;
		
		if (Network.isServer) 
			GetComponent<NetworkView>().RPC("UpdateDifficulty", RPCMode.OthersBuffered, difficultyLevel);
		
		tk2dTextMesh difficultyText = ((tk2dUIToggleControl)tk2dBtnList[13]).descriptionTextMesh;
		Transform btnSelect = ((tk2dUIToggleControl)tk2dBtnList[13]).transform;
		tk2dSprite difficultyImage = btnSelect.gameObject.GetComponentInChildren<tk2dSprite>();
				
		switch(difficultyLevel) {
		case 0 :
			difficultyImage.SetSprite("stage_difficulty_norm");
			difficultyLevel = 1;
			break;
		case 1:
			difficultyImage.SetSprite("stage_difficulty_hard");
			difficultyLevel = 2;
			break;
		case 2 :
			difficultyImage.SetSprite("stage_difficulty_easy");
			difficultyLevel = 0;
			break;		
		}
	}
	
	/// <summary>
	/// Waits one second on the server; if the stage screen is still active, it opens that screen on
	/// the requesting player and sends the difficulty and the stage bitmask.
	/// </summary>
	[RPC]
	IEnumerator RequestStageSelected(NetworkPlayer nwPlayer) {
		yield return new WaitForSeconds(1.0f);

		if (ScreenManager.GetInstance().CheckScreenIsActivate("StageSelectScreen")) {
			ScreenManager.GetInstance().GetComponent<NetworkView>().RPC(
					"NetworkScreenActivate", nwPlayer, -1, ScreenManager.GetInstance().FindScreenID("StageSelectScreen"), true);
			
			// Sends the value one step behind because UpdateDifficulty advances it: if the server
			// is at 2 it sends 1, and the client moves from 1 to 2.
			GetComponent<NetworkView>().RPC("UpdateDifficulty", nwPlayer, (difficultyLevel+2)%3);
			GetComponent<NetworkView>().RPC("UpdateStageStatus", nwPlayer, stageAvailable);
		}
	}
	
	[RPC]
	void UpdateStageStatus(int status) {
		stageAvailable = status;
		UpdateStage();
	}	
	
	
	void OnUIButtonRelease(tk2dUIItem item) {
		// Ignores releases on any button except the focused one.
		if (currentSelectedBtn != item.GetComponent<tk2dUIToggleButton>()) {
			return;
		}
		
		HandleSelected(currentSelectedId);
	}
	
	
	void OnUIButtonToggle(tk2dUIToggleButton toggleButton) {
		Transform announce;
		
		// The Graphic/graphicText child is visible only while the toggle is on.
		announce = toggleButton.transform.Find("Graphic/graphicText");
		if (toggleButton.IsOn) {
			((Transform)announce.transform).gameObject.SetActive(true);
		}
		else {
			((Transform)announce.transform).gameObject.SetActive(false);
		}
	}
	
	
}
