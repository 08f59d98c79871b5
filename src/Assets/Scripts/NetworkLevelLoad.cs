/*
 * Coordinates scene changes across a legacy Unity networking session. The host sends a buffered
 * LoadLevel RPC to every peer, and clients load the named scene, asynchronously with a progress
 * bar unless they come from game over. Each client then reports back through LevelIsReady. The
 * server keeps connected players and ready reports in two lists and waits until their counts match
 * before loading its own scene. Message processing and group-0 sending are paused before each load
 * and resumed in OnLevelWasLoaded, which also prepares the new scene and hides the loading screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(NetworkView))]
public class NetworkLevelLoad : MonoBehaviour
{
	public string[] menuLevels = {"MainMenu", "SelectionScreen"};
	public string[] supportedNetworkLevels = {"mylevel"};
	public string  disconnectedLevel = "loader";
	public GameObject loadingScreen;

	/// <summary>
	/// Seconds between loading-dot updates, also used as the pause before a game-over reload.
	/// </summary>
	private float dotInterval = 1.0f;

	/// <summary>
	/// The host sends lastLevelPrefix + 1, which LoadLevel stores back here, so the prefix goes up
	/// by one per start: 0, then 1, then 2.
	/// </summary>
	private int lastLevelPrefix = 0;	
	private List<NetworkPlayer> listOfPlayer;
	private List<int> listOfLevelReady;
	/// <summary>
	/// Copies of the two list counts, refreshed whenever either list changes.
	/// </summary>
	private int listOfPlayerCount;
	private int listOfLevelReadyCount;
	
	/// <summary>
	/// Static, so the shader lookup is shared by all instances and happens only once.
	/// </summary>
	private static Shader 	groundShader;
	private AsyncOperation 	asyncOperation;
	private bool			doneLoadingScene;
	private tk2dTextMesh	loadingProgressTextMesh;
	/// <summary>
	/// Keeps the Waiting loop running until HideDisplayScreen clears it.
	/// </summary>
	private bool			continueWaiting = true;
	private int				waitForServerCount;
	/// <summary>
	/// Number of loading dots, cycled from 0 to 3 by Waiting.
	/// </summary>
	private int				waitForClientCount;
	private bool			isFromGameOver = false;

	/// <summary>
	/// Parks the loading screen at y = 25, the position DisplayLoadingScreen uses for hidden; 0
	/// means shown.
	/// </summary>
	void Start()
	{
		if(loadingScreen){
			loadingProgressTextMesh = loadingScreen.GetComponentInChildren<tk2dTextMesh>();
			
			Vector3 pos = loadingScreen.transform.position;
			pos.y = 25.0f;
			loadingScreen.transform.position = pos;
		}
	}
	
	void Awake()
	{
		// Persisting this object keeps its lists and running coroutines alive across scene loads.
		// Group 1 lets RemoveRPCsInGroup(1) drop earlier buffered LoadLevel calls.
		DontDestroyOnLoad(this);
		GetComponent<NetworkView>().group = 1;
		
		Application.LoadLevel(disconnectedLevel);
		asyncOperation = null;
		doneLoadingScene = true;
		isFromGameOver = false;

		if(listOfPlayer == null) listOfPlayer = new List<NetworkPlayer>();
		if(listOfLevelReady == null) listOfLevelReady = new List<int>();
		listOfPlayer.Clear();
		listOfLevelReady.Clear();
		listOfPlayerCount = listOfPlayer.Count;
		listOfLevelReadyCount = listOfLevelReady.Count;
	}



	/// <summary>
	/// Sets currentStageID before sending the name, because LoadLevel polls until that ID resolves
	/// to the same scene.
	/// </summary>
	public void StartLevel(int levelID, bool isGameOver = false) 
	{
		GlobalValue.currentStageID = levelID;
		StartLevel(supportedNetworkLevels[levelID], isGameOver);
	}

	
	public void StartLevel(string levelName, bool isGameOver = false) 
	{
		// Clears buffered RPCs first so a peer joining later receives only the newest LoadLevel.
		Network.RemoveRPCsInGroup(0);
		Network.RemoveRPCsInGroup(1);
		waitForClientCount = 0;
		isFromGameOver = isGameOver;

		// A server or an unconnected peer broadcasts the load. A client only shows the loading
		// screen and waits for the server's RPC.
		if (Network.peerType != NetworkPeerType.Client)
		{
			Debug.Log("Starting host");
			GetComponent<NetworkView>().RPC("LoadLevel", RPCMode.AllBuffered, levelName, lastLevelPrefix + 1);
		}
		else
		{
			Debug.Log("Starting clientc "+isFromGameOver);
			if(isFromGameOver == false){
				StartCoroutine(DisplayLoadingScreen(true));

				waitForServerCount = 0;
				continueWaiting = true;
				StartCoroutine(Waiting());
			}
		}
	}

	IEnumerator Waiting()
	{
		while(continueWaiting){
			if(loadingScreen){
				loadingScreen.GetComponent<loadingBar>().UpdateLoadingDots(waitForClientCount);
			}
			
			// Trace: the counts are 0, 1, 2, 3, then at 3 it becomes -1 and the increment gives 0,
			// so the dots repeat from 0 to 3.
			if(waitForClientCount == 3)
			{
				waitForClientCount = -1;
			}
			waitForClientCount++;
			yield return new WaitForSeconds(dotInterval);
		}
	}


	IEnumerator WaitForClient(float loadprogress)
	{
		continueWaiting = true;
		StartCoroutine(Waiting());

		// Polls each frame until every registered player has reported. For example, with two
		// clients the host waits for two LevelIsReady calls carrying the current stage ID.
		while(listOfPlayer.Count != listOfLevelReady.Count) 
		{
			yield return new WaitForEndOfFrame();
		}

		// Stops group-0 sending and incoming message handling during the switch; OnLevelWasLoaded
		// turns both back on.
		Network.SetSendingEnabled(0, false);
		Network.isMessageQueueRunning = false;
		
		if(isFromGameOver){
			yield return StartCoroutine(GlobalFunction.DelayForSeconds(dotInterval));
			Application.LoadLevel(supportedNetworkLevels[GlobalValue.currentStageID]);
		}else{
			asyncOperation = Application.LoadLevelAsync(supportedNetworkLevels[GlobalValue.currentStageID]);
			// Holds the load short of activation until CheckProgress allows it.
			asyncOperation.allowSceneActivation = false;
			StartCoroutine(CheckProgress());
		}
	}

	IEnumerator DisplayLoadingScreen(bool state)
	{
		if(loadingScreen){
			Vector3 pos = loadingScreen.transform.position;
			pos.y = state ? 0 : 25.0f;
			loadingScreen.transform.position = pos;
			
			Renderer[] rs = loadingScreen.GetComponentsInChildren<SpriteRenderer>();
			foreach (Renderer r in rs)
			{
				r.enabled = state;
			}
			
			Renderer[] rs2 = loadingScreen.GetComponentsInChildren<MeshRenderer>();
			foreach (Renderer r in rs2)
			{
				r.enabled = state;
			}
			
			loadingScreen.GetComponent<loadingBar>().UpdateLoadingBar(0.0f);
			loadingScreen.GetComponent<loadingBar>().UpdateLoadingDots(waitForClientCount);
		}
		yield return null;
	}



	/// <summary>
	/// Drives the asynchronous load started by LoadLevel or WaitForClient and mirrors its progress
	/// on the loading bar. It does nothing if no operation exists.
	/// </summary>
	IEnumerator CheckProgress()
	{
		float loadprogress = 0.0f;

		if(asyncOperation != null)
		{
			yield return StartCoroutine(DisplayLoadingScreen(true));

			doneLoadingScene = false;
			loadprogress = asyncOperation.progress;

			if(loadingScreen){
				loadingScreen.GetComponent<loadingBar>().UpdateLoadingBar(loadprogress);
			}

			while(doneLoadingScene == false) 
			{
				// With activation disallowed, Unity stops progress at 0.9, so the 0.89 threshold
				// is what releases activation.
				if(loadprogress >= 0.89f && !asyncOperation.allowSceneActivation) 
				{
					asyncOperation.allowSceneActivation = true;
					if(loadingScreen){
						loadingScreen.GetComponent<loadingBar>().UpdateLoadingBar(1.0f);
					}
				}
				
				// The loop ends only after activation has finished and progress has reached 1.
				if( asyncOperation.isDone && loadprogress >= 1.0f) 
				{
					doneLoadingScene = true;
					Debug.Log("Scene done loading!!!"); 
				}
	
				yield return null;
				loadprogress = asyncOperation.progress;
				if(loadingScreen){
					loadingScreen.GetComponent<loadingBar>().UpdateLoadingBar(loadprogress);
				}
			}
	
			if(loadingScreen){
				loadingScreen.GetComponent<loadingBar>().UpdateLoadingBar(1.0f);
			}
		}		
	}
	
	[RPC]
	public void LevelIsReady(int levelID)
	{
		// Only the server tracks readiness. Reports for a different stage ID are ignored, but the
		// counts are still refreshed.
		if(Network.peerType != NetworkPeerType.Server) return;
		
		if(GlobalValue.currentStageID == levelID)
		{
			listOfLevelReady.Add(levelID);
		}
	 
		listOfPlayerCount = listOfPlayer.Count;
		listOfLevelReadyCount = listOfLevelReady.Count;
	}
	
	[RPC]
    private IEnumerator LoadLevel(string level, int levelPrefix)
    {
		// For gameplay scenes, the expected name comes from the local currentStageID, or an empty
		// string when it is -1. The loop polls each frame until it matches the requested scene.
		if(level.ToLower().Contains("mainmenu") == false && level.ToLower().Contains("selectionscreen") == false){
			Debug.Log("Waiting .... Loading level "+level+" with prefix "+levelPrefix+ " current: "+ (GlobalValue.currentStageID > -1 ? supportedNetworkLevels[GlobalValue.currentStageID] : string.Empty)+" selected: "+level);
			
				if(Network.peerType == NetworkPeerType.Server)
				{
					// The server starts a new readiness round with an empty list.
					listOfLevelReady.Clear();
					if(isFromGameOver == false){	
						yield return StartCoroutine(DisplayLoadingScreen(true));
					}
				}

				string tobeLoadedLevel = GlobalValue.currentStageID > -1 ? supportedNetworkLevels[GlobalValue.currentStageID] : string.Empty;
				while(tobeLoadedLevel != level){
					yield return new WaitForEndOfFrame();
					tobeLoadedLevel = GlobalValue.currentStageID > -1 ? supportedNetworkLevels[GlobalValue.currentStageID] : string.Empty;
					Debug.Log("~~~~~~~~~~~ "+GlobalValue.currentStageID);
				}
		}
		
		Debug.Log("Ready .... Loading level "+level+" with prefix "+levelPrefix+" "+GlobalValue.currentStageID+" "+isFromGameOver);
		lastLevelPrefix = levelPrefix;

		Network.SetLevelPrefix(levelPrefix);
		

		// Menu scenes load synchronously on every peer, with messaging paused first.
		if(level.ToLower().Contains("mainmenu") || level.ToLower().Contains("selectionscreen")){
			Network.SetSendingEnabled(0, false);
			Network.isMessageQueueRunning = false;

			Application.LoadLevel(level);
		}else{
			if(Network.peerType == NetworkPeerType.Client)
			{
				if(isFromGameOver){
					Application.LoadLevel(level);
				}else{
					asyncOperation = Application.LoadLevelAsync(level);
					asyncOperation.allowSceneActivation = false;
					
					StartCoroutine(CheckProgress());
				}
			}else{
				// The server defers its own load until every client is ready.
				StartCoroutine(WaitForClient (0f));
			}
		}

		yield return null;
		yield return null;
	}
	
	
	[RPC]
	public void AddPlayerToList(NetworkPlayer player)
	{
		listOfPlayer.Add(player);
		
		listOfPlayerCount = listOfPlayer.Count;
		listOfLevelReadyCount = listOfLevelReady.Count;
	}
	
	[RPC]
	public void RemovePlayerToList(NetworkPlayer player)
	{
		listOfPlayer.Remove(player);
		
		listOfPlayerCount = listOfPlayer.Count;
		listOfLevelReadyCount = listOfLevelReady.Count;
	}

	void OnConnectedToServer()
    {
        Debug.Log("NetworkLevelLoad: Connected to server!");
		// Registers this client in the server's player list, which WaitForClient compares against
		// the ready reports.
		GetComponent<NetworkView>().RPC("AddPlayerToList", RPCMode.Server, Network.player);
    }
	
	void OnPlayerDisconnected(NetworkPlayer player)
	{
		RemovePlayerToList(player);
	}

	void OnDisconnectedFromServer()
	{
		Debug.Log("NetworkLevelLoad: Disconnected from server!");
		
		if(IsInvoking("Waiting")) CancelInvoke("Waiting");
		
		GetComponent<NetworkView>().RPC("RemovePlayerToList", RPCMode.Server, Network.player);		
		listOfPlayer.Clear();
		bool isServer = false;
		isServer = Network.isServer;
		if(isServer && PlayerManager.GetInstance() != null)
		{
			PlayerManager.GetInstance().ResetAllPlayerData();
		}
		
		// Skips the reload if the disconnected scene is already loaded.
		if(Application.loadedLevelName != disconnectedLevel)
		{
			Application.LoadLevel(disconnectedLevel);
		}
	}
	
	void OnLevelWasLoaded(int level)
	{
		Debug.Log(" ````````````````````` on level was loaded "+level+" "+Application.loadedLevelName+" "+isFromGameOver);
		
		// Resumes what LoadLevel or WaitForClient paused before the load.
		Network.isMessageQueueRunning = true;
		Network.SetSendingEnabled(0, true);

		if(Network.peerType == NetworkPeerType.Client)
		{
			// The client reports its stage ID, which LevelIsReady compares with the server's own.
			GetComponent<NetworkView>().RPC("LevelIsReady", RPCMode.Server, ((int)GlobalValue.currentStageID));
		}
		else
		{
			// After its own load, the server empties the ready list so the next round starts from
			// zero.
			listOfLevelReady.Clear();

		}

			foreach(GameObject g in FindObjectsOfType(typeof(GameObject)))
			{
				// Tells every object in the new scene that the networked load has finished;
				// objects without the handler are skipped.
				g.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
			}

		GameObject[] goundObjs = GameObject.FindGameObjectsWithTag("Ground");
		if(groundShader == null){
			groundShader = Shader.Find("Transparent/Diffuse");
		}
		foreach (GameObject gObj in goundObjs)
		{
			// Ground-tagged objects without a Renderer are left unchanged.
			if(gObj.GetComponent<Renderer>() == null) continue;
			gObj.GetComponent<Renderer>().material.shader = groundShader;
		}

		// HIDE LEVEL EDITOR SPRITES DURING RUNTIME


		Renderer[] ren = GameObject.FindObjectsOfType<Renderer>();
		foreach(Renderer r in ren){
			// Renderers on the EditorOnly sorting layer are hidden at runtime.
			if(r.sortingLayerName.Equals("EditorOnly") == true){
				r.enabled = false;
			}
		}
		// Stops the dots loop and hides the loading screen once the scene is ready.
		HideDisplayScreen ();
	}

	/// <summary>
	/// Also marked as an RPC, so a remote peer can dismiss this loading screen.
	/// </summary>
	[RPC]
	public void HideDisplayScreen ()
	{
		continueWaiting = false;
		StartCoroutine(DisplayLoadingScreen(false));
	}
}
