/*
 * Runs the in-level flow for a two-slot networked game. On Awake it registers itself as the static
 * instance, finds the main and support cameras, spawns the special-attack manager when not a
 * client, and builds two player HUDs and combo counters under one parent object. Local input goes
 * through HandleInputEvent, which forwards it to the server by RPC unless already on the server,
 * where ApplyInputEvent resolves the PlayerData and drives the player object. After a network
 * level load the server runs CreatePlayers, which places cameras at the saved checkpoint and
 * spawns each slot in turn. It then waits until the spawned players are grounded before locking
 * the cameras and hiding the filler on every peer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InGameManager : MonoBehaviour 
{
	/// <summary>
	/// The argument is false when a supporter-lane player dies and true when the main lane has no
	/// living player left, as raised by UpdatePlayerDeathState.
	/// </summary>
	public delegate void OnGameOver(bool isMainActionLane);

	/// <summary>
	/// Set in Awake, so GetInstance returns null until this component has awoken, and a later Awake
	/// replaces it.
	/// </summary>
	private static InGameManager instance;

	/// <summary>
	/// Shown in Awake and hidden on all peers by the DisplayFiller RPC once WaitForAllPlayerSpawned
	/// succeeds.
	/// </summary>
	public GameObject filler;
	public PlayerHUD playerHUDPrefab;
	public ComboCounter comboHUDPrefab;
	/// <summary>
	/// Both HUD arrays are indexed by player slot, 0 or 1, and every HUD RPC below indexes them
	/// directly, so a slot outside that range throws.
	/// </summary>
	private PlayerHUD[] playerHUDs = new PlayerHUD[2];
	private ComboCounter[] comboHUDs = new ComboCounter[2];

	/// <summary>
	/// True when the local peer owns a supporter slot; set once in Awake from the player data.
	/// </summary>
	private bool isSupporterLane;

	private CameraController mainCam;
	private CameraController supportCam;
	private event OnGameOver OnGameOverEvent;

	public Transform[] playerBase;
	public Transform[] playerStartPosition;

	private PlayerManager playerManager;

	public PlayerSpecialAttackManager psaManager;
	public bool allowAssignPlayer = true;
	public int currentLevel;

	private GameObject playerHudParent;

	/// <summary>
	/// Set by CreatePlayers before spawning, read by CreatePlayer to pick the start markers, and
	/// cleared once all slots are spawned.
	/// </summary>
	private bool firstStart;

    public static InGameManager GetInstance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;

		DisplayFiller(true);

		// The first camera found with each tag wins; a tagged camera without a CameraController
		// leaves the field null, which the later null checks allow for.
		foreach (Camera cam in Camera.allCameras)
		{
			if (mainCam == null && cam.CompareTag("MainCamera"))
			{
				mainCam = cam.GetComponent<CameraController>();
			}

			if (supportCam == null && cam.CompareTag("SupportCamera"))
			{
				supportCam = cam.GetComponent<CameraController>();
			}
		}

		// A PoolManager is added only when this object does not already carry one.
		if (GetComponent<PoolManager>() == null)
		{
			gameObject.AddComponent<PoolManager>();
		}
		
		playerManager = PlayerManager.GetInstance();

		// Network.isClient is false both on the server and when not connected, so both instantiate
		// the manager; the field then holds the spawned instance instead of the prefab.
		if (!Network.isClient)
		{
			psaManager = (PlayerSpecialAttackManager)Network.Instantiate(psaManager, Vector3.zero, Quaternion.identity, 0);
		}


		PlayerData[] data = playerManager.GetAllPlayerData();

		foreach(var d in data)
		{
			if(d == null)
				continue;

			// Stops at the first supporter slot owned by this peer.
			if(d.isSupporter && d.networkPlayer == Network.player)
			{
				isSupporterLane = true;
				break;
			}
		}

		playerHudParent = new GameObject("_PlayerHudGroup");

		// Each loop pass shifts both positions 18 units right, so the HUDs sit at x = -9 and 9 and
		// the combo counters at -5.5 and 12.5.
		Vector3 pos = new Vector3(-9f, 6f, 0f);
		Vector3 pos2 = new Vector3(-5.5f, 5.4f, 0f);

		for (int i = 0; i < 2; ++i)
		{
			playerHUDs[i] = (PlayerHUD)Instantiate(playerHUDPrefab, pos, Quaternion.identity);
			comboHUDs[i] = (ComboCounter)Instantiate(comboHUDPrefab, pos2, Quaternion.identity);
									
			comboHUDs[i].GetComponent<ComboCounter>().playerID = i;

			pos.x += 18;
			pos2.x += 18;

			playerHUDs[i].transform.parent = playerHudParent.transform;
			comboHUDs[i].transform.parent = playerHudParent.transform;
		}

		// Removed again in OnDisable when the input manager still exists.
		PlayerInputManager.GetInstance().AddInputListener(HandleInputEvent);
	}

	void OnLevelWasLoaded(int level)
	{
		NetworkLevelLoad nll = ConnectionManager.GetInstance().GetComponent<NetworkLevelLoad>();

		// currentLevel becomes the index of the loaded scene's name in the supported level list;
		// it is left unchanged when no name matches.
		for(int i=0; i<nll.supportedNetworkLevels.Length; ++i)
		{
			string level_name = nll.supportedNetworkLevels[i];
			if(Application.loadedLevelName == level_name)
			{
				currentLevel = i;
				break;
			}
		}
	}

	void OnEnable()
	{
		// allowRepeat stays off while this component is enabled and is set back to true in
		// OnDisable.
		OuyaGameObject.Singleton.allowRepeat =  false;
	}

	void OnDisable()
	{
        OuyaGameObject.Singleton.allowRepeat = true;
        if (PlayerInputManager.GetInstance() != null)
            PlayerInputManager.GetInstance().RemoveInputListener(HandleInputEvent);
	}

	void OnDestroy()
	{
		// Clears the static state of treasure chests and checkpoints so the next level does not
		// see this level's entries.
		TreasureChest.Clear();
        CheckPointTrigger.Clear();

		firstStart = false;
	}

	public void AddOnGameOverListener(OnGameOver listener)
	{
		// Null listeners are ignored, so adding or removing null has no effect.
		if(listener != null)
			OnGameOverEvent += listener;
	}

	public void RemoveOnGameOverListener(OnGameOver listener)
	{
		if(listener != null)
			OnGameOverEvent -= listener;
	}

	void Update()
	{
		if (!Network.isServer)
			return;
	}

	void HandleInputEvent(int playerID, int joyID, ActorInputEnum inputID, bool btnPressed, ControlType type)
	{
		// A client sends the input to the server by RPC, tagged with its own peer; the server
		// applies it directly. Enums are sent as ints because RPC parameters are plain values.
		if(!Network.isServer)
		{
			GetComponent<NetworkView>().RPC("ApplyInputEvent", RPCMode.Server,
			                                playerID, joyID, (int)inputID, btnPressed, (int)type, Network.player);
		}
		else
		{
			ApplyInputEvent(playerID, joyID, (int)inputID, btnPressed, (int)type, Network.player);
		}
	}

	[RPC]
	void ApplyInputEvent(int playerID, int joyID, int inputID, bool btnPressed, int type, NetworkPlayer nwPlayer)
	{
		PlayerData data = null;
		switch((ControlType)type)
		{
		case ControlType.Control_Keyboard:
			data = playerManager.GetPlayerData(playerID);
				break;
		case ControlType.Control_Joystick:
			data = playerManager.GetPlayerDataViaJoystick(joyID, nwPlayer);
				break;
		}

		if(data != null)
		{
			if(data.playerObject != null)
			{
				if(data.networkPlayer == nwPlayer && data.joystickID == joyID)
					data.playerObject.HandleInput((ActorInputEnum) inputID, btnPressed, (ControlType) type);
			}
			else if(playerHUDs[data.playerID].attachedPlayer != data)
			{
				playerHUDs[data.playerID].AssignPlayerToHUD(data, 1);
			}
		}
		else if(btnPressed && !ScreenManager.GetInstance().IsInScreen() && allowAssignPlayer)
		{
		}
	}

	/// <summary>
	/// A negative index means no slot is free. Taking the last free slot sets maxConnections to 0
	/// so no one else can join; OnPlayerDisconnected restores it to 2. The player data RPC is sent
	/// before the HUD RPCs, which read that data.
	/// </summary>
	void AssignPlayerSlot(NetworkPlayer nwPlayer, ControlType type, int joyID)
	{
		int index = playerManager.GetNextAvailableSlot();
		if(index < 0)
			return;

		if(playerManager.GetAvailableSlotCount() == 1)
		{
			Network.maxConnections = 0;
		}

		playerManager.GetComponent<NetworkView>().RPC("SetupPlayerData", RPCMode.All,
		                                              index, 0, nwPlayer, (int)type, joyID, true);

		GetComponent<NetworkView>().RPC("AssignToHUD", RPCMode.All,
		                                index, true, 1);

		GetComponent<NetworkView>().RPC("UpdatePortrait", RPCMode.All,
		                                index, 0);
		SelectLastUsedProfile(index);
	}


	/// <summary>
	/// Marks the character of each occupied slot as taken, then steps through ids 0 and 1 with
	/// wrap-around until it finds a free one or returns to its own. Example: own id 0, next
	/// pressed, other player on 1: id 1 is taken, id 0 is its own, so it stays 0.
	/// </summary>
	void CharSelect(PlayerData data, bool isNext)
	{

		int[] listChar = new int[2];
		PlayerData[] allData = PlayerManager.GetInstance().GetAllPlayerData();

		for (int i = 0; i < 2; ++i)
		{
			if (allData[i].isOccupied)
			{
				listChar[allData[i].charID] = 1;
			}
		}

		int charID = data.charID;

		for (int i = 0; i < 2; ++i)
		{
			if (!isNext)
			{
				--charID;

				if (charID < 0)
				{
					charID = 1;
				}
			}
			else
			{
				++charID;

				if (charID > 1)
				{
					charID = 0;
				}
			}

			if ((charID == data.charID) || (listChar[charID] == 0))
			{
				break;
			}
		}

		data.charID = charID;

		GetComponent<NetworkView>().RPC("UpdatePortrait", RPCMode.All, data.playerID, data.charID);
	}

	/// <summary>
	/// The profile is chosen on the peer that owns the slot, since the lookup uses that peer's
	/// local save data; locally owned slots skip the RPC.
	/// </summary>
	void SelectLastUsedProfile(int playerID)
	{
		NetworkPlayer player = playerManager.GetPlayerData(playerID).networkPlayer;
		if(Network.player != player)
		{
			GetComponent<NetworkView>().RPC("NetworkSelectLastUsedProfile", player, playerID);
		}
		else
		{
			NetworkSelectLastUsedProfile(playerID);
		}
	}

	[RPC]
	void NetworkSelectLastUsedProfile(int playerID)
	{
		string profileName = GameSaveManager.GetInstance().GetAssignedProfileName(0);
		GetComponent<NetworkView>().RPC("UpdateProfileText", RPCMode.All, playerID, profileName);
	}

	/// <summary>
	/// Like SelectLastUsedProfile, the step runs on the peer that owns the slot.
	/// </summary>
	void ProfileSelect(int playerID, int increment)
	{
		NetworkPlayer player = playerManager.GetPlayerData(playerID).networkPlayer;
		if(Network.player != player)
		{
			GetComponent<NetworkView>().RPC("NetworkProfileSelect", player, playerID, increment);
		}
		else
		{
			NetworkProfileSelect(playerID, increment);
		}
	}

	[RPC]
	void NetworkProfileSelect(int playerID, int increment)
	{
		string name = playerManager.GetPlayerData(playerID).profileName;
		int uniqueID = GameSaveManager.GetInstance().GetProfileNameID(name);
		int profileCount = GameSaveManager.GetInstance().GetProfileCount();

		uniqueID += increment;
		if(uniqueID < 0)
		{
			uniqueID += profileCount;
		}
		uniqueID %= profileCount;

		name = GameSaveManager.GetInstance().GetProfileName(uniqueID);

		playerManager.SetProfileName(playerID, name);
		playerManager.GetComponent<NetworkView>().RPC("SetProfileName", RPCMode.Others, playerID, name);

		GetComponent<NetworkView>().RPC("UpdateProfileText", RPCMode.All, playerID, name);
	}

	IEnumerator OnNetworkLoadedLevel()
	{
		// Waits a short delay after the level load, then only the server spawns players.
		yield return new WaitForSeconds(0.1f);

		if(Network.isServer)
		{
			StartCoroutine(CreatePlayers());
		}
	}

	/// <summary>
	/// For each slot owned by the leaving peer, the HUD is cleared with a buffered RPC so later
	/// joiners also see it empty. Camera targets are removed before the player object is destroyed,
	/// then the slot data is reset.
	/// </summary>
	void OnPlayerDisconnected(NetworkPlayer player)
	{
		PlayerData[] datas = playerManager.GetAllPlayerData();

		for(int i=0; i<2; ++i)
		{
			if(datas[i].networkPlayer == player)
			{
				GetComponent<NetworkView>().RPC("AssignToHUD", RPCMode.AllBuffered, 
				                                (int) i, false, 0);

				if(datas[i].playerObject != null)
				{
					if(mainCam != null)
					{
						mainCam.RemoveTarget(datas[i].playerObject.transform);
					}

					if(supportCam != null)
					{
						supportCam.RemoveTarget(datas[i].playerObject.transform);
					}

					datas[i].playerObject.OnNetworkDestroy();
					Network.Destroy(datas[i].playerObject.gameObject);

				}

				playerManager.ResetPlayerData((int)i);
			}
		}

		// Drops the leaving peer's buffered RPCs and network objects, and reopens connections
		// while any slot is free.
		Network.RemoveRPCs(player, 0);
		Network.DestroyPlayerObjects(player);

		if(playerManager.GetAvailableSlotCount() >= 1)
		{
			Network.maxConnections = 2;
		}
	}
	
	/// <summary>
	/// A negative checkpoint id means a fresh start. The checkpoint ids come from the stored
	/// game-over values when returning from a game over, otherwise from slot 0's stage save data,
	/// falling back to the stored values when that slot has no player object.
	/// </summary>
	public IEnumerator CreatePlayers()
	{
		PlayerData[] data = playerManager.GetAllPlayerData();

		int playerCount = 0;


		if (GlobalValue.isFromGameover) {
			firstStart = GlobalValue.tempLastCheckptID < 0;
		} else {
			SaveDataStage stageData = data[0].playerObject != null ? data[0].playerObject.GetStageSaveData() : null;
			firstStart = stageData != null ? (stageData.checkPtID < 0 ? true : false) : (GlobalValue.tempLastCheckptID < 0 ? true : false);
		}

		// Cameras are unlocked while players spawn and locked again in WaitForAllPlayerSpawned.
		mainCam.lockPlayers = false;
		if(supportCam)
		{
			supportCam.lockPlayers = false;
		}

		// Both ids start at -1, so the checkpoint branch runs only when a main checkpoint was
		// found.
		int mainCheckPtID = -1;
		int supportCheckPtID = -1;

		if (GlobalValue.isFromGameover) {
			GlobalValue.isFromGameover = false;
			mainCheckPtID = GlobalValue.tempLastCheckptID;
			supportCheckPtID = GlobalValue.tempLastSupportCheckptID;
		} else {
			SaveDataStage stageData = data[0].playerObject != null ? data[0].playerObject.GetStageSaveData() : null;
			mainCheckPtID = stageData != null ? stageData.checkPtID : GlobalValue.tempLastCheckptID;
			supportCheckPtID = stageData != null ? stageData.supportCheckPtID : GlobalValue.tempLastSupportCheckptID;
		}

		if(mainCheckPtID >= 0)
		{
			CheckPointTrigger mainTrigger = CheckPointTrigger.GetCheckPointTrigger(mainCheckPtID);
			CheckPointTrigger supportTrigger = CheckPointTrigger.GetCheckPointTrigger(supportCheckPtID);

			Vector3 mainPos = mainTrigger != null ? mainTrigger.transform.position : Vector3.zero;
			// The support position falls back to zero when its trigger is missing or its id is
			// negative.
			Vector3 supportPos = supportTrigger != null && supportCheckPtID>=0 ? supportTrigger.transform.position : Vector3.zero;

			bool toWait = false;

			if(mainTrigger != null && mainCam != null)
			{
				toWait = true;
				mainCam.SetEventControl(true);
				// Each camera is placed 30 units above its checkpoint under event control, held
				// for one frame end, then released.
				mainCam.SetPosition(mainPos + new Vector3(0f, 30f, 0f), true);
				mainCam.ResetStartCamWayPoint(mainCam.GetCurrentPosition());
			}

			if(supportTrigger != null && supportCam != null)
			{
				toWait = true;
				supportCam.SetEventControl(true);
				supportCam.SetPosition(supportPos + new Vector3(0f, 30f, 0f), true);
				supportCam.ResetStartCamWayPoint(supportCam.GetCurrentPosition());
			}

			if(toWait)
			{
				yield return new WaitForEndOfFrame();
			}

			if(mainCam != null)
			{
				mainCam.SetEventControl(false);
			}

			if(supportCam != null)
			{
				supportCam.SetEventControl(false);
			}
		}


		// Each CreatePlayer is awaited in turn, so slot 0 is done before slot 1 starts.
		// playerCount counts slots with a character id from 0 to 3, the same test CreatePlayer
		// uses, and WaitForAllPlayerSpawned waits for that many.
		for (int i = 0; i < 2; ++i)
		{
			if(data[i].charID >= 0 && data[i].charID < 4)
			{
				playerCount++;
			}

			yield return StartCoroutine(CreatePlayer(i));
		}

		firstStart = false;

		StartCoroutine(WaitForAllPlayerSpawned(playerCount));
	}

	public IEnumerator CreatePlayer(int playerID)
	{
		PlayerData data = playerManager.GetPlayerData(playerID);

		// A slot that already has a player object is not spawned again.
		if(data.playerObject != null)
			yield break;

		if(data.charID >= 0 && data.charID < 4)
		{
			CameraController cam = data.isSupporter ? supportCam : mainCam;
			Vector3 playerPos = cam.transform.position;

			// Supporters spawn at their camera's position; main-lane players use their start
			// marker on a fresh start, else the stored checkpoint, else the camera position.
			if(!data.isSupporter)
			{
				if(firstStart)
				{
					if(playerID < playerStartPosition.Length)
					{
						playerPos = playerStartPosition[playerID] != null ? playerStartPosition[playerID].transform.position : cam.transform.position;
					}else{
						playerPos = cam.transform.position;
					}
				}
				else if(GlobalValue.tempLastCheckptID >= 0)
				{
					int mainCheckPtID = GlobalValue.tempLastCheckptID;
					int supportCheckPtID = GlobalValue.tempLastSupportCheckptID;

					CheckPointTrigger mainTrigger = CheckPointTrigger.GetCheckPointTrigger(mainCheckPtID);
					CheckPointTrigger supportTrigger = CheckPointTrigger.GetCheckPointTrigger(supportCheckPtID);

					Vector3 mainPos = mainTrigger != null ? mainTrigger.transform.position : Vector3.zero;
					Vector3 supportPos = supportTrigger != null && supportCheckPtID>=0 ? supportTrigger.transform.position : Vector3.zero;

					playerPos = data.isSupporter ? supportPos : mainPos;
				}else
					playerPos = cam.transform.position;
			}

			// Depth always comes from the camera's centre value, whatever the chosen position.
			playerPos.z = cam.zCenterPos;

			Transform player = (Transform)Network.Instantiate(playerBase[data.charID], playerPos, playerBase[data.charID].transform.rotation, 0);
			// Appends the slot number, so slot 1's object name ends in 1.
			player.name += playerID;

			Debug.Log("~~~~~~~~ create player "+Network.isServer+" "+player.name+" "+player.transform.position); 

			// Only the server adds camera targets.
			if(Network.isServer)
			{
				cam.AddTarget(player.transform);
			}


			// Profiles load on the peer that owns the slot.
			if(data.networkPlayer == Network.player)
			{
				NetworkLoadProfile(playerID);
			}
			else
			{
				GetComponent<NetworkView>().RPC("NetworkLoadProfile", data.networkPlayer, playerID);
			}

			data.playerObject = (Player)player.GetComponent(typeof(Player));
			// Init finishes before the NetworkInit RPC goes out to all peers.
			yield return data.playerObject.StartCoroutine(data.playerObject.Init(this, playerID, data.isSupporter));

			data.playerObject.GetComponent<NetworkView>().RPC("NetworkInit", RPCMode.All, playerID, data.isSupporter);

			if(data.profileName != string.Empty)
			{
				playerManager.GetComponent<NetworkView>().RPC("SetProfileName", RPCMode.Others, playerID, data.profileName);
			}

			// Mode 2 marks a spawned player; mode 1 is used before spawning and mode 0 clears the
			// HUD.
			GetComponent<NetworkView>().RPC("AssignToHUD", RPCMode.All, 
			                                playerID, true, 2);

			playerManager.UpdateAlivePlayerList();
		}
	}
	 
	[RPC]
	void NetworkLoadProfile(int playerID)
	{
		int profileIndex = GameSaveManager.GetInstance().GetProfileNameID(playerManager.GetPlayerData(playerID).profileName);
		if(profileIndex == -1)
			return;

		GameSaveManager.GetInstance().LoadProfile(profileIndex, playerID);
	}

	/// <summary>
	/// Every 0.1 seconds counts occupied slots whose player exists and is grounded, and carries on
	/// until that count equals playerCount exactly.
	/// </summary>
	IEnumerator WaitForAllPlayerSpawned(int playerCount)
	{
		bool check = false;
		PlayerData[] players = playerManager.GetAllPlayerData();

		while(!check)
		{
			int count = 0;

			for(int i=0; i<2; ++i)
			{
				if(players[i].isOccupied && players[i].playerObject != null
				   && players[i].playerObject.IsGrounded())
				{
					count ++;
				}
			}

			check = (playerCount == count);
			if(!check)
				yield return new WaitForSeconds(0.1f);
		}

		if(mainCam != null)
		{
			mainCam.lockPlayers = true;
		}

		if(supportCam != null)
		{
			supportCam.lockPlayers = true;
		}

		GetComponent<NetworkView>().RPC("DisplayFiller", RPCMode.All, false);
	}

	[RPC]
	public void UpdateClientHUD(int index, int charId, int controlType, bool isOccupied, bool isSupporter, int joystickID, int playerID, NetworkPlayer nwplayer, string profileName)
	{
		PlayerData[] datas = playerManager.GetAllPlayerData();

		datas[index].charID = charId;
		datas[index].controlType = (ControlType)controlType;
		datas[index].isOccupied = isOccupied;
		datas[index].isSupporter = isSupporter;
		datas[index].joystickID = joystickID;
		datas[index].playerID = playerID;
		datas[index].profileName = profileName;
		datas[index].networkPlayer = nwplayer;

		if(playerID >= 0)
		{
			playerHUDs[index].AssignPlayerToHUD(playerManager.GetPlayerData(playerID), 2);
			comboHUDs[index].AssignComboToHUD(playerManager.GetPlayerData(playerID), 2);
		}
		else
		{
			playerHUDs[index].AssignPlayerToHUD(null, 0);
			comboHUDs[index].AssignComboToHUD(null, 0);
		}
	}

	[RPC]
	public void RequestUpdateHUD(int playerId)
	{
		PlayerData[] datas = playerManager.GetAllPlayerData();
		
		NetworkPlayer nwPlayer = playerManager.GetPlayerData(playerId).networkPlayer;

		for (int i = 0; i < datas.Length; ++i)
		{
			PlayerData data = datas[i];

			if (data.playerID != playerId)
			{
				GetComponent<NetworkView>().RPC("UpdateClientHUD", nwPlayer, 
				                                i, 
				                                data.charID, 
				                                (int)data.controlType, 
				                                data.isOccupied, 
				                                data.isSupporter, 
				                                data.joystickID, 
				                                data.playerID,
				                                data.networkPlayer,
				                                data.profileName);
			}
		}
	}

	[RPC]
	void AssignToHUD(int playerID, bool toAssign, int mode)
	{
		// When toAssign is false the HUD is cleared and mode is ignored.
		if(!toAssign)
		{
			playerHUDs[playerID].AssignPlayerToHUD(null, 0);
			return;
		}

		playerHUDs[playerID].AssignPlayerToHUD(playerManager.GetPlayerData(playerID), mode);
	}

	[RPC]
	public void UpdatePortrait(int playerID, int charID)
	{
		playerHUDs[playerID].SetCharacterImage(charID);

		// A character id outside 0 to 2 leaves the name empty.
		string textName = string.Empty;

		switch (charID)
		{
		case 0:
			textName = "Dusty";
			break;
		case 1:
			textName = "Fox";
			break;
		case 2:
			textName = "Deer";
			break;
		}

		playerHUDs[playerID].UpdateText("Select Character!\n" + textName);
	}

	[RPC]
	public void UpdateHealthBar(int playerID, float unit)
	{
		playerHUDs[playerID].UpdateHealthBar(unit);
	}

	[RPC]
	public void UpdateMaxHealthBar(int playerID, float unit)
	{
		playerHUDs[playerID].UpdateMaxHealthBar(unit);
	}

	[RPC]
    public void UpdateProfileText(int playerID, string name)
    {
        playerHUDs[playerID].UpdateProfileText(name);
    }

	[RPC]
	public void SetSpecialGaugeMax(int playerID, int val)
	{
		playerHUDs[playerID].SetSpecialGaugeMax(val);
	}

	[RPC]
	public void UpdateSpecialGauge(int playerID, float val)
	{
		playerHUDs[playerID].UpdateSpecialGauge(val);
	}

	[RPC]
	public void SetSupportGaugeMax(int playerID, int val)
	{
		playerHUDs[playerID].SetSupportGaugeMax(val);
	}

	[RPC]
	public void UpdateSupportGauge(int playerID, float val)
	{
		playerHUDs[playerID].UpdateSupportGauge(val);
	}

	[RPC]
	public void SetHUDElement(int playerID, int type)
	{
		playerHUDs[playerID].SetElement((ElementType) type);
	}

	[RPC]
	public void UpdateComboCounter(int playerID)
	{
		comboHUDs[playerID].HitRegistered();
	}

	[RPC]
	public void DisplayFiller(bool state)
	{
		// Does nothing when no filler object is set.
		if(filler)
		{
			filler.SetActive(state);
		}
	}

	public void StartSpecial(int charID)
	{
		psaManager.StartSpecial(charID);
	}

	/// <summary>
	/// A supporter-lane death raises the event with false and starts the game over only when the
	/// alive list is empty. For a main-lane death, any present player not yet dead ends the scan
	/// and no game over follows; otherwise the event is raised with true and GameOver starts.
	/// </summary>
	public void UpdatePlayerDeathState(int playerID, bool isDead)
	{
		if(isDead)
		{
			bool gameIsOver = false;
			PlayerData[] datas = playerManager.GetAllPlayerData();

			if(datas[playerID].playerObject.isSupporterLane)
			{
				if(OnGameOverEvent != null)
					OnGameOverEvent.Invoke(false);

				if(playerManager.GetAlivePlayerList().Count == 0)
				{
					Debug.Log("Game Over!!");
					// The flag makes CreatePlayers use the stored checkpoint ids after the
					// restart.
					GlobalValue.isFromGameover = true;
					StartCoroutine(GameOver());
				}

				return;
			}

			for(int i=0; i<2; ++i)
			{
				if(datas[i].playerObject == null)
					continue;

				if(!datas[i].playerObject.IsDead() && !datas[playerID].playerObject.isSupporterLane)
				{
					gameIsOver = true;
					break;
				}
			}

			if(!gameIsOver)
			{
				Debug.Log("Game Over!!");
				GlobalValue.isFromGameover = true;

				if(OnGameOverEvent != null)
					OnGameOverEvent.Invoke(true);

				StartCoroutine(GameOver());
			}
		}
	}

	IEnumerator GameOver()
	{
		// Waits one second, shows the information screen, then runs HandleGameOver on all peers by
		// RPC when connected and directly when offline.
		yield return new WaitForSeconds(1f);

		InformationScreen screen = (InformationScreen)ScreenManager.GetInstance().ScreenActivate(-1,"InformationScreen", true);

		if(Network.peerType != NetworkPeerType.Disconnected)
		{
			GetComponent<NetworkView>().RPC("NetworkHandleGameOver", RPCMode.All);
		}
		else
		{
			NetworkHandleGameOver();
		}
	}

	[RPC]
	public void NetworkHandleGameOver()
	{
		StartCoroutine("HandleGameOver");
	}

	IEnumerator HandleGameOver()
	{
		// Waits frame by frame until the information screen is active, shows the game-over image
		// for 3 seconds, then restarts the current stage.
		while(!ScreenManager.GetInstance().CheckScreenIsActivate("InformationScreen"))
		{
			yield return new WaitForEndOfFrame();
		}
		InformationScreen screen = (InformationScreen)ScreenManager.GetInstance().GetCurrentScreen();
		
		screen.ChangeSprite("game over");
		screen.FadeIn();
		screen.FitToScreen(true);

		yield return new WaitForSeconds(3f);
		
		PlayerManager.GetInstance().GetComponent<NetworkLevelLoad>().StartLevel(GlobalValue.currentStageID, true);
	}

	public bool IsSupporterLane()
	{
		return isSupporterLane;
	}

	public CameraController GetCamController(string type)
	{
		// Matching ignores case; any other name returns null.
		switch (type.ToLower())
		{
		case "main":
			return mainCam;
		case "support":
			return supportCam;
		default:
			return null;
		}
	}

	public void HideHUDs()
	{
		StartCoroutine("HidingHuds");
	}

	public void ShowHUDs()
	{
		StartCoroutine("ShowingHuds");
	}

	/// <summary>
	/// Moves the HUD parent up 10 units per second until y reaches 10, then snaps to exactly 10;
	/// from y 0 this takes about one second.
	/// </summary>
	IEnumerator HidingHuds()
	{
		if(playerHudParent)
		{
			Vector3 pos = playerHudParent.transform.position;

			while(pos.y < 10f)
			{
				pos.y += 10f * Time.deltaTime;
				playerHudParent.transform.position = pos;
				yield return new WaitForEndOfFrame();
			}

			pos.y = 10f;
			playerHudParent.transform.position = pos;
		}
	}

	/// <summary>
	/// Mirror of HidingHuds: moves down 10 units per second and snaps to y 0.
	/// </summary>
	IEnumerator ShowingHuds()
	{
		if(playerHudParent)
		{
			Vector3 pos = playerHudParent.transform.position;

			while(pos.y > 0f)
			{
				pos.y -= 10f * Time.deltaTime;
				playerHudParent.transform.position = pos;
				yield return new WaitForEndOfFrame();
			}

			pos.y = 0f;
			playerHudParent.transform.position = pos;
		}
	}
}
