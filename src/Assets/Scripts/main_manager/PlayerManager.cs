using UnityEngine;
using System.Collections.Generic;

public class PlayerManager : MonoBehaviour {
	
	//singleton instance
	private static PlayerManager instance;
	
	//array for data of different player (on host)
	private PlayerData[] playerDataList = new PlayerData[3];
	
	//list of player (which is alive)
	private List<Player> playerAliveList = new List<Player>();
	
	private int[] supportID = new int[ 2 ]{ 0, 1 };
	private int saSupportID = -1;

	public static PlayerManager GetInstance ( ) {
		
		return instance;
		
	}


	// Use this for initialization
	void Start () {
		instance = this;
		
		for(int i=0;i<3;i++){
			playerDataList[i] = new PlayerData();
		}
	}

	public void UpdateAlivePlayerList(){
		playerAliveList.Clear();
		
		for(int a=0;a<3;a++){
			if(playerDataList[a].isOccupied && playerDataList[a].playerObject && !playerDataList[a].playerObject.IsDead() ){
				playerAliveList.Add(playerDataList[a].playerObject);
			}
		}
	}
	public List<Player> GetAlivePlayerList(){
			return playerAliveList;
	}
	
	//called before server initialize
	void OnServerInitialized(){
	}
	
	//called when client get connected on server
	void OnPlayerConnected(NetworkPlayer player){
	}
	
	//called when player connection get dropped
	void OnPlayerDisconnected(NetworkPlayer player){
	}
	
	//called when disconnected from server
	void OnDisconnectedFromServer(NetworkDisconnection error){
		ResetAllPlayerData();
	}
	
	//called when fail to connect to the server
	void OnFailedToConnect(NetworkConnectionError error){
		Debug.Log("Could not connect to host, due to: " + error.ToString());
	}
	
	//called when syncing network data
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info){
		if ( stream.isWriting ){
			for(int i=0;i<3;i++){
				int type = (int)playerDataList[i].controlType;
				int playerID = playerDataList[i].playerID;
				int charID = playerDataList[i].charID;
				int jsID = playerDataList[i].joystickID;
				bool isOccupied = playerDataList[i].isOccupied;
				bool isSupporter = playerDataList[i].isSupporter;
				
				stream.Serialize ( ref type );
				stream.Serialize ( ref playerID );
				stream.Serialize ( ref charID );
				stream.Serialize ( ref jsID );
				stream.Serialize ( ref isOccupied );
				stream.Serialize ( ref isSupporter );
			}
		}
		else{
			for(int i=0;i<3;i++){
				int type = 0;
				int playerID = 0;
				int charID = 0;
				int jsID = 0;
				bool isOccupied = false;
				bool isSupporter = false;
								
				stream.Serialize ( ref type );
				stream.Serialize ( ref playerID );
				stream.Serialize ( ref charID );
				stream.Serialize ( ref jsID);
				stream.Serialize ( ref isOccupied );	
				stream.Serialize ( ref isSupporter );
				
				playerDataList[i].controlType = (ControlType)type;
				playerDataList[i].playerID = playerID;
				playerDataList[i].charID = charID;
				playerDataList[i].joystickID = jsID;
				playerDataList[i].isOccupied = isOccupied;
				playerDataList[i].isSupporter = isSupporter;
			}
			
		}
	}
	
	#region player data mgmt
	
	//called when a client want to join the game . . according to its control type, role id, and player id
	[RPC]
	public void SetupPlayerData ( int playerID, int charID, NetworkPlayer nwPlayer, int type, int joystickID, bool isOccupied ){
		Debug.Log("setup player data "+playerID+" "+nwPlayer+" "+type);
		
		if(playerID<0 || playerID>=playerDataList.Length){
			return;
		}
		
		playerDataList[playerID].controlType = (ControlType)type;
		playerDataList[playerID].networkPlayer = nwPlayer;
		playerDataList[playerID].playerID = playerID;
		playerDataList[playerID].charID = charID;
		playerDataList[playerID].joystickID = joystickID;
		playerDataList[playerID].isOccupied = isOccupied;
	}
	
	#endregion
	
	//getter methods
	
	public PlayerData GetPlayerData( int index ){
		if(index<0 || index>=playerDataList.Length){
			return null;
		}
		return playerDataList[index];
	}
	
	
	//getter for available slot ( not isOccupied slot )
	
	public int GetAvailableSlotCount (){
		int count = 0;
		for(int i=0;i<3;i++){
			if( !playerDataList[i].isOccupied ){
				count++;
			}
		}
		return count;
	}
	
	//return player id ( index of playerData )
	public int GetNextAvailableSlot(){
		for(int i=0;i<3;i++){
			if(!playerDataList[i].isOccupied){
				return i;
			}
		}
		return -1;
	}
	
	//use to get current player data ( if a client join the game with joystick, user can skip the stage of profile ID input since it should get same player slot. )
	public PlayerData GetPlayerDataViaJoystick ( int joystickID, NetworkPlayer nwPlayer ){

		for(int i=0;i<3;i++){
			if(playerDataList[i].controlType == ControlType.Control_Joystick && playerDataList[i].networkPlayer == nwPlayer && playerDataList[i].joystickID == joystickID ){
				return playerDataList[i];
			}
		}
		return null;
	}
	public PlayerData GetPlayerDataViaKeyboard ( NetworkPlayer nwPlayer ){
		for(int i=0;i<3;i++){
			if(playerDataList[i].controlType == ControlType.Control_Keyboard && playerDataList[i].networkPlayer == nwPlayer ){
				return playerDataList[i];
			}
		}
		return null;
	}
	
	
	public PlayerData[] GetAllPlayerData(){
		return playerDataList;
	}
				
	
	//reset player data of a player ( called when the game is finished )
	public void ResetPlayerData(int index){
		
		playerAliveList.Remove( playerDataList[index].playerObject);
		
		playerDataList[index].Reset();
	}
	
	//reset all player data ( called when the game is finished )
	public void ResetAllPlayerData(){
		for(int i=0;i<3;i++){
			playerDataList[i].Reset();
		}
		playerAliveList.Clear();
		
		PlayerInputManager.GetInstance().ResetConfig();
	}
	
	//disable control for all players ( usefule when the game is finished or paused
	public void DisableAllPlayersControl(bool disable){
		for(int i=0;i<3;i++){
			Player tempPlayer = GetPlayerData(i).playerObject;
			if(tempPlayer!=null){
				tempPlayer.DisableControls(disable);
			}
		}
	}
	
	//action for setting profile name
	[RPC]
	public void SetProfileName ( int playerID, string name ){
		if(playerID<0 || playerID>=playerDataList.Length){
			return;
		}
		playerDataList[playerID].profileName = name;
	}
	
	public int[] GetSupporters ( ){
		return supportID;
	}
	
	public int GetSupporter ( int id ){
		if( id >= 2){
			return -1;
		}
		return supportID[id];
	}
	
	public void SetSASupport ( int id ){
		if(saSupportID>=0 && playerDataList[saSupportID]!=null){
			playerDataList[saSupportID].isSupporter = false;
		}
		saSupportID = id;
		
		if(saSupportID>=0 && playerDataList[saSupportID]!=null){
			playerDataList[saSupportID].isSupporter = true;
		}
	}
	
	public int GetPlayerIDFromCharID(int charID){
		int playerID = -1;
		for(int i=0;i<3;i++){
			PlayerData data = GetPlayerData(i);
			if(data.charID==charID){
				playerID = i;
				break;
			}
		}
		return playerID;
	}
}
